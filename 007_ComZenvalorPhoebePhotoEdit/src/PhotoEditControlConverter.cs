/*
 * WPF binding converters for the photo-edit panel. Two single-value converters turn a
 * PhotoEditOptTypes value into a localized label looked up through PhoebeGlobalUtil.GetStringByID.
 * Two multi-value converters take a current index and a total count, clamp the index into range
 * and present it one-based, either as an "n/total" caption with a localized suffix or as a double
 * for a slider. Every conversion is one-way, and each ConvertBack throws NotImplementedException.
 */
#region Usings

using System;
using System.Windows.Data;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

#endregion

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    [ValueConversion(typeof(PhotoSize), typeof(String))]
    public class PhotoEditOpToTxtBlockContentConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null value throws here, and a boxed value of an unrelated type throws
            // InvalidCastException.
            PhotoEditOptTypes OpType = (PhotoEditOptTypes)value;
            // Stays empty for any operation type without a case below, so such items get a blank
            // label.
            String result = String.Empty;

            // Each case maps one operation to its resource ID; TEXT, WATERMARK and PHOTOEFFECT are
            // covered here but not in the control-content converter below.
            switch (OpType)
            {
                case PhotoEditOptTypes.COLOR:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_ColorAdjust");
                    break;
                case PhotoEditOptTypes.CROP:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_CropAdjust");
                    break;
                case PhotoEditOptTypes.LIGHT:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_LightAdjust");
                    break;
                case PhotoEditOptTypes.ROTATE:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_RotateAdjust");
                    break;
                case PhotoEditOptTypes.SIZE:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_SizeAdjust");
                    break;
                case PhotoEditOptTypes.SKIN:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_SkinAdjust");
                    break;
                case PhotoEditOptTypes.TEXT:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_PersonalText");
                    break;
                case PhotoEditOptTypes.WATERMARK:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_WaterPrint");
                    break;
                case PhotoEditOptTypes.PHOTOEFFECT:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_PhotoEffects");
                    break;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(PhotoSize), typeof(String))]
    public class PhotoEditOpToOpControlContentConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            PhotoEditOptTypes OpType = (PhotoEditOptTypes)value;
            String result = String.Empty;

            // Same lookup as the text-block converter, limited to COLOR, CROP, LIGHT, ROTATE, SIZE
            // and SKIN; TEXT, WATERMARK, PHOTOEFFECT and any other value yield an empty string.
            switch (OpType)
            {
                case PhotoEditOptTypes.COLOR:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_ColorAdjust");
                    break;
                case PhotoEditOptTypes.CROP:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_CropAdjust");
                    break;
                case PhotoEditOptTypes.LIGHT:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_LightAdjust");
                    break;
                case PhotoEditOptTypes.ROTATE:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_RotateAdjust");
                    break;
                case PhotoEditOptTypes.SIZE:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_SizeAdjust");
                    break;
                case PhotoEditOptTypes.SKIN:
                    result = PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditControl_SkinAdjust");
                    break;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(int), typeof(String))]
    public class PhotoEditDescTextBlockTextConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        /// <summary>
        /// values[0] is the current zero-based index and values[1] the total count; both must be
        /// boxed ints once they are set.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            // While either binding is still unresolved, WPF passes DependencyProperty.UnsetValue,
            // so an empty caption is shown instead of a failing int cast.
            if (values[0] == System.Windows.DependencyProperty.UnsetValue
                || values[1] == System.Windows.DependencyProperty.UnsetValue)
            {
                return String.Empty;
            }
            int index = (int)values[0];
            int count = (int)values[1];

            // With no items there is no caption; this check also stops count - 1 below from
            // producing -1.
            if (count <= 0)
            {
                return String.Empty;
            }
            // The index is clamped into [0, count-1] and then made one-based: with count 5, index
            // -2 becomes 1, index 2 becomes 3 and index 9 becomes 5.
            if (index < 0)
            {
                index = 0;
            }
            if (index >= count)
            {
                index = count - 1;
            }
            index += 1;
            
            // For index 2 and count 5, this yields "3/5" followed by the localized
            // SID_Public_Sheet suffix.
            return index.ToString() + "/" + count.ToString()+PhoebeGlobalUtil.GetStringByID("SID_Public_Sheet");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(int), typeof(double))]
    public class PhotoEditSliderValueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        /// <summary>
        /// Uses the same clamping as the caption converter but returns the one-based position as a
        /// double for a slider value.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            // Unresolved bindings and an empty collection give 0.0, which is below the smallest
            // real position of 1.0.
            if (values[0] == System.Windows.DependencyProperty.UnsetValue
                || values[1] == System.Windows.DependencyProperty.UnsetValue)
            {
                return 0.0;
            }
            int index = (int)values[0];
            int count = (int)values[1];

            if (count <= 0)
            {
                return 0.0;
            }
            if (index < 0)
            {
                index = 0;
            }
            // With count 4, index 7 is clamped to 3 and returned as 4.0, while index -1 becomes
            // 1.0.
            if (index >= count)
            {
                index = count - 1;
            }
            index += 1;

            return (double)index;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
