/*
 * Modal dialog that records which of four paste choices the user picked in m_PasteFileEnum. Every
 * button, Cancel included, sets DialogResult to true, so callers must read m_PasteFileEnum rather
 * than DialogResult to tell the choices apart.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.CommonDialog
{
    /// <summary>
    /// PasteFileDiffWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PasteFileDiffWindow : AnimationWindow
    {
        /// <summary>
        /// Holds the user's choice after ShowDialog returns.
        /// </summary>
        public PasteFileEnum m_PasteFileEnum;


        public PasteFileDiffWindow()
        {
            this.InitializeComponent();
            // Defaults to Cancel, so a dialog closed without any button click still reports
            // Cancel.
            m_PasteFileEnum = PasteFileEnum.Cancel;
        }

        private void PART_ReplaceButton_Click(object sender, RoutedEventArgs e)
        {
            m_PasteFileEnum = PasteFileEnum.Replace;
            this.DialogResult = true;
        }

        private void PART_SaveButton_Click(object sender, RoutedEventArgs e)
        {
            m_PasteFileEnum = PasteFileEnum.Save;
            this.DialogResult = true;
        }

        private void PART_SkipButton_Click(object sender, RoutedEventArgs e)
        {
            m_PasteFileEnum = PasteFileEnum.Skip;
            this.DialogResult = true;
        }

        private void PART_CancelButton_Click(object sender, RoutedEventArgs e)
        {
            m_PasteFileEnum = PasteFileEnum.Cancel;
            // DialogResult is true here as well, so Cancel is reported only through
            // m_PasteFileEnum.
            this.DialogResult = true;
        }
    }
}
