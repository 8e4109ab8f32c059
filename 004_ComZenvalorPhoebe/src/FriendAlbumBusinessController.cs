/*
 * Drives a friend's shared albums from adding the friend to showing their photos. A successful add
 * request records the friend and fetches the friend's album index. Each album listed there
 * triggers a photo-index request and a cover download, and each downloaded image path is written
 * back into the stored friend data. Server calls go through MyFriendsShareAlbumTran with a
 * response and an error delegate, and stored friend data is read and written through
 * MyFriendDataOperaion, both reached as singletons. Dialog and photo-list updates made from
 * callbacks go through Invoke_s on the application dispatcher. The album currently shown on the
 * right is the shared state that decides whether a finished download is also added to the visible
 * list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;

namespace Com.Zenvalor.Phoebe
{
    public class FriendAlbumBusinessController
    {
        /// <summary>
        /// Holds the most recently opened add-friend dialog so the add response callback can close
        /// it. It stays set after the dialog closes, which is why the callback also checks
        /// visibility before setting DialogResult.
        /// </summary>
        AddConcernWindow m_AddConcernWindow=null;
        /// <summary>
        /// Holder for the single instance: the static field is set by the runtime's type
        /// initialization, which runs once, so UniqueInstance needs no locking of its own.
        /// </summary>
        private class FriendAlbumBusinessControllerCenter
        {
            private FriendAlbumBusinessControllerCenter() 
            { 
            }
            internal static FriendAlbumBusinessController uniqueInstance = new FriendAlbumBusinessController();
        }

        /// <summary>
        /// Private so that UniqueInstance is the only way to reach an instance.
        /// </summary>
        private FriendAlbumBusinessController() 
        {
        }

        public static FriendAlbumBusinessController UniqueInstance
        {
            get { return FriendAlbumBusinessControllerCenter.uniqueInstance; }
        }
        #region 添加好友
        /// <summary>
        /// 初始化好友
        /// </summary>
        public void InitFriend()
        {
            // Loads the stored friend data of the signed-in account, keyed by its full user name.
            MyFriendDataOperaion.UniqueInstance.Init(AccountInfo.m_sFullusername);
        }

        /// <summary>
        /// 添加好友
        /// </summary>
        public void AddFriend()
        {
            // The && short-circuits, so DoLogin is only tried when no one is logged in. The method
            // returns without a dialog if that login fails.
            if (!AccountInfo.IsLoginIn() && !LoginAssistant.DoLogin())
            {
                return;
            }
            m_AddConcernWindow = new AddConcernWindow();
            m_AddConcernWindow.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(m_AddConcernWindow);
            // The dialog hands the entered account to this delegate, which routes to the overload
            // below. ShowDialog blocks until the dialog is closed, either by the user or by the
            // success callback setting DialogResult.
            m_AddConcernWindow.m_AddAccountDelegate = new GlobalDelegateWithPostArgs(AddFriend);
            m_AddConcernWindow.ShowDialog();
        }

        /// <summary>
        /// 添加好友（委托方法）
        /// </summary>
        /// <param name="accountAgrs"></param>
        private void AddFriend(DelegateBasePostArgs accountAgrs)
        {
            // Only AccountAgrs carry an account name. Any other argument type is logged and no
            // request is sent.
            if (accountAgrs is AccountAgrs)
            {
                AddFriend((accountAgrs as AccountAgrs).m_sAccountName);
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("args is not type AccountAgrs", true);
            }
        }

        private void AddFriend(string sAccountName)
        {
            // Sends the add request, and the outcome comes back through one of the two delegates.
            // InitFriendAlbum also calls this to refetch an existing friend's index; the dialog is
            // then closed or hidden, so the response skips closing it.
            MyFriendsShareAlbumTran.UniqueInstance.AddFriend(sAccountName, new GlobalDelegateWithPostArgs(DelegateAddFriendIndexResponse), new GlobalDelegateWithPostArgs(DelegateAddFriendIndexError));
            
        }
        private void DelegateAddFriendIndexResponse(DelegateBasePostArgs args)
        {
            if (args is AddFriendIndexResponseArgs && (args as AddFriendIndexResponseArgs).m_IsSuccess)
            {
                // The network callback may arrive off the UI thread, so the dialog is closed
                // through the dispatcher; setting DialogResult only works on a window shown with
                // ShowDialog and still visible. The friend is recorded there as well, since the
                // friends list on screen is bound to the list it joins.
                bool res = false;
                // res starts false and stays false when there is no Application.Current or when
                // the stored add returns false; in either case the album index is not requested.
                // It is read after Invoke_s returns, so the index request depends on the delegate
                // having run by then.
                if(Application.Current!=null)
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate
                    {
                        if (m_AddConcernWindow != null && m_AddConcernWindow.Visibility == Visibility.Visible)
                        {
                            m_AddConcernWindow.DialogResult = true;
                        }
                        res = MyFriendDataOperaion.UniqueInstance.AddFriend(AccountInfo.m_sFullusername, (args as AddFriendIndexResponseArgs).m_sAccountName);
                    }
                    );
                if (res)
                    GetFriendAlbumIndex((args as AddFriendIndexResponseArgs).m_GetIndexResult.AlbumIndexUrl, (args as AddFriendIndexResponseArgs).m_sAccountName);
            }
        }

        /// <summary>
        /// A failed add request does nothing: the dialog stays open and no friend is recorded.
        /// </summary>
        private void DelegateAddFriendIndexError(DelegateBasePostArgs args)
        {
           
        }
        #endregion
        #region 获取朋友信息

        public void GetFriendAlbumIndex(string albumJSURL, string sFriendAccountName)
        {
            // A successful response goes on to GetAlbumList; errors end in
            // DelegateGetFriendAlbumListError, which does nothing.
            MyFriendsShareAlbumTran.UniqueInstance.GetAlbumIndex(albumJSURL, sFriendAccountName, new GlobalDelegateWithPostArgs(DelegateGetFriendAlbumListResponse), new GlobalDelegateWithPostArgs(DelegateGetFriendAlbumListError));
        }

        private void DelegateGetFriendAlbumListError(DelegateBasePostArgs args)
        {
            return;
        }

        private void DelegateGetFriendAlbumListResponse(DelegateBasePostArgs args)
        {
            // Responses of another type or with m_IsSuccess false are dropped without logging.
            if (args is GetFriendAlbumIndexResponseArgs && (args as GetFriendAlbumIndexResponseArgs).m_IsSuccess)
            {
                GetAlbumList((args as GetFriendAlbumIndexResponseArgs).m_sAccountName, (args as GetFriendAlbumIndexResponseArgs).m_AlbumsListResult);
            }
        }

        /// <summary>
        /// Syncs the stored albums of one friend with the server's list. Listed albums are written
        /// and their photos and covers fetched, and stored albums the server no longer lists are
        /// deleted.
        /// </summary>
        private void GetAlbumList(string sFriendAccountName, GetAlbumsListResult albumListResult)
        {
            // A null or empty list means the friend shares no albums now, so every stored album is
            // removed and no further requests are made.
            if (albumListResult.AlbumInfos == null || albumListResult.AlbumInfos.Length == 0)
            {
                MyFriendDataOperaion.UniqueInstance.RemoveFriendAllAlbum(sFriendAccountName);
                return;
            }
            
            // The stored IDs become a delete list: each ID the server still lists is removed from
            // it. Example: stored 1, 2, 3 and server lists 2, 4; albums 2 and 4 are written and
            // fetched, and 1 and 3 are left and deleted after the loop.
            List<long> oldListID= MyFriendDataOperaion.UniqueInstance.GetExistAlbumIDList(sFriendAccountName);
            for (int i = 0; i < albumListResult.AlbumInfos.Length; i++)
            {
                if(!AddFriendAlbumInfo(albumListResult.AlbumInfos[i],sFriendAccountName))
                {
                    // An album rejected for an empty name still comes off the delete list, so an
                    // existing local copy is kept, but no photo index or cover is fetched for it.
                    oldListID.Remove(albumListResult.AlbumInfos[i].Id);
                    continue;
                }
                oldListID.Remove(albumListResult.AlbumInfos[i].Id);

                // One photo-index request per album. The responses come back independently and are
                // stored by GetPhotoList under its lock.
                GetPhotoIndex(sFriendAccountName, albumListResult.AlbumInfos[i].Id,
                             albumListResult.AlbumInfos[i].Purl);
                {
                    //Get album cover
                    if ("" != albumListResult.AlbumInfos[i].Curl)
                    {
                        // The cover is saved in the friend's cache folder. Its response is routed
                        // by the FriendAlbumCoverImage operation type to
                        // ProcessDownloadFriendCover, which records the file path on the album.
                        DownloadFriendPhotoArgs downloadAlbumCoverPhotoArgs =
                            new DownloadFriendPhotoArgs(Guid.NewGuid());
                        downloadAlbumCoverPhotoArgs.m_sURL = albumListResult.AlbumInfos[i].Curl;
                        downloadAlbumCoverPhotoArgs.albumID = albumListResult.AlbumInfos[i].Id;
                        downloadAlbumCoverPhotoArgs.photoID = 0;
                        downloadAlbumCoverPhotoArgs.m_sAccountName = sFriendAccountName;
                        downloadAlbumCoverPhotoArgs.m_FriendOperationType = OperationType.FriendAlbumCoverImage;
                        downloadAlbumCoverPhotoArgs.m_sTargetFolderPath =
                            MyFriendDataOperaion.UniqueInstance.GetFriendCachesPath(AccountInfo.m_sFullusername,
                                                                                    sFriendAccountName);

                        MyFriendsShareAlbumTran.UniqueInstance.DownloadPhotoByURL(downloadAlbumCoverPhotoArgs,
                                                                                  new GlobalDelegateWithPostArgs(
                                                                                      DelegateDownloadPhotoResponse),
                                                                                  new GlobalDelegateWithPostArgs(
                                                                                      DelegateDownloadPhotoError));
                    }
                }
            }
            if(oldListID.Count>0)
            {
                for (int i = oldListID.Count - 1; i >= 0; i--)
                {
                    MyFriendDataOperaion.UniqueInstance.DeleteFriendAlbum(sFriendAccountName,oldListID[i]);
                }
            }
        }

        /// <summary>
        /// Returns false without writing when the name is null or empty. Otherwise it copies the
        /// server's album fields into a FriendAlbumData, writes it and returns true.
        /// </summary>
        private bool AddFriendAlbumInfo(AlbumInfo albumInfo, string sFriendAccountName)
        {
            if(string.IsNullOrEmpty(albumInfo.Name))
            {
                string sInfo = "write album xml error. album name is empty. album id " + albumInfo.Id.ToString() + " FriendName is " + sFriendAccountName;
                PhoebeGlobalTrace.WriteMsgLog(sInfo, true);
                return false;
            }
            FriendAlbumData friendAlbumData =new FriendAlbumData();
            friendAlbumData.m_lAlbumID = albumInfo.Id;
            friendAlbumData.m_AuthEnum = albumInfo.Au;
            friendAlbumData.m_sAlbumDesc = albumInfo.Desc;
            friendAlbumData.m_sAlbumName = albumInfo.Name;
            friendAlbumData.PhotoCount = albumInfo.Count;
            friendAlbumData.m_lCreateAlbumTime = albumInfo.T;
            friendAlbumData.m_lLastUploadPhotoTime = albumInfo.Ut;
            MyFriendDataOperaion.UniqueInstance.AddFriendAlbum(sFriendAccountName, friendAlbumData);
            return true;
        }
        #endregion

        #region 获取相册中朋友个人信息
        /// <summary>
        /// Requests the photo index of one album. The album ID travels with the request so the
        /// response can be stored under the right album.
        /// </summary>
        public void GetPhotoIndex(string sFriendAccountName, long albumID, string sPhotoJSURL)
        {
            MyFriendsShareAlbumTran.UniqueInstance.GetPhotoIndex(sPhotoJSURL, sFriendAccountName, albumID,
                                                       new GlobalDelegateWithPostArgs(DelegateGetFriendPhotoListResponse),
                                                       new GlobalDelegateWithPostArgs(DelegateGetFriendPhotoListError));
        }

        private void DelegateGetFriendPhotoListResponse(DelegateBasePostArgs args)
        {
            if (args is GetFriendPhotoIndexResponseArgs && (args as GetFriendPhotoIndexResponseArgs).m_IsSuccess)
            {
                GetPhotoList((args as GetFriendPhotoIndexResponseArgs).m_sAccountName,
                             (args as GetFriendPhotoIndexResponseArgs).m_AlbumID,
                             (args as GetFriendPhotoIndexResponseArgs).m_PhotoListResult);
            }
        }

        private void DelegateGetFriendPhotoListError(DelegateBasePostArgs args)
        {
            return;
        }

        private void GetPhotoList(string sFriendAccountName, long albumID, GetPhotosListResult photoListResult)
        {
            // Only a null array is treated as an error and logged. An empty array still goes on
            // and writes an empty photo list for the album.
            if (photoListResult.PhotoInfos == null)
            {
                string sInfo = "ErrorInfo: Get photo index errors when Get album " + albumID.ToString() + " Friend is " +
                               sFriendAccountName;
                PhoebeGlobalTrace.WriteMsgLog(sInfo, true);
                return;
            }
            // Photo-index responses for several albums can arrive from separate callbacks. The
            // static lock makes building each batch and writing it with AddFriendPhoto run one at
            // a time.
            lock (lockAddPhoto)
            {
                List<FriendPhotoData> lstPhotoData = new List<FriendPhotoData>();

                for (int index = 0; index < photoListResult.PhotoInfos.Length; index++)
                {
                    FriendPhotoData friendPhotoData = new FriendPhotoData();
                    friendPhotoData.m_lPhotoID = photoListResult.PhotoInfos[index].Id;


                    friendPhotoData.m_dOPHeight = photoListResult.PhotoInfos[index].Oh;
                    friendPhotoData.m_dOPWidth = photoListResult.PhotoInfos[index].Ow;

                    // The description goes through ReplaceReturnKeySymbol before storage; the
                    // other fields are copied as received.
                    friendPhotoData.m_sPhotoDesc =
                        NetAlbumNormalHelper.ReplaceReturnKeySymbol(photoListResult.PhotoInfos[index].Desc);

                    friendPhotoData.m_sMFURL = photoListResult.PhotoInfos[index].Murl;
                    friendPhotoData.m_sSFURL = photoListResult.PhotoInfos[index].Surl;
                    friendPhotoData.m_sTFURL = photoListResult.PhotoInfos[index].Turl;
                    friendPhotoData.m_tCreateTime = photoListResult.PhotoInfos[index].T;
                    friendPhotoData.m_sExif = photoListResult.PhotoInfos[index].Exif;

                    lstPhotoData.Add(friendPhotoData);
                }
                // The whole album's photos are written in one call rather than one photo at a
                // time.
                MyFriendDataOperaion.UniqueInstance.AddFriendPhoto(sFriendAccountName, albumID, lstPhotoData);
            }
        }
        #endregion

        #region 新规增加 下载朋友

        private void DelegateDownloadPhotoError(DelegateBasePostArgs args)
        {
            return;
        }

        /// <summary>
        /// Routes a finished download by the operation type set when it was requested. Cover
        /// results update the album; the two right-panel types update a photo's cache path. Unknown
        /// types are logged.
        /// </summary>
        private void DelegateDownloadPhotoResponse(DelegateBasePostArgs args)
        {
            if (args is DownloadFriendPhotoResponseArgs)
            {
                switch ((OperationType)(args as DownloadFriendPhotoResponseArgs).OperationType)
                {
                    case OperationType.FriendAlbumCoverImage:
                        {
                            ProcessDownloadFriendCover((args as DownloadFriendPhotoResponseArgs).sFriendAccountName, (args as DownloadFriendPhotoResponseArgs).albumID, (args as DownloadFriendPhotoResponseArgs).sPhotoPath);
                            break;
                        }
                    case OperationType.FriendRightSFImage:
                        {
                            // false selects the SF cache attribute in
                            // ProcessDownlaodPhotoShowRight.
                            ProcessDownlaodPhotoShowRight((args as DownloadFriendPhotoResponseArgs).sFriendAccountName, (args as DownloadFriendPhotoResponseArgs).albumID, (args as DownloadFriendPhotoResponseArgs).photoID, (args as DownloadFriendPhotoResponseArgs).sPhotoPath, false);
                            break;
                        }
                    case OperationType.FriendRightMFImage:
                        {
                            // true selects the MF cache attribute.
                            ProcessDownlaodPhotoShowRight((args as DownloadFriendPhotoResponseArgs).sFriendAccountName, (args as DownloadFriendPhotoResponseArgs).albumID, (args as DownloadFriendPhotoResponseArgs).photoID, (args as DownloadFriendPhotoResponseArgs).sPhotoPath,true);
                            break;
                        }

                    default:
                        {
                            PhoebeGlobalTrace.WriteMsgLog("Frined downlaod Operation not defined" + (args as DownloadFriendPhotoResponseArgs).OperationType.ToString(), true);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Stores the downloaded cover's path on the friend's album record.
        /// </summary>
        private void ProcessDownloadFriendCover(string sFriendAccountName, long albumID, string sCoverPath)
        {
            //下载相册封面后修改自身相册内容
            MyFriendDataOperaion.UniqueInstance.ModifyFriendAlbumCover(sFriendAccountName, albumID, sCoverPath);
        }

        /// <summary>
        /// Records where a right-panel photo was cached, so a later ShowFriendAlbumPhotoOnRight
        /// uses the local file instead of downloading again.
        /// </summary>
        private void ProcessDownlaodPhotoShowRight(string sFriendAccountName, long albumID, long photoID, string sPhotoPath,bool isMFPath)
        {
            //下载完成后修改朋友数据
            if (isMFPath)
                MyFriendDataOperaion.UniqueInstance.ModifyFriendPhotoAttribute(sFriendAccountName, albumID, photoID, FManager.XmlConstStringDefine.sFriAlbum_PhotoElement_MFCACHEAttribute, sPhotoPath);
            else
                MyFriendDataOperaion.UniqueInstance.ModifyFriendPhotoAttribute(sFriendAccountName, albumID, photoID, FManager.XmlConstStringDefine.sFriAlbum_PhotoElement_SFCACHEAttribute, sPhotoPath);

            // The photo is added to the visible list only while that list still shows this album,
            // compared by the ID string set in ShowFriendAlbumPhotoOnRight. Otherwise the cached
            // path is only picked up the next time the album is shown.
            if(FManagerDatas.s_FriendsPhotoList.ID==albumID.ToString() && Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                delegate
                {
                    FManagerDatas.s_FriendsPhotoList.AddPhoto(new FriendsPhoto(sPhotoPath, AlbumType.FriendAndShareAlbum, photoID));
                });
            }

        }

        /// <summary>
        /// 初始化朋友相册 使用时再查询
        /// </summary>
        /// <param name="sFriendAccountName"></param>
        public void InitFriendAlbum(string sFriendAccountName)
        {
            // Tri-state: null means the friend is not in the data source and is logged; false
            // means not yet loaded this session; true means nothing more to do.
            bool? bLoadedStatus = FManagerDatas.s_MyFriendDataSource.GetFriendLoginLoadedStatus(sFriendAccountName);
            if(bLoadedStatus==null)
            {
                PhoebeGlobalTrace.WriteMsgLog("Can not Found DataSource Item " + sFriendAccountName, true);
                return;
            }
            if(bLoadedStatus==false)
            {
                MyFriendDataOperaion.UniqueInstance.InitFriendAlbum(sFriendAccountName, AccountInfo.m_sFullusername);
                // Reuses the add request to refetch the friend's album index. The loaded flag is
                // set right after the request is sent, not when it succeeds, so a later call does
                // not repeat it even if the request fails.
                AddFriend(sFriendAccountName);
                FManagerDatas.s_MyFriendDataSource.SetFriendLoginLoadedStatus(sFriendAccountName, true);
            }

        }
        
        /// <summary>
        /// 获取Xml中的朋友列表到右侧展示
        /// </summary>
        /// <param name="sFriendAccountName"></param>
        /// <param name="albumID"></param>
        public void ShowFriendAlbumPhotoOnRight(string sFriendAccountName, long albumID)
        {
            // A null or empty result is logged and returns before the visible list is touched, so
            // whatever was shown before stays.
            List<FriendPhotoShowRightData> friendPhotoShowRightDataList = MyFriendDataOperaion.UniqueInstance.GetFriendAlbumShowData(sFriendAccountName, albumID);
            if (friendPhotoShowRightDataList == null) 
            {
                PhoebeGlobalTrace.WriteMsgLog("Get FriendShowRightDataList is null " + albumID.ToString(), true);
                return;
            }
            if(friendPhotoShowRightDataList.Count==0)
            {
                PhoebeGlobalTrace.WriteMsgLog("Get FriendShowRightDataList Count is 0 " + albumID.ToString(), true);
                return;
            }

            // On the UI thread: switches the right side to friend-album mode, clears the list and
            // tags it with the album ID and owner. Download callbacks later compare against this
            // ID.
            if (Application.Current != null)
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, delegate
                {
                    GlobalManager.g_MainWindow.ShowRightAlbumType = ShareAlbumShowEnum.FriendAlbum;
                    FManagerDatas.s_FriendsPhotoList.RemoveAll();
                    FManagerDatas.s_FriendsPhotoList.ID = albumID.ToString();
                    FManagerDatas.s_FriendsPhotoList.UserName = sFriendAccountName;
                    FManagerDatas.s_FriendsPhotoList.AlbumType = AlbumType.FriendAndShareAlbum;
                });
            

            // Walks the photos last to first and takes the first available source for each. The
            // order is MF cache, SF cache, SF download, MF download, and a photo with none of
            // these is logged. Example: a photo with no cache and both URLs only gets its SF image
            // downloaded.
            for (int i = friendPhotoShowRightDataList.Count - 1; i >= 0; i--)
            {
            //显示本地文件 
                if (!String.IsNullOrEmpty(friendPhotoShowRightDataList[i].m_sMFCache))
                {
                    if (Application.Current != null)
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                        delegate
                        {
                            FManagerDatas.s_FriendsPhotoList.AddPhoto(new FriendsPhoto(friendPhotoShowRightDataList[i].m_sMFCache, AlbumType.FriendAndShareAlbum, friendPhotoShowRightDataList[i].m_PhotoID));
                        });
                    continue;
                }
                if (!String.IsNullOrEmpty(friendPhotoShowRightDataList[i].m_sSFCache))
                {
                    if (Application.Current != null)
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                        delegate
                        {
                            FManagerDatas.s_FriendsPhotoList.AddPhoto(new FriendsPhoto(friendPhotoShowRightDataList[i].m_sSFCache, AlbumType.FriendAndShareAlbum, friendPhotoShowRightDataList[i].m_PhotoID));
                        });
                    continue;
                }

            //下载小图  小图下载完成后替换xml节点
                if (!String.IsNullOrEmpty(friendPhotoShowRightDataList[i].m_sSFURL))
                {
                    // The download's response carries FriendRightSFImage, so its path is written
                    // to the SF cache attribute and shown if the album is still on screen.
                    DownloadFriendPhotoArgs downloadSFPhotoArgs = new DownloadFriendPhotoArgs(Guid.NewGuid());
                    downloadSFPhotoArgs.m_sURL = friendPhotoShowRightDataList[i].m_sSFURL;
                    downloadSFPhotoArgs.albumID = albumID;
                    downloadSFPhotoArgs.photoID = friendPhotoShowRightDataList[i].m_PhotoID;
                    downloadSFPhotoArgs.m_sAccountName = sFriendAccountName;
                    downloadSFPhotoArgs.m_FriendOperationType = OperationType.FriendRightSFImage;
                    downloadSFPhotoArgs.m_sTargetFolderPath =MyFriendDataOperaion.UniqueInstance.GetFriendCachesPath(AccountInfo.m_sFullusername,sFriendAccountName);

                    MyFriendsShareAlbumTran.UniqueInstance.DownloadPhotoByURL(downloadSFPhotoArgs,
                                                                                new GlobalDelegateWithPostArgs(
                                                                                    DelegateDownloadPhotoResponse),
                                                                                new GlobalDelegateWithPostArgs(
                                                                                    DelegateDownloadPhotoError));
                    // continue here means the MF image is downloaded only for photos that have no
                    // SF URL.
                    continue;


                }

            //下载大图
                if (!String.IsNullOrEmpty(friendPhotoShowRightDataList[i].m_sMFURL))
                {
                    DownloadFriendPhotoArgs downloadMFPhotoArgs = new DownloadFriendPhotoArgs(Guid.NewGuid());
                    downloadMFPhotoArgs.m_sURL = friendPhotoShowRightDataList[i].m_sMFURL;
                    downloadMFPhotoArgs.albumID = albumID;
                    downloadMFPhotoArgs.photoID = friendPhotoShowRightDataList[i].m_PhotoID;
                    downloadMFPhotoArgs.m_sAccountName = sFriendAccountName;
                    downloadMFPhotoArgs.m_FriendOperationType = OperationType.FriendRightMFImage;
                    downloadMFPhotoArgs.m_sTargetFolderPath = MyFriendDataOperaion.UniqueInstance.GetFriendCachesPath(AccountInfo.m_sFullusername, sFriendAccountName);

                    MyFriendsShareAlbumTran.UniqueInstance.DownloadPhotoByURL(downloadMFPhotoArgs,
                                                                                new GlobalDelegateWithPostArgs(
                                                                                    DelegateDownloadPhotoResponse),
                                                                                new GlobalDelegateWithPostArgs(
                                                                                    DelegateDownloadPhotoError));
                    continue;
                }
                PhoebeGlobalTrace.WriteMsgLog("Friend All ShowRight Path is Empty, PhotoID is " + friendPhotoShowRightDataList[i].m_PhotoID.ToString(), true);
            }
        }
        #endregion

        #region 删除朋友
        /// <summary>
        /// The stored friend record is removed first, then the friend's folder is deleted
        /// recursively. Any failure there is logged and not rethrown, so the record is gone even if
        /// files remain.
        /// </summary>
        public void RemoveFriend(string sFriendAccountName)
        {
            MyFriendDataOperaion.UniqueInstance.RemoveFriend(sFriendAccountName);
            string sDirPath = string.Empty;
            try
            {
                sDirPath = MyFriendDataOperaion.UniqueInstance.GetFriendDirectory(AccountInfo.m_sFullusername, sFriendAccountName);
                // An empty path skips the delete.
                if (!string.IsNullOrEmpty(sDirPath))
                {
                    Directory.Delete(sDirPath, true);
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("Delete directory error " + sDirPath + " reason is " + ex.Message.ToString(), true);
            }
        }

        #endregion
        /// <summary>
        /// Static, so it guards every photo-list write in GetPhotoList.
        /// </summary>
        private static object lockAddPhoto = new object();
    }
}
