/*
 * Tip window closed with the hide animation. When that animation finishes, the window reports the
 * "tip next" checkbox through DialogResult and then closes. Checked gives false and unchecked
 * gives true, so a caller using ShowDialog gets the reverse of the checkbox state.
 */
using System.Windows;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// FirstTooltipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FirstTooltipWindow : AnimationWindow
    {
        public FirstTooltipWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            HideWindowAnimation();
        }

        /// <summary>
        /// The result is set here, after the hide animation has completed, rather than in the
        /// button handler.
        /// </summary>
        protected override void WindowLeftAnimation_Completed(object sender, System.EventArgs e)
        {
            if (PART_TipNextCheckBox.IsChecked == true)
            {
                // Setting DialogResult is only allowed on a window opened with ShowDialog; WPF
                // throws otherwise.
                this.DialogResult = false;
            }
            else
            {
                this.DialogResult = true;
            }

            this.Close();
        }
    }
}
