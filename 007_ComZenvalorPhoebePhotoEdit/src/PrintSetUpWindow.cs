/*
 * Runs a WPF print-setup dialog where the user picks a paper brand, colour adjustment and paper
 * finish (one finish for all sizes or one per size) and chooses whether and where the photos are
 * uploaded. Window_Loaded removes the finish rows for sizes absent from the price data and then
 * calls Init. Init fills the price list, the upload controls and the paper options, reading the
 * paper options from a bit field packed in PrintListParam. Brand clicks reprice the list and
 * report the brand through PaperChanged. On OK, the upload choice goes into m_printuploadEvent and
 * GetParam writes the paper choices into the static PrintInchParam fields and the per-size items.
 * If the dialog closes without OK, the starting brand is reported again.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public partial class PrintSetUpWindow : AnimationWindow
    {
        /// <summary>
        /// Limit on album name length, counted on the trimmed text in NetAlbumTip and on the raw
        /// text in CheckNewAlbumData.
        /// </summary>
        private const int m_iMaxAlbumNameLength = 30;
        /// <summary>
        /// Limit on album description length. An empty description is allowed.
        /// </summary>
        private const int m_iMaxAlbumDescLength = 250;
        /// <summary>
        /// Display limit for names in the existing-album combo. A name of 13 or more characters
        /// becomes its first 10 characters plus "...", so a 15-character name shows as 13
        /// characters and a 12-character name shows unchanged.
        /// </summary>
        private const int m_iSelectedMaxAlbumNameLength = 13;

        private int m_paperParam;
        /// <summary>
        /// Brand read from the bit field in InitPaperType. WindowLeftAnimation_Completed sends it
        /// back through PaperChanged when the dialog was not confirmed.
        /// </summary>
        private PaperType m_initPaperType;
        /// <summary>
        /// Read as a packed bit field when the dialog opens. GetParam updates its per-size items
        /// and repacks it.
        /// </summary>
        private PrintListParam m_printListParam;
        /// <summary>
        /// Set when the album list was empty and only the placeholder "default create" item was
        /// added. Button_OK_Click then takes the new-album path even with the existing-album radio
        /// checked.
        /// </summary>
        private bool m_bIsComboxisNewAlbum;
        /// <summary>
        /// Caller's price data. InitListView copies its rows and total into the list view's own
        /// data context, and Window_Loaded reads its sizes.
        /// </summary>
        private PrintInfoDataSource m_PrintInfoDataSource;
        /// <summary>
        /// The price list view's DataContext. SetListViewDisp writes the brand label and total
        /// price here, so it is null-checked because it is only set once InitListView has found the
        /// list view.
        /// </summary>
        private PrintInfoDataSource m_printInfoDataSourceTemp;

        //委托：进标磨边选项改变时调用父窗口相应事件
        public delegate void PaperChangedDelegate(PaperType paperType);
        /// <summary>
        /// Called on each brand click with the new brand, and called with m_initPaperType when the
        /// window closes without OK.
        /// </summary>
        public PaperChangedDelegate PaperChanged;

        //上传参数对象
        public PrintUploadArgs SetupWinPrintuploadArgs
        {
            // Returns the arguments filled in by Button_OK_Click. Read them only after the dialog
            // closed with OK.
            get
            {
                return m_printuploadEvent;
            }
        }

        /// <summary>
        /// When true, InitNetAlbumControl collapses the whole upload panel.
        /// </summary>
        private bool m_bContainAllNetPhoto = true;
        /// <summary>
        /// Starts with a timestamp string and the no-upload destination. Button_OK_Click overwrites
        /// its fields.
        /// </summary>
        private PrintUploadArgs m_printuploadEvent = new PrintUploadArgs(DateTime.Now.ToString(), PrintUploadDest.QU_DONT_UPLOAD);

        //构造函数
        public PrintSetUpWindow(bool bContainAllNetPhoto, int paperParam, PrintListParam printListParam, PrintInfoDataSource printInfoDataSource)
        {
            // The fields are stored before InitializeComponent, so they are already set when
            // Window_Loaded and Init read them.
            this.m_bContainAllNetPhoto = bContainAllNetPhoto;
            this.m_printListParam = printListParam;
            this.m_paperParam = paperParam;
            this.m_PrintInfoDataSource = printInfoDataSource;

            this.InitializeComponent();
        }

        /// <summary>
        /// 初始化PrintSetUpWindow
        /// </summary>
        public void Init()
        {
            // The order matters: InitPaperType runs last, so its brand radio wins over the one
            // InitListView may set. Any exception ends the remaining steps silently.
            try
            {
                //初始化Listview控件
                this.InitListView();

                //初始化网络相册选项
                this.InitNetAlbumControl();

                //初始化纸张类型
                this.InitPaperType();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 初始化纸张类型
        /// </summary>
        /// <returns></returns>
        private bool InitPaperType()
        {
            // Bit layout: bit 0 is the brand, bit 1 is colour adjustment, bits 2–3 are the finish
            // mode, and bits 4 to 8 are the per-size finishes (six, six full, seven, eight, ten
            // inch). Example: a value of 24 (binary 11000) gives Fuji, adjustment accepted, finish
            // mode 2 (bit 3 set), and Six_Cmb on item 1 (bit 4 set).
            BitVector32 bitVector = new BitVector32(this.m_printListParam.iPrintListParam);
            BitVector32.Section paperType = BitVector32.CreateSection(1);
            BitVector32.Section acceptAdjustType = BitVector32.CreateSection(1, paperType);
            BitVector32.Section paperMeterialType = BitVector32.CreateSection(2, acceptAdjustType);
            BitVector32.Section sixInchType = BitVector32.CreateSection(1, paperMeterialType);
            BitVector32.Section sixFullInchType = BitVector32.CreateSection(1, sixInchType);
            BitVector32.Section sevenInchType = BitVector32.CreateSection(1, sixFullInchType);
            BitVector32.Section eightInchType = BitVector32.CreateSection(1, sevenInchType);
            BitVector32.Section tenInchType = BitVector32.CreateSection(1, eightInchType);

            // Setting IsChecked from code does not raise Click, so neither SetListViewDisp nor
            // PaperChanged runs here.
            if (bitVector[paperType] == 0)
            {
                this.m_initPaperType = PaperType.Type_Fuji;
                FuShi_Rbtn.IsChecked = true;
            }
            else
            {
                this.m_initPaperType = PaperType.Type_Kodak;
                KeDa_Rbtn.IsChecked = true;
            } 
            
            // The bit is inverted: 0 means adjustment accepted, so the radio is checked.
            if(bitVector[acceptAdjustType] == 0)
            {
                RB_AcceptAdjust.IsChecked = true;
            }
            else
            {
                RB_AcceptAdjust.IsChecked = false;
            }

            // Finish mode 0 is glossy, 1 is matte and 2 is per size. A value of 3, which two bits
            // can hold, checks none of the three radios.
            if (bitVector[paperMeterialType] == 0)
            {
                RB_GuangMian.IsChecked = true;
            }
            if(bitVector[paperMeterialType]==1)
            {
                RB_RongMian.IsChecked = true;
            }
            else if (bitVector[paperMeterialType]==2)
            {
                // Per-size mode re-enables its radio even if Window_Loaded disabled it. Item 1 in
                // each combo is the entry GetParam maps to RONGMIAN, and item 0 maps to GUANGMIAN.
                // Each combo needs at least two items.
                GRMianDependentRdio.IsEnabled = true;
                GRMianDependentRdio.IsChecked = true;
                if (this.Six_Cmb.Visibility == Visibility.Visible)
                {
                    if (bitVector[sixInchType] == 1)
                    {
                        (this.Six_Cmb.Items[1] as ComboBoxItem).IsSelected = true;
                    }
                    else
                    {
                        (this.Six_Cmb.Items[0] as ComboBoxItem).IsSelected = true;
                    }
                }

                if (this.Sixfull_Cmb.Visibility == Visibility.Visible)
                {
                    if (bitVector[sixFullInchType] == 1)
                    {
                        (this.Sixfull_Cmb.Items[1] as ComboBoxItem).IsSelected = true;
                    }
                    else
                    {
                        (this.Sixfull_Cmb.Items[0] as ComboBoxItem).IsSelected = true;
                    }
                }

                if (this.Seven_Cmb.Visibility == Visibility.Visible)
                {
                    if (bitVector[sevenInchType] == 1)
                    {
                        (this.Seven_Cmb.Items[1] as ComboBoxItem).IsSelected = true;
                    }
                    else
                    {
                        (this.Seven_Cmb.Items[0] as ComboBoxItem).IsSelected = true;
                    }
                }

                if (this.Eight_Cmb.Visibility == Visibility.Visible)
                {
                    if (bitVector[eightInchType] == 1)
                    {
                        (this.Eight_Cmb.Items[1] as ComboBoxItem).IsSelected = true;
                    }
                    else
                    {
                        (this.Eight_Cmb.Items[0] as ComboBoxItem).IsSelected = true;
                    }
                }

                if (this.Ten_Cmb.Visibility == Visibility.Visible)
                {
                    if (bitVector[tenInchType] == 1)
                    {
                        (this.Ten_Cmb.Items[1] as ComboBoxItem).IsSelected = true;
                    }
                    else
                    {
                        (this.Ten_Cmb.Items[0] as ComboBoxItem).IsSelected = true;
                    }
                }
            }

            // Always true, and Init ignores the result.
            return true;
        }

        /// <summary>
        /// 初始化网络相册
        /// </summary>
        /// <returns>初始化是否完成</returns>
        private bool InitNetAlbumControl()
        {
            // With all photos already online, the upload choice is hidden. Otherwise the dialog
            // starts on no-upload, with the album combo disabled until the existing-album radio is
            // chosen.
            if (this.m_bContainAllNetPhoto)
            {
                UploadStackPanel.Visibility = Visibility.Collapsed;
                return true;
            }
            else
            {
                AnonyRbtn.IsChecked = true;
                ExistAlbumCombox.IsEnabled = false;
                return true;
            }
        }

        /// <summary>
        /// 获取网络相册完毕
        /// </summary>
        /// <param name="bIsCompleted">是否获取成功</param>
        private void GetNetAlbumCompleted(bool bIsCompleted)
        {
            // Callback registered in Exist_Checked for a login made from this dialog. It restores
            // the cursor and combo that Exist_Checked changed, then fills the combo.
            this.Cursor = Cursors.Arrow;
            ExistAlbumCombox.IsEnabled = true;
            RefreshNetAlbumCombox();
        }

        /// <summary>
        /// 刷新新建相册相关
        /// </summary>
        private void RefreshNetAlbumCombox()
        {
            // Default new-album name: a localized prefix followed by today's long date. It also
            // becomes the new-album control's default name, with public access preselected.
            string sDefaultAlbumName = string.Format("{0}{1}", PhoebeGlobalUtil.GetStringByID("SID_Print_UploadSet_NewAlbumName_Prefix"), DateTime.Now.ToLongDateString());
            PrintSetupNewAlbumControl.DefaultAlbumNameProperty = sDefaultAlbumName;
            PrintSetupNewAlbumControl.PublicAuthRadioButtonObject.IsChecked = true;
            ExistAlbumCombox.Items.Clear();
            // No effect on the empty list; the first item is selected once the list is filled.
            ExistAlbumCombox.SelectedIndex = 0;

            // With no albums, a single placeholder item carries the default name. Button_OK_Click
            // sees m_bIsComboxisNewAlbum and creates that album instead of uploading to an
            // existing one.
            ComboBoxItem cbi;
            //加入默认新建相册名
            if (FManagerDatas.s_NetAlbumDataSource.DataSource.Count == 0)
            {
                cbi = new ComboBoxItem();
                cbi.Content = sDefaultAlbumName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_DefaultCreate");
                ExistAlbumCombox.Items.Add(cbi);
                m_bIsComboxisNewAlbum = true;
            }
            //循环遍历添加
            for (int i = FManagerDatas.s_NetAlbumDataSource.DataSource.Count - 1; i >= 0; i--)
            {
                cbi = new ComboBoxItem();
                int albumAuth = FManagerDatas.s_NetAlbumDataSource.DataSource[i].AuthrityProperty;

                string sbName = FManagerDatas.s_NetAlbumDataSource.DataSource[i].NetAlbumNameProperty;
                if (sbName.Length >= m_iSelectedMaxAlbumNameLength)
                {
                    sbName = sbName.Substring(0, 10) + "...";
                }

                // Access codes: 0 is public, 1 is password and anything else is private. These are
                // the same codes Button_OK_Click writes into NewAlbumAuth.
                if (albumAuth == 0)
                {
                    cbi.Content = sbName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_Public");
                }
                else if (albumAuth == 1)
                {
                    cbi.Content = sbName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_Passwd");
                }
                else
                {
                    cbi.Content = sbName + PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AlbumNameSuffix_Private");
                }
                // Button_OK_Click unboxes this Tag with a (long) cast, which only succeeds if the
                // boxed ID is a long. The placeholder item has no Tag.
                cbi.Tag = FManagerDatas.s_NetAlbumDataSource.DataSource[i].NetAlbumIDProperty;
                ExistAlbumCombox.Items.Add(cbi);
            }
            // Selects the first (newest-listed) item whenever the combo is not empty.
            if (ExistAlbumCombox.Items.Count > 0)
            {
                ExistAlbumCombox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 初始化Listview控件
        /// </summary>
        /// <returns></returns>
        private bool InitListView()
        {
            // FindName returns null if the name is absent, and then nothing is filled. If the
            // DataContext is not a PrintInfoDataSource, the next line throws and Init's catch
            // skips the remaining steps.
            ListView listView = this.FindName("PriceInfo_ListView") as ListView;
            if (listView != null)
            {
                m_printInfoDataSourceTemp = listView.DataContext as PrintInfoDataSource;
                m_printInfoDataSourceTemp.RulyPricesCollection = this.m_PrintInfoDataSource.RulyPricesCollection;
                // The total is shown with the currency suffix appended.
                m_printInfoDataSourceTemp.TotalPrice = string.Format("{0}{1}", this.m_PrintInfoDataSource.TotalPrice, PhoebeGlobalUtil.GetStringByID("SID_Print_Yuan"));
                // Uses the brand kept in the static PrintInchParam from an earlier confirmed
                // dialog to pick the unit-price label. InitPaperType then sets the brand radio
                // again from the bit field.
                if (PaperType.Type_Kodak ==  PrintInchParam.papertype)
                {
                    KeDa_Rbtn.IsChecked = true;
                    m_printInfoDataSourceTemp.PhotoPaper = PhoebeGlobalUtil.GetStringByID("SID_Print_UnitPrice_Kodak");
                }
            }
            return true;
        }

        /// <summary>
        /// 为ListView控件设置显示内容
        /// </summary>
        private void SetListViewDisp(PaperType paperType)
        {
            // Reprices every list row for the given brand. Each row's Ruly text is matched against
            // the Desc of each print parameter item, and the last match wins. The row's subtotal
            // is the unit price times its Count. Example: a Kodak price of 0.8 with Count "10"
            // gives a unit price of 0.8, a subtotal of 8, and adds 8 to the total.
            try
            {
                //ListView控件项数量
                int count = PriceInfo_ListView.Items.Count;

                int itemsCount = 0;
                double price = 0.0;
                double s_iPrice = 0.0;

                //刷新ListView控件全部数据
                for (int i = 0; i < count; ++i)
                {
                    //选中不同纸张类型后，相应价格
                    foreach (var item in FManagerDatas.sg_PhotoPrintParamItemList)
                    {
                        if ((PriceInfo_ListView.Items[i] as RulyPrice).Ruly == item.Desc)
                        {
                            if(paperType == PaperType.Type_Kodak)
                            {
                                s_iPrice = (double)item.PriceKodak;
                            }
                            else
                            {
                                s_iPrice = (double)item.PriceFuji;
                            }
                        }
                    }
                    //数量
                    itemsCount = int.Parse((PriceInfo_ListView.Items[i] as RulyPrice).Count);
                    //更新ListView控件单价
                    (PriceInfo_ListView.Items[i] as RulyPrice).PaperPrice = string.Format("{0}{1}", s_iPrice, PhoebeGlobalUtil.GetStringByID("SID_Print_YuanPerSheet"));
                    //更新ListView控件小计价格
                    (PriceInfo_ListView.Items[i] as RulyPrice).TotalPricePerRuly = string.Format("{0}{1}", s_iPrice * itemsCount, PhoebeGlobalUtil.GetStringByID("SID_Print_Yuan"));
                    // Running sum of subtotals, written as the new total after the loop.
                    price += s_iPrice * itemsCount;
                }
                //更新ListView控件合计价格

                if(m_printInfoDataSourceTemp != null)
                {
                    // the brand's unit price label
                    m_printInfoDataSourceTemp.PhotoPaper = PhoebeGlobalUtil.GetStringByID(paperType == PaperType.Type_Kodak ? "SID_Print_UnitPrice_Kodak" : "SID_Print_UnitPrice_Fuji");
                    m_printInfoDataSourceTemp.TotalPrice = string.Format("{0}{1}", price, PhoebeGlobalUtil.GetStringByID("SID_Print_Yuan"));
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 选富士进冲胶卷事件
        /// </summary>
        private void FuShi_Rbtn_Click(object sender, RoutedEventArgs e)
        {
            // The list is repriced before the parent is told, so both show the same brand.
            SetListViewDisp(PaperType.Type_Fuji);

            this.PaperChanged(PaperType.Type_Fuji);
        }

        /// <summary>
        /// 柯达进冲胶卷事件
        /// </summary>
        private void KeDa_Rbtn_Click(object sender, RoutedEventArgs e)
        {
            SetListViewDisp(PaperType.Type_Kodak);

            this.PaperChanged(PaperType.Type_Kodak);
        }

        /// <summary>
        /// 确认键
        /// </summary>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Set before validation. If CheckNewAlbumData fails, the window stays open with this
            // still true, until Cancel or Close resets it.
            this.IsOKButtonProperty = true;            
            try
            {
                // The existing-album or no-upload path runs only while the new-album control is
                // collapsed (height 0) and the placeholder case does not apply. Example:
                // existing-album checked with only the placeholder listed goes to the new-album
                // branch, even when collapsed.
                if (((double)this.PrintSetupNewAlbumControl.Height == 0 && ((this.ExistAlbumRbtn.IsChecked != true || !this.m_bIsComboxisNewAlbum))))
                {
                    if (this.ExistAlbumRbtn.IsChecked == true)
                    {
                        m_printuploadEvent.printUploadDest = PrintUploadDest.QU_EXISTALBUM;
                        //根据选择项计算相册ID
                        long iNetAlbumID = (long)(this.ExistAlbumCombox.SelectedItem as ComboBoxItem).Tag;
                        m_printuploadEvent.AlbumID = iNetAlbumID;
                    }
                    else if (this.AnonyRbtn.IsChecked == true)
                    {
                        // Prompts for login when not logged in, but the destination stays
                        // no-upload whatever the result.
                        if (!(AccountInfo.IsLoginIn()))
                        {
                            //登录
                            LoginAssistant.DoLogin();
                        }
                        m_printuploadEvent.printUploadDest = PrintUploadDest.QU_DONT_UPLOAD;
                        m_printuploadEvent.UploadOriPhoto = UploadPhotoType.UPLOAD_NONE;
                    }
                }
                else
                {
                    //检查creatAlbum数据
                    if (!CheckNewAlbumData())
                    {
                        return;
                    }

                    //打包新建相册信息

                    m_printuploadEvent.AlbumName = this.PrintSetupNewAlbumControl.NewAlbumNameTextBoxObject.Text.ToString();
                    m_printuploadEvent.NewAlbumDesc = this.PrintSetupNewAlbumControl.NewAlbumDescTextBoxObject.Text.ToString();
                    if (this.PrintSetupNewAlbumControl.PublicAuthRadioButtonObject.IsChecked == true)
                    {
                        m_printuploadEvent.NewAlbumAuth = 0;
                    }
                    else if (this.PrintSetupNewAlbumControl.PrivateAuthRadioButtonObject.IsChecked == true)
                    {
                        m_printuploadEvent.NewAlbumAuth = 2;
                    }
                    else if (this.PrintSetupNewAlbumControl.PasswordAuthRadioButtonObject.IsChecked == true)
                    {
                        m_printuploadEvent.NewAlbumAuth = 1;
                        m_printuploadEvent.Password = this.PrintSetupNewAlbumControl.FirstPasswordPasswordBoxObject.Password;
                    }
                    m_printuploadEvent.printUploadDest = PrintUploadDest.QU_NEWALBUM;
                }

                // The checkbox decides the final upload type, overriding the value set in the
                // no-upload branch.
                if (this.UploadOriPhotoCheckBox.IsChecked == true)
                {
                    m_printuploadEvent.UploadOriPhoto = UploadPhotoType.ORIGINAL;
                }
                else
                {
                    m_printuploadEvent.UploadOriPhoto = UploadPhotoType.UPLOAD_NONE;
                }

                // Called for its side effects on the static PrintInchParam fields and
                // m_printListParam. The return value is not needed here.
                GetParam();
                this.IsOKButtonProperty = true;
                base.HideWindowAnimation();
            }
            catch(Exception ex)
            {
                // Any failure is logged and treated like Cancel, so the starting brand is reported
                // back.
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                this.IsOKButtonProperty = false;
                base.HideWindowAnimation();
            }

        }

        /// <summary>
        /// 取消键
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Marks the dialog as not confirmed, so the exit handler restores the starting brand.
            this.IsOKButtonProperty = false;
            base.HideWindowAnimation();
        }

        /// <summary>
        /// 关闭键事件
        /// </summary>
        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Same as Cancel: the close button also leaves the dialog unconfirmed.
            this.IsOKButtonProperty = false;
            base.HideWindowAnimation();
        }

        /// <summary>
        /// 窗口退出动画事件
        /// </summary>
        protected override void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            //当确定按键未按下时纸张类型恢复
            if (this.IsOKButtonProperty == false)
            {
                // Undoes brand previews sent by clicks. The static PrintInchParam values are
                // untouched here because GetParam runs only on OK.
                this.PaperChanged(this.m_initPaperType);
            }
            base.WindowLeftAnimation_Completed(sender, e);
        }

        /// <summary>
        /// 窗口加载时事件
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            //单尺六人头份数查找
            BitVector32 bitVector = new BitVector32(0);
            // Local bit field, separate from the packed parameter. One bit per size records
            // whether that size appears in the price rows.
            BitVector32.Section sixInchSection = BitVector32.CreateSection(1);
            BitVector32.Section sixFullInchSection = BitVector32.CreateSection(1, sixInchSection);
            BitVector32.Section sevenInchSection = BitVector32.CreateSection(1, sixFullInchSection);
            BitVector32.Section eightInchSection = BitVector32.CreateSection(1, sevenInchSection);
            BitVector32.Section tenInchSection = BitVector32.CreateSection(1, eightInchSection);
            // Counts the sizes shown. It starts at all five and drops by one for each size whose
            // label and combo are removed.
            int count = 5;
            // Sizes outside these five cases match no case and are ignored.
            foreach (var iter in m_PrintInfoDataSource.RulyPricesCollection)
            {
                switch (iter.Size)
                {         
                        //六人头 
                    case PhotoSize.Type_SixInch:
                        bitVector[sixInchSection] = 1;
                        break;
                     //六全幅
                    case PhotoSize.Type_FullSixInch:
                        bitVector[sixFullInchSection] = 1;
                        break;
                    //信封
                    case PhotoSize.Type_SevenInch:
                        bitVector[sevenInchSection] = 1;
                        break;
                    //八寸
                    case PhotoSize.Type_EightInch:
                        bitVector[eightInchSection] = 1;
                        break;
                    //大十寸 
                    case PhotoSize.Type_TenInch:
                        bitVector[tenInchSection] = 1;
                        break;
                }
            }

            if (bitVector[sixInchSection] == 0)
            {
                RGMianGrid.Children.Remove(Six_Label);
                RGMianGrid.Children.Remove(Six_Cmb);
                count -= 1;
            }
            if (bitVector[sixFullInchSection] == 0)
            {
                RGMianGrid.Children.Remove(Sixfull_Label);
                RGMianGrid.Children.Remove(Sixfull_Cmb);
                count -= 1;
            }
            if (bitVector[sevenInchSection] == 0)
            {
                RGMianGrid.Children.Remove(Seven_Label);
                RGMianGrid.Children.Remove(Seven_Cmb);
                count -= 1;
            }
            if (bitVector[eightInchSection] == 0)
            {
                RGMianGrid.Children.Remove(Eight_Label);
                RGMianGrid.Children.Remove(Eight_Cmb);
                count -= 1;
            }
            if (bitVector[tenInchSection] == 0)
            {
                RGMianGrid.Children.Remove(Ten_Label);
                RGMianGrid.Children.Remove(Ten_Cmb);
                count -= 1;
            }

            // With one size or none, per-size finish offers nothing, so its radio is disabled.
            // Example: only six inch and eight inch present leaves 2, and the radio stays enabled.
            // InitPaperType re-enables it if the stored mode is 2.
            if (count <= 1)
                GRMianDependentRdio.IsEnabled = false;
            
            // Init runs after the rows are removed.
            this.Init();
        }

        /// <summary>
        /// 匿名上传
        /// </summary>
        private void Anony_Checked(object sender, RoutedEventArgs e)
        {
            // Runs the Click handler of the new-album control's cancel button, as if the user had
            // pressed it.
            PhoebeGloablUIUtil.HackCallEvent(this.PrintSetupNewAlbumControl.CancelCreateButtonObject, "Click", EventArgs.Empty);

            NewAlbumButton.IsEnabled = false;
            ExistAlbumCombox.IsEnabled = false;
            m_printuploadEvent.printUploadDest = PrintUploadDest.QU_DONT_UPLOAD;
        }

        /// <summary>
        /// 上传到已有相册
        /// </summary>
        private void Exist_Checked(object sender, RoutedEventArgs e)
        {
            // When not logged in, the combo is filled later by GetNetAlbumCompleted, so the helper
            // callback is registered before DoLogin. The wait cursor and disabled combo cover that
            // gap.
            if (!(AccountInfo.IsLoginIn()))
            {
                NetAlbumNormalHelper.UniqueInstance.m_dGetNetAlbumIndexCompeleted = new NetAlbumNormalHelper.GetNetAlbumIndexCompeletedDelegate(GetNetAlbumCompleted);
                this.Cursor = Cursors.Wait;
                ExistAlbumCombox.IsEnabled = false;

                if (LoginAssistant.DoLogin())
                {
                    NewAlbumButton.IsEnabled = true;
                    ExistAlbumCombox.IsEnabled = true;
                    m_printuploadEvent.printUploadDest = PrintUploadDest.QU_EXISTALBUM;
                }
                else
                {
                    // Login failed or was dismissed. The dialog falls back to no-upload by
                    // checking the anonymous radio, which raises Anony_Checked.
                    this.Cursor = Cursors.Arrow;
                    ExistAlbumCombox.IsEnabled = true;
                    e.Handled = true;
                    AnonyRbtn.IsChecked = true;
                }
            }
            else
            {
                NewAlbumButton.IsEnabled = true;
                ExistAlbumCombox.IsEnabled = true;
                m_printuploadEvent.printUploadDest = PrintUploadDest.QU_EXISTALBUM;
                // Already logged in, so the combo is filled at once from the current album data.
                RefreshNetAlbumCombox();
            }
        }

        /// <summary>
        /// 纸张材质说明按钮点击事件
        /// </summary>
        private void PaperMaterialTip_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Each help dialog is modal and owned by the main window. Exceptions from ShowDialog
            // are ignored, and nothing is returned from it.
            PrintPaperMaterialTipHelpWindow newPrintPaperMaterialTipHelpWindowIns = new PrintPaperMaterialTipHelpWindow();
            newPrintPaperMaterialTipHelpWindowIns.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(newPrintPaperMaterialTipHelpWindowIns);
            newPrintPaperMaterialTipHelpWindowIns.ShowWindowAnimation();
            try
            {
                newPrintPaperMaterialTipHelpWindowIns.ShowDialog();
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// 纸张类型帮助按钮点击事件
        /// </summary>
        private void PaperTypeTip_Btn_Click(object sender, RoutedEventArgs e)
        {
            PrintPaperTypeHelpWindow newPrintPaperTypeHelpWindowIns = new PrintPaperTypeHelpWindow();
            newPrintPaperTypeHelpWindowIns.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(newPrintPaperTypeHelpWindowIns);
            newPrintPaperTypeHelpWindowIns.ShowWindowAnimation();
            try
            {
                newPrintPaperTypeHelpWindowIns.ShowDialog();
            }
            catch (Exception)
            {
                return;
            }
        }

        private void ColorCorrection_Btn_Click(object sender, RoutedEventArgs e)
        {
            PrintColorCorrectionTipHelpWindow newPrintColorCorrectionTipHelpWindowIns = new PrintColorCorrectionTipHelpWindow();
            newPrintColorCorrectionTipHelpWindowIns.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(newPrintColorCorrectionTipHelpWindowIns);
            newPrintColorCorrectionTipHelpWindowIns.ShowWindowAnimation();
            try
            {
                newPrintColorCorrectionTipHelpWindowIns.ShowDialog();
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// 获取当前选中的PrintListParam
        /// </summary>
        public PrintListParam GetParam()
        {
            // Writes into static PrintInchParam fields shared outside this window. InitListView
            // reads the brand from them the next time the dialog opens.
            if (KeDa_Rbtn.IsChecked == true)
            {
                PrintInchParam.papertype = PaperType.Type_Kodak;
            }
            else
            {
                PrintInchParam.papertype = PaperType.Type_Fuji;
            }

            // Only an explicit false turns correction off, so an indeterminate (null) radio counts
            // as accepted.
            if (RB_AcceptAdjust.IsChecked == false)
            {
                PrintInchParam.bColorCorrection = false;
            }
            else
            {
                PrintInchParam.bColorCorrection = true;
            }

            // If neither finish radio is checked, the earlier static value stays unless per-size
            // mode sets it below.
            if (RB_RongMian.IsChecked == true)
            {
                PrintInchParam.paperMeterialRadioSet = PaperMeterialRadioSet.RONGMAIN;
            }
            else if (RB_GuangMian.IsChecked == true)
            {
                PrintInchParam.paperMeterialRadioSet = PaperMeterialRadioSet.GUANGMIAN;
            }
            // Per-size mode overrides the finish just written. Index 1 gives RONGMIAN, and any
            // other index gives GUANGMIAN, including -1 (nothing selected) and combos removed from
            // the grid.
            if (GRMianDependentRdio.IsChecked == true)
            {
                PrintInchParam.paperMeterialRadioSet = PaperMeterialRadioSet.DEPENDING;
                foreach (PrintInchParam item in m_printListParam.PrintProjectParamperInchArray)
                {
                    switch (item.photosize)
                    {
                        case PhotoSize.Type_SixInch:
                            {
                                if (Six_Cmb.SelectedIndex == 1)
                                {
                                    item.InchPaperMeterial = PaperMeterial.RONGMIAN;
                                }
                                else
                                {
                                    item.InchPaperMeterial = PaperMeterial.GUANGMIAN;
                                }
                                break;
                            }
                        case PhotoSize.Type_FullSixInch:
                            {
                                if (Sixfull_Cmb.SelectedIndex == 1)
                                {
                                    item.InchPaperMeterial = PaperMeterial.RONGMIAN;
                                }
                                else
                                {
                                    item.InchPaperMeterial = PaperMeterial.GUANGMIAN;
                                }
                                break;
                            }
                        case PhotoSize.Type_SevenInch:
                            {
                                if (Seven_Cmb.SelectedIndex == 1)
                                {
                                    item.InchPaperMeterial = PaperMeterial.RONGMIAN;
                                }
                                else
                                {
                                    item.InchPaperMeterial = PaperMeterial.GUANGMIAN;
                                }
                                break;
                            }
                        case PhotoSize.Type_EightInch:
                            {
                                if (Eight_Cmb.SelectedIndex == 1)
                                {
                                    item.InchPaperMeterial = PaperMeterial.RONGMIAN;
                                }
                                else
                                {
                                    item.InchPaperMeterial = PaperMeterial.GUANGMIAN;
                                }
                                break;
                            }
                        case PhotoSize.Type_TenInch:
                            {
                                if (Ten_Cmb.SelectedIndex == 1)
                                {
                                    item.InchPaperMeterial = PaperMeterial.RONGMIAN;
                                }
                                else
                                {
                                    item.InchPaperMeterial = PaperMeterial.GUANGMIAN;
                                }
                                break;
                            }
                    }
                }
            }             
          
            // Called after the per-size items are updated, so the refresh sees the new finishes.
            m_printListParam.RefreshiPrintListParambyArray();
            return m_printListParam;
        }

        /// <summary>
        /// 创建相册动画完毕
        /// </summary>
        private void CreateNewAlbumStoryboard_Completed(object sender, EventArgs e)
        {
            // Runs the Click handler of the access radio matching the upload default option. Any
            // other option value changes nothing.
            if (OptionsManager.Upload_DefaultAlbumProperty == AuthType.Public)
            {
                PhoebeGloablUIUtil.HackCallEvent(this.PrintSetupNewAlbumControl.PublicAuthRadioButtonObject, "Click", EventArgs.Empty);
            }
            else if (OptionsManager.Upload_DefaultAlbumProperty == AuthType.Password)
            {
                PhoebeGloablUIUtil.HackCallEvent(this.PrintSetupNewAlbumControl.PasswordAuthRadioButtonObject, "Click", EventArgs.Empty);
            }
            else if (OptionsManager.Upload_DefaultAlbumProperty == AuthType.Private)
            {
                PhoebeGloablUIUtil.HackCallEvent(this.PrintSetupNewAlbumControl.PrivateAuthRadioButtonObject, "Click", EventArgs.Empty);
            }
        }

        /// <summary>
        /// 检查相册名/相册描述是否满足条件
        /// </summary>
        /// <param name="tTextBox">被检查相册名/相册描述控件</param>
        /// <param name="toolTipEnum">区分是相册名还是相册描述</param>
        /// <returns>是否满足条件</returns>
        private bool NetAlbumTip(TextBox tTextBox, ToolTipEnum toolTipEnum)
        {
            // Whitespace-only text gets its own message. Example: "   " trims to empty while the
            // raw length is 3.
            string sTemp = tTextBox.Text.Clone() as string;
            sTemp = sTemp.Trim();
            if (string.IsNullOrEmpty(sTemp) && tTextBox.Text.Length > 0)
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

            if(toolTipEnum == ToolTipEnum.AlbumName)
            {
                // The trimmed name must be 1 to 30 characters long. Example: 31 characters, or an
                // empty box, shows the too-long-or-empty tip.
                if (sTemp.Length <= 0 || sTemp.Length > m_iMaxAlbumNameLength)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_NameTooLongOrEmpty"), tTextBox);
                    return false;
                }
                else
                {
                    // On success, any open error tooltip on the box is closed and removed.
                    if (tTextBox.ToolTip != null && tTextBox.ToolTip is ToolTip)
                    {
                        (tTextBox.ToolTip as ToolTip).IsOpen = false;
                        tTextBox.ToolTip = null;
                    }
                    return true;
                }
            }
            else if (toolTipEnum == ToolTipEnum.AlbumDesc)
            {
                // An empty description passes, and only more than 250 trimmed characters fails.
                if (sTemp.Length > m_iMaxAlbumDescLength)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_DescTooLong"), tTextBox);
                    return false;
                }
                else
                {
                    if (tTextBox.ToolTip != null && tTextBox.ToolTip is ToolTip)
                    {
                        (tTextBox.ToolTip as ToolTip).IsOpen = false;
                        tTextBox.ToolTip = null;
                    }
                    return true;
                }
            }

            // Reached only for a ToolTipEnum value other than name or description.
            return false;
        }

        /// <summary>
        /// 检查netAlbumControl数据是否满足条件
        /// </summary>
        private bool CheckNewAlbumData()
        {
            // Checks only while the new-album control is expanded. In the collapsed placeholder
            // case from Button_OK_Click, this returns true without checking.
            if (((double)this.PrintSetupNewAlbumControl.Height) != 0)
            {
                //检查是否填写了相册名称，长度是否小于等于LABELMAX
                if (this.PrintSetupNewAlbumControl.NewAlbumNameTextBoxObject.Text.Length < 1 || this.PrintSetupNewAlbumControl.NewAlbumNameTextBoxObject.Text.Length > m_iMaxAlbumNameLength)
                {
                    PrintSetupNewAlbumControl.NewAlbumNameTextBoxObject.Focus();
                    NetAlbumTip(PrintSetupNewAlbumControl.NewAlbumNameTextBoxObject, ToolTipEnum.AlbumName);

                    return false;
                }
                //检查相册描述
                if (PrintSetupNewAlbumControl.NewAlbumDescTextBoxObject.Text.Length > m_iMaxAlbumDescLength)
                {
                    PrintSetupNewAlbumControl.NewAlbumDescTextBoxObject.Focus();
                    NetAlbumTip(PrintSetupNewAlbumControl.NewAlbumDescTextBoxObject, ToolTipEnum.AlbumDesc);
                    return false;
                }

                //选中密码权限时，检测密码合法性
                if (PrintSetupNewAlbumControl.PasswordAuthRadioButtonObject.IsChecked == true)
                {
                    // Boxes must match exactly first. Then a password that trims to empty is
                    // rejected: all-spaces and empty input get different messages. Example: "   "
                    // in both boxes shows the not-all-spaces tip.
                    string checkPassWordString = PrintSetupNewAlbumControl.FirstPasswordPasswordBoxObject.Password.Trim();
                    //检测密码一致性
                    if (PrintSetupNewAlbumControl.FirstPasswordPasswordBoxObject.Password != PrintSetupNewAlbumControl.SecondPasswordPasswordBoxObject.Password)
                    {
                        PrintSetupNewAlbumControl.SecondPasswordPasswordBoxObject.Focus();
                        ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdInconsistent"), PrintSetupNewAlbumControl.SecondPasswordPasswordBoxObject);
                        return false;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(checkPassWordString))
                        {
                            if (PrintSetupNewAlbumControl.FirstPasswordPasswordBoxObject.Password.Length > 0)
                            {
                                PrintSetupNewAlbumControl.FirstPasswordPasswordBoxObject.Focus();
                                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NotAllSpace"), PrintSetupNewAlbumControl.FirstPasswordPasswordBoxObject);
                            }
                            else
                            {
                                PrintSetupNewAlbumControl.FirstPasswordPasswordBoxObject.Focus();
                                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_EmptyPasswd"), PrintSetupNewAlbumControl.FirstPasswordPasswordBoxObject);
                            }
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        ///用户输入密码，确认密码是否一致
        /// </summary>
        private bool IsSamePassword()
        {
            // Same exact comparison as the first password check in CheckNewAlbumData, including
            // focus on the second box and its tip.
            if (PrintSetupNewAlbumControl.FirstPasswordPasswordBoxObject.Password != PrintSetupNewAlbumControl.SecondPasswordPasswordBoxObject.Password)
            {
                PrintSetupNewAlbumControl.SecondPasswordPasswordBoxObject.Focus();
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_PasswdInconsistent"), PrintSetupNewAlbumControl.SecondPasswordPasswordBoxObject);
                return false;
            }
            return true;
        }
    }
}
