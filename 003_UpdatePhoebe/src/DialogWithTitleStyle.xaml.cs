/*
 * Code-behind for a resource dictionary's window chrome. Its event handlers climb the visual tree
 * from the clicked element to the hosting Window, then drag that window on a title press or close
 * it from the close button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Reflection;

namespace UpdatePhoebe
{
    public partial class DialogWithTitleStyle : ResourceDictionary
    {
        private Window GetParentWindow(DependencyObject dObject)
        {
            while (dObject != null)
            {
                // Steps up before testing, so the starting element itself is never returned;
                // yields null when no ancestor is a Window.
                dObject = VisualTreeHelper.GetParent(dObject);
                if (dObject is Window)
                {
                    return dObject as Window;
                }
            }
            return null;
        }

        private void Title_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Window window = GetParentWindow(sender as DependencyObject);
            if (window != null)
            {
                window.DragMove();
            }
        }

        private void DWT_CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Window window = GetParentWindow(sender as DependencyObject);
            if (window != null)
            {
                try
                {
                    // DialogResult may only be set on a window opened with ShowDialog, so a
                    // private Window field is read by reflection to tell which kind this is. Any
                    // exception here skips Close.
                    Boolean bValue = (Boolean)typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
                    if (bValue)
                    {
                        window.DialogResult = false;
                    }
                    window.Close();
                }
                catch (Exception ex)
                {
                }
            }
        }
    }
}
