using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Com.Zenvalor.Phoebe;
using Com.Zenvalor.Phoebe.CommonDialog;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    public partial class LocalFolderManage : ResourceDictionary
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this dictionary; it starts as true
        /// and is changed only through SetPanel. GetSelectedFolderGuid, GetSelectedFolderName, both
        /// folder-deletion entry points and both worker methods read it to decide between
        /// LocalFolderListBox and LocalFolderTreeView, so it must match the control actually on
        /// screen.
        /// </summary>
        private static bool m_bIsListBoxPanel = true;           //true==surveilListbox     false==surveilTreeview
        /// <summary>
        /// Caps how many selected folders one multi-select upload handles. For example, with 25
        /// folders selected the user is warned first, and if they continue only the first 20 items
        /// of SelectedItems are processed; the other 5 are left untouched.
        /// </summary>
        const int m_iMaxMultiSyn = 20;                          //文件夹(相册)多选时，每次最大文件夹(相册)多选数量
        #region  various items
        /// <summary>
        /// 内相册项的底下的子项的Loaded事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalListBoxItemChild_Loaded(object sender, RoutedEventArgs e)
        {
            // One Loaded handler is shared by Image, Rectangle and TextBlock children of an item
            // template. The three as-casts leave at most one non-null, and the else-if chain below
            // applies the matching "selected" look only when the enclosing ListBoxItem is already
            // selected as the element loads; unselected items keep whatever the template set.
            Image img = sender as Image;
            Rectangle rect = sender as Rectangle;
            TextBlock tb = sender as TextBlock;

            if (img != null)
            {
                // If no ListBoxItem is found above the element, lb is null and the element is left
                // exactly as the template made it.
                ListBoxItem lb = PhoebeGloablUIUtil.TryFindParent<ListBoxItem>(img);

                if (lb != null && lb.IsSelected)
                {
                    // A selected item's image is drawn fully opaque.
                    img.Opacity = 1;
                }
            }
            else if (rect != null)
            {
                ListBoxItem lb = PhoebeGloablUIUtil.TryFindParent<ListBoxItem>(rect);

                if (lb != null && lb.IsSelected)
                {
                    // A selected item's rectangle is drawn at 0.8 opacity, so part of what lies
                    // under it still shows through.
                    rect.Opacity = 0.8;
                }
            }
            else if (tb != null)
            {
                ListBoxItem lb = PhoebeGloablUIUtil.TryFindParent<ListBoxItem>(tb);
                if (lb != null && lb.IsSelected)
                {
                    // A new brush is made on each load rather than a shared one, so changing this
                    // text block's foreground never affects other elements.
                    SolidColorBrush sc = new SolidColorBrush();
                    // All four channels at 255 give a fully opaque white foreground for the text
                    // of a selected item.
                    sc.Color = System.Windows.Media.Color.FromArgb((byte)255, (byte)255, (byte)255, (byte)255);
                    tb.Foreground = sc;
                }
            }
        }
        #endregion

        #region Export
        /// <summary>
        /// Holds the full-path list read by Menu_UpdateFolderToNetAlbum for the folder being
        /// uploaded. It is overwritten on every call to that handler and is not reset afterwards.
        /// </summary>
        private string[] FileList;

        /// <summary>
        /// 设置显示类型(ListBox true/TreeView false)
        /// </summary>
        /// <param name="isListBoxPanel"></param>
        public void SetPanel(bool isListBoxPanel)
        {
            // Because the field is static, this switches the mode for every instance at once,
            // including worker threads started earlier that read the flag when they run.
            m_bIsListBoxPanel = isListBoxPanel;
        }

        /// <summary>
        /// 得到选中文件夹的Guid
        /// </summary>
        /// <returns></returns>
        public string GetSelectedFolderGuid()
        {
            // Besides returning the text, this writes PhoebeGlobalValue.g_FolderGuid as a side
            // effect. A missing control resets that global to Guid.Empty. A control with no
            // selection returns an empty string from the end of the method and leaves the global
            // as it was.
            if (m_bIsListBoxPanel)
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox == null)
                {
                    PhoebeGlobalValue.g_FolderGuid = System.Guid.Empty;
                    return string.Empty;
                }

                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItem != null)
                {
                    // The selected item is cast to LocalFolderDataInfo and its GuidFolderData is
                    // parsed into a Guid. Going through Guid.ToString normalises the returned text
                    // to the lowercase hyphenated form, so callers get the same spelling whatever
                    // case the stored string used.
                    PhoebeGlobalValue.g_FolderGuid = new Guid((GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItem as LocalFolderDataInfo).GuidFolderData);
                    return PhoebeGlobalValue.g_FolderGuid.ToString();
                }
            }
            else
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView == null)
                {
                    PhoebeGlobalValue.g_FolderGuid = System.Guid.Empty;
                    return string.Empty;
                }

                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem != null)
                {
                    // Tree mode reads LocalTreeViewData.FolderGuid from the selected node and
                    // stores it in the same global as the list branch does.
                    PhoebeGlobalValue.g_FolderGuid = new Guid((GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem as LocalTreeViewData).FolderGuid);
                    return PhoebeGlobalValue.g_FolderGuid.ToString();
                }
            }

            // Reached only when the active control exists but has nothing selected.
            return string.Empty;
        }

        /// <summary>
        /// 得到选中文件夹的Name
        /// </summary>
        /// <returns></returns>
        public string GetSelectedFolderName()
        {
            // Mirrors GetSelectedFolderGuid but changes no global state. The list branch returns
            // the item's short path as its name, and the tree branch returns the node's
            // FolderName.
            if (m_bIsListBoxPanel)
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox == null)
                {
                    return string.Empty;
                }

                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItem != null)
                {
                    return (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItem as LocalFolderDataInfo).FolderShortPathProperty;
                }
            }
            else
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView == null)
                {
                    return string.Empty;
                }

                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem != null)
                {
                    return (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem as LocalTreeViewData).FolderName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 根据Guid选择本地文件夹的某个节点，返回操作是否成功
        /// </summary>
        /// <param name="folderGuid"></param>
        /// <returns>-1失败,0没有,1成功</returns>
        public int SelectedAlbumItem(string folderGuid)
        {
            // Null or empty input counts as "nothing to select": the global folder Guid is cleared
            // and 0 is returned without touching either control.
            if (string.IsNullOrEmpty(folderGuid))
            {
                PhoebeGlobalValue.g_FolderGuid = System.Guid.Empty;
                return 0;
            }

            // The global is assigned only if the text parses, so a malformed guid returns -1 and
            // leaves the previous global value in place.
            try
            {
                PhoebeGlobalValue.g_FolderGuid = new System.Guid(folderGuid);
            }
            catch (Exception)
            {
                return -1;
            }

            // The branch is chosen by OptionsManager.LocalShowType rather than by the static panel
            // flag used by the getters above.
            if (OptionsManager.LocalShowType == LocalShowTypes.Parallel)
            {
                // Clearing the multi-selection first means the folder found by
                // SelectedFolderListBoxItem ends up selected on its own instead of beside earlier
                // choices.
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Clear();

                // The result comes entirely from the data source's search by guid: true maps to
                // SUCCESS, and a guid that matches no folder maps to FAIL.
                if (FileManager.UniqueInstance.LocalParallelDataSource.SelectedFolderListBoxItem(folderGuid))
                {
                    return (int)ExportResultEnum.SUCCESS;
                }

                return (int)ExportResultEnum.FAIL;
            }
            else
            {
                // The current tree selection is dropped before SelectSubItemsByGuid runs, so a
                // failed search does not leave the old node looking selected.
                TreeViewItem item = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem as TreeViewItem;

                if (item != null)
                {
                    item.IsSelected = false;
                }

                if (FileManager.UniqueInstance.LocalTreeViewDataSource.SelectSubItemsByGuid(folderGuid, true))
                {
                    return (int)ExportResultEnum.SUCCESS;
                }

                return (int)ExportResultEnum.FAIL;
            }

        }


        #endregion

        #region  Local Listbox Item

        /// <summary>
        /// 右键菜单-->上传相册到网络相册菜单项的响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_UpdateFolderToNetAlbum(object sender, RoutedEventArgs e)
        {
            // A MenuItem's logical parent is its ContextMenu, and the menu's placement target is
            // the element it opened over: a ListBoxItem in list mode, otherwise a tree element.
            // For tree mode the handler reads LocalFolderTreeView.SelectedItem instead, which
            // ContextMenu_Opening has already set to the right-clicked node.
            DependencyObject item = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));

            if (item == null)
            {
                return;
            }

            #region 0、文件检查

            // The list item carries its file count directly. A tree node has no count, so in tree
            // mode it is looked up by folder guid.
            int fileCount = 0;
            if (item is ListBoxItem)
            {
                fileCount = (((item as ListBoxItem).Content) as LocalFolderDataInfo).FilesCountProperty;
            }
            else
            {
                fileCount = LocalFolderDataOperations.GetFileCountByFolderGuid((GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem as LocalTreeViewData).FolderGuid.ToString());
            }


            // An empty folder is reported and the handler stops before the login check, so the
            // user is never asked to sign in just to learn that there is nothing to upload.
            if (fileCount == 0)
            {
                MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_NoPhotoExisted_Caption"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_NoPhotoExisted_Descript"), string.Empty,
                    string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                msgBox.ShowMsgBox(true);
                return;
            }


            Point pt = (sender as MenuItem).PointToScreen(new Point(0, 0));
            #endregion 文件检查


            // If no account is signed in, the login flow is shown, and a false result (for example
            // a cancelled login) aborts the upload.
            if (!Com.Zenvalor.Phoebe.Communication.AccountInfo.IsLoginIn())
            {
                if (!Com.Zenvalor.Phoebe.Communication.LoginAssistant.DoLogin())
                {
                    return;
                }
            }
            // The folder id and display name are read again after login rather than reused from
            // the count step, from the same sources: the list item's content or the tree's current
            // selection.
            string id = "";
            string folderName = "";

            if (item is ListBoxItem)
            {
                id = (((item as ListBoxItem).Content) as LocalFolderDataInfo).GuidFolderData;
                folderName = ((item as ListBoxItem).Content as LocalFolderDataInfo).FolderShortPathProperty;
            }
            else
            {
                id = (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem as LocalTreeViewData).FolderGuid;
                folderName = (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem as LocalTreeViewData).FolderName;
            }

            // An empty folder id ends the handler silently, with no message and no upload.
            if (string.IsNullOrEmpty(id)) return;

            // Collects the full-path attribute of every file node recorded under this folder id.
            // These paths, not a fresh directory scan, decide which photos are uploaded.
            FileList = LocalFolderDataOperations.GetArraysFileNodeAttributes(id,
                XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);

            // A null list skips the upload. Otherwise the folder's display name and its file paths
            // are handed to the upload helper together.
            if (FileList != null)
            {
                NetAlbumUploadHelper.UniqueInstance.UpLoadPhotoToAlbum(folderName, FileList);
            }
        }

        /// <summary>
        /// 右键菜单-->从公安中移除菜单项的响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_RemoveLocalFolder(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation before removing the folder from the app's records. The list
            // and tree variants differ only in the description text and in the recursive flag
            // passed on. Only an explicit true from ShowMsgBox proceeds; false or a null result
            // (the box closed without a choice) cancels.
            bool? bIsSure = false;

            if (OptionsManager.LocalShowType == LocalShowTypes.Parallel)
            {
                //「从公安移除」
                MsgBoxWindow msgBox =
                    new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_DelFolderFromPheobe_Confirm"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_DelFolderFromPheobe_Confirm_Descript"),
                    string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_Remove"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE);

                bIsSure = msgBox.ShowMsgBox(true);
                if (bIsSure.HasValue == true && bIsSure.Value)
                {
                    // List mode removes the selected folders without recursing.
                    DeleteLocalFolderFromPhoebe(false);
                }
            }
            else
            {

                MsgBoxWindow msgBox =
                    new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_DelFolderFromPheobe_Confirm"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_DelFolderFromPheobe_Confirm_Descript_Tree"),
                    string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_Remove"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE);

                bIsSure = msgBox.ShowMsgBox(true);
                if (bIsSure.HasValue == true && bIsSure.Value)
                {
                    // Tree mode passes isRecursive = true, so the folder is removed together with
                    // what lies beneath it in the tree.
                    DeleteLocalFolderFromPhoebe(true);
                }
            }
        }
        /// <summary>
        /// 右键菜单-->从公安删除菜单项的响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_DeleteLocalFolder(object sender, RoutedEventArgs e)
        {
            // Uses a three-button box: button one sends files to the recycle bin, button two
            // deletes them completely, and button three cancels. Focus starts on button two. Any
            // ResultInDetail other than RESULT_BUTTON_THREE proceeds, and only RESULT_BUTTON_ONE
            // selects the recycle bin.
            bool? bIsSure = false;

            if (OptionsManager.LocalShowType == LocalShowTypes.Parallel)
            {
                MsgBoxWindow msgBox =
                    new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_DelFolderFromDisk_Confirm_Descript"), string.Empty
                    , string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_ThroughToRecycleBin"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_CompletelyDelete"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Error);
                msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_TWO);

                msgBox.ShowMsgBox(true);
                if (msgBox.ResultInDetail != MsgBoxWindowResults.RESULT_BUTTON_THREE)
                {
                    // For example, pressing button one calls DeleteLocalFolderFromDisk(false,
                    // true), and pressing button two calls DeleteLocalFolderFromDisk(false,
                    // false).
                    DeleteLocalFolderFromDisk(false, msgBox.ResultInDetail == MsgBoxWindowResults.RESULT_BUTTON_ONE);
                }
            }
            else
            {
                MsgBoxWindow msgBox =
                    new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_DelFolderFromDisk_Confirm_Descript_Tree"), string.Empty
                    , string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_ThroughToRecycleBin"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_CompletelyDelete"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Error);
                msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_TWO);

                msgBox.ShowMsgBox(true);

                if (msgBox.ResultInDetail != MsgBoxWindowResults.RESULT_BUTTON_THREE)
                {
                    // The tree variant behaves the same, but passes isRecursive = true.
                    DeleteLocalFolderFromDisk(true, msgBox.ResultInDetail == MsgBoxWindowResults.RESULT_BUTTON_ONE);
                }
            }
        }


        #region 从phoebe中删除文件夹
        /// <summary>
        /// 右键菜单「从公安删除文件夹」菜单项的响应事件
        /// 目前支持ListBox与TreeView两种，期中ListBox支持多选操作
        /// </summary>
        /// <param name="isRecursive"></param>
        private void DeleteLocalFolderFromPhoebe(bool isRecursive)
        {
            // The folder ids are gathered here on the UI thread, and the worker thread receives
            // only that list of strings, so it never enumerates the controls' selection itself.
            // List mode supports multi-select and quietly drops locked folders. Tree mode takes
            // only the single selected node, because ContextMenu_Opening does not let the menu
            // open on a locked tree node.
            List<string> selectedIds = null;
            if (m_bIsListBoxPanel)
            {
                ListBox folderListbox = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox;
                // An empty or missing list ends the call before any thread is started.
                if (folderListbox == null || folderListbox.SelectedItems.Count == 0)
                {
                    return;
                }
                selectedIds = new List<string>();
                // Every selected item is treated as a LocalFolderDataInfo. If all of them are
                // locked, selectedIds stays empty, the worker still runs, and it only refreshes
                // the display and selection.
                foreach (LocalFolderDataInfo folder in folderListbox.SelectedItems)
                {
                    if (!folder.IsLocked)
                    {
                        selectedIds.Add(folder.GuidFolderData);
                    }
                }
            }
            else
            {
                TreeView folderTree = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView;
                if (folderTree == null || folderTree.SelectedItem == null)
                {
                    return;
                }
                selectedIds = new List<string>();
                selectedIds.Add((folderTree.SelectedItem as LocalTreeViewData).FolderGuid);
            }

            // The worker runs at below-normal priority. It is marked as a background thread, so it
            // does not keep the process alive at exit, and it is added to
            // GlobalManager.g_ThreadList.
            System.Threading.Thread removeFolderThread = new System.Threading.Thread(() => DelLocalFolders(selectedIds, isRecursive));
            removeFolderThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            removeFolderThread.IsBackground = true;
            GlobalManager.g_ThreadList.Add(removeFolderThread);
            removeFolderThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread started by DeleteLocalFolderFromPhoebe. It removes each
        /// folder's records, clears the photo view if that folder was shown, releases any binding
        /// to a net album, and then restores a sensible list selection on the UI thread.
        /// </summary>
        private void DelLocalFolders(List<string> selectedIds, bool isRecursive)
        {
            if (selectedIds == null)
            {
                return;
            }

            // The selected index is captured through the dispatcher because WPF controls may only
            // be read on their owning thread. In tree mode index stays 0 and is never used.
            int index = 0;
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, () =>
            {
                if (m_bIsListBoxPanel)
                {
                    index = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedIndex;
                }
            });

            //add 2012-05-09, to delete the mapping of local folder and photo
            foreach (string id in selectedIds)
            {
                // The bound album id is read before RemoveLocalFolder runs, while the folder node
                // and its album attribute still exist. A value of 0 or less means the folder was
                // never bound.
                long albumId = PhoebeGlobalUtil.StringToLong(LocalFolderDataOperations.GetFolderNodeAttribute(
                   id, XmlConstStringDefine.sLocal_FolderElement_AlbumIDAttribute));

                // This call differs from the one in DelLocalFoldersFromDisk only in its third
                // argument: false here, true there. Here it is also followed by a fixed true where
                // the disk path passes the user's recycle-bin choice.
                LocalFolderDataOperations.RemoveLocalFolder(id, isRecursive, false, true, null);

                // If the removed folder is the one whose photos are on screen, the photo view is
                // cleared.
                if (id.ToString() == FManagerDatas.s_lstPhotosShow.ID)
                {
                    GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(true));
                }

                // The binding between the net album and this local folder is released only when
                // the folder had one.
                if (albumId > 0)
                {
                    SynCommonUtil.ReleaseSynBindingRelation(albumId, id, NetSynTo.LOCAL);
                }
            }

            // After every folder is handled, the UI thread stops any pending loading, clears the
            // photo view and, in parallel mode, selects a neighbour of the old selection.
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, () =>
            {
                GlobalManager.StopLoad();
                GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(true));
                if (OptionsManager.LocalShowType == LocalShowTypes.Parallel)
                {
                    var folderListbox = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox;
                    // Picks the item that now sits at the old index, or the last item if the old
                    // index is past the end. With 5 items and index 4 removed, 4 items remain and
                    // 4 + 1 > 4, so index 3 is selected. With index 1 removed, index 1 is selected
                    // again, which is the item that moved up. An empty list gives SelectedIndex =
                    // -1, which clears the selection.
                    if (index + 1 > folderListbox.Items.Count)
                    {
                        folderListbox.SelectedIndex = folderListbox.Items.Count - 1;
                    }
                    else
                    {
                        folderListbox.SelectedIndex = index;
                    }

                    // Bounds are checked before ContainerFromIndex is called. The container can
                    // also be null when the item has no generated container (for example, when it
                    // is virtualised off screen), and in that case focus is simply not moved.
                    if (folderListbox.SelectedIndex < folderListbox.Items.Count && folderListbox.SelectedIndex >= 0)
                    {
                        ListBoxItem lb = folderListbox.ItemContainerGenerator.ContainerFromIndex(folderListbox.SelectedIndex) as ListBoxItem;
                        if (lb != null)
                        {
                            lb.Focus();
                        }
                    }
                }
            });
        }

        #endregion

        #region 从磁盘中删除文件夹
        /// <summary>
        /// 右键菜单「从公安删除文件夹」菜单项的响应事件
        /// 目前支持ListBox与TreeView两种，期中ListBox支持多选操作
        /// </summary>
        /// <param name="isRecursive"></param>
        /// <param name="isThroughToRecycleBin"></param>
        private void DeleteLocalFolderFromDisk(bool isRecursive, bool isThroughToRecycleBin)
        {
            // Works like DeleteLocalFolderFromPhoebe, except that in list mode an empty selection
            // does not end the call early: the worker still starts with an empty list. The tree
            // branch also requires the selected item to be a LocalTreeViewData.
            List<string> selectedIds = null;

            if (m_bIsListBoxPanel)
            {
                //Listbox状态
                ListBox folderListbox = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox;
                if (folderListbox == null)
                {
                    return;
                }

                //add 2010.10.31 for folder lock
                selectedIds = new List<string>();
                foreach (LocalFolderDataInfo folder in folderListbox.SelectedItems)
                {
                    if (!folder.IsLocked)
                    {
                        selectedIds.Add(folder.GuidFolderData);
                    }
                }
            }
            else
            {
                // treeview 状态
                TreeView folderTree = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView;
                if (folderTree == null || folderTree.SelectedItem == null || !(folderTree.SelectedItem is LocalTreeViewData))
                {
                    return;
                }
                selectedIds = new List<string>();
                selectedIds.Add((folderTree.SelectedItem as LocalTreeViewData).FolderGuid);
            }

            // The worker is started the same way as for record-only removal: below-normal
            // priority, background flag, and registration in g_ThreadList.
            System.Threading.Thread removeFolderThread = new System.Threading.Thread(() => DelLocalFoldersFromDisk(selectedIds, isRecursive, isThroughToRecycleBin));
            removeFolderThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            removeFolderThread.IsBackground = true;
            GlobalManager.g_ThreadList.Add(removeFolderThread);
            removeFolderThread.Start();
        }

        /// <summary>
        /// 删除本地文件夹时,从磁盘删除的方式
        /// </summary>
        /// <param name="selectedIds"></param>
        /// <param name="isRecursive"></param>
        /// <param name="isThroughToRecycleBin"></param>
        private void DelLocalFoldersFromDisk(List<string> selectedIds, bool isRecursive, bool isThroughToRecycleBin)
        {
            // Same sequence as DelLocalFolders, with two differences: the photo view is cleared
            // before the folder is removed rather than after, and RemoveLocalFolder is told to act
            // on disk and given the user's recycle-bin choice.
            if (selectedIds == null)
            {
                return;
            }

            // Captured through the dispatcher for the same reason as in DelLocalFolders. This
            // index drives the selection restore at the end of the method.
            int index = 0;
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, () =>
            {
                if (m_bIsListBoxPanel)
                {
                    index = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedIndex;
                }
            });

            //add 2012-05-09, to delete the mapping of local folder and photo
            foreach (string id in selectedIds)
            {
                // Read before removal, because the folder node holding the album attribute is gone
                // afterwards.
                long albumId = PhoebeGlobalUtil.StringToLong(LocalFolderDataOperations.GetFolderNodeAttribute(
                  id, XmlConstStringDefine.sLocal_FolderElement_AlbumIDAttribute));

                if (id.ToString() == FManagerDatas.s_lstPhotosShow.ID)
                {
                    GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(true));
                }
                // The third argument, true, marks a disk deletion. The fourth argument carries the
                // recycle-bin choice made in the dialog.
                LocalFolderDataOperations.RemoveLocalFolder(id, isRecursive, true, isThroughToRecycleBin, null);

                if (albumId > 0)
                {
                    // Bound folders have their net-album binding released just as they do in the
                    // record-only path.
                    SynCommonUtil.ReleaseSynBindingRelation(albumId, id, NetSynTo.LOCAL);
                }
            }

            // The UI refresh and the selection restore match DelLocalFolders, including the clamp
            // to the last index.
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, () =>
            {
                GlobalManager.StopLoad();
                GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(true));
                if (OptionsManager.LocalShowType == LocalShowTypes.Parallel)
                {
                    var folderListbox = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox;
                    if (index + 1 > folderListbox.Items.Count)
                    {
                        folderListbox.SelectedIndex = folderListbox.Items.Count - 1;
                    }
                    else
                    {
                        folderListbox.SelectedIndex = index;
                    }

                    if (folderListbox.SelectedIndex < folderListbox.Items.Count && folderListbox.SelectedIndex >= 0)
                    {
                        ListBoxItem lb = folderListbox.ItemContainerGenerator.ContainerFromIndex(folderListbox.SelectedIndex) as ListBoxItem;
                        if (lb != null)
                        {
                            lb.Focus();
                        }
                    }
                }
            });

        }
        #endregion

        /// <summary>
        /// 右键菜单-->「在文件管理器中查看」响应事件
        /// 用Explorer打开文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_SeeLocalFolder(object sender, RoutedEventArgs e)
        {
            // Opens the folder in the file explorer. The path is wrapped in double quotes, so a
            // folder such as C:\My Photos reaches the explorer as a single argument instead of
            // being split at the space. A failure to start the process is only logged; the user
            // sees no message.
            DependencyObject item = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));

            if (item == null)
            {
                return;
            }

            if (item is ListBoxItem)
            {
                LocalFolderDataInfo folderInfo = (item as ListBoxItem).Content as LocalFolderDataInfo;
                if (folderInfo == null)
                {
                    return;
                }

                try
                {
                    System.Diagnostics.Process.Start(PhoebeGlobalUtil.GetExplorerPath(), "\"" + folderInfo.FolderFullPath + "\"");
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("Error Start Exploer.exe: " + ex.Message, true);
                }
            }
            else
            {
                // For a non-list target, the explorer opens only in Tree mode. In any other mode
                // the click does nothing.
                if (OptionsManager.LocalShowType == LocalShowTypes.Tree)
                {
                    LocalTreeViewData item1 = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem as LocalTreeViewData;
                    if (item1 == null)
                    {
                        return;
                    }
                    // In tree mode the full path comes from the folder node's stored attribute,
                    // because LocalTreeViewData is used here only for its FolderGuid. The list
                    // branch instead reads FolderFullPath from the item itself.
                    string path = LocalFolderDataOperations.GetFolderNodeAttribute(item1.FolderGuid,
                       XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
                    try
                    {
                        System.Diagnostics.Process.Start(PhoebeGlobalUtil.GetExplorerPath(), "\"" + path + "\"");
                    }
                    catch (Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("Error Start Exploer.exe: " + ex.Message, true);
                    }
                }
            }
        }
        /// <summary>
        /// 右键菜单-->「在网络相册中查看」响应事件，参考「在文件管理器中查看」
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_ViewSynNetAlbum(object sender, RoutedEventArgs e)
        {
            // This entry is hidden by ContextMenu_Opening for CancelBind folders. When it is
            // shown, the folder id is read the same way as in the other menu handlers.
            DependencyObject item = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));
            string id = string.Empty;
            if (item is ListBoxItem)
            {
                id = ((item as ListBoxItem).Content as LocalFolderDataInfo).GuidFolderData;
            }
            else
            {
                id = (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderTreeView.SelectedItem as LocalTreeViewData).FolderGuid;
            }

            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            long albumId = 0;
            // Only the album id written to the out parameter is used; the returned state is
            // ignored. A folder with no bound album (id 0) makes the click do nothing.
            LocalFolderDataOperations.GetFolderToAlbumSynState(id, out albumId);
            if (albumId > 0)
            {
                //如果有绑定关系，使用相册ID查看
                CommunicationUtil.OpenNetAlbumWithBrowerByAlbumId(AccountInfo.username, AccountInfo.token,
                    albumId.ToString());
            }
        }
        #endregion

        #region 导入本地相册
        /// <summary>
        /// 导入本地相册按钮点击函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ImportLocalFolder_Button_Click(object sender, RoutedEventArgs e)
        {
            // Delegates to the static helper so other code can start the import without an
            // instance of this dictionary.
            DoImportLocalFolder();
        }

        /// <summary>
        /// The import window is owned by the main window and positioned before it appears.
        /// ShowWindowAnimation is called before ShowDialog because ShowDialog blocks until the
        /// window closes.
        /// </summary>
        public static void DoImportLocalFolder()
        {
            InitImportFolders initImportFolders = new InitImportFolders();
            initImportFolders.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(initImportFolders);
            initImportFolders.ShowWindowAnimation();
            initImportFolders.ShowDialog();
        }
        #endregion

        #region 更新当前相册到网络相册
        /// <summary>
        /// 更新当前相册到网络相册「同步」按钮的响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void LocalFolderSynButton_Click(object sender, RoutedEventArgs args)
        {
            // The sync button lives inside an item template, so the visual tree is walked upward
            // until the first ListBoxItem or TreeViewItem. A list item yields its DataContext; a
            // tree item yields its Header. If the root is reached without either, folderId stays
            // empty and the handler returns.
            DependencyObject item = VisualTreeHelper.GetParent(sender as DependencyObject);
            string folderId = string.Empty;
            while (item != null)
            {
                if (item is ListBoxItem == true)
                {
                    folderId = ((item as ListBoxItem).DataContext as LocalFolderDataInfo).GuidFolderData;
                    break;
                }
                else if (item is TreeViewItem == true)
                {
                    folderId = ((item as TreeViewItem).Header as LocalTreeViewData).FolderGuid;
                    break;
                }

                item = VisualTreeHelper.GetParent(item);
            }

            if (string.IsNullOrEmpty(folderId))
            {
                return;
            }

            // Sign-in is required before any sync. A failed or cancelled login ends the click.
            if (!Com.Zenvalor.Phoebe.Communication.AccountInfo.IsLoginIn())
            {
                if (!Com.Zenvalor.Phoebe.Communication.LoginAssistant.DoLogin())
                {
                    return;
                }
            }

            // Every remaining check, such as the file count, an import in progress or the size
            // limit, happens inside SynchronousLocalFolderToNetAlbum.
            SynchronousLocalFolderToNetAlbum(folderId);
        }
        #endregion

        #region Context Menu
        /// <summary>
        /// Runs before a folder's context menu appears. It resets each entry to enabled, then
        /// disables or hides entries according to the folder's sync state, lock state and, in list
        /// mode, how many folders are selected. Entries are addressed by position, either as fixed
        /// numbers or as LocalFolderMenus values cast to int, so the menu's item order in the
        /// markup must match those positions.
        /// </summary>
        private void ContextMenu_Opening(object sender, ContextMenuEventArgs e)
        {
            // The visual parent of the element that raised the event decides the mode: a
            // ListBoxItem means list mode, and anything else is handled as a tree node.
            DependencyObject item = VisualTreeHelper.GetParent(sender as DependencyObject);

            if (item == null)
            {
                return;
            }

            ContextMenu menu;

            if (item is ListBoxItem)
            {
                // The list item's ContextMenu keeps its state between openings, so every MenuItem
                // is first re-enabled; otherwise an entry disabled for one folder would stay
                // disabled for the next. Separators are skipped by the type test.
                menu = (item as ListBoxItem).ContextMenu;
                for (int i = 0; i < menu.Items.Count; i++)
                {
                    if (menu.Items[i] is MenuItem)
                    {
                        (menu.Items[i] as MenuItem).IsEnabled = true;
                    }
                }
                if (menu != null)
                {
                    // When the folder's IsNotSyn is false, the first entry is disabled.
                    if (!((item as ListBoxItem).Content as LocalFolderDataInfo).IsNotSyn)
                    {
                        (menu.Items[0] as MenuItem).IsEnabled = false;
                    }
                    // A CancelBind folder hides the separator before the view entry and the
                    // view-in-net-album entry itself. Every other state shows them again, which
                    // undoes a hide left over from an earlier opening.
                    if (((item as ListBoxItem).Content as LocalFolderDataInfo).SynStateProperty == (int)SyncStatesEnum.CancelBind)
                    {
                        (menu.Items[(int)(LocalFolderMenus.SeparatorSee)] as Separator).Visibility = Visibility.Collapsed;
                        (menu.Items[(int)(LocalFolderMenus.ViewSynNetAlbum)] as MenuItem).Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        (menu.Items[(int)(LocalFolderMenus.SeparatorSee)] as Separator).Visibility = Visibility.Visible;
                        (menu.Items[(int)(LocalFolderMenus.ViewSynNetAlbum)] as MenuItem).Visibility = Visibility.Visible;
                    }
                }
                //process multi folders 2011-06-10
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count > 1)
                {
                    // With more than one folder selected, the upload entry is enabled only if some
                    // selected folder is not yet synced. The entry at the Separator102 position is
                    // then disabled and the view entries are hidden, because "view" applies to a
                    // single folder. The early return skips nothing further in list mode.
                    ProcessMultiSynToNetAlbumMenuItem(menu);
                    (menu.Items[(int)(LocalFolderMenus.Separator102)] as MenuItem).IsEnabled = false;
                    (menu.Items[(int)(LocalFolderMenus.SeparatorSee)] as Separator).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)(LocalFolderMenus.ViewSynNetAlbum)] as MenuItem).Visibility = Visibility.Collapsed;
                    return;
                }
            }
            else
            {
                //判断是否是TreeViewItem
                DependencyObject parent = e.OriginalSource as DependencyObject;
                // Nested TreeViewItems each carry a MainGrid with this handler, so one right-click
                // bubbles ContextMenuOpening through several grids. Walking up from the original
                // source to the nearest MainGrid and requiring it to equal the sender lets only
                // the innermost node's handler continue; the outer handlers return without
                // touching their menus.
                Grid gridItem;
                //向上遍历visual tree找到MainGrid
                do
                {
                    parent = VisualTreeHelper.GetParent(parent);
                    gridItem = parent as Grid;

                    // Reaching the root without finding a MainGrid sets gridItem to null and ends
                    // the walk, and the handler then returns.
                    if (parent == null)
                    {
                        gridItem = null;
                        break;
                    }
                } while (gridItem == null || gridItem.Name != "MainGrid");

                //引发treeview上dependencyobject的src与event产生的一致性检查，
                //process event not raise from treeview
                if (gridItem == null)
                {
                    return;
                }
                if (!gridItem.Equals(sender))
                {
                    return;
                }

                LocalTreeViewData curLocalTreeItem = (item as TreeViewItem).Header as LocalTreeViewData;

                // For a locked node, marking the event handled stops the menu from opening at all.
                // This is why the tree-mode menu handlers never run on locked folders.
                if (curLocalTreeItem.IsLocked)
                {
                    if (e != null)
                    {
                        e.Handled = true;
                    }
                    return;
                }

                // kept as the current value, so the item's IsSelected binding stays
                (item as TreeViewItem).SetCurrentValue(TreeViewItem.IsSelectedProperty, true);

                // Because the node was selected just above, handlers such as
                // Menu_UpdateFolderToNetAlbum and Menu_ViewSynNetAlbum, which read
                // LocalFolderTreeView.SelectedItem, act on the right-clicked folder.
                menu = (item as TreeViewItem).ContextMenu;

                if (menu == null) return;

                // The same re-enable pass as in list mode, so that restrictions from a previous
                // opening do not carry over.
                for (int i = 0; i < menu.Items.Count; i++)
                {
                    if (menu.Items[i] is MenuItem)
                    {
                        (menu.Items[i] as MenuItem).IsEnabled = true;
                    }
                }
                // A node that is not surveilled has the entries at positions 0, 2 and 4 disabled.
                // Position 0 is then disabled again below when IsNotSyn is false.
                if (!curLocalTreeItem.IsSurveil)
                {
                    (menu.Items[0] as MenuItem).IsEnabled = false;
                    (menu.Items[2] as MenuItem).IsEnabled = false;
                    (menu.Items[4] as MenuItem).IsEnabled = false;// new add 2010-07-28
                }
                if (!((item as TreeViewItem).Header as LocalTreeViewData).IsNotSyn)
                {
                    (menu.Items[0] as MenuItem).IsEnabled = false;
                }
                if (((item as TreeViewItem).Header as LocalTreeViewData).SynState == (int)SyncStatesEnum.CancelBind)
                {
                    (menu.Items[(int)(LocalFolderMenus.SeparatorSee)] as Separator).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)(LocalFolderMenus.ViewSynNetAlbum)] as MenuItem).Visibility = Visibility.Collapsed;
                }
                else
                {
                    (menu.Items[(int)(LocalFolderMenus.SeparatorSee)] as Separator).Visibility = Visibility.Visible;
                    (menu.Items[(int)(LocalFolderMenus.ViewSynNetAlbum)] as MenuItem).Visibility = Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// 基于多个本地文件夹的上传到网络相册or更新相册
        /// </summary>
        /// <param name="menu"></param>
        private void ProcessMultiSynToNetAlbumMenuItem(ContextMenu menu)
        {
            (menu.Items[(int)(LocalFolderMenus.SynchronousNetAlbum)] as MenuItem).Visibility =
               Visibility.Visible;

            //多个本地文件夹的操作
            int selectedItemsIndex = 0;
            // Counts how many selected folders are synced, stopping at the first folder that is
            // not, then enables the upload entry unless every selected folder is synced. The entry
            // is also made visible first.
            LocalFolderDataInfo item = null;
            // Example: with 3 folders selected and all synced, the counter reaches 3, equals
            // Count, and the entry is disabled. If the second folder is not synced, the loop stops
            // with the counter at 1, so the entry is enabled. A null item is skipped without
            // counting, which also leaves the entry enabled.
            for (int i = 0; i < GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count; i++)
            {
                item = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems[i] as LocalFolderDataInfo;
                if (item != null)
                {
                    if (item.SynStateProperty != (int)SyncStatesEnum.SYNC_STATE_SYNCED)
                    {
                        break;
                    }
                    ++selectedItemsIndex;
                }
            }

            //如果选中的相册状态都是已同步，禁用上传相册
            if (selectedItemsIndex == GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count)
            {
                (menu.Items[(int)(LocalFolderMenus.SynchronousNetAlbum)] as MenuItem).IsEnabled = false;
            }
            else
            {
                (menu.Items[(int)(LocalFolderMenus.SynchronousNetAlbum)] as MenuItem).IsEnabled = true;
            }
        }
        #endregion

        #region 加锁
        /// <summary>
        /// 右键菜单-->「加锁」响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_Lock(object sender, RoutedEventArgs e)
        {
            // Locks the selected folders. If no album password has been stored yet, one is set
            // first: the LockAlbum dialog must return true, and a non-empty password is passed
            // through StringEncryptHelper.StringEncrypt with itself as the key before it is saved.
            // An empty password is saved unchanged.
            DependencyObject item = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));

            if (item == null)
            {
                return;
            }

            string password = LockAlbumOperations.GetAlbumPassword();
            if (string.IsNullOrEmpty(password))
            {
                //首次加锁，设置密码
                LockAlbum lockAlbum = new LockAlbum();
                lockAlbum.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(lockAlbum);
                lockAlbum.ShowWindowAnimation();
                bool? isSure = lockAlbum.ShowDialog();
                if (isSure != true)
                {
                    return;
                }

                password = lockAlbum.GetPassword();
                string key = password;
                if (!string.IsNullOrEmpty(password))
                {
                    password = StringEncryptHelper.StringEncrypt(password, key);
                }
                LockAlbumOperations.SetAlbumPassword(password);
            }

            // The locked-album count is taken before locking, so the first folder locked now will
            // sit at this index in LockedAlbumListBox.
            int lockedCount = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LockedAlbumListBox.Items.Count;

            if (item is ListBoxItem)
            {
                // The loop walks the selection from the end. If locking takes a folder out of the
                // list's selection, the items still to visit keep their indexes. Folders that are
                // already locked are skipped.
                for (int index = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count - 1; index >= 0; index--)
                {
                    LocalFolderDataInfo folder = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems[index] as LocalFolderDataInfo;
                    if (folder != null && !folder.IsLocked)
                    {
                        // The right-hand pane is switched to the password-verification view before
                        // each folder is locked.
                        GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCKALBUMPSWVERI;
                        LockAlbumOperations.LockAlbum(folder.GuidFolderData.ToString(), AlbumType.Local);
                    }
                }
                // The reported count is the whole selection, including folders that were skipped
                // because they were already locked.
                Analysis.UniqueInstance.PostUserMessage(PostMessageType.LockAlbum, GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count.ToString());
            }
            else
            {
                GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCKALBUMPSWVERI;
                // In tree mode exactly one folder, the right-clicked node's header, is locked and
                // reported.
                LockAlbumOperations.LockAlbum(((item as TreeViewItem).Header as LocalTreeViewData).FolderGuid.ToString(), AlbumType.Local);
                Analysis.UniqueInstance.PostUserMessage(PostMessageType.LockAlbum, "1");
            }

            // If the encrypted-album section is collapsed, the encrypted photo view is shown
            // instead and nothing is selected in LockedAlbumListBox.
            if (!GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_EncryptAlbum.IsExpanded)
            {
                GlobalManager.g_MainWindow.ShowPhotoViewEncrypt();
                return;
            }

            // Selects the first newly locked album. Example: with 2 albums locked before and 3
            // folders locked now, the list holds 5 items and 5 > 2, so SelectedIndex becomes 2.
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LockedAlbumListBox.Items.Count > lockedCount)
            {
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.LockedAlbumListBox.SelectedIndex = lockedCount;
            }
        }

        /// <summary>
        /// 右键点击已选中的项时保持选中状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalFolderListBoxItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // When an already selected item is right-clicked, focusing it and marking the event
            // handled keeps the ListBox's own mouse handling from changing the selection. A
            // multi-selection therefore survives, and the context menu acts on all of it.
            // Right-clicking an unselected item goes through unchanged.
            DependencyObject parent = VisualTreeHelper.GetParent(sender as DependencyObject);
            ListBoxItem item = parent as ListBoxItem;
            if (item != null && item.IsSelected)
            {
                item.Focus();
                e.Handled = true;
            }
        }
        #endregion

        #region 右键菜单->上传相册到网络相册
        /// <summary>
        /// 右键菜单上传相册到网络相册的菜单项的响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_SynchronousLocalFolderToNetAlbum(object sender, RoutedEventArgs e)
        {
            // Sign-in happens first. In parallel mode, an empty selection stops, one selected
            // folder takes its id from the placement-target item, and several folders go to the
            // batch path. In tree mode the node's header supplies the id. If the target is not a
            // ListBoxItem while a single item is selected, id stays empty and
            // SynchronousLocalFolderToNetAlbum returns at once.
            DependencyObject item = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem));

            if (item == null)
            {
                return;
            }

            if (!Com.Zenvalor.Phoebe.Communication.AccountInfo.IsLoginIn())
            {
                if (!Com.Zenvalor.Phoebe.Communication.LoginAssistant.DoLogin())
                {
                    return;
                }
            }

            string id = string.Empty;

            if (OptionsManager.LocalShowType == LocalShowTypes.Parallel)
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count == 0) return;

                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count == 1)
                {
                    if (item is ListBoxItem)
                    {
                        id = ((item as ListBoxItem).Content as LocalFolderDataInfo).GuidFolderData;
                    }
                }
                else
                {
                    //multi-select
                    ProcessMutilFoldersSynToNetAlbum();
                    return;
                }
            }
            else
            {
                id = ((item as TreeViewItem).Header as LocalTreeViewData).FolderGuid;
            }

            SynchronousLocalFolderToNetAlbum(id);
        }

        /// <summary>
        /// Batch upload for a multi-selection. It caps the batch at m_iMaxMultiSyn, sorts the
        /// not-yet-synced folders, warns once about empty or oversized folders, checks the total
        /// upload size against the account, asks once for the album settings, and then uploads each
        /// folder according to whether it is bound to a net album.
        /// </summary>
        private void ProcessMutilFoldersSynToNetAlbum()
        {
            // Maps each folder guid that will be uploaded to its bound album id, where 0 means the
            // folder was never bound. Folders that are empty, oversized or already synced are
            // never added, so they are skipped.
            Dictionary<string, long> dic = new Dictionary<string, long>();
            bool bReady2PerformTooMany = false;           //find 0 photo native still Syning ?? make sure once ??
            bool bReady2PerformTooBig = false;            //alboum photo too big confirm once
            int countNoPhoto = 0;
            int countTooBigPhoto = 0;
            List<LocalFolderDataInfo> selectFolderLists = new List<LocalFolderDataInfo>();
            // A null selection collection ends the batch before any dialog is shown.
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems == null)
            {
                return;
            }
            //控制一次操作相册上限

            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count > m_iMaxMultiSyn)
            {
                // Shown when more folders are selected than the cap allows. Only an explicit false
                // cancels; true, or a null result from closing the box, continues with the first
                // m_iMaxMultiSyn folders.
                string sendInfo = String.Format(Com.Zenvalor.Phoebe.PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_SynUploadMax"), m_iMaxMultiSyn);
                string directInfo2 = String.Format(Com.Zenvalor.Phoebe.PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_ContinueSynUploadMax"), m_iMaxMultiSyn);
                MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, sendInfo, directInfo2,
                    string.Empty, string.Empty, Com.Zenvalor.Phoebe.PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_MultiSynContinueUploadSyn"), Com.Zenvalor.Phoebe.PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                bool? bIsSure = msgBox.ShowMsgBox(true);
                if (bIsSure.HasValue == true && !bIsSure.Value)
                {
                    return;
                }
            }

            // i counts the items taken so far. Example: with 25 selected, items 0 to 19 are added;
            // at k = 20, i becomes 21 and the loop breaks. Items that are not LocalFolderDataInfo
            // are added as null and skipped below.
            int i = 0;
            for (int k = 0; k <= GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count - 1; k++)
            {
                ++i;
                if (i > m_iMaxMultiSyn)
                {

                    break;
                }
                selectFolderLists.Add(GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems[k] as LocalFolderDataInfo);
            }

            // Only folders that are not yet synced are examined. Synced folders are neither
            // counted nor added to dic.
            foreach (var folder in selectFolderLists)
            {
                if (folder != null && folder.SynStateProperty != (int)SyncStatesEnum.SYNC_STATE_SYNCED)
                {
                    int fileCount = LocalFolderDataOperations.GetFileCountByFolderGuid(folder.GuidFolderData);
                    // Each empty folder is counted and left out of the upload. The warning is
                    // asked only the first time; cancelling it ends the whole batch, and after one
                    // confirmation later empty folders are counted silently.
                    if (fileCount == 0)
                    {
                        // 提示有文件夹里面没有文件，可能会执行一串提示框，为了避免烦人，只提示一次。
                        if (!bReady2PerformTooMany)
                        {
                            MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_MultiSynToNetHead"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_MultiSynToNetlTip"),
                               string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_MultiSynContinueUploadSyn"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                            msgBox.Owner = Application.Current.MainWindow;
                            msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                            bool? bIsSure = msgBox.ShowMsgBox(true);
                            if (bIsSure.HasValue == true && !bIsSure.Value)
                            {
                                return;
                            }
                            else
                            {
                                bReady2PerformTooMany = true;
                                ++countNoPhoto;
                            }
                        }
                        else
                        {
                            ++countNoPhoto;
                        }


                    }
                    else if (fileCount > 1000)
                    {
                        // Folders with more than 1000 files are handled the same way: one warning
                        // per batch, cancel ends everything, and continuing only counts them. They
                        // are excluded from dic, so continuing skips them rather than uploading
                        // them.
                        if (!bReady2PerformTooBig)
                        {
                            MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_MultiSynToBig"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_MultiSynToNetlTip"),
                               string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_MultiSynContinueUploadSyn"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                            msgBox.Owner = Application.Current.MainWindow;
                            msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                            bool? bIsSure = msgBox.ShowMsgBox(true);
                            if (bIsSure.HasValue == true && !bIsSure.Value)
                            {
                                return;
                            }
                            else
                            {
                                bReady2PerformTooBig = true;
                                ++countTooBigPhoto;
                            }
                        }
                        else
                        {
                            ++countTooBigPhoto;
                        }
                    }
                    else
                    {
                        //正在导入的文件夹不能同步
                        if (folder.GuidFolderData == LocalFolderDataOperations.sCurrentImportGuid)
                        {
                            // A folder that is still being imported stops the whole batch with a
                            // message, even if earlier folders were already accepted into dic.
                            MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_ImportMsgWindow_ImportWait"), string.Empty,
                              string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                            msgBox.Owner = Application.Current.MainWindow;
                            msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                            msgBox.ShowMsgBox(true);
                            return;
                        }
                        long albumID = 0;
                        // Only the album id written to the out parameter is kept. A bound album
                        // that is still syncing stops the batch when a transfer monitor is
                        // visible; otherwise its AlbumsSynHelper entry is removed so it can be
                        // registered again.
                        LocalFolderDataOperations.GetFolderToAlbumSynState(folder.GuidFolderData, out albumID);
                        if (albumID > 0)
                        {
                            if (Com.Zenvalor.Phoebe.Communication.AlbumsSynHelper.IsSyning(albumID))
                            {
                                if (TranJobsMonitor.UniqueInstanceUp.Visibility == Visibility.Visible || TranJobsMonitor.UniqueInstanceDown.Visibility == Visibility.Visible)
                                {
                                    MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_SynTraning"), string.Empty,
                                        string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                                    msgBox.Owner = Application.Current.MainWindow;
                                    msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                                    msgBox.ShowMsgBox(true);
                                    return;
                                }
                                else
                                {
                                    AlbumsSynHelper.Remove(albumID);
                                }
                            }
                        }
                        // The folder is accepted with its album id, where 0 means it will be
                        // uploaded as a new album.
                        dic.Add(folder.GuidFolderData, albumID);
                    }
                }

            }
            // If every folder in the batch was empty, there is nothing to upload. Example: 3
            // selected and all empty gives 3 == 3, so the method returns. With one empty and one
            // oversized folder, neither check fires, but dic is empty, so the dialog below is
            // never shown either.
            if (countNoPhoto == selectFolderLists.Count)
            {
                return;
            }
            // The same early exit applies when every folder in the batch exceeds 1000 files.
            if (countTooBigPhoto == selectFolderLists.Count)
            {
                return;
            }

            //check photo count to max user space
            double totallength = 0;
            {
                // Adds up the bytes that would be uploaded. A never-bound folder counts every file
                // recorded under it; a bound folder counts only its newly added files. Paths whose
                // files no longer exist add nothing.
                FileInfo fileInfo = null;
                foreach (var item in dic)
                {
                    if (item.Value == 0)
                    {
                        string[] files = LocalFolderDataOperations.GetArraysFileNodeAttributes(item.Key,
                        XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);
                        for (int index = 0; index < files.Length; ++index)
                        {
                            if (System.IO.File.Exists(files[index]))
                            {
                                fileInfo = new FileInfo(files[index]);
                                if (fileInfo != null)
                                    totallength += fileInfo.Length;
                            }
                        }
                    }
                    else
                    {
                        List<string> newAddFiles = LocalFolderDataOperations.GetNewAddFileList(item.Key);
                        for (int index = 0; index < newAddFiles.Count; ++index)
                        {
                            if (System.IO.File.Exists(newAddFiles[index]))
                            {
                                fileInfo = new FileInfo(newAddFiles[index]);
                                if (fileInfo != null)
                                    totallength += fileInfo.Length;
                            }
                        }
                    }
                }
                // The upload continues only when IsExeedUploadPhotoLength returns true for the
                // total.
                if (!NetAlbumUploadHelper.UniqueInstance.IsExeedUploadPhotoLength(totallength))
                {
                    return;
                }
            }

            {
                //多选时询问一次，不用循环中每次询问
                if (dic.Count > 0)
                {
                    // One settings dialog serves the whole batch, so the user is not asked once
                    // per folder.
                    LocalFolderSynToNetAlbum lfsna = new LocalFolderSynToNetAlbum();
                    lfsna.Owner = Application.Current.MainWindow;
                    PhoebeGlobalUtil.AdjustWindowStartUpLocation(lfsna);
                    lfsna.ShowWindowAnimation();
                    bool isPerform = false;
                    try
                    {
                        // Casting a null dialog result to bool throws InvalidOperationException.
                        // The empty catch then leaves isPerform false, so closing the dialog
                        // without a result cancels the batch.
                        isPerform = (bool)lfsna.ShowDialog();
                    }
                    catch (Exception)
                    {
                    }

                    if (!isPerform)
                    {
                        return;
                    }


                    foreach (var item in dic)
                    {
                        // Each never-bound folder is uploaded as a new album using the password
                        // from the batch dialog, and one Syn event is posted per folder.
                        if (item.Value == 0)        //一直未同步过
                        {
                            NetAlbumUploadHelper.UniqueInstance.UpdatePhotoSynToAlbumByNotBinding(item.Key, lfsna.PasswordProperty, true);
                            Analysis.UniqueInstance.PostUserMessage(PostMessageType.Syn);
                        }
                        else            //已经存在的情况
                        {
                            // If the bound album is gone from the server, the binding is cancelled
                            // and the folder is uploaded again as a new album. The loop then
                            // goes on with the remaining folders in the dictionary.
                            if (!NetAlbumUploadHelper.UniqueInstance.IsAlbumExist(item.Value, false))
                            {
                                // 服务器上的相册已不存在，解除绑定后重新上传
                                LocalFolderDataOperations.ModifyFolderNoderSynInfo(item.Key,
                                    item.Value, SyncStatesEnum.CancelBind, true);

                                // When the server album is gone, the folder is rebound through
                                // NotExistSynLocalFolderToNetAlbum with IsBat = true. That path
                                // shows no dialog and passes an empty password.
                                NotExistSynLocalFolderToNetAlbum(item.Key, true);
                                continue;
                            }

                            // A folder whose album still exists gets an incremental sync in batch
                            // mode, covering deletions, modifications and additions.
                            ExistSynLocalFolderToNetAlbum(item.Value, item.Key, true);
                        }
                    }
                }
            }


        }


        /// <summary>
        /// 进行上传相册的操作的函数
        /// </summary>
        /// <param name="folderGuid"></param>
        private void SynchronousLocalFolderToNetAlbum(string folderGuid)
        {
            // Before anything is sent, checks run in order: an empty guid, a folder with no files,
            // a folder still being imported, and more than 1000 files. Each failed check shows its
            // message (except the empty guid, which returns silently) and ends the call.
            if (string.IsNullOrEmpty(folderGuid))
            {
                return;
            }

            // The file count comes from the stored folder records rather than from scanning the
            // disk.
            int fileCount = LocalFolderDataOperations.GetFileCountByFolderGuid(folderGuid.ToString());

            //处理文件数为0的情况
            if (fileCount == 0)
            {
                MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_NoPhotoExisted_Caption"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_NoPhotoExisted_Descript_Sync"),
                    string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                msgBox.ShowMsgBox(true);
                return;
            }
            else if (folderGuid == LocalFolderDataOperations.sCurrentImportGuid)
            {
                MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_ImportMsgWindow_ImportWait"),
                    string.Empty, string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                msgBox.ShowMsgBox(true);
                return;
            }
            else if (LocalFolderDataOperations.GetFileCountByFolderGuid(folderGuid) > 1000)
            {
                MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_SynToNet_MoreFile"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_SynToNet_MoreFileTip"),
                    string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                msgBox.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(msgBox);
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                msgBox.ShowMsgBox(true);
                return;
            }

            long albumID = 0;
            // Reads the folder's sync state and writes its bound album id, with 0 meaning not
            // bound.
            int albumState = LocalFolderDataOperations.GetFolderToAlbumSynState(folderGuid, out albumID);

            //未同步过
            if (albumState == (int)SyncStatesEnum.NotSync)
            {
                //先在后台维护一次同步状态
                System.Threading.ThreadStart maintainThreadStart = new System.Threading.ThreadStart(()
                    => LocalFolderDataOperations.MaintainLocalFolderSynState(folderGuid));
                // For a folder recorded as NotSync, its sync state is maintained first. If the
                // state then reads SYNC_STATE_SYNCED, nothing is uploaded.
                CommunicationUtil.BeginSynMaintain(maintainThreadStart);

                //后台维护后再检查
                albumState = LocalFolderDataOperations.GetFolderToAlbumSynState(folderGuid, out albumID);

                if (albumState == (int)SyncStatesEnum.SYNC_STATE_SYNCED)
                {
                    return;
                }
            }

            // An album id of 0 means the folder was never bound, so it is uploaded as a new album
            // through the interactive path (IsBat = false). A negative id matches neither branch,
            // and nothing happens.
            if (albumID == 0)
            {
                NotExistSynLocalFolderToNetAlbum(folderGuid, false);
            }
            else if (albumID > 0)
            {
                // As in the batch path, an album that is still syncing blocks the upload while a
                // transfer monitor is visible; otherwise its entry is removed so
                // ExistSynLocalFolderToNetAlbum can register it again.
                if (AlbumsSynHelper.IsSyning(albumID))
                {
                    if (TranJobsMonitor.UniqueInstanceUp.Visibility == Visibility.Visible || TranJobsMonitor.UniqueInstanceDown.Visibility == Visibility.Visible)
                    {
                        MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_SynTraning"), string.Empty,
                            string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                        msgBox.Owner = Application.Current.MainWindow;
                        msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                        msgBox.ShowMsgBox(true);
                        return;
                    }
                    else
                    {
                        AlbumsSynHelper.Remove(albumID);
                    }
                }

                // This reminder is shown only while SynReminds_LocalToNetModify is true. Its
                // checkbox is the "don't remind again" choice. Only an explicit false cancels the
                // upload.
                if (Com.Zenvalor.Phoebe.PhoebeGlobal.OptionsManager.SynReminds_LocalToNetModify)
                {
                    MsgBoxWindow msgBox = new MsgBoxWindow(PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_IncremantalSyncToNet"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_IncremantalSyncToNet_Confirm"),
                        PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_IncremantalSyncToNet_Attention"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_IncremantalSyncToNet_NeverMindAgain"), string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_SyncToNet"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    // Inside this branch the option is true, so the checkbox always starts
                    // unchecked, because !true is false.
                    msgBox.Control_CheckBoxOne.IsChecked = !OptionsManager.SynReminds_LocalToNetModify;
                    msgBox.Owner = Application.Current.MainWindow;
                    msgBox.SetMsgBoxIcon(MsgBoxWindowType.Error);
                    bool? bIsSure = msgBox.ShowMsgBox(true);
                    if (bIsSure.HasValue == true && !bIsSure.Value)
                    {
                        return;
                    }

                    // Checking the box turns the reminder off for future incremental syncs;
                    // leaving it unchecked keeps it on.
                    if (msgBox.GetCheck1 == true)
                    {
                        OptionsManager.SynReminds_LocalToNetModify = false;
                    }
                    else
                    {
                        OptionsManager.SynReminds_LocalToNetModify = true;
                    }
                }

                //检查网络相册是否仍然存在，不存在时解除绑定后重新上传
                if (!NetAlbumUploadHelper.UniqueInstance.IsAlbumExist(albumID, false))
                {
                    LocalFolderDataOperations.ModifyFolderNoderSynInfo(folderGuid,
                        albumID, SyncStatesEnum.CancelBind, true);

                    NotExistSynLocalFolderToNetAlbum(folderGuid, false);
                    return;
                }
                // The incremental sync runs in non-batch mode, and the album's description is then
                // set to the local folder's stored description. The rebind path above returns
                // before this step, so a re-uploaded album keeps whatever description the
                // new-album upload gave it.
                ExistSynLocalFolderToNetAlbum(albumID, folderGuid, false);

                //modify desc 2010-06-18
                string initDesc = LocalFolderDataOperations.GetFolderNodeAttribute(folderGuid, XmlConstStringDefine.sLocal_FolderElement_DescAttribute);
                // The local description attribute is sent with ModifyAlbumDescEnum.OpSynModify,
                // even if it is empty.
                NetAlbumNormalHelper.UniqueInstance.ModifyAlbumDesc(albumID, initDesc, ModifyAlbumDescEnum.OpSynModify);
            }

        }

        /// <summary>
        /// 本地相册已经与网络相册建立同步的同步方法
        /// </summary>
        /// <param name="albumID">网络相册Album ID</param>
        /// <param name="folderGuid">本地相册Folder ID</param>
        /// <param name="IsBat"></param>
        private void ExistSynLocalFolderToNetAlbum(long albumID, string folderGuid, bool IsBat)
        {
            // An album that is still syncing stops here while a transfer monitor is visible;
            // otherwise its old entry is removed. Registering a new AlbumSynInfo next marks the
            // album as syncing, so later IsSyning checks for it return true.
            if (AlbumsSynHelper.IsSyning(albumID))
            {
                if (TranJobsMonitor.UniqueInstanceUp.Visibility == Visibility.Visible || TranJobsMonitor.UniqueInstanceDown.Visibility == Visibility.Visible)
                {
                    MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_SynTraning"), string.Empty,
                        string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                    msgBox.Owner = Application.Current.MainWindow;
                    msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                    msgBox.ShowMsgBox(true);
                    return;
                }
                else
                {
                    AlbumsSynHelper.Remove(albumID);
                }
            }
            AlbumsSynHelper.Add(new AlbumSynInfo((long)albumID, new Guid(folderGuid)));

            List<string> changeFileList = new List<string>();
            List<string> addFileList = new List<string>();
            ArrayList delFileList = new ArrayList();
            List<long> photoIdList = new List<long>();

            // Gathers three change sets for the folder: modified files with their photo ids in a
            // parallel list, newly added files, and photo ids of files deleted locally that the
            // album still holds.
            changeFileList = LocalFolderDataOperations.GetModifyFileList(folderGuid, out photoIdList);
            addFileList = LocalFolderDataOperations.GetNewAddFileList(folderGuid);
            delFileList = LocalFolderDataOperations.GetDelFileList(folderGuid, albumID);

            if (delFileList != null && delFileList.Count > 0)
            {
                // Joins the photo ids into one ';'-separated string. For example, ids 101, 102 and
                // 103 build "101;102;103;", and the trailing separator is then cut to give
                // "101;102;103".
                string ids = string.Empty;
                foreach (long photoId in delFileList)
                {
                    ids += photoId.ToString() + ";";
                }
                if (!string.IsNullOrEmpty(ids))
                {
                    ids = ids.Substring(0, ids.Length - 1);
                    // All deleted photos are removed from the net album in one request, tagged
                    // with the folder guid.
                    NetAlbumNormalHelper.UniqueInstance.DeletePhotoList(OperationType.LocalFileSynToNetAlbumDeletePhoto, albumID, ids, folderGuid.ToString());
                }
            }

            //处理修改的文件列表（操作的本地相片）
            if (changeFileList.Count > 0)
            {
                // Modified files are re-sent for their existing photo ids, so the album's copies
                // are updated rather than duplicated.
                NetAlbumUploadHelper.UniqueInstance.ModifyPhotoSynToNetAlbum(changeFileList, albumID, photoIdList, OperationType.ModifyLocalFileSynToNetAlbum, new Guid(folderGuid));
            }

            //处理新增的文件列表（操作的本地相片）
            if (addFileList.Count > 0)
            {
                // New files are copied into an array and uploaded to the bound album. In batch
                // mode IsBat is passed on to the upload helper.
                string[] addUrl = new string[addFileList.Count];
                addFileList.CopyTo(addUrl);

                // used by add watermark function, 2010-12-11
                // do not add watermark when syn local folder to net album, just upload them
                NetAlbumUploadHelper.UniqueInstance.ExecuteUploadPhotosToAlbum(addUrl, albumID, OperationType.AddLocalFileSynToNetAlbum, UploadPhotoType.PRINT, new Guid(folderGuid), new AddWaterMarkArgs(false), IsBat);
            }

            //add 2011-06-21, to set folder's syn checked with current selected album type
            //如果不添加这一行代码，文件夹列表发生变化，并且选中当前的文件夹，同步面板中选中的相册类型会发生变化
            SynCommonUtil.UpdateSynCheck(folderGuid, AlbumType.Local);

            //同步完成后维护一次同步状态
            CommunicationUtil.BeginSynMaintain(new System.Threading.ThreadStart(()
                    => LocalFolderDataOperations.MaintainLocalFolderSynState(folderGuid)));

            // 统计打点
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.Syn);
        }

        /// <summary>
        /// 本地相册与网络相册未建立同步关系
        /// </summary>
        /// <param name="folderGuid">本地相册Folder ID</param>
        /// <param name="IsBat"></param>
        private void NotExistSynLocalFolderToNetAlbum(string folderGuid, bool IsBat)
        {
            // The 1000-file limit is checked again here because the rebind branch of
            // ProcessMutilFoldersSynToNetAlbum calls this method directly, without
            // SynchronousLocalFolderToNetAlbum's checks.
            if (LocalFolderDataOperations.GetFileCountByFolderGuid(folderGuid) > 1000)
            {
                MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_SynToNet_MoreFile"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_SynToNet_MoreFileTip"),
                    string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                msgBox.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(msgBox);
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                msgBox.ShowMsgBox(true);
                return;
            }

            // 未与网络相册建立同步关系
            bool isPerform = true;
            // An interactive upload asks for the new album's settings and uploads only if the
            // dialog is confirmed, using the password entered there. Batch callers skip the dialog
            // entirely.
            if (!IsBat)
            {
                LocalFolderSynToNetAlbum lfsna = new LocalFolderSynToNetAlbum();
                lfsna.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(lfsna);
                lfsna.ShowWindowAnimation();

                try
                {
                    isPerform = (bool)lfsna.ShowDialog();
                }
                catch (Exception)
                {
                }

                if (isPerform)
                {
                    NetAlbumUploadHelper.UniqueInstance.UpdatePhotoSynToAlbumByNotBinding(folderGuid, lfsna.PasswordProperty, IsBat);
                    Analysis.UniqueInstance.PostUserMessage(PostMessageType.Syn);
                }
            }
            else
            {
                // Batch mode uploads right away with an empty password and posts one Syn event.
                NetAlbumUploadHelper.UniqueInstance.UpdatePhotoSynToAlbumByNotBinding(folderGuid, string.Empty, IsBat);
                Analysis.UniqueInstance.PostUserMessage(PostMessageType.Syn);
            }
        }

        #endregion

        #region 拖拽photo到本地的文件夹
        /// <summary>
        /// 把TreeView模式时的当前浏览的图片拖拽到目录中的处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalTreeView_Drop(object sender, DragEventArgs e)
        {
            // Marking the drop handled first stops it from bubbling to the Drop handlers of
            // enclosing tree nodes, which would otherwise act on the same photos. Only a
            // List<RightShowPhoto> payload is accepted; any other data makes selectedPhotos null
            // and the drop is ignored.
            e.Handled = true;
            List<RightShowPhoto> selectedPhotos = null;
            if (e.Data.GetDataPresent(typeof(List<RightShowPhoto>)))
            {
                selectedPhotos = e.Data.GetData(typeof(List<RightShowPhoto>)) as List<RightShowPhoto>;
            }
            if (selectedPhotos == null) return;

            // The sender's visual parent is taken to be the TreeViewItem for the target folder,
            // and its DataContext supplies the folder guid and path.
            LocalTreeViewData treeview = (VisualTreeHelper.GetParent(sender as DependencyObject) as TreeViewItem).DataContext as LocalTreeViewData;
            if (treeview == null) return;

            // The source of the dragged photos decides the action: photos from a local folder are
            // moved, photos from a chosen album are copied, and net-album photos are downloaded.
            // Any other album type is ignored.
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local)
            {
                int index;
                // Dropping photos onto the folder they are already shown from does nothing.
                if (FManagerDatas.s_lstPhotosShow.ID == treeview.FolderGuid) return;

                // 如果是图片拖到文件夹
                string[] dragFilePaths = new string[selectedPhotos.Count];
                for (index = 0; index < selectedPhotos.Count; index++)
                {
                    dragFilePaths[index] = selectedPhotos[index].PhotoProperty.FilePath;
                }
                //添加异步线程
                Thread cThread = new Thread(() => { ShearFileFromLocal(dragFilePaths, treeview.FolderGuid, treeview.FolderPath, FManagerDatas.s_lstPhotosShow.ID); });
                cThread.IsBackground = true;
                FileMoveProcessWin.CreateProcessWin(cThread, PhoebeGlobalUtil.GetStringByID("SID_FileMoveProcessWin_Move_Title"));
                cThread.Start();
                FileMoveProcessWin.ShowProcessWin();

            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.ChoseAlbum)
            {
                int index;
                string[] dragFilePaths = new string[selectedPhotos.Count];
                for (index = 0; index < selectedPhotos.Count; index++)
                {
                    dragFilePaths[index] = selectedPhotos[index].PhotoProperty.FilePath;
                }
                // Copies run on a plain thread, with no progress window and without the background
                // flag.
                new Thread(() => { CopyFileToFolder(dragFilePaths, treeview.FolderGuid, treeview.FolderPath); }).Start();
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                List<long> lstPhotoIds = new List<long>();
                List<string> lstPhotoUrls = new List<string>();
                foreach (RightShowPhoto curPhoto in selectedPhotos)
                {
                    lstPhotoIds.Add(curPhoto.PhotoProperty.PhotoIDProperty);
                }
                // The shown net album's id is parsed from its string ID; a result of 0 stops the
                // download.
                long albumId = PhoebeGlobalUtil.StringToLong(FManagerDatas.s_lstPhotosShow.ID);
                if (albumId == 0) return;

                // Photo ids are turned into their download URLs, and the files are fetched into
                // the target folder's path, tagged with its guid.
                NetAlbumDataOperations.GetOFURLListByPhotoIDList(albumId, lstPhotoIds, out lstPhotoUrls);
                NetAlbumDownloadHelper.UniqueInstance.DownLoadPhotoFromAlbum(lstPhotoUrls, OperationType.RightDownLoadToLocalFolder, albumId, lstPhotoIds, treeview.FolderPath, treeview.FolderGuid.ToString());
            }
        }


        /// <summary>
        /// 把Listbox模式时的当前浏览的图片拖拽到目录中的处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalFolder_Drop(object sender, DragEventArgs e)
        {
            // Same three cases as LocalTreeView_Drop, but for list items: the target folder comes
            // from the ListBoxItem's Content, and its FolderFullPath is the destination. This
            // handler does not mark the event handled.
            List<RightShowPhoto> selectedPhotos = null;
            if (e.Data.GetDataPresent(typeof(List<RightShowPhoto>)))
            {
                selectedPhotos = e.Data.GetData(typeof(List<RightShowPhoto>)) as List<RightShowPhoto>;
            }
            if (selectedPhotos == null)
            {
                return;
            }

            LocalFolderDataInfo folder = (VisualTreeHelper.GetParent(sender as DependencyObject) as ListBoxItem).Content as LocalFolderDataInfo;
            if (folder == null)
            {
                return;
            }

            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local)
            {
                int index;
                // Dropping onto the folder that is currently shown is ignored, just as in tree
                // mode.
                if (FManagerDatas.s_lstPhotosShow.ID == folder.GuidFolderData.ToString())
                {
                    return;
                }

                string[] dragFilePaths = new string[selectedPhotos.Count];
                for (index = 0; index < selectedPhotos.Count; index++)
                {
                    dragFilePaths[index] = selectedPhotos[index].PhotoProperty.FilePath;
                }
                // The move is started the same way as from the tree: a background thread paired
                // with the move progress window.
                Thread cThread = new Thread(() => { ShearFileFromLocal(dragFilePaths, folder.GuidFolderData, folder.FolderFullPath, FManagerDatas.s_lstPhotosShow.ID); });
                cThread.IsBackground = true;
                FileMoveProcessWin.CreateProcessWin(cThread, PhoebeGlobalUtil.GetStringByID("SID_FileMoveProcessWin_Move_Title"));
                cThread.Start();
                FileMoveProcessWin.ShowProcessWin();
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.ChoseAlbum)
            {
                int index;
                string[] dragFilePaths = new string[selectedPhotos.Count];
                for (index = 0; index < selectedPhotos.Count; index++)
                {
                    dragFilePaths[index] = selectedPhotos[index].PhotoProperty.FilePath;
                }
                // Copies from a chosen album go straight to the folder's full path on a plain
                // thread.
                new Thread(() => { CopyFileToFolder(dragFilePaths, folder.GuidFolderData, folder.FolderFullPath); }).Start();
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                List<long> lstPhotoIds = new List<long>();
                List<string> lstPhotoUrls = new List<string>();
                foreach (RightShowPhoto curPhoto in selectedPhotos)
                {
                    lstPhotoIds.Add(curPhoto.PhotoProperty.PhotoIDProperty);
                }
                long albumId = PhoebeGlobalUtil.StringToLong(FManagerDatas.s_lstPhotosShow.ID);
                if (albumId == 0) return;

                NetAlbumDataOperations.GetOFURLListByPhotoIDList(albumId, lstPhotoIds, out lstPhotoUrls);
                // Net-album photos are downloaded into the folder's full path under its guid.
                NetAlbumDownloadHelper.UniqueInstance.DownLoadPhotoFromAlbum(lstPhotoUrls, OperationType.RightDownLoadToLocalFolder, albumId, lstPhotoIds, folder.FolderFullPath, folder.GuidFolderData.ToString());
            }
        }

        /// <summary>
        /// 拖拽至本地文件夹磁盘相片
        /// </summary>
        /// <param name="filePaths"></param>
        /// <param name="desDirID"></param>
        /// <param name="despath"></param>
        /// <param name="sourceDirID"></param>
        private void ShearFileFromLocal(string[] filePaths, string desDirID, string despath, string sourceDirID)
        {
            // Moves each dragged file into the destination folder and updates the folder records
            // on both sides. If the destination directory is gone, the progress window is closed
            // and nothing moves.
            if (!System.IO.Directory.Exists(despath))
            {
                FileMoveProcessWin.CloseProcessWin();
                return;
            }
            // replaceOrCopy holds the answer to the name-conflict question: -1 means not asked
            // yet, 0 cancel, 1 replace, 2 keep both under a new name. The question is asked at
            // most once, at the first conflict, and the answer applies to every later conflict.
            int replaceOrCopy = -1;
            // The system file watcher is suspended for the whole loop and resumed on each way out:
            // the two early returns resume it themselves, and every break reaches the resume after
            // the loop.
            FileManager.UniqueInstance.s_SystemFileWatch.SuspendFileWatcher();
            int stepLen = 0;
            foreach (string s in filePaths)
            {
                // A stop request from the progress window ends the loop. Files already moved stay
                // moved.
                if (FileMoveProcessWin.GetIsStopped()) break;
                // Progress is reported before each file, so 4 files report 0, 25, 50 and 75
                // percent; 100 is never reported before the window closes.
                FileMoveProcessWin.UpdateProcess((double)stepLen / (double)filePaths.Length * 100);
                stepLen++;
                // The file name is everything after the last backslash, and it is joined onto the
                // destination folder with a backslash.
                string sName = s.Substring(s.LastIndexOf("\\") + 1);
                string despathstring = despath + "\\" + sName;
                if (System.IO.File.Exists(despathstring))
                {
                    // The message box must be built on the UI thread, so the question is
                    // marshalled through the dispatcher. It is asked only while no answer exists
                    // and the application is still running.
                    if (replaceOrCopy < 0 && Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                                       () =>
                                       {
                                           MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_PhotoView_ReplaceConfirm"), PhoebeGlobalUtil.GetStringByID("SID_PhotoView_ReplaceConfirm_Descript"), string.Empty,
                                               string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_Replace"), PhoebeGlobalUtil.GetStringByID("SID_Public_Copy"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                                           msgBox.Owner = Application.Current.MainWindow;
                                           msgBox.ShowMsgBox(true);
                                           // Button three maps to cancel (0), button one to
                                           // replace (1) and button two to keep both (2). Any
                                           // other result, such as closing the box, is treated as
                                           // cancel.
                                           if (msgBox.ResultInDetail == MsgBoxWindowResults.RESULT_BUTTON_THREE)
                                               replaceOrCopy = 0;
                                           else if (msgBox.ResultInDetail == MsgBoxWindowResults.RESULT_BUTTON_ONE)
                                               replaceOrCopy = 1;
                                           else if (msgBox.ResultInDetail == MsgBoxWindowResults.RESULT_BUTTON_TWO)
                                               replaceOrCopy = 2;
                                           else replaceOrCopy = 0;
                                       });
                    }

                    // Cancel stops the whole move but keeps files moved before the conflict where
                    // they are.
                    if (replaceOrCopy == 0)
                    {
                        FileManager.UniqueInstance.s_SystemFileWatch.ResumeFileWatcher();
                        FileMoveProcessWin.CloseProcessWin();
                        return;
                    }

                    if (replaceOrCopy == 2)
                    {
                        string oldFileName = despathstring;
                        // Keep-both asks GetNewFilePath for an unused name. An empty result means
                        // none could be found; a message is then posted asynchronously and the
                        // loop stops.
                        despathstring = PhoebeGlobalUtil.GetNewFilePath(despathstring);
                        if (string.IsNullOrEmpty(despathstring)) // 1000+
                        {
                            // Without a running application no message can be shown, so the loop
                            // simply stops.
                            if (Application.Current == null) break;
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                            {
                                MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_CopyFile_Error"),
                                    PhoebeGlobalUtil.GetStringByID("SID_Public_Copy") + " " + oldFileName + " " + PhoebeGlobalUtil.GetStringByID("SID_CopyFile_OVER1000_ERROR"),
                                string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                                msgBox.Owner = Application.Current.MainWindow;
                                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Error);
                                msgBox.ShowDialog();
                            }));
                            break;
                        }
                    }
                    else if (replaceOrCopy == 1)
                    {
                        // Replace sends the existing destination file to the recycle bin. Any
                        // nonzero result skips this file and leaves its source in place.
                        int result = PhoebeGlobalUtil.SendToRecycleBin(despathstring);
                        if (result == 0)
                        {
                            // 删除成功
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Reached when no answer was ever recorded (replaceOrCopy is still -1
                        // because Application.Current was null). The move stops the same way as on
                        // cancel.
                        FileManager.UniqueInstance.s_SystemFileWatch.ResumeFileWatcher();
                        FileMoveProcessWin.CloseProcessWin();
                        return;
                    }
                }

                // A file moves only when the destination name is free and the source still exists.
                // A failed replace or a source that vanished meanwhile simply skips it.
                if (!System.IO.File.Exists(despathstring) && System.IO.File.Exists(s))
                {
                    try
                    {
                        // 移动缩略图，防止图片文件路径修改时重新生成缩略图
                        PhoebeGlobalThumbNailManager.MoveThumbnailCache(s, despathstring);
                        System.IO.File.Move(s, despathstring);
                        // Records are updated only after File.Move succeeds: the new path is added
                        // to the destination folder, then the old path is removed from the source
                        // folder.
                        LocalFolderDataOperations.AddFileToLocal(desDirID, despathstring, true);
                        LocalFolderDataOperations.DelFileFromLocal(sourceDirID, s);
                    }
                    catch (Exception ex)
                    {
                        // Every failure is logged. Only an IOException recognised as "out of disk
                        // space" stops the loop, after posting a message; any other error skips
                        // just this file.
                        PhoebeGlobalTrace.WriteMsgLog("move file to local folder errors: " + ex.Message.ToString(), true);
                        if (ex is System.IO.IOException)
                        {
                            if (PhoebeGlobalUtil.IsOutOfDiskSpaceException(ex))
                            {
                                if (Application.Current != null)
                                {
                                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                                    () =>
                                    {
                                        MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_OutOfDiskSpace_Move"), string.Empty,
                                            string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                                        msgBox.Owner = Application.Current.MainWindow;
                                        msgBox.SetMsgBoxIcon(MsgBoxWindowType.Error);
                                        msgBox.ShowDialog();
                                    }));
                                }

                                break;
                            }
                        }
                    }
                }
            }
            // After the loop the watcher is resumed and the progress window closed, and then the
            // destination folder's sync state is maintained in the background.
            FileManager.UniqueInstance.s_SystemFileWatch.ResumeFileWatcher();
            FileMoveProcessWin.CloseProcessWin();

            CommunicationUtil.BeginSynMaintain(new System.Threading.ThreadStart(()
                  => LocalFolderDataOperations.MaintainLocalFolderSynState(desDirID)));
        }

        /// <summary>
        /// 由精选集到本地文件夹
        /// </summary>
        /// <param name="filePaths"></param>
        /// <param name="desDirID"></param>
        /// <param name="desPath"></param>
        public void CopyFileToFolder(string[] filePaths, string desDirID, string desPath)
        {
            // Copies files from a chosen album into a local folder and records them there. A
            // missing destination ends the call silently. There is no progress window and no
            // watcher suspension, unlike the move.
            if (!System.IO.Directory.Exists(desPath))
            {
                return;
            }
            bool stintant = false; // whether stopped
            foreach (string s in filePaths)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    string sName = s.Substring(s.LastIndexOf("\\") + 1);
                    // The destination path is built from GetExtractDirPath(desPath) followed by
                    // the source file's name.
                    string newFilePath = PhoebeGlobalUtil.GetExtractDirPath(desPath) + sName;
                    // A file that already sits at the destination path is not copied onto itself.
                    if (newFilePath == s) //相同路径，不拷贝
                    {
                        stintant = true;
                        continue;
                    }
                    // 如果名字有重复，改名为1（2）等，大于1000，提示
                    if (System.IO.File.Exists(newFilePath))
                    {
                        string oldFileName = newFilePath;
                        newFilePath = PhoebeGlobalUtil.GetNewFilePath(newFilePath);
                        if (string.IsNullOrEmpty(newFilePath)) // 1000+
                        {
                            if (Application.Current == null) break;
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                            {
                                MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_CopyFile_Error"),
                                    PhoebeGlobalUtil.GetStringByID("SID_Public_Copy") + " " + oldFileName + " " + PhoebeGlobalUtil.GetStringByID("SID_CopyFile_OVER1000_ERROR"),
                                string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                                msgBox.Owner = Application.Current.MainWindow;
                                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Error);
                                msgBox.ShowDialog();
                            }));
                            break;
                        }
                    }
                    if (System.IO.File.Exists(s))
                    {
                        try
                        {
                            // The copied file gets its thumbnail cache copied as well, and is then
                            // added to the folder's records. Any failure is logged, and the loop
                            // moves on to the next file.
                            System.IO.File.Copy(s, newFilePath);
                            // 复制缩略图，防止重新生成缩略图
                            PhoebeGlobalThumbNailManager.CopyThumbnailCache(s, newFilePath);
                            LocalFolderDataOperations.AddFileToLocal(desDirID, newFilePath, true);
                        }
                        catch (Exception ex)
                        {
                            PhoebeGlobalTrace.WriteMsgLog("copy file to local folder errors: " + ex.Message.ToString(), true);
                        }
                    }
                }
            }


            // Once all files are handled, the destination folder's sync state is maintained in the
            // background.
            CommunicationUtil.BeginSynMaintain(new System.Threading.ThreadStart(()
                 => LocalFolderDataOperations.MaintainLocalFolderSynState(desDirID)));
        }
        #endregion

        #region 删除本地相册相片
        /// <summary>
        /// Chooses between deleting the selected photos' files from disk and only removing them
        /// from the app's records.
        /// </summary>
        public static void DeleteLocalPhoto(bool isDeleteFromDisk)
        {
            if (isDeleteFromDisk)
            {
                DeletePhotoFromDisk();
            }
            else
            {
                DeletePhotoFromPhoebe();
            }
        }
        /// <summary>
        /// 从Phoebe中删除某张图片
        /// </summary>
        private static void DeletePhotoFromPhoebe()
        {
            // Confirms, then removes the selected photos from the records of the shown folder or
            // chosen album without touching the files. Only an explicit true proceeds.
            MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_DelPhoto_Confirm"), PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_DelPhoto_Confirm_Descript"),
                string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_Delete"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
            msgBox.Owner = Application.Current.MainWindow;
            msgBox.SetMsgBoxIcon(MsgBoxWindowType.Error);
            msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE);
            bool? result = msgBox.ShowMsgBox(true);
            if (result == null || result == false) return;
            // The selection is copied into an array first, because DeletePhotoByFullPath changes
            // the shown photo list, and with it the live SelectedItems, while the loop runs.
            Array items = Array.CreateInstance(typeof(Phoebe.FManager.RightShowPhoto),
                PhoebeGlobalUI.NEListViewManager<Com.Zenvalor.Phoebe.FManager.RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count);
            PhoebeGlobalUI.NEListViewManager<Com.Zenvalor.Phoebe.FManager.RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.CopyTo(items, 0);
            for (int index = 0; index < items.Length; ++index)
            {
                RightShowPhoto curPhoto = items.GetValue(index) as RightShowPhoto;
                // For a local folder, a sync-state maintenance is queued and the photo's file
                // entry is removed. For a chosen album, its sync state is maintained and the file
                // node is deleted. Any other album type only drops the photo from the display.
                if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local)
                {
                    //add 2011-06-02 update folder sync state
                    CommunicationUtil.BeginSynMaintain(new System.Threading.ThreadStart(()
                   => LocalFolderDataOperations.MaintainLocalFolderSynState(FManagerDatas.s_lstPhotosShow.ID)));

                    //add to support the deletion of local photo in the local folder 2010.10.20
                    LocalFolderDataOperations.DelFileFromLocal(FManagerDatas.s_lstPhotosShow.ID, curPhoto.PhotoProperty.FilePath);
                }
                else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.ChoseAlbum)
                {
                    //add 2011-06-02 update folder sync state
                    ChoseAlbumDataOperations.MaintainChoseAlbumSynState(FManagerDatas.s_lstPhotosShow.ID);

                    //add to support the deletion of local photo in the local folder 2010.10.20
                    ChoseAlbumDataOperations.DelChoseFileNode(FManagerDatas.s_lstPhotosShow.ID, curPhoto.PhotoProperty.FilePath);
                }
                // Every photo, whatever the album type, is removed from the shown list by its full
                // path.
                FManagerDatas.s_lstPhotosShow.DeletePhotoByFullPath(curPhoto.PhotoProperty.FilePath);
            }
        }

        /// <summary>
        /// 从磁盘删除某张图片
        /// </summary>
        private static void DeletePhotoFromDisk()
        {
            //「从磁盘删除」
            MsgBoxWindow msgBox =
                new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_DelPhotoFromDisk_Confirm_Descript"), string.Empty
                , string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_ThroughToRecycleBin"), PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_CompletelyDelete"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
            // Uses the same three-button choice as folder deletion: button one sends files to the
            // recycle bin, button two deletes them completely, button three cancels.
            msgBox.Owner = Application.Current.MainWindow;
            msgBox.SetMsgBoxIcon(MsgBoxWindowType.Error);
            msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_TWO);
            msgBox.ShowMsgBox(true);
            if (msgBox.ResultInDetail == MsgBoxWindowResults.RESULT_BUTTON_THREE)
                return;

            // The selected photos are copied into a plain list on the UI thread, so the worker
            // thread never reads the list view's selection.
            System.Collections.IList selectItems = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems;

            List<RightShowPhoto> selectPhotosList = new List<RightShowPhoto>();

            // An empty selection ends the call after the dialog, without starting a thread.
            if (selectItems == null || selectItems.Count == 0) return;
            for (int index = 0; index < selectItems.Count; ++index)
            {
                selectPhotosList.Add(selectItems[index] as RightShowPhoto);
            }
            // The worker reads the shown album's type and ID, and the dialog's result, when it
            // runs rather than when it is created.
            new System.Threading.Thread(() =>
            {
                DeleteFileBySelect(selectPhotosList, FManagerDatas.s_lstPhotosShow.AlbumType, FManagerDatas.s_lstPhotosShow.ID, msgBox.ResultInDetail == MsgBoxWindowResults.RESULT_BUTTON_ONE);
            }
                ).Start();
        }

        /// <summary>
        /// Deletes each photo's file, either to the recycle bin or permanently, and updates the
        /// records only for files actually deleted. It then marks a bound album as not synced, and
        /// finally shows one combined message if any deletion failed. Files that no longer exist
        /// are skipped and stay in the records.
        /// </summary>
        public static void DeleteFileBySelect(List<RightShowPhoto> selectPhotos, AlbumType type, string id, bool isThroughToRecycleBin)
        {
            bool bIsOneDeleteFailed = false;
            string sFilePath = string.Empty;
            RightShowPhoto curPhoto = null;

            // The list is walked from the last photo to the first.
            for (int index = selectPhotos.Count - 1; index >= 0; --index)
            {
                curPhoto = selectPhotos[index];

                if (curPhoto != null)
                {
                    sFilePath = curPhoto.PhotoProperty.FilePath;

                    if (System.IO.File.Exists(sFilePath) == true)
                    {
                        if (isThroughToRecycleBin == true)
                        {
                            //直接放入回收站
                            int result = PhoebeGlobalUtil.SendToRecycleBin(sFilePath);
                            // A nonzero result from SendToRecycleBin counts as a failure. The
                            // photo keeps its records and the loop continues with the others.
                            if (result == 0)
                            {
                                // 删除成功没什么处理的
                            }
                            else
                            {
                                // 删除失败记录并且继续删除其他的
                                bIsOneDeleteFailed = true;
                                continue;
                            }
                        }
                        else
                        {
                            //完全删除文件
                            try
                            {
                                // A permanent delete that throws is handled the same way: the
                                // failure is flagged, the records are kept, and the loop
                                // continues.
                                System.IO.File.Delete(sFilePath);
                            }
                            catch (Exception)
                            {
                                bIsOneDeleteFailed = true;
                                continue;
                            }
                        }

                        // Update database and memory.
                        if (type == AlbumType.Local)
                        {
                            // After a successful delete, the file entry is removed from the local
                            // folder or the chosen album, and the photo is then dropped from
                            // memory through DeleteManager.
                            LocalFolderDataOperations.DelFileFromLocal(id, sFilePath);
                        }
                        else if (type == AlbumType.ChoseAlbum)
                        {
                            ChoseAlbumDataOperations.DelChoseFileNode(id, sFilePath);
                        }

                        // 从内存中移除
                        DeleteManager.Delete(curPhoto.PhotoProperty);
                    }
                }
            }

            // A local folder bound to an album (id > 0) is marked NotSync on both the album and
            // the folder node. This runs after the loop even if no file could be deleted.
            if (type == AlbumType.Local)
            {
                //the think is that after delete excutution ,local folder's syn state should be changed.
                //add here the judgement and syn with delete from web operation
                long albumId = 0;
                LocalFolderDataOperations.GetFolderToAlbumSynState(id, out albumId);
                if (albumId > 0)
                {
                    NetAlbumDataOperations.ModifyAlbumSynState(albumId, SyncStatesEnum.NotSync);
                    LocalFolderDataOperations.ModifyFolderNoderSynInfo(id, albumId, (SyncStatesEnum)SyncStatesEnum.NotSync,false);
                }
            }
            else if (type == AlbumType.ChoseAlbum)
            {
                // A chosen album's bound id comes from its node attribute. When the id is
                // positive, both the net album and the chosen-album node are set to NotSync.
                long choseAblumId = PhoebeGlobalUtil.StringToLong(
                       ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(id, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute));
                if (choseAblumId > 0)
                {
                    NetAlbumDataOperations.ModifyAlbumSynState(choseAblumId, SyncStatesEnum.NotSync);
                    //modify here 2010-09-21 
                    ChoseAlbumDataOperations.ModifyChoseAlbumNodeSyn(id, choseAblumId, SyncStatesEnum.NotSync,false);
                }
            }

            // Failures are reported once for the whole batch rather than per file, and the box is
            // created on the UI thread through the dispatcher.
            if (bIsOneDeleteFailed)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, () =>
                {
                    MsgBoxWindow failMsgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_DelPhotoFromDisk_Failed"),
                        string.Empty, string.Empty, string.Empty, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                    failMsgBox.Owner = Application.Current.MainWindow;
                    failMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Error);
                    failMsgBox.ShowMsgBox(false);
                });
            }
        }
        #endregion
    }
}
