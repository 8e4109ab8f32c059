/*
 * Drives a panel that lets the user turn on a text watermark, pick or type its text, preview it on
 * a sample image and validate it. Checking the box plays the open storyboard, shows the tip and
 * fills the combo box from the account name and from the per-account history held by
 * AddWaterMarkAssistant. The combo box's inner text box is found on Loaded. Its key handlers cap
 * the length, and LostFocus copies its text into WaterMarkText. Hovering the example label renders
 * a sample through ToThumbnailImage into a temp file and shows it centred in a popup.
 * CheckWaterMarkData is the final gate: it trims the text, checks length and keywords, then stores
 * it and rewrites the history file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// AddWaterMarkUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class AddWaterMarkUserControl : UserControl, INotifyPropertyChanged
    {
        //编辑区域
        private TextBox editTxtBox;
        /// <summary>
        /// Set when a Ctrl key goes down and cleared on that key's KeyUp. While it is set,
        /// PreviewKeyDown applies no length cap.
        /// </summary>
        private bool m_IsCtrlKeyPress = false;
        /// <summary>
        /// Used both to build the combo box suggestions and to choose the per-account history file.
        /// An empty value makes LoadComboBoxItem do nothing.
        /// </summary>
        private string m_sLoginAccountName = string.Empty;

        /// <summary>
        /// 加水印示例的画布宽度
        /// </summary>
        private int m_CanvasWidth = 328;
        /// <summary>
        /// 加水印示例的画布高度
        /// </summary>
        private int m_CanvasHeight = 220;
        /// <summary>
        /// 水印文本最大长度
        /// </summary>
        private int m_iMaxTextWaterMarkLength = 36;

        /// <summary>
        /// 是否需要计算加水印示例图
        /// </summary>
        private bool m_IsNeedCalculateWaterMarkExample = true;

        /// <summary>
        /// Text used for the last generated watermark sample
        /// </summary>
        private string m_sExampleWaterMarkText = null;

        /// <summary>
        /// 登录账户名称
        /// </summary>
        public string LoginAccountName
        {
            get { return m_sLoginAccountName; }
            set { m_sLoginAccountName = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private string m_sWaterMarkText = string.Empty;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// It is assigned from LostFocus, from the hover preview and from CheckWaterMarkData.
        /// </summary>
        public string WaterMarkText
        {
            get
            {
                return m_sWaterMarkText;
            }
            set
            {
                m_sWaterMarkText = value;
                OnPropertyChanged("WaterMarkText");
            }
        }

        /// <summary>
        /// Gives outside code the checkbox whose IsChecked state backs AddWaterMarkTypeProperty.
        /// </summary>
        public CheckBox AddWaterMarkCheckBox
        {
            get { return this.PART_IsAddWaterMarkCheckBox; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 水印图片
        /// </summary>
        private string m_sWaterMarkExampleImagePath;
        /// <summary>
        /// A null or empty path hides the checkbox. The hover preview also returns early without a
        /// path, so both the watermark option and the preview become unavailable.
        /// </summary>
        public string WaterMarkExampleImagePath
        {
            get { return m_sWaterMarkExampleImagePath; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.PART_IsAddWaterMarkCheckBox.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.PART_IsAddWaterMarkCheckBox.Visibility = Visibility.Visible;
                }
                m_sWaterMarkExampleImagePath = value;
            }
        }

        public AddWaterMarkUserControl()
        {
            InitializeComponent();

            // Starts unchecked. Through the property setter this also plays Storyboard_Close when
            // that resource exists.
            AddWaterMarkTypeProperty = AddTextWaterMarkEnum.None;
            // The editable text box lives inside the combo box template, so it can only be located
            // once the control has loaded.
            this.Loaded += new RoutedEventHandler(AddWaterMarkUserControl_Loaded);
            m_IsNeedCalculateWaterMarkExample = true;
        }

        private void AddWaterMarkUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // FindName gives null if the template has no PART_EditableTextBox. The handlers that
            // use editTxtBox check for null, and JudegWaterMarkTextLength is only reached after
            // CheckWaterMarkData has done that check.
            editTxtBox = this.PART_AddTextWaterMarkComboBox.Template.FindName("PART_EditableTextBox", this.PART_AddTextWaterMarkComboBox) as TextBox;
            if (editTxtBox != null)
            {
                // PreviewKeyDown runs before the text box applies the key, so setting Handled
                // there keeps the character out of the text.
                editTxtBox.PreviewKeyDown += new KeyEventHandler(WaterMarkText_PreviewKeyDown);
                editTxtBox.KeyUp += new KeyEventHandler(WaterMarkText_KeyUp);
                editTxtBox.LostFocus += new RoutedEventHandler(WaterMarkText_LostFocus);
                //关闭文本自动换行
                editTxtBox.TextWrapping = TextWrapping.NoWrap;
            }
        }

        private void WaterMarkText_KeyUp(object sender, KeyEventArgs e)
        {
            // Clears the flag set in PreviewKeyDown, so the length cap applies again to later
            // keys.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                m_IsCtrlKeyPress = false;
            }
        }

        /// <summary>
        /// Blocks new input once the box holds 36 or more characters and nothing is selected.
        /// Typing over a selection, Back, Delete, Tab, Home, End, Shift and the arrow keys still
        /// pass. Longer text entered while Ctrl is held is caught later by JudegWaterMarkTextLength.
        /// </summary>
        private void WaterMarkText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (editTxtBox == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("WaterMarkText_PreviewKeyDown editTxtBox is null", true);
                return;
            }

            //限制前台选中内容
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                // Returns at once, so Ctrl itself is never blocked by the cap.
                m_IsCtrlKeyPress = true;
                return;
            }

            //文本最后一个插入
            if (editTxtBox.Text.Length >= m_iMaxTextWaterMarkLength && editTxtBox.SelectedText.Length == 0 &&
                e.Key != Key.Back &&
                e.Key != Key.Right &&
                e.Key != Key.Left &&
                e.Key != Key.Delete &&
                e.Key != Key.Tab &&
                e.Key != Key.Home &&
                e.Key != Key.End &&
                e.Key != Key.Up &&
                e.Key != Key.Down &&
                e.Key != Key.LeftShift &&
                e.Key != Key.RightShift &&
                !m_IsCtrlKeyPress)
            {
                // Handled cancels the keystroke, so the text stays at its current length while the
                // tip shows and focus stays in the box.
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_AddWaterMarkTextLength"), editTxtBox); //最多输入18个汉字（或36个字符）
                editTxtBox.Focus();
                e.Handled = true;
            }
        }

        void WaterMarkText_LostFocus(object sender, RoutedEventArgs e)
        {
            if (editTxtBox != null)
            {
                // Copies the raw, untrimmed text. Trimming happens only in CheckWaterMarkData.
                this.WaterMarkText = editTxtBox.Text;
            }
        }

        private void PART_IsAddWaterMarkCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Setting the property keeps the box checked and plays Storyboard_Open. The suggestion
            // list is rebuilt every time the box is checked, which drops any items added before.
            AddWaterMarkTypeProperty = AddTextWaterMarkEnum.TextWaterMark;

            Part_AddWaterTipTextBlock.Visibility = Visibility.Visible;
            LoadComboBoxItem();
        }

        private void PART_IsAddWaterMarkCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirrors the Checked handler: it plays Storyboard_Close and hides the tip. The combo
            // box items are left as they are.
            AddWaterMarkTypeProperty = AddTextWaterMarkEnum.None;
            Part_AddWaterTipTextBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 加水印选中的类型
        /// </summary>
        public AddTextWaterMarkEnum AddWaterMarkTypeProperty
        {
            get
            {
                // Only an explicit false maps to None, so an indeterminate (null) state reads as
                // TextWaterMark.
                bool? bChecked = PART_IsAddWaterMarkCheckBox.IsChecked;
                if (bChecked == false)
                {
                    return AddTextWaterMarkEnum.None;
                }
                return AddTextWaterMarkEnum.TextWaterMark;
            }
            set
            {
                // Each branch sets the checkbox and starts the matching storyboard only if the
                // resource is found. A missing Storyboard_Open or Storyboard_Close just skips the
                // animation.
                if (value == AddTextWaterMarkEnum.None)
                {
                    this.PART_IsAddWaterMarkCheckBox.IsChecked = false;
                    Storyboard sb2 = this.Resources["Storyboard_Close"] as Storyboard;
                    if (sb2 != null)
                        this.BeginStoryboard(sb2);
                }
                else
                {
                    this.PART_IsAddWaterMarkCheckBox.IsChecked = true;
                    Storyboard sb2 = this.Resources["Storyboard_Open"] as Storyboard;
                    if (sb2 != null)
                        this.BeginStoryboard(sb2);
                }
            }
        }
        /// <summary>
        /// 设置水印示图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Part_ExampleTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // Without a source image there is nothing to watermark, and an open popup means this
            // hover has already been handled.
            if (string.IsNullOrEmpty(WaterMarkExampleImagePath))
            {
                return;
            }
            if (this.PART_Popup_WaterMarkExample.IsOpen)
            {
                return;
            }
            // The sample is regenerated only when the box text differs from the text of the last sample.
            // Otherwise the WaterMark.jpg made on an earlier hover is reused.
            if (editTxtBox != null)
            {
                // Example: hovering twice with "abc" renders once. After the text changes to
                // "abcd", the next hover renders again and records "abcd". If editTxtBox is null,
                // the flag keeps its last value.
                if (m_sExampleWaterMarkText == editTxtBox.Text)
                {
                    m_IsNeedCalculateWaterMarkExample = false;
                }
                else
                {
                    this.WaterMarkText = editTxtBox.Text;
                    m_sExampleWaterMarkText = editTxtBox.Text;
                    m_IsNeedCalculateWaterMarkExample = true;
                }
            }
            // The popup opens above the label, shifted 20 units right, before any rendering. The
            // image source is filled in later in this handler.
            this.PART_Popup_WaterMarkExample.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            this.PART_Popup_WaterMarkExample.PlacementTarget = Part_ExampleTextBlock;
            this.PART_Popup_WaterMarkExample.HorizontalOffset = 20;
            this.PART_Popup_WaterMarkExample.IsOpen = true;
            // One fixed file path serves every hover. Each new render replaces the file, and a
            // skipped render reuses it.
            string sWatermarkThumbnailPath = PhoebeGlobalUtil.GetAppDataPath() + "\\temp\\WaterMark.jpg";
            if (m_IsNeedCalculateWaterMarkExample)
            {
                // A single output size equal to the preview canvas, 328 by 220, so one file is
                // produced and sOutFileNames[0] is the one used.
                EncodeSize[] encodeSizeArray_New1 = new EncodeSize[1]; //加水印示图大小
                encodeSizeArray_New1[0].width = m_CanvasWidth;
                encodeSizeArray_New1[0].height = m_CanvasHeight;

                string sErrParam = null;
                int iOutEncodeImagesNum = 0;
                int iOutThreadNum = 0;
                int iOutHeightResolution = 0;
                int iOutWidthResolution = 0;
                ErrorCode encodeErro = ErrorCode.RET_OK;
                WaterMarkParam watermarkParam = new WaterMarkParam();
                string[] sOutFileNames = null;
                // The watermark text comes from WaterMarkText, which was just refreshed from the
                // box if the text had changed.
                if (this.AddWaterMarkTypeProperty == AddTextWaterMarkEnum.TextWaterMark)
                {
                    watermarkParam.WatermarkType = WATERMARKTYPE.WORD;
                    watermarkParam.WordOrPicPath = this.WaterMarkText;
                    sOutFileNames = ToThumbnailImage.EncodeThumbnailImages(Guid.NewGuid(), this.WaterMarkExampleImagePath, PhoebeGlobalUtil.GetAppDataPath() + "\\temp\\", encodeSizeArray_New1, out iOutEncodeImagesNum, out iOutThreadNum, out iOutHeightResolution, out iOutWidthResolution, out encodeErro, false, watermarkParam, true, ref sErrParam);
                }
                if (encodeErro == ErrorCode.RET_OK)
                {
                    // File.Move throws when the destination exists, so the previous sample is
                    // deleted first. A failed delete or move is only logged, and whatever file is
                    // then at the path is what gets shown below.
                    if (File.Exists(sWatermarkThumbnailPath))
                    {
                        try
                        {
                            File.Delete(sWatermarkThumbnailPath);
                        }catch(Exception)
                        {
                            PhoebeGlobalTrace.WriteMsgLog("Part_ExampleTextBlock_MouseEnter Delete File Error " + sWatermarkThumbnailPath, true);
                        }
                    }
                    try
                    {
                        File.Move(sOutFileNames[0], sWatermarkThumbnailPath);
                    }catch(Exception)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("Part_ExampleTextBlock_MouseEnter Move File Error " + sWatermarkThumbnailPath, true);
                    }
                }
            }
            BitmapMetadata data = null;
            Size size, physicalSize;
            // GetThumbnail is passed the canvas width and height. The size it reports back is used
            // to set and centre the image.
            BitmapSource source = PhoebeGlobalImage.GetThumbnail(sWatermarkThumbnailPath, this.m_CanvasWidth, this.m_CanvasHeight, out size, out physicalSize, out data);
            if (source != null)
            {
                PART_WaterMarkExampleImage.Source = source;
                PART_WaterMarkExampleImage.Width = size.Width;
                PART_WaterMarkExampleImage.Height = size.Height;
                // Example: a reported size of 328 by 184 gives left (328 - 328) / 2 = 0 and top
                // (220 - 184) / 2 = 18.
                double leftOffSet = (m_CanvasWidth - size.Width) / 2;
                double topOffSet = (m_CanvasHeight - size.Height) / 2;

                // A NaN or infinite offset leaves the image at its previous position. Its source
                // and size have already been set.
                if (Double.IsInfinity(leftOffSet) || Double.IsNaN(leftOffSet) || Double.IsNaN(topOffSet) || Double.IsInfinity(topOffSet))
                {
                    return;
                }

                // An image larger than the canvas is pinned to the top-left corner instead of
                // being shifted off it.
                if (leftOffSet < 0)
                {
                    leftOffSet = 0;
                }
                if (topOffSet < 0)
                {
                    topOffSet = 0;
                }
                Canvas.SetLeft(this.PART_WaterMarkExampleImage, leftOffSet);
                Canvas.SetTop(this.PART_WaterMarkExampleImage, topOffSet);
            }
        }

        private void Part_ExampleTextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.PART_Popup_WaterMarkExample.IsOpen)
            {
                return;
            }
            if (this.PART_Popup_WaterMarkExample.IsOpen)
            {
                // Closing the popup lets the next MouseEnter pass its IsOpen check and render
                // again.
                this.PART_Popup_WaterMarkExample.IsOpen = false;
            }
        }

        /// <summary>
        /// 填充ComboBoxItem
        /// </summary>
        public void LoadComboBoxItem()
        {
            // With no account there is nothing to suggest, and the existing items stay untouched.
            if (string.IsNullOrEmpty(LoginAccountName))
            {
                return;
            }
            this.PART_AddTextWaterMarkComboBox.Items.Clear();
            this.PART_AddTextWaterMarkComboBox.Items.Add(LoginAccountName);
            // Only the last '@' counts, and it must not be the first character. An account without
            // one yields just the full name. Example: a last '@' at index 4 gives a prefix of the
            // first four characters.
            int iEmailIndex = LoginAccountName.LastIndexOf('@');
            if (iEmailIndex > 0)
            {
                string sLoginName = LoginAccountName.Substring(0, iEmailIndex);
                this.PART_AddTextWaterMarkComboBox.Items.Add(sLoginName);

                // The prefix is joined with localized suffix strings to form the photo and blog
                // suggestions.
                string sPhotoString = sLoginName + PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_AddPhotoString");
                this.PART_AddTextWaterMarkComboBox.Items.Add(sPhotoString);

                string sBlogString = sLoginName + PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_AddBlogString");
                this.PART_AddTextWaterMarkComboBox.Items.Add(sBlogString);
            }
            // Selecting index 0 puts the full account name in the box by default.
            PART_AddTextWaterMarkComboBox.SelectedIndex = 0;

            // History is reloaded from the account's file on each fill and appended after the
            // generated entries. An entry equal to one of those appears twice.
            AddWaterMarkAssistant.UniqueInstance.LoadUsedWaterMarkText(LoginAccountName);
            if (AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.Count > 0)
            {
                for (int i = 0; i <= AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.Count - 1; i++)
                {
                    this.PART_AddTextWaterMarkComboBox.Items.Add(AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList[i]);
                }
            }
        }

        /// <summary>
        /// 判断水印文本长度
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        bool JudegWaterMarkTextLength(string str)
        {
            // The caller passes already trimmed text. Trimming again gives the same result if
            // untrimmed input ever arrives.
            str = str.Trim();
            // The count comes from PhoebeGlobalUtil and is compared with the 36 limit.
            int iChineseCharactersCount = PhoebeGlobalUtil.GetChineseCharactersToCharLength(str);
            if (iChineseCharactersCount > m_iMaxTextWaterMarkLength)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_AddWaterMarkTextLength"), editTxtBox);  //最多输入18个汉字（或36个字符）
                editTxtBox.Focus();
                return false;
            }
            else if (str.Length <= 0)
            {
                // Text that trims to nothing fails either way. A box holding only whitespace gets
                // a different tip than an empty box.
                if (editTxtBox.Text.Length > 0)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_NotAllSpaceKey"), editTxtBox);
                    editTxtBox.Focus();
                    return false;
                }
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_AddWaterMarkTextLength"), editTxtBox);  //最多输入18个汉字（或36个字符）
                editTxtBox.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断水印文本是否合法
        /// </summary>
        /// <returns></returns>
        public bool CheckWaterMarkData()
        {
            // A false result means the text was rejected and a tip was already shown. The one
            // exception is a text box that was never found, which is only logged.
            if (editTxtBox == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("CheckWaterMarkData editTxtBox is null", true);
                return false;
            }
            // The trimmed text is what gets checked, stored and remembered. The box itself keeps
            // the untrimmed text.
            string sTrimText = editTxtBox.Text.Clone() as string;
            sTrimText = sTrimText.Trim();
            //判断水印长度是否正确
            if (!JudegWaterMarkTextLength(sTrimText))
            {
                return false;
            }

            //敏感词汇检查
            if (KeyWordsManage.IsCheckWords(sTrimText))
            {
                // A true result from the keyword check rejects the text.
                editTxtBox.Focus();
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_AddWaterMarkControl_AddWaterMarkHasKeyWords") + PhoebeGlobalUtil.GetStringByID("SID_Public_HasErrorKeyWords"), editTxtBox);
                return false;
            }
            // List.Contains compares strings exactly, so entries that differ only in case are kept
            // separately. New text is appended to the shared history, and the file is rewritten in
            // both branches.
            if (!AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.Contains(sTrimText))
            {
                this.WaterMarkText = sTrimText;
                AddWaterMarkAssistant.UniqueInstance.UsedWaterTextList.Add(this.WaterMarkText);
                AddWaterMarkAssistant.UniqueInstance.SaveUsedWaterMarkText(this.LoginAccountName);
            }
            else  //原来存在的也进行保存
            {                                
                // An existing entry keeps its position in the list. Only the file is rewritten
                // from it.
                this.WaterMarkText = sTrimText;                
                AddWaterMarkAssistant.UniqueInstance.SaveUsedWaterMarkText(this.LoginAccountName);
            }
            return true;
        }
    }       
}
