/*
 * Item for the quick brightness list, pairing a preview image with its QuickLightEnum value, both
 * stored as dependency properties that bindings can track.
 */
using System.Windows;
using System.Windows.Media;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 快捷亮度列表数据源
    /// </summary>
    public class QuickLightSetDataSource : DependencyObject
    {
          /// <summary>
        /// 亮度效果Image
        /// </summary>
        public static readonly DependencyProperty EffectImgPropty =
            DependencyProperty.Register("EffectImg", typeof(ImageSource), typeof(QuickLightSetDataSource));

        /// <summary>
        /// Only forwards to GetValue and SetValue, which bindings call directly; logic placed here
        /// would not run for them.
        /// </summary>
        public ImageSource EffectImg
        {
            get { return (ImageSource)GetValue(EffectImgPropty); }
            set { SetValue(EffectImgPropty, value); }
        }

        /// <summary>
        /// 亮度效果类型
        /// </summary>
        public static readonly DependencyProperty EffectTypePropty =
            DependencyProperty.Register("EffectType", typeof(QuickLightEnum), typeof(QuickLightSetDataSource));

        public QuickLightEnum EffectType
        {
            // With no metadata registered, an unset value reads as the enum's default.
            get { return (QuickLightEnum)GetValue(EffectTypePropty); }
            set { SetValue(EffectTypePropty, value); }
        }
    }
}
