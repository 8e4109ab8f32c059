using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe
{
    public class NERowDefinition : RowDefinition
    {
        /// <summary>
        /// As NEColumnDefinition, for the height: the animated double is copied into Height as pixels.
        /// </summary>
        public static readonly DependencyProperty AnimateHeightProperty =
         DependencyProperty.Register("AnimateHeight", typeof(double), typeof(NERowDefinition),
         new PropertyMetadata((double)0, AnimateHeight_PropertyChanged));

        private static void AnimateHeight_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            NERowDefinition rowDefinition = sender as NERowDefinition;
            double newHeight = (double)e.NewValue;
            rowDefinition.Height = new GridLength(newHeight, GridUnitType.Pixel);
        }
    }
}
