/*
 * Code-behind for a user control showing print project details. Its mouse-up handler calls
 * PrintProjectManager.ViewUploadProcess only when the control's DataContext is a PrintProject, and
 * does nothing otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.PrintPhotoControl
{
    public partial class PrintProjectInfoBar : UserControl
    {
        public PrintProjectInfoBar()
        {
            InitializeComponent();
        }

        private void ViewProcess_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext!=null && this.DataContext is PrintProject)
            {
                PrintProjectManager.ViewUploadProcess();
            }
        }
    }
}
