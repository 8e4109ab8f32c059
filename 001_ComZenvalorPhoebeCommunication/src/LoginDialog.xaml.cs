/*
 * Drives a WPF login window: it fills a username combo box and the remember and auto-login
 * checkboxes from stored user records in one of three modes chosen by the constructor, offers a
 * list of username-plus-suffix suggestions while the user types, and passes the credentials to
 * LoginAssistant. The password moves through m_sSavedPasswd in encrypted form, keyed by the
 * username. A fixed marker string in the password box signals that the stored value should be
 * reused instead of the box's text. Login results arrive through two callbacks, which use the
 * dispatcher to stop the spinner and then either save settings and close or show an error tip.
 * init must run, from the Loaded handler, before any handler that reads usersInfo or the
 * storyboards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.Communication
{
    public partial class LoginDialog : AnimationWindow
    {
        #region members
        /// <summary>
        /// Encrypted password, keyed by the username, used for the next login and for saving. It is
        /// filled from a stored record, from the constructor's password, or by encrypting the box's
        /// text.
        /// </summary>
        private string m_sSavedPasswd = "";
        private const double m_StoryboardTime = 0.2; 
        private Storyboard m_sbLoginGridShowStory;
        private Storyboard m_sbHideStory;
        private Storyboard m_sbInputBoxEnterStory;
        private Storyboard m_sbInputBoxLeaveStory;

        /// <summary>
        /// Enforced by usernameBox_TextChanged and passwordBox_PasswordChanged; the username limit
        /// applies only to the part before '@'.
        /// </summary>
        public static readonly int s_UsernameMaxLength = 40;
        public static readonly int s_PasswdMaxLength = 25;

        /// <summary>
        /// Put into the password box whenever a saved password is loaded. When the box still holds
        /// it and m_sSavedPasswd is not empty, a login reuses m_sSavedPasswd instead of the box's
        /// text.
        /// </summary>
        private static readonly string s_sDefaultPasswd = "D00000000D";

        private string m_sUserName = String.Empty;

        /// <summary>
        /// True while the suffix suggestion list is visible. Only showChooseBox and hideChooseBox
        /// set it, and the key, focus and mouse handlers read it to decide whether to act on the
        /// list.
        /// </summary>
        private bool isShow = false;

        public Point PointOnStart = new Point();

        /// <summary>
        /// Stored user records, read in init; it is null until then, so every handler that walks
        /// its list depends on init having run.
        /// </summary>
        private UsersInfo usersInfo;
        /// <summary>
        /// The combo box's inner text box, taken from its template so its TextChanged can be
        /// hooked.
        /// </summary>
        private TextBox editTxtBox;
        
        /// <summary>
        /// These three hold the all-info constructor's values until InitbyAllInfo copies them into
        /// the form; m_sPsw is plain text.
        /// </summary>
        private string m_sPsw;
        private bool m_bIsAutoLogin;
        private bool m_bIsRememPsw;

        /// <summary>
        /// Set to 1 after a successful server response and to 0 after any failure.
        /// WindowLeftAnimation_Completed reads it to set DialogResult on a modal dialog.
        /// </summary>
        private int m_iLoginState;

        /// <summary>
        /// Set by the constructor and read by init to pick one of the three Init methods.
        /// LoginAction resets it to NORMAL after the supplied password has been used once, so later
        /// attempts read the form.
        /// </summary>
        private ShowLoginType m_showType = ShowLoginType.NORMAL;
#endregion

        #region mothed
        #region initialization
        /// <summary>
        /// Normal mode: usernames come from stored records, or from local cookies when none are
        /// stored.
        /// </summary>
        public LoginDialog()
        {
            m_showType = ShowLoginType.NORMAL;
            InitializeComponent();
        }

        public LoginDialog(string sUserName)
        {
            // In this mode InitbyUserName puts this name first in the list and loads its saved
            // password if one exists.
            m_showType = ShowLoginType.BYDEFAULTUSERNAME;
            m_sUserName = sUserName;
            InitializeComponent();
        }

        /// <summary>
        /// Pre-fills every field. LoginWindow_Loaded starts a login at once in this mode, using
        /// sPsw as given.
        /// </summary>
        public LoginDialog(string sFullName, string sPsw, bool bIsAutoLogin, bool bIsRememPsw)
        {
            m_showType = ShowLoginType.BYDEFUALTALLINFO;
            m_sUserName = sFullName;
            m_sPsw = sPsw;
            m_bIsAutoLogin = bIsAutoLogin;
            m_bIsRememPsw = bIsRememPsw;
            InitializeComponent();
        }

        /// <summary>
        /// Lists every stored user and puts the requested one first; if that user has a saved
        /// password, it loads the password and shows the marker. Both checkboxes are switched on
        /// whatever the stored record says.
        /// </summary>
        private void InitbyUserName()//用于指定username登陆时，记住了该username的密码那种情况
        {
            foreach (UserInfo ui in usersInfo.UserInfoList)
            {
                if (m_sUserName.Equals(ui.sUserName))
                {
                    m_sSavedPasswd = ui.sPasswdinReg;
                    if (!string.IsNullOrEmpty(m_sSavedPasswd))
                    {
                        passwordBox.Password = s_sDefaultPasswd;
                    }
                    // Insert at 0 so the matching user heads the list even when other names were
                    // added before it.
                    UsernameCombox.Items.Insert(0, ui.sUserName);
                }
                else
                {
                    UsernameCombox.Items.Add(ui.sUserName);
                }
            }
            UsernameCombox.Text = m_sUserName;
            IsAutoLogin.IsChecked = true;
            isRemember.IsChecked = true;
        }

        /// <summary>
        /// With no stored users, the only candidate is the name from local cookies. Otherwise the
        /// stored default user is moved to the top and its saved password is loaded, as in
        /// InitbyUserName.
        /// </summary>
        private void InitwithnoInfo() //用于无用户名方式登陆
        {
            if (usersInfo.UserInfoList.Count == 0)
            {
                string usernameFromCookies = CommunicationUtil.GetUsernameFromLocalCookies();
                
                if (!string.IsNullOrEmpty(usernameFromCookies))
                {
                    UsernameCombox.Items.Add(usernameFromCookies);
                }
                else
                {
                    UsernameCombox.Items.Clear();
                }
            }
            else
            {
                foreach (UserInfo ui in usersInfo.UserInfoList)
                {
                    if (usersInfo.sDefaultUserName.Equals(ui.sUserName))
                    {
                        m_sSavedPasswd = ui.sPasswdinReg;
                        if (!string.IsNullOrEmpty(m_sSavedPasswd))
                        {
                            passwordBox.Password = s_sDefaultPasswd;
                        }
                        UsernameCombox.Items.Insert(0, ui.sUserName);
                    }
                    else
                    {
                        UsernameCombox.Items.Add(ui.sUserName);
                    }
                }
            }

            // The stored default name wins; without one, the first entry is selected when the list
            // has any.
            if (!string.IsNullOrEmpty(usersInfo.sDefaultUserName))
            {
                UsernameCombox.Text = usersInfo.sDefaultUserName;
            }
            else
            {
                if (UsernameCombox.Items.Count > 0)
                {
                    UsernameCombox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Copies the constructor's checkbox values into the form and into usersInfo, so a later
        /// UsernameCombox_SelectionChanged uses the supplied auto-login choice.
        /// </summary>
        private void InitbyAllInfo()//用于指定信息
        {
            IsAutoLogin.IsChecked = m_bIsAutoLogin;
            isRemember.IsChecked = m_bIsRememPsw;
            usersInfo.bIsAutoLogin = m_bIsAutoLogin;

            foreach (UserInfo ui in usersInfo.UserInfoList)
            {
                UsernameCombox.Items.Add(ui.sUserName);
            }

            UsernameCombox.Text = m_sUserName;
            if (!String.IsNullOrEmpty(m_sPsw))
            {
                // Encrypted with the username as key, the same way LoginAction decrypts. The first
                // login uses m_sPsw directly, and a later attempt that keeps the marker reuses
                // this value.
                m_sSavedPasswd = StringEncryptHelper.StringEncrypt(m_sPsw, m_sUserName);
                passwordBox.Password = s_sDefaultPasswd;
            }
        }

        /// <summary>
        /// Order matters. usersInfo must be read before any Init method walks it, and the
        /// suggestion items must exist before showChooseBox fills them. The storyboards are looked
        /// up afterwards, for the mouse and login handlers to start.
        /// </summary>
        private void init()
        {
            LoginAssistant.UniqueInstance.ReadUsersInfo(out usersInfo);
            initChooseBox();

            //初始化 窗口text
            if (m_showType == ShowLoginType.BYDEFAULTUSERNAME)
            {
                InitbyUserName();
            }
            else if (m_showType == ShowLoginType.NORMAL)
            {
                InitwithnoInfo();
            }
            else
            {
                InitbyAllInfo();
            }

            m_sbLoginGridShowStory = this.Resources["showStory"] as Storyboard;
            m_sbHideStory = this.Resources["hideStory"] as Storyboard;
            m_sbInputBoxEnterStory = this.Resources["MouseEnterStory"] as Storyboard;
            m_sbInputBoxLeaveStory = this.Resources["MouseLeaveStory"] as Storyboard;

            // 捕捉文本框文本改变的事件
            editTxtBox = UsernameCombox.Template.FindName("PART_EditableTextBox", UsernameCombox) as TextBox;
            // The text box exists only once the template has been applied. If it is not found, its
            // TextChanged is not hooked here.
            if (editTxtBox != null)
            {
                editTxtBox.TextChanged += new TextChangedEventHandler(usernameBox_TextChanged);
            }
            passwordBox.PasswordChanged += new RoutedEventHandler(passwordBox_PasswordChanged);
        }

        /// <summary>
        /// Replaces the spinner panel with the retry panel. The message depends on whether the
        /// proxy type is Automatic or was set by the user.
        /// </summary>
        private void ShowTimeOutInfo()
        {
            Logining_Panel.Visibility = Visibility.Collapsed;
            if (OptionsManager.Proxy_Type == ProxyTypes.Automatic)
            {
                PART_lable_timeOut.Text = PhoebeGlobalUtil.GetStringByID("SID_LoginWindow_LoginErrorRetry");
            }
            else
            {
                PART_lable_timeOut.Text = PhoebeGlobalUtil.GetStringByID("SID_LoginWindow_LoginErrorRetry_ProxySetted");
            }
            TimeOutGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Adds one empty item for each suffix; updateChooseBox writes their text later. Each item
        /// selects itself on mouse move and commits itself on a left click.
        /// </summary>
        private void initChooseBox()//初始化ComboBox
        {
            UsernameCombox.Focus();
            foreach (string suffix in LoginAssistant.sm_ssSuffixes)
            {
                ListBoxItem item = new ListBoxItem();
                item.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(item_PreviewMouseLeftButtonDown);
                item.MouseMove += new MouseEventHandler(item_MouseMove);
                chooseBox.Items.Add(item);
            }
        }

        /// <summary>
        /// Selects index 1, the first item that updateChooseBox writes.
        /// </summary>
        private void showChooseBox()
        {
            if (chooseBox.Visibility == Visibility.Collapsed)
            {
                chooseBox.Visibility = Visibility.Visible;
            }
            updateChooseBox();
            chooseBox.SelectedIndex = 1;
            isShow = true;
        }

        /// <summary>
        /// Writes the trimmed typed text plus each suffix into the items, starting at index 1. For
        /// example, typing "ann" with suffixes S1 and S2 sets item 1 to "ann"+S1 and item 2 to
        /// "ann"+S2.
        /// </summary>
        private void updateChooseBox()
        {
            int i = 1;
            foreach (string suffix in LoginAssistant.sm_ssSuffixes)
            {
                (chooseBox.Items[i] as ListBoxItem).Content = UsernameCombox.Text.ToString().Trim() + suffix;
                i++;
            }
        }

        private void hideChooseBox()
        {
            chooseBox.Visibility = Visibility.Collapsed;
            isShow = false;
        }
        #endregion
        #region Visual form action

        private void showToolTip(FrameworkElement toolTipOwner, string errorTipText)
        {
            ErrorTip.ShowTip(errorTipText, toolTipOwner);
        }

        private void passwordBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// The four hover handlers share one pair of storyboards and leave a box alone while it has
        /// keyboard focus.
        /// </summary>
        private void usernameBox_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!UsernameCombox.IsKeyboardFocused)
            {
                UsernameCombox.BeginStoryboard(m_sbInputBoxEnterStory);
            }
        }

        private void passwordBox_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!passwordBox.IsKeyboardFocused)
            {
                passwordBox.BeginStoryboard(m_sbInputBoxEnterStory);
            }
        }

        private void usernameBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!UsernameCombox.IsKeyboardFocused)
            {
                UsernameCombox.BeginStoryboard(m_sbInputBoxLeaveStory);
            }          
        }

        private void passwordBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!passwordBox.IsKeyboardFocused)
            {
                passwordBox.BeginStoryboard(m_sbInputBoxLeaveStory);
            }   
        }

        /// <summary>
        /// Runs after each key. It opens the suggestions for non-empty text without '@', moves
        /// focus on Enter, then reloads the password from the stored record whose name matches the
        /// text exactly. Unlike the other loaders, it shows the marker only when the record's
        /// bIsShowPsw is set, but it loads m_sSavedPasswd either way.
        /// </summary>
        private void usernameBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (!string.IsNullOrEmpty(UsernameCombox.Text) && UsernameCombox.Text.Contains("@") == false && !isShow)
            {
                showChooseBox();
            }

            if (e.Key == Key.Return)
            {
                passwordBox.Focus();
            }

            // Because the box is cleared first, any keystroke in the name drops a typed password
            // unless the name then matches a stored user.
            passwordBox.Clear();
            foreach (UserInfo ui in usersInfo.UserInfoList)
            {
                if (UsernameCombox.Text.Equals(ui.sUserName))
                {
                    m_sSavedPasswd = ui.sPasswdinReg;
                    if (ui.bIsShowPsw)
                    {
                        passwordBox.Password = s_sDefaultPasswd;
                    }
                    break;
                } 
            }
        }

        /// <summary>
        /// Runs before the combo box handles the key. With the list open, Enter or Tab commits the
        /// highlighted suggestion, and marking the key handled stops it from going further.
        /// </summary>
        private void usernameBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                if (isShow)
                {
                    UsernameCombox.Text = (chooseBox.SelectedItem as ListBoxItem).Content as string;
                    hideChooseBox();
                    passwordBox.Focus();
                    e.Handled = true;
                }
            }
            // Backspace on the last character would empty the text, so the list is closed here.
            if (e.Key == Key.Back && isShow && UsernameCombox.Text.Length <= 1)
            {
                hideChooseBox();
            }
        }

        /// <summary>
        /// Hovering selects the item, so the click handler's SelectedItem is the item under the
        /// pointer.
        /// </summary>
        private void item_MouseMove(object sender, MouseEventArgs e)
        {
            chooseBox.SelectedItem = sender;
        }

        /// <summary>
        /// Reads SelectedItem rather than sender, and relies on item_MouseMove having selected this
        /// item.
        /// </summary>
        private void item_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UsernameCombox.Text = (chooseBox.SelectedItem as ListBoxItem).Content as string;
            hideChooseBox();
            passwordBox.Focus();
        }

        /// <summary>
        /// For example, "ann" becomes "ann" plus sm_ssSuffixes[0]; text that already contains '@'
        /// is left as it is.
        /// </summary>
        private void usernameBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (isShow)
            {
                hideChooseBox();
            }
            if (!string.IsNullOrEmpty(UsernameCombox.Text) && UsernameCombox.Text.Contains("@") == false)
            {
                UsernameCombox.Text = UsernameCombox.Text + LoginAssistant.sm_ssSuffixes[0];//用默认后缀
            }
        }

        /// <summary>
        /// Closes through the hide animation, so WindowLeftAnimation_Completed runs the close-time
        /// steps.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            CloseLoginDialogAnimation();
        }

        /// <summary>
        /// Stops a login in progress by cancelling the request, stopping the spinner and playing
        /// hideStory; the window itself is not closed here.
        /// </summary>
        private void CancelHyperlink_Click(object sender, RoutedEventArgs e)
        {
            LoginAssistant.UniqueInstance.CancelLogin();
            RotatingRing.StopAnimation();
            this.BeginStoryboard(m_sbHideStory);
        }
        #endregion

        private void CloseLoginDialogAnimation()
        {
            this.HideWindowAnimation();
        }

        /// <summary>
        /// Runs when the base window's hide animation ends. If no one is logged in, the tray menu's
        /// login item is enabled again, and auto-login is turned off unless its box is checked. A
        /// modal dialog gets DialogResult from m_iLoginState. An exception still leads to Close.
        /// </summary>
        protected override void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            try
            {
                if (!AccountInfo.IsLoginIn())
                {
                    object trayIcon = System.Windows.Application.Current.MainWindow.Resources["TrayIconContextMenu"];

                    ContextMenu mainIconContextMenu = trayIcon as ContextMenu;

                    if (mainIconContextMenu != null)
                    {
                        (mainIconContextMenu.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = true;
                    }
                }

                if (IsAutoLogin.IsChecked == false || IsAutoLogin.IsChecked == null)
                {
                    LoginAssistant.SetAutoLogin(false);
                }

                // Re-enables the login button elsewhere in the application, on success or failure
                // alike.
                CommunicationAccessPhoebe.m_LoginObbeTiaButtonEnableDelegate(true);

                if (PhoebeGlobalUtil.IsModel(this))
                {
                    if (1 == m_iLoginState)
                    {
                        this.DialogResult = true;
                        // The print-completion delegate runs only for a modal dialog after a
                        // successful login.
                        CommunicationAccessPhoebe.m_ProcessPrintLoginCompletedDelegate();
                    }
                    else
                    {
                        this.DialogResult = false;
                    }
                }
                this.Close();
            }
            catch (Exception)
            {
                this.Close();
            }
        }

        /// <summary>
        /// A click on the grid closes an open suggestion list.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isShow)
            {
                hideChooseBox();
            }
        }

        private void usernameBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shows the spinner panel, hides the retry panel and hands the credentials to
        /// LoginAssistant with a success callback and a transport-error callback. sPsw is the
        /// decrypted password. The callbacks reach the UI only through the dispatcher.
        /// </summary>
        private void startLogin(string sUserName, string sPsw)
        {
            passwordBox.Focus();
            Logining_Panel.Visibility = Visibility.Visible;
            TimeOutGrid.Visibility = Visibility.Collapsed;

            m_sbLoginGridShowStory.Begin(this, true);

            RotatingRing.LoadImage(new Uri("pack://siteoforigin:,,,/SysImage/Login_RotatingRing.gif"));
            RotatingRing.BeginAnimation();

            LoginAssistant.UniqueInstance.TryLogin(sUserName, sPsw, ResponseCallback, LoginTranErrorCallback);
        }

        /// <summary>
        /// Reports the login, then saves the user according to the checkboxes. With Remember
        /// checked, the record is saved with true and auto-login follows its box; otherwise it is
        /// saved with false. The encrypted password is passed in both cases, and the main window
        /// then receives the username.
        /// </summary>
        private void succLogin()
        {
            //将登陆邮箱传出
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.LOGIN, AccountInfo.m_sFullusername);

            if (isRemember.IsChecked == true)
            {
                LoginAssistant.SaveUserInfo(true, UsernameCombox.Text, m_sSavedPasswd);

                if (IsAutoLogin.IsChecked == true)
                {
                    LoginAssistant.SetAutoLogin(true);
                }
                else
                {
                    LoginAssistant.SetAutoLogin(false);
                }
            }
            else
            {
                LoginAssistant.SaveUserInfo(false, UsernameCombox.Text, m_sSavedPasswd);
            }

            CommunicationAccessPhoebe.m_SuccessLoginUpdateMainWindowDelegate(new SuccessLoginUpdateMainWindowArgs(UsernameCombox.Text));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LoginAction();
        }

        /// <summary>
        /// In all-info mode the constructor's password is used once without checks, and the mode
        /// falls back to NORMAL. Otherwise it checks for an empty name, an empty password and a bad
        /// name format, in that order, and shows a tip and returns on the first failure.
        /// </summary>
        private void LoginAction()
        {
            string sPasswd;

            if (m_showType == ShowLoginType.BYDEFUALTALLINFO)
            {
                sPasswd = m_sPsw;
                m_showType = ShowLoginType.NORMAL;
            }
            else
            {
                if (string.IsNullOrEmpty(UsernameCombox.Text))
                {
                    UsernameCombox.Focus();
                    showToolTip(UsernameCombox, PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_EmptyUsername"));
                    return;
                }

                if (string.IsNullOrEmpty(passwordBox.Password))
                {
                    passwordBox.Focus();
                    showToolTip(passwordBox, PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_EnterPasswd"));
                    return;
                }

                if (!LoginAssistant.UniqueInstance.IsUserNameFormat(UsernameCombox.Text))
                {
                    UsernameCombox.Focus();
                    showToolTip(UsernameCombox, PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_UserNameError"));
                    return;
                }

                // If the box no longer holds the marker, or holds it with no saved value, the
                // box's text is taken as the new password and encrypted; otherwise the saved value
                // is reused. Either way it is decrypted with the username as key, so startLogin
                // receives plain text.
                if (passwordBox.Password != s_sDefaultPasswd
                    || string.IsNullOrEmpty(m_sSavedPasswd))
                {
                    m_sSavedPasswd = StringEncryptHelper.StringEncrypt(passwordBox.Password,UsernameCombox.Text);
                }
                sPasswd = StringEncryptHelper.StringDecrypt(m_sSavedPasswd, UsernameCombox.Text);
            }
            startLogin(UsernameCombox.Text, sPasswd);
        }

        /// <summary>
        /// Resolves the password the same way as LoginAction but skips the empty and format checks.
        /// </summary>
        private void Retry_Click(object sender, RoutedEventArgs e)
        {
            if (passwordBox.Password != s_sDefaultPasswd
                || string.IsNullOrEmpty(m_sSavedPasswd))
            {
                m_sSavedPasswd = StringEncryptHelper.StringEncrypt(passwordBox.Password, UsernameCombox.Text);
            }
            string sPasswd = StringEncryptHelper.StringDecrypt(m_sSavedPasswd, UsernameCombox.Text);
            startLogin(UsernameCombox.Text, sPasswd);
        }

        /// <summary>
        /// Same steps as Retry_Click.
        /// </summary>
        private void Return_Click(object sender, RoutedEventArgs e)
        {
            if (passwordBox.Password != s_sDefaultPasswd
                || string.IsNullOrEmpty(m_sSavedPasswd))
            {
                m_sSavedPasswd = StringEncryptHelper.StringEncrypt(passwordBox.Password, UsernameCombox.Text);
            }
            string sPasswd = StringEncryptHelper.StringDecrypt(m_sSavedPasswd, UsernameCombox.Text);
            startLogin(UsernameCombox.Text, sPasswd);
        }

        /// <summary>
        /// Ignores arguments of any other type. A SUCCESS status sets m_iLoginState to 1 and
        /// finishes the login; any other status sets it to 0 and passes the response's Guid and
        /// status to LoginServerError.
        /// </summary>
        public void ResponseCallback(DelegateBasePostArgs args)
        {
            LoginDoneArgs loginDoneResponseCallbackArgs = null;
            loginDoneResponseCallbackArgs = args as LoginDoneArgs;
            if (null == loginDoneResponseCallbackArgs)
            {
                return;
            }
            if (ServerAPIStatus.SUCCESS == loginDoneResponseCallbackArgs.m_status)
            {
                m_iLoginState = 1;
                LoginSuccess();
            }
            else
            {
                m_iLoginState = 0;
                LoginServerError(new Guid(loginDoneResponseCallbackArgs.m_sGuid), loginDoneResponseCallbackArgs.m_status);
            }
        }

        /// <summary>
        /// Handles a transport failure rather than a server status. It logs the error code and
        /// then, through the dispatcher, stops the spinner and shows the retry panel; nothing is
        /// shown if there is no current Application.
        /// </summary>
        private void LoginTranErrorCallback(DelegateBasePostArgs loginErrorargs)
        {
            LoginErrorArgs loginErrorCallbackArgs = null;
            loginErrorCallbackArgs = loginErrorargs as LoginErrorArgs;
            if (null == loginErrorCallbackArgs)
            {
                return;
            }
            m_iLoginState = 0;
            string printErrorInfo = "login errorcode " + loginErrorCallbackArgs.m_sErrorCode.ToString();
            PhoebeGlobalTrace.WriteMsgLog(printErrorInfo, true);
            if (System.Windows.Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(System.Windows.Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                    () =>
                    {
                        RotatingRing.StopAnimation();
                        ShowTimeOutInfo();
                    });
            }
        }

        /// <summary>
        /// A message from NetAlbumErrorManage takes priority; only when that message is empty does
        /// the status pick a specific tip. For some statuses the CapsLock state picks between two
        /// texts, and the password box is cleared only for a wrong password when CapsLock is off.
        /// </summary>
        private void LoginServerError(Guid guid, ServerAPIStatus status)
        {
            string printErrorInfo = "login status " + status.ToString();
            PhoebeGlobalTrace.WriteMsgLog(printErrorInfo, true);
            string stateMessage = NetAlbumErrorManage.ProcessGlobalErrorStatus(guid, status);
            if (System.Windows.Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(System.Windows.Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                    () =>
                {
                    RotatingRing.StopAnimation();
                    this.BeginStoryboard(m_sbHideStory);
                    if (!string.IsNullOrEmpty(stateMessage))
                    {
                        showToolTip(passwordBox,stateMessage);
                    }
                    else if ((ServerAPIStatus)460 == status) //密碼錯誤
                    {
                        // The Toggled bit is set while CapsLock is on.
                        if ((System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.CapsLock) & System.Windows.Input.KeyStates.Toggled) > 0)
                        {
                            showToolTip(passwordBox,PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_WrongPasswordCapslock"));
                        }
                        else
                        {
                            showToolTip(passwordBox,PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_WrongPassword"));  
                            passwordBox.Password = "";
                        }
                    }
                    else if ((ServerAPIStatus)401401 == status) //失误的URL或者错误的参数值
                    {
                        showToolTip(passwordBox, PhoebeGlobalUtil.GetStringByID("SID_LoginWindow_LoginErrorRetry_UrlExpErrorOrParamValueIllegal"));
                    }
                    else if ((ServerAPIStatus)412 == status) //冻结的用户
                    {
                        showToolTip(passwordBox,PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_WrongPasswordCountMaxSix"));
                    }
                    else if ((ServerAPIStatus)420 == status) //用户名限制（被列入黑名单，不可用）
                    {
                        if ((System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.CapsLock) & System.Windows.Input.KeyStates.Toggled) > 0)
                        {
                            UsernameCombox.Focus();
                            showToolTip(UsernameCombox,PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_UserNameCapslock"));  
                        }
                        else
                        {
                            UsernameCombox.Focus();
                            showToolTip(UsernameCombox,PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_UserNameError"));
                        }
                    }
                    else if ((ServerAPIStatus)422 == status) //用户锁定
                    {
                        UsernameCombox.Focus();
                        showToolTip(UsernameCombox,PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_UserNameLocaked"));
                    }
                    else if (ServerAPIStatus.STATUS_URS_SERVER_INTERNAL_ERROR == status)
                    {
                        showToolTip(passwordBox, PhoebeGlobalUtil.GetStringByID("SID_LoginWindow_LoginErrorRetry_UrsServerInternalError"));
                    }
                    else if ((ServerAPIStatus)503 == status)
                    {
                        showToolTip(passwordBox, PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_ServerMaintain"));
                    }
                    else if (ServerAPIStatus.STATUS_SERVER_BUSY == status)
                    {
                        showToolTip(passwordBox, PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError"));
                    }
                    else
                    {
                        showToolTip(passwordBox,PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError"));
                    }
                });
            }
        }

        /// <summary>
        /// succLogin runs before the close animation starts, so the saved settings are in place
        /// when WindowLeftAnimation_Completed runs.
        /// </summary>
        private void LoginSuccess()
        {
            if (System.Windows.Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(System.Windows.Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                    () =>
                    {
                        RotatingRing.StopAnimation();
                        succLogin();
                        this.CloseLoginDialogAnimation();
                    });
            }
        }

        /// <summary>
        /// Together with isRemember_Unchecked, this keeps auto-login from being on while Remember
        /// is off.
        /// </summary>
        private void IsAutoLogin_Checked(object sender, RoutedEventArgs e)
        {
            if (isRemember.IsChecked == false || isRemember.IsChecked == null)
            {
                isRemember.IsChecked = true;
            }
        }

        /// <summary>
        /// init runs here, once the template exists, so that PART_EditableTextBox can be found.
        /// Auto-login runs only while s_IsAutoLoginNecessary is set, and the flag is cleared first.
        /// The first LoginAction resets the mode to NORMAL, so the all-info check below does not
        /// start a second attempt.
        /// </summary>
        private void LoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            init();

            if (LoginAssistant.IsNeedAutoLogin())
            {
                if (IsAutoLogin.IsChecked == true && LoginAssistant.s_IsAutoLoginNecessary)
                {
                    LoginAssistant.s_IsAutoLoginNecessary = false;
                    LoginAction();
                }
            }

            if (m_showType == ShowLoginType.BYDEFUALTALLINFO)
            {
                LoginAction();
            }
        }

        private void usernameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(UsernameCombox.Text))
            {
                string after = UsernameCombox.Text;
                string sSuffix = "";

                if (isShow)
                {
                    if (UsernameCombox.Text.Contains("@"))
                    {
                        hideChooseBox();
                    }
                    else
                    {
                        updateChooseBox();
                    }
                }
                // 认为竖式为用户名,后缀.暂时不支持前缀长,去掉前缀,防止溢出.
                if (after.Contains("@"))
                {
                    // The suffix runs from the first '@' to the end.
                    sSuffix = after.Substring(after.IndexOf("@"));
                    after = after.Substring(0, after.IndexOf("@"));
                }
                if (after.Length > s_UsernameMaxLength)
                {
                    UsernameCombox.Text = after.Substring(0, s_UsernameMaxLength) + sSuffix;
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_UsernameToolang"), UsernameCombox);
                }
            }
            else if (isShow)
            {
                hideChooseBox();
            }
            
        }

        /// <summary>
        /// Cuts the password to s_PasswdMaxLength characters and shows a tip. Setting Password
        /// raises this event again, and the second pass finds the length within the limit.
        /// </summary>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (passwordBox.Password.Length > s_PasswdMaxLength)
            {
                passwordBox.Password = passwordBox.Password.Substring(0, s_PasswdMaxLength);
                PhoebeGlobalUtil.SetSelection(passwordBox, passwordBox.Password.Length,0);
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_PasswdToolang"), passwordBox);
            }
        }

        private void isRemember_Unchecked(object sender, RoutedEventArgs e)
        {
            IsAutoLogin.IsChecked = false;
        }

        /// <summary>
        /// Opens the proxy settings through a delegate supplied by the host application.
        /// </summary>
        private void SetProxyButton_Click(object sender, RoutedEventArgs e)
        {
            CommunicationAccessPhoebe.m_SetProxyDelegate();
        }

        /// <summary>
        /// Opens the registration page in the default browser and shows a tip if that fails; the
        /// analytics message is posted in both cases.
        /// </summary>
        private void Register_Hyperlink_Click(object sender, MouseButtonEventArgs e)
        {       
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(LoginAssistant.s_sRegWebAddr))
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), registryZenvalor);
            }
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.HOME_REGISTER);
        }

        /// <summary>
        /// Same steps as Register_Hyperlink_Click, but for the password recovery page.
        /// </summary>
        private void ForgetPassword_Hyperlink_Click(object sender, MouseButtonEventArgs e)
        {
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(LoginAssistant.s_sPasswdFindBackWebAddr))
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), getBackPassword);
            }
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.HOME_FINDPASSWORD);
        }

        /// <summary>
        /// Sets auto-login from the stored flag and turns Remember off when that flag is off. For
        /// the selected stored user, a saved password loads the marker and turns Remember back on;
        /// without one, the box is cleared.
        /// </summary>
        private void UsernameCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IsAutoLogin.IsChecked = usersInfo.bIsAutoLogin;
            if (IsAutoLogin.IsChecked == false)
            {
                isRemember.IsChecked = false;
            }

            foreach (UserInfo ui in usersInfo.UserInfoList)
            {
                if (UsernameCombox.SelectedItem != null && UsernameCombox.SelectedItem.ToString().Equals(ui.sUserName))
                {
                    m_sSavedPasswd = ui.sPasswdinReg;
                    if (!string.IsNullOrEmpty(m_sSavedPasswd))
                    {
                        passwordBox.Password = s_sDefaultPasswd;
                        isRemember.IsChecked = true;
                    }
                    else
                    {
                        passwordBox.Clear();
                    }
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// While the list is shown, the arrow keys cycle through indexes 1 to the last item and
        /// wrap at both ends. For example, with items 0 to 3, Down from 3 goes to 1 and Up from 1
        /// goes to 3. Marking the key handled stops the combo box from moving its own selection.
        /// </summary>
        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                if (isShow)
                {
                    if (chooseBox.SelectedIndex < chooseBox.Items.Count - 1)
                    {
                        chooseBox.SelectedIndex = chooseBox.SelectedIndex + 1;
                    }
                    else
                    {
                        chooseBox.SelectedIndex = 1;
                    }
                    e.Handled = true;
                }
            }
            if (e.Key == Key.Up)
            {
                if (isShow)
                {
                    if (chooseBox.SelectedIndex > 1)
                    {
                        chooseBox.SelectedIndex = chooseBox.SelectedIndex - 1;
                    }
                    else
                    {
                        chooseBox.SelectedIndex = chooseBox.Items.Count - 1;
                    }
                    e.Handled = true;
                }
            }
        }
    }
}
