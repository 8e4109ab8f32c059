/*
 * Code-behind for a title bar whose close, minimize and maximize/restore buttons hand their clicks
 * to three static delegates assigned elsewhere. A button whose delegate is null does nothing when
 * clicked. The maximize toggle's checked state follows the application's main window: it is set at
 * construction and again after each click on that toggle. The close button takes its tooltip from
 * CloseToolTip each time the pointer enters it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// EditWindowTitle.xaml 的交互逻辑
    /// </summary>
    public partial class EditWindowTitle : UserControl
    {
        /// <summary>
        /// Static, so every instance of this title bar shares one delegate; assigning it again
        /// replaces the previous handler for all of them.
        /// </summary>
        public static GlobalDelegateWithNoArgs m_CloseButtonDelegate = null;
        public static GlobalDelegateWithNoArgs m_MinButtonDelegate = null;
        public static GlobalDelegateWithNoArgs m_MaxButtonDelegate = null;

        private string m_CloseButtobToolTip = string.Empty;

        public EditWindowTitle()
        {
            InitializeComponent();

            // Application.Current.MainWindow must already be set when this control is created.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                PART_MaxNormalButton.IsChecked = true;
            }
            else
            {
                PART_MaxNormalButton.IsChecked = false;
            }
        }

        private void PART_CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_CloseButtonDelegate != null)
            {
                m_CloseButtonDelegate();
            }
        }

        private void PART_MaxNormalButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_MaxButtonDelegate != null)
            {
                m_MaxButtonDelegate();
            }

            // The state is read after the delegate has run, so the toggle shows the state the
            // delegate left the window in. With a null delegate, the toggle is reset to the
            // window's unchanged state.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                PART_MaxNormalButton.IsChecked = true;
            }
            else
            {
                PART_MaxNormalButton.IsChecked = false;
            }
            
        }

        private void PART_MinButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_MinButtonDelegate != null)
            {
                m_MinButtonDelegate();
            }
        }


        public string CloseToolTip
        {
            get { return m_CloseButtobToolTip; }
            set { m_CloseButtobToolTip = value; }
        }

        private void PART_CloseButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // Assigned on each hover, so a change to CloseToolTip shows the next time the pointer
            // enters the button.
            PART_CloseButton.ToolTip = CloseToolTip;
        }
    }
}
