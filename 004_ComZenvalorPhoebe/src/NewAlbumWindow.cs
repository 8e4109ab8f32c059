/*
 * Runs a dialog that creates or edits a net album's name, description and access level, where 0 is
 * public, 1 is password and 2 is private. The name and description live in a NetAlbumData object
 * set as DataContext, and the access radio buttons start storyboards and update m_iNetAlbumAuth.
 * On confirm, the name, description and password are validated in turn. In edit mode a changed
 * name can trigger a sync prompt that sets IsReleaseSynRelation, and the outcome reaches the
 * caller through IsOKButtonProperty before HideWindowAnimation. Key and text-input handlers
 * enforce length limits and blocked characters, sharing one Ctrl-pressed flag between the key-down
 * and key-up handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// NewAlbum.xaml 的交互逻辑
    /// </summary>
    public partial class NewAlbumWindow : AnimationWindow
    {
        /// <summary>
        /// Holds the album name and description, raising PropertyChanged with the exact property
        /// name on every set so that anything bound to these names refreshes when the window writes
        /// through its Dlg properties.
        /// </summary>
        public class NetAlbumData : INotifyPropertyChanged
        {
            string m_sNetAlbumName;
            string m_sNetAlbumDesc;
            public string NetAlbumNameProperty
            {
                get
                {
                    return m_sNetAlbumName;
                }
                set
                {
                    m_sNetAlbumName = value;
                    OnPropertyChanged("NetAlbumNameProperty");
                }
            }

            public string NetAlbumDescProperty
            {
                get
                {
                    return m_sNetAlbumDesc;
                }
                set
                {
                    m_sNetAlbumDesc = value;
                    OnPropertyChanged("NetAlbumDescProperty");
                }
            }

            #region INotifyPropertyChanged 成员

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The null check is needed because no handler is attached until something subscribes
            /// to the event.
            /// </summary>
            protected void OnPropertyChanged(string info)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            #endregion
        }
        /// <summary>
        /// The single instance given to DataContext in the constructor; DlgNetAlbumNameProperty and
        /// DlgNetAlbumDescProperty read and write through it.
        /// </summary>
        NetAlbumData m_NetAlbumDate = new NetAlbumData();

        /// <summary>
        /// Filled only by GetNetAlbumAuth when the password radio is checked at confirm time,
        /// untrimmed, and returned as is by DlgNetAccessPassWord.
        /// </summary>
        private string m_sFirstPassword = "";
        private string m_sSecondPassword = "";
        /// <summary>
        /// True means create mode; false means edit mode, which turns on the rename sync check in
        /// CreateNewAlbumButton_Click and caret placement on load.
        /// </summary>
        private bool m_bIsCreateNewAlbum = true;
        /// <summary>
        /// Set by ModifyInit to the raw name passed in; compared with the normalized
        /// DlgNetAlbumNameProperty to detect a rename.
        /// </summary>
        private string m_sOrginNetAlbumName = "";

        /// <summary>
        /// The auth value picks the checked radio: 0 is public, 1 is password, and any other value
        /// is private, so auth 5 checks the private radio.
        /// </summary>
        public NewAlbumWindow(string headerContent, string CertainButtonContent, int auth, bool isCreateNewAlbum)
        {
            InitializeComponent();

            this.DataContext = m_NetAlbumDate;
            CreateNewAlbumButton.Click += new RoutedEventHandler(CreateNewAlbumButton_Click);
            CancelNewAlbumButton.Click += new RoutedEventHandler(CancelNewAlbumButton_Click);

            CreateNewAlbumProperty = isCreateNewAlbum;
            this.Title = headerContent;
            CreateNewAlbumButton.Content = CertainButtonContent;
            m_iNetAlbumAuth = auth;
            if(m_iNetAlbumAuth == 0)
            {
                PassAccessRadio.IsChecked = false;
                PrivateAccessRadio.IsChecked = false;
                PublicAccessRadio.IsChecked = true;
                DoPublicOrPrivateStoryboard();
            }
            else if(1 == m_iNetAlbumAuth)
            {
                PassAccessRadio.IsChecked = true;
                PrivateAccessRadio.IsChecked = false;
                PublicAccessRadio.IsChecked = false;
                DoPasswordAccessStoryboard();

                //密码界面
                PasswordAccessUI();
            }
            else
            {
                PassAccessRadio.IsChecked = false;
                PrivateAccessRadio.IsChecked = true;
                PublicAccessRadio.IsChecked = false;
                DoPublicOrPrivateStoryboard();
            }

            // Focus goes to the name box so typing starts there.
            NetAlbumName.Focus();
        }

        public string OrginNetAlbumNameProperty
        {
            get
            {
                return m_sOrginNetAlbumName;
            }
            set
            {
                m_sOrginNetAlbumName = value;
            }
        }

        /// <summary>
        /// The getter normalizes the name: Trim strips the ends, then ReplaceMidWhiteSpace handles
        /// inner whitespace. The rename check therefore compares the raw original against this
        /// normalized value.
        /// </summary>
        public string DlgNetAlbumNameProperty
        {
            get
            {
                string str = m_NetAlbumDate.NetAlbumNameProperty;
                str = str.Trim();
                str = PhoebeGlobalUtil.ReplaceMidWhiteSpace(str);
                return str;
            }
            set
            {
                m_NetAlbumDate.NetAlbumNameProperty = value;
            }
        }

        public string DlgNetAlbumDescProperty
        {
            get
            {
                return m_NetAlbumDate.NetAlbumDescProperty;
            }
            set
            {
                m_NetAlbumDate.NetAlbumDescProperty = value;
            }
        }

        public long AlbumIDProperty
        {
            get { return m_lAlbumID; }
            set { m_lAlbumID = value; }
        }

        public bool CreateNewAlbumProperty
        {
            get { return m_bIsCreateNewAlbum; }
            set
            {
                m_bIsCreateNewAlbum = value;
            }
        }

        /// <summary>
        /// Sets up edit mode before the window is shown: it stores the album ID, pushes name and
        /// description into the data object, records the original name and also writes the name box
        /// text directly.
        /// </summary>
        public void ModifyInit(long albumID, string albumName, string albumDesc)
        {
            AlbumIDProperty = albumID;
            DlgNetAlbumNameProperty = albumName;
            DlgNetAlbumDescProperty = albumDesc;
            OrginNetAlbumNameProperty = albumName;

            NetAlbumName.Text = albumName;
        }

        /// <summary>
        /// Applies the same radio mapping as the constructor; the password branch only starts the
        /// storyboard, and PasswordAccessUI follows from its completion handler.
        /// </summary>
        public int DlgNetAlbumAuthProperty
        {
            get { return m_iNetAlbumAuth; }
            set
            {
                m_iNetAlbumAuth = value;
                if (m_iNetAlbumAuth == 0)
                {
                    PassAccessRadio.IsChecked = false;
                    PrivateAccessRadio.IsChecked = false;
                    PublicAccessRadio.IsChecked = true;
                    DoPublicOrPrivateStoryboard();
                }
                else if (1 == m_iNetAlbumAuth)
                {
                    PassAccessRadio.IsChecked = true;
                    PrivateAccessRadio.IsChecked = false;
                    PublicAccessRadio.IsChecked = false;
                    DoPasswordAccessStoryboard();
                }
                else
                {
                    PassAccessRadio.IsChecked = false;
                    PrivateAccessRadio.IsChecked = true;
                    PublicAccessRadio.IsChecked = false;
                    DoPublicOrPrivateStoryboard();
                }
            }
        }

        /// <summary>
        /// 密码保护 动画
        /// </summary>
        void DoPasswordAccessStoryboard()
        {
            {
                // Uses the resource named "PrivateAccess" for the password animation. The
                // completion handler is attached after the storyboard starts, and it runs
                // PasswordAccessUI once the animation finishes.
                Storyboard sb = this.Resources["PrivateAccess"] as Storyboard;
                this.BeginStoryboard(sb);
                sb.Completed += PassAccessStoryboard_Completed;
            }
        }

        private void PassAccessStoryboard_Completed(object sender, EventArgs e)
        {
            PasswordAccessUI();
        }

        /// <summary>
        /// 共有 or 私有 动画
        /// </summary>
        void DoPublicOrPrivateStoryboard()
        {
            // One shared storyboard serves both the public and the private choice.
            Storyboard sb = this.Resources["PublicAndPrivate"] as Storyboard;
            this.BeginStoryboard(sb);
        }

        void PasswordAccessUI()
        {
        }

        /// <summary>
        /// Empty until a confirm click with the password radio checked copies FirstPasswordBox into
        /// m_sFirstPassword.
        /// </summary>
        public string DlgNetAccessPassWord 
        {
            get 
            {
                return m_sFirstPassword;
            }
        }


        public bool IsModifyPasswordProperty
        {
            get { return m_bIsModifyPassword; }
        }

        /// <summary>
        /// Limits are counted in characters: 30 for the name, 250 for the description, 12 for a
        /// password. ProcessKeyDown and IsPasswordToLong enforce them.
        /// </summary>
        private const int m_iMaxNetAlbumName = 30;
        private const int m_iMaxNetAlbumDesc = 250;
        private const int m_iMaxPassword = 12;

        bool m_bIsModifyPassword = false;
        /// <summary>
        /// Set on a Ctrl key-down in ProcessKeyDown and cleared on a Ctrl key-up in either KeyUp
        /// handler. It lets Ctrl shortcuts pass the length block and marks Ctrl+V for the paste
        /// check.
        /// </summary>
        bool IsCtrlKeyPress = false;

        private int m_iNetAlbumAuth = 0;
        private long m_lAlbumID = 0;
        /// <summary>
        /// Set to true only when the user answers Yes to a rename prompt; the caller reads it after
        /// the dialog closes.
        /// </summary>
        public bool IsReleaseSynRelation = false;

        /// <summary>
        /// Checks run in order: name, description, then password when password access is chosen.
        /// Any failure returns with a tip shown and the window left open. Success sets
        /// IsOKButtonProperty to true and hides the window.
        /// </summary>
        void CreateNewAlbumButton_Click(object sender, RoutedEventArgs args)
        {
            if (!NetAlbumTip(NetAlbumName, ToolTipEnum.AlbumName))
            {
                return;
            }

            if (!NetAlbumTip(NetAlbumDesc, ToolTipEnum.AlbumDesc))
            {
                return;
            }
            // GetNetAlbumAuth re-reads the radios and captures the passwords, so the password
            // checks see the current boxes. A result of -1 skips them.
            m_iNetAlbumAuth = GetNetAlbumAuth();
            if (m_iNetAlbumAuth == 1)
            {
                // The emptiness check comes first, so two all-space passwords are rejected as
                // empty rather than accepted as matching.
                if (IsEmptyPass())
                    return;
                if (!IsSamePassword())
                    return;
            }

            // Create mode skips the rename logic and confirms at once.
            if (CreateNewAlbumProperty)
            {
                this.IsOKButtonProperty = true;
            }
            else
            {
                if (OrginNetAlbumNameProperty != DlgNetAlbumNameProperty)
                {
                    // Only a rename of an existing album reaches this branch. Only LOCAL and
                    // sBothLocalFirst ask the user; any other sync state confirms the rename
                    // directly.
                    NetSynTo syn = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(AlbumIDProperty);

                    // 当前位置
                    string path = NetAlbumDataOperations.GetNetAlbumNodeAttribute(AlbumIDProperty, XmlConstStringDefine.sNet_AlbumElement_NameAttribute);

                    if (syn == NetSynTo.LOCAL)
                    {
                        MsgBoxWindow m = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_Rename_ChoseBolderInfo"),
                                      PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_Rename_ChoseFirstInfo"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_Yes"), PhoebeGlobalUtil.GetStringByID("SID_Public_No"));

                        m.Owner = Application.Current.MainWindow;
                        m.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                        // Answering No returns here, so the window stays open and
                        // IsReleaseSynRelation keeps its value.
                        if (m.ShowMsgBox(true) == false)
                        {
                            return;
                        }

                        // 释放与本地相册的关系
                        IsReleaseSynRelation = true;

                        this.IsOKButtonProperty = true;
                    }
                    else if (syn == NetSynTo.sBothLocalFirst)
                    {
                        MsgBoxWindow m = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_Rename_LocalBolderInfo"),
                                      PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_Rename_LocalFirstInfo"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_Yes"), PhoebeGlobalUtil.GetStringByID("SID_Public_No"));

                        m.Owner = Application.Current.MainWindow;
                        m.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                        if (m.ShowMsgBox(true) == false)
                        {
                            return;
                        }

                        // 释放与本地相册的关系
                        IsReleaseSynRelation = true;
                        this.IsOKButtonProperty = true;
                    }
                    else
                    {
                        this.IsOKButtonProperty = true;
                    }
                }
                else
                {
                    this.IsOKButtonProperty = true;
                }
            }

            // Reached by every confirming path.
            HideWindowAnimation();
        }

        /// <summary>
        /// Cancel and the close button both leave IsOKButtonProperty false before hiding.
        /// </summary>
        void CancelNewAlbumButton_Click(object sender, RoutedEventArgs args)
        {
            this.IsOKButtonProperty = false;
            HideWindowAnimation();
        }

        /// <summary>
        /// Checks the password radio first, then public, then private, returning 1, 0 or 2. It
        /// returns -1 when none reports checked, with a null IsChecked counted as unchecked.
        /// </summary>
        int GetNetAlbumAuth()
        {
            bool nResult = PassAccessRadio.IsChecked ?? false;
            if(nResult)
            {
                //记录密码
                m_sFirstPassword = FirstPasswordBox.Password;
                m_sSecondPassword = SecondPasswordBox.Password;
                return 1;
            }
            nResult = PublicAccessRadio.IsChecked ?? false;
            if(nResult)
            {
                return 0;
            }
            nResult = PrivateAccessRadio.IsChecked ?? false;
            if(nResult)
            {
                return 2;
            }

            return -1;
        }

        /// <summary>
        /// Both values are trimmed first, so "abc " and "abc" count as the same. On a mismatch the
        /// tip and focus go to the second box.
        /// </summary>
        bool IsSamePassword()
        {
            string firstPassString = FirstPasswordBox.Password.Trim();
            string secondPassString = SecondPasswordBox.Password.Trim();
            if (firstPassString != secondPassString)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdInconsistent"), SecondPasswordBox);
                SecondPasswordBox.Focus();

                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns true when the first password is empty after trimming. It uses the untrimmed
        /// length to pick the message: all spaces shows the not-all-space tip, nothing typed shows
        /// the enter-password tip.
        /// </summary>
        bool IsEmptyPass()
        {
            string firstPassString = FirstPasswordBox.Password.Trim();

            if (firstPassString == "" || firstPassString == null)
            {
                if (FirstPasswordBox.Password.Length > 0)
                {
                    FirstPasswordBox.Focus();
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NotAllSpace"), FirstPasswordBox);
                }
                else
                {
                    FirstPasswordBox.Focus();
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_EnterPasswd"), FirstPasswordBox);
                }
                return true;
            }
            return false;
        }

        void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsOKButtonProperty = false;

            HideWindowAnimation();
        }

        /// <summary>
        /// Returns true when the field is acceptable. Text that is non-empty but all whitespace
        /// fails for both fields. Empty text fails only for the name, so a description of "" passes
        /// while "  " fails. Length is not checked here.
        /// </summary>
        bool NetAlbumTip(TextBox tTextBox, ToolTipEnum toolTipEnum)
        {
            String tName = tTextBox.Text.Clone() as String;
            tName = tName.Trim();
            if (string.IsNullOrEmpty(tName) && tTextBox.Text.Length > 0)
            {
                if (toolTipEnum == ToolTipEnum.AlbumName)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_NameAllWhiteSpace"), tTextBox);
                }
                else if (toolTipEnum == ToolTipEnum.AlbumDesc)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_DescAllWhiteSpace"), tTextBox);
                }
                return false;
            }

            //允许相册描述为空
            if (toolTipEnum == ToolTipEnum.AlbumName && tName.Length <= 0)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_NameTooLongOrEmpty"), tTextBox);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each radio click updates m_iNetAlbumAuth at once, though confirm re-derives it from the
        /// radios.
        /// </summary>
        private void PublicAccessRadio_Click(object sender, RoutedEventArgs e)
        {
            DoPublicOrPrivateStoryboard();
            m_iNetAlbumAuth = 0;
        }

        private void PassAccessRadio_Click(object sender, RoutedEventArgs e)
        {
            DoPasswordAccessStoryboard();
            m_iNetAlbumAuth = 1;
        }

        private void PrivateAccessRadio_Click(object sender, RoutedEventArgs e)
        {
            DoPublicOrPrivateStoryboard();
            m_iNetAlbumAuth = 2;
        }

        /// <summary>
        /// In edit mode the caret goes to the end of the existing name once the window has loaded.
        /// </summary>
        private void PART_NewAlbumWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!m_bIsCreateNewAlbum)
            {
                //光标定位
                SetCursorPosition();
            }
        }

        public void SetCursorPosition()
        {
            NetAlbumName.Focus();

            if (NetAlbumName.Text.Length >= 0)
                NetAlbumName.SelectionStart = NetAlbumName.Text.Length;
        }

        /// <summary>
        /// Cuts the password to 12 characters, moves the caret to the end and shows a tip. Setting
        /// Password raises PasswordChanged again, but 12 is not over the limit, so the second pass
        /// stops. Pasting 15 characters keeps the first 12.
        /// </summary>
        bool IsPasswordToLong(PasswordBox box)
        {
            // 密码长度检查
            if (box.Password.Length > m_iMaxPassword)
            {
                box.Password = box.Password.Substring(0, m_iMaxPassword);
                PhoebeGlobalUtil.SetSelection(box, box.Password.Length, 0);
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdTooLang"), box);
                return true;
            }
            return false;
        }

        private void FirstPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Works on whichever PasswordBox raised the event, through sender.
            IsPasswordToLong(sender as PasswordBox);
        }

        private void NetAlbumName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ProcessKeyDown(sender as TextBox, "SID_ErrorTip_NetAlbum_NameTooLongOrEmpty", e, m_iMaxNetAlbumName);
        }

        private void NetAlbumDesc_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ProcessKeyDown(sender as TextBox, "SID_ErrorTip_NetAlbum_DescTooLong", e, m_iMaxNetAlbumDesc);
        }

        /// <summary>
        /// Runs on PreviewKeyDown, so setting Handled stops a keystroke before the text changes. At
        /// or over the limit with no selection, any key other than editing, navigation, Shift or a
        /// Ctrl combination is blocked. With a 30-character name, typing 'a' is refused while
        /// Backspace passes. A selection lets typing through because it replaces the selected text.
        /// </summary>
        void ProcessKeyDown(TextBox tTextBox, string sID, KeyEventArgs e, int maxLength)
        {
            string str = tTextBox.Text;
            // The Ctrl flag is recorded before the limit check so Ctrl shortcuts are not blocked
            // when the field is full.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                IsCtrlKeyPress = true;
            }
            // 字符数超出了限制
            if (str.Length >= maxLength &&
                tTextBox.SelectedText.Length == 0)
            {
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    IsCtrlKeyPress = true;
                }
                else if (e.Key != Key.Back && e.Key != Key.Right && e.Key != Key.Left && e.Key != Key.Delete
                    && e.Key != Key.Tab && e.Key != Key.Home && e.Key != Key.End && e.Key != Key.Up && e.Key != Key.Down
                    && e.Key != Key.LeftShift && e.Key != Key.RightShift && !IsCtrlKeyPress)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID(sID), tTextBox);
                    e.Handled = true;
                }
            }

            // The paste check runs whenever Ctrl is held and V is pressed, whatever the current
            // length.
            if (IsCtrlKeyPress && e.Key == Key.V)
            {
                string input = string.Empty;
                try
                {
                    // The check takes the text as it would be after the paste replaces the
                    // selection. For example, with 20 chars in the name and 11 on the clipboard,
                    // 31 > 30 blocks the paste.
                    input = tTextBox.Text.Remove(tTextBox.SelectionStart, tTextBox.SelectionLength) + Clipboard.GetText();
                }
                catch (Exception)
                {
                    // If the text cannot be built, for example because the clipboard read throws,
                    // the method returns without setting Handled, so the paste goes ahead
                    // unchecked.
                    return;
                }
                if (input.Length > maxLength)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID(sID), tTextBox);
                    e.Handled = true;
                }
            }
        }

        private void NetAlbumName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A true result from IsContainsValidCharacter rejects the typed text, and Handled
            // keeps it out of the name box.
            if (PhoebeGlobalUtil.IsContainsValidCharacter(e.Text))
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AlbumName_ContainInvalidWord") + "  "
                    + PhoebeGlobalUtil.GetStringByID("SID_AlbumName_InvalidWord"),
                    sender as TextBox);
                e.Handled = true;
            }
        }
        private void NetAlbumDesc_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The description rejects only input that is exactly "<".
            if (e.Text == @"<")
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AlbumDesc_ContainInvalidWord") + "  "
                    + PhoebeGlobalUtil.GetStringByID("SID_AlbumDesc_DescInvalidWord"),
                    sender as TextBox);
                e.Handled = true;
            }
        }

        private void NetAlbumDesc_KeyUp(object sender, KeyEventArgs e)
        {
            // Both fields share one Ctrl flag, so releasing Ctrl in either box clears it.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                IsCtrlKeyPress = false;
            }
        }

        private void NetAlbumName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                IsCtrlKeyPress = false;
            }
        }
    }
}
