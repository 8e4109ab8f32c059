/*
 * A grid column whose AnimateWidth, a double that a storyboard can animate, is copied into Width
 * in pixels on each change. For example, AnimateWidth 120 gives a width of 120 px.
 */
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe
{
    class NEColumnDefinition:ColumnDefinition
    {
        public static readonly DependencyProperty AnimateWidthProperty =
         DependencyProperty.Register("AnimateWidth", typeof(double), typeof(NEColumnDefinition),
         new PropertyMetadata((double)0, AnimateWidth_PropertyChanged));

        private static void AnimateWidth_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            NEColumnDefinition columnDefinition = sender as NEColumnDefinition;
            double newWidth = (double)e.NewValue;
            columnDefinition.Width = new GridLength(newWidth, GridUnitType.Pixel);
        }
    }
}
