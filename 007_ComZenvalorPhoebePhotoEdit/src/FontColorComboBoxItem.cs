/*
 * Holds one colour choice as a SolidColorBrush dependency property, so a combo box item template
 * can bind to FontColor. No default is registered, so it is null until assigned.
 */
using System.Windows;
using System.Windows.Media;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class FontColorComboBoxItem : DependencyObject
    {
        public FontColorComboBoxItem()
        {
        }

        public SolidColorBrush FontColor
        {
            get { return (SolidColorBrush)GetValue(FontColorPropty); }
            set { SetValue(FontColorPropty, value); }
        }

        public static readonly DependencyProperty FontColorPropty = DependencyProperty.Register(
            "FontColor",
            typeof(SolidColorBrush),
            typeof(FontColorComboBoxItem));
    }
}
