/*
 * Lets the user tick or clear all seven image-format checkboxes at once through two mouse-press
 * handlers; no other state is kept, and the checkboxes come from the control's markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// SetPhoebeViewGuidanceUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class SetPhoebeViewGuidanceUserControl : System.Windows.Controls.UserControl
    {
        public SetPhoebeViewGuidanceUserControl()
        {
            // Must run before either handler touches the CheckBox fields, since it builds them
            // from the markup.
            InitializeComponent();

        }

        #region 全选与全取消

        /// <summary>
        /// Runs on button press, not release; each checkbox that was clear raises its own Checked
        /// event.
        /// </summary>
        private void SelectAll_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //设置界面上的checkbox为都选中
            this.CheckBox_BMP.IsChecked = true;
            this.CheckBox_GIF.IsChecked = true;
            this.CheckBox_JPG.IsChecked = true;
            this.CheckBox_PNG.IsChecked = true;
            this.CheckBox_PSD.IsChecked = true;
            this.CheckBox_RAW.IsChecked = true;
            this.CheckBox_TIF.IsChecked = true;

        }

        /// <summary>
        /// Mirror of SelectAll, so a new format checkbox must be added to both lists.
        /// </summary>
        private void CancelAll_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            //设置界面上的checkbox为都全取消
            this.CheckBox_BMP.IsChecked = false;
            this.CheckBox_GIF.IsChecked = false;
            this.CheckBox_JPG.IsChecked = false;
            this.CheckBox_PNG.IsChecked = false;
            this.CheckBox_PSD.IsChecked = false;
            this.CheckBox_RAW.IsChecked = false;
            this.CheckBox_TIF.IsChecked = false;
        }

        #endregion

    }
}
