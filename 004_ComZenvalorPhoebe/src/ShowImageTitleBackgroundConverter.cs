/*
 * WPF value converter that picks the title bar's background brush from application resources,
 * based on how the image title is shown. Encrypt and DisplayBigPhoto each get their own brush. An
 * unset value or any other enum value falls back to the default tab brush.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Com.Zenvalor.Phoebe
{
    public class ShowImageTitleBackgroundConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return Application.Current.Resources["Key_DefaultTabPath"] as LinearGradientBrush;

            ShowImageTitleInfoEnum sit = (ShowImageTitleInfoEnum)value;

            // Each `as` cast returns null if the resource under that key is not of the named brush
            // type.
            if (sit == ShowImageTitleInfoEnum.Encrypt)
                return Application.Current.Resources["Key_DefaultTabEncrypt"] as SolidColorBrush;
            else if (sit == ShowImageTitleInfoEnum.DisplayBigPhoto)
                return Application.Current.Resources["InfoBarAboveMask"] as LinearGradientBrush;
            else
                return Application.Current.Resources["Key_DefaultTabPath"] as LinearGradientBrush;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
