/*
 * Runs a login form: a username box with a suggestion list, a password box, remember and
 * auto-login check boxes, links to the registration and password-recovery pages, and a done
 * button. Each suggestion is the trimmed username followed by one known suffix. Typing updates or
 * hides the list, and arrow keys move through it. The isShow flag records whether the list is
 * shown and gates those updates. Both boxes are held to maximum lengths with an error tip. On
 * done, the password is encrypted into m_sSavedPasswd with the username as key, then decrypted
 * back into sPsw.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.Web;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Interaction logic for LoginGuidanceUserControl.xaml
    /// </summary>
    public partial class LoginGuidanceUserControl : UserControl
    {
        /// <summary>
        /// This limit applies to the part of the username before any '@'; the suffix after it is
        /// not counted.
        /// </summary>
        public static readonly int s_UsernameMaxLength = 40;
        /// <summary>
        /// Password text longer than this is cut back to this length as it is typed.
        /// </summary>
        public static readonly int s_PasswdMaxLength = 25;

        /// <summary>
        /// If the password box holds exactly this text and m_sSavedPasswd is not empty,
        /// DoneBtn_Click keeps the saved encrypted password instead of encrypting the box's text.
        /// </summary>
        public static readonly string s_sDefaultPasswd = "D00000000D";
        /// <summary>
        /// Encrypted password, keyed by the username text; empty means nothing is saved yet.
        /// </summary>
        public string m_sSavedPasswd = "";
         
        
        private string m_sUserName = string.Empty;
      
  
        /// <summary>
        /// True while chooseBox is shown. Only showChooseBox sets it and hideChooseBox clears it.
        /// It is checked before suggestions are updated, hidden or committed.
        /// </summary>
        private bool isShow;
        #region storyboard
        /// <summary>
        /// These are fetched from the control's resources in init, so they are null until the
        /// Loaded event has run.
        /// </summary>
        private Storyboard m_sbLoginGridShowStory;            // 
        private Storyboard m_sbHideStory;
        private Storyboard m_sbInputBoxEnterStory;
        private Storyboard m_sbInputBoxLeaveStory;
        /// <summary>
        /// TextChanged is attached to this box in init only when it is not null.
        /// </summary>
        private TextBox editTxtBox;
        #endregion

        /// <summary>
        /// Plain password produced by DoneBtn_Click after a round trip through encryption with the
        /// username.
        /// </summary>
        public string sPsw;

        public LoginGuidanceUserControl()
        {
            InitializeComponent();
        }

        
        private void AnimationWindow_Loaded(object sender, RoutedEventArgs e) //窗体装载完毕的时候
        {
            init();
        }

        /// <summary>
        /// Runs on Loaded. It builds the suggestion items and fills in the username from local
        /// cookies when one is stored. It then fetches the storyboards and attaches the change
        /// handlers.
        /// </summary>
        private void init()
        {
            isShow = false;
            initChooseBox();
            string sUserName = CommunicationUtil.GetUsernameFromLocalCookies();
            if (!string.IsNullOrEmpty(sUserName))
            {
                UsernameTextBox.Text = sUserName;
            }


            m_sbLoginGridShowStory = (Storyboard)this.Resources["showStory"];
            m_sbHideStory = (Storyboard)this.Resources["hideStory"];
            m_sbInputBoxEnterStory = (Storyboard)this.Resources["MouseEnterStory"];
            m_sbInputBoxLeaveStory = (Storyboard)this.Resources["MouseLeaveStory"];
            if (editTxtBox != null)
            {
                editTxtBox.TextChanged += usernameBox_TextChanged;
            }
            passwordBox.PasswordChanged += passwordBox_PasswordChanged;
        }

        /// <summary>
        /// Focuses the username box and adds one empty ListBoxItem per suffix; updateChooseBox
        /// fills in their text later.
        /// </summary>
        private void initChooseBox()
        {
            UsernameTextBox.Focus();
            foreach (String suffix in LoginAssistant.sm_ssSuffixes)
            {
                ListBoxItem item = new ListBoxItem();
                item.PreviewMouseLeftButtonDown += item_PreviewMouseLeftButtonDown;
                item.MouseMove += item_MouseMove;
                chooseBox.Items.Add(item);
            }
        }

        /// <summary>
        /// Hovering an item selects it, so a following click commits that item through
        /// item_PreviewMouseLeftButtonDown.
        /// </summary>
        void item_MouseMove(object sender, MouseEventArgs e)
        {
            chooseBox.SelectedItem = sender;
        }

        /// <summary>
        /// 当选择框中的列表元素成功被用户点击并选中时的处理方法。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void item_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reads the selected item rather than sender; item_MouseMove has already selected the
            // item under the pointer.
            UsernameTextBox.Text = (string)(chooseBox.SelectedItem as ListBoxItem).Content;
            hideChooseBox();
            passwordBox.Focus();
        }

        /// <summary>
        /// 隐藏选择框。
        /// </summary>
        private void hideChooseBox()
        {
            chooseBox.Visibility = Visibility.Hidden;
            isShow = false;
        }

        /// <summary>
        /// 出错了，咋办呢？
        /// </summary>
        /// <param name="toolTipOwner">期望显示出错信息的控件。</param>
        /// <param name="errorTipText">期望出现的出错信息。</param>
        private void showToolTip(FrameworkElement toolTipOwner, String errorTipText)
        {
            ErrorTip.ShowTip(errorTipText, toolTipOwner);
        }

        /// <summary>
        /// 显示选择框。
        /// </summary>
        private void showChooseBox()
        {
            if (chooseBox.Visibility != Visibility.Visible)
            {
                chooseBox.Visibility = Visibility.Visible;
            }
            // The texts are refreshed first, then index 1 is preselected, which is the first slot
            // that updateChooseBox writes.
            updateChooseBox();
            chooseBox.SelectedIndex = 1;
            isShow = true;
        }

        /// <summary>
        /// 根据输入内容更新选择框。
        /// </summary>
        private void updateChooseBox()
        {
            // Writing starts at index 1, so suffix k goes to item k+1 and index 0 is left
            // untouched. Example: for text " bob " and suffixes A and B, items 1 and 2 become
            // "bob"+A and "bob"+B.
            int i = 1;
            foreach (String suffix in LoginAssistant.sm_ssSuffixes)
            {
                (chooseBox.Items[i] as ListBoxItem).Content = UsernameTextBox.Text.ToString().Trim() + suffix;
                i++;
            }
        }

        private void usernameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(UsernameTextBox.Text))
            {
                String name = UsernameTextBox.Text;
                String suffix = "";
                // While the list is open, typing an '@' closes it; otherwise the suggestions
                // follow the text.
                if (isShow)
                {
                    if (UsernameTextBox.Text.Contains("@"))
                    {
                        hideChooseBox();
                    }
                    else
                    {
                        updateChooseBox();
                    }
                }
                // Only the part before the first '@' is checked against the limit. Example: 45
                // characters then "@x" becomes the first 40 characters plus "@x", with an error
                // tip. Setting Text raises this handler again, and the 40 characters now pass.
                if (name.Contains("@"))
                {
                    suffix = name.Substring(name.IndexOf("@"));
                    name = name.Substring(0, name.IndexOf("@"));
                }

                if (name.Length > s_UsernameMaxLength)
                {
                    UsernameTextBox.Text = name.Substring(0, s_UsernameMaxLength) + suffix;

                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_UsernameToolang"), UsernameTextBox);
                }
            }
            else
            {
                // Emptying the username hides the list and also clears the password.
                if (isShow)
                {
                    hideChooseBox();
                }
                passwordBox.Clear();
            }
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Too-long input is cut to 25 characters, the caret moves to the end and an error tip
            // appears. Setting Password raises this handler again, and the length now passes.
            if (passwordBox.Password.Length > s_PasswdMaxLength)
            {
                passwordBox.Password = passwordBox.Password.Substring(0, s_PasswdMaxLength);
                PhoebeGlobalUtil.SetSelection(passwordBox, passwordBox.Password.Length, 0);

                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_PasswdToolang"), passwordBox);
            }
        }

        /// <summary>
        /// Unchecking remember also unchecks auto-login. IsAutoLogin_Checked does the reverse, so
        /// auto-login does not stay checked while remember is off through these handlers.
        /// </summary>
        private void isRemember_Unchecked(object sender, RoutedEventArgs e)
        {
            this.IsAutoLogin.IsChecked = false;
        }

        /// <summary>
        /// 点击注册通行证的超链接。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Register_Hyperlink_Click(object sender, MouseButtonEventArgs e)
        {
            // If the browser cannot be opened, an error tip appears next to the link. The
            // analytics message is posted either way.
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(LoginAssistant.s_sRegWebAddr))
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), registryZenvalor);
            }
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.HOME_REGISTER);
        }

        /// <summary>
        /// 点击找回密码的超链接。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ForgetPassword_Hyperlink_Click(object sender, MouseButtonEventArgs e)
        {
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(LoginAssistant.s_sPasswdFindBackWebAddr))
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), getBackPassword);
            }
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.HOME_FINDPASSWORD);
        }

        /// <summary>
        /// 用户名输入框的进入动画。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void usernameBox_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover animations run only when the box lacks keyboard focus, so a focused box is
            // not animated by mouse movement.
            if (!UsernameTextBox.IsKeyboardFocused)
            {
                UsernameTextBox.BeginStoryboard(m_sbInputBoxEnterStory);
            }
        }

        /// <summary>
        /// 密码输入框的进入动画。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void passwordBox_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!passwordBox.IsKeyboardFocused)
            {
                passwordBox.BeginStoryboard(m_sbInputBoxEnterStory);
            }
        }

        /// <summary>
        /// 用户名输入框的离开动画。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void usernameBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!UsernameTextBox.IsKeyboardFocused)
            {
                UsernameTextBox.BeginStoryboard(m_sbInputBoxLeaveStory);
            }
        }

        /// <summary>
        /// 密码输入框的离开动画。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void passwordBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!passwordBox.IsKeyboardFocused)
            {
                passwordBox.BeginStoryboard(m_sbInputBoxLeaveStory);
            }
        }

        /// <summary>
        /// On key release, a non-empty username without '@' opens the list if it is hidden. Return
        /// moves focus to the password box.
        /// </summary>
        private void usernameBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (!string.IsNullOrEmpty(UsernameTextBox.Text) && !UsernameTextBox.Text.Contains("@") && !isShow)
            {
                showChooseBox();
            }
            if (e.Key == Key.Return)
            {
                passwordBox.Focus();
            }
        }

        private void usernameBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down and Up cycle the selection over indices 1 to Count-1 and wrap at both ends.
            // With Count 3, Down from 2 goes to 1 and Up from 1 goes to 2.
            if (e.Key == Key.Down)
            {
                if (chooseBox.SelectedIndex < chooseBox.Items.Count - 1)
                {
                    chooseBox.SelectedIndex += 1;
                }
                else
                {
                    chooseBox.SelectedIndex = 1;
                }
            }
            if (e.Key == Key.Up)
            {
                if (chooseBox.SelectedIndex > 1)
                {
                    chooseBox.SelectedIndex -= 1;
                }
                else
                {
                    chooseBox.SelectedIndex = chooseBox.Items.Count - 1;
                }
            }
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                // Return or Tab commits the selected suggestion only while the list is shown, and
                // marks the key handled so it goes no further.
                if (isShow)
                {
                    UsernameTextBox.Text = (string)(chooseBox.SelectedItem as ListBoxItem).Content;
                    hideChooseBox();
                    passwordBox.Focus();
                    e.Handled = true;
                }
            }
            if (e.Key == Key.Back)
            {
                if (isShow)
                {
                    // This runs before the key edits the text, so a length of 0 or 1 means
                    // Backspace leaves the box empty; the list is hidden ahead of that.
                    if (UsernameTextBox.Text.Length <= 1)
                    {
                        hideChooseBox();
                    }
                }
            }
        }

        /// <summary>
        /// 点击自动选中记住账号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsAutoLogin_Checked(object sender, RoutedEventArgs e)
        {
            if (this.isRemember.IsChecked == false || this.isRemember.IsChecked == null)
            {
                this.isRemember.IsChecked = true;
            }
        }

        /// <summary>
        /// 点击登录，检查输入并保存密码。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoneBtn_Click(object sender, RoutedEventArgs e)
        {

            // An empty username or password stops here with an error tip and focus on that box;
            // nothing is encrypted.
            if (string.IsNullOrEmpty(UsernameTextBox.Text))
            {
                showToolTip(UsernameTextBox, PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_LoginWindow_EmptyUsername"));
                UsernameTextBox.Focus();
                return;
            }
            
            if (string.IsNullOrEmpty(passwordBox.Password))
            {
                showToolTip(passwordBox, PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_EnterPasswd"));
                passwordBox.Focus();
                return;
            }
            if (passwordBox.Password != s_sDefaultPasswd || String.IsNullOrEmpty(m_sSavedPasswd))
                m_sSavedPasswd = StringEncryptHelper.StringEncrypt(passwordBox.Password, UsernameTextBox.Text);
            // sPsw is recovered by decrypting with the same username text that served as the
            // encryption key.
            sPsw = StringEncryptHelper.StringDecrypt(m_sSavedPasswd, UsernameTextBox.Text);

        }
    }
}
