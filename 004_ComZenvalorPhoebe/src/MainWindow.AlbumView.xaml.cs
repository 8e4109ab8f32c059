/*
 * Handles the main window's album pane and the tasks around it: tray and menu commands, showing
 * the right-hand photo area for whatever the left album lists select, the password gate for locked
 * albums, in-place editing of album descriptions, and command arguments that ask for an upload or
 * a download. Many paths read or write the shared selection state in FManagerDatas.s_lstPhotosShow
 * (album type, ID, count) and call the per-type album managers held by GlobalManager.
 * UpdateLeftToRigth shows content for a new left selection, while RefreshRight redraws from the
 * stored type and ID. Description editing swaps DescriptionTextBlock for the DescriptionText box
 * and uses the IsKeyReturn flag so that Enter and the focus loss that follows it do not save
 * twice.
 */
namespace Com.Zenvalor.Phoebe
{
    #region Using Directives
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Media;
    using System.Web;
    using System.Windows.Markup;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.IO;
    using System.Diagnostics;
    using System.Management; 
    using Com.Zenvalor.Phoebe.FManager;
    using Com.Zenvalor.Phoebe.Common;
    using Com.Zenvalor.Phoebe.PhoebeGlobal;
    using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
    using Com.Zenvalor.Phoebe.Communication;
    using Com.Zenvalor.Phoebe.ThreadsManager;
    using Com.Zenvalor.Phoebe.PhotoEdit;
    using Com.Zenvalor.Phoebe.PrintPhotoControl;
    #endregion Using Directives
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region Methods

        /// <summary>
        /// 删除传输记录文件
        /// </summary>
        public void DeleteTranJobFile()
        {
            // The path is built by appending the file name directly to the user folder string, so
            // that string has to end with a directory separator. When the folder is empty the path
            // stays empty, and File.Exists returns false for an empty path, so nothing is deleted.
            // Any failure is only logged and never rethrown.
            try
            {
                String filePath = CommonUtil.GetUserFolder();
                if (filePath != string.Empty)
                {
                    filePath += "TranJob.xml";
                }
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("delete tranjob.xml error when normal exist" + ex.Message.ToString(), true);
            }
        }

        /// <summary>
        /// 执行正常退出线程处理
        /// </summary>
        private void ExitThreadProcess()
        {
            // Ends the managed threads. The manager reference is cleared again after the try, so
            // it is null even when ThreadsManageEnd throws, and m_bIsCloseByTranIcon is set either
            // way.
            try
            {
                ThreadsManager.ThreadsManager.ThreadsManageEnd();
                GlobalManager.g_threadsManager = null;
            }
            catch (Exception)
            {
            }
            GlobalManager.g_threadsManager = null;
            m_bIsCloseByTranIcon = true;
        }

        #region Menu click event

        private void MenuItemOpen_Click(object sender, RoutedEventArgs e)
        {
            // Reopens the main window, passing BYICONCLICK as the reason.
            GlobalManager.g_MainWindow.ShowMainWindow(ShowMainWindowEnum.BYICONCLICK);
        }

        private void MenuItemLogin_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when already logged in; otherwise brings this window to the front
            // before LoginAssistant.DoLogin runs.
            if (!AccountInfo.IsLoginIn())
            {
                CommonUtil.BringWindowToTop(this);
                LoginAssistant.DoLogin();
            }
        }

        private void MenuItemSetting_Click(object sender, RoutedEventArgs e)
        {
            // The static flag allows only one options window between this handler and
            // ProcessSetOptionsButtonClick. It is set before the window is created, and while it
            // stays true every further request returns at once.
            if (GlobalData.s_bIsOptionsSetWinExists)
            {
                return;
            }
            GlobalData.s_bIsOptionsSetWinExists = true;

            SetOptionsWindow optionsSetDlg = new SetOptionsWindow();
            // The main window becomes the owner only while it is visible, so when the main window
            // is hidden the options window stands alone and, with ShowInTaskbar set, still gets
            // its own taskbar entry. Unlike ProcessSetOptionsButtonClick, this opens the window
            // modelessly with Show.
            if (this.Visibility == Visibility.Visible)
            {
                optionsSetDlg.Owner = this;
            }
            optionsSetDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            optionsSetDlg.ShowInTaskbar = true;
            optionsSetDlg.Icon = this.Icon;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(optionsSetDlg);

            optionsSetDlg.ShowWindowAnimation();
            optionsSetDlg.Show();
        }

        private void MeMenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            ShowAbout();
        }
        #endregion

        private void ShowAbout()
        {
            // Uses the same single-instance guard as the options window, with s_bIsAboutWinExists.
            // The about window has no owner and is kept Topmost instead.
            if (GlobalData.s_bIsAboutWinExists)
            {
                return;
            }
            GlobalData.s_bIsAboutWinExists = true;

            AboutWindow aboutDlg = new AboutWindow();
            aboutDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            aboutDlg.ShowWindowAnimation();
            aboutDlg.Topmost = true;
            aboutDlg.Show();
        }

        /// <summary>
        /// Shows on the right the contents of the item picked in one of the left album lists. A
        /// selection of more than one item is ignored, and only selectedItems[0] is read, cast to
        /// the class that matches type. Before dispatching, the method records type as the
        /// button-enable state and as the remembered default album type. It hides the lock-password
        /// panel with its storyboard when the new type is not a locked album and the panel is
        /// visible. It hides the print-project bar for any type other than a print project.
        /// </summary>
        public void UpdateLeftToRigth(System.Collections.IList selectedItems, AlbumType type)
        {
            if (selectedItems.Count > 1)
            {
                return;
            }
            AlbumTypeToButtonIsEnable = type;
            if (type != AlbumType.LockAlbum && this.PhotoViewEncrypt_EnterGrid.Visibility == Visibility.Visible)
            {
                GlobalManager.g_MainWindow.ShowImageTitleInfo = ShowImageTitleInfoEnum.Normal;
                PhotoViewEncrypt_EnterGrid.BeginStoryboard(m_SB_HideLockPanel);
            }
            if (type != AlbumType.PRINTPROJECT)
            {
                PrintProjectManager.HidePrintProjectInfoBar();
            }
            OptionsManager.DefaultSelectAlbum_AlbumType = type;
            // Only the NetAlbum and Local cases write the album type into s_lstPhotosShow here.
            // Types with no case still update the stored defaults but show nothing.
            switch (type)
            {
                case AlbumType.NetAlbum:
                    FManagerDatas.s_lstPhotosShow.AlbumType = type;
                    MyAlbumsAssistant.UniqueInstance.UpdateNetImageToRight(selectedItems[0] as NetAlbumDataInfo);
                    break;
                case AlbumType.Local:
                    FManagerDatas.s_lstPhotosShow.AlbumType = type;
                    // For local folders the list index is remembered as the default selection, and
                    // the folder GUID is cleared.
                    OptionsManager.DefaultSelectAlbum_Index = PART_MyAlbumsControl.LocalFolderListBox.SelectedIndex;
                    OptionsManager.DefaultSelectAlbum_FolderGuid = "";
                    // A locked folder's photos are not shown: the right area is cleared and
                    // nothing is loaded.
                    if ((selectedItems[0] as LocalFolderDataInfo).IsLocked)
                    {
                        GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(false));
                        break;
                    }
                    MyAlbumsAssistant.UniqueInstance.UpdateLocalImageToRight(selectedItems[0] as LocalFolderDataInfo);
                    break;
                case AlbumType.LockAlbum:
                    MyAlbumsAssistant.UniqueInstance.UpdateLockAlbumImageToRight(selectedItems[0] as LockedAlbumData);
                    break;
                case AlbumType.PRINTPROJECT:
                    PrintProjectManager.ShowToRight(selectedItems[0] as PrintProject, GetPrintProjectStateOpType.Not_Change);
                    break;
                case AlbumType.ChoseAlbum:
                    GlobalManager.g_ChoseAlbumManage.UpdateImageToRight(selectedItems[0] as ChoseAlbumDataInfo);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Redraws the right area from the stored s_lstPhotosShow type and ID rather than from the
        /// left selection. Print projects and locked albums are the exception: they read the
        /// current list selection and do nothing when it is empty. Net and local views clear the
        /// photo area first, and the net album ID string is converted to a long, so "1024" becomes
        /// 1024. Chosen albums and other types are left unchanged.
        /// </summary>
        public void RefreshRight()
        {
            String id = FManagerDatas.s_lstPhotosShow.ID;
            AlbumType type = FManagerDatas.s_lstPhotosShow.AlbumType;
            switch (type)
            {
                case AlbumType.NetAlbum:
                    GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(false));
                    GlobalManager.g_NetAlbumManage.ShowNetAlbumOnRight(PhoebeGlobalUtil.StringToLong(id));
                    break;

                case AlbumType.Local:
                    GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(false));
                    MyAlbumsAssistant.UniqueInstance.UpdateLocalImageToRight(id);
                    break;

                case AlbumType.PRINTPROJECT:

                    if (PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems.Count > 0)
                    {
                        PrintProject prn = PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems[0] as PrintProject;
                        if (prn != null)
                        {
                            PrintProjectManager.ShowToRight(prn, GetPrintProjectStateOpType.Not_Change);
                        }
                    }
                    break;

                case AlbumType.LockAlbum:
                    if (PART_MyAlbumsControl.LockedAlbumListBox.SelectedItem != null)
                    {
                        GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(false));
                        MyAlbumsAssistant.UniqueInstance.UpdateLockAlbumImageToRight(PART_MyAlbumsControl.LockedAlbumListBox.SelectedItem as LockedAlbumData);
                    }
                    break;

                case AlbumType.ChoseAlbum:
                    break;
                default:
                    break;

            }
        }
        /// <summary>
        /// Deselects by clearing IsSelected on the data object bound to the tree's selected item,
        /// not by walking containers. Nothing happens when no item is selected.
        /// </summary>
        public void TreeView_DeselectAll(ItemContainerGenerator container)
        {
            LocalTreeViewData localTreeViewData = PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem as LocalTreeViewData;
            if (localTreeViewData != null)
            {
                localTreeViewData.IsSelected = false;
            }
        }
        /// <summary>
        /// Searches a tree one level at a time for the item whose LocalTreeViewData.FolderGuid
        /// equals id. The direct children are checked first; the first match is selected and true
        /// is returned. Otherwise every child is expanded, so that its own containers can be
        /// generated, and then searched recursively. Each loop stops at the first index that yields
        /// no TreeViewItem container.
        /// </summary>
        private bool ChoseTreeViewItem(ItemContainerGenerator container, string id)
        {
            TreeViewItem item;

            int i = 0;
            while ((item = container.ContainerFromIndex(i++) as TreeViewItem) != null)
            {
                if ((item.Header as LocalTreeViewData).FolderGuid == id.ToString())
                {
                    item.IsSelected = true;

                    return true;
                }
            }

            i = 0;
            while ((item = container.ContainerFromIndex(i++) as TreeViewItem) != null)
            {
                item.IsExpanded = true;
                ChoseTreeViewItem(item.ItemContainerGenerator, id);
            }
            return false;
        }

        private void PhotoViewUnlock_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TryUnlock();
        }

        private void PhotoViewEncrypt_Password_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                TryUnlock();
            }
        }

        /// <summary>
        /// Checks the typed password against the stored album password, and ignores an empty box.
        /// The typed text is passed through StringEncryptHelper.StringEncrypt with itself as the
        /// key, and the result is compared as a string with LockAlbumOperations.GetAlbumPassword. A
        /// mismatch shows the wrong-password tip and leaves the typed text in place.
        /// </summary>
        private void TryUnlock()
        {
            string password = PhotoViewEncrypt_Password.Password;
            if (string.IsNullOrEmpty(password))
            {
                return;
            }
            string key = password;

             password = StringEncryptHelper.StringEncrypt(password, key);
            string albumPassword = LockAlbumOperations.GetAlbumPassword();
            if (password != albumPassword)
            {
                PhotoViewEncrypt_WrongTip.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            // On success the box is emptied and the tip hidden before the panel is animated away,
            // so the panel starts blank the next time it appears.
            PhotoViewEncrypt_Password.Password = "";
            PhotoViewEncrypt_WrongTip.Visibility = System.Windows.Visibility.Collapsed;

            #region Move To Locked Album

            PhotoViewEncrypt_EnterGrid.BeginStoryboard(m_SB_HideLockPanel);
            GlobalManager.g_MainWindow.ShowImageTitleInfo = ShowImageTitleInfoEnum.Normal;
            GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCKALBUM;
            // If the check box is ticked and at least one locked album exists, all locked albums
            // are unlocked. The first album's ID is read before UnlockAllAlbum runs, and that ID
            // is then selected through the local folder manager. The check box is reset and the
            // locked-album expander collapsed.
            if (PhotoViewEncrypt_Check.IsChecked == true && FManagerDatas.s_LockedAlbumDataList.Data.Count>0)
            {
                PhotoViewEncrypt_Check.IsChecked = false;
                string selectID = FManagerDatas.s_LockedAlbumDataList.Data[0].ID;
                LockAlbumOperations.UnlockAllAlbum();
                GlobalManager.g_LocalFolderManage.SelectedAlbumItem(selectID);
                HideLockedAlbumGrid();
                return;
            }
            // Otherwise the locked-album list is expanded and shown, and its first entry is
            // selected if there is one.
            PART_MyAlbumsControl.PART_EncryptAlbum.IsExpanded = true;
            PART_MyAlbumsControl.LockedAlbumListBox.Visibility = Visibility.Visible;
            if (PART_MyAlbumsControl.LockedAlbumListBox.Items.Count > 0)
            {
                PART_MyAlbumsControl.LockedAlbumListBox.SelectedIndex = 0;
            }
            #endregion Move To Locked Album
        }

        public void HideLockedAlbumGrid()
        {
            PART_MyAlbumsControl.PART_EncryptAlbum.IsExpanded = false;
        }

        /// <summary>
        /// Storyboard completion handler: collapses the password grid once the animation ends and
        /// resets the image title to Normal.
        /// </summary>
        public void sb_unlock_Completed(object sender, EventArgs e)
        {
            PhotoViewEncrypt_EnterGrid.Visibility = Visibility.Collapsed;
            GlobalManager.g_MainWindow.ShowImageTitleInfo = ShowImageTitleInfoEnum.Normal;
        }

        private void PhotoViewEncrypt_Password_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Hides the wrong-password tip as soon as the password box gets focus again.
            PhotoViewEncrypt_WrongTip.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 选项按钮响应
        /// </summary>
        public void ProcessSetOptionsButtonClick()
        {
            // Modal counterpart of MenuItemSetting_Click. It shares the s_bIsOptionsSetWinExists
            // guard, always sets this window as owner, and blocks in ShowDialog until the options
            // window closes.
            if (GlobalData.s_bIsOptionsSetWinExists)
            {
                return;
            }
            GlobalData.s_bIsOptionsSetWinExists = true;


            SetOptionsWindow optionsDlg = new SetOptionsWindow();
            optionsDlg.Owner = this;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(optionsDlg);
            optionsDlg.ShowWindowAnimation();
            optionsDlg.ShowDialog();


        }

        #region RightAlbumDescription KeyUp Mouse Click

        /// <summary>
        /// DescriptionTextBlock_MouseLeftButtonDown
        /// </summary>
        private void DescriptionTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Switches from display to edit: the text block is hidden and made hit-test invisible,
            // and the text box is shown and focused. When the block holds the localized
            // placeholder, the box starts empty; a real description whose text equals the
            // placeholder therefore also starts empty.
            GlobalManager.g_MainWindow.DescriptionTextBlock.Visibility = Visibility.Collapsed;
            GlobalManager.g_MainWindow.DescriptionTextBlock.IsHitTestVisible = false;
            DescriptionText.Visibility = Visibility.Visible;
            DescriptionText.Focus();
            if (GlobalManager.g_MainWindow.DescriptionTextBlock.Text == PhoebeGlobalUtil.GetStringByID("SID_MW_ClickToAddDescription"))
            {
                DescriptionText.Text = "";
            }
            else
            {
                DescriptionText.Text = DescriptionTextBlock.Text;
            }
        }

        /// <summary>
        /// DescriptionText_KeyUp
        /// </summary>
        private void DescriptionText_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter commits through AddDesriptionProcess and then sets IsKeyReturn, because
            // committing collapses the box and the LostFocus that follows must not commit again.
            // The flag is cleared first on every key release, so only an Enter release leaves it
            // set. Releasing either Ctrl key clears IsCtrlKeyPress.
            TextBox textBox = sender as TextBox;
            IsKeyReturn = false;

            if (e.Key == Key.Return)
            {
                this.AddDesriptionProcess(textBox);
                IsKeyReturn = true;
            }
            else if (e.Key == Key.RightCtrl || e.Key == Key.LeftCtrl)
            {
                IsCtrlKeyPress = false;
            }
        }

        void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // When the photo viewer is visible it handles the key first, and if it marks the event
            // handled nothing else runs. Keys pressed with any modifier are left alone.
            if (GlobalManager.g_MainWindow.RightDisplayPhotoControl.Visibility == Visibility.Visible)
            {
                GlobalManager.g_MainWindow.RightDisplayPhotoControl.DisplayPhotoControl_PreviewKeyDown(sender, e);
            }
            if (e.Handled)
            {
                return;
            }
            if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            {
                return;
            }
            switch (e.Key)
            {
                // Escape is always marked handled here. When the print control is visible, its
                // back button's Click event is raised through HackCallEvent, as if the button were
                // pressed.
                case Key.Escape:
                    {
                        if (m_PrintControl != null && m_PrintControl.Visibility == Visibility.Visible)
                        {
                            PhoebeGloablUIUtil.HackCallEvent(m_PrintControl.PrintWinBackBtn, "Click", EventArgs.Empty);
                        }
                        e.Handled = true;
                        break;
                    }
            }
        }
        /// <summary>
        /// DescriptionText_LostFocus
        /// </summary>
        private void DescriptionText_LostFocus(object sender, RoutedEventArgs e)
        {
            // A focus loss while the mouse pointer is still inside the text box's bounds is
            // ignored, which leaves the box in edit mode. If the focus loss follows an Enter
            // commit, the flag is consumed and nothing is saved a second time.
            Rect rect = VisualTreeHelper.GetDescendantBounds(DescriptionText);
            Point pos = Mouse.GetPosition(DescriptionText);
            TextBox textBox = sender as TextBox;
            if (rect.Contains(pos))
            {
                return;
            }
            if (IsKeyReturn)//如果是键盘的Enter触发，那么不执行
            {
                IsKeyReturn = false;
                return;
            }
            this.AddDesriptionProcess(textBox);
            e.Handled = true;
        }

        /// <summary>
        /// DescriptionText_GotFocus
        /// </summary>
        private void DescriptionText_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears any Enter flag left over from an earlier edit, so the next focus loss can
            // commit.
            IsKeyReturn = false;
        }

        /// <summary>
        /// Process add albums description
        /// </summary>
        private void AddDesriptionProcess(TextBox textBox)
        {
            // Always restores the description text block, then saves according to the type of the
            // album shown on the right. For types not listed below the text is not saved and the
            // box stays visible.
            GlobalManager.g_MainWindow.DescriptionTextBlock.IsHitTestVisible = true;
            GlobalManager.g_MainWindow.DescriptionTextBlock.Visibility = Visibility.Visible;
            // Net album: when the selected ID is above zero, the description is sent through the
            // net album manager. If that album is synced to a local folder or a chosen album, the
            // description attribute stored for the net album is copied into that folder's or
            // chosen album's XML attribute; the box text itself is not what gets copied. This
            // branch does not call ShowAlbumDescription.
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                textBox.Visibility = Visibility.Collapsed;
                long albumID = GlobalManager.g_NetAlbumManage.SelectedAlbumID;
                if (albumID > 0)
                {
                    GlobalManager.g_NetAlbumManage.ModifyAlbumDesc(albumID, textBox.Text, ModifyAlbumDescEnum.NoramlModify);
                    String localFolderGuid = "";
                    String choseAlbumGuid = "";
                    NetSynTo syncState = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(albumID, out localFolderGuid, out choseAlbumGuid);
                    if (syncState == NetSynTo.LOCAL)
                    {
                        if (!string.IsNullOrEmpty(localFolderGuid))
                        {
                            LocalFolderDataOperations.ModifyFolderNodeAttribute(localFolderGuid,
                                XmlConstStringDefine.sLocal_FolderElement_DescAttribute,
                                NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID,

                        XmlConstStringDefine.sNet_AlbumElement_DescAttribute));
                        }
                    }
                    else if (syncState == NetSynTo.CHOOSED)
                    {
                        ChoseAlbumDataOperations.ModifyChoseAlbumNodeAttribute(
                            choseAlbumGuid,
                            XmlConstStringDefine.sNet_AlbumElement_DescAttribute,
                            NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID,
                            XmlConstStringDefine.sNet_AlbumElement_DescAttribute));
                    }
                }

            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.ChoseAlbum)
            {
                // Chosen album: the text is shown and stored in the chosen album's XML first. When
                // the chosen album's stored album ID parses to a value above zero, the text is
                // also sent with SynModify to the linked net album.
                textBox.Visibility = Visibility.Collapsed;
                this.ShowAlbumDescription(textBox.Text);
                String choseAlbumGuid = GlobalManager.g_ChoseAlbumManage.GetSelectedChoseGuid();
                if (!string.IsNullOrEmpty(choseAlbumGuid))
                {
                    ChoseAlbumDataOperations.ModifyChoseAlbumNodeAttribute(choseAlbumGuid,
                        XmlConstStringDefine.sNet_AlbumElement_DescAttribute, textBox.Text);
                    long albumID = PhoebeGlobalUtil.StringToLong(
                          ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(choseAlbumGuid,
                          XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute));
                    if (albumID > 0)//如果是联网相册添加描述，那么首先，与网络上相应的相册进行同步
                    {
                        NetAlbumNormalHelper.UniqueInstance.ModifyAlbumDesc(albumID,
                        textBox.Text, ModifyAlbumDescEnum.SynModify);
                    }
                }
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local)
            {
                textBox.Visibility = Visibility.Collapsed;
                String localFolderGuid = GlobalManager.g_LocalFolderManage.GetSelectedFolderGuid();
                if (!string.IsNullOrEmpty(localFolderGuid))
                {
                    // Local folder: when the sync state is unknown or not synced and the user is
                    // logged in, the text goes only to the net album found for the folder, and
                    // only if that ID is above zero. In that case the text block and the folder
                    // XML are not updated. In any other state, or when logged out, the text is
                    // shown and written to the folder XML.
                    long albumID = 0;
                    int syncState = LocalFolderDataOperations.GetFolderToAlbumSynState(localFolderGuid, out albumID);
                    if ((syncState == LocalFolderDataOperations.s_FolderToAlbumSynState_Unknown ||
                           syncState == LocalFolderDataOperations.s_FolderToAlbumSynState_NotSyn) &&
                           AccountInfo.IsLoginIn())//与网络上的相册做同步
                    {
                        if (albumID > 0)
                        {
                            NetAlbumNormalHelper.UniqueInstance.ModifyAlbumDesc(albumID,
                                textBox.Text,
                                ModifyAlbumDescEnum.NoramlModify);
                        }
                    }
                    else//与本地的文件夹同步
                    {
                        this.ShowAlbumDescription(textBox.Text);
                        LocalFolderDataOperations.ModifyFolderNodeAttribute(localFolderGuid,
                            XmlConstStringDefine.sLocal_FolderElement_DescAttribute, textBox.Text);
                    }
                }
            }

            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.LockAlbum)
            {
                // Locked album: the description is written as a local folder node attribute keyed
                // by the locked album's ID, then shown. If there is no list or no selected album,
                // nothing is saved.
                textBox.Visibility = Visibility.Collapsed;
                ListBox lockedAlbumListBox = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LockedAlbumListBox;
                if (lockedAlbumListBox == null)
                {
                    return;
                }

                LockedAlbumData album = lockedAlbumListBox.SelectedItem as LockedAlbumData;

                if (album == null)
                {
                    return;
                }
                string albumsGuid = album.ID;
                LocalFolderDataOperations.ModifyFolderNodeAttribute(albumsGuid,
                    XmlConstStringDefine.sLocal_FolderElement_DescAttribute, textBox.Text);
                this.ShowAlbumDescription(textBox.Text);
            }
        }

        /// <summary>
        /// Show photo album description
        /// </summary>
        public void ShowAlbumDescription(string desc)
        {
            // Sets the text block and its ToolTip content together; null or empty text shows the
            // localized placeholder instead. The block's ToolTip property is expected to hold a
            // ToolTip instance for the cast to work.
            if (GlobalManager.g_MainWindow.DescriptionTextBlock == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(desc))
            {
                string clickaddesc = PhoebeGlobalUtil.GetStringByID("SID_MW_ClickToAddDescription");
                GlobalManager.g_MainWindow.DescriptionTextBlock.Text = clickaddesc;
                (GlobalManager.g_MainWindow.DescriptionTextBlock.ToolTip as ToolTip).Content = clickaddesc;

            }
            else
            {
                GlobalManager.g_MainWindow.DescriptionTextBlock.Text = desc;
                (GlobalManager.g_MainWindow.DescriptionTextBlock.ToolTip as ToolTip).Content = desc;
            }
        }
        #endregion

        /// <summary>
        /// RightDisplayPhotoControl鼠标双击事件，避免左边未选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RightDisplayPhotoControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Moves keyboard focus to the container of the photo list's selected item. When
            // nothing is selected, or no container exists for that item, focus is left alone.
            RightShowPhoto rightShowPhoto = GlobalManager.g_MainWindow.photosItemsControl.SelectedItem as RightShowPhoto;
            if (rightShowPhoto != null)
            {
                ListBoxItem listBoxItem = GlobalManager.g_MainWindow.photosItemsControl.ItemContainerGenerator.ContainerFromItem(rightShowPhoto) as ListBoxItem;
                if (listBoxItem != null)
                {
                    listBoxItem.Focus();
                }
            }
        }

        private void ImportFolderTipHyper_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            LocalFolderManage.DoImportLocalFolder();
        }

        private void RightDisplayPhotoControl_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            GlobalManager.g_MainWindow.RightDisplayPhotoControl.MouseWheelShowPhoto(e);
        }

        private void Border_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A press on this border gives focus to the photo list, so keyboard input goes to it.
            this.photosItemsControl.Focus();
        }

        private void Rectangle_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.photosItemsControl.Focus();
        }

        /// <summary>
        /// Runs a command passed as arguments: args[0] names the command and args[1] carries its
        /// value, so fewer than two entries do nothing. A logged-out user is first asked to log in,
        /// and the command stops when DoLogin returns false. "PhoebeView" uploads the file at
        /// args[1] to the album named after the selected local folder. "PhoebeViewDownLoad" reads
        /// args[1] as a photo ID, so "42" becomes 42, asks for a target folder, and downloads that
        /// photo from the album that holds it. Other command names are ignored.
        /// </summary>
        public void ArgsExecute(string[] args)
        {
            if (args.Length < 2)
            {
                return;
            }

            string[] fileNames = new string[1];
            fileNames[0] = args[1];

            #region 如果未登录，则弹出登录窗口
            if (!AccountInfo.IsLoginIn() && !LoginAssistant.DoLogin())
            {
                return;
            }
            #endregion

            if (args[0] == "PhoebeView")
            {
                NetAlbumUploadHelper.UniqueInstance.UpLoadPhotoToAlbum(
                    GlobalManager.g_LocalFolderManage.GetSelectedFolderName(), fileNames);
            }
            else if (args[0] == "PhoebeViewDownLoad")
            {
                string filePath = NetAlbumDownloadHelper.GetDownloadDialogSelectedPath();
                List<long> photoIDs = new List<long>();
                long photoID = PhoebeGlobalUtil.StringToLong(args[1]);
                // An empty path from the dialog skips the download.
                if (!string.IsNullOrEmpty(filePath))
                {
                    photoIDs.Add(photoID);
                    long albumID = NetAlbumDataOperations.GetAlbumIDByPhotoID(photoID);
                    NetAlbumDownloadHelper.UniqueInstance.RightDownloadPhoto(photoIDs, albumID, filePath);
                }
            }
        }

        /// <summary>
        /// 显示照片访问口令框
        /// </summary>
        public void ShowPhotoViewEncrypt()
        {
            #region 右面显示访问口令框

            // Shows the password panel for locked albums. The photo area is cleared in every case,
            // but the rest runs only when at least one locked album exists. Every left list and
            // the tree selection are cleared, the title switches to Encrypt, and the password box
            // gets focus. If the panel is already visible the method stops there, so
            // SB_PhotoViewLock is not restarted; otherwise the panel is shown, the storyboard
            // started, and the empty-folder tip hidden.
            GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(false));

            if (FManagerDatas.s_LockedAlbumDataList.Data.Count > 0)
            {




                PART_MyAlbumsControl.LocalFolderListBox.SelectedItem = null;
                if (PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem != null)
                {
                    TreeView_DeselectAll(PART_MyAlbumsControl.LocalFolderTreeView.ItemContainerGenerator);
                }
                PART_MyAlbumsControl.NetAlbumListBox.SelectedItem = null;
                PART_MyAlbumsControl.LockedAlbumListBox.SelectedItem = null;

                GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(false));

                GlobalManager.g_MainWindow.ShowImageTitleInfo = ShowImageTitleInfoEnum.Encrypt;


                Grid element = PhotoViewEncrypt_EnterGrid;
                Storyboard animation = this.Resources["SB_PhotoViewLock"] as Storyboard;

                PhotoViewEncrypt_Password.Focus();
                if (element.Visibility == Visibility.Visible) return;

                if (element != null && animation != null)
                {
                    element.Visibility = Visibility.Visible;
                    element.BeginStoryboard(animation);

                    if (Part_LocalEmptyTipStackPanel.Visibility == Visibility.Visible)
                        Part_LocalEmptyTipStackPanel.Visibility = Visibility.Collapsed;
                }
            }
            #endregion
        }

        private void ChoseAlbumListBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Delete runs the sixth item (index 5) of the chosen-album context menu by raising its
            // Click event, so this depends on the item order in the ChoseAlbumContextMenu
            // resource.
            if (Key.Delete == e.Key)
            {
                ContextMenu contextMenu = this.Resources["ChoseAlbumContextMenu"] as ContextMenu;
                PhoebeGloablUIUtil.HackCallEvent(contextMenu.Items[5] as MenuItem, "Click", EventArgs.Empty);
            }
        }

        private void Refresh_Hyperlink_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            GlobalManager.g_NetAlbumManage.Refresh();
        }
        #region Slider

        /// <summary>
        /// Slider拖动改进
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void detailSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ((System.Windows.Controls.Slider)sender).Value = Math.Round(e.NewValue, 0);
        }
        #endregion slider

        /// <summary>
        /// 设置本地文件夹缺省选中
        /// </summary>
        public void SetLocalFolderItemDefaultSelected()
        {
            // Selects the first local folder when any exist. When there are none, the shared show
            // state is reset to no album: type NONE, ID "0", count 0, and right area type NONE.
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.Items.Count > 0)
            {
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedIndex = 0;
            }
            else
            {
                FManagerDatas.s_lstPhotosShow.AlbumType = AlbumType.NONE;
                GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.NONE;
                FManagerDatas.s_lstPhotosShow.ID = "0";
                FManagerDatas.s_lstPhotosShow.Count = 0;

            }
        }
        #endregion

        #region Event

        #region Mouse Event

        /// <summary>
        /// 鼠标进入关闭按钮
        /// </summary>
        private void MW_Button_Close_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ProcessCloseButtonMouseEnter(sender);
        }

        /// <summary>
        /// 处理关闭按钮MouseEnter事件
        /// </summary>
        /// <param name="sender"></param>
        public void ProcessCloseButtonMouseEnter(object sender)
        {
            // Picks the close button's tooltip: the back-to-main-window string while the print
            // control is visible, and the close-program string otherwise. sender must be a Button.
            if (m_PrintControl != null && m_PrintControl.Visibility == Visibility.Visible)
            {
                (sender as Button).ToolTip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_BackToMainWindow");
            }
            else
            {
                (sender as Button).ToolTip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_CloseProgram");
            }
        }

        #endregion Mouse Event

        #endregion Event

    }
}
