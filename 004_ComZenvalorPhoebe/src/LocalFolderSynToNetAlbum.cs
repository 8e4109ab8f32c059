/*
 * Shows a confirmation dialog for syncing a local folder to a web album. It displays the default
 * access mode and upload type read from OptionsManager, each shown as a localized label. Password
 * mode also triggers its own storyboard. Accepting requires a non-empty password, entered the same
 * way in both boxes, before the trimmed first entry is stored in PasswordProperty. The "modify
 * options" button opens the options window modally, then reloads both settings so the labels match
 * the new values. IsOKButtonProperty tells the caller which button closed the dialog.
 */
using System.Windows;

using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

using System;
using System.Windows.Media.Animation;

using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// LocalFolderSynToNetAlbum.xaml 的交互逻辑
    /// </summary>
    public partial class LocalFolderSynToNetAlbum : AnimationWindow
    {

        #region 属性
        /// <summary>
        /// This value is filled only by GetData, so it stays empty until the user accepts the
        /// dialog.
        /// </summary>
        public string PasswordProperty
        {
            get { return m_sFirstPass; }
            set { m_sFirstPass = value; }
        }
        #endregion
        AuthType m_iAuth;
        private UploadPhotoType m_iUpdateTpe = UploadPhotoType.ORIGINAL;
        /// <summary>
        /// 密码
        /// </summary>
        private string m_sFirstPass = string.Empty;

        public LocalFolderSynToNetAlbum()
        {
            InitializeComponent();
            // The defaults are loaded after InitializeComponent, because the property setters
            // write to the AccessWay and UpdateWay controls.
            init();
        }

        private void init()
        {
            //读取同步参数
            AuthProperty = OptionsManager.Upload_DefaultAlbumProperty;
            UpdateTypeProperty = OptionsManager.Upload_DefaultType;
        }
        #region 事件响应

        private void SynButton_Click(object sender, RoutedEventArgs e)
        {
            //判断是否权限为密码权限 && 密码不匹配即返回
            if (AuthProperty == AuthType.Password)
            {
                // Validation only happens in Password mode. The empty check runs first, so a blank
                // first box shows only the "enter password" tip and never the mismatch tip.
                if (IsEmptyPass())
                {
                    return;
                }
                if (!IsSamePassword())
                {
                    return;
                }
            }

            // The result flag is set and the password is copied before the hide animation starts,
            // so the caller can read both once the dialog closes.
            this.IsOKButtonProperty = true;
            GetData();
            this.HideWindowAnimation();
        }

        public void GetData()
        {
            // Only the first box is read. In Password mode it has already been checked against the
            // second box; in other modes it is copied as it stands.
            PasswordProperty = this.FirstPasswordBox.Password.Trim();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsOKButtonProperty = false;
            this.HideWindowAnimation();

        }


        #endregion

        /// <summary>
        /// Each mode sets a localized label and starts a storyboard: "PrivateAccess" for Password,
        /// "PublicAndPrivate" for Public and Private. Any other value is replaced by Public.
        /// </summary>
        public AuthType AuthProperty
        {
            get
            { return m_iAuth; }
            set
            {
                m_iAuth = value;
                if (m_iAuth == AuthType.Public)
                {
                    this.AccessWay.Content = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_Auth_Public");
                    DoPublicOrPrivateStoryboard();
                }
                else if (m_iAuth == AuthType.Password)
                {
                    this.AccessWay.Content = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_Auth_Password");
                    DoPasswordAccessStoryboard();
                }
                else if (m_iAuth == AuthType.Private)
                {
                    this.AccessWay.Content = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_Auth_Private");
                    DoPublicOrPrivateStoryboard();
                }
                else
                {
                    this.AccessWay.Content = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_Auth_Public");
                    m_iAuth = AuthType.Public;
                    DoPublicOrPrivateStoryboard();

                }
            }
        }
        /// <summary>
        /// 执行密码访问路线的动画
        /// </summary>
        private void DoPasswordAccessStoryboard()
        {
            Storyboard sboard = this.Resources["PrivateAccess"] as Storyboard;
            this.BeginStoryboard(sboard);
        }
        /// <summary>
        /// 执行公开/私密路线的动画
        /// </summary>
        private void DoPublicOrPrivateStoryboard()
        {
            Storyboard sboard = this.Resources["PublicAndPrivate"] as Storyboard;
            this.BeginStoryboard(sboard);
        }

        /// <summary>
        /// 校验两次密码一致性，不同弹出提示
        /// </summary>
        /// <returns>一致</returns>
        private bool IsSamePassword()
        {
            // Both entries are trimmed before they are compared, so "abc " and "abc" count as the
            // same password. On a mismatch, focus and the error tip go to the second box.
            if (this.FirstPasswordBox.Password.Trim() != this.SecondPasswordBox.Password.Trim())
            {
                this.SecondPasswordBox.Focus();
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdInconsistent"), this.SecondPasswordBox);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 校验密码是否为空，为空则弹出提示
        /// </summary>
        /// <returns>是否为空</returns>
        private bool IsEmptyPass()
        {
            string pass = this.FirstPasswordBox.Password.Trim();
            if (string.IsNullOrEmpty(pass))
            {
                this.FirstPasswordBox.Focus();
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_EnterPasswd"), this.FirstPasswordBox);


                return true;
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// This property is set-only. COMMON and ORIGINAL each set their own label, and any other
        /// value is stored without changing the label.
        /// </summary>
        public UploadPhotoType UpdateTypeProperty
        {
            set 
            {
                m_iUpdateTpe = value;
                if (m_iUpdateTpe == UploadPhotoType.COMMON)
                {
                    this.UpdateWay.Content = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_Upload_Compress");
                }
                else if (m_iUpdateTpe == UploadPhotoType.ORIGINAL)
                {
                    this.UpdateWay.Content = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_Upload_Uncompress");
                }
            }
        }

        private void ModifyOptButton_Click(object sender, RoutedEventArgs e)
        {
            //打开选项窗口
            if (GlobalData.s_bIsOptionsSetWinExists)
            {
                return;
            }
            GlobalData.s_bIsOptionsSetWinExists = true;

            SetOptionsWindow setOptionsWindow = new SetOptionsWindow();
            setOptionsWindow.Owner = this;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(setOptionsWindow);
            setOptionsWindow.SetInitTab(OPTIONS.OPTIONS_UPDOWN);
            
            setOptionsWindow.ShowWindowAnimation();
            // ShowDialog blocks until the options window closes. Only then are the defaults read
            // again, so changes made there show up in this dialog.
            setOptionsWindow.ShowDialog();
            //重设控件状态
            UpdateTypeProperty = OptionsManager.Upload_DefaultType;
            AuthProperty = OptionsManager.Upload_DefaultAlbumProperty;

        }

        private void PasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // The limit is 12 characters. Trimming the text raises this event again, but the
            // length is then 12, so it doesn't repeat. The caret is placed at the end of the
            // shortened text before the tip is shown.
            if (passwordBox.Password.Length > 12)
            {
                passwordBox.Password = passwordBox.Password.Substring(0, 12);
                PhoebeGlobalUtil.SetSelection(passwordBox, passwordBox.Password.Length, 0);
                
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdTooLang"), passwordBox);
            }
        }

    }
}
