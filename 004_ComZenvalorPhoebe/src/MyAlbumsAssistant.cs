/*
 * Singleton that decides what the main window's right pane shows: a local folder, a net album or a
 * locked album. Each Update method records the album type and ID in FManagerDatas.s_lstPhotosShow
 * and switches the window's show type, then fills the photo list. Local folders are loaded on a
 * worker through GlobalManager.BeginNewLoad. ShowLocalFolder sends each photo to the UI dispatcher
 * one at a time and removes records whose files no longer exist on disk.
 */
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using System.IO;
using System.Windows.Interop;

using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Common;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe
{
    public class MyAlbumsAssistant
    {
        private MyAlbumsAssistant() {}

        /// <summary>
        /// The CLR runs the nested type's static initializer once, so every caller shares one
        /// instance.
        /// </summary>
        class MyAlbumsAssistantCenter
        {
            internal static readonly MyAlbumsAssistant uniqueInstance = new MyAlbumsAssistant();
        }
        public static MyAlbumsAssistant UniqueInstance
        {
            get 
            {
                return MyAlbumsAssistantCenter.uniqueInstance;
            }
        }
        /// <summary>
        /// Types outside the four cases, such as ChoseAlbum, leave the show type unchanged but are
        /// still stored along with the ID.
        /// </summary>
        public void SetIDInPhotoShow(string idString, AlbumType albumType)
        {
            FManagerDatas.s_lstPhotosShow.AlbumType = albumType;
            switch (albumType)
            {
                case AlbumType.Local:
                    GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCALALBUM;
                    break;
                case AlbumType.NetAlbum:
                    GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.NETALBUM;
                    break;
                case AlbumType.PRINTPROJECT:
                    GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.PRINTALBUM;
                    break;
                case AlbumType.LockAlbum:
                    GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCKALBUM;
                    break;
                default:
                    break;
            }
            FManagerDatas.s_lstPhotosShow.ID = idString;
        }

        public void UpdateNetImageToRight(NetAlbumDataInfo albumInfo)
        {
            if (albumInfo == null)
            {
                return;
            }
            //移除右侧相册中的照片
            FManagerDatas.s_lstPhotosShow.RemoveAll(new CleanPhotosShowArgs(false));

            //need to refresh right
            GlobalManager.g_NetAlbumManage.SelectedAlbumID = albumInfo.NetAlbumIDProperty;
            // SelectedAlbumID is set and the old photos cleared before the net album is drawn, so
            // the pane does not mix in photos from the previous album.
            SetIDInPhotoShow(albumInfo.NetAlbumIDProperty.ToString(), AlbumType.NetAlbum);
            GlobalManager.g_NetAlbumManage.ShowNetAlbumOnRight(albumInfo);
        }

        /// <summary>
        /// An unknown GUID is ignored without error.
        /// </summary>
        public void UpdateLocalImageToRight(string guid)
        {
            LocalFolderDataInfo folderInfo = FManagerDatas.s_LocalDataSource.GetFolderDataInfo(guid);
            if (folderInfo != null)
            {
                UpdateLocalImageToRight(folderInfo);
            }
        }

        public void UpdateLocalImageToRight(LocalFolderDataInfo folderInfo)
        {
            if (folderInfo == null)
            {
                return;
            }
            string folderGuid = folderInfo.GuidFolderData.ToString();
            //goto current showing one, nothing changed
            if (folderGuid == FManagerDatas.s_lstPhotosShow.ID)
            {
                return;
            }
            // The ID is recorded before loading starts, so a repeat call for this folder hits the
            // check above.
            SetIDInPhotoShow(folderGuid, AlbumType.Local);
            // Import and scan threads are suspended while the pane is reset and the load is
            // started, then resumed.
            GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Suspend);
            ShowLocalOnRight(folderInfo);
            GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Resume);
        }
        public void UpdateLocalImageToRight(LocalTreeViewData folderInfo)
        {
            if (folderInfo == null)
            {
                return;
            }
            // Same flow as the LocalFolderDataInfo overload, but keyed by the tree node's
            // FolderGuid.
            string folderGuid = folderInfo.FolderGuid.ToString();
            //goto current showing one, nothing changed
            if (folderGuid == FManagerDatas.s_lstPhotosShow.ID)
            {
                return;
            }
            SetIDInPhotoShow(folderGuid, AlbumType.Local);
            GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Suspend);
            ShowLocalOnRight(folderInfo);
            GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Resume);
        }
        public void ShowLocalOnRight(object item)
        {
            string folderGuid = string.Empty;
            // Only these two types are handled; any other object returns before any load starts.
            if (item is LocalTreeViewData)
            {
                LocalTreeViewData theFolder = item as LocalTreeViewData;
                folderGuid = theFolder.FolderGuid;
                CommonUtil.SetRightNameAndImage(AlbumType.Local, theFolder.FolderName);
                // The description is read on the calling thread before the background load begins.
                string desc = LocalFolderDataOperations.GetFolderNodeAttribute(folderGuid, XmlConstStringDefine.sLocal_FolderElement_DescAttribute);
                GlobalManager.g_MainWindow.ShowAlbumDescription(desc);
            }
            else if (item is LocalFolderDataInfo)
            {
                LocalFolderDataInfo theFolder = item as LocalFolderDataInfo;
                folderGuid = theFolder.GuidFolderData;
                CommonUtil.SetRightNameAndImage(AlbumType.Local, theFolder.FolderShortPathProperty);
                string desc = LocalFolderDataOperations.GetFolderNodeAttribute(folderGuid, XmlConstStringDefine.sLocal_FolderElement_DescAttribute);
                GlobalManager.g_MainWindow.ShowAlbumDescription(desc);
            }
            else
            {
                return;
            }

            // On the worker, the photos are shown first. If the folder's sync state is not SYNCED,
            // it is then maintained, and a forced GC runs last.
            GlobalManager.BeginNewLoad(new ThreadStart(() =>
            {
                this.ShowLocalFolder(folderGuid);
                long folderSize ;
                int synState = LocalFolderDataOperations.GetFolderToAlbumSynState(folderGuid,out folderSize);
                if(synState != (int)SyncStatesEnum.SYNC_STATE_SYNCED)
                {
                    LocalFolderDataOperations.MaintainLocalFolderSynState(folderGuid);
                }
                PhoebeGlobalUtil.ForceGC();
            }));
        }

        public void ShowLocalFolder(string dirGuid)
        {
            //remove all 
            FManagerDatas.s_lstPhotosShow.RemoveAll(new CleanPhotosShowArgs(false));

            List<PhotoInfoNode> photoinfoList = null;
            // A null result, for example after an I/O error, leaves the pane empty.
            if ((photoinfoList = LocalFolderDataOperations.GetPhotoInfos(dirGuid)) == null) //错误信息（NullException IOException）
            {
                return;
            }
            bool isAddAny = false;
            foreach (PhotoInfoNode photoinfo in photoinfoList)
            {
                // A listed file that is gone from disk is removed from the folder's records and
                // skipped.
                if (!File.Exists(photoinfo.Path))
                {
                    //已被外部删掉
                    LocalFolderDataOperations.DelFileFromLocal(dirGuid, photoinfo.Path);
                    continue;
                }
                if (Application.Current != null)
                {
                    // Each photo is posted on its own. isAddAny is shared by all the closures, so
                    // only the first posted add clears the list again, on the UI thread. If no
                    // file exists, that second clear never runs.
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate
                    {
                        if (!isAddAny)
                        {
                            isAddAny = true;
                            FManagerDatas.s_lstPhotosShow.RemoveAll(new CleanPhotosShowArgs(false));
                        }
                        // Once GlobalManager.IsLoading() returns false, any adds still queued do
                        // nothing.
                        if (GlobalManager.IsLoading())
                        {
                            RightShowPhoto newphoto = new RightShowPhoto(photoinfo.Path, AlbumType.Local);
                            // Only photos that are not SYNCED get a sync state; synced photos keep
                            // RightShowPhoto's default.
                            if (photoinfo.SyncState != SyncStatesEnum.SYNC_STATE_SYNCED)
                            {
                                newphoto.SynStateProperty = (int)photoinfo.SyncState;
                            }
                            FManagerDatas.s_lstPhotosShow.AddPhoto(newphoto);
                        }
                    });
                }
            }
            // Runs on the calling thread after all adds have been posted, not after they have
            // finished.
            GlobalManager.g_MainWindow.ProcessFileInfoBorderMargin();
        }

        public void UpdateLockAlbumImageToRight(LockedAlbumData albumInfo)
        {
            if (albumInfo == null)
            {
                return;
            }
            // Nothing is shown while the window is in the locked-album password-check state.
            if (GlobalManager.g_MainWindow.MainWindowRightShowType == MainWindowRightShowTypeEnum.LOCKALBUMPSWVERI)
            {
                return;
            }
            
            if (albumInfo.AlbumType == AlbumType.ChoseAlbum)
            {
                ChoseAlbumManage.ShowChoseAlbumOnRight(FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(albumInfo.ID));
            }
            else if (albumInfo.AlbumType == AlbumType.Local)
            {
                ShowLockAlbumOnRight(albumInfo);
            }
            else if (albumInfo.AlbumType == AlbumType.NetAlbum)
            {
                // A parsed ID of 0 stops here, before the ID and type below are reset.
                long albumID = PhoebeGlobalUtil.StringToLong(albumInfo.ID);
                if (albumID == 0)
                {
                    return;
                }
                GlobalManager.g_NetAlbumManage.ShowNetAlbumOnRight(FileManager.UniqueInstance.NetAlbumDataSource.FindNetAlbumDataInfo(albumID));
            }
            // Clearing the ID and setting the type to LockAlbum overrides what
            // ShowLockAlbumOnRight stored. Example: a local locked album with ID "g" is first
            // stored as ("g", Local), then as ("", LockAlbum). As a result, a later
            // UpdateLocalImageToRight for "g" is not skipped by the same-ID check.
            FManagerDatas.s_lstPhotosShow.ID = string.Empty;
            FManagerDatas.s_lstPhotosShow.AlbumType = AlbumType.LockAlbum;
        }
        private void ShowLockAlbumOnRight(LockedAlbumData albumInfo)
        {
            CommonUtil.SetRightNameAndImage(AlbumType.Local, albumInfo.Name);
            string desc = LocalFolderDataOperations.GetFolderNodeAttribute(albumInfo.ID, XmlConstStringDefine.sLocal_FolderElement_DescAttribute);
            GlobalManager.g_MainWindow.ShowAlbumDescription(desc);
            
            // Unlike ShowLocalOnRight, the worker here does not check or maintain the folder's
            // sync state.
            GlobalManager.BeginNewLoad(new ThreadStart(() =>
            {
                this.ShowLocalFolder(albumInfo.ID);
                PhoebeGlobalUtil.ForceGC();
            }));
            // SetIDInPhotoShow with Local switches the window to LOCALALBUM, so the next line sets
            // it back to LOCKALBUM.
            SetIDInPhotoShow(albumInfo.ID, AlbumType.Local);
            GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCKALBUM;
        }
    }
}
