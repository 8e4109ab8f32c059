/*
 * Partial MainWindow logic that swaps the tray icon, fills the big-photo header, guards the
 * description length, closes the right photo panel, opens the edit, print and personality
 * overlays, and sets up the left panel. The print handlers follow one path. They collect photos,
 * let IsAllFormatMatch find unsupported extensions, and ask the user through FormatNotMatchWindow.
 * DeleteFormatNotMatchPhoto then prunes the list in place before the print control starts.
 * Overlays are created lazily into m_PrintControl, m_EditControl or m_PersonalityControl and
 * placed over the grid by AddControl. RemoveControl nulls the matching field, so the next open
 * builds a fresh control. InitLeft must have set FManagerDatas.s_PhotosBasketDataSource before the
 * print handlers read it.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Collections.Specialized;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace Com.Zenvalor.Phoebe
{
    public partial class MainWindow : Window
    {
        #region Change Define Icon

        /// <summary>
        /// Picks LockedPhoebe.ico from the application folder for the Lock state and Phoebe.ico for
        /// every other state. Any exception, such as a missing icon file, is swallowed, and the
        /// tray keeps the icon it already had.
        /// </summary>
        public void SetIcon(MainWindowState state)
        {
            try
            {
                if (state == MainWindowState.Lock)
                {
                    m_notifyIcon.Icon = new Icon(PhoebeGlobalUtil.GetAppPath() + "\\LockedPhoebe.ico");
                }
                else
                {
                    m_notifyIcon.Icon = new Icon(PhoebeGlobalUtil.GetAppPath() + "\\Phoebe.ico");
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region Set ShowBigPhoto HeaderDescription

        /// <summary>
        /// Fills the name, pixel size, file size and date labels of the big-photo view. Net-album
        /// photos take their name from the album's description attribute and their size from
        /// SetSizeText, and their file-size labels are hidden. The date is chosen in this order:
        /// net-album upload date, then the date part of the metadata DateTaken, then the file's
        /// last-write time, then photo.FileDate.
        /// </summary>
        public void SetHeaderText(System.Windows.Size oriSize, BitmapMetadata metaData, Photo photo)
        {
            string photoSize = string.Empty;
            // The readable size string is built through the application dispatcher into photoSize.
            // The header delegate below only reads it for non-net-album photos.
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                delegate()
                {
                    photoSize = PhoebeGlobalString.GetFileSizeString((ulong)photo.FileSize);
                }
                );

            //文件修改日期
            string time;
            try
            {
                // Formatted as year-month-day so it matches the format of the fallback below.
                time = System.IO.File.GetLastWriteTime(photo.FilePath).ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {    //文件可能已经被删了 
                // FileDate is kept on the Photo object, so a date can still be shown when the file
                // can no longer be read.
                time = photo.FileDate.ToString("yyyy-MM-dd");
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                    delegate()
                    {
                        //修改图片名字、大小设置
                        if (AlbumType.NetAlbum == photo.AlbumTypeProperty)
                        {
                            // Writes width x height only when the album XML has both values
                            // nonzero; otherwise ShowBigPhoto_Size keeps whatever text it already
                            // had.
                            SetSizeText(photo.PhotoIDProperty);

                            string Desc = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photo.PhotoIDProperty, XmlConstStringDefine.sNet_PhotoElement_DescAttribute);
                            if (!string.IsNullOrEmpty(Desc))
                            {
                                // Long descriptions are cut to keep the header short. A
                                // 40-character description shows characters 0 to 26 followed by
                                // the SID_Public_SynDot string, while one of exactly 30 characters
                                // is shown whole.
                                if (Desc.Length > 30)
                                {
                                    this.ShowBigPhoto_PictureName.Text = Desc.Substring(0, 27) + PhoebeGlobalUtil.GetStringByID("SID_Public_SynDot");
                                }
                                else
                                {
                                    this.ShowBigPhoto_PictureName.Text = Desc;
                                }
                            }
                            else
                            {
                                // An empty or missing description falls back to the file name.
                                this.ShowBigPhoto_PictureName.Text = photo.FileName;
                            }

                            // Both the value and its caption are collapsed; this branch never
                            // writes photoSize into the label.
                            this.ShowBigPhoto_FileSize.Visibility = Visibility.Collapsed;
                            this.ShowBigPhotoTip_FileSize.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            this.ShowBigPhoto_PictureName.Text = photo.FileName;
                            // Local photos use the oriSize passed in by the caller, for example
                            // 1024 x 768.
                            this.ShowBigPhoto_Size.Text = oriSize.Width + " x " + oriSize.Height;
                            this.ShowBigPhoto_FileSize.Visibility = Visibility.Visible;
                            this.ShowBigPhoto_FileSize.Text = photoSize;
                            this.ShowBigPhotoTip_FileSize.Visibility = Visibility.Visible;
                        }

                        if (photo.AlbumTypeProperty == AlbumType.NetAlbum)
                        {
                            // Net-album photos prefer the upload date stored in album data; the
                            // metadata and file dates are used only when it is empty.
                            string date = NetAlbumDataOperations.GetPhotoUploadDate(0, photo.PhotoIDProperty);
                            if (!string.IsNullOrEmpty(date))
                            {
                                this.ShowBigPhoto_Time.Text = date;
                            }
                            else
                            {
                                if (metaData != null && !string.IsNullOrEmpty(metaData.DateTaken))
                                {
                                    // Keeps only the text before the first space of DateTaken,
                                    // which drops the time part of a "date time" string.
                                    this.ShowBigPhoto_Time.Text = metaData.DateTaken.Substring(0, metaData.DateTaken.IndexOf(' '));
                                }
                                else
                                {
                                    this.ShowBigPhoto_Time.Text = time;
                                }
                            }
                        }
                        else
                        {
                            if (metaData != null && !string.IsNullOrEmpty(metaData.DateTaken))
                            {
                                this.ShowBigPhoto_Time.Text = metaData.DateTaken.Substring(0, metaData.DateTaken.IndexOf(' '));
                            }
                            else
                            {
                                this.ShowBigPhoto_Time.Text = time;
                            }
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Reads the width and height attributes of a net-album photo node and converts them with
        /// StringToDouble. If either is 0, for example width 800 and height 0, the label is left
        /// unchanged. Otherwise the values are cast to int, which truncates, so 800.7 x 600 shows
        /// as 800 x 600.
        /// </summary>
        public void SetSizeText(long photoID)
        {
            double width = PhoebeGlobalUtil.StringToDouble(NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_OPWidthAttribute));
            double height = PhoebeGlobalUtil.StringToDouble(NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_OPHeightAttribute));

            if (!(width == 0 || height == 0))
            {              
                this.ShowBigPhoto_Size.Text = (int)width + " x " + (int)height;
            }
        }

        #endregion

        #region PrintToolBarButtonAnimation

        /// <summary>
        /// Shows or hides the print-project button set and plays the ExpandPrintToolbar or
        /// ClosePrintToolbar storyboard from application resources. The early returns stop a
        /// storyboard from replaying when the bar is already in the requested state. Visibility is
        /// switched before the storyboard begins.
        /// </summary>
        public void DoPrintToolBarButtonAnimation(bool bIsVisible)
        {
            if (bIsVisible)
            {
                if (PART_PrintProjectInfoBarButtonSets.Visibility == Visibility.Visible)
                {
                    return;
                }

                PART_PrintProjectInfoBarButtonSets.Visibility = Visibility.Visible;
                System.Windows.Media.Animation.Storyboard ani = Application.Current.Resources["ExpandPrintToolbar"] as System.Windows.Media.Animation.Storyboard;
                this.BeginStoryboard(ani);
            }
            else
            {
                if (PART_PrintProjectInfoBarButtonSets.Visibility == Visibility.Collapsed)
                {
                    return;
                }

                PART_PrintProjectInfoBarButtonSets.Visibility = Visibility.Collapsed;

                System.Windows.Media.Animation.Storyboard ani = Application.Current.Resources["ClosePrintToolbar"] as System.Windows.Media.Animation.Storyboard;
                this.BeginStoryboard(ani);
            }
        }
        #endregion

        #region Event Relation

        /// <summary>
        /// Preview handler that stops the description box from growing past m_MaxDesc characters.
        /// IsCtrlKeyPress is only ever set to true in this method. While it is true, keys pass the
        /// length check, so shortcuts still work, and paste is measured separately below.
        /// </summary>
        private void DescriptionText_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            System.Windows.Controls.TextBox tbx = sender as System.Windows.Controls.TextBox;
            if (null == tbx)
            {
                return;
            }
            string text = tbx.Text;
            if (e.Key == System.Windows.Input.Key.LeftCtrl || e.Key == System.Windows.Input.Key.RightCtrl)
            {
                IsCtrlKeyPress = true;
            }

            // The block applies only when the text is at or over the limit and nothing is
            // selected; with a selection, a typed key replaces it and is allowed. Navigation,
            // Backspace, Delete, Tab and Shift always pass. Any other key shows the too-long tip
            // and is marked handled, so the character is never inserted.
            if (text.Length >= m_MaxDesc && tbx.SelectedText.Length == 0)
            {
                if (e.Key == System.Windows.Input.Key.LeftCtrl || e.Key == System.Windows.Input.Key.RightCtrl)
                {
                    IsCtrlKeyPress = true;
                }
                else if (e.Key != System.Windows.Input.Key.Back
                    && e.Key != System.Windows.Input.Key.Right
                    && e.Key !=System.Windows.Input.Key.Left
                    && e.Key != System.Windows.Input.Key.Delete
                    && e.Key != System.Windows.Input.Key.Tab
                    && e.Key != System.Windows.Input.Key.Home
                    && e.Key != System.Windows.Input.Key.End
                    && e.Key != System.Windows.Input.Key.Up
                    && e.Key != System.Windows.Input.Key.Down
                    && e.Key != System.Windows.Input.Key.LeftShift
                    && e.Key != System.Windows.Input.Key.RightShift
                    && !IsCtrlKeyPress)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_DescTooLong"), tbx);
                    e.Handled = true;
                }
            }

            // The paste is measured as the text it would leave, the selection replaced by the
            // clipboard text.
            if (IsCtrlKeyPress && e.Key == System.Windows.Input.Key.V)
            {
                string text1 = string.Empty;
                try
                {
                    // If the clipboard cannot be read, the handler returns and the paste goes
                    // ahead unchecked. Example: limit 100, text 90, 5 selected, clipboard 20 gives
                    // 85 + 20 = 105, which is over 100, so the paste is blocked.
                    text1 = tbx.Text.Remove(tbx.SelectionStart, tbx.SelectionLength) + System.Windows.Clipboard.GetText();
                }
                catch (Exception)
                {
                    return;
                }
                if (text1.Length > m_MaxDesc)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_NetAlbum_DescTooLong"), tbx);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Starting to drag this splitter closes the right photo panel.
        /// </summary>
        private void PART_PhotoBasketSplitter_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DoMainLostFocus(true);
        }

        /// <summary>
        /// Same as the basket splitter: capturing the mouse here forces the right panel closed.
        /// </summary>
        private void PART_DisPlayPhotoContolSplitter_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DoMainLostFocus(true);
        }

        /// <summary>
        /// Closes RightDisplayPhotoControl when it is visible. With bFocus false, it closes only if
        /// the mouse lies outside the control's descendant bounds; with bFocus true, it closes
        /// unconditionally. Both callers shown here pass true.
        /// </summary>
        private void DoMainLostFocus(bool bFocus)    //放大图右边菜单关闭
        {
            if (null != GlobalManager.g_MainWindow.RightDisplayPhotoControl
                && Visibility.Visible == GlobalManager.g_MainWindow.RightDisplayPhotoControl.Visibility)
            {
                System.Windows.Point pt = System.Windows.Input.Mouse.GetPosition(GlobalManager.g_MainWindow.RightDisplayPhotoControl);
                // The mouse point is taken relative to the control, so it sits in the same
                // coordinate space as GetDescendantBounds.
                if (!(VisualTreeHelper.GetDescendantBounds(GlobalManager.g_MainWindow.RightDisplayPhotoControl).Contains(pt))
                    || bFocus)
                {
                    // Collapsing first hides the panel at once; CloseDisplayPhotoControl then does
                    // the control's own teardown.
                    GlobalManager.g_MainWindow.RightDisplayPhotoControl.Visibility = Visibility.Collapsed;
                    GlobalManager.g_MainWindow.RightDisplayPhotoControl.CloseDisplayPhotoControl(false, false);
                }
            }
        }

        /// <summary>
        /// CLR wrapper over the ShowRightAlbumTypeProperty dependency property, so bindings and
        /// code share one stored value.
        /// </summary>
        public ShareAlbumShowEnum ShowRightAlbumType
        {
            get { return (ShareAlbumShowEnum)GetValue(ShowRightAlbumTypeProperty); }
            set { SetValue(ShowRightAlbumTypeProperty, value); }
        }

        /// <summary>
        /// Returns the current print overlay. It is null before the first print action and again
        /// after RemoveControl drops it.
        /// </summary>
        public PhotoPrintControl PrintControl
        {
            get { return m_PrintControl; }
        }

        /// <summary>
        /// 第二个引导按钮--打印按钮，通过选择的图片来打印
        /// </summary>
        private void PrintPhotoButton_Two_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // While the basket is collapsed, this click only calls OpenPhotosBasket and returns.
            // Printing starts on a later click.
            if (PhotosBasketStates.Collapsed == FManagerDatas.s_PhotosBasketDataSource.ExpandState)
            {
                OpenPhotosBasket();             //收缩状态，展开两边按钮
                return;
            }

            bool bIsAll;
            // The selection may be BasketPhoto or RightShowPhoto entries; the format helpers below
            // handle both.
            System.Collections.ArrayList PrintPhotoList = GetSelectedPhotosAuto(out bIsAll);
            if (null != PrintPhotoList && PrintPhotoList.Count > 0)     //选择了照片
            {

                // The StartPrint message is posted before the format check, so it is sent even if
                // the user then cancels.
                Analysis.UniqueInstance.PostUserMessage(PostMessageType.StartPrint);
                // Null means every photo has a printable extension, so no dialog is shown.
                System.Collections.Generic.List<BasketPhoto> UnprintablePhotos = IsAllFormatMatch(PrintPhotoList);
                if (null != UnprintablePhotos)
                {
                    FormatNotMatchWindow win = new FormatNotMatchWindow(UnprintablePhotos);
                    win.Owner = Application.Current.MainWindow;
                    PhoebeGlobalUtil.AdjustWindowStartUpLocation(win);
                    win.ShowWindowAnimation();
                    try
                    {
                        // Declining the dialog cancels printing. Otherwise the unsupported entries
                        // are removed from PrintPhotoList in place.
                        if (!(bool)win.ShowDialog())
                        {
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    DeleteFormatNotMatchPhoto(PrintPhotoList);
                }

                // The list can be empty at this point when every selected photo had an unsupported
                // format.
                if (0 == PrintPhotoList.Count)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Print_NoPhoto_ErrorTip"), sender as FrameworkElement, (sender as FrameworkElement).ToolTip, TimeSpan.FromSeconds(2), ErrorTipPositions.CenterBottom);
                    return;
                }

                // The print control is created once and reused. It is wired to the window's close,
                // max and min handlers and to the removal, basket-state and project-focus
                // callbacks. The basket's current expand state is saved into m_NormalBasketState.
                if (null == m_PrintControl)
                {
                    m_PrintControl = new PhotoPrintControl();
                    m_PrintControl.Tag = MainWindowControlType.Print;
                    m_PrintControl.m_CloseButtonDelegate = ProcessCloseButtonClick;
                    m_PrintControl.m_MaxButtonDelegate = ProcessMaxButtonClick;
                    m_PrintControl.m_MinButtonDelegate = ProcessMinButtonClick;
                    AddControl(m_PrintControl);
                    m_PrintControl.RemoveControl += new RoutedEventHandler(RemoveControl);
                    m_PrintControl.ChangBasketPrintState += new PhotoPrintControl.ChangBasketPrintStateDelegate(ChangBasketPrintState);
                    m_PrintControl.SetPrintProjectFocus += new PhotoPrintControl.SetPrintProjectFocusDelegate(SetPrintProjectFocus);
                    FManagerDatas.s_PhotosBasketDataSource.m_NormalBasketState = FManagerDatas.s_PhotosBasketDataSource.ExpandState;
                }
                // Starts a new print project from the already filtered list, whether or not the
                // control was just created.
                m_PrintControl.StartEditbyNewProject(PrintPhotoList);
            }
            else
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_Basket_SelectFirst"), sender as FrameworkElement, (sender as FrameworkElement).ToolTip, TimeSpan.FromSeconds(2), ErrorTipPositions.CenterBottom);
            }
        }

        /// <summary>
        /// 第一个引导按钮--编辑按钮，实现编辑功能
        /// </summary>
        private void EditPhotoButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            BuildPhotoEditControl();
        }

        /// <summary>
        /// Creates and shows the edit overlay only if none is open, so repeated clicks do nothing.
        /// Construction errors are swallowed, and the click then has no visible effect.
        /// </summary>
        public void BuildPhotoEditControl()
        {
            if (null == m_EditControl)
            {
                try
                {
                    m_EditControl = new PhotoEditControl();
                    m_EditControl.Tag = MainWindowControlType.Edit;
                    AddControl(m_EditControl);
                    m_EditControl.RemoveControl += new RoutedEventHandler(RemoveControl);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// 第三个引导按钮--个性化按钮
        /// </summary>
        private void PersonalityPhotoButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same lazy pattern as the edit control: a second click while the overlay is open does
            // nothing.
            if (null == m_PersonalityControl)
            {
                m_PersonalityControl = new PhotoPersonalityControl();
                m_PersonalityControl.Tag = MainWindowControlType.Personality;
                AddControl(m_PersonalityControl);
                m_PersonalityControl.RemoveControl += new RoutedEventHandler(RemoveControl);
            }
        }

        /// <summary>
        /// Spans three columns and four rows of LayoutRoot so the overlay covers the main grid. It
        /// is added last, so at equal ZIndex WPF draws it above earlier children. Focus is then
        /// moved into it.
        /// </summary>
        public void AddControl(ContentControl contentcontrol)
        {
            Grid.SetColumnSpan(contentcontrol, 3);
            Grid.SetRowSpan(contentcontrol, 4);
            this.LayoutRoot.Children.Add(contentcontrol);
            contentcontrol.Focus();
        }

        //移除编辑控件，并销毁控件
        private void RemoveControl(object sender, RoutedEventArgs e)
        {
            // Handler for every overlay's RemoveControl event, and also called directly by
            // GiveUpPrintButton_Click. The sender must be a PhotoControlBase whose Tag is a
            // MainWindowControlType; each creation path in this class sets that Tag.
            PhotoControlBase basecontrol = sender as PhotoControlBase;

            this.LayoutRoot.Children.Remove(basecontrol);

            switch ((MainWindowControlType)basecontrol.Tag)
            {
                case MainWindowControlType.Print:
                    {
                        if (null != m_PrintControl)
                        {
                            // The print control's info is cleared before the field is dropped, so
                            // the next print action starts from a new control.
                            m_PrintControl.ClearALLPrintInfo();
                        }
                        m_PrintControl = null;
                        break;
                    }
                case MainWindowControlType.Edit:
                    {
                        m_EditControl = null;
                        break;
                    }
                case MainWindowControlType.Personality:
                    {
                        m_PersonalityControl = null;
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Asks for confirmation with the second button, Cancel, focused by default. Only an OK
        /// answer removes the print overlay, through the same RemoveControl path as its own close
        /// event.
        /// </summary>
        private void GiveUpPrintButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != m_PrintControl)
            {
                MsgBoxWindow win = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_Print_GiveupAddPhoto_Title"),
                    PhoebeGlobalUtil.GetStringByID("SID_Print_GiveupAddPhoto_Des"), "", "",
                    PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                win.Owner = System.Windows.Application.Current.MainWindow;
                win.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                win.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_TWO);
                if (true == win.ShowMsgBox(true))
                {
                    RemoveControl(m_PrintControl, new RoutedEventArgs());
                }
            }
        }

        /// <summary>
        /// Adds basket photos to the open print project at the basket's current PrintPhotoSize. The
        /// method does nothing when no print control is open.
        /// </summary>
        private void PrintAddButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != m_PrintControl)
            {
                PhotoSize size = FManagerDatas.s_PhotosBasketDataSource.PrintPhotoSize;

               System.Collections.ArrayList PrintPhotoList = FManagerDatas.s_PhotosBasketDataSource.GetPrintAddPhotos();
                // A null list from GetPrintAddPhotos ends the click silently, with no tip and no
                // StartPrint message.
                if (null == PrintPhotoList)
                {
                    return;
                }

                Analysis.UniqueInstance.PostUserMessage(PostMessageType.StartPrint);
                System.Collections.Generic.List<BasketPhoto> UnprintablePhotos = IsAllFormatMatch(PrintPhotoList);
                if (null != UnprintablePhotos)
                {
                    FormatNotMatchWindow win = new FormatNotMatchWindow(UnprintablePhotos);
                    win.Owner = Application.Current.MainWindow;
                    PhoebeGlobalUtil.AdjustWindowStartUpLocation(win);
                    win.ShowWindowAnimation();
                    try
                    {
                        if (!(bool)win.ShowDialog())
                        {
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    DeleteFormatNotMatchPhoto(PrintPhotoList);
                }

                // An empty list is still accepted when the project already holds photos of some
                // other size. For example, removing every photo of the current size still leaves a
                // valid project. The no-photo tip appears only when nothing would remain.
                if (0 == PrintPhotoList.Count && !m_PrintControl.HasPhotosExceptThisSize(size))
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Print_NoPhoto_ErrorTip"), sender as FrameworkElement, (sender as FrameworkElement).ToolTip, TimeSpan.FromSeconds(2), ErrorTipPositions.CenterBottom);
                    return;
                }

                m_PrintControl.StartEditbyAddPhotos(PrintPhotoList, size);
            }
        }

        /// <summary>
        /// Clears the print-project list selection, then shows the project with id sId through
        /// MyAlbumsAssistant as a PRINTPROJECT album.
        /// </summary>
        private void SetPrintProjectFocus(string sId)
        {
            GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.UnselectAll();
            MyAlbumsAssistant.UniqueInstance.SetIDInPhotoShow(sId, AlbumType.PRINTPROJECT);
        }

        /// <summary>
        /// Opens a saved print project for editing. Setup matches the print button's lazy creation;
        /// a null projectXML is ignored.
        /// </summary>
        public void StartPrintProjectEdit(PrintProjectXML projectXML)
        {
            if (null != projectXML)
            {
                if (null == m_PrintControl)
                {
                    m_PrintControl = new PhotoPrintControl();
                    m_PrintControl.Tag = MainWindowControlType.Print;
                    AddControl(m_PrintControl);
                    m_PrintControl.RemoveControl += new RoutedEventHandler(RemoveControl);
                    m_PrintControl.ChangBasketPrintState += new PhotoPrintControl.ChangBasketPrintStateDelegate(ChangBasketPrintState);
                    m_PrintControl.SetPrintProjectFocus += new PhotoPrintControl.SetPrintProjectFocusDelegate(SetPrintProjectFocus);
                    m_PrintControl.m_CloseButtonDelegate = ProcessCloseButtonClick;
                    m_PrintControl.m_MaxButtonDelegate = ProcessMaxButtonClick;
                    m_PrintControl.m_MinButtonDelegate = ProcessMinButtonClick;
                    FManagerDatas.s_PhotosBasketDataSource.m_NormalBasketState = FManagerDatas.s_PhotosBasketDataSource.ExpandState;
                }
                m_PrintControl.StartEditbyEditProject(projectXML);
            }
        }

        /// <summary>
        /// Removes entries whose extension is not png, gif, jpe, jpeg, jpg, jfif or bmp. The loop
        /// runs from the end, so each removal only shifts items that were already visited. Matching
        /// is case-sensitive, so ".JPG" is removed. Entries that are neither BasketPhoto nor
        /// RightShowPhoto are kept.
        /// </summary>
        public void DeleteFormatNotMatchPhoto(System.Collections.ArrayList PrintPhotoList)
        {
            if (null != PrintPhotoList && PrintPhotoList.Count > 0)
            {
                for (int i = PrintPhotoList.Count - 1; i >= 0; i--)
                {
                    BasketPhoto photo = PrintPhotoList[i] as BasketPhoto;
                    if (null != photo)
                    {
                        if (photo.PhotoProperty.FileExt != ".png"
                            && photo.PhotoProperty.FileExt != ".gif"
                            && photo.PhotoProperty.FileExt != ".jpe"
                            && photo.PhotoProperty.FileExt != ".jpeg"
                            && photo.PhotoProperty.FileExt != ".jpg"
                            && photo.PhotoProperty.FileExt != ".jfif"
                            && photo.PhotoProperty.FileExt != ".bmp")
                        {
                            PrintPhotoList.Remove(photo);
                        }
                    }
                    else
                    {
                        RightShowPhoto DisplayPhoto = PrintPhotoList[i] as RightShowPhoto;
                        if (null != DisplayPhoto && (DisplayPhoto.PhotoProperty.FileExt != ".png"
                            && DisplayPhoto.PhotoProperty.FileExt != ".gif"
                            && DisplayPhoto.PhotoProperty.FileExt != ".jpe"
                            && DisplayPhoto.PhotoProperty.FileExt != ".jpeg"
                            && DisplayPhoto.PhotoProperty.FileExt != ".jpg"
                            && DisplayPhoto.PhotoProperty.FileExt != ".jfif"
                            && DisplayPhoto.PhotoProperty.FileExt != ".bmp"))
                        {
                            PrintPhotoList.Remove(DisplayPhoto);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entries with an unsupported extension, or null when the list is null, empty
        /// or fully printable. The first element's type decides which loop runs. RightShowPhoto
        /// entries are wrapped in new BasketPhoto objects so the dialog receives one type. Example:
        /// a.jpg, b.tif and c.PNG give a list of b.tif and c.PNG, because the check is
        /// case-sensitive.
        /// </summary>
        public System.Collections.Generic.List<BasketPhoto> IsAllFormatMatch(System.Collections.ArrayList PrintPhotoList)
        {
            System.Collections.Generic.List<BasketPhoto> UnmatchPhotos = null;
            if (null != PrintPhotoList && PrintPhotoList.Count > 0)
            {
                if (PrintPhotoList[0] is BasketPhoto)
                {
                    foreach (BasketPhoto BasketData in PrintPhotoList)
                    {
                        if (BasketData.PhotoProperty.FileExt != ".png"
                            && BasketData.PhotoProperty.FileExt != ".gif"
                            && BasketData.PhotoProperty.FileExt != ".jpe"
                            && BasketData.PhotoProperty.FileExt != ".jpeg"
                            && BasketData.PhotoProperty.FileExt != ".jpg"
                            && BasketData.PhotoProperty.FileExt != ".jfif"
                            && BasketData.PhotoProperty.FileExt != ".bmp")
                        {
                            if (null == UnmatchPhotos)
                            {
                                UnmatchPhotos = new System.Collections.Generic.List<BasketPhoto>();
                            }
                            UnmatchPhotos.Add(BasketData);
                        }
                    }
                }
                else if (PrintPhotoList[0] is RightShowPhoto)
                {
                    foreach (RightShowPhoto DisplayPhoto in PrintPhotoList)
                    {
                        if (DisplayPhoto.PhotoProperty.FileExt != ".png"
                            && DisplayPhoto.PhotoProperty.FileExt != ".gif"
                            && DisplayPhoto.PhotoProperty.FileExt != ".jpe"
                            && DisplayPhoto.PhotoProperty.FileExt != ".jpeg"
                            && DisplayPhoto.PhotoProperty.FileExt != ".jpg"
                            && DisplayPhoto.PhotoProperty.FileExt != ".jfif"
                            && DisplayPhoto.PhotoProperty.FileExt != ".bmp")
                        {                            
                            if (null == UnmatchPhotos)
                            {
                                UnmatchPhotos = new System.Collections.Generic.List<BasketPhoto>();

                            }
                            UnmatchPhotos.Add(new BasketPhoto(DisplayPhoto.PhotoProperty));
                        }
                    }
                }
            }
            return UnmatchPhotos;
        }

        #endregion

        #region Init Interface

        private void InitLeft()
        {
            // The basket collection comes from the PhotosBasketList ObjectDataProvider resource.
            // It must be set first, since the binding and event hook below and the print handlers
            // all use it.
            FManagerDatas.s_PhotosBasketDataSource = (Application.Current.Resources["PhotosBasketList"] as ObjectDataProvider).ObjectInstance as PhotosBasketCollection;

            PART_PhotosBasketButton.DataContext = FManagerDatas.s_PhotosBasketDataSource;
            // PhotosData_CollectionChanged runs on every add, remove or reset of the basket's
            // photos.
            FManagerDatas.s_PhotosBasketDataSource.PhotosData.CollectionChanged += new NotifyCollectionChangedEventHandler(PhotosData_CollectionChanged);

            // The global managers are created before the remaining init steps run.
            InitManageObject();
            RegisterEventForControls();
            InitGlobalControl();
            InitDataSouceAndXMLManage();

            // Routes drags from outside the app into the photo list view to ProcessDragFromOut
            // before its silent callback is set up.
            NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.m_DragFromOutDelegate = ProcessDragFromOut;
            NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InitSilentCallback();
        }

        /// <summary>
        /// Switches local folders between the flat list (Parallel) and the tree (any other value).
        /// It keeps the list and tree visibility, the header toggle button, the folder manager's
        /// panel mode, the saved LocalShowType option and the left selection in step. The header
        /// buttons are null-checked because the header may not have built them yet.
        /// </summary>
        public void TreeParallelChange(LocalShowTypes type)
        {
            LocalAlbumFirstLevelHeaderButton pLocalAlbumHeader = PART_MyAlbumsControl.PART_LocalAlbum.Header as LocalAlbumFirstLevelHeaderButton;

            //平行地图正视
            if (type == LocalShowTypes.Parallel)
            {
                PART_MyAlbumsControl.LocalFolderListBox.Visibility = Visibility.Visible;
                PART_MyAlbumsControl.LocalFolderTreeView.Visibility = Visibility.Collapsed;
                GlobalManager.g_LocalFolderManage.SetPanel(true);
                OptionsManager.LocalShowType = LocalShowTypes.Parallel;

                if (null != pLocalAlbumHeader && null != pLocalAlbumHeader.m_ParallelStyleButton)
                {
                    pLocalAlbumHeader.m_ParallelStyleButton.IsChecked = true;
                }

                UpdateLeftSelected(LocalShowTypes.Parallel);
            }
            else
            {
                if (null != pLocalAlbumHeader && null != pLocalAlbumHeader.m_TreeStyleButton)
                {
                    pLocalAlbumHeader.m_TreeStyleButton.IsChecked = true;
                }

                PART_MyAlbumsControl.LocalFolderListBox.Visibility = Visibility.Collapsed;
                PART_MyAlbumsControl.LocalFolderTreeView.Visibility = Visibility.Visible;
                GlobalManager.g_LocalFolderManage.SetPanel(false);
                OptionsManager.LocalShowType = LocalShowTypes.Tree;
                UpdateLeftSelected(LocalShowTypes.Tree);
            }
        }       

        /// <summary>
        /// Sets the mini transfer controls to download and upload, and creates the big-photo
        /// animation over RightDisplayPhotoControl. It reaches the controls through
        /// GlobalManager.g_MainWindow, so that reference must already be set.
        /// </summary>
        void InitGlobalControl()
        {
            GlobalManager.g_MainWindow.PART_Download_MiniControl.SetTranType(TranType.Download);
            GlobalManager.g_MainWindow.PART_Upload_MiniControl.SetTranType(TranType.Upload);

            GlobalManager.g_ShowBigPhotoGridAnimation = new NEAnimation(RightDisplayPhotoControl);
        }

        void InitManageObject()
        {
            GlobalManager.g_NetAlbumManage = new NetAlbumManage();
            GlobalManager.g_LocalFolderManage = new LocalFolderManage();
            GlobalManager.g_ChoseAlbumManage = new ChoseAlbumManage();
        }

        /// <summary>
        /// Registers one handler, for a left-button release on the new-net-album button.
        /// </summary>
        void RegisterEventForControls()
        {
            this.PART_MyAlbumsControl.PART_NewNetAlbumButton.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(NewNetAlbumButton_PreviewMouseLeftButtonUp);
        }

        #endregion 
    }
}
