/*
 * Signs in with the saved default account without showing a login form. DoAutoLogin reads the
 * stored user name and encrypted password, decrypts the password and passes both to
 * LoginAssistant.TryLogin with a response callback and an error callback. Both callbacks queue
 * their UI updates onto the application dispatcher with BeginInvoke at Send priority.
 * m_bIsbyAutoStart, set by DoAutoLogin, tells the error callback whether to reset the controls and
 * raise the window.
 */
using System.Windows;
using System.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.ServerAPI;
using System.Windows.Controls;
using System.Windows.Threading;


namespace Com.Zenvalor.Phoebe.Communication
{
    class LoginwithoutWindow
    {
        /// <summary>
        /// Recorded on each DoAutoLogin call; only the error callback reads it.
        /// </summary>
        private bool m_bIsbyAutoStart;
        private string m_sUsername = string.Empty;

        public LoginwithoutWindow()
        {
        }

        public void DoAutoLogin(bool bIsByAutoStart)
        {
            m_bIsbyAutoStart = bIsByAutoStart;
            if (!bIsByAutoStart)
            {
                // For a manual start the menu and link text are disabled while the attempt runs;
                // both callbacks later call InitLoginControls to set the controls again.
                LoginAssistant.SetMenuandLinkTextEnable(false);
            }

            string user, pswdCrypt;
            bool bSaveDefault, bIsWithoutLogin;
            LoginAssistant.ReadDefaultUserInfo(out user, out pswdCrypt, out bSaveDefault, out bIsWithoutLogin);

            string pswdDecrypt = string.Empty;
            // The stored password is decrypted with the user name passed as the second argument of
            // StringDecrypt.
            pswdDecrypt = StringEncryptHelper.StringDecrypt(pswdCrypt, user);

            m_sUsername = user;
            LoginAssistant.UniqueInstance.TryLogin(user, pswdDecrypt, new GlobalDelegateWithPostArgs(AutoLoginResponseCallback), new GlobalDelegateWithPostArgs(AutoLoginErrCallback));
        }

        private void AutoLoginErrCallback(DelegateBasePostArgs args)
        {
            if (!m_bIsbyAutoStart)
            {
                // The window is raised and the controls are reset only when the user started the
                // login; an auto-start failure changes no UI. CancelLogin runs in both cases, at
                // once rather than on the dispatcher.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(delegate
                {
                    CommunicationAccessPhoebe.m_BringWindowToTopDelegate();
                    LoginAssistant.InitLoginControls(false);
                }));
            }
            LoginAssistant.UniqueInstance.CancelLogin();
        }


        private void AutoLoginResponseCallback(DelegateBasePostArgs args)
        {
            LoginDoneArgs largs = null;
            largs = args as LoginDoneArgs;
            // Any argument that is not a LoginDoneArgs is ignored, so the UI stays as it is.
            if (null == largs)
            {
                return;
            }
            // Signed in: the tray menu's log-in item is disabled and the window shows the account
            // and its albums.
            if (ServerAPIStatus.SUCCESS == largs.m_status)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(delegate
                {
                    ContextMenu contextmenu = Application.Current.MainWindow.Resources["TrayIconContextMenu"] as ContextMenu;
                    if (contextmenu != null)
                    {
                        (contextmenu.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = false;
                    }
                    LoginAssistant.InitLoginControls(true);
                }));
                return;
            }
            else
            {
                // Any status other than SUCCESS brings the window forward and resets the login
                // controls, whether or not the login was started automatically.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(delegate
                {
                    CommunicationAccessPhoebe.m_BringWindowToTopDelegate();
                    LoginAssistant.InitLoginControls(false);
                }));
            }
        }
    }
}
