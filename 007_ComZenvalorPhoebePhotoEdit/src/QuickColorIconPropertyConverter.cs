/*
 * One-way binding converter that maps a QuickColorEnum value to an icon image held in the
 * application resources; converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 色温效果图片转换器
    /// </summary>
    public class QuickColorIconPropertyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws for null or for a boxed value of another type, such as a
            // string.
            QuickColorEnum QuickColorType = (QuickColorEnum)value;
            ImageSource img = null;
            switch (QuickColorType)
            {
                case QuickColorEnum.CLOUDY:
                    // The as cast gives null when the key is missing or holds something other than
                    // an ImageSource, so the bound image is left empty instead of failing.
                    img = Application.Current.Resources["Image_CloudyIconImage"] as ImageSource;
                    break;
                case QuickColorEnum.SHADOW:
                    img = Application.Current.Resources["Image_ShadowIconImage"] as ImageSource;
                    break;
                case QuickColorEnum.SUN:
                    img = Application.Current.Resources["Image_SunIconImage"] as ImageSource;
                    break;
                case QuickColorEnum.INCANDESCENTLAMP:
                    img = Application.Current.Resources["Image_IncandescentLampIconImage"] as ImageSource;
                    break;
                case QuickColorEnum.FLUORESCENTLAMP:
                    img = Application.Current.Resources["Image_FluorescentLampIconImage"] as ImageSource;
                    break;
                case QuickColorEnum.FLASH:
                    img = Application.Current.Resources["Image_FlashIconImage"] as ImageSource;
                    break;
                // Any other enum value falls back to the flash icon.
                default:
                    img = Application.Current.Resources["Image_FlashIconImage"] as ImageSource;
                    break;
            }
            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Because this throws, the converter only suits bindings that never write back to the
            // source.
            throw new NotSupportedException();
        }
    }
}
