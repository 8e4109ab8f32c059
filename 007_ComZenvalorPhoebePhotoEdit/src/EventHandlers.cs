/*
 * Declares one delegate taking a sender object and WPF RoutedEventArgs.
 */
using Com.Zenvalor.Phoebe.PhotoEdit;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public delegate void SelectedPhotoChangedHandler(object sender, System.Windows.RoutedEventArgs e);
}
