/*
 * Item for the quick colour list, pairing a preview image with its QuickColorEnum value; both are
 * dependency properties, so bindings see changes.
 */
using System.Windows;
using System.Windows.Media;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 快捷色温列表数据源
    /// </summary>
    public class QuickColorSetDataSource : DependencyObject
    {
        /// <summary>
        /// 色温效果Image
        /// </summary>
        public static readonly DependencyProperty EffectImgPropty =
            DependencyProperty.Register("EffectImg", typeof(ImageSource), typeof(QuickColorSetDataSource));

        /// <summary>
        /// Bindings and XAML use the registered property directly, so any logic added to this
        /// wrapper would be bypassed.
        /// </summary>
        public ImageSource EffectImg
        {
            get { return (ImageSource)GetValue(EffectImgPropty); }
            set { SetValue(EffectImgPropty, value); }
        }

        /// <summary>
        /// 色温效果类型
        /// </summary>
        public static readonly DependencyProperty EffectTypePropty =
            DependencyProperty.Register("EffectType", typeof(QuickColorEnum), typeof(QuickColorSetDataSource));

        public QuickColorEnum EffectType
        {
            // Unset, this reads as the enum's default value, because the registration gives no
            // metadata.
            get { return (QuickColorEnum)GetValue(EffectTypePropty); }
            set { SetValue(EffectTypePropty, value); }
        }
    }
}
