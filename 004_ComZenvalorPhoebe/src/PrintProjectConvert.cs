/*
 * Converts a print project's PrintProjectExecuteStates into what its row shows: a description that
 * can include the order number, a foreground brush, an enabled flag and a caption. Each converter
 * tests the state with an if/else chain in which the first matching branch decides the result.
 * Strings come from PhoebeGlobalUtil.GetStringByID. The single-value converters return NoExcute
 * from ConvertBack whatever the incoming value, while the description converter throws there.
 */
using System;
using System.Windows.Data;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Windows.Media;
using System.Windows;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// 打印订单转换为打印描述
    /// values : PrintProjectExecuteState, orderNumber
    /// </summary>
    [ValueConversion(typeof(PrintProjectExecuteStates), typeof(string))]
    public class PPStateOrderNumToDescriptionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            // If either binding is still unresolved, the description stays unchanged and the
            // invalid casts below are avoided.
            if ((values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            PrintProjectExecuteStates executeState = (PrintProjectExecuteStates)values[0];
            // This is a direct string cast, so values[1] must be a string or null; a null argument
            // formats as empty text in String.Format.
            string orderNum = (string)values[1];

            if (executeState == PrintProjectExecuteStates.NoExcute)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_NotUpload");
            }
            else if (executeState == PrintProjectExecuteStates.UploadPrintPhoto)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_Uploading");
            }
            else if (executeState == PrintProjectExecuteStates.UploadZenvalorAddress)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_Uploaded");
            }
            else if (executeState == PrintProjectExecuteStates.OrderWaitPuchase)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_WaitPay");
            }
            else if (executeState == PrintProjectExecuteStates.UploadPrintPhoto)
            {
                return String.Format(PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_Producing"), orderNum);
            }
            else if (executeState == PrintProjectExecuteStates.Error)
            {
                // For the order-related texts, orderNum is substituted into the localized template
                // through String.Format. A template that refers to any index above 0 throws
                // FormatException, because only one argument is passed.
                return String.Format(PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_GeneralError"), orderNum);
            }
            else if (executeState == PrintProjectExecuteStates.Error)
            {
                return String.Format(PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_Illegal"), orderNum);
            }
            else if (executeState == PrintProjectExecuteStates.Error)
            {
                return String.Format(PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_Canceled"), orderNum);
            }
            else if (executeState == PrintProjectExecuteStates.OrderPrintFini)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_Expressed");
            }
            else if (executeState == PrintProjectExecuteStates.OrderShipped)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_Success");
            }
            else if (executeState == PrintProjectExecuteStates.OrderWaitPuchase)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_CheckPurchase");
            }
            else
            {
                // Any state not matched above gets the generic error description.
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateDescript_Error");
            }
        }

        /// <summary>
        /// Throws, so the description converter works only in one-way multi-bindings.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 打印订单转换为前景色
    /// values : PrintProjectExecuteState
    /// </summary>
    [ValueConversion(typeof(PrintProjectExecuteStates), typeof(SolidColorBrush))]
    public class PPStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be a boxed PrintProjectExecuteStates; the cast throws on anything else.
            PrintProjectExecuteStates states = (PrintProjectExecuteStates)value;
            if (states == PrintProjectExecuteStates.NoExcute ||
                states == PrintProjectExecuteStates.NoExcute)
            {
                // Only NoExcute uses the theme brush from the InfoBarTitleTextColor resource.
                // Every other state is drawn in a red brush built from RGB (193, 0, 0), created
                // afresh on each call.
                return Application.Current.Resources["InfoBarTitleTextColor"] as SolidColorBrush;
            }
            else
            {
                return new SolidColorBrush(Color.FromRgb(193, 0, 0));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns NoExcute whatever the value, so a two-way binding would write that state
            // back to the source.
            return PrintProjectExecuteStates.NoExcute;
        }
    }

    /// <summary>
    /// 打印订单转换为可用性
    /// values : PrintProjectExecuteState
    /// </summary>
    [ValueConversion(typeof(PrintProjectExecuteStates), typeof(bool))]
    public class PPStateToEnableConverter : IValueConverter
    {
        //states=2和3的不可选，状态=1的，如果是右侧的页面，可选
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PrintProjectExecuteStates states = (PrintProjectExecuteStates)value;
            if (states == PrintProjectExecuteStates.UploadPrintPhoto
                || states == PrintProjectExecuteStates.UploadZenvalorAddress)
            {
                return false;
            }
            else if (states == PrintProjectExecuteStates.NoExcute && parameter != null && (parameter as String).CompareTo("PutInCart") == 0)
            {
                return false;
            }
            else
            {
                // States not handled above, such as OrderWaitPuchase, stay enabled.
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Same constant NoExcute as the color converter, whatever value comes back.
            return PrintProjectExecuteStates.NoExcute;
        }
    }

    /// <summary>
    /// 获取caption
    /// values : PrintProjectExecuteState
    /// </summary>
    [ValueConversion(typeof(PrintProjectExecuteStates), typeof(string))]
    public class PPStateToCaptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PrintProjectExecuteStates states = (PrintProjectExecuteStates)value;
            // Only four states have captions. The rest return an empty string, which clears the
            // caption instead of leaving it unchanged as Binding.DoNothing would.
            if (states == PrintProjectExecuteStates.OrderWaitPuchase)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateCaption_WaitPay");
            }
            else if (states == PrintProjectExecuteStates.UploadPrintPhoto)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateCaption_Producing");
            }
            else if (states == PrintProjectExecuteStates.OrderPrintFini)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateCaption_Expressed");
            }
            else if (states == PrintProjectExecuteStates.OrderShipped)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_StateCaption_Success");
            }
            else
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return PrintProjectExecuteStates.NoExcute;
        }
    }

}
