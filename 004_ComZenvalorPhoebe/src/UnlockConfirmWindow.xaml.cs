/*
 * Asks for the lock password and reports through IsOKButtonProperty whether the unlock was
 * confirmed. Only a non-empty password that LockPhoebeAssistant accepts sets it to true, while
 * Cancel leaves it false. A static flag marks that an instance exists from construction until its
 * hide animation finishes. On load the window focuses the password box and forces itself to the
 * foreground, and BringtoTop lets other code do the same later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// UnlockConfirmWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UnlockConfirmWindow : AnimationWindow
    {
        /// <summary>
        /// Shared across all instances: true from the constructor until
        /// WindowLeftAnimation_Completed runs.
        /// </summary>
        public static bool bIsExsitOne = false;
        public UnlockConfirmWindow()
        {
            InitializeComponent();
            UnlockConfirmWindow.bIsExsitOne = true;
            // only a confirmed password unlocks; closing the dialog any other way leaves it locked
            IsOKButtonProperty = false;
        }
        private void OKBtun_Click(object sender, RoutedEventArgs e)
        {
            if (ConfirmPsw())
            {
                IsOKButtonProperty = true;
                HideWindowAnimation();

            }
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }
        /// <summary>
        /// Rejects an empty password before asking LockPhoebeAssistant, keeping focus on the box
        /// and showing a tip. On success it sets the result and starts hiding by itself.
        /// </summary>
        private bool ConfirmPsw()
        {
            string sCurrentPsw = this.passwordBox.Password;
            if (string.IsNullOrEmpty(sCurrentPsw))
            {
                this.passwordBox.Focus();
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_EmptyPasswd"), this.passwordBox);
                return false;
            }
            if (LockPhoebeAssistant.UniqueInstance.ConfirmPsw(sCurrentPsw))
            {
                IsOKButtonProperty = true;
                HideWindowAnimation();
                return true;
            }
            ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdError"), this.passwordBox);
            return false;
        }
        public void BringtoTop()
        {
            PhoebeGlobalUtil.ForceForegroundWindow(this);
        }
        /// <summary>
        /// Clears the flag only after the base completion handling, that is, when the leave
        /// animation ends rather than when hiding starts.
        /// </summary>
        protected override void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            base.WindowLeftAnimation_Completed(sender, e);
            UnlockConfirmWindow.bIsExsitOne = false;
        }
        private void AnimationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.passwordBox.Focus();
            PhoebeGlobalUtil.ForceForegroundWindow(this);

        }

    }
}
