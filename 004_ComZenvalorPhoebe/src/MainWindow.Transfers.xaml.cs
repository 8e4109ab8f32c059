/*
 * Connects the data objects behind the albums panel to the shared managers, and handles the
 * transfer actions of the main window: login, upload, download, importing files that come from
 * other processes, and the photos basket. The upload and download buttons ask
 * GetSelectedPhotosAuto for their photos. It takes them from the list view selection when the
 * basket is collapsed and from the basket contents when it is expanded. When the basket is
 * collapsed but holds photos, the handlers only open it. UploadAndImportFiles filters the incoming
 * paths, imports the first file's folder on a background thread, and then uploads once the user is
 * logged in. InitDataSouceAndXMLManage fills the FileManager data sources that UpdateLeftSelected
 * and the other handlers later read.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Microsoft.Win32;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.Common;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Looks up named elements inside PART_MyAlbumsControl and hands each one's DataContext to
        /// a singleton. The lookups use "as", so a missing element gives null and the first member
        /// access throws NullReferenceException. The direct casts throw InvalidCastException if a
        /// DataContext has another type. Only the share-album section is guarded, and it is skipped
        /// quietly when its elements are absent.
        /// </summary>
        void InitDataSouceAndXMLManage()
        {
            NEItemSection netAlbumItemsSection = PART_MyAlbumsControl.FindName("PART_NetAlbum") as NEItemSection;
            ListBox localFolderListBox = PART_MyAlbumsControl.FindName("LocalFolderListBox") as ListBox;
            TreeView localFolderTreeView = PART_MyAlbumsControl.FindName("LocalFolderTreeView") as TreeView;
            ListBox printProjectsListBox = PART_MyAlbumsControl.FindName("PrintProjectsListBox") as ListBox;
            NEItemSection lockedAlbumListBox = PART_MyAlbumsControl.FindName("PART_EncryptAlbum") as NEItemSection;
            ImportFolderProgressControl importFolderProgressControl = PART_MyAlbumsControl.FindName("ImportFolderProgControl") as ImportFolderProgressControl;

            FileManager.UniqueInstance.LocalParallelDataSource = (LocalFolderDataSource)localFolderListBox.DataContext;
            // Routes the local folder source's collection-changed callback to
            // LocalFolderDataCollectionChanged in this window.
            FileManager.UniqueInstance.LocalParallelDataSource.m_LocalFolderDataCollectionChanged = new GlobalDelegateWithNoArgs(LocalFolderDataCollectionChanged);

            FileManager.UniqueInstance.LocalTreeViewDataSource = (LocalTreeViewData)localFolderTreeView.DataContext;
            FileManager.UniqueInstance.NetAlbumDataSource = (NetAlbumDataCollection)netAlbumItemsSection.DataContext;

            // The check is on AccountInfo.username, but the value stored is m_sFullusername, so
            // the account name is set only after a login has filled username.
            if (!String.IsNullOrEmpty(AccountInfo.username))
            {
                FileManager.UniqueInstance.NetAlbumDataSource.MyAccountName = AccountInfo.m_sFullusername;
            }

            FManagerDatas.s_LockedAlbumDataList = (LockedAlbumDataList)lockedAlbumListBox.DataContext;
            // The import progress control's DataContext is an ObjectDataProvider, so the progress
            // object is taken from its Data property and not from the provider itself.
            FileManager.UniqueInstance.ImportFolderProgressDataSource = (ImportFolderProgress)((ObjectDataProvider)importFolderProgressControl.DataContext).Data;

            PrintProjectOperationManager.UniqueInstance.printprojectDS = (PrintProjectDataSource)printProjectsListBox.DataContext;

            // Searched on the window itself, not inside PART_MyAlbumsControl.
            NEShareAlbumControl shareAlbumControl = FindName("PART_ShareAlbumControl") as NEShareAlbumControl;
            if (shareAlbumControl != null)
            {
                ListBox friendsOnShareBoardListBox = shareAlbumControl.FindName("PART_NoticeFriendsListBox") as ListBox;
                ListBox subscribePaiPaiListBox = shareAlbumControl.FindName("PART_SubscribePaiPaiListBox") as ListBox;
                if (friendsOnShareBoardListBox != null && subscribePaiPaiListBox != null)
                {
                    FileManager.UniqueInstance.FriendDataSource = friendsOnShareBoardListBox.DataContext as MyFriendsDataSource;
                    FileManager.UniqueInstance.PaipaiSubjectsDataSource = subscribePaiPaiListBox.DataContext as PaipaiSubjectsAreaDataSource;
                    // Runs only after both friend and subject sources are assigned, so Init can
                    // find them on FileManager.
                    PaipaiSubjectDataOperations.UniqueInstance.Init();
                }
            }
        }

        private void LocalFolderDataCollectionChanged()
        {
        }

        private void LoginObbeTiaButton_Click(object sender, MouseButtonEventArgs args)
        {
            LoginObbeTiaButtonClick();
        }

        /// <summary>
        /// Does nothing when already logged in. Otherwise the tray menu's Login item is disabled
        /// for the duration of DoLogin so it can't be started twice, and it is re-enabled only when
        /// login fails. After a successful login the item stays disabled. The item is picked by
        /// casting TranMenuItems.Login to an index, so the menu's item order has to match that
        /// enum.
        /// </summary>
        public void LoginObbeTiaButtonClick()
        {
            if (!AccountInfo.IsLoginIn())
            {
                ContextMenu cm = (ContextMenu)this.FindResource("TrayIconContextMenu");
                if (cm != null)
                {
                    (cm.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = false;
                }
                bool result = LoginAssistant.DoLogin();
                if (!result && cm != null)
                {
                    (cm.Items[(int)TranMenuItems.Login] as MenuItem).IsEnabled = true;
                }
            }
        }

        private void NewNetAlbumButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            Point currentMousePoint = MouseUtilities.GetCurMousePosition();
            GlobalManager.g_NetAlbumManage.NewAlbum(currentMousePoint);
        }

        public void CreateUserInfo()
        {
            string rootDirPath = PhoebeGlobalUtil.GetAppDataPath() + "\\Users";
            try
            {
                PhoebeGlobalUtil.CreateDirectory(rootDirPath);
                string userDirPath = rootDirPath + @"\" + AccountInfo.m_sFullusername;
                PhoebeGlobalUtil.CreateDirectory(userDirPath);
                userDirPath = userDirPath + @"\" + "Caches";
                PhoebeGlobalUtil.CreateDirectory(userDirPath);
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message.ToString(), true);
            }

            // The trailing backslash is part of the path handed over, so the path ends in the
            // user's folder separator.
            NetAlbumDataOperations.SetNetAlbumXMLSavePath(rootDirPath + @"\" + AccountInfo.m_sFullusername + "\\");
            FileManager.UniqueInstance.m_RecoverTranJobDataManager.LoadTranJobDocumentObject(AccountInfo.m_sFullusername);         
            // The user's friends, in the share board's friends list
            FriendAlbumBusinessController.UniqueInstance.InitFriend();
        }

        /// <summary>
        /// 这是一个很单薄的方法！
        /// 绑定左侧树列表与右侧照片列表项与当前文件夹之间的选中关系用的
        /// </summary>
        public void UpdateLeftSelected(LocalShowTypes type)
        {
            // Keeps the left-hand folder view in step with the album shown on the right. It only
            // acts when the shown album is local, and it uses that album's ID as the folder guid.
            // Any exception while reading the ID or the current selection, or an empty ID,
            // abandons the sync.
            if (type == LocalShowTypes.Parallel)
            {
                LocalFolderDataInfo selectedFolderData = null;
                String guidString = "";
                if (FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.Local)
                {
                    return;
                }
                try
                {
                    guidString = FManagerDatas.s_lstPhotosShow.ID;
                    selectedFolderData = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItem as LocalFolderDataInfo;
                }
                catch (Exception ex)
                {
                    return;
                }
                if (String.IsNullOrEmpty(guidString))
                {
                    return;
                }
                // The early return applies only when at most one item is selected. With two or
                // more selected, the matching folder is looked up and assigned as SelectedItem
                // again.
                if (selectedFolderData != null && GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count <= 1)
                {
                    if (selectedFolderData.GuidFolderData == guidString)
                    {
                        return;
                    }
                }
                // A guid with no matching folder in the parallel source leaves the list selection
                // untouched.
                selectedFolderData = FileManager.UniqueInstance.LocalParallelDataSource.GetFolderDataInfo(guidString);
                if (selectedFolderData == null)
                {
                    return;
                }
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItem = selectedFolderData;
            }
            else
            {
                // Tree mode compares against the static LocalTreeViewData.s_SelectedItem rather
                // than a control's selection, and selects by guid through the data source.
                LocalTreeViewData selectedFolderData = null;
                String guidString = "";
                if (FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.Local)
                {
                    return;
                }
                try
                {
                    guidString = FManagerDatas.s_lstPhotosShow.ID;
                    selectedFolderData = LocalTreeViewData.s_SelectedItem;
                }
                catch (Exception ex)
                {
                    return;
                }
                if (String.IsNullOrEmpty(guidString))
                {
                    return;
                }
                if (selectedFolderData != null && selectedFolderData.FolderGuid == guidString)
                {
                    return;
                }
                FileManager.UniqueInstance.LocalTreeViewDataSource.SelectSubItemsByGuid(guidString, true);
            }
        }

        private void LocalFolderListBox_DragDrop(object sender, DragEventArgs e)
        {
            Object data = e.Data.GetData(typeof(List<RightShowPhoto>));
        }

        /// <summary>
        /// While the basket is collapsed but not empty, the first click only opens it. When nothing
        /// is selected, GetSelectedPhotosAuto may itself open the basket and return null, and the
        /// tip then appears at the button for two seconds.
        /// </summary>
        private void DownloadPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            if (FManagerDatas.s_PhotosBasketDataSource.PhotosData.Count > 0
                && FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed)
            {
                OpenPhotosBasket();
                return;
            }
            bool isFromBasket;
            ArrayList selectedItem = GetSelectedPhotosAuto(out isFromBasket);
            if (selectedItem != null && selectedItem.Count > 0)
            {
                GlobalManager.g_NetAlbumManage.DownloadPhotoFromBasket(selectedItem, isFromBasket);
            }
            else //选锁了才给Tip提示
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_Basket_SelectFirst"), sender as FrameworkElement, (sender as FrameworkElement).ToolTip, TimeSpan.FromSeconds(2), ErrorTipPositions.BottomRight);
            }
        }

        private void UploadPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            // With no local folders at all, the button becomes a multi-file picker, and the picked
            // files go through UploadAndImportFiles. If the dialog is cancelled, FileNames is an
            // empty array and the import returns at once. Errors are shown in a message box owned
            // by the application's main window, and the handler ends here either way.
            if (FManagerDatas.s_LocalDataSource.LocalFolderDataCollection.Count == 0)
            {
                System.Windows.Forms.OpenFileDialog LocalOFD = new System.Windows.Forms.OpenFileDialog();
                LocalOFD.CheckFileExists = true;
                LocalOFD.CheckPathExists = true;
                LocalOFD.Multiselect = true;
                LocalOFD.Filter = PhoebeGlobalUtil.GetStringByID("SID_OpenFileDialog_Filter");
                try
                {
                    LocalOFD.ShowDialog();
                    String[] fileNames = LocalOFD.FileNames;
                    UploadAndImportFiles(new List<String>(fileNames));
                }
                catch (Exception ex)
                {
                    MsgBoxWindow msgBoxWindow = new MsgBoxWindow("", ex.Message, "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                    msgBoxWindow.Owner = Application.Current.MainWindow;
                    msgBoxWindow.SetMsgBoxIcon(MsgBoxWindowType.Error);
                    msgBoxWindow.ShowMsgBox(false);
                }
                return;
            }
            // Same open-the-basket-first rule as the download button, checked only when local
            // folders exist.
            if (FManagerDatas.s_PhotosBasketDataSource.PhotosData.Count > 0
                && FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed)
            {
                OpenPhotosBasket();
                return;
            }
            bool isFromBasket;
            ArrayList selectedItem = GetSelectedPhotosAuto(out isFromBasket);
            if (selectedItem != null && selectedItem.Count > 0)
            {
                // Login is asked for only once there is something to upload. A failed or cancelled
                // login drops the upload.
                if (!AccountInfo.IsLoginIn())
                {
                    if (!LoginAssistant.DoLogin())
                    {
                        return;
                    }
                }
                GlobalManager.g_NetAlbumManage.UploadPhotoFromBasket(selectedItem, isFromBasket);
            }
            else //选锁了才给Tip提示
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_Basket_SelectFirst"), sender as FrameworkElement, (sender as FrameworkElement).ToolTip, TimeSpan.FromSeconds(2), ErrorTipPositions.BottomRight);
            }
        }

        /// <summary>
        /// 来自外部的文件列表处理方法 Add At 2010-11-05
        /// </summary>
        /// <param name="filePathList">文件路径列表</param>
        public void ProcessDragFromOut(string[] filePathList)
        {
            // Only acts while a net album is being viewed; drops onto other views are ignored.
            if (filePathList.Length == 0)
            {
                return;
            }
            ////判断当前是否位于网相册查看模式
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                AddWaterMarkArgs param = new AddWaterMarkArgs(false);
                long selectedAlbumID = GlobalManager.g_NetAlbumManage.SelectedAlbumID;
                // Album IDs above zero count as a valid selection.
                if (selectedAlbumID > 0)
                {
                    NetAlbumUploadHelper.UniqueInstance.ExecuteUploadPhotosToAlbum(filePathList, selectedAlbumID, OperationType.RightDragFromOutAddFile, OptionsManager.Upload_DefaultType, Guid.Empty, param, false);
                }
                else
                {
                    PhoebeGlobalTrace.WriteMsgLog("get the selected album ID error when drag file from out to net album",true);

                    // Without a valid selected album ID, the first album in the list is selected
                    // and used as the target. When the list is empty, the files are not uploaded.
                    if (PART_MyAlbumsControl.NetAlbumListBox.HasItems)
                    {
                        PART_MyAlbumsControl.NetAlbumListBox.SelectedItem = PART_MyAlbumsControl.NetAlbumListBox.Items.GetItemAt(0);
                        selectedAlbumID = ((NetAlbumDataInfo)PART_MyAlbumsControl.NetAlbumListBox.SelectedItem).NetAlbumIDProperty;
                        NetAlbumUploadHelper.UniqueInstance.ExecuteUploadPhotosToAlbum(filePathList, selectedAlbumID, OperationType.RightDragFromOutAddFile, OptionsManager.Upload_DefaultType, Guid.Empty, param, false);
                    }
                }
            }
        }

        /// <summary>
        /// Called to reflect the import state. A running import resets the progress to the search
        /// step with an empty folder name before the storyboard starts, so no earlier folder name
        /// is shown. Otherwise the storyboard is ended.
        /// </summary>
        public void ShowImportFolderProgressControl()
        {
            if (FileProcessAssistant.UniqueInstance.ImportIsRun)
            {
                FManagerDatas.s_ImportFolderProgress.ImportOp = ImportFileOpTypeEnum.ImportFile_SEARCH;
                FManagerDatas.s_ImportFolderProgress.ImprotFolderProperty = String.Empty;

                GlobalManager.g_MainWindow.PART_MyAlbumsControl.ImportFolderProgControl.BeginImportStoryBoard();
            }
            else
            {
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.ImportFolderProgControl.EndImportStoryBoard();
            }
        }

        /// <summary>
        /// 根据保存的文件列表，处理文件
        /// </summary>
        public void UpdateFileFromOtherApp()
        {
            //读取文件列表
            List<String> filePathList = null;

            // Only works when the process was started with a saved file list.
            if (!UploadFileHelper.IsCalledByStartPhoebe)
            {
                return;
            }
            filePathList = UploadFileHelper.ReadFileList();
            if (filePathList == null)
            {
                return;
            }
            // The flag is cleared only after the list was read. A null list leaves it set, so a
            // later call reads the file again.
            UploadFileHelper.IsCalledByStartPhoebe = false;
            UploadAndImportFiles(filePathList);
        }

        /// <summary>
        /// Edits the caller's list in place. Paths whose FileInfo constructor throws, or that
        /// FCommonUtil.IsFileImport rejects, are removed before anything else happens.
        /// </summary>
        public void UploadAndImportFiles(List<String> filePathes)
        {
            //先过滤
            for (int i = filePathes.Count - 1; i >= 0; --i)
            {
                FileInfo fileInfo = null;
                try
                {
                    fileInfo = new FileInfo(filePathes[i]);
                }
                catch (Exception e)
                {
                    filePathes.RemoveAt(i);
                    continue;
                }
                if (!FCommonUtil.IsFileImport(fileInfo))
                {
                    filePathes.RemoveAt(i);
                    continue;
                }
            }

            if (filePathes.Count <= 0)
            {
                return;
            }
            //上传和导入
            string parentDirFullName = System.IO.Path.GetDirectoryName(filePathes[0]);
            //这里可能有一个隐患，如果客户windows环境禁用了多线程（据公司的微软官员说可能），
            //这里可能会抛出一个ArgumentException异常
            Thread importThread = new Thread(() =>
            {
                try
                {
                    // The other import and scan threads are suspended while this folder is
                    // imported. The finally block resumes them even when the import throws.
                    GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Suspend);

                    // 改为只导入第一个文件所在的目录
                    DirectoryInfo directoryInfo = new DirectoryInfo(parentDirFullName);
                    LocalFolderDataOperations.ImportSingleDirBackground(directoryInfo);

                    //导入完成通知主线程
                    GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Resume);
                }
                catch (Exception e)
                {
                    //assume if loading localfolders error , do nothing
                }
                finally
                {
                    GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Resume);
                }
            });
            // The thread is not awaited. The window is shown and the upload starts while the
            // import may still be running.
            importThread.Start();
            ShowMainWindow(ShowMainWindowEnum.BYOTHERPROCESS);

            // Uploading happens only when the window lock state is Normal. A locked window still
            // gets the import, but no upload and no login prompt.
            if (LockPhoebeAssistant.UniqueInstance.lockInfo.LockState == MainWindowState.Normal)
            {
                //文件上传
                if (!AccountInfo.IsLoginIn())
                {
                    if (!LoginAssistant.DoLogin())
                    {
                        return;
                    }
                }

                NetAlbumUploadHelper.UniqueInstance.UpLoadPhotoToAlbum(System.IO.Path.GetFileName(parentDirFullName), filePathes.ToArray());
            }
        }

        /// <summary>
        /// CLR wrapper over the PrintAddPhotoProperty dependency property, read and written with
        /// GetValue and SetValue.
        /// </summary>
        public PrintAddPhotoEnum PrintAddPhoto
        {
            get
            {
                return (PrintAddPhotoEnum)GetValue(PrintAddPhotoProperty); 
            }
            set
            {
                SetValue(PrintAddPhotoProperty, value);
            }
        }

        /// <summary>
        /// Opening clears both first-time flags after the print guide tip, so the basket guide in
        /// photosItemsControl_SelectionChanged will not show later. The basket row is animated from
        /// its collapsed height to its expanded height. The larger MinHeight is applied only when
        /// the animation completes.
        /// </summary>
        public void OpenPhotosBasket()
        {
            if (OptionsManager.FirstClickPrintButton)
            {
                UserGuideTip.ShowUserGuideTip_Print(PART_PrintButton);
                OptionsManager.FirstClickPrintButton = false;
                OptionsManager.FirstSelectPicture = false;
            }
            if (FManagerDatas.s_PhotosBasketDataSource.PhotosData.Count > 0)
            {
                PART_PrintButton.IsHighLight = true;
            }
            PART_PrintButton.Content = PhoebeGlobalUtil.GetStringByID("SID_PrintProject_EnterPrint");
            PART_PhotosBasketButton.IsExpanded = true;
            FManagerDatas.s_PhotosBasketDataSource.ExpandState = PhotosBasketStates.Expanded;
            PART_PhotoBasketSplitter.IsEnabled = true;
            DoubleAnimation doubleAni = new DoubleAnimation(m_fPhotosBasketUnExpandHeight, m_fPhotosBasketExpandHeight, new Duration(m_tsPhotosBasketExpand));
            doubleAni.Completed += PB_ExpandAnimation_Completed;
            PART_PhotosBasketRow.BeginAnimation(NERowDefinition.AnimateHeightProperty, doubleAni);

            // On opening, the current list selection is added to the basket. This is skipped for
            // the paipai album and while a print is in progress. Photos from a locked album are
            // not added; a tip is shown instead.
            if (FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.PaipaiALbum
             && FManagerDatas.s_PhotosBasketDataSource.PrintState == PhotosBasketPrintStates.NONE)
            {
                ArrayList selectedPhotos = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
                if (selectedPhotos != null
                    && selectedPhotos.Count > 0)
                {
                    if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.LockAlbum)
                    {
                        ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_Basket_LockedPhoto"), PART_PhotosBasketButton, PART_PhotosBasketButton.ToolTip, TimeSpan.FromSeconds(1.5), ErrorTipPositions.BottomRight);
                    }
                    else
                    {
                        foreach (RightShowPhoto photo in selectedPhotos)
                        {
                            FManagerDatas.s_PhotosBasketDataSource.AddPhotoToBasket(new BasketPhoto(photo.PhotoProperty));
                        }
                    }
                }
            }

            // Posted on every open, including opens started by the upload, download and drop
            // handlers.
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.OpenPhotosBasket);
        }

        void PB_ExpandAnimation_Completed(object sender, EventArgs e)
        {
            PART_PhotosBasketRow.MinHeight = m_fPhotosBasketMinHeight;
        }

        /// <summary>
        /// Refused while printing, so the basket can't be collapsed during a print. Closing also
        /// clears the list view selection and restores the print button's normal caption and
        /// highlight. The height animation has only a target of 0, so it starts from the current
        /// animated value.
        /// </summary>
        public void ClosePhotosBasket()
        {
            if (FManagerDatas.s_PhotosBasketDataSource.PrintState == PhotosBasketPrintStates.Printing)
            {
                return;
            }
            NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.UnselectAll();
            PART_PhotosBasketButton.IsExpanded = false;
            FManagerDatas.s_PhotosBasketDataSource.ExpandState = PhotosBasketStates.Collapsed;
            PART_PrintButton.IsHighLight = false;
            PART_PrintButton.Content = PhoebeGlobalUtil.GetStringByID("SID_PrintProject_NetPrint");
            PART_PhotoBasketSplitter.IsEnabled = false;
            DoubleAnimation doubleAni = new DoubleAnimation(0, new Duration(m_tsPhotosBasketExpand));
            doubleAni.Completed += PB_UnexpandAnimation_Completed;
            PART_PhotosBasketRow.BeginAnimation(NERowDefinition.AnimateHeightProperty, doubleAni);
        }

        void PB_UnexpandAnimation_Completed(object sender, EventArgs e)
        {
            // Resets MinHeight to the collapsed height only after the close animation has
            // finished.
            PART_PhotosBasketRow.MinHeight = m_fPhotosBasketUnExpandHeight;
        }

        /// <summary>
        /// Toggles between the two states. Any other ExpandState value leaves the basket as it is.
        /// </summary>
        private void PART_PhotosBasketButton_Click(object sender, RoutedEventArgs e)
        {
            if (FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Expanded)
            {
                ClosePhotosBasket();
            }
            else if (FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed)
            {
                OpenPhotosBasket();
            }
        }

        /// <summary>
        /// A drop onto a collapsed basket only opens it, and opening already adds the selection. A
        /// drop onto an open basket adds the current list selection, under the same paipai and
        /// printing conditions.
        /// </summary>
        private void PART_PhotosBasketButton_Drop(object sender, DragEventArgs e)
        {
            if (FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed)
            {
                OpenPhotosBasket();
                return;
            }
            if (FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.PaipaiALbum
                && FManagerDatas.s_PhotosBasketDataSource.PrintState == PhotosBasketPrintStates.NONE)
            {
                ArrayList selectedPhotos = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
                if (selectedPhotos != null
                    && selectedPhotos.Count > 0)
                {
                    foreach (RightShowPhoto photo in selectedPhotos)
                    {
                        FManagerDatas.s_PhotosBasketDataSource.AddPhotoToBasket(new BasketPhoto(photo.PhotoProperty));
                    }
                }
            }
        }

        /// <summary>
        /// 不完全自动（不能自动选中选框中第1个相片！，自动判定来源于相片筐左键点击或者右键点击上传或下载按钮
        /// </summary>
        public ArrayList GetSelectedPhotosAuto(out bool isFromBasket)
        {
            // Collapsed basket: returns the list view selection with isFromBasket false. If that
            // selection is empty, the basket is opened and null is returned, so the caller does no
            // transfer. A null selection returns null without opening anything.
            if (FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed)
            {
                isFromBasket = false;
                ArrayList items = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
                
                if (items == null)
                {
                    return null;
                }
                if (items.Count > 0)
                { 
                    return items;
                }
                else
                {
                    //根据上传拍拍的需求改成：如果相片筐已打开且未选中相片则不自动执行之后的下载或上传
                    OpenPhotosBasket();
                    return  null;
                }
            }
            // Expanded basket: returns a new list of the basket's photos in reverse order, and
            // null when the basket is empty. A basket holding p1, p2, p3 gives p3, p2, p1.
            if (FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Expanded)
            {
                isFromBasket = true;
                if (FManagerDatas.s_PhotosBasketDataSource.PhotosData.Count == 0)
                {
                    return null;
                }
                ArrayList items = new ArrayList();
                for (int i = FManagerDatas.s_PhotosBasketDataSource.PhotosData.Count - 1; i >= 0; i--)
                {
                    items.Add(FManagerDatas.s_PhotosBasketDataSource.PhotosData[i]);
                }
                return items; 
            }
            // Any other state returns null with isFromBasket false, so callers show their tip.
            isFromBasket = false;
            return null;
        }

        private void photosItemsControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The basket guide tip appears on the first selection only, unless OpenPhotosBasket
            // has already cleared the flag.
            if (OptionsManager.FirstSelectPicture)
            {
                UserGuideTip.ShowUserGuideTip_Basket(PART_PhotosBasketButton);
                OptionsManager.FirstSelectPicture = false;
            }

            // The bottom info bar shows details only for exactly one selected photo. It is hidden
            // for no selection and for a multi-selection. The basket count is refreshed on every
            // change.
            if (photosItemsControl.SelectedItems.Count == 0 || photosItemsControl.SelectedItems.Count > 1)
            {
                HideBottomImageInfo();
            }
            else
            {
                RightShowPhoto rsphoto = photosItemsControl.SelectedItem as RightShowPhoto;
                ShowUpdateBottomImageInfo(rsphoto);
            }

            //相片筐数目显示
            UpdateBasketButtonNum();
        }

        public void HideBottomImageInfo()
        {
            PicInfoBar.Visibility = Visibility.Collapsed;
        }
     }
}
