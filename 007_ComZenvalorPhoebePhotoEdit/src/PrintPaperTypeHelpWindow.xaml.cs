/*
 * Code-behind for a help window about print paper types; its close button runs the inherited hide
 * animation instead of closing the window.
 */
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// PrintPaperTypeHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrintPaperTypeHelpWindow : AnimationWindow
    {
        public PrintPaperTypeHelpWindow()
        {
            InitializeComponent();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            HideWindowAnimation();
        }
    }
}
