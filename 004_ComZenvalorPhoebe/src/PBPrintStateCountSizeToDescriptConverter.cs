/*
 * WPF multi-binding converter that turns a photo basket's print state, a photo count and a photo
 * size into a localized description string. The bound values are read by position: state first,
 * then count, then size. If any of them is still unset, or the state is anything but Printing, it
 * returns an empty string.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe
{
    public class PBPrintStateCountSizeToDescriptConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // An unresolved binding returns an empty string here, so the casts below never see
            // UnsetValue.
            if (values[0] == DependencyProperty.UnsetValue ||
               values[1] == DependencyProperty.UnsetValue||
               values[2] == DependencyProperty.UnsetValue)
                return "";

            PhotosBasketPrintStates pbps = (PhotosBasketPrintStates)values[0];

            int count = (int)values[1];

            PhotoSize ps = (PhotoSize)values[2];

            if (pbps == PhotosBasketPrintStates.Printing)
            {
                 // When the size is Type_None, the size slot in the format string gets the advice
                 // text instead of a size description.
                 return String.Format(PhoebeGlobalUtil.GetStringByID("SID_PhotosBasket_Descrip_PrintAdd"),
                     ps == PhotoSize.Type_None ? PhoebeGlobalUtil.GetStringByID("SID_PhotosBasket_AdviceSize") : PrintCommunicatewithPELVITIX.UniqueInstance.GetRulyDesbyPhotoSize(ps),
                     count);
            }
            else
                return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
