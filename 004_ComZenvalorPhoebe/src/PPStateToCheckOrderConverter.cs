/*
 * WPF value converter that picks the label for a print project's order button from the project's
 * execution state.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe
{
    [ValueConversion(typeof(PrintProjectExecuteStates), typeof(String))]
    public class PPStateToCheckOrderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PrintProjectExecuteStates pps = (PrintProjectExecuteStates)value;
            // The states are compared as integers, so only states whose value is above
            // OrderPrinting get the check-order text. OrderPrinting itself and lower states get
            // the pay-order text.
            if ((int)pps > (int)PrintProjectExecuteStates.OrderPrinting)
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_CheckOrder");
            else
                return PhoebeGlobalUtil.GetStringByID("SID_PrintProject_PayOrder");
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back ignores the label and always returns NoExcute.
            return PrintProjectExecuteStates.NoExcute;
        }
    }
}
