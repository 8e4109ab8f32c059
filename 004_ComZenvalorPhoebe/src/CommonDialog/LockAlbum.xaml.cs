/*
 * Dialog that asks for a password twice before an album is locked. It caps each entry at 12
 * characters and shows error tips for mismatched, empty or all-space input. When the input is
 * valid, it sets IsOKButtonProperty to true and closes with the hide animation. The caller reads
 * IsOKButtonProperty and then GetPassword to get the result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Common;

namespace Com.Zenvalor.Phoebe.CommonDialog
{
    /// <summary>
    /// LockAlbum.xaml 的交互逻辑
    /// </summary>
    public partial class LockAlbum : AnimationWindow
    {
        public LockAlbum()
        {
            InitializeComponent();
            this.PasswordBox1.Focus();
            // Both boxes share one handler, so the 12-character cap applies to each box on its
            // own.
            this.PasswordBox1.PasswordChanged += new RoutedEventHandler(PasswordBox_PasswordChanged);
            this.PasswordBox2.PasswordChanged += new RoutedEventHandler(PasswordBox_PasswordChanged);
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwdBox = sender as PasswordBox;
            // Setting Password to the truncated text raises PasswordChanged again. On that second
            // pass the length is exactly 12, so the handler does not loop.
            if (passwdBox.Password.Length > 12)
            {
                passwdBox.Password = passwdBox.Password.Substring(0, 12);
                PhoebeGlobalUtil.SetSelection(passwdBox, passwdBox.Password.Length, 0);
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdTooLang"), passwdBox);
            }
        }
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }
        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            // The check runs on the raw, untrimmed text, so "abc " and "abc" count as a mismatch.
            if (PasswordBox1.Password != PasswordBox2.Password)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdInconsistent"), PasswordBox2);
                return;
            }
            // The trimmed value is used only to reject input that is empty or all spaces. The
            // password that is kept still has its leading and trailing spaces.
            string pwd = PasswordBox1.Password.Trim();
            if(string.IsNullOrEmpty(pwd))
            {
                // Chooses the message: "enter a password" for truly empty input, "not all spaces"
                // for input made only of spaces.
                if (string.IsNullOrEmpty(PasswordBox1.Password))
                {
                    PasswordBox1.Focus();
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_EnterPasswd"), PasswordBox1);
                }
                else
                {
                    PasswordBox1.Focus();
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NotAllSpace"), PasswordBox1);
                }
                return;
            }
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }
        /// <summary>
        /// Sets the OK button from the box that raised the event alone, so the button can be
        /// enabled while the other box is still empty.
        /// </summary>
        private void PasswordBox_TextInput(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty((sender as PasswordBox).Password))
            {
                this.OK_Button.IsEnabled = true;
            }
            else
            {
                this.OK_Button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns the raw text with no trimming; callers get exactly what was typed in the first
        /// box.
        /// </summary>
        public string GetPassword()
        {
            if (string.IsNullOrEmpty(PasswordBox1.Password))
            {
                return string.Empty;
            }
            return PasswordBox1.Password;
        }
    }
}
