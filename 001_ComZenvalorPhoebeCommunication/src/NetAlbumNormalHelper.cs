/*
 * Runs net album work against the server from a singleton that is created on first use: space
 * usage, building the local album and photo index, and album and photo edits. Each operation
 * builds a Callback with response and error handlers and a RequestData, which is mostly encoded by
 * ServerAPILib. It usually attaches an args object that the handlers read back, then queues the
 * request with ThreadsManager.OtherAPI. Answers arrive on other threads, and UI state changes go
 * through the application dispatcher. The index pass chains three requests: the index URL, the
 * album list, and one photo list per album. Pending album IDs sit in m_AlbumsList until
 * GetIndexCompleted releases the last one, which saves the XML and signals completion once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 管理网相册信息的类
    /// </summary>
    public class NetAlbumNormalHelper
    {
        //
        //单例
        //
        private NetAlbumNormalHelper() { }
        /// <summary>
        /// Written once, under syncRoot, by the first caller of UniqueInstance. It is volatile so
        /// that the unlocked read in the getter sees the reference another thread stored.
        /// </summary>
        private static volatile NetAlbumNormalHelper instance = null;
        private static object syncRoot = new object();
        public static NetAlbumNormalHelper UniqueInstance
        {
            get
            {
                // After the instance exists, this unlocked check means later calls never take
                // syncRoot. Only the first callers contend for the lock.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // Checked again inside the lock because two threads can both pass the
                        // outer null check. The second thread to enter finds the instance already
                        // set and reuses it.
                        if (instance == null)
                        {
                            instance = new NetAlbumNormalHelper();
                        }
                    }
                }
                return instance;
            }
        }


        #region 用于外部调用的成员变量
        /// <summary>
        /// Signature of the completion notice. GetIndexCompleted raises it with true on the
        /// dispatcher, once per index pass.
        /// </summary>
        public delegate void GetNetAlbumIndexCompeletedDelegate(bool bCompleted);
        /// <summary>
        /// Public field that callers assign. It stays null until set, and GetIndexCompleted checks
        /// for null before calling it.
        /// </summary>
        public GetNetAlbumIndexCompeletedDelegate m_dGetNetAlbumIndexCompeleted;
        #endregion

        #region 用于增量更新索引使用
        /// <summary>
        /// Holds the IDs still pending in the running index pass, plus the entry 0 for the album
        /// list. It is read and written only inside lockAlbumsList, and both the list and that lock
        /// belong to the singleton instance.
        /// </summary>
        private List<long> m_AlbumsList = new List<long>();
        private readonly object lockAlbumsList = new object();
        /// <summary>
        /// These locks are static. lockPhotoListProcess wraps building and queuing a photo-list
        /// request in GetPhotoList. lockAddPhoto wraps merging a photo list into its album in
        /// GetPhotoListProcess, so two merges never overlap, even for different albums.
        /// </summary>
        private static readonly object lockPhotoListProcess = new object();
        private static readonly object lockAddPhoto = new object();
        /// <summary>
        /// Static flag that makes the completion work in GetIndexCompleted run once per pass.
        /// CreateAlbumIndex sets it to false, and the first call that finds m_AlbumsList empty sets
        /// it to true. After that, removing an absent ID changes nothing.
        /// </summary>
        private static bool m_IsCompleted = false;
        #endregion

        /// <summary>
        /// Read from string resources and parsed to double when the class is first used.
        /// olderUserMinSpace is the free-space threshold that GetSpaceUserInfo applies to accounts
        /// that are neither new nor exceeding.
        /// </summary>
        static double olderUserMinSpace = PhoebeGlobalUtil.StringToDouble(PhoebeGlobalUtil.GetStringByID("SID_OutOfSpaceMsgWin_OlderUserMinSapce"));
        static double monthRemainSpace = PhoebeGlobalUtil.StringToDouble(PhoebeGlobalUtil.GetStringByID("SID_OutOfSpaceMsgWin_MonthRemain"));

        #region 获取用户空间使用情况
        /// <summary>
        /// Asks the server for the account's space usage and returns as soon as the request is
        /// queued. The answer arrives later on UserSpaceResponseCallback or UserSpaceErrCallback.
        /// If the encoder returns null, the problem is reported and nothing is sent. The success
        /// paths for album delete, photo copy and photo delete call this again to refresh the
        /// figures.
        /// </summary>
        public void GetUserSpace()
        {
            Callback cb = new Callback();
            cb.AddErrorDelegate(new NetCallBackDelegate_Error(UserSpaceErrCallback));
            cb.AddResponseDelegate(new NetCallBackDelegate_Response(UserSpaceResponseCallback));
            Guid guid = Guid.NewGuid();
            RequestData requestData = ServerAPILib.EncodeGetSpaceUseInfo(guid, cb, AccountInfo.username, AccountInfo.token);
            if (requestData == null)
            {
                string strLog = "GetUserSpace request data is null";
                NetAlbumErrorManage.GetUserSpaceError(strLog);
                return;
            }

            requestData.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(requestData);
        }

        /// <summary>
        /// A transport failure is only reported. NetAlbumSpaceShowDataSource keeps whatever values
        /// it already had.
        /// </summary>
        public void UserSpaceErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string sTag)
        {
            string strLog = "GetUserSpace error, ErrorCode is " + errCode.ToString();
            NetAlbumErrorManage.GetUserSpaceError(strLog);
        }

        public void UserSpaceResponseCallback(Guid GID, ResponseData responseData, string sTag)
        {
            GetSpaceUseInfoResult getSapceUserInfoResult = ServerAPILib.DecodeGetSapceUseInfo(responseData);
            // Status values are compared as ints. Only SUCCESS reaches GetSpaceUserInfo; any other
            // status is logged by name.
            if ((int)ServerAPIStatus.SUCCESS == (int)getSapceUserInfoResult.Status)
            {
                GetSpaceUserInfo(GID, getSapceUserInfoResult);
            }
            else
            {
                string strLog = "GetUserSpace error, status is " + getSapceUserInfoResult.Status.ToString();
                NetAlbumErrorManage.GetUserSpaceError(strLog);
            }
        }

        /// <summary>
        /// Copies the decoded usage into the NetAlbumSpaceShowDataSource singleton through the UI
        /// dispatcher, and changes nothing when Application.Current is null. IsReady ends false
        /// when the total is zero or the account is both new and exceeding. Otherwise it becomes
        /// true once every space field has been written.
        /// </summary>
        public static void GetSpaceUserInfo(Guid guid, GetSpaceUseInfoResult getSapceUserInfoResult)
        {
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, () =>
                {
                    #region 用户存储空间总量为0

                    // A total of 0 marks the display not ready and leaves the previous space
                    // figures in place.
                    if (getSapceUserInfoResult.TotalSpace == 0)
                    {
                        NetAlbumSpaceShowDataSource.UniqueInstance.IsReady = false;
                        return;
                    }

                    #endregion

                    #region 如果是超出用户

                    // Only an account that is both new and exceeding stops here. An account that
                    // is just one of the two falls through to the branches below.
                    if (getSapceUserInfoResult.ExceedUser && getSapceUserInfoResult.NewUser)
                    {
                        NetAlbumSpaceShowDataSource.UniqueInstance.IsReady = false;
                        return;
                    }

                    #endregion

                    #region 更新空间使用情况类属性

                    NetAlbumSpaceShowDataSource.UniqueInstance.IsNewUser = getSapceUserInfoResult.NewUser;
                    NetAlbumSpaceShowDataSource.UniqueInstance.IsExceedUser = getSapceUserInfoResult.ExceedUser;

                    // The exceeding branch and the new branch set the same three values: full =
                    // total, free = total - used, and month free = remaining. Example: total 500,
                    // used 120 and remaining 80 give free 380 and month free 80.
                    if (getSapceUserInfoResult.ExceedUser)
                    {
                        NetAlbumSpaceShowDataSource.UniqueInstance.FullSpace = getSapceUserInfoResult.TotalSpace;
                        NetAlbumSpaceShowDataSource.UniqueInstance.FreeSpace = getSapceUserInfoResult.TotalSpace - getSapceUserInfoResult.UsedSpace;
                        NetAlbumSpaceShowDataSource.UniqueInstance.MonthFreeSpace = getSapceUserInfoResult.RemainingSpace;
                    }
                    else if (getSapceUserInfoResult.NewUser)
                    {
                        NetAlbumSpaceShowDataSource.UniqueInstance.FullSpace = getSapceUserInfoResult.TotalSpace;
                        NetAlbumSpaceShowDataSource.UniqueInstance.FreeSpace = getSapceUserInfoResult.TotalSpace - getSapceUserInfoResult.UsedSpace;
                        NetAlbumSpaceShowDataSource.UniqueInstance.MonthFreeSpace = getSapceUserInfoResult.RemainingSpace;
                    }
                    else
                    {
                        // For ordinary accounts, free space is total - used only when that
                        // difference is under olderUserMinSpace; otherwise it is the server's
                        // remaining figure. Example with a threshold of 100: total 1000 and used
                        // 950 give 50, which is below 100, so free = 50. With used 200 the
                        // difference is 800, so free = remaining.
                        NetAlbumSpaceShowDataSource.UniqueInstance.FullSpace = getSapceUserInfoResult.TotalSpace;

                        if (getSapceUserInfoResult.TotalSpace - getSapceUserInfoResult.UsedSpace < olderUserMinSpace)
                        {
                            NetAlbumSpaceShowDataSource.UniqueInstance.FreeSpace = getSapceUserInfoResult.TotalSpace - getSapceUserInfoResult.UsedSpace;
                        }
                        else
                        {
                            NetAlbumSpaceShowDataSource.UniqueInstance.FreeSpace = getSapceUserInfoResult.RemainingSpace;
                        }
                        NetAlbumSpaceShowDataSource.UniqueInstance.MonthFreeSpace = getSapceUserInfoResult.RemainingSpace;
                    }

                    // Set only after every field above has been written for this answer.
                    NetAlbumSpaceShowDataSource.UniqueInstance.IsReady = true;

                    #endregion

                    return;
                });
            }
        }

        #endregion

        #region 索引相册来源之CreateAlbumIndex
        /// <summary>
        /// 创建网相册索引
        /// </summary>
        public void CreateAlbumIndex()
        {
            #region 1、设置获取网相册完成Flag为未完成

            // Step 1 marks the net album data source as not indexed, through the dispatcher.
            // GetIndexCompleted sets it back to true when the pass ends.
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, () =>
                {
                    FileManager.UniqueInstance.NetAlbumDataSource.IsIndexCompleted = false;
                });
            }

            #endregion

            #region 2、GetAlbumIndexUrl
            
            Callback indexCallback = new Callback();
            indexCallback.AddErrorDelegate(new NetCallBackDelegate_Error(IndexErrCallback));
            indexCallback.AddResponseDelegate(new NetCallBackDelegate_Response(IndexResponseCallback));
            Guid indexGuid = Guid.NewGuid();
            RequestData indexRequestData = ServerAPILib.EncodeGetAlbumIndexUrl(indexGuid, indexCallback, AccountInfo.username, AccountInfo.token);
            // If the index-URL request can't be encoded, the error is reported and the method
            // returns before m_AlbumsList is reset. No completion follows, and IsIndexCompleted
            // stays false.
            if (indexRequestData == null)
            {
                string strLog = "CreateAlbumIndex, Requestdata is null";
                NetAlbumErrorManage.GetAlbumIndexError(strLog);
                return ;
            }

            // The list is cleared and the flag reset before the index request is queued. The
            // response comes back on another thread and fills m_AlbumsList through
            // AddSortAlbumInfo and AddSingleAlbumInfo. The entry 0 stands for the album list
            // itself, so a photo list answered while the albums are still being added cannot
            // empty the list; GetIndexCompleted(0) removes it once the list is walked or fails.
            lock (lockAlbumsList)
            {
                m_AlbumsList.Clear();
                m_AlbumsList.Add(0);
                m_IsCompleted = false;
            }
            indexRequestData.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(indexRequestData);

            #endregion

            #region 3、清空相册JS列表，并重置m_IsCompleted

            // Logged once the request is queued. The index itself finishes only when
            // GetIndexCompleted empties m_AlbumsList.
            PhoebeGlobalTrace.WriteMsgLog("GetAlbumIndex->Finished", false);

            #endregion
        }

        public void IndexErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string sTag)
        {
            string strLog = "CreateAlbumIndex error, ErrorCode is " + errCode.ToString();
            NetAlbumErrorManage.GetAlbumIndexError(strLog);
            // Passing 0 removes the album list's entry. The call only ends the index if nothing
            // else is pending.
            GetIndexCompleted(0);
        }

        public void IndexResponseCallback(Guid GID, ResponseData responseData, string sTag)
        {
            // The album sequence type is stored in the static SortNetAlbumHelper.m_AlbumSeqType
            // before the status is checked. AlbumListResponseCallback decodes the album list with
            // it, and GetPhotoListProcess uses it to decide whether to rebuild an album's sort.
            GetAlbumIndexUrlResult albumIndexUrlResult = ServerAPILib.DecodeGetAlbumIndexUrl(responseData);
            SortNetAlbumHelper.m_AlbumSeqType = albumIndexUrlResult.SeqType;
            if ((int)ServerAPIStatus.SUCCESS == (int)albumIndexUrlResult.Status)
            {
                // On success the pass moves to the second request, for the album list script at
                // the returned URL.
                GetAlbumIndex(albumIndexUrlResult.AlbumIndexUrl, GID);
            }
            else
            {
                string strLog = "CreateAlbumIndex error, status is " + albumIndexUrlResult.Status.ToString();
                NetAlbumErrorManage.GetAlbumIndexError(strLog);
                GetIndexCompleted(0);
            }
        }

        /// <summary>
        /// Requests the album list by putting the server-supplied URL straight into
        /// httpHead.HTTPHost, without a ServerAPILib encoder. The response goes to
        /// AlbumListResponseCallback and errors go to AlbumListErrCallback.
        /// </summary>
        private void GetAlbumIndex(string albumJSURL, Guid GID)
        {
            #region GetAlbumIndex
            Guid guid = Guid.NewGuid();
            RequestData requestData = new RequestData(guid);
            requestData.httpHead.HTTPHost = albumJSURL;

            Callback callback = new Callback();
            callback.AddResponseDelegate(AlbumListResponseCallback);
            callback.AddErrorDelegate(AlbumListErrCallback);
            requestData.CallbackFunc = callback;

            requestData.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(requestData);
            #endregion
        }

        /// <summary>
        /// A failed album list download releases the entry 0, so the pass can end without any album
        /// being registered.
        /// </summary>
        public void AlbumListErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            string strLog = "GetAlbumList error,ErrorCode is " + errCode.ToString();
            NetAlbumErrorManage.GetAlbumIndexError(strLog);
            GetIndexCompleted(0);
        }

        public void AlbumListResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            // Decoded with the sequence type that IndexResponseCallback saved.
            GetAlbumsListResult albumListResult = ServerAPILib.DecodeGetAlbumsList(responseData, SortNetAlbumHelper.m_AlbumSeqType);
            if ((int)ServerAPIStatus.SUCCESS == (int)albumListResult.decodeJsStatus)
            {
                GetAlbumList(albumListResult, GID);
            }
            else
            {
                // A decode failure here ends the index through GetIndexCompleted, as the other
                // top-level error paths do.
                string strLog = "Cannot Get Album list From Sever status is" + albumListResult.decodeJsStatus;
                NetAlbumErrorManage.GetAlbumIndexError(strLog);
                GetIndexCompleted(0);
            }
        }

        /// <summary>
        /// Applies the server's album list to the local model. A null or empty list deletes every
        /// local album. Otherwise albums missing on the server are removed first. Each server album
        /// is then added, registered in m_AlbumsList and sent for its photo list, in Sort order
        /// when the server gives one. The entry 0 is released only after all albums are registered,
        /// so the pass ends when the last photo list settles.
        /// </summary>
        private void GetAlbumList(GetAlbumsListResult albumListResult, Guid GID)
        {
            if (albumListResult.AlbumInfos == null || albumListResult.AlbumInfos.Length == 0)
            {
                // With no albums on the server, all local albums are deleted, the entry 0 is
                // released, and the album-selected delegate runs on the dispatcher.
                NetAlbumDataOperations.DeleteAllAlbum();

                GetIndexCompleted(0);
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, () =>
                    {
                        CommunicationAccessPhoebe.m_AlbumItemSelectedDelegate();
                    });
                }
                return;
            }

            // Local albums whose IDs are absent from the server list are deleted before any album
            // is added.
            DeleteAlbumNotExistInServer(albumListResult);

            // True when the album shown in the photo view is a net album that appears in the
            // server list.
            bool CurrentShowAlbum = false;
            if (string.IsNullOrEmpty(albumListResult.Sort))
            {
                CurrentShowAlbum = ProcessNotSortAlbum(albumListResult);
            }
            else
            {
                CurrentShowAlbum = ProcessSortAlbum(albumListResult);
            }
            GetIndexCompleted(0);

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, () =>
                {
                    // The album-selected delegate runs only when the shown album was not found in
                    // the server list.
                    if (!CurrentShowAlbum)
                    {
                        CommunicationAccessPhoebe.m_AlbumItemSelectedDelegate();
                    }
                });
            }
        }

        /// <summary>
        /// Example: a local sort list [5, 7, 9] and server IDs [5, 9] delete album 7. Each check is
        /// a linear List.Contains, so the work grows with the local count times the server count.
        /// </summary>
        private void DeleteAlbumNotExistInServer(GetAlbumsListResult albumListResult)
        {
            NetAlbumObjectManager netAlbumManage = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumObjectManager();
            List<long> serverAlbumSort = new List<long>();
            for (int i = 0; i < albumListResult.AlbumInfos.Length; i++)
            {
                serverAlbumSort.Add(albumListResult.AlbumInfos[i].Id);
            }

            long albumID = 0l;
            // The loop runs backwards because DeleteAlbumNode can shrink
            // SortAlbumIDListAttribute while it is being walked.
            for (int i = netAlbumManage.SortAlbumIDListAttribute.Count - 1; i >= 0; i--)
            {
                albumID = netAlbumManage.SortAlbumIDListAttribute[i];
                if (!serverAlbumSort.Contains(albumID))
                {
                    NetAlbumDataOperations.DeleteAlbumNode(albumID);
                }
            }

            serverAlbumSort.Clear();
        }

        /// <summary>
        /// Adds every server album in server order. The returned flag is set when the shown net
        /// album's ID matches, whether or not its node could be written.
        /// </summary>
        private bool ProcessNotSortAlbum(GetAlbumsListResult albumListResult)
        {
            bool ret = false;

            for (int i = 0; i < albumListResult.AlbumInfos.Length; i++)
            {
                if (FManagerDatas.s_lstPhotosShow.ID == albumListResult.AlbumInfos[i].Id.ToString() && FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
                {
                    ret = true;
                }
                AddSingleAlbumInfo(albumListResult.AlbumInfos[i]);
            }
            return ret;
        }

        /// <summary>
        /// Orders albums by Sort, a ';'-separated ID string such as "34;12;". The trailing ';' is
        /// cut first, so the split gives ["34", "12"] with no empty last entry. When the number of
        /// IDs equals the number of albums, each ID is placed at its index. Otherwise the listed
        /// IDs are placed first, and albums not listed are appended through AddSingleAlbumInfo.
        /// </summary>
        private bool ProcessSortAlbum(GetAlbumsListResult albumListResult)
        {
            bool currentShowAlbum = false;
            if (albumListResult.Sort[albumListResult.Sort.Length - 1] == ';')
            {
                albumListResult.Sort = albumListResult.Sort.Substring(0,
                    albumListResult.Sort.Length - 1);
            }

            string[] albumIDSortArray = albumListResult.Sort.Split(';');
            if (albumIDSortArray.Length == 0)
            {
                currentShowAlbum = ProcessNotSortAlbum(albumListResult);
            }
            else
            {
                NetAlbumObjectManager netAlbumManage = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumObjectManager();

                long albumID = 0l;
                if (albumIDSortArray.Length == albumListResult.AlbumInfos.Length)
                {
                    // Example: Sort "34;12" with albums [12, 34] adds album 34 at position 0 and
                    // album 12 at position 1, and InsertSortAlbumID records the same positions. An
                    // entry that converts to 0 is logged and skipped entirely.
                    for (int i = 0; i < albumIDSortArray.Length; i++)
                    {
                        albumID = PhoebeGlobalUtil.StringToLong(albumIDSortArray[i]);

                        if (albumID == 0)
                        {
                            PhoebeGlobalTrace.WriteMsgLog("ProcessSort albumID is 0", true);
                            continue;
                        }

                        if (FManagerDatas.s_lstPhotosShow.ID == albumIDSortArray[i] && FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
                        {
                            currentShowAlbum = true;
                        }

                        //向网相册信息列表中增加新结点
                        for (int j = 0; j < albumListResult.AlbumInfos.Length; j++)
                        {
                            // Matches by the string form of the ID with a linear search. A listed
                            // ID with no matching album adds no node but still reaches
                            // InsertSortAlbumID.
                            if (albumListResult.AlbumInfos[j].Id.ToString() == albumIDSortArray[i])
                            {
                                AddSortAlbumInfo(albumListResult.AlbumInfos[j], i);
                                break;
                            }
                        }

                        netAlbumManage.InsertSortAlbumID(albumID, i);
                    }
                }
                else
                {
                    // When the counts differ, entries are not checked for 0. Each listed ID is
                    // still placed at its own index, as above.
                    for (int i = 0; i < albumIDSortArray.Length; i++)
                    {
                        albumID = PhoebeGlobalUtil.StringToLong(albumIDSortArray[i]);

                        if (FManagerDatas.s_lstPhotosShow.ID == albumIDSortArray[i] && FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
                        {
                            currentShowAlbum = true;
                        }

                        //向网相册信息列表中增加新结点
                        for (int j = 0; j < albumListResult.AlbumInfos.Length; j++)
                        {
                            if (albumListResult.AlbumInfos[j].Id.ToString() == albumIDSortArray[i])
                            {
                                AddSortAlbumInfo(albumListResult.AlbumInfos[j], i);
                                break;
                            }
                        }

                        netAlbumManage.InsertSortAlbumID(albumID, i);
                    }

                    // Second pass over the server albums. Example: Sort "34" with albums [12, 34]
                    // has already placed 34 first; here 12 matches no Sort entry and is added
                    // through AddSingleAlbumInfo.
                    for (int i = 0; i < albumListResult.AlbumInfos.Length; i++)
                    {
                        int j = 0;
                        for (; j < albumIDSortArray.Length; j++)
                        {
                            if (albumListResult.AlbumInfos[i].Id.ToString() == albumIDSortArray[j])
                            {
                                break;
                            }
                        }

                        // j reaching the array length means the inner loop found no matching Sort
                        // entry.
                        if (j >= albumIDSortArray.Length)
                        {
                            //网相册服务器返回的某一相册AlbumID不在字符串albumIDList中
                            AddSingleAlbumInfo(albumListResult.AlbumInfos[i]);
                        }
                    }
                }
            }
            return currentShowAlbum;
        }

        /// <summary>
        /// Registers the album ID before writing its node. The photo-list answer calls
        /// GetIndexCompleted with this ID, and it can't arrive before the ID is in m_AlbumsList.
        /// </summary>
        private void AddSortAlbumInfo(AlbumInfo info, int position)
        {
            lock (lockAlbumsList)
            {
                m_AlbumsList.Add(info.Id);
            }
            // A failed write takes the ID back out without a completion check. The pass can't end
            // at this point, because the entry 0 stays pending until GetAlbumList finishes its
            // loop. No photo or cover request is sent for that album.
            if (!WriteSortNetAlbumInfo(info, position))
            {
                lock (lockAlbumsList)
                {
                    m_AlbumsList.Remove(info.Id);
                }
                return;
            }
            
            // The photo list keeps the album pending. The cover download never touches
            // m_AlbumsList, so the pass never waits for covers.
            GetPhotoJSURLByAlbum(info);
            GetCoverByAlbum(info);
        }

        /// <summary>
        /// Same registration sequence as AddSortAlbumInfo, but WriteNetAlbumInfo writes the node
        /// without a position.
        /// </summary>
        private void AddSingleAlbumInfo(AlbumInfo info)
        {
            lock (lockAlbumsList)
            {
                m_AlbumsList.Add(info.Id);
            }
            if (!WriteNetAlbumInfo(info))
            {
                lock (lockAlbumsList)
                {
                    m_AlbumsList.Remove(info.Id);
                }
                return;
            }
            GetPhotoJSURLByAlbum(info);
            GetCoverByAlbum(info);
        }

        /// <summary>
        /// Private and password albums, and public albums whose Purl is empty, first ask the server
        /// for a photo index URL. A public album with a Purl goes straight to GetPhotoList.
        /// Example: Au equal to AuthType.Password takes the first route even when Purl is set.
        /// </summary>
        private void GetPhotoJSURLByAlbum(AlbumInfo info)
        {
            if (info.Au == (int)AuthType.Private || info.Au == (int)AuthType.Password)
            {
                GetPrivateAndPassAlbumJSURL(info.Id);
            }
            else
            {
                if (string.IsNullOrEmpty(info.Purl))
                {
                    GetPrivateAndPassAlbumJSURL(info.Id);
                }
                else
                {
                    GetPhotoList(info.Purl, info.Id, OperationType.None);
                }
            }
        }

        /// <summary>
        /// Does nothing when the album has no cover URL. Otherwise the cover goes to the background
        /// downloader with the user cache folder, the album ID and
        /// OperationType.NetAlbumCoverImage.
        /// </summary>
        public void GetCoverByAlbum(AlbumInfo info)
        {
            #region 判断是否有相册封面

            if (string.IsNullOrEmpty(info.Curl))
            {
                return;
            }

            #endregion

            #region 封面图片下载

            string albumImagePath = info.Curl;
            string cacheDirectory = CommunicationUtil.GetUserCacheFolder();

            NetAlbumBackgroundDownloadHelper.DownSinglePhotoFromAlbum(albumImagePath, OperationType.NetAlbumCoverImage, info.Id, -1, cacheDirectory, string.Empty);

            #endregion
        }

        /// <summary>
        ///  StartGetPhotoList
        /// </summary>
        /// <param name="albumID"></param>
        public void GetPrivateAndPassAlbumJSURL(long albumID)
        {
            // Requests the photo index URL for one album. The album ID rides in
            // GetPrivateAndPassAlbumJSURLArgs so the callbacks know which album to continue or
            // release. If encoding fails, the ID is released at once, so a request that was never
            // sent can't hold the pass open.
            Callback callback = new Callback();
            callback.AddErrorDelegate(new NetCallBackDelegate_Error(this.GetPrivatePhotoIndexErrorCallBack));
            callback.AddResponseDelegate(new NetCallBackDelegate_Response(this.GetPrivatePhotoIndexResponseCallBack));
            Guid guidGetPrivatePhotoIndex = Guid.NewGuid();
            RequestData requestData = ServerAPILib.EncodeGetPrivateAlbumPhotoIndex(guidGetPrivatePhotoIndex, callback, albumID, AccountInfo.username, AccountInfo.token);
            if (requestData == null)
            {
                string strLog = "GetPrivateAndPassAlbumJSURL RequestData is null";
                PhoebeGlobalTrace.WriteMsgLog(strLog, true);
                GetIndexCompleted(albumID);
                return;
            }
            requestData.DataRequestToResponse = new GetPrivateAndPassAlbumJSURLArgs(guidGetPrivatePhotoIndex, albumID);
            requestData.ResponseUsingFile = false;

            ThreadsManager.ThreadsManager.OtherAPI(requestData);
        }

        private void GetPrivatePhotoIndexResponseCallBack(Guid GID, ResponseData responseData, string stag)
        {
            // The result is decoded before the args check, so its status can appear in the log
            // line below.
            GetPrivateAlbumPhotoIndexResult photoIndexResult = ServerAPILib.DecodeGetPrivateAlbumPhotoIndex(responseData);

            GetPrivateAndPassAlbumJSURLArgs args = responseData.DataRequestToResponse as GetPrivateAndPassAlbumJSURLArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("GetPrivatePhotoIndexResponseCallBack args is not GetPrivateAndPassAlbumJSURLArgs " + photoIndexResult.Status, true);
                return;
            }

            // On success, GetPhotoList takes over and its callbacks complete this album ID.
            if ((int)ServerAPIStatus.SUCCESS == (int)photoIndexResult.Status)
            {
                GetPhotoList(photoIndexResult.PhotoJs, args.m_lAlbumID, OperationType.None);
            }
            else
            {
                string strLog = "GetPrivateAndPassAlbumJSURL status is " + photoIndexResult.Status.ToString();
                NetAlbumErrorManage.GetAlbumListError(args.m_lAlbumID, strLog);
                // When the args are missing, the early return above skips this, and that album
                // stays pending.
                GetIndexCompleted(args.m_lAlbumID);
            }
        }

        /// <summary>
        /// A transport failure reports the album's list error and releases its ID.
        /// </summary>
        private void GetPrivatePhotoIndexErrorCallBack(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            string strLog = "GetPrivateAndPassAlbumJSURL ErrorCode is " + errCode.ToString();

            GetPrivateAndPassAlbumJSURLArgs args = requestData.DataRequestToResponse as GetPrivateAndPassAlbumJSURLArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("GetPrivatePhotoIndexResponseCallBack args is not GetPrivateAndPassAlbumJSURLArgs ErrorCode is " + errCode.ToString(), true);
                return;
            }

            NetAlbumErrorManage.GetAlbumListError(args.m_lAlbumID, strLog);
            GetIndexCompleted(args.m_lAlbumID);
        }

        /// <summary>
        /// Writes the node for an album that has no Sort position. An empty name rejects the album:
        /// false is returned, and AddSingleAlbumInfo drops it from the pass. Nothing is written
        /// when the user is signed out. CreateAlbumSort runs after AddNetAlbumNode whatever that
        /// call returned, and AddNetAlbumNode's result is what this method returns.
        /// </summary>
        private bool WriteNetAlbumInfo(AlbumInfo albumInfo)
        {
            bool ret = false;
            if (string.IsNullOrEmpty(albumInfo.Name))
            {
                string strLog = "write album xml error. album name is empty. album id " + albumInfo.Id.ToString();
                PhoebeGlobalTrace.WriteMsgLog(strLog, true);
                return false;
            }

            if (AccountInfo.IsLoginIn())
            {
                ret = NetAlbumDataOperations.AddNetAlbumNode(albumInfo.Id, albumInfo.Name, albumInfo.Desc,
                (int)albumInfo.Au, albumInfo.Count, albumInfo.Curl, albumInfo.T, albumInfo.Ut, (int)albumInfo.St);
                SortNetAlbumHelper.CreateAlbumSort(albumInfo.Id);
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Unlike WriteNetAlbumInfo, an empty name is replaced by a resource string and the album
        /// is kept; the AlbumInfo object itself is changed. When the user is not signed in, the
        /// &amp;&amp; skips AddSortNetAlbumNode and false is returned.
        /// </summary>
        private bool WriteSortNetAlbumInfo(AlbumInfo albumInfo, int position)
        {
            if (string.IsNullOrEmpty(albumInfo.Name))
            {
                string strLog = "write album xml error. album name is empty. album id " + albumInfo.Id.ToString();
                PhoebeGlobalTrace.WriteMsgLog(strLog, true);
                albumInfo.Name = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_GetAlbumIndex_NameEmpty");
            }

            return AccountInfo.IsLoginIn() && NetAlbumDataOperations.AddSortNetAlbumNode(albumInfo.Id, albumInfo.Name, albumInfo.Desc,
                (int)albumInfo.Au, albumInfo.Count, albumInfo.Curl, position, albumInfo.T, albumInfo.Ut, (int)albumInfo.St);
        }

        #endregion

        #region 索引相册来源之GetAlbumPhotolist相关内容

        /// <summary>
        /// Queues the photo-list download for one album, under lockPhotoListProcess. An empty or
        /// null URL releases the album at once. GetPhotoListArgs carries the album ID and OpType to
        /// the callbacks. Copy operations also call this outside an index pass; their later
        /// GetIndexCompleted call removes an ID that is not listed, and List.Remove tolerates that.
        /// </summary>
        private void GetPhotoList(string photoJSURL, long albumID, OperationType OpType)
        {
            lock (lockPhotoListProcess)
            {
                if (photoJSURL == null || "" == photoJSURL)
                {
                    string strLog = "GetPhotoList The JSURL is Empty album " + albumID;
                    PhoebeGlobalTrace.WriteMsgLog(strLog, true);
                    GetIndexCompleted(albumID);
                    return;
                }

                Guid guid = Guid.NewGuid();
                RequestData requestData = new RequestData(guid);
                requestData.DataRequestToResponse = new GetPhotoListArgs(guid, albumID, OpType);
                // The whole script URL goes into HTTPHost, as in GetAlbumIndex.
                requestData.httpHead.HTTPHost = photoJSURL;

                Callback callback = new Callback();
                callback.AddErrorDelegate(PhotoListErrCallback);
                callback.AddResponseDelegate(PhotoListResponseCallback);
                requestData.CallbackFunc = callback;

                requestData.ResponseUsingFile = false;
                ThreadsManager.ThreadsManager.OtherAPI(requestData);
            }
        }

        public void PhotoListErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {

            string strLog = "GetPhotoList error,ErrorCode " + errCode.ToString();
            // Logged before the args check, so the error is recorded even when the album can't be
            // identified.
            NetAlbumErrorManage.GetAlbumIndexError(strLog);

            GetPhotoListArgs args = requestData.DataRequestToResponse as GetPhotoListArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("PhotoListErrCallback args is not GetPhotoListArgs", true);
                return;
            }

            // A NOJSON error means the public photo index could not be fetched. The album is
            // retried through the private-index call, which completes the album itself. Other
            // transport errors complete the album here.
            if (errCode == ErrorCode.PROT_CODE_GET_JSON_NOJSON)
            {
                GetPrivateAndPassAlbumJSURL(args.m_lAlbumID);
            }
            else
            {
                GetIndexCompleted(args.m_lAlbumID);
            }
        }

        public void PhotoListResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            GetPhotoListArgs args = responseData.DataRequestToResponse as GetPhotoListArgs;
            // The photo order stored for the album picks the decoder's sequence type. An album
            // without a model object is decoded by upload time.
            NetAlbumObject albumObje = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumObjectManager().GetNetAlbumObject(args.m_lAlbumID);
            PhotoSeqType seqType = PhotoSeqType.BY_UPLOAD_TIME;
            if (albumObje != null)
            {
                seqType = TranslateIntToPhotoSeqType(albumObje.NetAlbumDataAttribute.photoSeqType);
            }

            GetPhotosListResult photoListResult = ServerAPILib.DecodeGetPhotosList(responseData, seqType);
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("PhotoListResponseCallback args is not GetPhotoListArgs", true);
                return;
            }

            // A successful decode goes on to the merge. Any other decode status is reported, and
            // the album is released.
            if ((int)ServerAPIStatus.SUCCESS == (int)photoListResult.decodeJsStatus)
            {
                GetPhotoListProcess(photoListResult, GID, args);
            }
            else
            {
                string strLog = "GetPhotoList error,status " + photoListResult.decodeJsStatus.ToString();
                NetAlbumErrorManage.GetAlbumIndexError(strLog);
                GetIndexCompleted(args.m_lAlbumID);
            }
        }

        /// <summary>
        /// Maps the int stored in the album data back to PhotoSeqType by comparing it with each
        /// known member. A value that matches none of the four falls back to BY_UPLOAD_TIME, the
        /// same default used for a missing album.
        /// </summary>
        private PhotoSeqType TranslateIntToPhotoSeqType(int seqType)
        {
            if (seqType == (int)PhotoSeqType.BY_UPLOAD_TIME)
            {
                return PhotoSeqType.BY_UPLOAD_TIME;
            }
            if (seqType == (int)PhotoSeqType.TakenTime)
            {
                return PhotoSeqType.TakenTime;
            }
            if (seqType == (int)PhotoSeqType.CUSTOM_MOVE)
            {
                return PhotoSeqType.CUSTOM_MOVE;
            }
            if (seqType == (int)PhotoSeqType.Desc)
            {
                return PhotoSeqType.Desc;
            }
            return PhotoSeqType.BY_UPLOAD_TIME;
        }

        /// <summary>
        /// Merges one album's photo list into the local model and then releases the album ID. An
        /// empty or missing list clears the album's photos. Otherwise, under lockAddPhoto, photos
        /// absent on the server are removed and the rest are added, in Sort order if one is given.
        /// The photo count is then recomputed, and the album sort is rebuilt when the album
        /// ordering is by taken time. If this album is on screen, the view is refreshed, or for
        /// basket uploads local files are requested.
        /// </summary>
        private void GetPhotoListProcess(GetPhotosListResult photoListResult, Guid photoListGuid, GetPhotoListArgs args)
        {
            if (photoListResult.PhotoInfos == null || photoListResult.PhotoInfos.Length == 0)
            {
                string strLog = "ErrorInfo: Get photo index errors when Get album " + args.m_lAlbumID + " Photo List in function GetPhotoList";
                PhoebeGlobalTrace.WriteMsgLog(strLog, true);

                // The album node is looked up here; if it is missing, only its photos are left
                // untouched and the ID is still released.
                NetAlbumObject albumObj = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumNodeByAlbumID(args.m_lAlbumID);
                if (albumObj != null)
                {
                    albumObj.RemoveAllPhoto();
                }
                GetIndexCompleted(args.m_lAlbumID);
                return;
            }

            lock (lockAddPhoto)
            {
                // A node deleted since the request was sent has nothing to merge into. The ID is
                // still released so the pass can end.
                NetAlbumObject albumObj = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumNodeByAlbumID(args.m_lAlbumID);
                if (albumObj == null)
                {
                    GetIndexCompleted(args.m_lAlbumID);
                    string strLog = "Xml AlbumNode not find, ID:  " + args.m_lAlbumID;
                    PhoebeGlobalTrace.WriteMsgLog(strLog, true);
                    return;
                }

                // Photos whose IDs are absent from the server list are removed before any photo is
                // added or positioned.
                DeletePhotoNotExistInServer(photoListResult, albumObj);

                if (string.IsNullOrEmpty(photoListResult.Sort))
                {
                    ProcessNotSortPhoto(photoListResult, albumObj);
                }
                else
                {
                    ProcessSortPhoto(photoListResult, albumObj);
                }

                // Recomputed after the merge, so the count covers both removals and additions.
                NetAlbumDataOperations.ModifyAlbumPhotoCount(args.m_lAlbumID);

                // Only the two taken-time album orders trigger CreateAlbumSort after a merge; any
                // other order leaves the album sort as it is.
                if (SortNetAlbumHelper.m_AlbumSeqType == AlbumSeqType.OriginalTakenTime || SortNetAlbumHelper.m_AlbumSeqType == AlbumSeqType.OriginalTakenTimeReverse)
                {
                    SortNetAlbumHelper.CreateAlbumSort(args.m_lAlbumID);
                }
            }

            // The shown-album check compares the album ID as a string with s_lstPhotosShow.ID and
            // requires the NetAlbum type.
            if (args.m_lAlbumID.ToString() == FManagerDatas.s_lstPhotosShow.ID && FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                //购物车相关
                if (args.m_OperationType == OperationType.BasketUploadPhoto)
                {
                    // Basket-upload copies, sent here by CopyPhotoSuccessProcess, skip the view
                    // refresh and only request local files for the album through
                    // DownloadSFByCopyPhoto.
                    DownloadSFByCopyPhoto(args.m_lAlbumID);
                }
                else
                {
                    if (Application.Current != null)
                    {
                        // The view is cleared and pointed at this album on the dispatcher.
                        // m_ShowNetAlbumOnRightDelegate below is called on the callback thread,
                        // not through the dispatcher.
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, () =>
                        {
                            CommunicationAccessPhoebe.m_ClearPhotoShowDelegate(new DelegateClearPhotoShowArgs(new CleanPhotosShowArgs(false)));
                            FManagerDatas.s_lstPhotosShow.AlbumType = AlbumType.NetAlbum;
                            FManagerDatas.s_lstPhotosShow.ID = args.m_lAlbumID.ToString();
                        });
                    }

                    CommunicationAccessPhoebe.m_ShowNetAlbumOnRightDelegate(args.m_lAlbumID);
                }
            }
            // Released last, after the merge and view work, so a completion triggered here saves
            // the XML after this album's changes.
            GetIndexCompleted(args.m_lAlbumID);
        }

        /// <summary>
        /// The same pruning as DeleteAlbumNotExistInServer, applied to one album's photos. Example:
        /// a local order [3, 4, 6] and server IDs [3, 6] remove photo 4. The list is walked from
        /// its end, as in the album version.
        /// </summary>
        private void DeletePhotoNotExistInServer(GetPhotosListResult photoListResult, NetAlbumObject albumObj)
        {
            List<long> serverAlbumSort = new List<long>();
            for (int i = 0; i < photoListResult.PhotoInfos.Length; i++)
            {
                serverAlbumSort.Add(photoListResult.PhotoInfos[i].Id);
            }

            long photoID = 0l;
            for (int i = albumObj.SortPhotoIDListAttribute.Count - 1; i >= 0; i--)
            {
                photoID = albumObj.SortPhotoIDListAttribute[i];
                if (!serverAlbumSort.Contains(photoID))
                {
                    albumObj.RemoveNetPhotoObject(photoID);
                }
            }

            serverAlbumSort.Clear();
        }

        /// <summary>
        /// Adds photos in server order, each as a new object through AddSinglePhotoInfo.
        /// </summary>
        private void ProcessNotSortPhoto(GetPhotosListResult photoListResult, NetAlbumObject albumObj)
        {
            for (int i = 0; i < photoListResult.PhotoInfos.Length; i++)
            {
                AddSinglePhotoInfo(photoListResult.PhotoInfos[i], albumObj);
            }
        }

        /// <summary>
        /// Photo version of ProcessSortAlbum. A trailing ';' is cut. With equal counts, each photo
        /// is placed at its index and entries that convert to 0 are skipped. With unequal counts,
        /// listed photos are placed first and unlisted ones are added after them. Example: Sort
        /// "8;5;" with photos [5, 8] inserts 8 at 0 and 5 at 1.
        /// </summary>
        private void ProcessSortPhoto(GetPhotosListResult photoListResult, NetAlbumObject albumObj)
        {
            if (photoListResult.Sort[photoListResult.Sort.Length - 1] == ';')
            {
                photoListResult.Sort = photoListResult.Sort.Substring(0, photoListResult.Sort.Length - 1);
            }

            string[] photoIDList = photoListResult.Sort.Split(';');
            if (photoIDList.Length == 0)
            {
                ProcessNotSortPhoto(photoListResult, albumObj);
                return;
            }

            long photoID = 0l;
            if (photoIDList.Length == photoListResult.PhotoInfos.Length)
            {
                for (int i = 0; i < photoIDList.Length; i++)
                {
                    photoID = PhoebeGlobalUtil.StringToLong(photoIDList[i]);

                    if (photoID == 0)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("ProcessSortPhoto photoID is 0", true);
                        continue;
                    }

                    for (int j = 0; j < photoListResult.PhotoInfos.Length; j++)
                    {
                        if (photoListResult.PhotoInfos[j].Id.ToString() == photoIDList[i])
                        {
                            AddSortPhotoInfo(photoListResult.PhotoInfos[j], albumObj);
                            break;
                        }
                    }
                    // The position is recorded even when no photo in the list matched this entry.
                    albumObj.InsertSortPhotoID(photoID, i);
                }
            }
            else
            {
                for (int i = 0; i < photoIDList.Length; i++)
                {
                    photoID = PhoebeGlobalUtil.StringToLong(photoIDList[i]);

                    for (int j = 0; j < photoListResult.PhotoInfos.Length; j++)
                    {
                        if (photoListResult.PhotoInfos[j].Id.ToString() == photoIDList[i])
                        {
                            AddSortPhotoInfo(photoListResult.PhotoInfos[j], albumObj);
                            break;
                        }
                    }
                    albumObj.InsertSortPhotoID(photoID, i);
                }

                // Example: Sort "8" with photos [5, 8] has placed 8 first; here 5 is added without
                // a position through AddSinglePhotoInfo.
                for (int i = 0; i < photoListResult.PhotoInfos.Length; i++)
                {
                    int j = 0;
                    for (; j < photoIDList.Length; j++)
                    {
                        if (photoListResult.PhotoInfos[i].Id.ToString() == photoIDList[j])
                        {
                            break;
                        }
                    }

                    if (j >= photoIDList.Length)
                    {
                        AddSinglePhotoInfo(photoListResult.PhotoInfos[i], albumObj);
                    }
                }

            }
        }

        /// <summary>
        /// Builds a synced photo object from the server fields, strips line breaks from the
        /// description, leaves three string fields empty, and adds the object to the album. Unlike
        /// AddSortPhotoInfo, it does not look for an existing entry first.
        /// </summary>
        private void AddSinglePhotoInfo(PhotoInfo photoInfo, NetAlbumObject albumObj)
        {
            NetPhotoObject photoObj = new NetPhotoObject();
            FManagerDatas.m_NetAlbumXMLManage.SetPhotoAttribute(photoObj, photoInfo.Id, SyncStatesEnum.SYNC_STATE_SYNCED, ReplaceReturnKeySymbol(photoInfo.Desc),
                photoInfo.Ourl, photoInfo.Murl, photoInfo.Surl, string.Empty, string.Empty, string.Empty, photoInfo.Ow, photoInfo.Oh, photoInfo.Turl, photoInfo.Qurl, photoInfo.T);
            albumObj.AddNetPhotoObject(photoObj);
        }

        /// <summary>
        /// Updates a photo already in the album's order list, or adds it if absent. An existing
        /// entry keeps its object and sync state, and ModifyPhotoAttributes only rewrites its
        /// fields. A new entry is created as synced.
        /// </summary>
        private void AddSortPhotoInfo(PhotoInfo photoInfo, NetAlbumObject albumObj)
        {
            long photoID = photoInfo.Id;
            int pos = albumObj.SortPhotoIDListAttribute.IndexOf(photoID);
            NetPhotoObject netPhotoObj = null;
            if (pos == -1)
            {
                netPhotoObj = new NetPhotoObject();
                FManagerDatas.m_NetAlbumXMLManage.SetPhotoAttribute(netPhotoObj, photoInfo.Id, SyncStatesEnum.SYNC_STATE_SYNCED, ReplaceReturnKeySymbol(photoInfo.Desc), photoInfo.Ourl, photoInfo.Murl, photoInfo.Surl, string.Empty, string.Empty, string.Empty,
                    photoInfo.Ow, photoInfo.Oh, photoInfo.Turl, photoInfo.Qurl, photoInfo.T);
                albumObj.AddNetPhotoObject(netPhotoObj);
            }
            else
            {
                netPhotoObj = albumObj.GetNetPhotoObject(photoID);
                if (netPhotoObj == null)
                {
                    netPhotoObj = new NetPhotoObject();
                }
                FManagerDatas.m_NetAlbumXMLManage.ModifyPhotoAttributes(netPhotoObj, ReplaceReturnKeySymbol(photoInfo.Desc), photoInfo.Ourl, photoInfo.Murl, photoInfo.Surl, string.Empty, string.Empty, string.Empty,
                photoInfo.Ow, photoInfo.Oh, photoInfo.Turl, photoInfo.Qurl, photoInfo.T);
            }
        }

        /// <summary>
        /// Releases one pending ID and, when the list first becomes empty in a pass, finishes the
        /// index. Finishing saves the XML, marks the data source complete, raises the completion
        /// delegate on the dispatcher, and starts the recover-transmission job. Example: from
        /// pending [0, 12, 34], releasing 12 leaves [0, 34] and releasing 0 leaves [34]. Releasing
        /// 34 empties the list and finishes the pass; any later call sees m_IsCompleted true and
        /// stops.
        /// </summary>
        private void GetIndexCompleted(long albumID)
        {
            bool bFinish = false;
            lock (lockAlbumsList)
            {
                try
                {
                    // List.Remove returns false when the ID is absent and does not throw. Passing 0,
                    // as the album list's own paths do, removes the list's entry and then only
                    // triggers the empty-list check.
                    m_AlbumsList.Remove(albumID);
                }
                catch (Exception)
                {
                }
                // The decision is taken inside the lock and the work is done outside it, so the
                // save and the delegate calls never run while lockAlbumsList is held.
                if (m_AlbumsList.Count == 0 && false == m_IsCompleted)
                {
                    m_IsCompleted = true;
                    bFinish = true;
                }
            }
            if (bFinish)
            {
                // Saved before the dispatcher work that reports the index as complete is queued.
                NetAlbumDataOperations.SaveNetAlbumXML();
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, () =>
                    {
                        FileManager.UniqueInstance.NetAlbumDataSource.IsIndexCompleted = true;
                        if (m_dGetNetAlbumIndexCompeleted != null)
                        {
                            m_dGetNetAlbumIndexCompeleted(true);
                        }
                    });
                }
                //Process the recover transmission
                CommunicationAccessPhoebe.m_ProcessRecoverTranJob();
            }
        }

        /// <summary>
        /// Strips line breaks from a description: "\r\n" pairs go first, then any lone "\n"; a lone
        /// "\r" stays. Example: "a\r\nb\nc" becomes "abc". Null or empty input returns
        /// string.Empty.
        /// </summary>
        public static string ReplaceReturnKeySymbol(string sOrginDesc)
        {
            if (string.IsNullOrEmpty(sOrginDesc))
                return string.Empty;

            if (sOrginDesc.Contains("\r\n"))
            {
                sOrginDesc = sOrginDesc.Replace("\r\n", "");
            }

            if (sOrginDesc.Contains("\n"))
            {
                sOrginDesc = sOrginDesc.Replace("\n", "");
            }

            return sOrginDesc;
        }

        #endregion

        #region 相册操作相关之NewAlbum

        /// <summary>
        /// 新建网相册
        /// </summary>
        /// <param name="albumName"></param>
        /// <param name="albumDesc"></param>
        /// <param name="albumAuth"></param>
        /// <param name="albumPass"></param>
        public void NewAlbum(string albumName, string albumDesc, int albumAuth, string albumPass)
        {
            // Creates an album on the server. The name, description and auth int travel in
            // NewAlbumArgs so the response can build the local node; the password is sent but not
            // kept in the args. If the encoder returns null, nothing is sent and no error is
            // reported.
            Callback albumAddCallBack = new Callback();
            albumAddCallBack.AddErrorDelegate(new NetCallBackDelegate_Error(AlbumAddErrorCallBack));
            albumAddCallBack.AddResponseDelegate(new NetCallBackDelegate_Response(AlbumAddResponseCallback));
            Guid guid = Guid.NewGuid();
            RequestData albumAddRequestData = ServerAPILib.EncodeAddAlubum(guid, albumAddCallBack, albumName, albumDesc, (AuthType)albumAuth, albumPass, AccountInfo.username, AccountInfo.token);
            if (albumAddRequestData == null)
            {
                return;
            }

            albumAddRequestData.DataRequestToResponse = new NewAlbumArgs(guid, albumName, albumDesc, albumAuth);
            albumAddRequestData.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(albumAddRequestData);
        }

        /// <summary>
        /// Transport errors go to NetAlbumErrorManage with the original args and tag.
        /// </summary>
        private void AlbumAddErrorCallBack(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            NewAlbumArgs args = requestData.DataRequestToResponse as NewAlbumArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("AlbumAddErrorCallBack args is not NewAlbumArgs " + errCode.ToString(), true);
                return;
            }
            NetAlbumErrorManage.CreateNewAlbumErrorByTrans(GID, errCode, args, stag);
        }

        private void AlbumAddResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            AddAlbumResult addAlbumResult = ServerAPILib.DecodeAddAlbum(responseData);
            NewAlbumArgs args = responseData.DataRequestToResponse as NewAlbumArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("AlbumAddResponseCallback args is not NewAlbumArgs " + addAlbumResult.Status, true);
                return;
            }

            // On success, the ID the server returns becomes the node's ID. Any other status goes
            // to the server-error report instead.
            if ((int)ServerAPIStatus.SUCCESS == (int)addAlbumResult.Status)
            {
                AddNetAlbumElement(addAlbumResult.Id, args, GID);
                return;
            }

            NetAlbumErrorManage.CreateNewAlbumErrorByServer(GID, addAlbumResult.Status, args, stag);
        }

        /// <summary>
        /// Adds the new album node locally without waiting for an index pass. The node gets zero
        /// photos, no cover URL, the current time from GetTimeToLong, 0 for the following field,
        /// and SYNCING_NET_TO_LOCAL as its state. If a scroll delegate is assigned, it then runs
        /// asynchronously on the dispatcher.
        /// </summary>
        public void AddNetAlbumElement(long albumID, NewAlbumArgs args, Guid GID)
        {
            NetAlbumDataOperations.AddNetAlbumNode(albumID, args.m_sAlbumName, args.m_sDesc, args.m_Auth, 0, string.Empty,
                PhoebeGlobalUtil.GetTimeToLong(), 0l, (int)SyncStatesEnum.SYNC_STATE_SYNCING_NET_TO_LOCAL);

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new ThreadStart(() =>
                    {
                        if (CommunicationAccessPhoebe.m_SetScrollViewByCreateAlbumDelegate != null)
                        {
                            CommunicationAccessPhoebe.m_SetScrollViewByCreateAlbumDelegate();
                        }
                    }));
            }
        }

        #endregion

        #region 相册操作相关之DeleteAlbum

        /// <summary>
        /// 删除网相册
        /// </summary>
        /// <param name="albumID"></param>
        public void DeleteAlbum(long albumID, string sTag)
        {
            // Overload without the folder flag: the args carry SYNC_STATE_SYNCED and "false",
            // which sends the success path to DeleteAlbumProcessNotSyn. DeleteAlbumToFileManage
            // reads the sTag string back later.
            Guid guid = Guid.NewGuid();
            Callback callback = new Callback();
            callback.AddErrorDelegate(new NetCallBackDelegate_Error(AlbumDelErrCallback));
            callback.AddResponseDelegate(new NetCallBackDelegate_Response(AlbumDelResponseCallback));
            RequestData request = ServerAPILib.EncodeDeleteAlubum(guid, callback, albumID, AccountInfo.username, AccountInfo.token);
            if (request == null)
            {
                return;
            }
            request.ResponseUsingFile = false;
            request.DataRequestToResponse = new DeleteAlbumArgs(guid, SyncStatesEnum.SYNC_STATE_SYNCED, "false", albumID, sTag);
            ThreadsManager.ThreadsManager.OtherAPI(request);
        }

        /// <summary>
        /// 删除网相册
        /// </summary>
        /// <param name="albumID"></param>
        /// <param name="IsDeleteSynFolder">"true/false"</param>
        /// <param name="sTag"></param>
        public void DeleteAlbum(long albumID, string IsDeleteSynFolder, string sTag)
        {
            // Overload for albums linked to a local folder. SYNCING_NET_TO_LOCAL selects
            // DeleteAlbumProcessSyn, and IsDeleteSynFolder ("true" or "false", any case) decides
            // whether that folder is removed.
            Guid guid = Guid.NewGuid();
            Callback callback = new Callback();
            callback.AddErrorDelegate(new NetCallBackDelegate_Error(AlbumDelErrCallback));
            callback.AddResponseDelegate(new NetCallBackDelegate_Response(AlbumDelResponseCallback));
            RequestData request = ServerAPILib.EncodeDeleteAlubum(guid, callback, albumID, AccountInfo.username, AccountInfo.token);
            if (request == null)
            {
                return;
            }
            request.ResponseUsingFile = false;
            request.DataRequestToResponse = new DeleteAlbumArgs(guid, SyncStatesEnum.SYNC_STATE_SYNCING_NET_TO_LOCAL, IsDeleteSynFolder, albumID, sTag);
            ThreadsManager.ThreadsManager.OtherAPI(request);
        }

        public void AlbumDelErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            DeleteAlbumArgs args = requestData.DataRequestToResponse as DeleteAlbumArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("AlbumDelErrCallback args is not DeleteAlbumArgs " + errCode.ToString(), true);
                return;
            }
            NetAlbumErrorManage.DeleteAlbumErrorByTrans(GID, errCode, args);
        }

        public void AlbumDelResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            DeleteAlbumResult deleteAlbumResult = ServerAPILib.DecodeDeleteAlbum(responseData);
            DeleteAlbumArgs args = responseData.DataRequestToResponse as DeleteAlbumArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("AlbumDelResponseCallback args is not DeleteAlbumArgs " + deleteAlbumResult.Status, true);
                return;
            }

            // After the local removal, the space figures are requested again.
            if ((int)ServerAPIStatus.SUCCESS == (int)deleteAlbumResult.Status)
            {
                DeleteAlbumToFileManage(args, GID);
                GetUserSpace();
            }
            else
            {
                NetAlbumErrorManage.DeleteAlbumErrorByServer(GID, deleteAlbumResult.Status, args);
            }
        }

        /// <summary>
        /// Removes the album from the local model, clears the photo view asynchronously if it was
        /// showing that album, then handles the tag. The try around the view check also covers
        /// StringToLong and the clear delegate.
        /// </summary>
        private void DeleteAlbumToFileManage(DeleteAlbumArgs args, Guid GID)
        {
            DeleteAlbumProcess(args);

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    try
                    {
                        if (args.m_lAlbumID == PhoebeGlobalUtil.StringToLong(FManagerDatas.s_lstPhotosShow.ID))
                        {
                            CommunicationAccessPhoebe.m_ClearPhotoShowDelegate(new DelegateClearPhotoShowArgs(new CleanPhotosShowArgs(false)));
                        }
                    }
                    catch (Exception) { }
                }));
            }

            // The tag format is "end;N". When the first part is exactly "end", N is passed as an
            // int to m_NetAlbumIndexDelegate. Example: "end;3" passes 3; any other first part does
            // nothing.
            if (!string.IsNullOrEmpty(args.m_sTag))
            {
                string[] deleteTag = args.m_sTag.Split(';');
                if (!string.IsNullOrEmpty(deleteTag[0]) && deleteTag[0] == "end")
                {
                    CommunicationAccessPhoebe.m_NetAlbumIndexDelegate(PhoebeGlobalUtil.StringToInt(deleteTag[1]));
                }
            }
        }

        /// <summary>
        /// The state stored in the args, not the album's current state, picks the branch; the two
        /// DeleteAlbum overloads set it.
        /// </summary>
        private void DeleteAlbumProcess(DeleteAlbumArgs args)
        {
            if ((int)SyncStatesEnum.SYNC_STATE_SYNCING_NET_TO_LOCAL == (int)args.m_SynState)
            {
                DeleteAlbumProcessSyn(args);
            }
            else
            {
                DeleteAlbumProcessNotSyn(args);
            }
        }

        /// <summary>
        /// With the flag "true", the linked local folder, if there is one, is unlinked and removed
        /// from the model. Otherwise the folder and its files are only marked synced. The album
        /// node is deleted in both cases.
        /// </summary>
        private void DeleteAlbumProcessSyn(DeleteAlbumArgs args)
        {
            string strSynLocalGuid = NetAlbumDataOperations.GetNetAlbumNodeAttribute(args.m_lAlbumID, XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute);
            if (args.m_bIsDeleteSynFolder.ToLower() == "true")
            {
                if (!string.IsNullOrEmpty(strSynLocalGuid))
                {
                    LocalFolderDataOperations.ModifyFolderNoderSynInfo(strSynLocalGuid, 0, SyncStatesEnum.SYNC_STATE_SYNCED, true);
                    LocalFolderDataOperations.RemoveLocalFolder(strSynLocalGuid);
                }
            }
            else
            {
                LocalFolderDataOperations.ModifyFolderAndAllFileSyn(strSynLocalGuid.ToString(), true, (int)SyncStatesEnum.SYNC_STATE_SYNCED);
            }
            NetAlbumDataOperations.DeleteAlbumNode(args.m_lAlbumID);
        }

        /// <summary>
        /// Unlinks the album's local folder if it has one, marking the folder and its files synced,
        /// then deletes the album node.
        /// </summary>
        private void DeleteAlbumProcessNotSyn(DeleteAlbumArgs args)
        {
            string strSynLocalGuid = NetAlbumDataOperations.GetNetAlbumNodeAttribute(args.m_lAlbumID, XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute);
            if (!string.IsNullOrEmpty(strSynLocalGuid))
            {
                LocalFolderDataOperations.ModifyFolderAndAllFileSyn(strSynLocalGuid, true, (int)SyncStatesEnum.SYNC_STATE_SYNCED);
                LocalFolderDataOperations.ModifyFolderNoderSynInfo(strSynLocalGuid, 0, SyncStatesEnum.SYNC_STATE_SYNCED, true);
            }
            NetAlbumDataOperations.DeleteAlbumNode(args.m_lAlbumID);
        }

        #endregion

        #region 相册操作相关之ModifyNetAlbum

        public void ModifyAlbumErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            ModifyAlbumArgs args = requestData.DataRequestToResponse as ModifyAlbumArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("ModifyAlbumErrCallback args is not ModifyAlbumArgs" + errCode.ToString(), true);
                return;
            }

            // The callback tag picks the error report. The name tag has no error branch here or in
            // the response handler, so failed name-only edits report nothing.
            if (stag == "all")
            {
                NetAlbumErrorManage.ModifyAlbumPropertyErrorByTrans(GID, errCode, args);
            }
            else if (stag == "desc")
            {
                NetAlbumErrorManage.ModifyAlbumDescErrorByTrans(GID, errCode, args);
            }
            else if (stag == "auth")
            {
                NetAlbumErrorManage.ModifyAlbumAuthErrorByTrans(GID, errCode, args);
            }
        }

        /// <summary>
        /// Success handlers run asynchronously on the dispatcher, chosen by the callback tag that
        /// the public Modify methods set: "all", "desc", "auth" or "name". Any other tag does
        /// nothing.
        /// </summary>
        public void ModifyAlbumResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            ModifyAlbumPropertiesResult modyfyAlbumResult = ServerAPILib.DecodeModifyAlbumProperties(responseData);
            ModifyAlbumArgs args = responseData.DataRequestToResponse as ModifyAlbumArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("ModifyAlbumResponseCallback args is not ModifyAlbumArgs " + modyfyAlbumResult.Status, true);
                return;
            }

            if ((int)ServerAPIStatus.SUCCESS == (int)modyfyAlbumResult.Status)
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        new ThreadStart(() =>
                            {
                                if (stag == "all")
                                {
                                    ModifyAlbumProperty(args, GID);
                                }
                                else if (stag == "desc")
                                {
                                    ModifyAlbumDescProperty(args, GID);
                                }
                                else if (stag == "auth")
                                {
                                    ModifyAlbumAuthProperty(args, GID);
                                }
                                else if (stag == "name")
                                {
                                    ModifyAlbumNameProperty(args, GID);
                                }
                            }));
                }
            }
            else
            {
                // Server failures are reported per tag, matching the transport-error routing in
                // ModifyAlbumErrCallback.
                if (stag == "all")
                {
                    NetAlbumErrorManage.ModifyAlbumPropertyErrorByServer(GID, modyfyAlbumResult.Status, args);
                }
                else if (stag == "desc")
                {
                    NetAlbumErrorManage.ModifyAlbumDescErrorByServer(GID, modyfyAlbumResult.Status, args);
                }
                else if (stag == "auth")
                {
                    NetAlbumErrorManage.ModifyAlbumAuthErrorByServer(GID, modyfyAlbumResult.Status, args);
                }
            }
        }

        //第一个接口，修改网相册名称
        public void ModifyAlbumName(long albumID, string albumName)
        {
            // Name-only edit: the other fields hold placeholders (empty strings and auth -1), and
            // EditType.EDIT_NAME is passed to the encoder with them.
            Callback callback = new Callback();
            callback.m_sTag = "name";
            callback.AddErrorDelegate(new NetCallBackDelegate_Error(ModifyAlbumErrCallback));
            callback.AddResponseDelegate(new NetCallBackDelegate_Response(ModifyAlbumResponseCallback));

            ModifyAlbumArgs args = new ModifyAlbumArgs(Guid.NewGuid());
            args.m_AlbumID = albumID;
            args.m_sAlbumName = albumName;
            args.m_sAlbumDesc = string.Empty;
            args.m_iAuth = -1;
            args.m_sPassword = string.Empty;
            ModfiyAlbum(EditType.EDIT_NAME, args, callback);
        }

        //第二个接口，修改网相册所有属性
        public void ModifyNetAlbum(long albumID, string m_sNewAlbumName, string m_sNewAlbumDesc, int m_iNewAlbumAuth, string netAlbumAccessPass)
        {
            // Full edit with tag "all": every field comes from the caller, including the access
            // password.
            Callback callback = new Callback();
            callback.m_sTag = "all";
            callback.AddResponseDelegate(new NetCallBackDelegate_Response(ModifyAlbumResponseCallback));
            callback.AddErrorDelegate(new NetCallBackDelegate_Error(ModifyAlbumErrCallback));

            ModifyAlbumArgs args = new ModifyAlbumArgs(Guid.NewGuid());
            args.m_AlbumID = albumID;
            args.m_sAlbumName = m_sNewAlbumName;
            args.m_sAlbumDesc = m_sNewAlbumDesc;
            args.m_iAuth = m_iNewAlbumAuth;
            args.m_sPassword = netAlbumAccessPass;
            ModfiyAlbum(EditType.EDIT_ALL, args, callback);
        }

        /// <summary>
        /// Shared sender for the four edit kinds. The args object itself is attached to the
        /// request, so the callbacks get back exactly the values that were sent, including the
        /// album ID. A null encoder result drops the edit without a report.
        /// </summary>
        public void ModfiyAlbum(EditType edittype, ModifyAlbumArgs args, Callback modifyAlbumCallBack)
        {
            RequestData request = ServerAPILib.EncodeModifyAlbumProperties(args.m_Guid, modifyAlbumCallBack, edittype, args.m_lCoverID, args.m_AlbumID, args.m_sAlbumName, args.m_sAlbumDesc, (AuthType)args.m_iAuth, args.m_sPassword, AccountInfo.username, AccountInfo.token);
            if (request == null)
            {
                return;
            }

            request.ResponseUsingFile = false;
            request.DataRequestToResponse = args;
            ThreadsManager.ThreadsManager.OtherAPI(request);
        }

        //第三个接口，修改网相册描述
        public void ModifyAlbumDesc(long albumID, string Desc, ModifyAlbumDescEnum modifyEnum)
        {
            // Description-only edit with tag "desc". modifyEnum is stored in the args along with
            // the new text.
            Callback callback = new Callback();
            callback.m_sTag = "desc";
            callback.AddErrorDelegate(new NetCallBackDelegate_Error(ModifyAlbumErrCallback));
            callback.AddResponseDelegate(new NetCallBackDelegate_Response(ModifyAlbumResponseCallback));

            ModifyAlbumArgs args = new ModifyAlbumArgs(Guid.NewGuid());
            args.m_AlbumID = albumID;
            args.m_sAlbumName = string.Empty;
            args.m_sAlbumDesc = Desc;
            args.m_iAuth = -1;
            args.m_sPassword = string.Empty;
            args.m_ModifyAlbumDescEnum = modifyEnum;
            ModfiyAlbum(EditType.EDIT_DESC, args, callback);
        }

        //第四个接口，修改网相册权限
        public void ModifyAlbumAuth(long albumID, int auth, string pass)
        {
            // Auth-only edit with tag "auth"; the password is sent along with the new auth value.
            Callback callback = new Callback();
            callback.m_sTag = "auth";
            callback.AddErrorDelegate(new NetCallBackDelegate_Error(ModifyAlbumErrCallback));
            callback.AddResponseDelegate(new NetCallBackDelegate_Response(ModifyAlbumResponseCallback));

            ModifyAlbumArgs args = new ModifyAlbumArgs(Guid.NewGuid());
            args.m_AlbumID = albumID;
            args.m_sAlbumName = string.Empty;
            args.m_sAlbumDesc = string.Empty;
            args.m_iAuth = auth;
            args.m_sPassword = pass;
            ModfiyAlbum(EditType.EDIT_AUTH, args, callback);
        }

        /// <summary>
        /// Runs on the dispatcher from ModifyAlbumResponseCallback. Writes the name, description
        /// and auth to the node. If the edited album is the selected one, the description and title
        /// are refreshed. The description is also copied to a linked local folder.
        /// </summary>
        private void ModifyAlbumProperty(ModifyAlbumArgs args, Guid GID)
        {
            NetAlbumDataOperations.ModifyAlbumNodeProperty(args.m_AlbumID, args.m_sAlbumName, args.m_sAlbumDesc, args.m_iAuth);
            if (args.m_AlbumID == PhoebeGlobalValue.g_NetAlbumID && Application.Current != null)
            {
                // Dispatcher.Invoke returns only after the delegate has run, so both UI delegates
                // finish before the local folder is updated.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    CommunicationAccessPhoebe.m_ShowAlbumDescriptionDelegate(new ShowAlbumDescArgs(args.m_sAlbumDesc));
                    CommunicationAccessPhoebe.m_SelectedCollectionNameDelegate(new SelectedCollectionNameArgs(args.m_sAlbumName));
                }));
            }

            ModifyAlbumDescToSynObject(args.m_AlbumID, args.m_sAlbumDesc);
        }

        /// <summary>
        /// Copies a description to the local folder that the album syncs to. Nothing happens unless
        /// NetAlbumSynToWhichAlbum reports LOCAL and returns a non-empty folder GUID.
        /// </summary>
        public void ModifyAlbumDescToSynObject(long albumID, string desc)
        {
            string sNetSameLocalGuid = string.Empty;
            SyncStatesEnum state = SyncStatesEnum.SYNC_STATE_SYNCED;
            NetSynTo netSynAlbmState = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(albumID, out sNetSameLocalGuid, out state);
            if (netSynAlbmState == NetSynTo.LOCAL && !string.IsNullOrEmpty(sNetSameLocalGuid))
            {
                LocalFolderDataOperations.ModifyFolderNodeAttribute(sNetSameLocalGuid, XmlConstStringDefine.sLocal_FolderElement_DescAttribute, desc);
            }
        }

        private void ModifyAlbumAuthProperty(ModifyAlbumArgs args, Guid GID)
        {
            NetAlbumDataOperations.ModifyAlbumAuth(args.m_AlbumID, args.m_iAuth);
        }

        /// <summary>
        /// Stores the description and copies it to a linked local folder. The description panel is
        /// updated asynchronously, and only when this album is the selected one.
        /// </summary>
        private void ModifyAlbumDescProperty(ModifyAlbumArgs args, Guid GID)
        {
            NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(args.m_AlbumID, XmlConstStringDefine.sNet_AlbumElement_DescAttribute, args.m_sAlbumDesc);
            ModifyAlbumDescToSynObject(args.m_AlbumID, args.m_sAlbumDesc);
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    if (args.m_AlbumID == PhoebeGlobalValue.g_NetAlbumID)
                    {
                        CommunicationAccessPhoebe.m_ShowAlbumDescriptionDelegate(new ShowAlbumDescArgs(args.m_sAlbumDesc));
                    }
                }));
            }
        }

        /// <summary>
        /// A name edit updates only the node's name attribute; no UI delegate is raised here.
        /// </summary>
        private void ModifyAlbumNameProperty(ModifyAlbumArgs args, Guid GID)
        {
            NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(args.m_AlbumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute, args.m_sAlbumName);
        }
        #endregion

        #region 相册操作相关之MovePhoto

        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="albumIDSrc"></param>
        /// <param name="albumIDDst"></param>
        /// <param name="photoList"></param>
        public void MovePhoto(OperationType operationType, long albumIDSrc, long albumIDDst, ArrayList photoList)
        {
            // Joins the photo IDs into a ';'-separated string for the server and keeps them as
            // longs in the args. Example: [5, 8] builds "5;8;", and the trailing ';' is cut to
            // give "5;8". An empty list sends nothing.
            Callback moveCallback = new Callback();
            moveCallback.AddErrorDelegate(new NetCallBackDelegate_Error(MovePhotoErrCallback));
            moveCallback.AddResponseDelegate(new NetCallBackDelegate_Response(MovePhotoResponseCallback));
            
            MovePhotoArgs args = new MovePhotoArgs(Guid.NewGuid(), operationType, albumIDSrc, albumIDDst);
            string photoIDString = string.Empty;
            foreach (long id in photoList)
            {
                args.m_PhotoIDList.Add(id);
                photoIDString = photoIDString + id.ToString() + ";";
            }

            if (!string.IsNullOrEmpty(photoIDString))
            {
                photoIDString = photoIDString.Substring(0, photoIDString.Length - 1);
                Guid guid = Guid.NewGuid();
                RequestData movePhotoRequest = ServerAPILib.EncodeMovePhoto(guid, moveCallback, albumIDSrc, albumIDDst, photoIDString, AccountInfo.username, AccountInfo.token);
                if (movePhotoRequest == null)
                {
                    return;
                }
                movePhotoRequest.ResponseUsingFile = false;
                movePhotoRequest.DataRequestToResponse = args;
                ThreadsManager.ThreadsManager.OtherAPI(movePhotoRequest);
            }
        }

        public void MovePhotoErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            MovePhotoArgs args = requestData.DataRequestToResponse as MovePhotoArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("MovePhotoErrCallback args is not MovePhotoArgs" + errCode.ToString(), true);
                return;
            }
            NetAlbumErrorManage.MovePhotoErrorByTrans(GID, errCode, args);
        }

        public void MovePhotoResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            MovePhotosResult movePhotoResult = ServerAPILib.DecodeMovePhoto(responseData);
            MovePhotoArgs args = responseData.DataRequestToResponse as MovePhotoArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("MovePhotoResponseCallback args is not MovePhotoArgs" + movePhotoResult.Status, true);
                return;
            }

            // On success, the source ID the server returns is used to focus the album list if the
            // source album is now empty.
            if ((int)ServerAPIStatus.SUCCESS == (int)movePhotoResult.Status)
            {
                MovePhotoSuccessProcess(movePhotoResult.SrcAlbum, movePhotoResult.DesAlbum, args, GID);
                NetAlbumListBoxGetFocus(PhoebeGlobalUtil.StringToLong(movePhotoResult.SrcAlbum));
            }
            else
            {
                NetAlbumErrorManage.MovePhotoErrorByServer(GID, movePhotoResult.Status, args);
            }
        }

        /// <summary>
        /// Only RightMoveToAlbum changes the local model. The photos move between album nodes, and
        /// sync state is maintained for both albums and their linked folders. Counts are
        /// recomputed, and the moved photos leave the photo view. Covers are checked for every
        /// operation type.
        /// </summary>
        private void MovePhotoSuccessProcess(string albumIDSrc, string albumIDDst, MovePhotoArgs args, Guid GID)
        {
            if (args.m_OperationType == OperationType.RightMoveToAlbum)
            {
                NetAlbumDataOperations.MovePhoto(args.m_lSrcAlbumID, args.m_lDstAlbumID, args.m_PhotoIDList);

                // Sync-state maintenance is handed to BeginSynMaintain as a delegate. The source
                // and destination IDs here come from the server's response strings.
                CommunicationUtil.BeginSynMaintain(() =>
                        {
                            NetAlbumDataOperations.MaintainNetAlbumSynState(PhoebeGlobalUtil.StringToLong(albumIDSrc));
                            NetAlbumDataOperations.MaintainNetAlbumSynState(PhoebeGlobalUtil.StringToLong(albumIDDst));
                        });

                MaintainNetAlbumSynToObject(args.m_lSrcAlbumID);
                MaintainNetAlbumSynToObject(args.m_lDstAlbumID);

                NetAlbumDataOperations.ModifyAlbumPhotoCount(args.m_lSrcAlbumID);
                NetAlbumDataOperations.ModifyAlbumPhotoCount(args.m_lDstAlbumID);

                for (int i = args.m_PhotoIDList.Count - 1; i >= 0; i--)
                {
                    if (Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, () =>
                        {
                            FManagerDatas.s_lstPhotosShow.DeletePhotoByPhotoID(args.m_PhotoIDList[i].ToString());
                        });
                    }
                }
            }

            // The order of the two cover checks depends on the counts: the destination is checked
            // first when the source has at least as many photos. Example: source 10 and
            // destination 3 check the destination first; source 2 and destination 5 check the
            // source first.
            if (NetAlbumDataOperations.GetAlbumPhotoCount(args.m_lSrcAlbumID) >= NetAlbumDataOperations.GetAlbumPhotoCount(args.m_lDstAlbumID))
            {
                AutoUpdateDestAlbumCover(args.m_lDstAlbumID);
                AutoUpdateSourceAlbumCover(args.m_lSrcAlbumID);
            }
            else
            {
                AutoUpdateSourceAlbumCover(args.m_lSrcAlbumID);
                AutoUpdateDestAlbumCover(args.m_lDstAlbumID);
            }
        }
        #endregion

        #region 相册操作相关之CopyPhoto

        /// <summary>
        /// Copies photos between albums. A trailing ';' is cut from the ID list, and a null or
        /// empty list sends nothing. tag is kept as m_sOperationEnd, which CopyPhotoSuccessProcess
        /// compares with "end".
        /// </summary>
        public void CopyPhoto(OperationType operationType, long albumIDSrc, long albumIDDst, string photoList, string tag)
        {
            Callback copyCallback = new Callback();
            copyCallback.AddResponseDelegate(new NetCallBackDelegate_Response(PhotoCopyResponseCallback));
            copyCallback.AddErrorDelegate(new NetCallBackDelegate_Error(PhotoCopyErrCallback));

            if (!string.IsNullOrEmpty(photoList))
            {
                if (photoList[photoList.Length - 1] == ';')
                {
                    photoList = photoList.Substring(0, photoList.Length - 1);
                }

                Guid guid = Guid.NewGuid();
                CopyPhotoArgs args = new CopyPhotoArgs(guid, operationType, albumIDSrc, albumIDDst);

                args.m_sOperationEnd = tag;
                RequestData copyPhotoRequest = ServerAPILib.EncodeCopyPhoto(guid, copyCallback, albumIDSrc, albumIDDst, photoList.ToString(), AccountInfo.username, AccountInfo.token);
                if (copyPhotoRequest == null)
                {
                    return;
                }

                copyPhotoRequest.ResponseUsingFile = false;
                copyPhotoRequest.DataRequestToResponse = args;
                ThreadsManager.ThreadsManager.OtherAPI(copyPhotoRequest);
            }
        }

        public void PhotoCopyErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            CopyPhotoArgs args = requestData.DataRequestToResponse as CopyPhotoArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("PhotoCopyErrCallback args is not CopyPhotoArgs" + errCode.ToString(), true);
                return;
            }

            NetAlbumErrorManage.CopyPhotoErrorByTrans(GID, errCode, args);
        }

        public void PhotoCopyResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            CopyPhotosResult copyPhotoResult = ServerAPILib.DecodeCopyPhoto(responseData);
            CopyPhotoArgs args = responseData.DataRequestToResponse as CopyPhotoArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("PhotoCopyResponseCallback args is not CopyPhotoArgs" + copyPhotoResult.Status, true);
                return;
            }

            if ((int)ServerAPIStatus.SUCCESS == (int)copyPhotoResult.Status)
            {
                // After the success work, the space figures are requested again.
                CopyPhotoSuccessProcess(copyPhotoResult, args, GID);
                GetUserSpace();
            }
            else
            {
                NetAlbumErrorManage.CopyPhotoErrorByServer(GID, copyPhotoResult.Status, args);
            }
        }

        /// <summary>
        /// Reloads the destination's photo list through GetPhotoList, using the script URL from the
        /// copy result. Basket uploads reload only on the copy tagged "end" and mark it
        /// BasketUploadPhoto, so GetPhotoListProcess requests local files instead of refreshing the
        /// view. Every other copy always reloads. If the destination syncs to a local folder, both
        /// sides are set to SYNCING_LOCAL_TO_NET, and then the destination cover is checked.
        /// </summary>
        private void CopyPhotoSuccessProcess(CopyPhotosResult copyPhotoResult, CopyPhotoArgs args, Guid GID)
        {
            if (args.m_OperationType == OperationType.BasketUploadPhoto)
            {
                if (!string.IsNullOrEmpty(args.m_sOperationEnd) && args.m_sOperationEnd == "end")
                {
                    string photoJSURL = copyPhotoResult.PhotoJsURL;

                    GetPhotoList(photoJSURL, PhoebeGlobalUtil.StringToLong(copyPhotoResult.DesAlbum), OperationType.BasketUploadPhoto);
                }
            }
            else
            {
                string photoJSURL = copyPhotoResult.PhotoJsURL;

                GetPhotoList(photoJSURL, PhoebeGlobalUtil.StringToLong(copyPhotoResult.DesAlbum), OperationType.None);
            }

            string sNetSameLocalGuid = string.Empty;
            SyncStatesEnum state = SyncStatesEnum.SYNC_STATE_SYNCED;
            long albumID = PhoebeGlobalUtil.StringToLong(copyPhotoResult.DesAlbum);
            NetSynTo netToLocal = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(albumID, out sNetSameLocalGuid, out state);
            if (netToLocal == NetSynTo.LOCAL)
            {
                NetAlbumDataOperations.ModifyAlbumSynState(albumID, SyncStatesEnum.SYNC_STATE_SYNCING_LOCAL_TO_NET);
                LocalFolderDataOperations.ModifyFolderNoderSynInfo(sNetSameLocalGuid, albumID, SyncStatesEnum.SYNC_STATE_SYNCING_LOCAL_TO_NET, false);
            }

            // The cover check does not wait for the photo-list answer queued above.
            AutoUpdateDestAlbumCover(albumID);
        }
        #endregion

        #region 相册操作相关之UpdateAlbumCover

        /// <summary>
        /// Sets the cover of the selected album, PhoebeGlobalValue.g_NetAlbumID, to one photo.
        /// Unlike the two-argument overload, both error and response handlers are attached, so
        /// failures are reported.
        /// </summary>
        public void UpdateAlbumCover(string photoID)
        {
            Guid guid = Guid.NewGuid();
            Callback callback = new Callback();
            callback.AddErrorDelegate(new NetCallBackDelegate_Error(UpdateAlbumCoverErrCallback));
            callback.AddResponseDelegate(new NetCallBackDelegate_Response(UpdateAlbumCoverResponseCallback));
            string strUsername = AccountInfo.username;
            string strAlbumID = PhoebeGlobalValue.g_NetAlbumID.ToString();
            string strToken = AccountInfo.token;
            RequestData request = ServerAPILib.EncodeUpdateAlbumCover(guid, callback, strUsername, strAlbumID, photoID, strToken);
            request.DataRequestToResponse = new UpdateCoverArgs(guid, strAlbumID, photoID);
            ThreadsManager.ThreadsManager.OtherAPI(request);
        }

        /// <summary>
        /// Cover update used by the automatic checks. An empty photo ID clears the stored cover
        /// path locally without a server call. Otherwise only a response handler is attached, so no
        /// handler in this class sees a transport error.
        /// </summary>
        public void UpdateAlbumCover(string photoID, string albumID)
        {
            if (photoID == string.Empty)
            {
                NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(PhoebeGlobalUtil.StringToLong(albumID), XmlConstStringDefine.sNet_AlbumElement_ColverImageLocalPathAttribute, "");
                return;
            }

            Guid guid = Guid.NewGuid();
            Callback callback = new Callback();
            callback.AddResponseDelegate(new NetCallBackDelegate_Response(AutoUpdateAlbumCoverResponseCallback));
            string strUsername = AccountInfo.username;
            string strToken = AccountInfo.token;

            RequestData request = ServerAPILib.EncodeUpdateAlbumCover(guid, callback, strUsername, albumID, photoID, strToken);
            request.DataRequestToResponse = new UpdateCoverArgs(guid, albumID.ToString(), photoID.ToString());
            ThreadsManager.ThreadsManager.OtherAPI(request);
        }

        /// <summary>
        /// Cover check after photos leave an album. An empty album, or one without path info, has
        /// its cover path cleared. If the stored cover path matches the M, O or S path of none of
        /// the album's photos, the first photo ID from GetPhotoNodeAttributesByAlbumID becomes the
        /// cover. A matching path leaves the cover as it is.
        /// </summary>
        public void AutoUpdateSourceAlbumCover(long albumID)
        {
            if (NetAlbumDataOperations.GetAlbumPhotoCount(albumID) == 0)
            {
                UpdateAlbumCover(string.Empty, albumID.ToString());
                return;
            }

            ArrayList list = NetAlbumDataOperations.GetPhotoNodeAttributesByAlbumID(albumID, XmlConstStringDefine.sNet_PhotoElement_PhotoIDAttribute);
            bool b = true;
            string coverLocalPath = NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_ColverImageLocalPathAttribute);
            List<PhotoPathObject> photoPathArray = NetAlbumDataOperations.GetAllPhotoPathInfo(albumID);
            if (photoPathArray == null)
            {
                UpdateAlbumCover(string.Empty, albumID.ToString());
                return;
            }
            foreach (PhotoPathObject obj in photoPathArray)
            {
                if (coverLocalPath == obj.MFPath || coverLocalPath == obj.OFPath || coverLocalPath == obj.SFPath)
                {
                    b = false;
                    break;
                }
            }

            if (b)
            {
                UpdateAlbumCover(list[0].ToString(), albumID.ToString());
            }
        }

        /// <summary>
        /// Cover check after photos arrive. It differs from the source version in one case: an
        /// empty stored path gets the first photo ID at once. Otherwise a stored path that matches
        /// no photo's M, O or S path is replaced by the first photo.
        /// </summary>
        public void AutoUpdateDestAlbumCover(long albumID)
        {
            if (NetAlbumDataOperations.GetAlbumPhotoCount(albumID) == 0)
            {
                UpdateAlbumCover(string.Empty, albumID.ToString());
                return;
            }

            ArrayList list = NetAlbumDataOperations.GetPhotoNodeAttributesByAlbumID(albumID, XmlConstStringDefine.sNet_PhotoElement_PhotoIDAttribute);
            string coverLocalPath = NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_ColverImageLocalPathAttribute);
            if (coverLocalPath == string.Empty)
            {
                UpdateAlbumCover(list[0].ToString(), albumID.ToString());
                return;
            }
            bool b = false;
            List<PhotoPathObject> photoPathArray = NetAlbumDataOperations.GetAllPhotoPathInfo(albumID);
            if (photoPathArray == null)
            {
                UpdateAlbumCover(string.Empty, albumID.ToString());
                return;
            }
            foreach (PhotoPathObject obj in photoPathArray)
            {
                if (coverLocalPath == obj.MFPath || coverLocalPath == obj.OFPath || coverLocalPath == obj.SFPath)
                {
                    b = true;
                    break;
                }
            }

            if (!b)
            {
                UpdateAlbumCover(list[0].ToString(), albumID.ToString());
            }
        }

        public void UpdateAlbumCoverErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            UpdateCoverArgs args = requestData.DataRequestToResponse as UpdateCoverArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("UpdateAlbumCoverErrCallback args is not UpdateCoverArgs" + errCode.ToString(), true);
                return;
            }
            NetAlbumErrorManage.UpdateCoverErrorByTrans(GID, errCode, args);
        }

        /// <summary>
        /// On success, the album's local cover path comes from the photo's cached files: the S
        /// cache first, then M, then O. Example: an empty S and a set M give the M path. If all
        /// three are empty, the stored cover path is left unchanged.
        /// </summary>
        public void UpdateAlbumCoverResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            ServerAPIStatus result = ServerAPILib.DecodeUpdateAlbumCover(responseData);
            UpdateCoverArgs args = responseData.DataRequestToResponse as UpdateCoverArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("UpdateAlbumCoverResponseCallback args is not UpdateCoverArgs" + result.ToString(), true);
                return;
            }

            if ((int)ServerAPIStatus.SUCCESS == (int)result)
            {
                string coverImagePath = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(PhoebeGlobalUtil.StringToLong(args.m_sPhotoID), XmlConstStringDefine.sNet_PhotoElement_SFCACHEAttribute);
                if (coverImagePath == string.Empty)
                {
                    coverImagePath = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(PhoebeGlobalUtil.StringToLong(args.m_sPhotoID), XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute);
                    if (coverImagePath == string.Empty)
                    {
                        coverImagePath = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(PhoebeGlobalUtil.StringToLong(args.m_sPhotoID), XmlConstStringDefine.sNet_PhotoElement_OFCACHEAttribute);
                    }
                }

                if (!string.IsNullOrEmpty(coverImagePath))
                {
                    NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(PhoebeGlobalUtil.StringToLong(args.m_sAlbumID), XmlConstStringDefine.sNet_AlbumElement_ColverImageLocalPathAttribute, coverImagePath);
                }
            }
            else
            {
                NetAlbumErrorManage.UpdateCoverErrorByServer(GID, result, args);
            }
        }

        /// <summary>
        /// Same success handling as UpdateAlbumCoverResponseCallback; a failed status is not
        /// reported here.
        /// </summary>
        public void AutoUpdateAlbumCoverResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            ServerAPIStatus result = ServerAPILib.DecodeUpdateAlbumCover(responseData);
            UpdateCoverArgs args = responseData.DataRequestToResponse as UpdateCoverArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("AutoUpdateAlbumCoverResponseCallback args is not UpdateCoverArgs" + result.ToString(), true);
                return;
            }

            if ((int)ServerAPIStatus.SUCCESS == (int)result)
            {
                string coverImagePath = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(PhoebeGlobalUtil.StringToLong(args.m_sPhotoID), XmlConstStringDefine.sNet_PhotoElement_SFCACHEAttribute);
                if (coverImagePath == string.Empty)
                {
                    coverImagePath = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(PhoebeGlobalUtil.StringToLong(args.m_sPhotoID), XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute);
                    if (coverImagePath == string.Empty)
                    {
                        coverImagePath = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(PhoebeGlobalUtil.StringToLong(args.m_sPhotoID), XmlConstStringDefine.sNet_PhotoElement_OFCACHEAttribute);
                    }
                }

                if (!string.IsNullOrEmpty(coverImagePath))
                {
                    NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(PhoebeGlobalUtil.StringToLong(args.m_sAlbumID), XmlConstStringDefine.sNet_AlbumElement_ColverImageLocalPathAttribute, coverImagePath);
                }
            }
        }
        #endregion

        #region 相册操作相关之ClearSessions
        /// <summary>
        /// Sends the three session-clearing requests in turn. Each is only queued, and none is
        /// awaited.
        /// </summary>
        public void ClearSessions()
        {
            ClearWebAppSession();
            ClearApipSession();
            ClearUploadSession();
        }

        /// <summary>
        /// Constant endpoints for the three clear-session requests, one per host.
        /// </summary>
        private const string webappHost = "http://photo.example/photo/openservlet/clearsession.js";
        private const string uploadHost = "http://upload.photo.example/openservlet/clearsession.js";
        private const string apiHost = "http://photo.example/papi/openservlet/clearsession.js";

        /// <summary>
        /// A plain GET on the out-of-cycle transport with an empty Callback, so any answer is
        /// ignored. Exceptions while building or queuing the request are swallowed.
        /// ClearApipSession and ClearUploadSession differ only in the host.
        /// </summary>
        public static void ClearWebAppSession()
        {
            try
            {
                Guid guid = Guid.NewGuid();
                Callback callback = new Callback();
                RequestData request = new RequestData(guid, callback);
                request.httpHead.HTTPMethod = "GET";
                request.httpHead.HTTPHost = webappHost;
                request.TransportType = TransType.OutofCyclePool;

                ThreadsManager.ThreadsManager.OtherAPI(request);
            }
            catch (Exception)
            {
            }
        }

        public static void ClearApipSession()
        {
            try
            {
                Guid guid = Guid.NewGuid();
                Callback callback = new Callback();
                RequestData request = new RequestData(guid, callback);
                request.httpHead.HTTPMethod = "GET";
                request.httpHead.HTTPHost = apiHost;
                request.TransportType = TransType.OutofCyclePool;

                ThreadsManager.ThreadsManager.OtherAPI(request);
            }
            catch (Exception)
            {
            }
        }

        public static void ClearUploadSession()
        {
            try
            {
                Guid guid = Guid.NewGuid();
                Callback callback = new Callback();
                RequestData request = new RequestData(guid, callback);
                request.httpHead.HTTPMethod = "GET";
                request.httpHead.HTTPHost = uploadHost;
                request.TransportType = TransType.OutofCyclePool;

                ThreadsManager.ThreadsManager.OtherAPI(request);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 相册操作相关之DeletePhoto
        /// <summary>
        /// 删除网相册照片
        /// </summary>
        public void DeletePhotoList(OperationType operationType, long albumID, string photoIDList, string tag)
        {
            // A trailing ';' is cut from the ID list before sending. The args keep the trimmed
            // list for the success path.
            if (photoIDList[photoIDList.Length - 1] == ';')
            {
                photoIDList = photoIDList.Substring(0, photoIDList.Length - 1);
            }

            Callback deleteCallback = new Callback();
            deleteCallback.AddErrorDelegate(new NetCallBackDelegate_Error(DeletePhotoErrCallback));
            deleteCallback.AddResponseDelegate(new NetCallBackDelegate_Response(DeletePhotoListResponseCallback));
            Guid guid = Guid.NewGuid();
            RequestData request = ServerAPILib.EncodeDeletePhoto(guid, deleteCallback, albumID, photoIDList, AccountInfo.username, AccountInfo.token);
            if (request == null)
            {
                return;
            }
            request.ResponseUsingFile = false;
            request.DataRequestToResponse = new DeletePhotoArgs(guid, albumID, operationType, photoIDList, tag);
            ThreadsManager.ThreadsManager.OtherAPI(request);
        }

        public void DeletePhotoErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            DeletePhotoArgs args = requestData.DataRequestToResponse as DeletePhotoArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("DeletePhotoErrCallback args is not DeletePhotoArgs" + errCode.ToString(), true);
                return;
            }
            NetAlbumErrorManage.DeletePhotoErrorByTrans(GID, errCode, args);
        }

        public void DeletePhotoListResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            DeletePhotosResult deletePhotosResult = ServerAPILib.DecodeDeletePhoto(responseData);
            DeletePhotoArgs args = responseData.DataRequestToResponse as DeletePhotoArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("DeletePhotoErrCallback args is not DeletePhotoArgs" + deletePhotosResult.Status, true);
                return;
            }

            // On success the local data is updated and the space figures are requested again. If
            // the album is now empty, the album list gets focus.
            if ((int)ServerAPIStatus.SUCCESS == (int)deletePhotosResult.Status)
            {
                ProcessDeletePhotoListSuccess(GID, args);
                GetUserSpace();
                NetAlbumListBoxGetFocus(args.m_lAlbumID);
            }
            else
            {
                NetAlbumErrorManage.DeletePhotoErrorByServer(GID, deletePhotosResult.Status, args);
            }
        }

        /// <summary>
        /// The success handling is chosen by the operation type in the args; a type not listed here
        /// changes nothing locally.
        /// </summary>
        private void ProcessDeletePhotoListSuccess(Guid photoGuid, DeletePhotoArgs args)
        {
            switch (args.m_OperationType)
            {
                case OperationType.RightDeletePhotoFromAlbum:
                    RightDeletePhotoFromAlbum(args);
                    break;
                case OperationType.LocalFileSynToNetAlbumDeletePhoto:
                    LocalFileSynToNetAlbumDeletePhoto(args);
                    break;

                case OperationType.DeleteNetAlbumPhotoFromShowBigPhoto:
                    RightDeletePhotoFromAlbum(args);
                    // Here the list string is parsed as a single ID for the big-photo delegate,
                    // after any trailing ';' is cut.
                    string photid = args.m_lPhotoIDList;
                    if (photid[photid.Length - 1] == ';')
                    {
                        photid = photid.Substring(0, photid.Length - 1);
                    }
                    CommunicationAccessPhoebe.m_ProcessShowBigDeletePhotoDelegate(new DelegateShowBigDeleteNetAlbumArgs(PhoebeGlobalUtil.StringToLong(photid), false));
                    break;
            }
        }

        /// <summary>
        /// Applies a confirmed delete to local data. With m_sTag "true" (any case), each deleted
        /// photo's file in the linked local folder is looked up by photo ID and sent to the recycle
        /// bin. Otherwise a linked folder has those photos unlinked, and both folder and album are
        /// set to SYNCING_LOCAL_TO_NET. In either case the photos leave the album model, the count
        /// is recomputed, the view and basket drop them asynchronously, and the cover is checked.
        /// </summary>
        private void RightDeletePhotoFromAlbum(DeletePhotoArgs args)
        {
            string[] tag = args.m_lPhotoIDList.Split(';');
            if (args.m_sTag.ToLower() == "true")
            {
                string syncLocalGuid = NetAlbumDataOperations.GetNetAlbumNodeAttribute(args.m_lAlbumID, XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute);
                for (int i = tag.Length - 1; i >= 0; i--)
                {
                    string strFullPath = LocalFolderDataOperations.GetFileNodeAttribute(syncLocalGuid, XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute,
                        tag[i], XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);

                    if (!string.IsNullOrEmpty(strFullPath))
                    {
                        PhoebeGlobalUtil.SendToRecycleBin(strFullPath);
                    }
                }
            }
            else
            {
                string syncLocalGuid = NetAlbumDataOperations.GetNetAlbumNodeAttribute(args.m_lAlbumID, XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute);
                if (!string.IsNullOrEmpty(syncLocalGuid))
                {
                    if (!string.IsNullOrEmpty(args.m_lPhotoIDList))
                    {
                        LocalFolderDataOperations.ModifyFolderNoderSynInfo(syncLocalGuid, args.m_lAlbumID, args.m_lPhotoIDList, "", SyncStatesEnum.SYNC_STATE_SYNCED, true);
                    }
                    LocalFolderDataOperations.ModifyFolderNoderSynInfo(syncLocalGuid, args.m_lAlbumID, SyncStatesEnum.SYNC_STATE_SYNCING_LOCAL_TO_NET, true);
                    NetAlbumDataOperations.ModifyAlbumSynState(args.m_lAlbumID, SyncStatesEnum.SYNC_STATE_SYNCING_LOCAL_TO_NET);
                }
            }

            for (int i = tag.Length - 1; i >= 0; i--)
            {
                NetAlbumDataOperations.DelPhoto(args.m_lAlbumID, PhoebeGlobalUtil.StringToLong(tag[i]));
            }

            NetAlbumDataOperations.ModifyAlbumPhotoCount(args.m_lAlbumID);

            // The UI loop looks each ID up in the photo view. IDs that are not shown are skipped;
            // shown ones are also removed from the basket.
            if (tag.Length > 0 && Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    for (int i = tag.Length - 1; i >= 0; i--)
                    {
                        RightShowPhoto delItem = FManagerDatas.s_lstPhotosShow.GetPhotoByPhotoID(tag[i]);
                        if (delItem != null)
                        {
                            BasketPhoto photoItem = PhotoCombinObjectManager.UniqueInstance.GetBasketPhoto(delItem.PhotoProperty);
                            FManagerDatas.s_PhotosBasketDataSource.RemovePhoto(photoItem);
                            FManagerDatas.s_lstPhotosShow.DataSource.Remove(delItem);
                        }
                    }
                }));
            }
            AutoUpdateSourceAlbumCover(args.m_lAlbumID);
        }

        /// <summary>
        /// Delete path for photos removed from a local folder that syncs to the album. Model
        /// deletion, view removal and the cover check all run inside the dispatcher call; view
        /// removal happens only when the shown net album is this one. SetSynInfoLocalToNetAlbum
        /// then receives the album ID and m_sTag.
        /// </summary>
        private void LocalFileSynToNetAlbumDeletePhoto(DeletePhotoArgs args)
        {
            string[] tag = args.m_lPhotoIDList.Split(';');

            #region 如果有网相册照片，就进行界面显示等相关处理

            if (tag.Length > 0 && Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, () =>
                {
                    for (int i = tag.Length - 1; i >= 0; i--)
                    {
                        NetAlbumDataOperations.DelPhoto(args.m_lAlbumID, PhoebeGlobalUtil.StringToLong(tag[i]));
                        if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum && args.m_lAlbumID == PhoebeGlobalValue.g_NetAlbumID)
                        {
                            FManagerDatas.s_lstPhotosShow.DeletePhotoByPhotoID(tag[i]);
                        }
                    }

                    AutoUpdateSourceAlbumCover(args.m_lAlbumID);
                });
            }
            #endregion

            //维护同步标记
            NetAlbumUploadHelper.UniqueInstance.SetSynInfoLocalToNetAlbum(args.m_lAlbumID, args.m_sTag);
        }

        /// <summary>
        /// If the album syncs to a local folder, that folder's sync state is recomputed through
        /// BeginSynMaintain. Any other target is left alone.
        /// </summary>
        private void MaintainNetAlbumSynToObject(long albumID)
        {
            string folderGuid = string.Empty;
            SyncStatesEnum syncState = SyncStatesEnum.SYNC_STATE_SYNCED;
            NetSynTo netSynTo = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(albumID, out folderGuid, out syncState);
            if (netSynTo == NetSynTo.LOCAL)
            {
                CommunicationUtil.BeginSynMaintain(() =>
                    {
                        LocalFolderDataOperations.MaintainLocalFolderSynState(folderGuid);
                    });
            }
        }

        /// <summary>
        /// Invokes the album-list focus delegate on the dispatcher only when the album's photo
        /// count is 0, as happens after a move or delete empties it.
        /// </summary>
        private void NetAlbumListBoxGetFocus(long albumID)
        {
            long albumPhotoCount = NetAlbumDataOperations.GetAlbumPhotoCount(albumID);

            #region 当前相册已被清空
            if (albumPhotoCount == 0 && Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, () =>
                {
                    CommunicationAccessPhoebe.m_NetAlbumListBoxFocus();
                });
            }
            #endregion
        }

        /// <summary>
        /// Runs after a basket-upload reload of the shown album. Only the O path list from
        /// GetPhotoLocalPath is used: when it holds entries, it goes to DownloadNotExist with the
        /// album ID.
        /// </summary>
        private void DownloadSFByCopyPhoto(long albumID)
        {
            ArrayList arrOFPath, arrMFPath, arrSFPath;
            NetAlbumDataOperations.GetPhotoLocalPath(albumID, out arrOFPath, out arrMFPath, out arrSFPath);

            if (arrOFPath.Count > 0)
            {
                NetAlbumBackgroundDownloadHelper.DownloadNotExist(albumID, arrOFPath);
            }
        }
        #endregion
    }
}
