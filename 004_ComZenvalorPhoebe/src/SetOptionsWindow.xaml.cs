/*
 * Loads the stored options into the window's controls when it is built, and on OK copies them back
 * into OptionsManager, saves them, resets the proxy and updates the lock settings held by
 * LockPhoebeAssistant. A lock password chosen through the password dialog waits in m_sNewLockPsw
 * until OK and is dropped on Cancel. Closing the window clears the global flag that marks it as
 * open.
 */
using System;
using System.Windows;
using Com.Zenvalor.Phoebe.Common;
using Com.Zenvalor.Phoebe.CommonDialog;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// The options the OptionsManager keeps (config.xml), one tab per OPTIONS value. OK saves
    /// them; a changed proxy is applied at once.
    /// </summary>
    public partial class SetOptionsWindow : AnimationWindow
    {
        // the lock password set in this window; null while it is unchanged
        private string m_sNewLockPsw = null;

        /// <summary>
        /// The button captions come from the string table, and LoadOptions runs last so the
        /// controls hold the stored values before the window is shown.
        /// </summary>
        public SetOptionsWindow()
        {
            InitializeComponent();
            OKBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
            CancelBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel");
            LoadOptions();
        }

        public void SetInitTab(OPTIONS tab)
        {
            // The tab index is the OPTIONS value itself, so the order of the tabs must match the
            // order of that enum.
            OptionsTabControl.SelectedIndex = (int)tab;
        }

        private void LoadOptions()
        {
            AutoStartCheckBox.IsChecked = OptionsManager.AutoStartValue == AutoStartValues.AutoStart;
            // If the stored mode is neither Mini nor Exit, neither button is checked, and
            // SaveOptions then stores Mini.
            CloseToTrayRadioButton.IsChecked = OptionsManager.CloseWindowMode_Mode == CloseWindowModes.Mini;
            CloseExitRadioButton.IsChecked = OptionsManager.CloseWindowMode_Mode == CloseWindowModes.Exit;
            CloseRemindCheckBox.IsChecked = OptionsManager.CloseWindowMode_IsRemind;

            // The combo box items must follow the order of ProxyTypes, because the enum value is
            // used directly as the index.
            ProxyTypeComboBox.SelectedIndex = (int)OptionsManager.Proxy_Type;
            ProxyServerTextBox.Text = OptionsManager.Proxy_ServerAddr;
            ProxyPortTextBox.Text = OptionsManager.Proxy_Port;
            ProxyUsernameTextBox.Text = OptionsManager.Proxy_Username;
            ProxyPasswordBox.Password = OptionsManager.Proxy_Password;
            ProxyDomainTextBox.Text = OptionsManager.Proxy_Domain;

            DownloadPathTextBox.Text = OptionsManager.Download_DefaultPath;
            DownloadSyncPathTextBox.Text = OptionsManager.Download_DefaultPath_Sync;

            // If the stored mode is none of the three, no button is checked, and SaveOptions then
            // falls back to ASKADD.
            FileWatchAskRadioButton.IsChecked = OptionsManager.MyFileWatchModes == FileWatchModes.ASKADD;
            FileWatchTipRadioButton.IsChecked = OptionsManager.MyFileWatchModes == FileWatchModes.TIP;
            FileWatchBackgroundRadioButton.IsChecked = OptionsManager.MyFileWatchModes == FileWatchModes.BACKGROUND;

            LockWhenStartCheckBox.IsChecked = LockPhoebeAssistant.UniqueInstance.lockInfo.bLockWhenStart;
            // Locking at start needs a lock password, which the Lock tab's button sets.
            LockWhenStartCheckBox.IsEnabled = !string.IsNullOrEmpty(LockPhoebeAssistant.UniqueInstance.lockInfo.sLockPsw);
        }

        /// <summary>
        /// Copies the controls into the OptionsManager and saves config.xml.
        /// </summary>
        public void SaveOptions()
        {
            // IsChecked is a nullable bool, so comparing it with true treats an unset box as
            // false.
            bool bAutoStart = AutoStartCheckBox.IsChecked == true;
            // SetAutoRun is called only when the box differs from the stored value, so an
            // unchanged setting leaves the autorun setup alone.
            if (bAutoStart != (OptionsManager.AutoStartValue == AutoStartValues.AutoStart))
            {
                OptionsManager.AutoStartValue = bAutoStart ? AutoStartValues.AutoStart : AutoStartValues.NotAutoStart;
                CommonUtil.SetAutoRun(bAutoStart);
            }
            OptionsManager.CloseWindowMode_Mode = (CloseExitRadioButton.IsChecked == true) ? CloseWindowModes.Exit : CloseWindowModes.Mini;
            OptionsManager.CloseWindowMode_IsRemind = CloseRemindCheckBox.IsChecked == true;

            // SelectedIndex is -1 when nothing is selected, and Math.Max turns that into 0, the
            // first ProxyTypes value.
            OptionsManager.Proxy_Type = (ProxyTypes)Math.Max(0, ProxyTypeComboBox.SelectedIndex);
            OptionsManager.Proxy_ServerAddr = ProxyServerTextBox.Text.Trim();
            OptionsManager.Proxy_Port = ProxyPortTextBox.Text.Trim();
            OptionsManager.Proxy_Username = ProxyUsernameTextBox.Text.Trim();
            // The password is stored as typed, so it keeps any leading or trailing spaces, while
            // the text fields are trimmed.
            OptionsManager.Proxy_Password = ProxyPasswordBox.Password;
            OptionsManager.Proxy_Domain = ProxyDomainTextBox.Text.Trim();

            OptionsManager.Download_DefaultPath = DownloadPathTextBox.Text.Trim();
            OptionsManager.Download_DefaultPath_Sync = DownloadSyncPathTextBox.Text.Trim();

            if (FileWatchTipRadioButton.IsChecked == true)
            {
                OptionsManager.MyFileWatchModes = FileWatchModes.TIP;
            }
            else if (FileWatchBackgroundRadioButton.IsChecked == true)
            {
                OptionsManager.MyFileWatchModes = FileWatchModes.BACKGROUND;
            }
            else
            {
                OptionsManager.MyFileWatchModes = FileWatchModes.ASKADD;
            }

            // The new proxy values are already in OptionsManager when ResetProxy runs.
            OptionsManager.SaveOptions();
            Proxy.ResetProxy();

            LockInfo lockInfo = LockPhoebeAssistant.UniqueInstance.lockInfo;
            bool bLockWhenStart = LockWhenStartCheckBox.IsChecked == true;
            // The lock info is written only for a new password or a changed, enabled checkbox.
            // While the box is disabled its state never causes a save.
            if (m_sNewLockPsw != null || (LockWhenStartCheckBox.IsEnabled && bLockWhenStart != lockInfo.bLockWhenStart))
            {
                // A password set in this window takes precedence; otherwise the stored one is
                // kept.
                string sLockPsw = (m_sNewLockPsw != null) ? m_sNewLockPsw : lockInfo.sLockPsw;
                // The first argument is true only when a password exists. The current LockState is
                // passed back unchanged.
                LockPhoebeAssistant.UniqueInstance.SaveLockInfo(!string.IsNullOrEmpty(sLockPsw), bLockWhenStart, sLockPsw, LockPhoebeAssistant.s_sDefaultPasswd, lockInfo.LockState);
            }
        }

        /// <summary>
        /// The program's lock password, asked twice in the password dialog; it is saved with OK.
        /// </summary>
        private void SetLockPswBtn_Click(object sender, RoutedEventArgs e)
        {
            LockAlbum pswDialog = new LockAlbum();
            pswDialog.Owner = this;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(pswDialog);
            pswDialog.ShowWindowAnimation();
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog leaves both the
            // pending password and the checkbox as they were.
            if (pswDialog.ShowDialog() != true)
            {
                return;
            }
            m_sNewLockPsw = pswDialog.GetPassword();
            // Now that a password exists, the user may tick locking at start.
            LockWhenStartCheckBox.IsEnabled = true;
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            SaveOptions();
            IsOKButtonProperty = true;
            HideWindowAnimation();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only hides the window, so neither the control values nor m_sNewLockPsw are
            // written.
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }

        private void SetOptionsWindow_Closed(object sender, EventArgs e)
        {
            GlobalData.s_bIsOptionsSetWinExists = false;
        }
    }
}
