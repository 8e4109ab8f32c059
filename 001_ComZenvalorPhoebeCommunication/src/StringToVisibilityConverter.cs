/*
 * Turns a bound string into a WPF Visibility: text shows the element, while null, empty or an
 * unset binding collapses it; converting back throws.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Com.Zenvalor.Phoebe.Communication
{
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return Visibility.Collapsed;

            // A null reference casts to string without error and collapses below, but a non-string
            // value throws InvalidCastException here.
            string info = (string)value;
            if (string.IsNullOrEmpty(info))
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
