/*
 * Handles keyboard paging in the photo list, picks a default album, and registers this window's
 * handlers with CommunicationAccessPhoebe so other components can reach the UI through them.
 * SetCommunicationAccessPhoebeDelegate hands the handlers over, and each one then checks the
 * concrete type of its DelegateBasePostArgs before acting. Most handlers reach the window through
 * GlobalManager.g_MainWindow rather than this instance. Many post their UI work onto the
 * application dispatcher. One tip panel, PART_CopyURLTip, is shared by the copy-success message
 * and the wallpaper messages; two timers hide it again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Media;
using System.Drawing;
using System.Printing.IndexedProperties;
using System.Windows.Controls;
using SizeType = System.Drawing.Size;

using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PrintPhotoControl;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.CommonDialog;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.Common;
using System.Windows.Controls.Primitives;

using System.Net.NetworkInformation;
using System.Web;
using Com.Zenvalor.Phoebe.Update;
using Forms = System.Windows.Forms;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region Private Functions
        /// <summary>
        /// Finds the ScrollViewer named MainScrollViewer inside photosItemsControl's template and
        /// acts on the key. Home and End scroll to an edge and also move the selection, but only
        /// when exactly one item is selected, so a multi-selection is left alone. For example, with
        /// 10 items and one selected, End selects item 9; with three selected, End only scrolls.
        /// PageUp and PageDown only scroll, and any other key does nothing.
        /// </summary>
        private void photosItemsControlPage(Key prekey, ListView listView)
        {
            // FindName returns null when the template has no part with that name or has not been
            // applied yet, and the null check below then turns the whole method into a no-op.
            ScrollViewer scrollViewer = GlobalManager.g_MainWindow.photosItemsControl.Template.FindName("MainScrollViewer", GlobalManager.g_MainWindow.photosItemsControl) as ScrollViewer;
            if (scrollViewer != null && listView != null)
            {
                switch (prekey)
                {
                    case Key.Home:
                        scrollViewer.ScrollToHome();
                        // The Count > 0 check keeps Items[0] from being read on an empty list.
                        if (listView.Items.Count > 0 && listView.SelectedItems.Count == 1)
                        {
                            listView.SelectedItem = listView.Items[0];
                        }
                        break;
                    case Key.End:
                        scrollViewer.ScrollToEnd();
                        if (listView.Items.Count > 0 && listView.SelectedItems.Count == 1)
                        {
                            // Count - 1 is the last valid index, and the Count > 0 test above
                            // rules out -1.
                            listView.SelectedItem = listView.Items[listView.Items.Count - 1];
                        }
                        break;
                    case Key.PageUp:
                        scrollViewer.PageUp();
                        break;
                    case Key.PageDown:
                        scrollViewer.PageDown();
                        break;
                }
            }
        }

        /// <summary>
        /// e.Handled is never set, so the key still reaches the ListView's own handling after
        /// paging here.
        /// </summary>
        private void photosItemsControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // If the sender is not a ListView, the as-cast yields null and photosItemsControlPage
            // skips all work.
            ListView listView = sender as ListView;
            photosItemsControlPage(e.Key, listView);
        }

        private void ImportHyperlink_Click(object sender, MouseEventArgs e)
        {
            LocalFolderManage.DoImportLocalFolder();
        }

        /// <summary>
        /// 选择新的相册之后，自动选中列表的第一个item
        /// </summary>
        public void SetDefaultAlbum()
        {
            // In NETALBUM mode with net albums listed, the album currently shown is looked up by
            // ID. If it is no longer in the net album data, the display is cleared and the first
            // net album is selected. With an empty net list, the first local folder is selected
            // instead, or the display is cleared when there are no folders. PRINTALBUM with at
            // least one project, and LOCALALBUM, keep the current view. Any other mode, including
            // PRINTALBUM with an empty project list, falls back to the first local folder or
            // clears.
            if (GlobalManager.g_MainWindow.MainWindowRightShowType == MainWindowRightShowTypeEnum.NETALBUM)
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.Items.Count > 0)
                {

                    long netAlbumID = PhoebeGlobalUtil.StringToLong(FManagerDatas.s_lstPhotosShow.ID);
                    // A null result means the album being shown is missing from the net album data
                    // source. A found album leaves the selection untouched.
                    NetAlbumDataInfo albumData = FManagerDatas.s_NetAlbumDataSource.FindNetAlbumDataInfo(netAlbumID);
                    if (albumData == null)
                    {
                        GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(false));
                        GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedIndex = 0;
                        GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.NETALBUM;
                    }
                }
                else
                {
                    if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.Items.Count > 0)
                    {
                        GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedIndex = 0;
                        GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCALALBUM;
                    }
                    else
                    {
                        GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(false));
                    }
                }
            }
            else if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.Items.Count > 0 &&
                GlobalManager.g_MainWindow.MainWindowRightShowType == MainWindowRightShowTypeEnum.PRINTALBUM)
            {
                return;
            }
            else if(GlobalManager.g_MainWindow.MainWindowRightShowType == MainWindowRightShowTypeEnum.LOCALALBUM)
            {
                return;
            }
            else
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.Items.Count > 0)
                {
                    GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedIndex = 0;
                    GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCALALBUM;
                }
                else
                {
                    GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(false));
                }
            }
        }

        /// <summary>
        /// Registers 24 handlers through setter calls and 5 more by assigning
        /// CommunicationAccessPhoebe's public fields directly. Most targets are static, but
        /// SetNetAlbumIndex and DelegateProcessRecoverTranJob are instance methods, so those two
        /// delegates capture this window.
        /// </summary>
        private void SetCommunicationAccessPhoebeDelegate()
        {
            CommunicationAccessPhoebe.SetMonitorOpenFileWithAppDelegate(OpenFileWithAppDelegate);
            CommunicationAccessPhoebe.SetMonitorViewLocalPhotosDelegate(ViewLocalPhotosDelegate);
            CommunicationAccessPhoebe.SetMonitorViewPhotosDelegate(ViewPhotoDelegate);
            CommunicationAccessPhoebe.SetShowAlbumDescriptionDelegate(ShowAlbumDescriptionDelegate);
            CommunicationAccessPhoebe.SetSelectedNetAlbumItemDelegate(NetAlbumManage.SelectedAlbumItem);
            CommunicationAccessPhoebe.SetModifyDescErrorDelegate(ModifyDescErrorDelegate);
            CommunicationAccessPhoebe.SetSelectedFolderItemDelegate(DelegateSelectedFolderItem);
            CommunicationAccessPhoebe.SetNetAlbumIndexDelegate(SetNetAlbumIndex);
            CommunicationAccessPhoebe.SetClearPhotoShowDelegate(ClearPhotoShow);
            CommunicationAccessPhoebe.SetShowNetAlbumOnRightDelegate(ShowNetAlbumOnRight);
            CommunicationAccessPhoebe.SetSelectedCollectionName(DelegateSelectedCollectionName);
            CommunicationAccessPhoebe.SetRightDownLoadBigPhotoProcess(RightDownLoadBigPhotoProcess);
            CommunicationAccessPhoebe.SetDownloadErrorMFDelegate(DownLoadMFError);
            CommunicationAccessPhoebe.SetAccountUserLogoutDelegate(DelegateAccountUserLogout);
            CommunicationAccessPhoebe.SetBringWindowToTop(DelegateBringWindowToTop);
            CommunicationAccessPhoebe.SetLoginObbeTiaButtonEnableDelegate(DelegateLoginObbeTiaButtonEnable);
            CommunicationAccessPhoebe.SetProxyDelegate(DelegateSetProxy);
            CommunicationAccessPhoebe.SetInitLoginControlsDelegate(DelegateInitLoginControls);
            CommunicationAccessPhoebe.SetGetLoginObbeTiaButtonEnableDelegate(DelegateGetLoginObbeTiaButtonEnable);
            CommunicationAccessPhoebe.SetProcessPrintLoginCompletedDelegate(DelegateProcessPrintLoginCompleted);
            CommunicationAccessPhoebe.SetSuccessLoginUpdateMainWindowDelegate(DelegateSuccessLoginUpdateMainWindow);
            CommunicationAccessPhoebe.SetUploadPrintTaskCompletedDelegate(DelegateUploadPrintTaskCompleted);
            CommunicationAccessPhoebe.SetAlbumItemSelectedDelegate(DelegateSelectedAlbumItem);
            CommunicationAccessPhoebe.SetProcessRecoverTranJobDelegate(DelegateProcessRecoverTranJob);
            CommunicationAccessPhoebe.m_ProcessShowImageFileInfoBorderMargin = ProcessFileInfoBorderMargin;
            CommunicationAccessPhoebe.m_ProcessShowBigDeletePhotoDelegate = ProcessShowBigDeletePhoto;
            CommunicationAccessPhoebe.m_NetAlbumListBoxFocus = NetAlbumListBoxGetFocus;
            CommunicationAccessPhoebe.m_ProcessDownloadMFToSetWallPaperDelegate = DelegateDownloadMFToSetWallPaper;
            CommunicationAccessPhoebe.m_SetScrollViewByCreateAlbumDelegate = SetScrollViewByCreateAlbum;
        }

        static void SetScrollViewByCreateAlbum()
        {
            GlobalManager.g_MainWindow.PART_MyAlbumsControl.SetScrollViewByCreateAlbum();
        }

        /// <summary>
        /// Compares the application name case-insensitively through ToLower. "phoebeview.exe" is
        /// routed to the built-in viewer, which gets only the file path. Any other name launches
        /// that application with the file path and the open path. Arguments of any other type are
        /// ignored.
        /// </summary>
        static void OpenFileWithAppDelegate(DelegateBasePostArgs openFileWithAppArgs)
        {
            if (openFileWithAppArgs is OpenFileWithAppArgs)
            {
                if ((openFileWithAppArgs as OpenFileWithAppArgs).sApp.ToLower().Equals("phoebeview.exe"))
                {
                    CommonUtil.ViewPhotos((openFileWithAppArgs as OpenFileWithAppArgs).sFilePath);
                }
                else
                {
                    PhoebeGlobalUtil.OpenFileWithApp((openFileWithAppArgs as OpenFileWithAppArgs).sApp, (openFileWithAppArgs as OpenFileWithAppArgs).sFilePath, (openFileWithAppArgs as OpenFileWithAppArgs).sOpenPath);
                }
            }
        }

        /// <summary>
        /// Passes the file path and the folder GUID to CommonUtil.ViewLocalPhotos, and ignores
        /// arguments of any other type.
        /// </summary>
        public static void ViewLocalPhotosDelegate(DelegateBasePostArgs viewLocalPhotosArgs)
        {
            if (viewLocalPhotosArgs is ViewLocalPhotosArgs)
            {
                CommonUtil.ViewLocalPhotos((viewLocalPhotosArgs as ViewLocalPhotosArgs).sFilePath, (viewLocalPhotosArgs as ViewLocalPhotosArgs).sFolderGuid);
            }
        }

        public static void ViewPhotoDelegate(DelegateBasePostArgs viewPhotosArgs)
        {
            if (viewPhotosArgs is ViewPhotosArgs)
            {
                CommonUtil.ViewPhotos((viewPhotosArgs as ViewPhotosArgs).sFilePath);
            }
        }

        /// <summary>
        /// Shows the description string carried in the arguments. Arguments of any other type leave
        /// the description unchanged.
        /// </summary>
        public static void ShowAlbumDescriptionDelegate(DelegateBasePostArgs showAlbumDescArgs)
        {
            if (showAlbumDescArgs is ShowAlbumDescArgs)
            {
                GlobalManager.g_MainWindow.ShowAlbumDescription((showAlbumDescArgs as ShowAlbumDescArgs).sDesc);
            }
        }

        /// <summary>
        /// BeginInvoke queues the work and returns at once, so this may be called from any thread.
        /// The description is redrawn from the text DescriptionTextBlock already holds, or from an
        /// empty string when that block is null.
        /// </summary>
        private static void ModifyDescErrorDelegate()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new ThreadStart(
                    () =>
                    {
                        if (GlobalManager.g_MainWindow.DescriptionTextBlock != null)
                        {
                            GlobalManager.g_MainWindow.ShowAlbumDescription(GlobalManager.g_MainWindow.DescriptionTextBlock.Text);
                        }
                        else
                        {
                            GlobalManager.g_MainWindow.ShowAlbumDescription(string.Empty);
                        }
                    }
                    ));
        }

        static void DelegateSelectedFolderItem(Guid folderGuid)
        {
        }

        /// <summary>
        /// Runs on the UI dispatcher and clamps the requested index to the list. Because the test
        /// is Count - 1 &gt; index, an index at or past the last item selects the last item. For
        /// example, with 5 items, index 2 selects 2, while 4 or 9 selects 4. An empty net list
        /// hands selection to the local folder default.
        /// </summary>
        void SetNetAlbumIndex(int index)
        {
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                    DispatcherPriority.Normal,
                    (ThreadStart)(() =>
                    {
                        ListBox netlistbox = GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox;
                        if (netlistbox.Items.Count > 0)
                        {
                            if (netlistbox.Items.Count - 1 > index)
                            {
                                netlistbox.SelectedIndex = index;
                            }
                            else
                            {
                                netlistbox.SelectedIndex = netlistbox.Items.Count - 1;
                            }

                            // A negative index passes the clamp above and sets SelectedIndex below
                            // zero, so this range check skips focusing. ContainerFromIndex returns
                            // null when no container has been generated for that row yet, and then
                            // focus is also skipped.
                            if (netlistbox.SelectedIndex < netlistbox.Items.Count
                                && netlistbox.SelectedIndex >= 0)
                            {
                                ListBoxItem item = netlistbox.ItemContainerGenerator.ContainerFromIndex(netlistbox.SelectedIndex) as ListBoxItem;
                                if (item != null)
                                {
                                    item.Focus();
                                }
                            }
                        }
                        else
                        {
                            GlobalManager.g_MainWindow.SetLocalFolderItemDefaultSelected();
                        }
                    }
                        ));
            }
        }

        /// <summary>
        /// Forwards the CleanPhotosShowArgs carried inside the wrapper, and ignores arguments of
        /// any other type.
        /// </summary>
        static void ClearPhotoShow(DelegateBasePostArgs args)
        {
            if (args is DelegateClearPhotoShowArgs)
            {
                GlobalManager.CleanPhotosShow((args as DelegateClearPhotoShowArgs).m_ClearPhotosShowArgs);
            }
        }

        static void ShowNetAlbumOnRight(long albumID)
        {
            GlobalManager.g_NetAlbumManage.ShowNetAlbumOnRight(albumID);
        }

        /// <summary>
        /// Writes the TextBlock directly with no dispatcher call, so this must be invoked on the UI
        /// thread.
        /// </summary>
        static void DelegateSelectedCollectionName(DelegateBasePostArgs selectedCollectionNameArgs)
        {
            if (selectedCollectionNameArgs is SelectedCollectionNameArgs)
            {
                GlobalManager.g_MainWindow.SelectedCollectionName.Text = (selectedCollectionNameArgs as SelectedCollectionNameArgs).sSelectedCollectionName;
            }
        }

        /// <summary>
        /// Finishes a full-size photo download in three stages. First the downloaded path is
        /// written to the photo's MFCACHE attribute in the net album data. Then, on the dispatcher,
        /// the shown photo list and the display collection are pointed at the new file. Finally the
        /// right-hand viewer reloads the image, its size text is refreshed, and its download border
        /// is updated. Arguments of any other type are ignored.
        /// </summary>
        static void RightDownLoadBigPhotoProcess(DelegateBasePostArgs rightDownLoadBigPhotoArgs)
        {
            if (rightDownLoadBigPhotoArgs is RightDownloadBigPhotoProcessArgs)
            {
                DownloadRequestToResponseData data = (rightDownLoadBigPhotoArgs as RightDownloadBigPhotoProcessArgs).sData;
                // A null payload is logged and ends processing before any attribute or view is
                // touched.
                if (data == null)
                {
                    PhoebeGlobalTrace.WriteMsgLog("RightDownLoadBigPhotoProcess data is not DownloadRequestToResponseData", true);
                    return;
                }
                string sDownloadPhotoPath = (rightDownLoadBigPhotoArgs as RightDownloadBigPhotoProcessArgs).sDownloadPath;
                // The photo ID selects the XML node, and the downloaded file path becomes its
                // MFCACHE value.
                NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(data.m_lPhotoID, XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute, sDownloadPhotoPath);
                NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(data.m_lPhotoID, XmlConstStringDefine.sNet_PhotoElement_SFCACHEAttribute);

                // 1.  freshen photo show
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                        DispatcherPriority.Normal,
                        new ThreadStart(() =>
                        {
                            // The photo list takes the ID as a string, while the collection on the
                            // next call takes it as a long.
                            FManagerDatas.s_lstPhotosShow.ModifyPhotoFilePathByPhotoID(data.m_lPhotoID.ToString(), sDownloadPhotoPath);

                            // 2.  freshen photo collection
                            GlobalManager.g_DisplayPhotoCollection.ModifyPhotoFullPathByPhotoID(data.m_lPhotoID, sDownloadPhotoPath);
                        }
                        ));
                }

                // 3.  freshen right
                GlobalManager.g_MainWindow.RightDisplayPhotoControl.SetImage(data.m_lPhotoID);

                // The size text is refreshed through the dispatcher after SetImage, which runs on
                // the calling thread.
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                        DispatcherPriority.Normal,
                        new ThreadStart(() =>
                        {
                            GlobalManager.g_MainWindow.SetSizeText(data.m_lPhotoID);
                        }
                        ));
                }

                GlobalManager.g_MainWindow.RightDisplayPhotoControl.ShowDownloadBorderAfterDownloadMF(data.m_lPhotoID);
            }
        }

        static void DownLoadMFError(long photoID)
        {
            GlobalManager.g_MainWindow.RightDisplayPhotoControl.DownloadErrorMF(photoID);
        }

        /// <summary>
        /// Returns whatever the net album header's logout returns. It returns false when the header
        /// is not a NetAlbumFirstLevelHeaderButton.
        /// </summary>
        static bool DelegateAccountUserLogout()
        {
            NetAlbumFirstLevelHeaderButton header = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_NetAlbum.RealHeader as NetAlbumFirstLevelHeaderButton;
            if (header != null)
            {
                return header.AccountUserLogout();
            }

            return false;
        }

        /// <summary>
        /// Asks ShowMainWindow to raise the window, passing BYOTHERPROCESS as the reason.
        /// </summary>
        static void DelegateBringWindowToTop()
        {
            // not while the program is locked
            GlobalManager.g_MainWindow.ShowMainWindow(ShowMainWindowEnum.BYOTHERPROCESS);
        }

        /// <summary>
        /// Pairs with DelegateGetLoginObbeTiaButtonEnable, and both work on the same
        /// m_LoginButton.IsEnabled.
        /// </summary>
        static void DelegateLoginObbeTiaButtonEnable(bool isEnable)
        {
            GlobalManager.g_MainWindow.PART_MyAlbumsControl.m_LoginButton.IsEnabled = isEnable;
        }

        /// <summary>
        /// The static flag lets only one options window open through this path. It is set before
        /// the window is created and is not cleared in this method. A later call therefore opens
        /// nothing until something else resets the flag to false. ShowDialog blocks until the modal
        /// window, owned by the main window and opened on the proxy tab, is closed.
        /// </summary>
        static void DelegateSetProxy()
        {
            if (GlobalData.s_bIsOptionsSetWinExists == false)
            {
                GlobalData.s_bIsOptionsSetWinExists = true;
                SetOptionsWindow setOptionsWin = new SetOptionsWindow();
                setOptionsWin.SetInitTab(OPTIONS.OPTIONS_PROXY);
                setOptionsWin.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(setOptionsWin);
                setOptionsWin.ShowWindowAnimation();
                setOptionsWin.ShowDialog();
            }
        }

        /// <summary>
        /// Shares three steps with DelegateSuccessLoginUpdateMainWindow: show the header's
        /// post-login controls, build the user info, and fill the net album list. It differs in
        /// calling SetMenuandLinkTextEnable(false) and in not touching the login flag or the
        /// account name.
        /// </summary>
        static void DelegateInitLoginControls()
        {
            NetAlbumFirstLevelHeaderButton header = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_NetAlbum.RealHeader as NetAlbumFirstLevelHeaderButton;
            if (header != null)
            {
                header.ShowControlsAfterLogin();
            }

            // 设置菜单和按钮的可用不可用
            LoginAssistant.SetMenuandLinkTextEnable(false);

            GlobalManager.g_MainWindow.CreateUserInfo();
            GlobalManager.g_NetAlbumManage.InitNetAlbumListBox();
        }

        static bool DelegateGetLoginObbeTiaButtonEnable()
        {
            return GlobalManager.g_MainWindow.PART_MyAlbumsControl.m_LoginButton.IsEnabled;
        }

        /// <summary>
        /// Acts only when a print project is shown. It then reloads the first selected project on
        /// the right with its upload state.
        /// </summary>
        static void DelegateProcessPrintLoginCompleted()
        {
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.PRINTPROJECT)
            {
                PrintProject pp = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems[0] as PrintProject;
                if (pp != null)
                {
                    PrintProjectManager.ShowToRight(pp, GetPrintProjectStateOpType.GETUPLOADSTATE);
                }
            }
        }

        static void DelegateSuccessLoginUpdateMainWindow(DelegateBasePostArgs successLoginUpdateMainWindowArgs)
        {
            if (successLoginUpdateMainWindowArgs is SuccessLoginUpdateMainWindowArgs)
            {
                NetAlbumFirstLevelHeaderButton header = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_NetAlbum.RealHeader as NetAlbumFirstLevelHeaderButton;
                if (header != null)
                {
                    header.ShowControlsAfterLogin();
                }
                // The login flag is set before CreateUserInfo and InitNetAlbumListBox run, and the
                // account name is stored on the net album data source last.
                AccountInfo.SetIsLoginIn(true);
                GlobalManager.g_MainWindow.CreateUserInfo();
                GlobalManager.g_NetAlbumManage.InitNetAlbumListBox();

                FileManager.UniqueInstance.NetAlbumDataSource.MyAccountName = AccountInfo.m_sFullusername;
            }
        }

        /// <summary>
        /// Passes the task GUID and the success flag to TaskManager, and ignores arguments of any
        /// other type.
        /// </summary>
        static void DelegateUploadPrintTaskCompleted(DelegateBasePostArgs postArgs)
        {
            if (postArgs is UploadPrintTaskDoneArgs)
            {
                TaskManager.UniqueInstance.PrintTaskDone((postArgs as UploadPrintTaskDoneArgs).m_sGuid, (postArgs as UploadPrintTaskDoneArgs).m_bSuccess);
            }
        }

        static void DelegateSelectedAlbumItem()
        {
            GlobalManager.g_MainWindow.SetDefaultAlbum();
        }

        /// <summary>
        /// Queued at Send, the highest dispatcher priority, without waiting for it to run. Recovery
        /// is skipped while the print control is visible. Otherwise it runs on the application's
        /// main window, cast to MainWindow, rather than on this instance.
        /// </summary>
        void DelegateProcessRecoverTranJob()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                new ThreadStart(() =>
                {
                    if (m_PrintControl != null && m_PrintControl.Visibility == Visibility.Visible)
                    {
                        return;
                    }
                    
                    (Application.Current.MainWindow as MainWindow).ProcessRecoverTranJob();
                }
                ));
        }

        /// <summary>
        /// An error flag routes the photo ID to the viewer's delete-error handling, and a false
        /// flag routes it to delete-success handling.
        /// </summary>
        static void ProcessShowBigDeletePhoto(DelegateBasePostArgs deleteArgs)
        {
            if (deleteArgs is DelegateShowBigDeleteNetAlbumArgs)
            {
                if ((deleteArgs as DelegateShowBigDeleteNetAlbumArgs).m_IsError == true)
                {
                    GlobalManager.g_MainWindow.RightDisplayPhotoControl.ProcessDeleteNetAlbumProcessError((deleteArgs as DelegateShowBigDeleteNetAlbumArgs).m_PhotoID);
                }
                else
                {
                    GlobalManager.g_MainWindow.RightDisplayPhotoControl.ProcessDeleteNetAlbumPhotoSuccess((deleteArgs as DelegateShowBigDeleteNetAlbumArgs).m_PhotoID);
                }
            }
        }

        static void NetAlbumListBoxGetFocus()
        {
            GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.Focus();
        }
        #endregion

        /// <summary>
        /// Handles the result of downloading a full-size photo meant for the wallpaper. Success
        /// applies the wallpaper and tidies the UI. Failure logs the error, resets the cursor, puts
        /// a failure message in the tip text and starts m_timerSetWallPaperTip. Arguments of any
        /// other type are ignored.
        /// </summary>
        static void DelegateDownloadMFToSetWallPaper(DelegateBasePostArgs args)
        {
            if (args is DelegateDownloadMFToSetWallPaperArgs)
            {
                DelegateDownloadMFToSetWallPaperArgs dArgs = args as DelegateDownloadMFToSetWallPaperArgs;
                // When m_IsSucceeded is true, the file path is taken as the wallpaper source and
                // applied. The copy tip is then hidden and the cursor is reset.
                if (dArgs.m_IsSucceeded == true)
                {
                    SetWallpaperNetAlbumPhotoHelper.UniqueInstance.s_sWallpaperPath = dArgs.m_sFilePath;

                    // 下载的时候不能设置壁纸因为下载时文件是保存到temp文件夹下，设置壁纸会被删除。只能在下载完后再设置壁纸
                    SetWallpaperNetAlbumPhotoHelper.UniqueInstance.SetWallpaper();
                    if (Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                            DispatcherPriority.Normal,
                            new ThreadStart(() =>
                            {
                                GlobalManager.g_MainWindow.PART_CopyURLTip.Visibility = Visibility.Collapsed;
                                Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
                                // The same downloaded path is also recorded on the helper's
                                // m_SetWallpaperPhoto.
                                SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_SetWallpaperPhoto.FilePath = dArgs.m_sFilePath;
                            }
                            ));
                    }
                }
                else
                {
                    // On failure the tip's text is replaced, but its visibility is not changed
                    // here.
                    PhoebeGlobalTrace.WriteMsgLog("Download MF to SetWallpaper error", true);
                    if (Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                            DispatcherPriority.Normal,
                            new ThreadStart(() =>
                            {
                                Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
                                GlobalManager.g_MainWindow.Part_CopyURLTipTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_SetAsWallpaper_Failed");
                            }
                            ));
                    }

                    // OnTimerShowSetWapperPaperErrorTick stops this timer and collapses the tip,
                    // so the failure text is cleared after one interval.
                    GlobalManager.g_MainWindow.m_timerSetWallPaperTip.Start();
                }
            }
        }

        #region 设置壁纸控制

        /// <summary>
        /// Stopping first makes each Start produce a single tick.
        /// </summary>
        private void OnTimerShowSetWapperPaperErrorTick(object sender, EventArgs e)
        {
            m_timerSetWallPaperTip.Stop();

            PART_CopyURLTip.Visibility = Visibility.Collapsed;
        }

        #endregion 设置壁纸控制

        #region 按钮控制

        /// <summary>
        /// Shows the shared tip with the two-line copy-success text, then starts m_timerCopyURLTip.
        /// </summary>
        public void ShowCopyURLTip()
        {
            PART_CopyURLTip.Visibility = Visibility.Visible;

            Part_CopyURLTipTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_MW_CopySuccessFir") + "\n" +
                                                PhoebeGlobalUtil.GetStringByID("SID_MW_CopySuccessSec");

            m_timerCopyURLTip.Start();
        }

        /// <summary>
        /// Stops the timer, then toggles the tip. A visible tip, as left by ShowCopyURLTip, is
        /// collapsed. A hidden tip is shown again with the copy-success text, and stays visible
        /// because the timer has been stopped.
        /// </summary>
        private void OnTimerShowPrecentTick(object sender, EventArgs e)
        {
            m_timerCopyURLTip.Stop();

            if (PART_CopyURLTip.Visibility == Visibility.Visible)
            {
                PART_CopyURLTip.Visibility = Visibility.Collapsed;
            }
            else
            {
                PART_CopyURLTip.Visibility = Visibility.Visible;

                Part_CopyURLTipTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_MW_CopySuccessFir") + "\n" +
                                               PhoebeGlobalUtil.GetStringByID("SID_MW_CopySuccessSec");
            }
        }
        #endregion 按钮控制
    }
}
