/*
 * Keeps the application's lock settings in one in-memory LockInfo, held by a single lazily created
 * instance, and stores them under the current-user registry subkey named by
 * LoginAssistant.s_sRegistryLocation. InitLockInfo loads the values and decrypts the password with
 * the key it is given. SaveLockInfo writes all settings, and SaveLockState writes only the lock
 * flag. SetLockState moves the main window between hidden-to-tray locked mode and shown normal
 * mode, swapping the tray menu and icon and storing the new state. ConfirmPsw checks typed text
 * against the decrypted password held in memory. Each flag is a one-byte binary value, and only
 * first byte 1 counts as true.
 */
using System;
using System.Windows.Controls;
using Microsoft.Win32;

using Com.Zenvalor.Phoebe.Communication;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// In-memory copy of the lock settings. If the registry subkey or a value is missing, the
    /// defaults (no lock, no lock at start, empty password, Normal) stay in place.
    /// </summary>
    public class LockInfo
    {
        public bool bUseLock = false;
        public bool bLockWhenStart = false;
        public string sLockPsw = string.Empty;
        public MainWindowState LockState = MainWindowState.Normal;
    }

    public class LockPhoebeAssistant
    {
        public static readonly string s_sDefaultPasswd = "D00000000D";
        public static readonly int m_MaxDesc = 20;

        /// <summary>
        /// The empty static constructor stops the runtime from initializing this type early, so the
        /// instance is built on the first read of UniqueInstance. Type initialization guarantees it
        /// is built only once, even across threads.
        /// </summary>
        private class LockPhoebeAssistantCreate
        {
            static LockPhoebeAssistantCreate()
            { }

            internal static readonly LockPhoebeAssistant uniqueInstance = new LockPhoebeAssistant();
        }

        private LockPhoebeAssistant()
        {
            return;
        }

        public static LockPhoebeAssistant UniqueInstance
        {
            get { return LockPhoebeAssistantCreate.uniqueInstance; }
        }

        private string m_sLockPswRegKey = "LockPsw";
        private string m_sLockStateRegKey = "IsLocked";
        private string m_sLockSetRegKey = "LockSet";
        private string m_sLockwhenStartRegKey = "LockwhenStart";

        public LockInfo lockInfo = new LockInfo();

        /// <summary>
        /// True locks: the window hides to the tray, the tray menu becomes the
        /// TrayIconUnlockContextMenu resource, and Lock is stored. False reverses each step, but
        /// stores Normal before showing the window.
        /// </summary>
        public void SetLockState(bool bIsLockOperation)
        {
            if (bIsLockOperation)
            {
                //Not Lock state to Lock state
                GlobalManager.g_MainWindow.HideMainWindowToIcon();
                TrayIconMenuHelper.RegisterContextMenu(GlobalManager.g_MainWindow.Resources["TrayIconUnlockContextMenu"] as ContextMenu);
                GlobalManager.g_MainWindow.SetIcon(MainWindowState.Lock);

                SaveLockState(MainWindowState.Lock);
            }
            else
            {
                //Lock state to Unlock state
                // Stored first: ShowMainWindow shows nothing while the state is Lock.
                SaveLockState(MainWindowState.Normal);
                GlobalManager.g_MainWindow.ShowMainWindow(ShowMainWindowEnum.BYICONCLICK);
                TrayIconMenuHelper.RegisterContextMenu(GlobalManager.g_MainWindow.Resources["TrayIconContextMenu"] as ContextMenu);
                GlobalManager.g_MainWindow.SetIcon(MainWindowState.Normal);
            }
        }

        /// <summary>
        /// Returns early, leaving the current values, if the subkey is missing or cannot be opened.
        /// Fields are only ever set to true or Lock here, so a stored 0 never clears a value that
        /// is already set in memory.
        /// </summary>
        public void InitLockInfo(string sEncryptKey)
        {
            RegistryKey rkParent = Registry.CurrentUser;
            RegistryKey subKeyValue = null;

            try
            {
                subKeyValue = rkParent.OpenSubKey(LoginAssistant.s_sRegistryLocation);
                if (subKeyValue == null)
                {
                    return;
                }
            }
            catch (System.Exception exception)
            {
                return;
            }

            byte[] bLockSet = (byte[])subKeyValue.GetValue(m_sLockSetRegKey);
            if ((bLockSet != null) && (bLockSet[0] == 1))
            {
                this.lockInfo.bUseLock = true;
            }

            // The lock state is read only when a non-empty encrypted password is stored. A stored
            // Lock flag with an empty password therefore leaves LockState at Normal.
            string sFlag = (string)subKeyValue.GetValue(m_sLockPswRegKey);
            if ((sFlag != null) && (sFlag != string.Empty))
            {
                this.lockInfo.sLockPsw = StringEncryptHelper.StringDecrypt(sFlag,sEncryptKey);

                byte[] bLockExist = (byte[])subKeyValue.GetValue(m_sLockStateRegKey);
                if ((bLockExist != null) && (bLockExist[0] == 1))
                {
                    this.lockInfo.LockState = MainWindowState.Lock;
                }
            }

            byte[] bLockwhenStart = (byte[])subKeyValue.GetValue(m_sLockwhenStartRegKey);
            if ((bLockwhenStart != null) && (bLockwhenStart[0] == 1))
            {
                this.lockInfo.bLockWhenStart = true;
            }

            if (subKeyValue != null)
            {
                subKeyValue.Close();
            }

            return;
        }

        /// <summary>
        /// Uses an exact, case-sensitive ordinal comparison. With no password stored, sLockPsw is
        /// empty, so only an empty entry returns true.
        /// </summary>
        public bool ConfirmPsw(string sPsw)
        {
            if (sPsw.Equals(lockInfo.sLockPsw))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the subkey writable and creates it if it is absent. Then it reopens the subkey, so
        /// both the existing case and the newly created case reach the write through the same key.
        /// </summary>
        public void SaveLockState(MainWindowState LockedState)
        {
            RegistryKey rkParent = Registry.CurrentUser;
            RegistryKey subKeyValue = null;

            try
            {
                subKeyValue = rkParent.OpenSubKey(LoginAssistant.s_sRegistryLocation, true);
            }
            catch (System.Exception exception)
            {
                subKeyValue = null;
            }
            if (subKeyValue == null)
            {
                subKeyValue = Registry.CurrentUser;
                // The key returned by CreateSubKey is discarded. The reopen on the next line
                // supplies the writable handle.
                subKeyValue.CreateSubKey(LoginAssistant.s_sRegistryLocation);
            }
            RegistryKey key = rkParent.OpenSubKey(LoginAssistant.s_sRegistryLocation, true);
            if (key == null)
            {
                return;
            }

            byte[] bLockFlag = new byte[1];
            bLockFlag[0] = 0;
            // Memory is updated before the write, so lockInfo.LockState changes even if the
            // registry value cannot be written. Lock is written as byte 1 and every other state as
            // 0.
            this.lockInfo.LockState = LockedState;
            if (LockedState == MainWindowState.Lock)
            {
                bLockFlag[0] = 1;
            }
            key.SetValue(m_sLockStateRegKey, bLockFlag, RegistryValueKind.Binary);

            if (key != null)
            {
                key.Close();
            }

            return;
        }

        /// <summary>
        /// Copies all four settings into lockInfo, with the password kept as plain text in memory.
        /// It then writes the encrypted password and three one-byte flags to the same subkey. The
        /// subkey is opened, and created if needed, the same way as in SaveLockState.
        /// </summary>
        public void SaveLockInfo(bool bIsSetLock, bool bLockwhenStart, string psw, string sEncryptKey, MainWindowState LockedState)
        {
            RegistryKey rkParent = Registry.CurrentUser;
            RegistryKey subKeyValue = null;
            string sLockPsw = string.Empty;

            try
            {
                subKeyValue = rkParent.OpenSubKey(LoginAssistant.s_sRegistryLocation, true);
            }
            catch (System.Exception exception)
            {
                subKeyValue = null;
            }
            if (subKeyValue == null)
            {
                subKeyValue = Registry.CurrentUser;
                subKeyValue.CreateSubKey(LoginAssistant.s_sRegistryLocation);
            }

            RegistryKey key = rkParent.OpenSubKey(LoginAssistant.s_sRegistryLocation, true);
            if (key == null)
            {
                return;
            }

            this.lockInfo.sLockPsw = psw;
            this.lockInfo.bUseLock = bIsSetLock;
            this.lockInfo.bLockWhenStart = bLockwhenStart;
            this.lockInfo.LockState = LockedState;
            
            byte[] bLock = new byte[1];
            // A null or empty password is stored as an empty string rather than encrypted. A later
            // InitLockInfo then leaves the password empty and ignores the stored lock flag.
            if (!string.IsNullOrEmpty(psw))
            {
                sLockPsw = StringEncryptHelper.StringEncrypt(psw, sEncryptKey);
            }
            bLock[0] = 1;
            key.SetValue(m_sLockPswRegKey, sLockPsw, RegistryValueKind.String);
            if (LockedState == MainWindowState.Lock)
            {
                bLock[0] = 1;
                key.SetValue(m_sLockStateRegKey, bLock, RegistryValueKind.Binary);
            }
            else
            {
                bLock[0] = 0;
                key.SetValue(m_sLockStateRegKey, bLock, RegistryValueKind.Binary);
            }
            if (bIsSetLock)
            {
                bLock[0] = 1;
                key.SetValue(m_sLockSetRegKey, bLock, RegistryValueKind.Binary);
            }
            else
            {
                bLock[0] = 0;
                key.SetValue(m_sLockSetRegKey, bLock, RegistryValueKind.Binary);
            }
            if (bLockwhenStart)
            {
                bLock[0] = 1;
                key.SetValue(m_sLockwhenStartRegKey, bLock, RegistryValueKind.Binary);
            }
            else
            {
                bLock[0] = 0;
                key.SetValue(m_sLockwhenStartRegKey, bLock, RegistryValueKind.Binary);
            }

            if (key != null)
            {
                key.Close();
            }

            return;
        }
    }
}
