/*
 * A user control that holds two margins and an image source as dependency properties, so markup,
 * styles, bindings and animations can set them. Each CLR wrapper property only reads or writes its
 * registered value through GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Com.Zenvalor.Phoebe
{
    public partial class ADImageCtl : UserControl
    {
        public static DependencyProperty GridMarginProperty = DependencyProperty.Register("GridMargin", typeof(Thickness), typeof(ADImageCtl), new PropertyMetadata(new Thickness()));
        /// <summary>
        /// Defaults to 2 units on every side, while GridMargin defaults to a zero thickness.
        /// </summary>
        public static DependencyProperty ImageMarginProperty = DependencyProperty.Register("ImageMargin", typeof(Thickness), typeof(ADImageCtl), new PropertyMetadata(new Thickness(2, 2, 2, 2)));
        /// <summary>
        /// No metadata is given, so ImageData starts as null until a source is assigned.
        /// </summary>
        public static DependencyProperty ImageDataProperty = DependencyProperty.Register("ImageData", typeof(ImageSource), typeof(ADImageCtl), null);
        public ADImageCtl()
        {
            // Loads the control's XAML layout.
            InitializeComponent();
        }
        public Thickness GridMargin
        {
            get
            {
                return (Thickness)GetValue(GridMarginProperty);
            }
            set
            {
                SetValue(GridMarginProperty, value);
            }
        }
        public Thickness ImageMargin
        {
            get
            {
                return (Thickness)GetValue(ImageMarginProperty);
            }
            set
            {
                SetValue(ImageMarginProperty, value);
            }
        }
        public ImageSource ImageData
        {
            get
            {
                return (ImageSource)GetValue(ImageDataProperty);
            }
            set
            {
                SetValue(ImageDataProperty, value);
            }
        }
    }
}
