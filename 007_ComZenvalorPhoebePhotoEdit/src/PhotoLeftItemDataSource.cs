/*
 * Bindable menu entry with an operation type, a display name and an icon, all stored as dependency
 * properties. If a value is never set, the entry shows COLOR, an empty name and the shared
 * "Image_Phoebe" image.
 */
using System.Windows;
using System.Windows.Media;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoLeftItemDataSource : DependencyObject
    {
        public static readonly DependencyProperty OpTypeProperty =
            DependencyProperty.Register("OpType", typeof(PhotoEditOptTypes), typeof(PhotoLeftItemDataSource), new FrameworkPropertyMetadata(PhotoEditOptTypes.COLOR));

        public static readonly DependencyProperty OpNameProperty =
            DependencyProperty.Register("OpName", typeof(string), typeof(PhotoLeftItemDataSource),new FrameworkPropertyMetadata(""));

        /// <summary>
        /// The default icon is read from Application.Current.Resources once, when this static field
        /// is first initialised, and every instance shares it. If the resource is not available at
        /// that moment, the default stays null.
        /// </summary>
        public static readonly DependencyProperty OpIconProperty =
            DependencyProperty.Register("OpIcon", typeof(ImageSource), typeof(PhotoLeftItemDataSource), new FrameworkPropertyMetadata(Application.Current.Resources["Image_Phoebe"] as ImageSource));
        public PhotoLeftItemDataSource()
        {
        }

        public PhotoEditOptTypes OpType
        {
            get
            {
                return (PhotoEditOptTypes)GetValue(OpTypeProperty);
            }
            set
            {
                SetValue(OpTypeProperty, value);
            }
        }

        public string OpName
        {
            get
            {
                return (string)GetValue(OpNameProperty);
            }
            set
            {
                SetValue(OpNameProperty, value);
            }
        }

        public ImageSource OpIcon
        {
            get
            {
                return (ImageSource)GetValue(OpIconProperty);
            }
            set
            {
                SetValue(OpIconProperty, value);
            }
        }
    }
}
