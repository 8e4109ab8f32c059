/*
 * Bindable pair for one quick skin preset: a preview image and the QuickSkinEnum effect it
 * applies. Neither property has metadata, so the image defaults to null and the type to the enum's
 * zero value. Bindings use the registered names "EffectImg" and "EffectType", not the field names.
 */
using System.Windows;
using System.Windows.Media;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class QuickSkinSetDataSource : DependencyObject
    {
        public static readonly DependencyProperty EffectImgPropty =
            DependencyProperty.Register("EffectImg", typeof(ImageSource), typeof(QuickSkinSetDataSource));

        public static readonly DependencyProperty EffectTypePropty =
            DependencyProperty.Register("EffectType", typeof(QuickSkinEnum), typeof(QuickSkinSetDataSource));

        public QuickSkinSetDataSource()
        {
        }

        public ImageSource EffectImg
        {
            get
            {
                return (ImageSource)GetValue(EffectImgPropty);
            }
            set
            {
                SetValue(EffectImgPropty, value);
            }
        }

        public QuickSkinEnum EffectType
        {
            get { return (QuickSkinEnum)GetValue(EffectTypePropty); }
            set { SetValue(EffectTypePropty, value); }
        }
    }
}
