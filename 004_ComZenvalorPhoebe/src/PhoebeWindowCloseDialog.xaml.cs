/*
 * Dialog that asks whether closing the main window should minimize it or exit, plus a
 * do-not-ask-again check box. The caller sets CloseWindowEnumProperty to preselect a radio button.
 * OK copies the controls back into both properties and sets IsOKButtonProperty to true before the
 * hide animation. Cancel sets it to false and leaves the properties as the caller set them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Interaction logic for PhoebeWindowCloseDialog.xaml
    /// </summary>
    public partial class PhoebeWindowCloseDialog : AnimationWindow
    {
        //0:MinWindow, 1:ExitWindow
        public int CloseWindowEnumProperty
        {
            get
            {
                return this.m_iCloseWindow;
            }
            // Only 1 selects Exit, and every other value checks MinWindow. For example, setting 5
            // checks MinWindow, but the getter still returns 5 until OK stores 0 or 1.
            set
            {
                m_iCloseWindow = value;
                if(m_iCloseWindow == 1)
                {
                    this.ExitRadioButton.IsChecked = true;
                    this.MinWindowRadioButton.IsChecked = false;
                }
                else
                {
                    this.ExitRadioButton.IsChecked = false;
                    this.MinWindowRadioButton.IsChecked = true;
                }
            }
        }

        public bool NotToTipProperty
        {
            get
            {
                return this.m_bNotToTip;
            }
            set
            {
                this.m_bNotToTip = value;
            }
        }

        private int m_iCloseWindow;
        private bool m_bNotToTip;

        public PhoebeWindowCloseDialog()
        {
            InitializeComponent();
            this.CertainButton.Focus();
        }

        private void CertainButton_Click(object sender, RoutedEventArgs e)
        {
            this.GetData();
            IsOKButtonProperty = true;

            HideWindowAnimation();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;

            HideWindowAnimation();
        }

        /// <summary>
        /// Runs only on OK. 1 means Exit and 0 means minimize, matching the setter, which also
        /// re-syncs both radio buttons.
        /// </summary>
        private void GetData()
        {
            this.NotToTipProperty = (bool)this.NotToTipCheckBox.IsChecked;
            if (this.ExitRadioButton.IsChecked == true)
            {
                this.CloseWindowEnumProperty = 1;
            }
            else
            {
                this.CloseWindowEnumProperty = 0;
            }
        }

        /// <summary>
        /// Keeps the two radio buttons mutually exclusive by hand: Exit is always set to the
        /// opposite of MinWindow after a click.
        /// </summary>
        private void MinWindowRadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.MinWindowRadioButton.IsChecked == true)
            {
                this.ExitRadioButton.IsChecked = false;
            }
            else
            {
                this.ExitRadioButton.IsChecked = true;
            }
        }

        private void ExitRadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.MinWindowRadioButton.IsChecked == true)
            {
                this.ExitRadioButton.IsChecked = false;
            }
            else
            {
                this.ExitRadioButton.IsChecked = true;
            }
        }
    }
}
