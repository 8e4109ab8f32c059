/*
 * Runs a WPF dialog where the user picks an existing online album or defines a new one, then sets
 * upload mode and watermark options before confirming the upload. The constructor calls Init,
 * which fills NetAlbumSelectedComboBox from FileManager.UniqueInstance.NetAlbumDataSource in
 * reverse order. When no album matches the default name, Init puts a new-album entry at index 0.
 * On confirmation, BeginUpdatePhoto_Click decides between creating and selecting, runs the
 * matching checks and the watermark check, then sets IsOKButtonProperty and plays the hide
 * animation. The caller reads the outcome afterwards through the public properties and the two
 * watermark fields, which are filled only during that click.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;


namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// UploadPhotoSetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UploadPhotoSetWindow : AnimationWindow
    {
        /// <summary>
        /// 显示新建相册的相关信息的动画时间
        /// </summary>
        private const double m_StoryboardTime = 0.2;
        /// <summary>
        /// Upper bound on a new album name after trimming. Init, CheckNewAlbumData and NetAlbumTip
        /// all enforce it.
        /// </summary>
        private const int m_iMaxAlbumNameLength = 30;
        private const int m_iMaxAlbumDescLength = 250;
        /// <summary>
        /// Existing album names of this length or longer are shown in the combo box as their first
        /// 10 characters plus "...". For example, a 20-character name becomes 10 characters plus
        /// the ellipsis, while a 12-character name is shown whole.
        /// </summary>
        private const int m_iSelectedMaxAlbumNameLength = 13;
        private string m_sNewNetAlbumName;
        private string m_sNewNetAlbumDesc;
        /// <summary>
        /// Set by BeginUpdatePhoto_Click from the panel height and the combo selection. It is also
        /// set by UpdatePhotoSetWindow_Loaded when the account has no albums. It decides which
        /// validation path runs.
        /// </summary>
        private bool m_bIsCreate;
        private int m_iNewNetAlbumAuth;
        private string m_sFirstPassword;
        private string m_sSecondPassword;
        /// <summary>
        /// 选择的相册的ID
        /// </summary>
        private long m_lSelectedAlbumID;
        private int m_iUpdateType;
        /// <summary>
        /// True only when Init inserted the synthetic new-album entry (Tag 0) at combo index 0.
        /// Index 0 must then be treated as "create" rather than as an existing album ID.
        /// </summary>
        private bool m_bCreateNewAlbum;
        /// <summary>
        /// 上传文件的Id
        /// </summary>
        private Guid m_GuidFlag;
        public static SolidColorBrush ColorBrush_NewAlbum_FontColor;
        public static SolidColorBrush ColorBrush_SelectedAlbum_FontColor;

        /// <summary>
        /// 水印选择，是添加文本水印还是图片水印的标志
        /// </summary>
        public bool m_IsAddWaterMark = false;
        /// <summary>
        /// 水印文本，如果水印选择为文本水印的话，水印文本保存在此属性中
        /// </summary>
        public string m_sAddWaterMarkStr = string.Empty;

        #region 属性
        public string NewNetAlbumNameProperty
        {
            get
            {
                return this.m_sNewNetAlbumName;
            }
            set
            {
                this.m_sNewNetAlbumName = value;
            }
        }
        public string NewNetAlbumDescProperty
        {
            get
            {
                return this.m_sNewNetAlbumDesc;
            }
            set
            {
                this.m_sNewNetAlbumDesc = value;
            }
        }
        public bool IsCreateNewAlbumProperty
        {
            get
            {
                return this.m_bIsCreate;
            }
            set
            {
                this.m_bIsCreate = value;
            }
        }
        public string PasswordProperty
        {
            get
            {
                return this.m_sFirstPassword;
            }
        }
        public int NewNetAlbumAuthProperty
        {
            get
            {
                return this.m_iNewNetAlbumAuth;
            }
            set
            {
                this.m_iNewNetAlbumAuth = value;
            }
        }
        public long SelectedAlbumIDProperty
        {
            get
            {
                return this.m_lSelectedAlbumID;
            }
            set
            {
                this.m_lSelectedAlbumID = value;
            }
        }
        public int UpdateTypeProperty
        {
            get
            {
                return this.m_iUpdateType;
            }
            set
            {
                this.m_iUpdateType = value;
            }
        }
        private string m_sDefaultNewAlbumName = "";//默认新建的相册名称
        public string DefaultAlbumNameProperty
        {
            get
            {
                return this.m_sDefaultNewAlbumName;
            }
            set
            {
                // Besides storing the name, the setter pushes it into the new-album panel's name
                // box. That control must therefore already exist, which holds once
                // InitializeComponent has run in the parameterless constructor.
                this.m_sDefaultNewAlbumName = value;//设置默认新建相冊名稱
                UploadNewAlbumControl.NewAlbumNameTextBox.Text = m_sDefaultNewAlbumName;
            }
        }

        /// <summary>
        /// 处理的文件的Id
        /// </summary>
        public Guid GuidFlagProperty
        {
            get
            {
                return this.m_GuidFlag;
            }
            set
            {
                this.m_GuidFlag = value;
            }
        }
        #endregion

        public UploadPhotoSetWindow()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// 构造函数 设置新建相册的默认名称
        /// </summary>
        /// <param name="sDefaultAlbumName"></param>
        public UploadPhotoSetWindow(string sDefaultAlbumName, string sAccountName, string sWaterExampleFilePath)
            : this()
        {
            // Sets the name box before Init runs. Init then uses the same raw name to look for a
            // duplicate.
            this.DefaultAlbumNameProperty = sDefaultAlbumName;
            Init(sDefaultAlbumName);
            //初始化标题
            this.Title = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoSet_Title");
            //初始化水印设置
            PART_AddWaterMarkUserControl.LoginAccountName = sAccountName;
            //如果有水印示例图片则显示水印设置控件
            if (!string.IsNullOrEmpty(sWaterExampleFilePath))
            {
                // The watermark options and their separator line are shown only when a non-empty
                // example image path is given.
                Part_SpliteLine.Visibility = Visibility.Visible;
                PART_AddWaterMarkUserControl.Visibility = Visibility.Visible;
            }
            else
            {
                Part_SpliteLine.Visibility = Visibility.Collapsed;
                PART_AddWaterMarkUserControl.Visibility = Visibility.Collapsed;
            }
            // The path is passed to the watermark control in both branches, even when the control
            // is collapsed.
            PART_AddWaterMarkUserControl.WaterMarkExampleImagePath = sWaterExampleFilePath;
        }

        private void Init(string sDefaultAlbumName)
        {
            // Index of the most recently listed album whose name equals the raw default name, or
            // -1. The lookup happens before any substitution or truncation below.
            NetAlbumSelectedComboBox.Focus();
            int i = ExistSameNetAlbumName(sDefaultAlbumName);

            #region 没有同名的相册
            if (i == -1)//没有与默认的相册名称相同的相册
            {
                // A null or empty default is replaced by a localized new-album name. Longer names
                // are then cut to 30 characters, so the displayed entry and the panel default
                // always fit the name limit.
                if (string.IsNullOrEmpty(sDefaultAlbumName))
                    sDefaultAlbumName = PhoebeGlobalUtil.GetStringByID("SID_UploadDialog_NewAlbum");
                if (sDefaultAlbumName.Length > m_iMaxAlbumNameLength)
                {
                    sDefaultAlbumName = sDefaultAlbumName.Substring(0, m_iMaxAlbumNameLength);
                }

                NetAlbumSelectedComboBox.Items.Clear();
                //创建带颜色的新相册
                ComboBoxItem item = new ComboBoxItem();
                item.Content = sDefaultAlbumName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_DefaultCreate");
                // Tag 0 marks the synthetic entry. Real entries carry album IDs, which
                // CheckSelectedData and the selection handler cast to long.
                item.Tag = 0;
                NetAlbumSelectedComboBox.Items.Add(item);
                // Selecting index 0 here makes "create new album" the default choice whenever no
                // album shares the default name.
                m_bCreateNewAlbum = true;
                NetAlbumSelectedComboBox.SelectedIndex = 0;
                //将默认相册名传入上传相册中
                this.UploadNewAlbumControl.DefaultAlbumNameProperty = sDefaultAlbumName;
            }
            #endregion
            //添加相册
            for (int iIndex = FileManager.UniqueInstance.NetAlbumDataSource.DataSource.Count - 1; iIndex >= 0; --iIndex)
            {
                // Albums are added from the last DataSource element to the first, so DataSource[j]
                // appears at combo index Count-1-j. When the new-album entry exists, every index
                // shifts by one.
                ComboBoxItem item = new ComboBoxItem();
                int iAlbumProperty = FileManager.UniqueInstance.NetAlbumDataSource.DataSource[iIndex].AuthrityProperty;
                string sAlbumName = FileManager.UniqueInstance.NetAlbumDataSource.DataSource[iIndex].NetAlbumNameProperty;
                if (sAlbumName.Length >= m_iSelectedMaxAlbumNameLength)
                {
                    sAlbumName = sAlbumName.Substring(0, 10) + "...";
                }
                // The suffix follows the album's authority value: 0 gives the public suffix, 1 the
                // password suffix, and any other value the private suffix.
                if (iAlbumProperty == 0)//公开
                {
                    item.Content = sAlbumName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_Public");
                }
                else if (iAlbumProperty == 1)//密码保护
                {
                    item.Content = sAlbumName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_Passwd");
                }
                else//私有
                {
                    item.Content = sAlbumName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_Private");
                }
                item.Tag = FileManager.UniqueInstance.NetAlbumDataSource.DataSource[iIndex].NetAlbumIDProperty;
                this.NetAlbumSelectedComboBox.Items.Add(item);
            }

            // Here no new-album entry was inserted, so the reverse mapping has no offset. For
            // example, with 5 albums and a match at i = 1, combo index 5-1-1 = 3 is selected.
            if (i != -1)//存在同名的相册
            {
                //选中该相册
                NetAlbumSelectedComboBox.SelectedIndex = FileManager.UniqueInstance.NetAlbumDataSource.DataSource.Count - 1 - i;
                m_bCreateNewAlbum = false;
            }
        }
        /// <summary>
        /// 查找是否存在同名的相册
        /// </summary>
        /// <param name="albumName"></param>
        /// <returns>如果没有同名的相册返回-1，否则返回同名的下标</returns>
        public int ExistSameNetAlbumName(string albumName)
        {
            // Scans from the end and returns the highest matching index. It returns -1 when the
            // data source is null or no name is exactly equal, since the comparison is ordinal and
            // case-sensitive.
            if (FileManager.UniqueInstance.NetAlbumDataSource != null)
            {
                for (int i = FileManager.UniqueInstance.NetAlbumDataSource.DataSource.Count - 1; i >= 0; --i)
                {
                    if (FileManager.UniqueInstance.NetAlbumDataSource.DataSource[i].NetAlbumNameProperty == albumName)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Reveals the new-album panel and puts the caret at the end of the name box so the user
        /// can edit the default name.
        /// </summary>
        private void NewAlbumButton_Click(object sender, RoutedEventArgs e)
        {
            this.UploadNewAlbumControl.Visibility = Visibility.Visible;
            this.UploadNewAlbumControl.NewAlbumNameTextBox.Focus();
            if (this.UploadNewAlbumControl.NewAlbumNameTextBox.Text.Length >= 0)
                this.UploadNewAlbumControl.NewAlbumNameTextBox.SelectionStart = this.UploadNewAlbumControl.NewAlbumNameTextBox.Text.Length;
        }

        /// <summary>
        /// A panel with positive height counts as "create". So does the synthetic index-0 entry,
        /// checked just below. The flag is recomputed on every click, so a value left from Loaded
        /// or the selection handler does not carry over.
        /// </summary>
        private void BeginUpdatePhoto_Click(object sender, RoutedEventArgs e)
        {
            //如果新建相册的界面显示
            if (this.UploadNewAlbumControl.Height > 0)
            {
                this.m_bIsCreate = true;
            }
            else
            {
                m_bIsCreate = false;
            }
            if (NetAlbumSelectedComboBox.SelectedIndex == 0 && m_bCreateNewAlbum)
            {
                this.m_bIsCreate = true;//创建新相册
            }

            //如果创建新相册
            if (this.m_bIsCreate)
            {
                // GetNewAlbumData must run before CheckNewAlbumData, because the check reads the
                // fields it fills.
                GetNewAlbumData();
                if (!CheckNewAlbumData())
                {
                    return;
                }
            }
            //如果不是创建新相册
            else
            {
                // For an existing album, CheckSelectedData also stores the chosen album ID. Both
                // failure kinds show a tip on the combo box and keep the dialog open.
                SeletecdAlbumType selectedAlbumType = CheckSelectedData();
                if (selectedAlbumType == SeletecdAlbumType.NotSeletecd)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_UploadPhoto_NotSelectAlbum"), NetAlbumSelectedComboBox);
                    return;
                }
                else if (SeletecdAlbumType.NoAlbunm == selectedAlbumType)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_UploadPhoto_NoAlbumExisted"), NetAlbumSelectedComboBox);
                    return;
                }
                // Upload mode is 0 for quick and 1 for print. If neither radio button is checked,
                // the previous value is kept.
                if (this.QuickradioButton.IsChecked == true)
                {
                    this.m_iUpdateType = 0;//快速模式
                }
                if (this.PrintTranslateRadioButton.IsChecked == true)
                {
                    this.m_iUpdateType = 1;//打印模式
                }
            }
            // The watermark check runs on both paths and can still block confirmation after the
            // album checks have passed.
            if (!CheckWaterMarkData())
            {
                return;
            }
            //确认上传
            this.IsOKButtonProperty = true;
            //隐藏窗口的动画效果
            this.HideWindowAnimation();
        }

        /// <summary>
        /// Only acts while the window's Visibility is Visible. Any exception, such as a Tag that
        /// does not cast to long, is swallowed and the selection is ignored.
        /// </summary>
        private void NetAlbumSelectedComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (Visibility == Visibility.Visible)
                {
                    ComboBox comboBox = (ComboBox)sender;
                    //判断数据是否正常
                    if (e.AddedItems == null || e.AddedItems.Count == 0)
                    {
                        return;
                    }
                    if (comboBox.SelectedIndex < 0)
                        return;

                    // Choosing another album does not reset this property. BeginUpdatePhoto_Click
                    // recomputes the create flag itself.
                    if (comboBox.SelectedIndex == 0 && m_bCreateNewAlbum)
                    {
                        IsCreateNewAlbumProperty = true;//创建新相册
                    }
                    else
                    {
                        ComboBoxItem selectedItem = (ComboBoxItem)comboBox.Items[comboBox.SelectedIndex];
                        if (selectedItem != null)
                            m_lSelectedAlbumID = (long)selectedItem.Tag;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closing counts as a cancel. IsOKButtonProperty stays false, so the caller can tell it
        /// apart from a confirmed upload.
        /// </summary>
        private void WindowCloseButton_Click(object sender, RoutedEventArgs e)
        {
            //点击关闭
            this.IsOKButtonProperty = false;
            //执行关闭动画
            HideWindowAnimation();
        }

        /// <summary>
        /// Preselects the upload mode from OptionsManager. COMMON maps to quick, and any other type
        /// maps to print.
        /// </summary>
        private void UpdatePhotoSetWindow_Loaded(object sender, RoutedEventArgs e)
        {
            #region 处理上传选择界面
            //获取默认的上传方式
            if (OptionsManager.Upload_DefaultType == UploadPhotoType.COMMON)
            {
                this.QuickradioButton.IsChecked = true;//快速模式
            }
            else
            {
                this.PrintTranslateRadioButton.IsChecked = true;//打印模式
            }
            #endregion

            #region 处理新建相册界面
            // An account with no albums has nothing to choose from. In that case the create-album
            // storyboard is started at once and the create flag is set, but only if the resource
            // is found.
            int iCount = NetAlbumDataOperations.GetAlbumCount();
            if (0 == iCount)
            {
                Storyboard story = this.FindResource("Storyboard_CreateAlbum") as Storyboard;
                if (story != null)
                {
                    // The storyboard is begun as controllable, with this window as its containing
                    // object.
                    story.Begin(this, true);
                    this.m_bIsCreate = true;
                }
            }
            #endregion
        }

        /// <summary>
        /// After the create-album animation ends, passes the auth radio button matching
        /// OptionsManager.Upload_DefaultAlbumProperty to PhoebeGloablUIUtil.HackCallEvent with the
        /// "Click" event name. Any other auth value leaves the buttons as they are.
        /// </summary>
        void CreateNewAlbumStoryboard_Completed(object sender, EventArgs e)
        {
            if (OptionsManager.Upload_DefaultAlbumProperty == AuthType.Public)
            {
                PhoebeGloablUIUtil.HackCallEvent(UploadNewAlbumControl.PublicAuthRadioButton, "Click", EventArgs.Empty);
            }
            else if (OptionsManager.Upload_DefaultAlbumProperty == AuthType.Password)
            {
                PhoebeGloablUIUtil.HackCallEvent(UploadNewAlbumControl.PasswordAuthRadioButton, "Click", EventArgs.Empty);
            }
            else if (OptionsManager.Upload_DefaultAlbumProperty == AuthType.Private)
            {
                PhoebeGloablUIUtil.HackCallEvent(UploadNewAlbumControl.PrivateAuthRadioButton, "Click", EventArgs.Empty);
            }
        }

        /// <summary>
        /// Both text handlers validate on every keystroke through NetAlbumTip, so the error tip
        /// appears or clears while the user types.
        /// </summary>
        private void NewAlbumNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            NetAlbumTip(this.UploadNewAlbumControl.NewAlbumNameTextBox, ToolTipEnum.AlbumName);
        }

        private void NewAlbumDescTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            NetAlbumTip(this.UploadNewAlbumControl.NewAlbumDescTextBox, ToolTipEnum.AlbumDesc);
        }

        /// <summary>
        /// Limits the first password to 12 characters. On overflow it truncates, moves the caret to
        /// the end and shows a tip. The truncated text has length 12, so the handler stops there
        /// when it is raised again.
        /// </summary>
        private void FirstPasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox tbx = sender as PasswordBox;
            if (tbx.Password.Length > 12)
            {
                tbx.Password = tbx.Password.Substring(0, 12);
                PhoebeGlobalUtil.SetSelection(tbx, tbx.Password.Length, 0);
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdTooLang"), tbx);
            }
        }

        /// <summary>
        /// 检测选择相册的属性 状态
        /// </summary>
        /// <returns></returns>
        private SeletecdAlbumType CheckSelectedData()
        {
            // With no selection, an empty list means there are no albums at all, while a non-empty
            // list means the user has not picked one.
            if (this.NetAlbumSelectedComboBox.SelectedItem == null)
            {
                if (NetAlbumSelectedComboBox.Items.Count < 1)
                    return SeletecdAlbumType.NoAlbunm;
                else
                    return SeletecdAlbumType.NotSeletecd;
            }
            // Any index above 0 is always a real album, since at most index 0 can hold the
            // synthetic entry.
            if (NetAlbumSelectedComboBox.SelectedIndex > 0)
            {
                ComboBoxItem item = (ComboBoxItem)NetAlbumSelectedComboBox.Items[NetAlbumSelectedComboBox.SelectedIndex];
                if (item.Tag != null)
                {
                    this.m_lSelectedAlbumID = (long)item.Tag;
                    return SeletecdAlbumType.AlbumSuccess;
                }
                else
                    return SeletecdAlbumType.NotSeletecd;
            }
            else
            {
                // Index 0 is a real album only when no new-album entry was inserted. If index 0 is
                // the synthetic entry, the result is NotSeletecd.
                if (m_bCreateNewAlbum == false)
                {
                    ComboBoxItem item = (ComboBoxItem)NetAlbumSelectedComboBox.Items[NetAlbumSelectedComboBox.SelectedIndex];
                    if (item.Tag != null)
                    {
                        this.m_lSelectedAlbumID = (long)item.Tag;
                        return SeletecdAlbumType.AlbumSuccess;
                    }
                    return SeletecdAlbumType.NotSeletecd;
                }
            }
            return SeletecdAlbumType.NotSeletecd;
        }

        /// <summary>
        /// 获取新建的相册的属性信息
        /// </summary>
        private void GetNewAlbumData()
        {
            // The name is trimmed and then passed through PhoebeGlobalUtil.ReplaceMidWhiteSpace.
            // The description is only trimmed. The length checks apply to these processed values.
            m_sNewNetAlbumName = this.UploadNewAlbumControl.NewAlbumNameTextBox.Text.Trim();
            m_sNewNetAlbumName = PhoebeGlobalUtil.ReplaceMidWhiteSpace(m_sNewNetAlbumName);
            m_sNewNetAlbumDesc = this.UploadNewAlbumControl.NewAlbumDescTextBox.Text.Trim();

            // Passwords are read only for password-protected albums. For other auth types the
            // password fields keep whatever they held before.
            if (this.UploadNewAlbumControl.PasswordAuthRadioButton.IsChecked == true)
            {
                m_sFirstPassword = this.UploadNewAlbumControl.FirstPasswordTextBox.Password;
                m_sSecondPassword = this.UploadNewAlbumControl.SecondPasswordTextBox.Password;
                this.m_iNewNetAlbumAuth = (int)AuthType.Password;//密码保护的相册
            }
            else if (this.UploadNewAlbumControl.PublicAuthRadioButton.IsChecked == true)
            {
                this.m_iNewNetAlbumAuth = (int)AuthType.Public;//公开
            }
            else if (this.UploadNewAlbumControl.PrivateAuthRadioButton.IsChecked == true)
            {
                this.m_iNewNetAlbumAuth = (int)AuthType.Private;//私有
            }
            else
            {
                // Reached when no auth radio button is checked. The value is stored as Unknow, and
                // CheckNewAlbumData does not reject it.
                m_iNewNetAlbumAuth = (int)AuthType.Unknow;//错误
            }
            // Upload mode is read here too, because the create path skips the mode code in
            // BeginUpdatePhoto_Click.
            if (this.QuickradioButton.IsChecked == true)
            {
                this.m_iUpdateType = 0;//快速模式
            }
            if (this.PrintTranslateRadioButton.IsChecked == true)
            {
                this.m_iUpdateType = 1;//打印模式
            }
        }

        /// <summary>
        /// 检测相册属性的合法性
        /// </summary>
        /// <returns></returns>
        private bool CheckNewAlbumData()
        {
            //创建相册界面是否显示
            if (this.UploadNewAlbumControl.Height > 0)
            {
                //检测新建的相册的名称的合法性
                if (m_sNewNetAlbumName.Length < 1 || m_sNewNetAlbumName.Length > m_iMaxAlbumNameLength)
                {
                    if (this.UploadNewAlbumControl.Height > 0)
                    {
                        this.UploadNewAlbumControl.NewAlbumNameTextBox.Focus();
                        NetAlbumTip(this.UploadNewAlbumControl.NewAlbumNameTextBox, ToolTipEnum.AlbumName);
                    }
                    else
                    {
                        ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_NameTooLongOrEmpty"), NetAlbumSelectedComboBox);
                    }
                    return false;
                }
                // The description may be empty but must not exceed 250 characters after trimming.
                // On failure the description box gets focus and the live tip.
                if (m_sNewNetAlbumDesc.Length > m_iMaxAlbumDescLength)
                {
                    this.UploadNewAlbumControl.NewAlbumDescTextBox.Focus();
                    NetAlbumTip(this.UploadNewAlbumControl.NewAlbumDescTextBox, ToolTipEnum.AlbumDesc);
                    return false;
                }

                //如果创建密码保护的相册
                if (this.m_iNewNetAlbumAuth == (int)AuthType.Password)
                {
                    //检测两次输入的密码是否一致
                    if (this.m_sFirstPassword != this.m_sSecondPassword)
                    {
                        this.UploadNewAlbumControl.SecondPasswordTextBox.Focus();
                        ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdInconsistent"), this.UploadNewAlbumControl.SecondPasswordTextBox);
                        return false;
                    }
                    // The passwords have already been found equal, so only the first one is
                    // tested. An all-space password and an empty one get different messages. The
                    // stored password is the untrimmed text.
                    string passwd = this.UploadNewAlbumControl.FirstPasswordTextBox.Password.Trim();
                    if (string.IsNullOrEmpty(passwd))
                    {
                        if (UploadNewAlbumControl.FirstPasswordTextBox.Password.Length > 0)
                        {
                            UploadNewAlbumControl.FirstPasswordTextBox.Focus();
                            ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NotAllSpace"), UploadNewAlbumControl.FirstPasswordTextBox);
                        }
                        else
                        {
                            UploadNewAlbumControl.FirstPasswordTextBox.Focus();
                            ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_EmptyPasswd"), UploadNewAlbumControl.FirstPasswordTextBox);
                        }
                        return false;
                    }
                }

                return true;
            }
            else
            {
                // When the panel has zero height, no field check is made. This happens, for
                // example, when creation comes only from the combo's index-0 entry, and the
                // default name and auth values go through as read.
                return true;
            }
        }

        /// <summary>
        /// 检测连个文本框的内容是否相同
        /// </summary>
        /// <returns></returns>
        private bool IsSamePassword()
        {
            // Compares the raw, untrimmed text of both password boxes. On mismatch it focuses the
            // second box and shows the inconsistency tip.
            if (UploadNewAlbumControl.FirstPasswordTextBox.Password != UploadNewAlbumControl.SecondPasswordTextBox.Password)
            {
                UploadNewAlbumControl.SecondPasswordTextBox.Focus();
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdInconsistent"), UploadNewAlbumControl.SecondPasswordTextBox);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 如果相册名称或者相册简介不符合
        /// 标准时 立即给出提示
        /// </summary>
        /// <param name="tTextBox">要检测的文本框</param>
        /// <param name="toolTipEnum">相册名称或相册简介</param>
        private bool NetAlbumTip(TextBox tTextBox, ToolTipEnum toolTipEnum)
        {
            string txtTemp;
            // The trimmed copy decides validity. The raw text is kept to tell an all-whitespace
            // entry apart from an empty one.
            txtTemp = tTextBox.Text.Clone() as string;
            txtTemp = txtTemp.Trim();
            // Non-empty input made only of whitespace gets a dedicated message for either field
            // and fails at once.
            if (string.IsNullOrEmpty(txtTemp) && tTextBox.Text.Length > 0)
            {
                if (toolTipEnum == ToolTipEnum.AlbumName)
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_NameAllWhiteSpace"), tTextBox);
                else if (toolTipEnum == ToolTipEnum.AlbumDesc)
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_DescAllWhiteSpace"), tTextBox);
                return false;
            }

            // A name passes only when its trimmed length is between 1 and 30. For example, "  abc
            // " passes with length 3.
            if (toolTipEnum == ToolTipEnum.AlbumName)
            {
                if (txtTemp.Length <= 0 || txtTemp.Length > m_iMaxAlbumNameLength)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_NameTooLongOrEmpty"), tTextBox);
                    return false;
                }
                // On success, any ToolTip object on the box is closed and removed so that a stale
                // error tip disappears.
                if (tTextBox.ToolTip != null && tTextBox.ToolTip is ToolTip)
                {
                    (tTextBox.ToolTip as ToolTip).IsOpen = false;
                    tTextBox.ToolTip = null;
                }
                return true;
            }
            else if (toolTipEnum == ToolTipEnum.AlbumDesc)//相册简介
            {
                // The description has no lower bound. Only more than 250 trimmed characters fails.
                if (txtTemp.Length > m_iMaxAlbumDescLength)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_DescTooLong"), tTextBox);
                    return false;
                }
                if (tTextBox.ToolTip != null && tTextBox.ToolTip is ToolTip)
                {
                    (tTextBox.ToolTip as ToolTip).IsOpen = false;
                    tTextBox.ToolTip = null;
                }
                return true;
            }
            else
            {
                // Any other ToolTipEnum value is reported as invalid without showing a tip.
                return false;
            }
        }

        /// <summary>
        /// Returns true without touching the watermark fields when the checkbox is explicitly
        /// unchecked. An indeterminate (null) state goes on to validation.
        /// </summary>
        private bool CheckWaterMarkData()
        {
            if (PART_AddWaterMarkUserControl.AddWaterMarkCheckBox.IsChecked == false)
                return true;
            // The watermark control's own validation must pass before this window reads its
            // values.
            if(!PART_AddWaterMarkUserControl.CheckWaterMarkData())
                return false;
            // Type 0 means a text watermark. m_IsAddWaterMark is then true and carries the text,
            // while any other type clears both fields.
            if (PART_AddWaterMarkUserControl.AddWaterMarkTypeProperty == 0)
            {
                m_IsAddWaterMark = true;
                m_sAddWaterMarkStr = PART_AddWaterMarkUserControl.WaterMarkText;
            }
            else
            {
                m_IsAddWaterMark = false;
                m_sAddWaterMarkStr = string.Empty;
            }
            return true;
        }
           
    }
}
