/*
 * Drives the photo list's right-click menu, keyboard shortcuts and tooltips. ContextMenu_Opening
 * reads the album type of the shared FManagerDatas.s_lstPhotosShow and the current selection to
 * set each item's visibility and enabled state, and rebuilds the target-album and open-with
 * submenus. The handlers then act on the selection or on m_photoOnClick, which PhotosRightClick
 * records. Copy and cut put file paths, the source folder ID and a move flag in the clipboard;
 * DoPaste parses them and runs a background thread that copies or moves the files under a progress
 * window, marshalling UI updates to the dispatcher. The static s_ClipboardLock refuses new
 * clipboard actions until that thread ends.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Com.Zenvalor.Phoebe.Common;
using Com.Zenvalor.Phoebe.CommonDialog;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.Communication;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Threading;
using System.Xml;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe
{
    public partial class PhotosListView : ResourceDictionary
    {
        /// <summary>
        /// Photo under the mouse at the last right click, set by PhotosRightClick from the item at
        /// the click position. While it is null, ContextMenu_Opening disables every menu item;
        /// otherwise it builds the open-with submenu from this photo's file extension. ViewPicture,
        /// OpenWithProg and SetAsWallpaper return early on null, while OpenInExplorer and
        /// UpdateAlbumCover read it directly.
        /// </summary>
        private RightShowPhoto m_photoOnClick;
        /// <summary>
        /// True once DoCopy or DoShear has written the clipboard successfully. It is the only input
        /// to the Paste item's enabled state, so the clipboard itself is not inspected when the
        /// menu opens. PasteFile_DoLast clears it after a cut has been pasted, while after a copy
        /// it stays true and the same data can be pasted again.
        /// </summary>
        private bool m_bIsHavePaste;
        /// <summary>
        /// Static, so every instance of this class shares it. DoPaste sets it before starting the
        /// paste thread, and the thread's exit paths in PasteFileInSameDirectory,
        /// PasetFileInDiffDirectory and PasteFile_DoLast clear it. While it is true, DoCopy,
        /// DoShear and DoPaste show a message and do nothing else.
        /// </summary>
        private static bool s_ClipboardLock;

        private Dictionary<string, string> openWith = new Dictionary<string, string>();
        public PhotosListView()
        {
        }
        /// <summary>
        /// Runs before the list's context menu appears and rewrites that one menu object in place
        /// for whichever album type is shown. The order of steps matters: the album-type checks can
        /// cancel the menu, then all type-specific items are collapsed, the switch shows each
        /// type's set, the sync items are decided, a blanket enable pass runs, and a few
        /// per-selection overrides come last. Moving a step can undo the effect of another.
        /// </summary>
        private void ContextMenu_Opening(object sender, ContextMenuEventArgs e)
        {
            // Desktop, explorer and all-photos lists get no menu, because marking the
            // ContextMenuOpening event handled stops WPF from opening it. The null check lets the
            // method be called without event arguments, and in that case it simply returns.
            if (( FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.DESKTOP || (FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.EXPLORER  || (FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.ALL)
            {
                if ( e != null )
                    e.Handled = true;
                return;
            }

            if ((FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.Local)
            {
                // A local folder whose surveil attribute reads exactly "False" (the text of
                // false.ToString()) also gets no menu. Any other attribute value lets the menu
                // open.
                if (LocalFolderDataOperations.GetFolderNodeAttribute((FManagerDatas.s_lstPhotosShow).ID, XmlConstStringDefine.sLocal_FolderElement_IsSurveilAttribute) == false.ToString())
                {
                    if ( e != null )
                        e.Handled = true;
                    return;
                }
            }

            // PhotoListMenuItems follows the order of the XAML menu's items. All type-specific
            // items are collapsed first, and each album type then shows its own.
            ContextMenu menu = (sender as Grid).ContextMenu;

            (menu.Items[(int)PhotoListMenuItems.DownloadPhoto] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.SynPhotoToLocal] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.UploadPhoto] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.SynPhotoToNet] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.CopyToNetAlbum] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.MoveToNetAlbum] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.CopyToChoseAlbum] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.MoveToChoseAlbum] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.AddToChoseAlbum] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.DoShear] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.DoCopy] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.DoPaste] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.DelFromNetAlbum] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.DelFromChoseAlbum] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.DelFromDisk] as MenuItem).Visibility = Visibility.Collapsed;

            (menu.Items[(int)PhotoListMenuItems.OpenWithProg] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.OpenWithExplorer] as MenuItem).Visibility = Visibility.Collapsed;

            (menu.Items[(int)PhotoListMenuItems.SetAsNetAlbumCover] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.CheckinBrowser] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.CopyUrl] as MenuItem).Visibility = Visibility.Collapsed;

            (menu.Items[(int)PhotoListMenuItems.Separator2] as Separator).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.Separator4] as Separator).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.Separator5] as Separator).Visibility = Visibility.Collapsed;

            (menu.Items[(int)PhotoListMenuItems.ViewPhoto] as MenuItem).Visibility = Visibility.Collapsed;

            //根据photolist类型更新menu
            switch ((FManagerDatas.s_lstPhotosShow).AlbumType)
            {
                // Net album: the download, copy and move to another net album, delete, cover,
                // browser and URL items are shown. Rotation is hidden here and shown in the Local
                // case.
                case AlbumType.NetAlbum:
                    (menu.Items[(int)PhotoListMenuItems.DownloadPhoto] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.CopyToNetAlbum] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.MoveToNetAlbum] as MenuItem).Visibility = Visibility.Visible;

                    (menu.Items[(int)PhotoListMenuItems.DelFromNetAlbum] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.SetAsNetAlbumCover] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.ClockwiseRotation] as MenuItem).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)PhotoListMenuItems.CounterclockwiseRotation] as MenuItem).Visibility = Visibility.Collapsed;

                    (menu.Items[(int)PhotoListMenuItems.CheckinBrowser] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.CopyUrl] as MenuItem).Visibility = Visibility.Visible;


                    (menu.Items[(int)PhotoListMenuItems.Separator3] as Separator).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.Separator4] as Separator).Visibility = Visibility.Visible;

                    // Cover, wallpaper, browser and copy-URL act on one photo, so they and their
                    // separators are hidden unless exactly one photo is selected. With zero or
                    // three photos selected, for example, only the multi-photo items remain.
                    if (NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count != 1)
                    {
                        (menu.Items[(int)PhotoListMenuItems.SetAsBackground] as MenuItem).Visibility = Visibility.Collapsed;

                        (menu.Items[(int)PhotoListMenuItems.Separator3] as Separator).Visibility = Visibility.Collapsed;
                        (menu.Items[(int)PhotoListMenuItems.SetAsNetAlbumCover] as MenuItem).Visibility = Visibility.Collapsed;

                        (menu.Items[(int)PhotoListMenuItems.CheckinBrowser] as MenuItem).Visibility = Visibility.Collapsed;
                        (menu.Items[(int)PhotoListMenuItems.CopyUrl] as MenuItem).Visibility = Visibility.Collapsed;       
                        (menu.Items[(int)PhotoListMenuItems.Separator4] as Separator).Visibility = Visibility.Collapsed;
                        
                    }
                    else
                    {
                        (menu.Items[(int)PhotoListMenuItems.SetAsBackground] as MenuItem).Visibility = Visibility.Visible;
                    }

                    break;
                // Chosen album: the copy and move submenus are refilled with the other chosen
                // albums every time the menu opens. This case sets no separators, and the sync
                // block after the switch skips this album type.
                case AlbumType.ChoseAlbum:
                    (menu.Items[(int)PhotoListMenuItems.UploadPhoto] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.CopyToChoseAlbum] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.MoveToChoseAlbum] as MenuItem).Visibility = Visibility.Visible;
                    ChoseAlbumMenuUpdate(menu.Items[(int)PhotoListMenuItems.CopyToChoseAlbum] as MenuItem, PhotoListMenuItems.CopyToChoseAlbum);
                    ChoseAlbumMenuUpdate(menu.Items[(int)PhotoListMenuItems.MoveToChoseAlbum] as MenuItem, PhotoListMenuItems.MoveToChoseAlbum);

                    (menu.Items[(int)PhotoListMenuItems.DelFromChoseAlbum] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.DelFromDisk] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.OpenWithProg] as MenuItem).Visibility = Visibility.Visible;

                    (menu.Items[(int)PhotoListMenuItems.OpenWithExplorer] as MenuItem).Visibility = Visibility.Visible;
                    break;
                // Local folder: upload, cut, copy, paste, delete from disk, open-with, explorer,
                // rotation and view are shown. Paste's enabled state is set later from
                // m_bIsHavePaste.
                case AlbumType.Local:
                    (menu.Items[(int)PhotoListMenuItems.UploadPhoto] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.DoShear] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.DoCopy] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.DoPaste] as MenuItem).Visibility = Visibility.Visible;

                    (menu.Items[(int)PhotoListMenuItems.DelFromDisk] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.OpenWithProg] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.OpenWithExplorer] as MenuItem).Visibility = Visibility.Visible;

                    (menu.Items[(int)PhotoListMenuItems.Separator2] as Separator).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.Separator4] as Separator).Visibility = Visibility.Visible;

                    (menu.Items[(int)PhotoListMenuItems.ClockwiseRotation] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)PhotoListMenuItems.CounterclockwiseRotation] as MenuItem).Visibility = Visibility.Visible;

                    (menu.Items[(int)PhotoListMenuItems.ViewPhoto] as MenuItem).Visibility = Visibility.Visible;

                    // Same single-selection rule as in the net album case, except that Separator4
                    // stays visible here.
                    if (NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count != 1)
                    {
                        (menu.Items[(int)PhotoListMenuItems.SetAsBackground] as MenuItem).Visibility = Visibility.Collapsed;

                        (menu.Items[(int)PhotoListMenuItems.Separator3] as Separator).Visibility = Visibility.Collapsed;
                        (menu.Items[(int)PhotoListMenuItems.SetAsNetAlbumCover] as MenuItem).Visibility = Visibility.Collapsed;

                        (menu.Items[(int)PhotoListMenuItems.CheckinBrowser] as MenuItem).Visibility = Visibility.Collapsed;
                        (menu.Items[(int)PhotoListMenuItems.CopyUrl] as MenuItem).Visibility = Visibility.Collapsed;       
                    }
                    else
                    {
                        (menu.Items[(int)PhotoListMenuItems.SetAsBackground] as MenuItem).Visibility = Visibility.Visible;
                    }

                    break;
            }
            // The sync items are decided after the switch because they depend on stored sync
            // state, not only on the album type. Local folders go through
            // ShowLocalFolderSynToNetAlbumMenu. Net albums first refill their copy and move
            // submenus and then ask which target the album syncs to.
            if ((FManagerDatas.s_lstPhotosShow).AlbumType != AlbumType.ChoseAlbum)
            {
                if ((FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.Local)
                {
                    ShowLocalFolderSynToNetAlbumMenu(menu);
                }
                else if ((FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.NetAlbum)
                {
                    NetAlbumMenuUpdate(menu.Items[(int)PhotoListMenuItems.CopyToNetAlbum] as MenuItem);
                    NetAlbumMenuUpdate(menu.Items[(int)PhotoListMenuItems.MoveToNetAlbum] as MenuItem);
                    // The list ID of a net album is parsed as a number. If it parses to 0 or less,
                    // no sync target is looked up and ShowSynMenu is not called.
                    long netAlbumId = PhoebeGlobalUtil.StringToLong((FManagerDatas.s_lstPhotosShow).ID);
                    if (netAlbumId > 0)
                    {
                        NetSynTo to = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(netAlbumId);

                        ShowSynMenu(menu, to);
                    }

                }
            }

            // Blanket enable pass over the real menu items; the type test skips separators. When
            // no photo is under the click, every item is greyed out. The pass runs after the
            // submenu builders, so for top-level items its value replaces the IsEnabled those
            // builders set.
            if (m_photoOnClick == null)
            {
                for (int i = 0; i < menu.Items.Count; i++)
                {
                    if (menu.Items[i] is MenuItem)
                        (menu.Items[i] as MenuItem).IsEnabled = false;
                }
            }
            else
            {
                for (int i = 0; i < menu.Items.Count; i++)
                {
                    if (menu.Items[i] is MenuItem)
                        (menu.Items[i] as MenuItem).IsEnabled = true;
                }
            }

            (menu.Items[(int)PhotoListMenuItems.AddToChoseAlbum] as MenuItem).Visibility = Visibility.Collapsed;
            (menu.Items[(int)PhotoListMenuItems.DoPaste] as MenuItem).IsEnabled = m_bIsHavePaste;

            // AddToChoseAlbum is hidden for every album type, and Paste depends only on
            // m_bIsHavePaste. Rotation is limited to one photo. With zero or one photo selected,
            // the rotation items keep the state set by the enable pass.
            if (NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count > 1)
            {
                (menu.Items[(int)PhotoListMenuItems.ClockwiseRotation] as MenuItem).IsEnabled = false;
                (menu.Items[(int)PhotoListMenuItems.CounterclockwiseRotation] as MenuItem).IsEnabled = false;
            }

            // The open-with submenu is built from m_photoOnClick's file extension, so it is
            // rebuilt only when a photo was clicked.
            if (m_photoOnClick != null)
            {
                OpenWithListUpdate(menu.Items[(int)PhotoListMenuItems.OpenWithProg] as MenuItem);
            }
        }
        /// <summary>
        /// Shows or hides the three sync items for the current local folder.
        /// GetFolderToAlbumSynState returns the folder's sync state and, through albumID, the net
        /// album the folder is linked to. A linked folder (albumID above 0) that is not in state 2
        /// defers to ShowSynMenu with NetSynTo.NONE. An unlinked folder, or one in state 2, gets
        /// all three items hidden.
        /// </summary>
        private void ShowLocalFolderSynToNetAlbumMenu(ContextMenu menu)
        {
            long albumID = 0;
            int state = LocalFolderDataOperations.GetFolderToAlbumSynState((FManagerDatas.s_lstPhotosShow).ID, out albumID);
            if (state != 2)//除了同步中，其它都要显示菜单
            {
                if (albumID > 0)
                {
                    ShowSynMenu(menu, NetSynTo.NONE);
                }
                else
                {
                    (menu.Items[(int)PhotoListMenuItems.SynPhotoToLocal] as MenuItem).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)PhotoListMenuItems.SynPhotoToNet] as MenuItem).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)PhotoListMenuItems.SynPhotoToChose] as MenuItem).Visibility = Visibility.Collapsed;
                }
            }
            else//若正在同步中，则菜单不可用
            {
                (menu.Items[(int)PhotoListMenuItems.SynPhotoToLocal] as MenuItem).Visibility = Visibility.Collapsed;
                (menu.Items[(int)PhotoListMenuItems.SynPhotoToNet] as MenuItem).Visibility = Visibility.Collapsed;
                (menu.Items[(int)PhotoListMenuItems.SynPhotoToChose] as MenuItem).Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Chosen-album counterpart of ShowLocalFolderSynToNetAlbumMenu. The sync state and the
        /// linked album ID come from attributes of the chosen album's XML node, parsed with
        /// StringToInt and StringToLong, and the album ID is read only when the state is not 2. The
        /// resulting visibility rules match the local folder version.
        /// </summary>
        private void ShowChoseAlbumSynToNetAlbumMenu(ContextMenu menu)
        {
            long albumID = 0;
            string synstate = ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute((FManagerDatas.s_lstPhotosShow).ID, XmlConstStringDefine.sChose_AlbumElement_SynStateAttribute);
            int state = PhoebeGlobalUtil.StringToInt(synstate);
            if (state != 2)//除了同步中，其它都要显示菜单
            {
                albumID = PhoebeGlobalUtil.StringToLong(ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute((FManagerDatas.s_lstPhotosShow).ID, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute));
                if (albumID > 0)
                {
                    ShowSynMenu(menu, NetSynTo.NONE);
                }
                else
                {
                    (menu.Items[(int)PhotoListMenuItems.SynPhotoToLocal] as MenuItem).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)PhotoListMenuItems.SynPhotoToNet] as MenuItem).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)PhotoListMenuItems.SynPhotoToChose] as MenuItem).Visibility = Visibility.Collapsed;
                }
            }
            else//若正在同步中，则菜单不可用
            {
                (menu.Items[(int)PhotoListMenuItems.SynPhotoToLocal] as MenuItem).Visibility = Visibility.Collapsed;
                (menu.Items[(int)PhotoListMenuItems.SynPhotoToNet] as MenuItem).Visibility = Visibility.Collapsed;
                (menu.Items[(int)PhotoListMenuItems.SynPhotoToChose] as MenuItem).Visibility = Visibility.Collapsed;
                
            }
        }
        /// <summary>
        /// Decides the sync items' visibility from the sync state of each selected photo. The loop
        /// scans the selection from the end for any photo whose SynStateProperty is 1. Finding one,
        /// or having an empty selection, leaves bUpdate true and hides all three items, so only a
        /// non-empty selection with no state-1 photo shows anything. Example: states 0, 2, 0 run i
        /// down to -1, so bUpdate becomes false and a local folder shows SynPhotoToNet. States 0,
        /// 1, 0 break at i = 1, and everything is hidden.
        /// </summary>
        private void ShowSynMenu(ContextMenu menu, NetSynTo to)
        {
            bool bUpdate = true;
            if (NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count > 0)
            {
                int i;
                for (i = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count - 1; i >= 0; i--)
                {
                    if (((RightShowPhoto)NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems[i]).SynStateProperty == 1)
                    {
                        bUpdate = true;
                        break;
                    }
                }
                // An i below 0 means the loop finished without meeting a state-1 photo.
                if (i < 0)
                {
                    bUpdate = false;
                }
            }
            else
            {
                bUpdate = true;
            }
            //修改菜单显示与否
            if (bUpdate == false)
            {
                // For a net album the sync target decides: only NetSynTo.NONE shows
                // SynPhotoToLocal. SynPhotoToChose and SynPhotoToNet are collapsed in every net
                // album branch.
                if ((FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.NetAlbum)
                {
                    if (to == NetSynTo.CHOOSED)
                    {
                        (menu.Items[(int)PhotoListMenuItems.SynPhotoToLocal] as MenuItem).Visibility = Visibility.Collapsed;
                        (menu.Items[(int)PhotoListMenuItems.SynPhotoToChose] as MenuItem).Visibility = Visibility.Collapsed;
                    }
                    else if (to == NetSynTo.NONE)
                    {
                        (menu.Items[(int)PhotoListMenuItems.SynPhotoToLocal] as MenuItem).Visibility = Visibility.Visible;
                        (menu.Items[(int)PhotoListMenuItems.SynPhotoToChose] as MenuItem).Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        (menu.Items[(int)PhotoListMenuItems.SynPhotoToLocal] as MenuItem).Visibility = Visibility.Collapsed;
                        (menu.Items[(int)PhotoListMenuItems.SynPhotoToChose] as MenuItem).Visibility = Visibility.Collapsed;
                    }
                    
                    (menu.Items[(int)PhotoListMenuItems.SynPhotoToNet] as MenuItem).Visibility = Visibility.Collapsed;
                }
                else
                {
                    (menu.Items[(int)PhotoListMenuItems.SynPhotoToChose] as MenuItem).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)PhotoListMenuItems.SynPhotoToLocal] as MenuItem).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)PhotoListMenuItems.SynPhotoToNet] as MenuItem).Visibility = Visibility.Visible;
                }
            }
            else
            {
                (menu.Items[(int)PhotoListMenuItems.SynPhotoToChose] as MenuItem).Visibility = Visibility.Collapsed;
                (menu.Items[(int)PhotoListMenuItems.SynPhotoToLocal] as MenuItem).Visibility = Visibility.Collapsed;
                (menu.Items[(int)PhotoListMenuItems.SynPhotoToNet] as MenuItem).Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Rebuilds a copy or move submenu with one entry for each net album other than the one
        /// shown. With one album or none there is no other target, so the item is disabled and left
        /// empty. Each entry's Tag holds the album ID, which CopyToNetAlbum and MoveToNetAlbum read
        /// back with a (long) unboxing cast; that cast succeeds only when the stored value is a
        /// boxed long.
        /// </summary>
        private void NetAlbumMenuUpdate(MenuItem netAlbumMenu)
        {
            netAlbumMenu.Items.Clear();

            if (FileManager.UniqueInstance.NetAlbumDataSource.DataSource.Count <= 1)
            {
                netAlbumMenu.IsEnabled = false;
                return;
            }

            foreach (NetAlbumDataInfo info in FileManager.UniqueInstance.NetAlbumDataSource.DataSource)
            {
                if (info.NetAlbumIDProperty != GlobalManager.g_NetAlbumManage.SelectedAlbumID)
                {
                    MenuItem item = new MenuItem();
                    item.Header = info.NetAlbumNameProperty;
                    item.Tag = info.NetAlbumIDProperty;
                    // The handler is chosen by comparing the parent item's header text with the
                    // localized copy and move strings, so the XAML headers must use those same
                    // string IDs. An entry under any other header is added without a Click
                    // handler.
                    if ((string)netAlbumMenu.Header == PhoebeGlobalUtil.GetStringByID("SID_Menu_PhotoView_CopyToNetAlbum"))
                    {
                        item.Click += new RoutedEventHandler(CopyToNetAlbum);
                    }
                    else if ((string)netAlbumMenu.Header == PhoebeGlobalUtil.GetStringByID("SID_Menu_PhotoView_MoveToNetAlbum"))
                    {
                        item.Click += new RoutedEventHandler(MoveToNetAlbum);
                    }

                    netAlbumMenu.Items.Add(item);
                }
            }
        }
        /// <summary>
        /// Copies the selected photos to the album held in the clicked entry's Tag, passing their
        /// IDs as one semicolon-separated string. Example: IDs 11 and 12 build "11;12;", which is
        /// trimmed to "11;12". An empty selection leaves the string empty, and nothing is sent. The
        /// IDs are used as stored, without the file-path lookup that MoveToNetAlbum performs.
        /// </summary>
        private void CopyToNetAlbum(object sender, RoutedEventArgs e)
        {
            MenuItem menu = (MenuItem)sender;
            long destAlbumID = (long)menu.Tag;
            long srcAlbumID = GlobalManager.g_NetAlbumManage.SelectedAlbumID;
            ArrayList arrShow = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
            string photoIDs = "";
            foreach (RightShowPhoto photo in arrShow)
            {
                photoIDs = photoIDs + photo.PhotoProperty.PhotoIDProperty.ToString() + ";";
            }
            if (!string.IsNullOrEmpty(photoIDs))
            {
                photoIDs = photoIDs.Substring(0, photoIDs.Length - 1);
                NetAlbumNormalHelper.UniqueInstance.CopyPhoto(OperationType.RightCopyToAlbum, srcAlbumID, destAlbumID, photoIDs, string.Empty);
            }
        }
        /// <summary>
        /// Moves the selected photos to the album held in the clicked entry's Tag. A photo whose
        /// stored ID is 0 or less gets its ID looked up by file path in the source album. The move
        /// is all or nothing: if any ID stays unresolved, nothing is moved and a log line is
        /// written. Example: three photos selected with one unresolved give 2 IDs against 3 photos,
        /// so the move is skipped.
        /// </summary>
        private void MoveToNetAlbum(object sender, RoutedEventArgs e)
        {
            MenuItem menu = (MenuItem)sender;
            long destAlbumID = (long)menu.Tag;
            long srcAlbumID = GlobalManager.g_NetAlbumManage.SelectedAlbumID;
            ArrayList arrShow = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
            ArrayList photoIDs = new ArrayList();
            long id = 0;
            foreach (RightShowPhoto photo in arrShow)
            {
                if (photo.PhotoProperty.PhotoIDProperty > 0)
                {
                    photoIDs.Add(photo.PhotoProperty.PhotoIDProperty);
                }
                else
                {
                    id = NetAlbumDataOperations.GetAlbumPhotoIDByFilePath(srcAlbumID, photo.PhotoProperty.FilePath);
                    if (id > 0)
                    {
                        photoIDs.Add(id);
                    }
                }
            }
            //若所有照片的PhotoID都获取到了，则继续
            if (photoIDs.Count == arrShow.Count)
            {
                NetAlbumNormalHelper.UniqueInstance.MovePhoto(OperationType.RightMoveToAlbum, srcAlbumID, destAlbumID, photoIDs);
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("get photoID by filePath errors when Move photo to other album", false);
            }
        }
        /// <summary>
        /// Turns a requested 90 or 270 degree rotation into the rotation the file still needs,
        /// given the angle recorded in its thumbnail cache. The result is (recorded + requested)
        /// mod 360. Example: recorded 270 plus requested 90 gives 360, that is RotateNoneFlipNone,
        /// so RotatePhoto saves no new pixels; recorded 180 plus 270 gives 90. Recorded angles
        /// other than 90, 180 and 270 return the request unchanged.
        /// </summary>
        private RotateFlipType GetTrueRotateAngle(string sOriFile, RotateFlipType needRotate)
        {
            RotateFlipType AngleRet = needRotate;

            string sThumbFile = PhoebeGlobalThumbNailManager.IsThumbnailCacheFileExists(sOriFile);
            // No thumbnail cache file means no recorded angle. RotatePhoto then leaves the file's
            // pixels alone and only adjusts the thumbnail angle.
            if (sThumbFile == string.Empty)
            {
                return RotateFlipType.RotateNoneFlipNone;
            }
            long nLenOfFile;
            int DecodeSize;
            int Angle;
            // Only Angle is used here; the file length and decode size outputs are ignored.
            PhoebeGlobalImage.GetThumbnailFileParam(sThumbFile, out nLenOfFile, out DecodeSize, out Angle);

            if (Angle == 90)
            {
                if (needRotate == RotateFlipType.Rotate90FlipNone)
                {
                    AngleRet = RotateFlipType.Rotate180FlipNone;
                }
                else if (needRotate == RotateFlipType.Rotate270FlipNone)
                {
                    AngleRet = RotateFlipType.RotateNoneFlipNone;
                }
            }
            else if (Angle == 270)
            {
                if (needRotate == RotateFlipType.Rotate90FlipNone)
                {
                    AngleRet = RotateFlipType.RotateNoneFlipNone;
                }
                else if (needRotate == RotateFlipType.Rotate270FlipNone)
                {
                    AngleRet = RotateFlipType.Rotate180FlipNone;
                }
            }
            else if (Angle == 180)
            {
                if (needRotate == RotateFlipType.Rotate90FlipNone)
                {
                    AngleRet = RotateFlipType.Rotate270FlipNone;
                }
                else if (needRotate == RotateFlipType.Rotate270FlipNone)
                {
                    AngleRet = RotateFlipType.Rotate90FlipNone;
                }
            }

            return AngleRet;
        }

        /// <summary>
        /// Rotates the file on disk of each selected photo, under a wait cursor. Each file is
        /// loaded with GDI+, turned by GetTrueRotateAngle's result, saved back to the same path and
        /// given a regenerated thumbnail. The in-memory image is then reset on the UI dispatcher so
        /// the list shows the new orientation. A failure on one photo does not stop the others, and
        /// a single failure message is shown after the loop.
        /// </summary>
        private void RotatePhoto(object sender, RotateFlipType rotatetype)
        {
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;

            bool bErrorOccue = false;
            MenuItem menu = (MenuItem)sender;
            ArrayList arrShow = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
            System.Drawing.Bitmap bits = null;
            foreach (RightShowPhoto photo in arrShow)
            {
                try
                {
                    bits = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(photo.PhotoProperty.FilePath);
                    if (bits != null)
                    {
                        RotateFlipType RealRotate = GetTrueRotateAngle(photo.PhotoProperty.FilePath, rotatetype);
                        if (RealRotate != RotateFlipType.RotateNoneFlipNone)
                        {
                            bits.RotateFlip(RealRotate);
                            PhoebeGlobalImage.SaveBitmapFile(bits, photo.PhotoProperty.FilePath);
                            //旋转图片后，该图片尺寸有变化，此处需要更新该图片的ThumbNail信息，包括宽高信息
                            PhoebeGlobalThumbNailManager.SaveThumbnailData(photo.PhotoProperty.FilePath,FileManager.s_DecoderHeight,true,true,true);
                            // AdjustThumbnailAngle is called with the same arguments in both
                            // branches, so the cached angle is updated whether or not the file's
                            // pixels were rotated.
                            PhoebeGlobalThumbNailManager.AdjustThumbnailAngle(photo.PhotoProperty.FilePath, 0, 1);
                        }
                        else
                        {
                            PhoebeGlobalThumbNailManager.AdjustThumbnailAngle(photo.PhotoProperty.FilePath, 0, 1);
                        }

                        //旋转图后更新缓存，界面无法显示缩放后的BitmapSource，此处做特殊处理，直接更新BitmapSource
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(() => { photo.PhotoProperty.ResetImage(); }));
                    }

                    // Net album photos also get their stored width and height swapped, and the
                    // tooltip reads these values for their dimensions. The swap runs after any
                    // successful load, whatever rotation was applied.
                    if (photo.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
                    {
                        ExchangeWidthAndHeight(photo.PhotoProperty.PhotoIDProperty);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is swallowed so the loop continues with the next photo; only
                    // the flag is kept, for the message after the loop.
                    bErrorOccue = true;
                }
                finally
                {
                    // Disposing in finally releases the file that Image.FromFile holds open, after
                    // each photo. Resetting bits to null keeps a later failed FromFile from
                    // disposing this bitmap a second time.
                    if (bits != null)
                    {
                        bits.Dispose();
                        bits = null;
                    }
                }
            }

            // The cursor is restored before the modal failure message, so the message does not
            // appear under a wait cursor.
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            if (bErrorOccue)
            {
                MsgBoxWindow msg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_PhotoView_RotateFail"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                msg.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(msg);
                msg.ShowDialog();
            }
        }
        /// <summary>
        /// Rotate90FlipNone is a 90 degree clockwise turn in System.Drawing.
        /// </summary>
        private void Rotate90(object sender, RoutedEventArgs e)
        {
            RotatePhoto(sender, RotateFlipType.Rotate90FlipNone);
        }
        /// <summary>
        /// Rotate270FlipNone turns 270 degrees clockwise, which is the same as 90 degrees
        /// counterclockwise.
        /// </summary>
        private void Rotate270(object sender, RoutedEventArgs e)
        {
            RotatePhoto(sender, RotateFlipType.Rotate270FlipNone);

        }
        /// <summary>
        /// Swaps the stored OPWidth and OPHeight attributes of a net album photo's XML node, to
        /// match a 90 or 270 degree turn. Nothing changes unless both values are present, so a
        /// photo with only one dimension stored keeps it as it is.
        /// </summary>
        private void ExchangeWidthAndHeight(long photoID)
        {
            string width = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_OPWidthAttribute);
            string height = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_OPHeightAttribute);

            if (!string.IsNullOrEmpty(width) && !string.IsNullOrEmpty(height))
            {
                NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_OPWidthAttribute, height);
                NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_OPHeightAttribute, width);
            }
        }
        /// <summary>
        /// Rebuilds a chosen-album submenu with every chosen album except the one being shown and
        /// any locked album. With no chosen albums the item is disabled and left empty. The entries
        /// carry no Tag: CopyToChoseAlbum and MoveToChoseAlbum find the target by matching the
        /// header text against album names. So when two albums share a name, the first one in
        /// ChoseAlbumDataSource receives the photos.
        /// </summary>
        private void ChoseAlbumMenuUpdate(MenuItem choseAlbumMenu, PhotoListMenuItems menuType)
        {
            choseAlbumMenu.Items.Clear();

            if (FileManager.UniqueInstance.ChoseAlbumDataSource.Count <= 0)
            {
                choseAlbumMenu.IsEnabled = false;
                return;
            }

            foreach (ChoseAlbumDataInfo info in FileManager.UniqueInstance.ChoseAlbumDataSource)
            {
                // The shown list's ID is compared with the default string form of the album GUID,
                // so the current album is skipped only when its ID is stored in that same text
                // form.
                if ((FManagerDatas.s_lstPhotosShow).ID != info.ChoseAlbumGuid.ToString()
                    && !info.IsLocked)
                {
                    MenuItem item = new MenuItem();
                    item.Header = info.ChoseAlbumNameProperty;
                    if (menuType == PhotoListMenuItems.CopyToChoseAlbum)
                    {
                        item.Click += new RoutedEventHandler(CopyToChoseAlbum);
                    }
                    else if (menuType == PhotoListMenuItems.MoveToChoseAlbum)
                    {
                        item.Click += new RoutedEventHandler(MoveToChoseAlbum);
                    }
                    else if (menuType == PhotoListMenuItems.AddToChoseAlbum)
                    {
                        // AddToChoseAlbum shares the copy handler, so adding behaves exactly like
                        // copying.
                        item.Click += new RoutedEventHandler(CopyToChoseAlbum);
                    }

                    choseAlbumMenu.Items.Add(item);
                }
            }
        }
        /// <summary>
        /// Refills the open-with submenu from the programs registered for m_photoOnClick's file
        /// extension; the caller must make sure m_photoOnClick is not null. Entries missing a
        /// display name or a program path are skipped. Each entry's Tag keeps its OpenFileMenuItem
        /// for OpenWithProg, and a program icon, when present, is shown as a 16 by 16 image. An
        /// exception while building is swallowed, leaving the entries added before it.
        /// </summary>
        private void OpenWithListUpdate(MenuItem openWithList)
        {
            openWithList.Items.Clear();

            //读取注册表中的内容
            List<OpenFileMenuItem> appInfoList = PhoebeGlobalUtil.GetAppList(m_photoOnClick.PhotoProperty.FileExt, true);

            try
            {
                for (int i = 0; i < appInfoList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(appInfoList[i].fileOpenTag) && !string.IsNullOrEmpty(appInfoList[i].fileOpenPath))
                    {
                        MenuItem item = new MenuItem();
                        item.Header = appInfoList[i].fileOpenTag;
                        item.Tag = appInfoList[i];
                        if (appInfoList[i].fileIcon != null)
                        {
                            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                            image.Height = image.Width = 16;
                            image.Source = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(appInfoList[i].fileIcon.ToBitmap());
                            item.Icon = image;
                        }
                        item.Click += new System.Windows.RoutedEventHandler(OpenWithProg);

                        openWithList.Items.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Records the photo under the mouse for the context menu and its handlers. When that
        /// photo's container exists and is already selected, the event is marked handled so it goes
        /// no further. A click on an unselected photo, or on empty space, passes on unchanged.
        /// </summary>
        private void PhotosRightClick(object sender, MouseEventArgs e)
        {
            m_photoOnClick = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetItemAtLocation(e.GetPosition(NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView));
            ListViewItem item = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.ItemContainerGenerator.ContainerFromItem(m_photoOnClick) as ListViewItem;

            if (item != null && item.IsSelected)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Uploads the files of the selected photos under the name of the selected local folder or
        /// chosen album; for any other album type the name stays empty. The file list is gathered
        /// before the login check. If the user is not logged in and the login dialog does not
        /// succeed, nothing is uploaded.
        /// </summary>
        private void UpdateFolderToNetAlbum(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).PointToScreen(new System.Windows.Point(0, 0));
            string name = "";

            if ((FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.Local)
            {
                name = GlobalManager.g_LocalFolderManage.GetSelectedFolderName();
            }
            else if ((FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.ChoseAlbum)
            {
                name = GlobalManager.g_ChoseAlbumManage.GetSelectedChoseAlbumName();
            }

            List<string> fileList = new List<string>();
            foreach (RightShowPhoto photo in NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems)
            {
                fileList.Add(photo.PhotoProperty.FilePath);
            }

            if (!AccountInfo.IsLoginIn())
            {
                if (!LoginAssistant.DoLogin())
                    return;
            }
            NetAlbumUploadHelper.UniqueInstance.UpLoadPhotoToAlbum(name, fileList.ToArray());
        }
        /// <summary>
        /// Adds the file paths of the selected photos to the chosen album whose name equals the
        /// clicked entry's header. Only the first matching album is used.
        /// </summary>
        private void CopyToChoseAlbum(object sender, RoutedEventArgs e)
        {
            foreach (ChoseAlbumDataInfo info in FileManager.UniqueInstance.ChoseAlbumDataSource)
            {
                if (info.ChoseAlbumNameProperty == (string)(sender as MenuItem).Header)
                {
                    // Copying SelectedItems into a typed array gives a fixed snapshot. In the move
                    // and remove handlers the loop deletes photos from the shown list, and the
                    // snapshot keeps the loop independent of any change that deletion makes to the
                    // selection.
                    System.Array arr = System.Array.CreateInstance(typeof(RightShowPhoto), NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count);
                    NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.CopyTo(arr, 0);
                    for (int i = 0; i < arr.Length; i++)
                    {
                        RightShowPhoto temp = arr.GetValue(i) as RightShowPhoto;
                        ChoseAlbumDataOperations.AddChoseFileNode(info.ChoseAlbumGuid, temp.PhotoProperty.FilePath, true);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Moves the selected photos to the named chosen album. Each path is added to the target,
        /// removed from the current chosen album's XML, and removed from the shown list, one photo
        /// at a time.
        /// </summary>
        private void MoveToChoseAlbum(object sender, RoutedEventArgs e)
        {
            foreach (ChoseAlbumDataInfo info in FileManager.UniqueInstance.ChoseAlbumDataSource)
            {
                if (info.ChoseAlbumNameProperty == (string)(sender as MenuItem).Header)
                {
                    System.Array arr = System.Array.CreateInstance(typeof(RightShowPhoto), NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count);
                    NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.CopyTo(arr, 0);
                    for (int i = 0; i < arr.Length; i++)
                    {
                        RightShowPhoto temp = arr.GetValue(i) as RightShowPhoto;
                        ChoseAlbumDataOperations.AddChoseFileNode(info.ChoseAlbumGuid, temp.PhotoProperty.FilePath, true);
                        ChoseAlbumDataOperations.DelChoseFileNode((FManagerDatas.s_lstPhotosShow).ID, temp.PhotoProperty.FilePath);
                        //常规图片也需要同步更新
                        (FManagerDatas.s_lstPhotosShow).DeletePhotoByFullPath(temp.PhotoProperty.FilePath);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Removes the selected photos from the current chosen album after a warning confirmation
        /// whose focused first button is Delete; any result other than true leaves everything
        /// unchanged. After the nodes and list entries are removed, the album's sync state is
        /// recomputed. If the album is linked to a net album (ID above 0), that album's sync state
        /// is recomputed too.
        /// </summary>
        private void RemoveFromChoseAlbum(object sender, RoutedEventArgs e)
        {
            MsgBoxWindow msg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_DelPhoto_Confirm"), PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_DelPhoto_Confirm_Descript")
                , "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_Delete"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
            msg.Owner = Application.Current.MainWindow;
            msg.SetMsgBoxIcon(MsgBoxWindowType.Warning);
            msg.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE);

            if (msg.ShowMsgBox(true) == true)
            {
                System.Array arr = System.Array.CreateInstance(typeof(RightShowPhoto), NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count);
                NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.CopyTo(arr, 0);
                for (int i = 0; i < arr.Length; i++)
                {
                    RightShowPhoto temp = arr.GetValue(i) as RightShowPhoto;
                    ChoseAlbumDataOperations.DelChoseFileNode((FManagerDatas.s_lstPhotosShow).ID, temp.PhotoProperty.FilePath);
                    //常规图片也需要同步更新
                    (FManagerDatas.s_lstPhotosShow).DeletePhotoByFullPath(temp.PhotoProperty.FilePath);
                }
                //自动修改CHose文件夹的同步状态
                ChoseAlbumDataOperations.MaintainChoseAlbumSynState((FManagerDatas.s_lstPhotosShow).ID);
                //获取相册的ID，更新Normal文件夹的同步状态
                long albumID = PhoebeGlobalUtil.StringToLong(ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(FManagerDatas.s_lstPhotosShow.ID, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute));
                if (albumID > 0)
                {
                    NetAlbumDataOperations.MaintainNetAlbumSynState(albumID);
                }
            }
        }
        private void DeletePhotoFromAlbum(object sender, RoutedEventArgs e)
        {
            NetAlbumManage.DeleteAlbumPhoto();
        }
        /// <summary>
        /// ReferenceEquals tests for null without calling any == operator that the photo type might
        /// define.
        /// </summary>
        private void ViewPicture(object sender, RoutedEventArgs e)
        {
            if (!object.ReferenceEquals(m_photoOnClick, null))
            {
                CommonUtil.ViewPhotos(m_photoOnClick.PhotoProperty.FilePath);
            }
        }
        private void PrintPicture(object sender, RoutedEventArgs e)
        {
            // While the basket is collapsed the selected photos are added to it; otherwise the
            // basket is opened instead.
            if (FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed)
            {
                ArrayList arrShow = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
                // A null or empty selection adds nothing; each photo goes into the basket as a new
                // BasketPhoto built from its PhotoProperty.
                if (arrShow != null && arrShow.Count > 0)
                {
                    foreach (RightShowPhoto photoInfo in arrShow)
                    {
                        FManagerDatas.s_PhotosBasketDataSource.AddPhotoToBasket(new BasketPhoto(photoInfo.PhotoProperty));
                    }
                }
            }
            else
            {
                GlobalManager.g_MainWindow.OpenPhotosBasket();
            }
        }
        /// <summary>
        /// Copies the web address of the selected photo. The album ID is looked up from the photo
        /// ID, and the address template is filled with the user name, the album ID and the photo
        /// ID, in that order. SelectedItem gives the first selected photo, so with several photos
        /// selected only one address is copied. Clipboard errors, such as another process holding
        /// the clipboard, are logged rather than shown.
        /// </summary>
        private void AlbumURLClick(object sender, RoutedEventArgs e)
        {
            RightShowPhoto temp = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItem as RightShowPhoto;
            if (temp != null)
            {
                long albumID = NetAlbumDataOperations.GetAlbumIDByPhotoID(temp.PhotoProperty.PhotoIDProperty);
                string url = string.Format(CommunicationGlobalUtil.sCopyNetPhotoByAlbumIDAndPhotoIDUrl, AccountInfo.username, albumID.ToString(), temp.PhotoProperty.PhotoIDProperty.ToString());
                try
                {
                    // Clearing first also drops any LocalPasteType data, so a later paste finds
                    // nothing and returns at its null check.
                    System.Windows.Clipboard.Clear();
                    System.Windows.Clipboard.SetText(url);
                    GlobalManager.g_MainWindow.ShowCopyURLTip();
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("Copy User Photo url error " + ex.Message, true);
                }
            }
        }
        /// <summary>
        /// Same as AlbumURLClick, but copies the blog address. IsSpecialUser selects which of two
        /// templates is filled; both take the user name, the album ID and the photo ID.
        /// </summary>
        private void BlogURLClick(object sender, RoutedEventArgs e)
        {
            RightShowPhoto temp = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItem as RightShowPhoto;
            if (temp != null)
            {
                long albumID = NetAlbumDataOperations.GetAlbumIDByPhotoID(temp.PhotoProperty.PhotoIDProperty);
                string url = string.Empty;
                if (CommunicationGlobalUtil.IsSpecialUser(AccountInfo.username))
                {
                    url = string.Format(CommunicationGlobalUtil.sCopyBlogPhotoByAlbumIDAndPhotoIDSpecialUserUrl, AccountInfo.username, albumID.ToString(), temp.PhotoProperty.PhotoIDProperty.ToString());
                }
                else
                {
                    url = string.Format(CommunicationGlobalUtil.sCopyBlogPhotoByAlbumIDAndPhotoIDUrl, AccountInfo.username, albumID.ToString(), temp.PhotoProperty.PhotoIDProperty.ToString());
                }

                try
                {
                    System.Windows.Clipboard.Clear();
                    System.Windows.Clipboard.SetText(url);
                    GlobalManager.g_MainWindow.ShowCopyURLTip();
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("Copy Blog Photo url error " + ex.Message, true);
                }
            }
        }
        private void EditPicture(object sender, RoutedEventArgs e)
        {
            GlobalManager.g_MainWindow.BuildPhotoEditControl();
        }
        private void DeleteFromDisk(object sender, RoutedEventArgs e)
        {
            LocalFolderManage.DeleteLocalPhoto(true);
        }

        /// <summary>
        /// Opens Windows Explorer on the clicked photo's folder with the file selected. The path is
        /// quoted so spaces survive argument parsing; for example, a file at C:\Pics\my photo.jpg
        /// gives the argument /select, "C:\Pics\my photo.jpg".
        /// </summary>
        private void OpenInExplorer(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder("/select, ");
            sb.Append('\"');
            sb.Append(m_photoOnClick.PhotoProperty.FilePath);
            sb.Append('\"');
            System.Diagnostics.Process.Start("explorer.exe", sb.ToString());
        }

        /// <summary>
        /// Cut: writes the selected paths, the current folder ID and the flag "1" to the clipboard
        /// as one string, under the custom format LocalPasteType. Example: two photos in folder F
        /// give "C:\a\1.jpg;C:\a\2.jpg;F;1". With nothing selected the string is just "F;1", which
        /// DoPaste rejects for having fewer than three parts. m_bIsHavePaste is set only after the
        /// clipboard write succeeds.
        /// </summary>
        private void DoShear(object sender, RoutedEventArgs e)
        {
            if (s_ClipboardLock == true) //避免多次复制粘切，导致线程争抢内存，增加时延
            {
                MsgBoxWindow msgTip = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_Paste_ClipboardLock"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                msgTip.Owner = Application.Current.MainWindow;

                msgTip.ShowMsgBox(false);
                return;
            }
            string strTemp = "";
            Array arr = Array.CreateInstance(typeof(RightShowPhoto), NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count);

            NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.CopyTo(arr, 0);
            RightShowPhoto temp;
            for (int i = 0; i < arr.Length; i++)
            {
                temp = arr.GetValue(i) as RightShowPhoto;
                strTemp = strTemp + temp.PhotoProperty.FilePath + ";";
            }
            strTemp = strTemp + (FManagerDatas.s_lstPhotosShow).ID + ";";
            strTemp = strTemp + "1";
            try
            {
                Clipboard.Clear();
                Clipboard.SetData("LocalPasteType", strTemp);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                return;
            }
            m_bIsHavePaste = true;
        }

        /// <summary>
        /// Copy: same clipboard layout as DoShear, but with the final flag "0" so that the paste
        /// copies instead of moving. A clipboard failure returns before m_bIsHavePaste is set.
        /// </summary>
        private void DoCopy(object sender, RoutedEventArgs e)
        {
            if (s_ClipboardLock == true)
            {
                MsgBoxWindow msgTip = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_Paste_ClipboardLock"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                msgTip.Owner = Application.Current.MainWindow;
                msgTip.ShowMsgBox(false);
                return;
            }
            string strTemp = "";
            Array arr = Array.CreateInstance(typeof(RightShowPhoto), NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count);
            NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.CopyTo(arr, 0);
            StringCollection sFiles = new StringCollection();
            RightShowPhoto temp;
            for (int i = 0; i < arr.Length; i++)
            {
                temp = arr.GetValue(i) as RightShowPhoto;
                strTemp = strTemp + temp.PhotoProperty.FilePath + ";";
            }

            strTemp = strTemp + (FManagerDatas.s_lstPhotosShow).ID + ";";
            strTemp = strTemp + "0";

            try
            {
                Clipboard.Clear();
                Clipboard.SetData("LocalPasteType", strTemp);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                return;
            }
            m_bIsHavePaste = true;
        }

        /// <summary>
        /// Reads the clipboard string written by DoCopy or DoShear and starts the paste on a
        /// background thread. The lock is raised before the clipboard is read and lowered again on
        /// each early return here. Once the thread has started, lowering the lock is the thread's
        /// job.
        /// </summary>
        private void DoPaste(object sender, RoutedEventArgs e)
        {
            if (s_ClipboardLock == true)
            {
                MsgBoxWindow msgTip = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_Paste_ClipboardLock"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                msgTip.Owner = Application.Current.MainWindow;
                msgTip.ShowMsgBox(false);
                return;
            }

            s_ClipboardLock = true;//锁定拷贝剪切操作

            string strDatas = null;
            try
            {
                // Reading can throw if another process holds the clipboard. The error is only
                // traced, and strDatas stays null, so it is handled like an empty clipboard.
                strDatas = Clipboard.GetData("LocalPasteType") as string;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }

            if (strDatas == null)
            {
                s_ClipboardLock = false;
                return;
            }

            string[] dataExt = strDatas.Split(';');
            // A paste needs at least one path plus the folder ID and the flag, so fewer than three
            // parts means there is nothing to paste.
            if (dataExt.Length < 3)
            {
                s_ClipboardLock = false;
                return;
            }

            // The lambda reads FManagerDatas.s_lstPhotosShow.ID when the thread runs, not when the
            // lambda is created. The destination is therefore whatever list is shown at that
            // moment.
            Thread threadCopyFile = new Thread(new ThreadStart(() => { PasteFile(dataExt, (FManagerDatas.s_lstPhotosShow).ID); }));
            // A background thread does not keep the process alive if the application exits in the
            // middle of a paste.
            threadCopyFile.IsBackground = true;
            // The progress window is created before Start, so it exists when the thread's loop
            // first calls UpdateProcess and GetIsStopped.
            FileMoveProcessWin.CreateProcessWin(threadCopyFile, PhoebeGlobalUtil.GetStringByID("SID_FileMoveProcessWin_Copy_Title"));
            threadCopyFile.Start();
            FileMoveProcessWin.ShowProcessWin();
        }
        /// <summary>
        /// Chooses the paste mode by comparing the clipboard's source folder ID (the second-to-last
        /// part) with the shown list's ID. Example: copying in folder A and pasting in A gives
        /// equal IDs, so every file gets a new name. Pasting into B takes the branch that asks the
        /// user about name collisions.
        /// </summary>
        private void PasteFile(string[] dataExt, string destFolderID)
        {
            if (dataExt[dataExt.Length - 2] == (FManagerDatas.s_lstPhotosShow).ID)//粘贴到同一目录
            {
                PasteFileInSameDirectory(dataExt, destFolderID);
            }
            else//粘贴到不同目录
            {
                PasetFileInDiffDirectory(dataExt, destFolderID);
            }
        }
        /// <summary>
        /// Same-folder paste, run on the paste thread. The destination path comes from the folder's
        /// XML node. The file watcher is suspended for the whole loop and resumed in
        /// PasteFile_DoLast. The selection is cleared first, so the pasted files, which are added
        /// one by one on the dispatcher, become the new selection. Only the first Length - 2 parts
        /// are paths; the last two are the source folder ID and the move flag.
        /// </summary>
        private void PasteFileInSameDirectory(string[] dataExt, string destFolderID)
        {
            List<string> failFilePathes = new List<string>();

            string tempExFileName;
            string oldFolderID = dataExt[dataExt.Length - 2];
            string newFolderID = destFolderID;
            string FullPath = LocalFolderDataOperations.GetFolderNodeAttribute(newFolderID, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);

            // A missing destination folder ends the paste before the watcher is suspended, so only
            // the progress window and the lock need undoing.
            if (!System.IO.Directory.Exists(FullPath))
            {
                FileMoveProcessWin.CloseProcessWin();
                s_ClipboardLock = false;
                return;
            }

            // copy file to new position
            FileManager.UniqueInstance.s_SystemFileWatch.SuspendFileWatcher();

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                {
                    NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Clear();
                }));
            }

            RightShowPhoto addPhoto = null;

            for (int i = 0; i < dataExt.Length - 2; i++)
            {
                if (FileMoveProcessWin.GetIsStopped())
                    break;

                // Progress is i divided by the full part count. Example: three paths give five
                // parts, so the bar reads 0, 20 and 40 percent for the three files.
                FileMoveProcessWin.UpdateProcess((double)i / (double)dataExt.Length * 100);

                // The substring starts at the last backslash and keeps it, so D:\Photos joined
                // with C:\a\img.jpg gives D:\Photos\img.jpg.
                tempExFileName = FullPath + dataExt[i].Substring(dataExt[i].LastIndexOf('\\'));

                // A source file that has disappeared since the copy is listed as a failure and
                // skipped, and the remaining files continue.
                if (!File.Exists(dataExt[i]))//如果该文件已经不存在了，就记录下来。
                {
                    failFilePathes.Add(dataExt[i]);
                    continue;
                }

                // When the target name is taken, GetNewFilePath supplies a different one. If it
                // returns empty, an error box is queued with BeginInvoke, so the paste thread does
                // not wait for it, and the loop stops. PasteFile_DoLast still runs for the files
                // already done.
                if (System.IO.File.Exists(tempExFileName))
                {
                    string oldFileName = tempExFileName;
                    tempExFileName = PhoebeGlobalUtil.GetNewFilePath(tempExFileName);
                    if (string.IsNullOrEmpty(tempExFileName))
                    {
                        if (Application.Current != null)
                        {
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                            {//更新UI
                                MsgBoxWindow msgTip = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_CopyFile_Error"), PhoebeGlobalUtil.GetStringByID("SID_Public_Copy") + " " 
                                                                            + oldFileName + " " + PhoebeGlobalUtil.GetStringByID("SID_CopyFile_OVER1000_ERROR"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                                msgTip.Owner = Application.Current.MainWindow;
                                msgTip.SetMsgBoxIcon(MsgBoxWindowType.Error);
                                msgTip.ShowDialog();
                            }));
                        }
                        break;
                    }
                }
                try
                {
                    // Any flag other than "1" copies the file and its thumbnail cache. The flag
                    // "1" moves both and removes the file's node from the source folder's XML.
                    // Either way, the new path is then added to the destination folder's XML.
                    if (dataExt[dataExt.Length - 1] != "1")
                    {
                        System.IO.File.Copy(dataExt[i], tempExFileName);
                        PhoebeGlobalThumbNailManager.CopyThumbnailCache(dataExt[i], tempExFileName);
                    }
                    else
                    {
                        File.Move(dataExt[i], tempExFileName);
                        PhoebeGlobalThumbNailManager.MoveThumbnailCache(dataExt[i], tempExFileName);
                        // delete file from xmldata
                        LocalFolderDataOperations.DelFileFromLocal(oldFolderID, dataExt[i]);

                    }
                    LocalFolderDataOperations.AddFileToLocal(newFolderID, tempExFileName, true);

                    // The newly added photo is looked up in the shown list and added to the
                    // selection on the UI thread, because WPF list objects may only be touched
                    // from their dispatcher.
                    addPhoto = FManagerDatas.s_lstPhotosShow.GetPhotoByFilePath(tempExFileName);
                    if (addPhoto != null && Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                        {//更新UI
                            NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Add(addPhoto);
                        }));
                    }
                }
                catch (Exception e)
                {
                    // A failed copy or move is logged and listed for the final report, and the
                    // loop goes on with the next file.
                    PhoebeGlobalTrace.WriteMsgLog("DoPaste error: " + e.Message, false);
                    failFilePathes.Add(dataExt[i]);
                }
            }

            PasteFile_DoLast(dataExt, failFilePathes);
        }
        /// <summary>
        /// Paste from another folder, run on the paste thread. It follows PasteFileInSameDirectory
        /// except for name collisions: the first collision opens PasteFileDiffWindow on the UI
        /// thread, and the answer stored in replaceOrCopy is reused for every later collision in
        /// this paste. Unlike the same-folder version, it does not clear the selection first.
        /// </summary>
        private void PasetFileInDiffDirectory(string[] dataExt, string destFolderID)
        {
            PasteFileEnum replaceOrCopy = PasteFileEnum.None;
            List<string> failFilePathes = new List<string>();

            string tempExFileName;
            string oldFolderID = dataExt[dataExt.Length - 2];
            string newFolderID = destFolderID;
            string FullPath = LocalFolderDataOperations.GetFolderNodeAttribute(newFolderID, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);

            if (!System.IO.Directory.Exists(FullPath))
            {
                FileMoveProcessWin.CloseProcessWin();
                s_ClipboardLock = false;
                return;
            }

            // copy file to new position
            FileManager.UniqueInstance.s_SystemFileWatch.SuspendFileWatcher();

            RightShowPhoto addPhoto = null;

            for (int i = 0; i < dataExt.Length - 2; i++)
            {
                if (FileMoveProcessWin.GetIsStopped())
                    break;

                FileMoveProcessWin.UpdateProcess((double)i / (double)dataExt.Length * 100);

                tempExFileName = FullPath + dataExt[i].Substring(dataExt[i].LastIndexOf('\\'));

                if (!File.Exists(dataExt[i]))
                {
                    failFilePathes.Add(dataExt[i]);
                    continue;
                }

                if (System.IO.File.Exists(tempExFileName))//可以判断是否目标存在同名文件，下面应该分3种情况来处理同名文件
                {
                    // The prompt opens only while no answer exists yet, and only when an
                    // Application is running. With no Application the value stays None, and the
                    // final else below ends the paste.
                    if (replaceOrCopy == PasteFileEnum.None && Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                        {//更新UI
                            PasteFileDiffWindow pasteWindow = new PasteFileDiffWindow();
                            pasteWindow.Owner = Application.Current.MainWindow;
                            PhoebeGlobalUtil.AdjustWindowStartUpLocation(pasteWindow);
                            pasteWindow.ShowWindowAnimation();
                            pasteWindow.Topmost = true;//窗体相对于FileMoveProcessWin.display.ProcessWin可能会被遮挡
                            bool? ret = pasteWindow.ShowDialog();
                            // Confirming keeps the choice made in the window; closing or
                            // cancelling the dialog counts as Cancel.
                            if (ret.HasValue && ret.Value)
                            {
                                replaceOrCopy = pasteWindow.m_PasteFileEnum;
                            }
                            else
                            {
                                replaceOrCopy = PasteFileEnum.Cancel;
                            }
                            pasteWindow.Topmost = false;
                        }));
                    }
                    // Cancel returns straight away after resuming the watcher, closing the
                    // progress window and lowering the lock. PasteFile_DoLast is not called, so
                    // the files already pasted stay, no failure list is shown, and a cut's
                    // clipboard data is kept.
                    if (replaceOrCopy == PasteFileEnum.Cancel)//直接中断粘贴，需要对已经完成的操作生效
                    {
                        FileManager.UniqueInstance.s_SystemFileWatch.ResumeFileWatcher();
                        FileMoveProcessWin.CloseProcessWin();
                        s_ClipboardLock = false;
                        return;
                    }
                    else if (replaceOrCopy == PasteFileEnum.Save)//修改新拷贝文件的名称
                    {
                        // Save keeps both files by pasting under a new name, with the same
                        // empty-name handling as the same-folder paste.
                        string oldFileName = tempExFileName;
                        tempExFileName = PhoebeGlobalUtil.GetNewFilePath(tempExFileName);
                        if (string.IsNullOrEmpty(tempExFileName))//出错
                        {
                            if (Application.Current != null)
                            {
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                                {//更新UI
                                    MsgBoxWindow msgTip = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_CopyFile_Error"), PhoebeGlobalUtil.GetStringByID("SID_Public_Copy") + " "
                                                                    + oldFileName + " " + PhoebeGlobalUtil.GetStringByID("SID_CopyFile_OVER1000_ERROR"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                                    msgTip.Owner = Application.Current.MainWindow;
                                    msgTip.SetMsgBoxIcon(MsgBoxWindowType.Error);
                                    msgTip.ShowDialog();
                                }));
                            }
                            break;
                        }
                    }
                    else
                    {
                        if (replaceOrCopy == PasteFileEnum.Replace)
                        {
                            // Replace first sends the existing file to the recycle bin. A non-zero
                            // result skips this file without adding it to the failure list.
                            if (PhoebeGlobalUtil.SendToRecycleBin(tempExFileName) != 0)
                            {
                                continue;
                            }
                        }
                        else if (replaceOrCopy == PasteFileEnum.Skip)
                        {
                            // Skip leaves this file out without recording it.
                            continue;
                        }
                        else
                        {
                            // Any other answer, including None, ends the paste the same way as
                            // Cancel.
                            FileManager.UniqueInstance.s_SystemFileWatch.ResumeFileWatcher();
                            FileMoveProcessWin.CloseProcessWin();
                            s_ClipboardLock = false;
                            return;
                        }
                    }
                }

                try
                {
                    if (dataExt[dataExt.Length - 1] != "1")
                    {
                        System.IO.File.Copy(dataExt[i], tempExFileName);
                        PhoebeGlobalThumbNailManager.CopyThumbnailCache(dataExt[i], tempExFileName);
                    }
                    else
                    {
                        File.Move(dataExt[i], tempExFileName);
                        PhoebeGlobalThumbNailManager.MoveThumbnailCache(dataExt[i], tempExFileName);
                        // delete file from xmldata
                        LocalFolderDataOperations.DelFileFromLocal(oldFolderID, dataExt[i]);
                    }
                    LocalFolderDataOperations.AddFileToLocal(newFolderID, tempExFileName, true);
                    addPhoto = FManagerDatas.s_lstPhotosShow.GetPhotoByFilePath(tempExFileName);
                    if (addPhoto != null && Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                        {//更新UI
                            NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Add(addPhoto);
                        }));
                    }
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("DoPaste error: " + ex.Message, false);
                    failFilePathes.Add(dataExt[i]);
                }
            }

            PasteFile_DoLast(dataExt, failFilePathes);
        }

        /// <summary>
        /// Shared finish for both paste modes, run on the paste thread. It resumes the file
        /// watcher, closes the progress window, clears the clipboard after a cut, reports the
        /// failed paths and finally lowers s_ClipboardLock.
        /// </summary>
        private void PasteFile_DoLast(string[] dataExt, List<string> failFilePathes)
        {
            FileManager.UniqueInstance.s_SystemFileWatch.ResumeFileWatcher();

            FileMoveProcessWin.CloseProcessWin();

            if (dataExt[dataExt.Length - 1] == "1")
            {//剪切文件操作。。要清除粘贴板

                // WPF's clipboard needs an STA thread, so the clear is marshalled to the
                // dispatcher instead of running on this background thread. Clearing after a cut,
                // and resetting m_bIsHavePaste, prevents a second paste of files that were already
                // moved.
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                {
                    try
                    {
                        System.Windows.Clipboard.Clear();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex.ToString());
                    }
                }));
                m_bIsHavePaste = false;
            }

            // At most ten failed paths are listed, each indented on its own line; the eleventh
            // failure adds one continuation line and stops the loop. Example: twelve failures give
            // ten paths followed by one continuation line.
            if (failFilePathes.Count > 0)
            {
                string message = string.Empty;
                int i = 0;
                foreach (string path in failFilePathes)
                {
                    i++;
                    if (i <= 10)
                    {
                        message += "    " + path + '\n';
                    }
                    else
                    {
                        message += PhoebeGlobalUtil.GetStringByID("SID_Public_SynDot") + '\n';
                        break;
                    }
                }
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        MsgBoxWindow msgTip = new MsgBoxWindow("",
                           PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_Paste_FileNotExsit_FileList"),
                           message, "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                        msgTip.Owner = Application.Current.MainWindow;
                        msgTip.SetMsgBoxIcon(MsgBoxWindowType.Error);
                        msgTip.ShowMsgBox(false);
                    })
                    );
                }
            }
            // The lock is lowered last, after the report has been handed to the dispatcher.
            s_ClipboardLock = false;
        }
        /// <summary>
        /// Opens the clicked photo with the program stored in the clicked entry's Tag, and only
        /// when the file still exists. When the program's file name, lower-cased, equals the
        /// literal compared here, the photo opens through CommonUtil.ViewPhotos instead of
        /// launching a process.
        /// </summary>
        private void OpenWithProg(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;

            if (menu == null)
                return;

            if (m_photoOnClick == null)
                return;
            OpenFileMenuItem itemRoute = menu.Tag as OpenFileMenuItem;
            if (File.Exists(m_photoOnClick.PhotoProperty.FilePath) && itemRoute != null)
            {
                if (itemRoute.fileOpenName.ToLower().Equals("phoebeview.exe"))
                {
                    CommonUtil.ViewPhotos(m_photoOnClick.PhotoProperty.FilePath);
                }
                else
                {
                    PhoebeGlobalUtil.OpenFileWithApp(itemRoute.fileOpenName, m_photoOnClick.PhotoProperty.FilePath, itemRoute.fileOpenPath);
                }
            }
        }
        private void UpdateAlbumCover(object sender, RoutedEventArgs e)
        {
            NetAlbumNormalHelper.UniqueInstance.UpdateAlbumCover(m_photoOnClick.PhotoProperty.PhotoIDProperty.ToString());
        }

        /// <summary>
        /// Opens the large view at the selected index, passing the list's whole Items collection
        /// rather than only the selected photos.
        /// </summary>
        private void SeeBigPhoto(object sender, RoutedEventArgs e)
        {
            GlobalManager.g_MainWindow.RightDisplayPhotoControl.DisplaySelectedPhoto(NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedIndex,
                                                                                    NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.Items,
                                                                                    BigShowPhotoFromEnum.Right);
        }
        /// <summary>
        /// Downloads the selected net album photos into a folder chosen in a dialog. An empty path,
        /// as when the dialog is dismissed, downloads nothing. With nothing selected, an error tip
        /// is shown next to the clicked element, using that element's tooltip.
        /// </summary>
        private void DownloadPhotoFromAlbum(object sender, RoutedEventArgs e)
        {
            //保存选中的Photo的ID
            ArrayList arrShow = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
            if (arrShow != null && arrShow.Count > 0)
            {
                string strPath = NetAlbumDownloadHelper.GetDownloadDialogSelectedPath();
                List<long> photoIDList = new List<long>();
                if (!string.IsNullOrEmpty(strPath))
                {
                    foreach (RightShowPhoto photo in arrShow)
                    {
                        photoIDList.Add(photo.PhotoProperty.PhotoIDProperty);
                    }
                    NetAlbumDownloadHelper.UniqueInstance.RightDownloadPhoto(photoIDList, GlobalManager.g_NetAlbumManage.SelectedAlbumID, strPath);
                }
                return;
            }
            else
            {
                PhoebeGlobalUI.ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_Basket_SelectFirst"), sender as FrameworkElement, (sender as FrameworkElement).ToolTip);
            }
        }
        /// <summary>
        /// Opens the wallpaper window for the clicked photo. For a net album photo, the shared
        /// helper is given the photo, with SetWallPapaerWithMF as its download callback. For other
        /// photos only the net album flag is cleared, and the helper's photo and callback keep
        /// their previous values. The dialog is shown only when its preview produced a wallpaper
        /// image, and exceptions from that step are swallowed.
        /// </summary>
        private void SetAsWallpaper(object sender, RoutedEventArgs e)
        {
            if (m_photoOnClick == null)
                return;

            if (m_photoOnClick.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
            {
                SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_SetWallpaperPhoto = m_photoOnClick.PhotoProperty;
                SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_DelegateSetWallpaperDownloadMF = new GlobalDelegateWithNoArgs(SetWallPapaerWithMF);
                SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_IsNetAlbumPhoto = true;
            }
            else
            {
                SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_IsNetAlbumPhoto = false;
            }

            SetWallpaperWindow win = new SetWallpaperWindow(m_photoOnClick.PhotoProperty.FilePath);
            win.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(win);
            win.ShowWindowAnimation();
            try
            {
                if (win.PreviewCanvas.GetWallPaper() != null)
                {
                    win.ShowDialog();
                }
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Completes the wallpaper step for a net album photo. The photo's XML node is found by its
        /// ID. If the node's MFCACHE attribute already equals the photo's file path, that path is
        /// set as the wallpaper directly. Otherwise the MFURL is downloaded into the user's cache
        /// folder as a background job, with a waiting tip and a wait cursor on the main window. An
        /// empty URL is logged, and nothing is downloaded.
        /// </summary>
        public void SetWallPapaerWithMF()
        {
            if (SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_SetWallpaperPhoto == null)
            {
                return;
            }

            XmlNode node = FManagerDatas.m_NetAlbumXMLManage.GetPhotoNodeByPhotoID(SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_SetWallpaperPhoto.PhotoIDProperty.ToString());
            if (node == null)
            {
                return;
            }
            string i = XmlHelper.GetAttributeValue(node, XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute);
            if (i != SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_SetWallpaperPhoto.FilePath)
            {
                string url = XmlHelper.GetAttributeValue(node, XmlConstStringDefine.sNet_PhotoElement_MFURLAttribute);
                string Cache = CommunicationUtil.GetUserCacheFolder();
                XmlNode parentNode = node.ParentNode;
                // The album ID is read from the parent node, because photo nodes sit inside their
                // album's node in this XML.
                long album_ID = PhoebeGlobalUtil.StringToLong(XmlHelper.GetAttributeValue(parentNode,XmlConstStringDefine.sNet_AlbumElement_AlbumIDAttribute));
                if(string.IsNullOrEmpty(url))
                {
                    PhoebeGlobalTrace.WriteMsgLog("Download MFURL is empty", false);
                    return;
                }
                NetAlbumBackgroundDownloadHelper.DownSinglePhotoFromAlbum(url, OperationType.DownLoadMFToSetWallPaper, album_ID, SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_SetWallpaperPhoto.PhotoIDProperty, Cache, string.Empty);
                GlobalManager.g_MainWindow.PART_CopyURLTip.Visibility = Visibility.Visible;
                GlobalManager.g_MainWindow.Part_CopyURLTipTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_SetAsWallpaper_NetAlbumTip") + '\n' + PhoebeGlobalUtil.GetStringByID("SID_Public_Wait");
                Application.Current.MainWindow.Cursor = Cursors.Wait;
            }
            else
            {
                SetWallpaperNetAlbumPhotoHelper.UniqueInstance.s_sWallpaperPath = i;
                SetWallpaperNetAlbumPhotoHelper.UniqueInstance.SetWallpaper();
            }
        }
        /// <summary>
        /// Opens the page of the first selected photo in the browser, using the globally selected
        /// net album ID and the signed-in user's name and token. It does nothing unless the shown
        /// list is a net album and something is selected. Errors from opening the browser are
        /// logged.
        /// </summary>
        private void SeeNetAlbum(object sender, RoutedEventArgs e)
        {
            string albumId;
            long nTempId = GlobalManager.g_NetAlbumManage.SelectedAlbumID;
            albumId = nTempId.ToString();
            if (NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count > 0)
            {
                ArrayList arrShow = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
                RightShowPhoto tempItem = (RightShowPhoto)arrShow[0];
                if (tempItem == null)
                {
                    return;
                }
                string strPhotoId = tempItem.PhotoProperty.PhotoIDProperty.ToString();

                if (AlbumType.NetAlbum == (FManagerDatas.s_lstPhotosShow).AlbumType)
                {
                    try
                    {
                        CommunicationUtil.OpenNetPhotoWithBrowerByAlubmIdAndPhotoID(AccountInfo.username, AccountInfo.token, albumId, strPhotoId);
                    }
                    catch (Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("See NetAlbum error: " + ex.Message, false);
                    }
                }
            }
        }
        /// <summary>
        /// Blog-page counterpart of SeeNetAlbum, with the same checks; its log message uses the
        /// same text as SeeNetAlbum's.
        /// </summary>
        private void SeeBlogAlbum(object sender, RoutedEventArgs e)
        {
            string albumId;
            long nTempId = GlobalManager.g_NetAlbumManage.SelectedAlbumID;
            albumId = nTempId.ToString();
            if (NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count > 0)
            {
                ArrayList arrShow = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.GetSelectedItemData();
                RightShowPhoto tempItem = (RightShowPhoto)arrShow[0];
                if (tempItem == null)
                {
                    return;
                }
                string strPhotoId = tempItem.PhotoProperty.PhotoIDProperty.ToString();

                if ((AlbumType.NetAlbum == (FManagerDatas.s_lstPhotosShow).AlbumType))
                {
                    try
                    {
                        CommunicationUtil.OpenBlogPhotoWithBrowerByAlubmIdAndPhotoID(AccountInfo.username, AccountInfo.token, albumId, strPhotoId);
                    }
                    catch (Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("See NetAlbum error: " + ex.Message, false);
                    }
                }
            }
        }
        /// <summary>
        /// Both handlers for syncing to a local folder or a chosen album return on an empty
        /// selection before handing the selected photos to NetAlbumManage.
        /// </summary>
        private void SynPhotoToLocalFolder(object sender, RoutedEventArgs e)
        {
            if (NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count == 0)
            {
                return;
            }
            NetAlbumManage.RightSelectedPhotoSynToLocalFolder();
        }
        private void SynPhotoToChoseAlbum(object sender, RoutedEventArgs e)
        {
            if (NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count == 0)
            {
                return;
            }
            NetAlbumManage.RightSelectedPhotoSynToChoseAlbum();
        }
        /// <summary>
        /// Uploads or updates the selected photos in the linked net album. Login comes first, so a
        /// logged-out user is asked to log in even before seeing the empty-selection tip. Album
        /// types other than local folders and chosen albums are ignored.
        /// </summary>
        private void SynPhotoToNetAlbum(object sender, RoutedEventArgs e)
        {
            if (!AccountInfo.IsLoginIn())
            {
                if (false == LoginAssistant.DoLogin())
                {
                    return;
                }
            }
            //如果列表中没有图片时，直接中断
            if (NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems.Count == 0)
            {
                PhoebeGlobalUI.ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_Upload_SelectFirst"), sender as FrameworkElement, (sender as FrameworkElement).ToolTip);
                return;
            }
            if ((FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.Local)
            {
                LocalPhotoRightSynToNetAlbum();
            }
            else if ((FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.ChoseAlbum)
            {
                ChosePhotoRightSynToNetAlbum();
            }
        }
        /// <summary>
        /// Syncs the selected photos of the shown local folder to its linked net album. If the
        /// folder is already registered as syncing and either transfer monitor is visible, the user
        /// is told and nothing starts; if neither monitor is visible, the old registration is
        /// dropped. The folder is then registered again with its album ID, and the photos are split
        /// by sync state: 2 goes to a fresh upload, 0 goes to an update with its stored photo ID,
        /// and other states are left out.
        /// </summary>
        private void LocalPhotoRightSynToNetAlbum()
        {
            string guidstring = GlobalManager.g_LocalFolderManage.GetSelectedFolderGuid();
            if (string.IsNullOrEmpty(guidstring))
            {
                return;
            }
            string localNote;
            if (AlbumsSynHelper.IsSyning(new Guid(guidstring)))
            {
                if (TranJobsMonitor.UniqueInstanceUp.Visibility == Visibility.Visible || TranJobsMonitor.UniqueInstanceDown.Visibility == Visibility.Visible)
                {
                    localNote = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_SynTraning");
                    MsgBoxWindow msgTip = new MsgBoxWindow("", localNote, "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                    msgTip.Owner = Application.Current.MainWindow;
                    msgTip.SetMsgBoxIcon(MsgBoxWindowType.Information);
                    msgTip.ShowMsgBox(true);
                    return;
                }
                else//之前没有完成
                {
                    AlbumsSynHelper.Remove(new Guid(guidstring));
                }
            }

            // The sync state returned here is not used; only the album ID output matters.
            long albumID = -1;
            LocalFolderDataOperations.GetFolderToAlbumSynState(guidstring, out albumID);
            AlbumsSynHelper.Add(new AlbumSynInfo(albumID, new Guid(guidstring)));
            ArrayList uploadPhotos = new ArrayList();
            List<string> synPhotos = new List<string>();
            List<long> photoIDs = new List<long>();
            // Example: states 2, 0, 1 put the first photo in the upload list and the second in the
            // update list with its photo ID, and leave the third out.
            foreach (RightShowPhoto photo in NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems)
            {
                if (photo.SynStateProperty == 2)//上传
                {
                    uploadPhotos.Add(photo.PhotoProperty.FilePath);
                }
                else if (photo.SynStateProperty == 0)
                {
                    synPhotos.Add(photo.PhotoProperty.FilePath);
                    string photoID = LocalFolderDataOperations.GetFileNodeAttribute(guidstring, photo.PhotoProperty.FilePath, XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute);
                    photoIDs.Add(PhoebeGlobalUtil.StringToLong(photoID));
                }
            }
            if (uploadPhotos.Count > 0)
            {
                string[] arrString = new string[uploadPhotos.Count];
                uploadPhotos.CopyTo(arrString);

                NetAlbumUploadHelper.UniqueInstance.ExecuteUploadPhotosToAlbum(arrString, albumID, OperationType.AddLocalFileSynToNetAlbum, UploadPhotoType.COMMON, new Guid(guidstring), new AddWaterMarkArgs(false), false);
            }
            if (synPhotos.Count > 0)
            {
                //执行更新操作
                NetAlbumUploadHelper.UniqueInstance.ModifyPhotoSynToNetAlbum(synPhotos, albumID, photoIDs, OperationType.ModifyLocalFileSynToNetAlbum, new Guid(guidstring));
            }
            // 清空资源
            uploadPhotos.Clear();
            synPhotos.Clear();
            photoIDs.Clear();
        }
        /// <summary>
        /// Chosen-album counterpart of LocalPhotoRightSynToNetAlbum. The album ID comes from the
        /// chosen album's node, and each photo ID comes from its file node, looked up by path
        /// alone. It neither checks nor registers the album with AlbumsSynHelper before starting.
        /// </summary>
        private void ChosePhotoRightSynToNetAlbum()
        {
            string guidstring = GlobalManager.g_ChoseAlbumManage.GetSelectedChoseGuid();
            if (string.IsNullOrEmpty(guidstring))
            {
                return;
            }
            long albumID = PhoebeGlobalUtil.StringToLong(ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(guidstring, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute));

            ArrayList uploadPhotos = new ArrayList();
            List<string> synPhotos = new List<string>();
            List<long> photoIDs = new List<long>();
            foreach (RightShowPhoto photo in NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItems)
            {
                if (photo.SynStateProperty == 2)//上传
                {
                    uploadPhotos.Add(photo.PhotoProperty.FilePath);
                }
                else if (photo.SynStateProperty == 0)
                {
                    synPhotos.Add(photo.PhotoProperty.FilePath);
                     photoIDs.Add(PhoebeGlobalUtil.StringToLong(ChoseAlbumDataOperations.GetChoseFileNodeAttribute(photo.PhotoProperty.FilePath, XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute)));
                }
            }
            if (uploadPhotos.Count > 0)
            {
                string[] arrString = new string[uploadPhotos.Count];
                uploadPhotos.CopyTo(arrString);
                NetAlbumUploadHelper.UniqueInstance.ExecuteUploadPhotosToAlbum(arrString, albumID, OperationType.AddLocalFileSynToNetAlbum, UploadPhotoType.COMMON, new Guid(guidstring), new AddWaterMarkArgs(false), false);
            }
            if (synPhotos.Count > 0)
            {
                //执行更新操作
                NetAlbumUploadHelper.UniqueInstance.ModifyPhotoSynToNetAlbum(synPhotos, albumID, photoIDs, OperationType.ModifyLocalFileSynToNetAlbum, new Guid(guidstring));

            }
            // 清空资源
            uploadPhotos.Clear();
            synPhotos.Clear();
            photoIDs.Clear();
        }

        /// <summary>
        /// Walks up the visual tree from the given element and returns the first ancestor that is a
        /// ListViewItem, or null. The element itself is not tested, because the loop moves to the
        /// parent before checking. A null argument returns null at once.
        /// </summary>
        private static System.Windows.Controls.ListViewItem GetListViewItemFromChild(System.Windows.DependencyObject oChild)
        {
            System.Windows.DependencyObject dParent = oChild;

            while (dParent != null)
            {
                dParent = System.Windows.Media.VisualTreeHelper.GetParent(dParent);
                if (dParent != null)
                {
                    if (dParent is System.Windows.Controls.ListViewItem)
                    {
                        return dParent as System.Windows.Controls.ListViewItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Ctrl+C, Ctrl+V and Ctrl+X map to copy, paste and cut, for local folders only. Modifiers
        /// are compared with ==, so Ctrl+Shift+C does not count. The handlers get a null sender and
        /// null arguments, which they do not use, and the key event is not marked handled.
        /// </summary>
        private void listView_KeyDown(object sender, KeyEventArgs e)
        {
            if ((FManagerDatas.s_lstPhotosShow).AlbumType == AlbumType.Local)
            {
                if (e.Key == Key.C && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                {
                    DoCopy(null, null);
                }
                else if (e.Key == Key.V && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                {
                    DoPaste(null, null);
                }
                else if (e.Key == Key.X && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
                {
                    DoShear(null, null);
                }
            }
        }


        /// <summary>
        /// Fills a photo's tooltip when it becomes visible: Content gets a description line, and
        /// Tag gets the dimensions, file size and date. The photo is found by walking up from the
        /// tooltip's placement target to its ListViewItem. Any path that cannot produce both texts
        /// ends by closing the tooltip, so no leftover text from another photo is shown.
        /// </summary>
        private void ItemToolTip_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                System.Windows.Controls.ListViewItem MyListViewItem = GetListViewItemFromChild((sender as ToolTip).PlacementTarget);
                if (MyListViewItem != null)
                {
                    if (MyListViewItem.Content != null)
                    {
                        RightShowPhoto item = MyListViewItem.Content as RightShowPhoto;
                        if (item != null)
                        {
                            System.Windows.Size size = new System.Windows.Size();
                            string thumbfilepath = PhoebeGlobalThumbNailManager.IsThumbnailCacheFileExists(item.PhotoProperty.FilePath);
                            if (string.IsNullOrEmpty(thumbfilepath))//如果没有缩略图，则先生成一个Thumbfile
                            {
                                thumbfilepath = PhoebeGlobalThumbNailManager.SaveThumbnailData(item.PhotoProperty.FilePath, FileManager.s_DecoderHeight, true, true, true);
                            }

                            // Net album dimensions come from the OPWidth and OPHeight attributes,
                            // which RotatePhoto swaps on rotation. Other photos use the original
                            // size recorded with their thumbnail, and a failed read closes the
                            // tooltip.
                            if (item.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
                            {
                                size.Width = PhoebeGlobalUtil.StringToDouble(NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(item.PhotoProperty.PhotoIDProperty
                                                                    , XmlConstStringDefine.sNet_PhotoElement_OPWidthAttribute));
                                size.Height = PhoebeGlobalUtil.StringToDouble(NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(item.PhotoProperty.PhotoIDProperty
                                                                    , XmlConstStringDefine.sNet_PhotoElement_OPHeightAttribute));
                            }
                            else
                            {
                                if (!PhoebeGlobalImage.GetThumbnailOriSize(thumbfilepath, out size))
                                {
                                    (sender as ToolTip).IsOpen = false;
                                    return;
                                }
                            }

                            try
                            {
                                string tooltipInfo = string.Empty;
                                string promptInfo = string.Empty;
                                const int ConstDescriptionLen = 42;

                                // The shown list's ID, parsed as a number, scopes the lookups of
                                // the net album description and upload date to the current album.
                                long tempID = PhoebeGlobalUtil.StringToLong((FManagerDatas.s_lstPhotosShow).ID);
                                if (item.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
                                {
                                    //获取图片描述信息
                                    string photoDesc = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(tempID, item.PhotoProperty.PhotoIDProperty, XmlConstStringDefine.sNet_PhotoElement_DescAttribute);
                                    


                                    // The first line is the description or, when there is none,
                                    // the file name, cut to 42 characters. Example: a 50-character
                                    // name shows only its first 42 characters.
                                    if (!string.IsNullOrEmpty(photoDesc))
                                    {
                                        if (photoDesc.Length <= ConstDescriptionLen)
                                        {
                                            tooltipInfo = tooltipInfo + photoDesc + "\n";
                                        }
                                        else
                                        {
                                            tooltipInfo = tooltipInfo + photoDesc.Substring(0, ConstDescriptionLen) + "\n";
                                        }

                                    }
                                    else
                                    {
                                        if (item.PhotoProperty.FileName.Length <= ConstDescriptionLen)
                                        {
                                            tooltipInfo = tooltipInfo + item.PhotoProperty.FileName + "\n";
                                        }
                                        else
                                        {
                                            tooltipInfo = tooltipInfo + item.PhotoProperty.FileName.Substring(0, ConstDescriptionLen) + "\n";
                                        }
                                    }

                                }
                                else
                                {
                                    if (item.PhotoProperty.FileName.Length <= ConstDescriptionLen)
                                    {
                                        tooltipInfo = tooltipInfo + item.PhotoProperty.FileName + "\n";
                                    }
                                    else
                                    {
                                        tooltipInfo = tooltipInfo + item.PhotoProperty.FileName.Substring(0, ConstDescriptionLen) + "\n";
                                    }
                                }

                                // Negative dimensions are shown as 0. Example: 1920 by 1080 gives
                                // "1920x1080", and -1 by 600 gives "0x600".
                                promptInfo = promptInfo + PhoebeGlobalUtil.GetStringByID("SID_MW_RightPart_PicDimension")
                                                        + String.Format("{0}x{1}", size.Width < 0 ? 0 : size.Width, size.Height < 0 ? 0 : size.Height) + "\n";

                                if (item.PhotoProperty.AlbumTypeProperty != AlbumType.NetAlbum)
                                {
                                    // The file size is shown only for photos that are not in a net
                                    // album.
                                    promptInfo = promptInfo + PhoebeGlobalUtil.GetStringByID("SID_MW_RightPart_PicSize") + PhoebeGlobalString.GetFileSizeString((ulong)item.PhotoProperty.FileSize) + "\n";
                                }

                                if (item.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
                                {
                                    // Net album photos show their upload date when one is stored,
                                    // and otherwise the file's last write time as yyyy-MM-dd,
                                    // which local photos always use.
                                    string strPhotoDate = NetAlbumDataOperations.GetPhotoUploadDate(tempID,item.PhotoProperty.PhotoIDProperty);
                                    if (!string.IsNullOrEmpty(strPhotoDate))
                                    {
                                        promptInfo = promptInfo + PhoebeGlobalUtil.GetStringByID("SID_MW_RightPart_PicDate") + strPhotoDate;
                                    }
                                    else
                                    {
                                        promptInfo = promptInfo + PhoebeGlobalUtil.GetStringByID("SID_MW_RightPart_PicDate") + File.GetLastWriteTime(item.PhotoProperty.FilePath).ToString("yyyy-MM-dd");
                                    }
                                   
                                }
                                else
                                {
                                    promptInfo = promptInfo + PhoebeGlobalUtil.GetStringByID("SID_MW_RightPart_PicDate") + File.GetLastWriteTime(item.PhotoProperty.FilePath).ToString("yyyy-MM-dd");
                                }

                                (sender as ToolTip).Content = tooltipInfo;
                                (sender as ToolTip).Tag = promptInfo;
                                // Returning here keeps the tooltip open; exceptions fall through
                                // to the close below.
                                return;
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }

                // 如果不需要显示，则控制不显示
                (sender as ToolTip).IsOpen = false;
            }
        }
    }
}
