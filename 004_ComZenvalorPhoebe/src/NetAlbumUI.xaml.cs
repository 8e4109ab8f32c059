/*
 * Backs the event handlers of a WPF resource dictionary used by the online album list: each row's
 * context menu, the row's sync and properties buttons, hover animations, and photos dropped onto a
 * row. Most handlers first resolve the album they act on through GetSelectedAlbumID. That method
 * reads the list box's SelectedItem and writes the id both into the shared static
 * m_SelectedAlbumID and into GlobalManager.g_NetAlbumManage.SelectedAlbumID. When the menu opens,
 * ShowNetAlbumProperityMenu prepares it by indexing its items through the NetAlbumContextMenuItems
 * enum, so the menu's item order must match that enum. The real downloads, sync bindings,
 * deletions, permission changes and uploads are handed to manager and helper singletons. This code
 * gathers the selection, asks the user through message boxes and dialogs, and returns early on
 * empty albums, missing folders or cancelled dialogs.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.CommonDialog;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls.Primitives;
using Com.Zenvalor.Phoebe.Communication;
using System.Collections;
using System.Threading;

namespace Com.Zenvalor.Phoebe
{
    public partial class NetAlbumUI : ResourceDictionary
    {
        /// <summary>
        /// Static, so it is shared by every instance of this dictionary class. It holds the album
        /// id most recently resolved by a handler and starts at -1. Most handlers assign
        /// GetSelectedAlbumID's result here, so after a handler runs with nothing selected it
        /// becomes 0.
        /// </summary>
        private static long m_SelectedAlbumID = -1;

        /// <summary>
        /// Does no setup of its own. The state these handlers use lives in the static field above
        /// and in the globals reached through GlobalManager.
        /// </summary>
        public NetAlbumUI()
        {
        }

        /// <summary>
        /// 获得当前在哪一个相册上右键操作的,或左键点击的相册或选中的相册
        /// </summary>
        /// <returns>相册id</returns>
        private long GetSelectedAlbumID()
        {
            // The albums control may not have its list box yet. In that case 0 is returned and the
            // shared ids are left untouched.
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox == null)
            {
                return 0;
            }
            
            // Only SelectedItem is read. With several rows selected, one album id comes back, and
            // handlers that need every selected album read SelectedItems themselves.
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItem != null)
            {
                m_SelectedAlbumID = (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItem as NetAlbumDataInfo).NetAlbumIDProperty;
                // Keeps the manager's SelectedAlbumID in step with this class. NetAlbum_Drop later
                // reads the manager's value as the source album of a move.
                GlobalManager.g_NetAlbumManage.SelectedAlbumID = m_SelectedAlbumID;
                return m_SelectedAlbumID;
            }
            
            // With nothing selected, 0 is returned and neither stored id is changed by this
            // method.
            return 0;
        }

        /// <summary>
        /// 右键相册列表项弹出菜单项显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Opening(object sender, ContextMenuEventArgs e)
        {
            // The sender is the element at the root of the row template, and its visual parent is
            // taken to be the ListBoxItem. The item's Content is the bound NetAlbumDataInfo.
            var listBox = VisualTreeHelper.GetParent(sender as DependencyObject) as ListBoxItem;
            var netAlbum = listBox.Content as NetAlbumDataInfo;
            // Rows without album data get no menu adjustment, so the menu keeps whatever state it
            // had from its previous opening.
            if (netAlbum == null)
                return;

            ContextMenu contextMenu = listBox.ContextMenu;
            // The multi-select flag comes from the shared list box's selection count, not from the
            // row itself. A right-click on one row while three rows are selected still counts as
            // multi-select.
            ShowNetAlbumProperityMenu(contextMenu, netAlbum.NetAlbumIDProperty, GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count > 1, listBox);
        }

        /// <summary>
        /// Sets item visibility and enablement for single or multiple selection, then ticks exactly
        /// one of the three privacy sub-items. It assumes the ChangePrivacy item holds at least
        /// three MenuItem children in the order public, password, private.
        /// </summary>
        private void ShowNetAlbumProperityMenu(ContextMenu contextMenu, long albumID, bool isMultiSelect, ListBoxItem item)
        {
            // Changing privacy and editing properties act on one album, so both are disabled here.
            // The folder, browser and copy-link items and both separators are collapsed.
            if (isMultiSelect) //如果是多选
            {
                (contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).IsEnabled = false;
                (contextMenu.Items[(int)NetAlbumContextMenuItems.Modify] as MenuItem).IsEnabled = false;
                (contextMenu.Items[(int)NetAlbumContextMenuItems.OpenDisk] as MenuItem).Visibility = Visibility.Collapsed;
                (contextMenu.Items[(int)NetAlbumContextMenuItems.CheckinBrowser] as MenuItem).Visibility = Visibility.Collapsed;
                (contextMenu.Items[(int)NetAlbumContextMenuItems.CopyUrl] as MenuItem).Visibility = Visibility.Collapsed;
                (contextMenu.Items[(int)NetAlbumContextMenuItems.Seperator1] as Separator).Visibility = Visibility.Collapsed;
                (contextMenu.Items[(int)NetAlbumContextMenuItems.Seperator2] as Separator).Visibility = Visibility.Collapsed;
                // The sync item's state is then decided over the whole selection rather than from
                // the clicked row.
                MultiSelectedSynMenuItem(contextMenu);
            }
            else
            {
                (contextMenu.Items[(int)NetAlbumContextMenuItems.CheckinBrowser] as MenuItem).Visibility = Visibility.Visible;
                (contextMenu.Items[(int)NetAlbumContextMenuItems.CopyUrl] as MenuItem).Visibility = Visibility.Visible;
                (contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).IsEnabled = true;
                (contextMenu.Items[(int)NetAlbumContextMenuItems.Modify] as MenuItem).IsEnabled = true;
                (contextMenu.Items[(int)NetAlbumContextMenuItems.Seperator2] as Separator).Visibility = Visibility.Visible;
                // Restores the items that a previous multi-select opening may have hidden or
                // disabled. The sync item and the open-folder item are left to
                // SingleSelectedSynMenuItem.
                SingleSelectedSynMenuItem(contextMenu, item);
            }//如果是一个相册

            // The permission is read for the clicked row's album, even when several rows are
            // selected. Per the branch comments, 0 means public, 1 password and 2 private.
            int albumAuth = NetAlbumDataOperations.GetAlbumAuth(albumID);
            // For example, albumAuth 1 ticks only Items[1]. Any value outside 0 to 2, such as -1,
            // falls through to the last branch and ticks the public item.
            if (albumAuth == 0) //如果相册是公开的
            {
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[0] as MenuItem).IsChecked = true;
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[1] as MenuItem).IsChecked = false;
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[2] as MenuItem).IsChecked = false;
            }
            else if (1 == albumAuth)//如果相册是密码
            {
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[0] as MenuItem).IsChecked = false;
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[1] as MenuItem).IsChecked = true;
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[2] as MenuItem).IsChecked = false;
            }
            else if (2 == albumAuth)//如果相册是私有
            {
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[0] as MenuItem).IsChecked = false;
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[1] as MenuItem).IsChecked = false;
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[2] as MenuItem).IsChecked = true;
            }
            else //可能albumAuth 为-1 时
            {
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[0] as MenuItem).IsChecked = true;//默认为公开,作为保险
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[1] as MenuItem).IsChecked = false;
                ((contextMenu.Items[(int)NetAlbumContextMenuItems.ChangePrivacy] as MenuItem).Items[2] as MenuItem).IsChecked = false;
            }
        }

        /// <summary>
        /// 显示单个相册同步菜单项
        /// </summary>
        /// <param name="menu"></param>
        private void SingleSelectedSynMenuItem(ContextMenu menu, ListBoxItem item)
        {
            // A null menu leaves everything unchanged.
            if (menu != null)
            {
                string folderID = string.Empty;
                string location = string.Empty;
                // Returns which kind of sync target the album is bound to and outputs the bound
                // folder id and location. Only the kind is used here.
                NetSynTo nst = NetAlbumDataOperations.NetAlbumSynToWhichAlbum((item.Content as NetAlbumDataInfo).NetAlbumIDProperty, out folderID, out location);
                // For CHOOSED the method returns without touching SynToLocal or OpenDisk. Those
                // items keep whatever state the previous opening left them in.
                if (NetSynTo.CHOOSED == nst)
                {
                    //本身是从本地文件夹同步到相册里的，就不能再次同步菜单项没有
                    return;
                }
                else if (NetSynTo.LOCAL == nst)
                {
                    //第一个菜单项:打开同步文件夹
                    (menu.Items[(int)NetAlbumContextMenuItems.SynToLocal] as MenuItem).Visibility = Visibility.Visible;
                    // The sync item is enabled only while the album's IsNotSyn flag is true. The
                    // open-folder item below is shown either way.
                    if ((item.Content as NetAlbumDataInfo).IsNotSyn)
                    {
                        (menu.Items[(int)NetAlbumContextMenuItems.SynToLocal] as MenuItem).IsEnabled = true;
                    }
                    else
                    {
                        (menu.Items[(int)NetAlbumContextMenuItems.SynToLocal] as MenuItem).IsEnabled = false;
                    }
                    //第2个菜单项:取消同步
                    (menu.Items[(int)NetAlbumContextMenuItems.OpenDisk] as MenuItem).Visibility = Visibility.Visible;
                }
                else
                {
                    //可能字典找不到，可能是设值出问题
                    (menu.Items[(int)NetAlbumContextMenuItems.SynToLocal] as MenuItem).IsEnabled = true;
                    (menu.Items[(int)NetAlbumContextMenuItems.OpenDisk] as MenuItem).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)NetAlbumContextMenuItems.Seperator1] as Separator).Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 点击"显示同步到本地文件夹菜单选项" 是否可见
        /// </summary>
        public void MultiSelectedSynMenuItem(ContextMenu contextMenu)
        {
            (contextMenu.Items[(int)NetAlbumContextMenuItems.SynToLocal] as MenuItem).Visibility = Visibility.Visible;
            // Counts the selected albums whose SynStateProperty equals NetSynChose.NetAlbum. Items
            // that are not NetAlbumDataInfo are never counted.
            int SynedCount = 0;//已经同步到本地文件夹的相册个数
            NetAlbumDataInfo album = null;
            for (int i = 0; i < GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count; i++)
            {
                album = GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems[i] as NetAlbumDataInfo;
                if (album != null && album.SynStateProperty == (int)NetSynChose.NetAlbum)
                {
                    SynedCount += 1;
                }
            }
            // The sync item is disabled only when every selected album was counted. For example, 3
            // selected with 3 counted disables it, while 3 selected with 2 counted enables it.
            if (SynedCount == GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count)
            {
                (contextMenu.Items[(int)NetAlbumContextMenuItems.SynToLocal] as MenuItem).IsEnabled = false;
            }
            else
            {
                (contextMenu.Items[(int)NetAlbumContextMenuItems.SynToLocal] as MenuItem).IsEnabled = true;
            }
        }

        /// <summary>
        /// 菜单项响应:打开相册同步文件夹 打开本地图片文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_OpenSynFolderDisk(Object sender, RoutedEventArgs e)
        {
            // The folder opened is the one bound to the single album from SelectedItem.
            m_SelectedAlbumID = GetSelectedAlbumID();
            // The album's XML node stores the guid of the local folder it syncs with. An empty
            // value means no folder is bound, and the user gets the generic failure message.
            string folderID = NetAlbumDataOperations.GetNetAlbumNodeAttribute(m_SelectedAlbumID, XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute);
            if (string.IsNullOrEmpty(folderID))
            {
                MsgBoxWindow tempMsgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_OpenSyncFolder_Fail_Caption"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_OpenSyncFolder_Fail_Descript_Unknow"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                tempMsgBox.Owner = Application.Current.MainWindow;
                tempMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                tempMsgBox.ShowMsgBox(true);
                return;
            }
            // The guid is resolved to a full path through the local folder records. An empty path
            // gets the same generic failure message.
            string tempPathStr = LocalFolderDataOperations.GetFolderNodeAttribute(folderID, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
            if (string.IsNullOrEmpty(tempPathStr))
            {
                MsgBoxWindow tempMsgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_OpenSyncFolder_Fail_Caption"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_OpenSyncFolder_Fail_Descript_Unknow"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                tempMsgBox.Owner = Application.Current.MainWindow;
                tempMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                tempMsgBox.ShowMsgBox(true);
                return;
            }
            // A path that is recorded but no longer on disk gets its own description, distinct
            // from the unknown-failure text.
            if (!Directory.Exists(tempPathStr))
            {
                var msgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_OpenSyncFolder_Fail_Caption"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_OpenSyncFolder_Fail_Descript_DirNotExisted"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                msgBox.ShowMsgBox(true);
                return;
            }
            // Starts the shell executable returned by GetExplorerPath with the folder as its
            // argument. A failure to start is only logged, and the user sees nothing.
            try
            {
                Process.Start(PhoebeGlobalUtil.GetExplorerPath(), tempPathStr);
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("Error Start Exploer.exe: " + ex.Message, true);
            }
            return;
        }

        /// <summary>
        /// 菜单项响应:下载相册img到指定文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_DownloadNetAlbumPhoto(Object sender, RoutedEventArgs e)
        {
            m_SelectedAlbumID = GetSelectedAlbumID();
            // The photo count is checked for the one album from SelectedItem, yet the download
            // further down covers every selected album.
            long photoCount = NetAlbumDataOperations.GetAlbumPhotoCount(m_SelectedAlbumID);
            var item = sender as MenuItem;
            if (photoCount == 0)//相册里没有图片
            {
                // The menu item's logical parent is the ContextMenu, and its placement target is
                // the row that was right-clicked. The empty-album tip is anchored to that row.
                var contextMenu = LogicalTreeHelper.GetParent((DependencyObject)item);
                var listboxItem = (ListBoxItem)ContextMenuService.GetPlacementTarget(contextMenu);
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_NoPhotoExisted_Caption"), listboxItem);
                return;
            }
            string strFolderPath = "";
            try
            {
                // The folder dialog opens expanded at the last download folder that was saved to
                // OptionsManager.
                var folderBrowser = new FolderDialog();
                folderBrowser.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(folderBrowser);
                folderBrowser.SelectedImagePath = OptionsManager.Download_DefaultPath;
                folderBrowser.ExpandToPath();
                folderBrowser.ShowWindowAnimation();
                // ShowDialog returns a nullable bool, and only an explicit true proceeds. Closing
                // the dialog or cancelling downloads nothing.
                if (folderBrowser.ShowDialog() == true)//点击选择当前目录时返回OK
                {
                    strFolderPath = folderBrowser.SelectedImagePath;

                    // The length check runs on the path as chosen, before a trailing separator is
                    // added.
                    if (PhoebeGlobalUtil.IsExceedMaxFolderPathLength(strFolderPath))
                    {
                        var msgBox = new MsgBoxWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_ExceedDownloadFolderLengthHead"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_ExceedDownloadFolderLengthTip"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                        msgBox.Owner = Application.Current.MainWindow;
                        msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                        msgBox.ShowMsgBox(true);
                        return;
                    }

                    // Ensures the path ends in a backslash, so "D:\Pics" becomes "D:\Pics\", while
                    // "D:\Pics\" stays unchanged.
                    if (strFolderPath[strFolderPath.Length - 1] != '\\')//结尾没有"\",增加
                    {
                        strFolderPath += "\\";
                    }
                    // Saves the chosen folder so the next download dialog starts there.
                    OptionsManager.Download_DefaultPath = strFolderPath;//记录到option里面
                    // Copies the current selection into a fixed array, so the loop below works on
                    // a set that cannot change while the downloads are being started.
                    NetAlbumDataInfo[] temp = new NetAlbumDataInfo[GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count];
                    GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.CopyTo(temp, 0);

                    foreach (NetAlbumDataInfo item2 in temp)
                    {
                        // Each selected album gets its own download call into the same folder. The
                        // photo count check above was done only for the primary selection.
                        GlobalManager.g_NetAlbumManage.DownLoadPhoto(false, item2.NetAlbumIDProperty, strFolderPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog or the download calls is logged, and nothing is
                // shown to the user.
                PhoebeGlobalTrace.WriteMsgLog(ex.ToString(), true);
            }
        }

        /// <summary>
        /// 菜单项响应:多个相册同步到本地文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_SynchronousNetAlbumToLocalFolder(Object sender, RoutedEventArgs e)
        {
            // The menu item's top-left corner in screen coordinates serves as the anchor for the
            // dialogs the sync paths open.
            var point = (sender as MenuItem).PointToScreen(new Point(0, 0));
            // More than one selected album takes the batch path. One or none takes the
            // single-album path, which resolves its album through GetSelectedAlbumID.
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count > 1)//多个相册,应该不会超过
            {
                MultiSynToNetAlbum(point);
                return;
            }
            SingleSynToNetAlbum(point);
        }

        /// <summary>
        /// Works in two passes over the selection. The first pass validates: it counts empty albums
        /// and prompts once about them, aborts on an album still transferring or bound to a locked
        /// local folder, and notes whether any album is not yet synced. The user then picks either
        /// a binding dialog or a parent folder. The second pass binds already-synced albums to
        /// their existing folders and gives each unsynced album a new folder named after it.
        /// </summary>
        private void MultiSynToNetAlbum(Point point)
        {
            NetAlbumDataInfo album = null;
            bool isContinue = true;
            // Stays true only if no non-empty selected album has the NotSyn state. It decides
            // which dialog is shown after the first pass.
            bool bLocal = true;
            string folderID = string.Empty;
            string location = string.Empty;
            bool isBubbleFlag = false;
            int emptyAlbumCount = 0;
            for (int i = 0; i < GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count; i++)
            {
                album = GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems[i] as NetAlbumDataInfo;
                if (album == null)
                {
                    continue;
                }
                if (album.PhotosCountProperty == 0)
                {
                    // The prompt about empty albums is shown once per call, however many empty
                    // albums are selected. Each empty album is still counted and skipped.
                    if (!isBubbleFlag)
                    {
                        //当前相册中的照片为空，不能下载。
                        //相册同步里有空相册，无法同步。下一步操作：同步留下的相册，或者取消操作。
                        MsgBoxWindow tipMsgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_MultiSynToLocalHead"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_MultiSynToLocalTip"), "", "", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_MultiSynContinueDownSyn"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                        tipMsgBox.Owner = Application.Current.MainWindow;
                        tipMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                        tipMsgBox.ShowMsgBox(true);
                        isBubbleFlag = true;//多选 气泡提示只弹出一次
                    }
                    emptyAlbumCount += 1;//量度是否全是空相册
                    continue;
                }
                // For an album still marked as syncing, the whole operation aborts if either
                // transfer monitor window is visible. Otherwise the album's syncing mark is
                // removed and validation goes on.
                if (AlbumsSynHelper.IsSyning(album.NetAlbumIDProperty))
                {
                    if (TranJobsMonitor.UniqueInstanceUp.Visibility == Visibility.Visible
                        || TranJobsMonitor.UniqueInstanceDown.Visibility == Visibility.Visible)
                    {
                        //相册正在同步
                        //当前相册正在同步中，不能进行此操作，请稍候再使用。
                        var tipMsgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_SynTraning"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                        tipMsgBox.Owner = Application.Current.MainWindow;
                        tipMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                        tipMsgBox.ShowMsgBox(true);
                        isContinue = false;
                        break;
                    }
                    else
                    {
                        AlbumsSynHelper.Remove(album.NetAlbumIDProperty);
                    }
                }
                // A single unsynced album switches the flow from the binding dialog to asking for
                // a parent folder.
                if (album.SynStateProperty == (int)NetSynChose.NotSyn)
                {
                    bLocal = false;
                }
                else if (album.SynStateProperty == (int)NetSynChose.LocalFolder)//当前相册是否已经被同步到本地了
                {
                    // Only the folder id is needed here, to read the bound folder's lock
                    // attribute.
                    NetAlbumDataOperations.NetAlbumSynToWhichAlbum(album.NetAlbumIDProperty, out folderID, out location);
                    string lockStr = LocalFolderDataOperations.GetFolderNodeAttribute(folderID, XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute);
                    if (!string.IsNullOrEmpty(lockStr))
                    {
                        // The stored string is compared with true.ToString(), which is "True". The
                        // comparison is ordinal and case-sensitive, so a value stored as "true"
                        // would not count as locked.
                        if (lockStr == true.ToString())
                        {
                            MsgBoxWindow tipMsgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_SyncState_UnlockLocalFolder"), PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_SyncState_UnlockLocalFolderTip"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                            tipMsgBox.Owner = Application.Current.MainWindow;
                            tipMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                            tipMsgBox.ShowMsgBox(true);
                            isContinue = false;
                            break;
                        }
                    }
                }
            }

            // Set when an album is still transferring or its folder is locked. Nothing has been
            // bound or created at that point.
            if (!isContinue)//当前选中相册集合个数与当前相册集合不符
            {
                return;
            }
            // If every selected album is empty, there is nothing to sync. For example, 2 selected
            // and 2 empty returns here; entries that are not NetAlbumDataInfo are skipped and not
            // counted, so they keep this test from passing.
            if (emptyAlbumCount == GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count)//如果全部为空相册,直接跳出
            {
                return;
            }
            string folderPath = string.Empty;
            // When no non-empty album is unsynced, the binding dialog is shown and a false result
            // cancels. Otherwise a parent folder is asked for, and an empty answer cancels.
            if (bLocal)//选中的相册没有已经同步到本地文件夹的
            {
                if (!GlobalManager.g_NetAlbumManage.ShowSynToLocalFolderBindingDialog())
                {
                    return;
                }
            }
            else
            {
                folderPath = GlobalManager.g_NetAlbumManage.GetSynFolderPathFromDialog();
                if (string.IsNullOrEmpty(folderPath))
                {
                    return;
                }
            }

            string path = string.Empty;
            string RemindMsg = string.Empty;
            // Counts repeated album names within this batch, so that unsynced albums with the same
            // name get distinct folder names.
            Dictionary<string, int> tempSameAlbum = new Dictionary<string,int>();
            for (int i = 0; i < GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count; i++)
            {
                album = GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems[i] as NetAlbumDataInfo;
                if (album != null && album.PhotosCountProperty != 0)//处理非空相册
                {
                    // An album already synced to a local folder is re-bound to that same folder.
                    // RemindMsg is reused here to hold the folder's full path.
                    if (album.SynStateProperty == (int)NetSynChose.LocalFolder)//已经同步到本地文件夹
                    {
                        NetAlbumDataOperations.NetAlbumSynToWhichAlbum(album.NetAlbumIDProperty, out folderID, out location);//返回location为全路径
                        RemindMsg = LocalFolderDataOperations.GetFolderNodeAttribute(folderID, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
                        //绑定已经同步到本地文件夹的相册
                        GlobalManager.g_NetAlbumManage.ProcessSynToLocalFolderBinding(album.NetAlbumIDProperty, folderID, RemindMsg);
                    }
                    else if (album.SynStateProperty == (int)NetSynChose.NotSyn)//还没有同步到本地文件夹
                    {
                        #region 为相对应的选中相册分配同步文件夹
                        // RemindMsg now holds the album name, which becomes the new folder's name.
                        RemindMsg = GlobalManager.g_NetAlbumManage.GetAlbumName(album.NetAlbumIDProperty);//获得当前相册名称
                        // The first occurrence of a name keeps it unchanged and stores 0. Later
                        // ones get a suffix: three albums named "Trip" map to "Trip", "Trip_1" and
                        // "Trip_2".
                        if (tempSameAlbum.ContainsKey(RemindMsg))
                        {
                            tempSameAlbum[RemindMsg]++;
                            RemindMsg = RemindMsg + "_" + tempSameAlbum[RemindMsg].ToString();
                        }
                        else
                        {
                            tempSameAlbum.Add(RemindMsg, 0);
                        }
                        if (!string.IsNullOrEmpty(RemindMsg))
                        {
                            // Combines the chosen parent folder with the name into the folder to
                            // create. An empty result stops the whole batch, and the albums
                            // handled earlier in this loop keep the folders already assigned to
                            // them.
                            path = GlobalManager.g_NetAlbumManage.GetSynFolderPath(folderPath, RemindMsg);
                            if (string.IsNullOrEmpty(path))
                            {
                                return;
                            }

                            // Sets the new folder up for this album without showing the binding
                            // dialog.
                            GlobalManager.g_NetAlbumManage.NetAlbumSynToLocalFolderNoBinding(path, album.NetAlbumIDProperty);
                        }
                        #endregion
                    }
                }
            }
            tempSameAlbum.Clear();
        }

        private void SingleSynToNetAlbum(Point point)
        {
            // The album comes from SelectedItem, through the shared id.
            m_SelectedAlbumID = GetSelectedAlbumID();
            // Empty albums are refused with a message before any sync dialog opens.
            long photoCount = NetAlbumDataOperations.GetAlbumPhotoCount(m_SelectedAlbumID);
            if (photoCount == 0)//相册里没有图片
            {
                var emptyMsgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_NoPhotoExisted_Caption"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_NoPhotoExisted_Descript_Sync"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                emptyMsgBox.Owner = Application.Current.MainWindow;
                emptyMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                emptyMsgBox.ShowMsgBox(true);
                return;
            }
            string folderID = "";
            string path = "";
            // The result decides the target. CHOOSED syncs into another album at the returned
            // location, and every other result goes to the local-folder flow with the returned
            // folder id.
            NetSynTo nst = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(m_SelectedAlbumID, out folderID, out path);
            if (nst == (NetSynTo.CHOOSED))//同步到相册
            {
                GlobalManager.g_NetAlbumManage.NetALbumSynToChoseAlbum(point, path);
            }
            else//同步到本地文件夹
            {
                GlobalManager.g_NetAlbumManage.NetAlbumSynToLocalFolder(point, folderID);
            }
            return;
        }
        /// <summary>
        /// 菜单项响应:同步相册中的img到其它相册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_SynchronousNetAlbumToChoseAlbum(Object sender, RoutedEventArgs e)
        {
            // Uses the same empty check and the same branch on NetAlbumSynToWhichAlbum as
            // SingleSynToNetAlbum. The only difference is that the anchor point comes from the
            // menu item here.
            m_SelectedAlbumID = GetSelectedAlbumID();
            long photoCount = NetAlbumDataOperations.GetAlbumPhotoCount(m_SelectedAlbumID);
            if (photoCount == 0)//相册里没有图片
            {
                var emptyMsgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_NoPhotoExisted_Caption"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_NoPhotoExisted_Descript_Sync"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                emptyMsgBox.Owner = Application.Current.MainWindow;
                emptyMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                emptyMsgBox.ShowMsgBox(true);
                return;
            }
            // The anchor is computed only after the empty check has passed.
            var point = (sender as MenuItem).PointToScreen(new Point(0, 0));
            string folderID = "";
            string path = "";
            NetSynTo nst = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(m_SelectedAlbumID, out folderID, out path);
            if (nst == (NetSynTo.CHOOSED))
            {
                GlobalManager.g_NetAlbumManage.NetALbumSynToChoseAlbum(point, path);
            }
            else
            {
                GlobalManager.g_NetAlbumManage.NetAlbumSynToLocalFolder(point, folderID);
            }
            return;
        }

        /// <summary>
        /// 菜单项响应:刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_RefreshNetAlbum(Object sender, RoutedEventArgs e)
        {
            // Resolves the selection first, so the manager's SelectedAlbumID is current when
            // Refresh runs.
            m_SelectedAlbumID = GetSelectedAlbumID();
            GlobalManager.g_NetAlbumManage.Refresh();
            // Marks the photo list as showing an online album. NetAlbum_Drop reads this type to
            // decide whether dropped photos are uploaded or moved.
            FManagerDatas.s_lstPhotosShow.AlbumType = AlbumType.NetAlbum;
        }

        /// <summary>
        /// 菜单项响应:新建
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_NewNetAlbum(Object sender, RoutedEventArgs e)
        {
            // Updates the shared selected id as a side effect. NewAlbum receives only the anchor
            // point.
            m_SelectedAlbumID = GetSelectedAlbumID();
            
            var point = (sender as MenuItem).PointToScreen(new Point(0, 0));
            GlobalManager.g_NetAlbumManage.NewAlbum(point);
        }

        /// <summary>
        /// 菜单项响应:修改相册属性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_ModifyNetAlbum(Object sender, RoutedEventArgs e)
        {
            // The album whose properties are edited is the one from SelectedItem.
            m_SelectedAlbumID = GetSelectedAlbumID();

            var point = (sender as MenuItem).PointToScreen(new Point(0, 0));
            GlobalManager.g_NetAlbumManage.ModifyNetAlbum(point, m_SelectedAlbumID);
        }

        /// <summary>
        /// 菜单项响应:删除相册项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_DeleteNetAlbum(Object sender, RoutedEventArgs e)
        {
            // With nothing selected, the handler does nothing.
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count > 0)
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count == 1)//一个相册
                {
                    // A single selection reads the album straight from SelectedItem rather than
                    // going through GetSelectedAlbumID.
                    m_SelectedAlbumID = (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItem as NetAlbumDataInfo).NetAlbumIDProperty;
                    // Per the branch comment, sync state 2 means the album is synced to a local
                    // folder. That case calls the DeleteAlbum overload without the "false"
                    // argument.
                    int iSynState = NetAlbumDataOperations.GetAlbumSynState(m_SelectedAlbumID);
                    if (2 == iSynState)//如果已经同步到本地文件夹
                    {
                        string s = NetAlbumDataOperations.GetNetAlbumNodeAttribute(m_SelectedAlbumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute);
                        // Names longer than 6 characters are cut in the prompt, so "Mountains"
                        // appears as "Mounta...". Shorter names appear whole.
                        var msgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DeleteAlbumDialog_Confirm_Head") + (s.Length > 6 ? s.Substring(0, 6) + "..." : s) + PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DeleteAlbumDialog_Confirm_End"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                        msgBox.Owner = Application.Current.MainWindow;
                        msgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                        // FB_BUTTON_ONE is passed as the focused button, ahead of the cancel
                        // button; ShowMsgBox must then return true for the delete to go ahead.
                        msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE);
                        // Anything other than true, including null, cancels the delete.
                        if (msgBox.ShowMsgBox(true) != true)
                        {
                            return;
                        }
                        // The end tag carries the row index the list had selected before the
                        // delete.
                        NetAlbumNormalHelper.UniqueInstance.DeleteAlbum(m_SelectedAlbumID, BuildDeleteAlbumEndTag(GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedIndex));
                    }
                    else
                    {
                        string s = NetAlbumDataOperations.GetNetAlbumNodeAttribute(m_SelectedAlbumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute);
                        var msgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DeleteAlbumDialog_Confirm_Head") + (s.Length > 6 ? s.Substring(0, 6) + "..." : s) + PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DeleteAlbumDialog_Confirm_End"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                        msgBox.Owner = Application.Current.MainWindow;
                        msgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                        msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE);
                        if (msgBox.ShowMsgBox(true) != true)
                        {
                            return;
                        }
                        NetAlbumNormalHelper.UniqueInstance.DeleteAlbum(m_SelectedAlbumID, "false", BuildDeleteAlbumEndTag(GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedIndex));
                    }
                }
                else//多个相册
                {
                    if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count == 0)
                    {
                        return;
                    }
                    // The batch gets one confirmation for all albums, and no album names are
                    // shown.
                    var msgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_DeleteAlbumsDialog_Confirm"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    msgBox.Owner = Application.Current.MainWindow;
                    msgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                    msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE);
                    if (msgBox.ShowMsgBox(true) != true)
                    {
                        return;
                    }
                    // The selected index is captured once, before any delete is issued, so every
                    // tag in the batch refers to the same starting row.
                    int dataGridIndex = GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedIndex;
                    // Walks the selection from last to first. Only the final call, for index 0,
                    // carries the "end;index" tag, and the earlier calls pass an empty tag.
                    for (int i = GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count - 1; i >= 0; i--)
                    {
                        NetAlbumDataInfo item = GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems[i] as NetAlbumDataInfo;
                        m_SelectedAlbumID = item.NetAlbumIDProperty;
                        // Each album's sync state picks its overload, as in the single-album case.
                        // State 2 omits the "false" argument.
                        int iSynState = NetAlbumDataOperations.GetAlbumSynState(m_SelectedAlbumID);
                        if (i == 0)
                        {
                            if (2 == iSynState)
                            {
                                NetAlbumNormalHelper.UniqueInstance.DeleteAlbum(m_SelectedAlbumID, BuildDeleteAlbumEndTag(dataGridIndex));
                            }
                            else
                            {
                                NetAlbumNormalHelper.UniqueInstance.DeleteAlbum(m_SelectedAlbumID, false.ToString(), BuildDeleteAlbumEndTag(dataGridIndex));
                            }
                        }
                        else
                        {
                            if (2 == iSynState)
                            {
                                NetAlbumNormalHelper.UniqueInstance.DeleteAlbum(m_SelectedAlbumID, string.Empty);
                            }
                            else
                            {
                                NetAlbumNormalHelper.UniqueInstance.DeleteAlbum(m_SelectedAlbumID, false.ToString(), string.Empty);
                            }
                        }
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// 构造删除相册末端数据标签
        /// end; index "end;0"
        /// </summary>
        /// <param name="index"></param>
        /// <returns>标签</returns>
        private string BuildDeleteAlbumEndTag(int index)
        {
            // Joins the index to the "end;" prefix, so index 3 gives "end;3" and index -1 gives
            // "end;-1".
            return "end;" + index.ToString();
        }

        /// <summary>
        /// 菜单项响应:查看相册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_SeeNetAlbum(Object sender, RoutedEventArgs e)
        {
            // Resolves the album from SelectedItem before building the browser request.
            m_SelectedAlbumID = GetSelectedAlbumID();

            try
            {
                // Passes the account name, session token and album id to open the album in a
                // browser. Any exception is logged and not shown.
                CommunicationUtil.OpenNetAlbumWithBrowerByAlbumId(AccountInfo.username, AccountInfo.token, m_SelectedAlbumID.ToString());
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("See NetAlbum error: " + ex.Message.ToString(), true);
            }
            // The usage message is posted outside the try, so it is sent even when opening the
            // browser failed.
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.FRIEND_CLICKNETALBUM_RIGHTMENU);
        }

        /// <summary>
        /// 菜单项响应:查看博客相册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_SeeBlogNetAlbum(Object sender, RoutedEventArgs e)
        {
            // The blog variant of the album view. It resolves the album the same way and logs
            // failures the same way, but posts no usage message.
            m_SelectedAlbumID = GetSelectedAlbumID();

            try
            {
                CommunicationUtil.OpenBlogAlbumWithBrowerByAlbumID(AccountInfo.username, AccountInfo.token, m_SelectedAlbumID.ToString());
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("See NetAlbum error: " + ex.Message.ToString(), true);
            }
        }

        /// <summary>
        /// 菜单项响应:复制博客相册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_CopyBlogURL(Object sender, RoutedEventArgs e)
        {
            m_SelectedAlbumID = GetSelectedAlbumID();
            string url = string.Empty;
            // Accounts that IsSpecialUser reports get a different URL template. Both templates are
            // formatted with the user name and then the album id.
            if (CommunicationGlobalUtil.IsSpecialUser(AccountInfo.username))
            {
                url = string.Format(CommunicationGlobalUtil.sCopyBlogAlbumByAlbumIDSpecialUserUrl, AccountInfo.username, m_SelectedAlbumID);
            }
            else
            {
                url = string.Format(CommunicationGlobalUtil.sCopyBlogAlbumByAlbumIDUrl, AccountInfo.username, m_SelectedAlbumID);
            }
            // Clipboard calls can throw when another process holds the clipboard. A failure is
            // logged, and the copied-link tip is not shown.
            try
            {
                Clipboard.Clear();
                Clipboard.SetText(url);
                GlobalManager.g_MainWindow.ShowCopyURLTip();
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("Copy Blog album URL Error " + ex.Message.ToString(), true);
            }
        }

        /// <summary>
        /// 菜单项响应:复制我的相册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_CopyAlbumURL(Object sender, RoutedEventArgs e)
        {
            m_SelectedAlbumID = GetSelectedAlbumID();
            // A single template is formatted with the user name and the album id. There is no
            // special-user branch here.
            string url = string.Format(CommunicationGlobalUtil.sCopyNetAlbumByAlbumIDUrl, AccountInfo.username, m_SelectedAlbumID);
            try
            {
                Clipboard.Clear();
                Clipboard.SetText(url);
                GlobalManager.g_MainWindow.ShowCopyURLTip();
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("Copy  album URL Error " + ex.Message.ToString(), true);
            }
        }

        /// <summary>
        /// hide: 菜单项响应:相册属性-公开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_AlbumPublicProperty(Object sender, RoutedEventArgs e)
        {
            m_SelectedAlbumID = GetSelectedAlbumID();
            // Switching to public passes an empty password.
            GlobalManager.g_NetAlbumManage.ModifyAlbumAuth(m_SelectedAlbumID, (int)AuthType.Public, "");
        }

        /// <summary>
        /// 菜单项响应:相册属性-密码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_AlbumPassProperty(Object sender, RoutedEventArgs e)
        {
            m_SelectedAlbumID = GetSelectedAlbumID();

            // Asks for the new album password in a modal dialog owned by the main window.
            var passDialog = new LockAlbum();
            passDialog.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(passDialog);
            passDialog.ShowWindowAnimation();
            string inputPass;
            // A cancelled or closed dialog leaves the album's permission unchanged.
            if (passDialog.ShowDialog() != true)
                return;

            inputPass = passDialog.GetPassword();
            // The password typed into the dialog is passed along with the password permission
            // type.
            GlobalManager.g_NetAlbumManage.ModifyAlbumAuth(m_SelectedAlbumID, (int)AuthType.Password, inputPass);
        }

        /// <summary>
        /// 菜单项响应:相册属性-私有
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_AlbumPrivateProperty(Object sender, RoutedEventArgs e)
        {
            m_SelectedAlbumID = GetSelectedAlbumID();
            // Switching to private passes an empty password, as the public case does.
            GlobalManager.g_NetAlbumManage.ModifyAlbumAuth(m_SelectedAlbumID, (int)AuthType.Private, "");
        }

        /// <summary>
        /// Makes the row the online list's only selection, so SelectedItem is that row.
        /// </summary>
        private static void SelectRowOnly(ListBoxItem item)
        {
            // Leaves the selection alone when the row is already the only selected one. Otherwise
            // it clears the list and selects the row, so with rows A and B selected and B's button
            // clicked, only B stays selected.
            ListBox list = GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox;
            if (!item.IsSelected || list.SelectedItems.Count > 1)
            {
                list.UnselectAll();
                item.IsSelected = true;
            }
        }

        public void NetAlbumSynButton_Click(Object sender, RoutedEventArgs args)
        {
            // Walks the visual ancestors of the button up to the root. On reaching the ListBoxItem
            // it makes that row the only selection and resolves its id. If no ListBoxItem is
            // found, the id from the previous handler is used.
            var obj = VisualTreeHelper.GetParent(sender as DependencyObject);
            while (obj != null)
            {
                if (obj is ListBoxItem)
                {
                    var item = obj as ListBoxItem;
                    SelectRowOnly(item);
                    m_SelectedAlbumID = GetSelectedAlbumID();
                    GlobalManager.g_NetAlbumManage.SelectedAlbumID = m_SelectedAlbumID;
                }
                obj = VisualTreeHelper.GetParent(obj);
            }

            // The count is read for the id stored above, which is the clicked row when the walk
            // found one.
            long nPhotoCount = NetAlbumDataOperations.GetAlbumPhotoCount(m_SelectedAlbumID);
            if (nPhotoCount == 0)//相册里没有图片
            {
                MsgBoxWindow tempMsgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_NoPhotoExisted_Caption"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_NoPhotoExisted_Descript_Sync"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                tempMsgBox.Owner = Application.Current.MainWindow;
                tempMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                tempMsgBox.ShowMsgBox(true);
                return;
            }
            // The sync dialogs are anchored at the button's top-left corner on screen.
            Point pos = (sender as Button).PointToScreen(new Point(0, 0));
            string folderID = string.Empty;
            string folderPath = string.Empty;
            // The same branch as the menu's sync handlers: CHOOSED syncs into another album, and
            // every other result goes to the local-folder flow.
            NetSynTo nst = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(m_SelectedAlbumID, out folderID, out folderPath);
            if (nst == (NetSynTo.CHOOSED))
            {
                GlobalManager.g_NetAlbumManage.NetALbumSynToChoseAlbum(pos, folderPath);
            }
            else
            {
                GlobalManager.g_NetAlbumManage.NetAlbumSynToLocalFolder(pos, folderID);
            }
            return;
        }

        public void NetAlbumPropsButton_Click(Object sender, RoutedEventArgs args)
        {
            // Selects the button's row the same way as NetAlbumSynButton_Click.
            var obj = VisualTreeHelper.GetParent(sender as DependencyObject);
            while (obj != null)
            {
                if (obj is ListBoxItem)
                {
                    var item = obj as ListBoxItem;
                    SelectRowOnly(item);
                    m_SelectedAlbumID = GetSelectedAlbumID();
                    GlobalManager.g_NetAlbumManage.SelectedAlbumID = m_SelectedAlbumID;
                }
                obj = VisualTreeHelper.GetParent(obj);
            }
            // The properties dialog opens only while something is selected.
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count != 0)
            {
                Point pos = (sender as Button).PointToScreen(new Point(0, 0));
                // The id is resolved again from SelectedItem before being passed to
                // ModifyNetAlbum.
                m_SelectedAlbumID = GetSelectedAlbumID();
                GlobalManager.g_NetAlbumManage.ModifyNetAlbum(pos, m_SelectedAlbumID);
            }
            return;
        }

        private void NetAlbum_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The sender is taken to be the row template's root Grid, whose visual parent is the
            // ListBoxItem.
            object item = VisualTreeHelper.GetParent(sender as Visual);
            // Selected rows get no hover animation and keep their selected look.
            if ((item as ListBoxItem).IsSelected)
                return;

            // The storyboard is looked up by key in the main window's resources. If it is missing,
            // nothing happens.
            Storyboard stb = Application.Current.MainWindow.Resources["SB_NetAlbum_Over"] as Storyboard;
            if (stb != null)
            {
                (sender as Grid).BeginStoryboard(stb);
            }
        }
        private void NetAlbum_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The same row lookup and selected-row skip as MouseEnter, but it plays the hide
            // storyboard.
            object item = VisualTreeHelper.GetParent(sender as Visual);
            if ((item as ListBoxItem).IsSelected)
                return;
            
            Storyboard stb = Application.Current.MainWindow.Resources["SB_NetAlbum_Hide"] as Storyboard;
            if (stb != null)
            {
                (sender as Grid).BeginStoryboard(stb);
            }
        }
        private void NetAlbum_DragEnter(object sender, DragEventArgs e)
        {
            // Dragging over a row reuses the hover animation. Null event args are passed because
            // the mouse handlers never read them.
            NetAlbum_MouseEnter(sender, null);
        }
        private void NetAlbum_DragLeave(object sender, DragEventArgs e)
        {
            NetAlbum_MouseLeave(sender, null);
        }
        private void NetAlbum_Drop(object sender, DragEventArgs e)
        {
            // Only a drag payload of type List<RightShowPhoto> is accepted. Any other data leaves
            // the drop without effect.
            List<RightShowPhoto> data = null;
            if (e.Data.GetDataPresent(typeof(List<RightShowPhoto>)))
            {
                data = e.Data.GetData(typeof(List<RightShowPhoto>)) as List<RightShowPhoto>;
            }
            if (data == null)
            {
                return;
            }

            // The target album is the row the photos were dropped on, found through the sender's
            // visual parent.
            var listItem = VisualTreeHelper.GetParent(sender as DependencyObject) as ListBoxItem;
            var album = listItem.Content as NetAlbumDataInfo;
            if (album == null)
                return;

            // What happens depends on the album type currently shown in the photo list. For a
            // TEMPALBUM, the upload is queued on the dispatcher with BeginInvoke, so it runs after
            // the drop handler has returned.
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.TEMPALBUM)
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Threading.ThreadStart(() =>
                                                             {
                                                                 UploadDragFileToAlbum(data, album.NetAlbumIDProperty);
                                                             }));
                }
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NOTEALBUM)
            {
                // For a NOTEALBUM, the upload starts right away on the current thread.
                UploadDragFileToAlbum(data, album.NetAlbumIDProperty);
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                // For an online album, the photos move from the album the manager holds as
                // selected to the drop target. Dropping onto that same album does nothing, and
                // other album types are ignored.
                long fromAlbumID = GlobalManager.g_NetAlbumManage.SelectedAlbumID;
                long toAlbumID = album.NetAlbumIDProperty;
                if (fromAlbumID == toAlbumID)
                {
                    return;
                }
                // Collects the photo ids of the dragged items into the untyped ArrayList that
                // MovePhoto takes. The move runs only when at least one id was collected.
                var photoIDList = new ArrayList();
                foreach (RightShowPhoto item in data)
                {
                    photoIDList.Add(item.PhotoProperty.PhotoIDProperty);
                }
                if (photoIDList.Count > 0)
                {
                    NetAlbumNormalHelper.UniqueInstance.MovePhoto(OperationType.RightMoveToAlbum, fromAlbumID, toAlbumID, photoIDList);
                }
            }
        }

        /// <summary>
        /// Uploads the dragged photos that still exist on disk to one album. If the upload-type
        /// reminder option is on, the user first chooses the upload type and an optional text
        /// watermark.
        /// </summary>
        private void UploadDragFileToAlbum(List<RightShowPhoto> data, long albumID)
        {
            var imageList = new List<string>();
            string firstUploadImagePath = string.Empty;
            foreach (RightShowPhoto item in data)
            {
                // Items whose file no longer exists are left out of the upload.
                if (System.IO.File.Exists(item.PhotoProperty.FilePath))//数据不一致
                {
                    imageList.Add(item.PhotoProperty.FilePath);
                }
                // Takes the first path without a .gif extension, compared in lower case, as the
                // preview for the upload-type dialog. For example, "a.GIF" is skipped, a path with
                // no extension qualifies, and the file does not have to exist.
                if (string.IsNullOrEmpty(firstUploadImagePath))
                {
                    if (Path.GetExtension(item.PhotoProperty.FilePath).ToLower() != ".gif")
                    {
                        firstUploadImagePath = item.PhotoProperty.FilePath;
                    }
                }
            }
            // If none of the dragged files exists, nothing is uploaded and no dialog is shown.
            if (imageList.Count==0)
            {
                return;
            }
            var addWaterMarkArgs = new AddWaterMarkArgs();
            // With the reminder option on, the dialog starts from the saved default type.
            // Cancelling it aborts the upload.
            if (OptionsManager.RemindConfig_UploadType)
            {
                var waterMarkDlg = new UploadPhotoTypeWindow(AccountInfo.m_sFullusername, firstUploadImagePath);
                waterMarkDlg.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(waterMarkDlg);
                waterMarkDlg.ShowWindowAnimation();
                waterMarkDlg.Activate();
                waterMarkDlg.UpdateTypeProperty = OptionsManager.Upload_DefaultType;
                if (waterMarkDlg.ShowDialog().Value)
                {
                    // The type chosen in the dialog becomes the new default, and the upload call
                    // below reads it back from OptionsManager.
                    OptionsManager.Upload_DefaultType = waterMarkDlg.UpdateTypeProperty;
                    if (waterMarkDlg.m_IsAddWaterMark)
                    {
                        // A watermark is added only when the dialog asks for one. It is always the
                        // word type, with the dialog's text.
                        addWaterMarkArgs.m_IsAddWaterMark = true;
                        addWaterMarkArgs.m_WaterMarkParam.WatermarkType = PhoebeGlobal.WATERMARKTYPE.WORD;
                        addWaterMarkArgs.m_WaterMarkParam.WordOrPicPath = waterMarkDlg.m_sAddWaterMarkStr;
                    }
                }
                else
                {
                    return;
                }
            }
            // With the reminder option off, the saved default type is used and no watermark is
            // added.
            NetAlbumUploadHelper.UniqueInstance.ExecuteUploadPhotosToAlbum(imageList.ToArray(), albumID, OperationType.LocalFileUpdateBySelectAlbum, OptionsManager.Upload_DefaultType, Guid.Empty, addWaterMarkArgs,false);
        }

        private void NetAlbumListBoxItem_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The sender's visual parent is taken to be the row's ListBoxItem.
            var item = VisualTreeHelper.GetParent(sender as DependencyObject);
            var listItem = item as ListBoxItem;
            // For a row that is already selected, the menu is prepared here and the event is
            // marked handled. This stops the routed mouse-down from reaching the list's own
            // handling, so a multi-selection survives the right-click. Unselected rows pass
            // through untouched.
            if (listItem != null && listItem.IsSelected)
            {
                listItem.Focus();
                ContextMenu_Opening(sender, null);
                e.Handled = true;
            }
        }



        private void MenuItem_Click_ChangeAccount(Object sender, RoutedEventArgs e)
        {
            // Logs out first and then starts the main window's login button flow, so the user can
            // sign in with a different account.
            ProcessLogout();
            GlobalManager.g_MainWindow.LoginObbeTiaButtonClick();
        }

        private void MenuItem_Click_Logout(Object sender, RoutedEventArgs e)
        {
            ProcessLogout();
        }
        /// <summary>
        /// The log out is done through the online album section's header button. If the header is
        /// not a NetAlbumFirstLevelHeaderButton, nothing happens.
        /// </summary>
        private void ProcessLogout()
        {
            // The net album header does the log out.
            var button = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_NetAlbum.RealHeader as NetAlbumFirstLevelHeaderButton;
            if (button != null)
            {
                button.AccountUserLogout();
            }
        }
        private void MenuItem_Click_OpenInBrowser(Object sender, RoutedEventArgs e)
        {
            var userName = AccountInfo.username;
            // Opens the user's album home in a browser with the account name and session token.
            // Unlike the per-album handlers, there is no try around this call.
            CommunicationUtil.OpenNetAlbumWithBrower(userName, AccountInfo.token);
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.FRIEND_CLICKNETALBUM_RIGHTMENU);
        }
        private void MenuItem_Click_OpenBlogInBrowser(Object sender, RoutedEventArgs e)
        {
            var userName = AccountInfo.username;
            // The blog variant passes the stored account password rather than the token.
            CommunicationUtil.OpenBlogAlbumWithBrower(userName, AccountInfo.password);
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.FRIEND_CLICKNETALBUM_RIGHTMENU);
        }
        private void MenuItem_Click_CopyAlbumURL(Object sender, RoutedEventArgs e)
        {
            var userName = AccountInfo.username;
            // The URL template is filled with the user name twice, followed by the session token.
            // The token therefore ends up on the clipboard.
            var url = string.Format(CommunicationGlobalUtil.sOpenNetAlbumWithBrowerUrl, userName, userName, AccountInfo.token);
            try
            {
                Clipboard.Clear();
                Clipboard.SetText(url);
                GlobalManager.g_MainWindow.ShowCopyURLTip();
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("Copy User album url error " + ex.Message.ToString(), true);
            }
        }
        private void MenuItem_Click_CopyBlogURL(Object sender, RoutedEventArgs e)
        {
            string url = string.Empty;
            // Chooses between the special-user and regular blog URL templates, as Menu_CopyBlogURL
            // does, but fills in only the user name.
            if (CommunicationGlobalUtil.IsSpecialUser(AccountInfo.username))
            {
                url = string.Format(CommunicationGlobalUtil.sCopyBlogAlbumSpecialUserUrl, AccountInfo.username);
            }
            else
            {
                url = string.Format(CommunicationGlobalUtil.sCopyBlogAlbumUrl, AccountInfo.username);
            }
            try
            {
                Clipboard.Clear();
                Clipboard.SetText(url);
                GlobalManager.g_MainWindow.ShowCopyURLTip();
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("Copy User Blog album url error " + ex.Message.ToString(), true);
            }
        }
    }
}
