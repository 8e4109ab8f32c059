/*
 * Button bar for one print project. Each handler acts only when the bar's DataContext is a
 * PrintProject, and then calls PrintProjectManager to view, delete or check that project.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PrintPhotoControl
{
    /// <summary>
    /// Interaction logic for PrintProjectInfoBarButtonSets.xaml
    /// </summary>
    public partial class PrintProjectInfoBarButtonSets : UserControl
    {
        public PrintProjectInfoBarButtonSets()
        {
            InitializeComponent();
        }

        private void OnViewProjectBtnClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is PrintProject)
            {
                // The project passed in is taken from the main window's PrintProjectsListBox
                // selection, not from DataContext. The as cast yields null when the selection is
                // not a PrintProject.
                PrintProjectManager.EditPrintProject(GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem as PrintProject);
            }
        }

        private void OnDelProjectBtnClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is PrintProject)
            {
                // Takes no argument, so which project is removed is decided inside
                // PrintProjectManager.
                PrintProjectManager.DelProject();
            }
        }

        private void OnCheckCartBtnClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is PrintProject)
            {
                PrintProjectManager.CheckPrintProjState(GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem as PrintProject);
            }
        }
    }
}
