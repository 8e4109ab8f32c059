/*
 * Picks the status icon for a transfer row from two booleans supplied by a multi-binding:
 * values[0] is a print-failed flag and values[1] a normal-transfer flag. Both are cast directly to
 * bool, so each bound value must be a bool. The icons are looked up by key in the application
 * resources.
 */
using System.Windows;


using System;


using System.Windows.Data;

using System.Windows.Media;

using System.Globalization;



using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

using Com.Zenvalor.Phoebe.FManager;



namespace Com.Zenvalor.Phoebe.Communication
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class ErrorFlagIconPropertyConverter: IMultiValueConverter
    {
         /// <summary>

        /// 转换源类型为布尔值转换成图标

        /// </summary>



        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)

        {

            bool bPrintFailed = (bool)values[0];
            bool bNormalTran = (bool)values[1];

            // Only the case where both flags are false gives the error icon. For example, (false,
            // false) returns Image_errortranjob, while (true, false), (false, true) and (true,
            // true) all return Image_noneicon.
            if (!bNormalTran)
            {
                if (!bPrintFailed)
                {
                    return Application.Current.Resources["Image_errortranjob"] as ImageSource;
                }
                else
                {
                    return Application.Current.Resources["Image_noneicon"] as ImageSource;
                }
            }
            else
            {
                return Application.Current.Resources["Image_noneicon"] as ImageSource;
            }            
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
