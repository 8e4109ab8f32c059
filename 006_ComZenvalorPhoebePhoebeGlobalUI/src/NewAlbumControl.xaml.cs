/*
 * Code-behind for a new-album form with a name, a description, two password boxes and public,
 * private or password access. The name and description boxes share ProcessKeyDown, which refuses
 * keys and Ctrl+V pastes that would push the text past 30 or 250 characters. Ctrl is tracked
 * through IsCtrlKeyPress, set on key down and cleared on key up. m_nIndexRadioButton remembers the
 * current access choice, so the storyboards run only when switching into or out of password
 * access. NetAlbumTip checks the name or description on request and shows an error tip when the
 * text fails.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// NewAlbumControl.xaml 的交互逻辑
    /// </summary>
    public partial class NewAlbumControl : UserControl
    {
        /// <summary>
        /// 动画执行时间
        /// </summary>
        private const double m_StoryboardTime = 0.2;
        
        /// <summary>
        /// 相册名称最长字符数
        /// </summary>
        private const int m_iMaxAlbumNameLength = 30;
        /// <summary>
        /// 相册描述最长字符数
        /// </summary>
        private const int m_iMaxAlbumDescLength = 250;
        /// <summary>
        /// 相册密码最长字符数
        /// </summary>
        private const int m_iMaxAlbumPassword = 12;

        /// <summary>
        /// 没有转入动画前的Index
        /// </summary>
        private int m_nIndexRadioButton = 0;

        /// <summary>
        /// 默认的相册名称
        /// </summary>
        public string DefaultAlbumNameProperty
        {
            get { return m_sDefaultNewAlbumName; }
            set
            {
                m_sDefaultNewAlbumName = value;
                // This writes straight into the text box, so setting it replaces whatever the user
                // has typed.
                NewAlbumNameTextBox.Text = m_sDefaultNewAlbumName;
            }
        }
        private string m_sDefaultNewAlbumName = "";

        /// <summary>
        /// Public handles to the named XAML elements, for code outside this control.
        /// </summary>
        public TextBox NewAlbumNameTextBoxObject = null;
        public TextBox NewAlbumDescTextBoxObject = null;
        public PasswordBox FirstPasswordPasswordBoxObject = null;
        public PasswordBox SecondPasswordPasswordBoxObject = null;

        public RadioButton PublicAuthRadioButtonObject = null;
        public RadioButton PrivateAuthRadioButtonObject = null;
        public RadioButton PasswordAuthRadioButtonObject = null;

        public Button CancelCreateButtonObject = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public NewAlbumControl()
        {
            // This must run first, because the named element fields stay null until it loads the
            // XAML.
            InitializeComponent();
            
            NewAlbumNameTextBoxObject = NewAlbumNameTextBox;
            NewAlbumDescTextBoxObject = NewAlbumDescTextBox;
            FirstPasswordPasswordBoxObject = FirstPasswordTextBox;
            SecondPasswordPasswordBoxObject = SecondPasswordTextBox;

            PublicAuthRadioButtonObject = PublicAuthRadioButton;
            PrivateAuthRadioButtonObject = PrivateAuthRadioButton;
            PasswordAuthRadioButtonObject = PasswordAuthRadioButton;
            CancelCreateButtonObject = CancelCreateButton;
        }

        /// <summary>
        /// 取消创建相册
        /// </summary>
        private void CancelCreateButton_Click(object sender, RoutedEventArgs e)
        {
            //选中的是公开
            PublicAuthRadioButton.IsChecked = true;
            // Resets the choice index to public directly; no storyboard runs on cancel.
            m_nIndexRadioButton = 0;

            // The control hides itself only when the owner asked for it through
            // IsCollapsedAfterCancle.
            if (IsCollapsedAfterCancle)
            {
                Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 公开授权选中
        /// </summary>
        private void PublicAuthRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Index 1 means password access is current, so leaving it plays
            // Storyboard_PublicOrPrivate. Coming from private (2) or public (0), no storyboard
            // runs.
            if (m_nIndexRadioButton == 1)
            {
                Storyboard story = Resources["Storyboard_PublicOrPrivate"] as Storyboard;
                if (story != null)
                    BeginStoryboard(story);
            }

            PublicAuthRadioButton.IsChecked = true;
            m_nIndexRadioButton = 0;
        }

        /// <summary>
        /// 密码授权选中
        /// </summary>
        private void PasswordAuthRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Already on password access, so the method returns without restarting the storyboard.
            if (m_nIndexRadioButton == 1)
                return;
            Storyboard story = Resources["Storyboard_PasswordAuth"] as Storyboard;
            if (story != null)
                BeginStoryboard(story); 
            PasswordAuthRadioButton.IsChecked = true;
            // Index values: 0 is public, 1 is password, 2 is private.
            m_nIndexRadioButton = 1;
        }

        /// <summary>
        /// 私有授权选中
        /// </summary>
        private void PrivateAuthRadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_nIndexRadioButton == 1)
            {
                Storyboard story = Resources["Storyboard_PublicOrPrivate"] as Storyboard;
                if (story != null)
                    BeginStoryboard(story);
            }
            PrivateAuthRadioButton.IsChecked = true;
            m_nIndexRadioButton = 2;
        }

        /// <summary>
        /// 检查Net相册-相册名和相册描述是否合法
        /// </summary>
        /// <param name="toolTipEnum">相册名或描述</param>
        /// <param name="tTextBox">显示错误信息的文本框</param>
        /// <returns>是否合法</returns>
        public bool NetAlbumTip(TextBox tTextBox, ToolTipEnum toolTipEnum)
        {
            string strAlbumInfo = tTextBox.Text;
            strAlbumInfo = strAlbumInfo.Trim();
            
            // Text that is non-empty but all whitespace fails for both kinds with its own tip. For
            // example, three spaces trim to an empty string while Text.Length is 3.
            if (string.IsNullOrEmpty(strAlbumInfo) && tTextBox.Text.Length > 0)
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

            //相册名不能为空
            if (toolTipEnum == ToolTipEnum.AlbumName && strAlbumInfo.Length <= 0)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_NameTooLongOrEmpty"), tTextBox);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 第一次授权PW框发生变化时事件
        /// </summary>
        private void FirstPasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox test = sender as PasswordBox;

            // Example: pasting 15 characters keeps the first 12 and shows the too-long tip.
            // Setting Password raises PasswordChanged again, and that call finds 12 characters and
            // stops.
            if (test.Password.Length > m_iMaxAlbumPassword)
            {
                test.Password = test.Password.Substring(0, m_iMaxAlbumPassword);

                //防止光标在字符串左边
                PhoebeGlobalUtil.SetSelection(test, test.Password.Length, 0);
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdTooLang"), test);
            }
        }

        /// <summary>
        /// 是否在取消之后置为此控件不可见
        /// </summary>
        public bool IsCollapsedAfterCancle
        {
            get;
            set;
        }


        /// <summary>
        /// 在相册名称按键时
        /// </summary>
        private void NewAlbumNameTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The name box is limited to m_iMaxAlbumNameLength, 30 characters.
            ProcessKeyDown(sender as TextBox, "SID_ErrorTip_NetAlbum_NameTooLongOrEmpty", e, m_iMaxAlbumNameLength);
        }

        private void NewAlbumNameTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// 在相册描述按键时
        /// </summary>
        private void NewAlbumDescTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ProcessKeyDown(sender as TextBox, "SID_ErrorTip_NetAlbum_DescTooLong", e, m_iMaxAlbumDescLength);
        }

        /// <summary>
        /// 处理按键按下时的事件
        /// </summary>
        /// <param name="tTextBox">textbox控件</param>
        /// <param name="sID">提示文字</param>
        /// <param name="e">键盘事件</param>
        /// <param name="maxLength">最大长度</param>
        private void ProcessKeyDown(TextBox tTextBox, string sID, KeyEventArgs e, int maxLength)
        {
            string sTemp = tTextBox.Text;

            // Ctrl is recorded on its own key down; the KeyUp handlers of both boxes clear it, so
            // the flag is shared between the two.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                IsCtrlKeyPress = true;
            }

            //长度大于最大长度 并且 输入了非删除键 并 没有按CTRL
            if (sTemp.Length >= maxLength && tTextBox.SelectedText.Length == 0)
            {
                // When the box is full and nothing is selected, editing and navigation keys still
                // pass, and any other key is swallowed with a tip. Example: at 30 characters in
                // the name, the key A is refused but Back is allowed. With a selection, typing
                // would replace it, so the check is skipped.
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    IsCtrlKeyPress = true;
                }
                else if (e.Key != Key.Back && e.Key != Key.Right
                    && e.Key != Key.Left && e.Key != Key.Delete && e.Key != Key.Tab && e.Key != Key.Home
                    && e.Key != Key.End && e.Key != Key.Up && e.Key != Key.Down
                    && e.Key != Key.LeftShift && e.Key != Key.RightShift && !IsCtrlKeyPress)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID(sID), tTextBox);
                    e.Handled = true;
                }
            }

            //CRTL+V
            if (IsCtrlKeyPress && e.Key == Key.V)
            {
                string strLength = string.Empty;
                try
                {
                    // The selected span is removed first because a paste replaces the selection.
                    // If building this text throws, for example on clipboard access, the method
                    // returns and the key is not marked handled.
                    strLength = tTextBox.Text.Remove(tTextBox.SelectionStart, tTextBox.SelectionLength) + Clipboard.GetText();
                }
                catch (Exception)
                {
                    return;
                }
                // The text as it would be after the paste replaces the selection is compared with
                // the limit. With the 30-character limit, 20 typed plus 11 on the clipboard is
                // refused.
                if (strLength.Length > maxLength)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID(sID), tTextBox);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Marking the event handled keeps the character out of the box; the tip joins two
        /// looked-up strings with two spaces.
        /// </summary>
        private void NewAlbumDescTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text == ";" || e.Text == "<")
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AlbumDesc_ContainInvalidWord")
                    + "  "
                    + PhoebeGlobalUtil.GetStringByID("SID_AlbumDesc_DescInvalidWord"), 
                    sender as TextBox);
                e.Handled = true;
            }
            
        }

        /// <summary>
        /// 是否包含非法文字
        /// </summary>
        /// <param name="tTextBox">填写文字的框</param>
        /// <param name="tipWord">提示框的文字</param>
        /// <returns>否包含非法文字</returns>
        private bool HasKeyWords(TextBox tTextBox, string tipWord)
        {
            // Works on a trimmed copy, so empty or whitespace-only text counts as having no bad
            // words.
            string t = tTextBox.Text.Clone() as string;
            t = t.Trim();
            if (string.IsNullOrEmpty(t))
            {
                return false;
            }
            
            // When KeyWordsManage.IsCheckWords returns true, the tip is tipWord followed by the
            // looked-up message, and the result is true.
            if (KeyWordsManage.IsCheckWords(t))
            {
                ErrorTip.ShowTip(tipWord + PhoebeGlobalUtil.GetStringByID("SID_Public_HasErrorKeyWords")
                    ,tTextBox);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the Ctrl flag set in ProcessKeyDown; the description box's KeyUp does the same.
        /// </summary>
        private void NewAlbumNameTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                IsCtrlKeyPress = false;
            }
        }

        private void NewAlbumDescTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                IsCtrlKeyPress = false;
            }
        }

        /// <summary>
        /// 在Ctrl组合键按下时表示为True
        /// </summary>
        private bool IsCtrlKeyPress = false;

        /// <summary>
        /// Tells NetAlbumTip which box it is checking; the value picks the error tip and decides
        /// whether empty text is allowed.
        /// </summary>
        public enum ToolTipEnum
        {
            /// <summary>
            /// 相册名称
            /// </summary>
            AlbumName = 0,
            /// <summary>
            /// 相册描述
            /// </summary>
            AlbumDesc = 1,
        }
    }
}
