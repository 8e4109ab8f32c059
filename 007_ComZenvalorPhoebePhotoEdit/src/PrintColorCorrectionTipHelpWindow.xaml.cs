/*
 * Code-behind for an animated help window; clicking its close button calls the base window's
 * HideWindowAnimation instead of closing the window directly.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// PrintColorCorrectionTipHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrintColorCorrectionTipHelpWindow : AnimationWindow
    {
        public PrintColorCorrectionTipHelpWindow()
        {
            InitializeComponent();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            HideWindowAnimation();
        }
    }
}
