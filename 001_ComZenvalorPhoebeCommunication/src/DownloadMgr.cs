/*
 * Queues background photo downloads for net albums and applies each finished or failed download to
 * the album data and the UI. DownloadNotExist and DownSinglePhotoFromAlbum build the lists of URLs
 * and photo IDs. DownloadPhotoBackground and PrepareDownloadMonitorData give each photo a guid and
 * a target file path. PrepareDownloadRequestData then posts one request per photo through
 * PostSingleDownloadPhotoRequest. Each request carries a DownloadRequestToResponseData, which the
 * response and error callbacks read back to choose their handling by operation type and size tag.
 * DownloadSFErrorCount and the two crop delegates are static state shared across all downloads.
 */
using System;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 相簿后台下载辅助类
    /// </summary>
    public class NetAlbumBackgroundDownloadHelper : NetAlbumDownloadHelperBase
    {
        /// <summary>
        /// Counts failed ShowRightNotExist downloads for the album currently shown.
        /// DownloadShowRightNotExist reads it to report PARTLYFAIL when the shown list stays short;
        /// this class only increments it.
        /// </summary>
        public static System.Int32 DownloadSFErrorCount = 0;

        #region 下载辅助方法
        /// <summary>
        /// 执行下载操作 下载不存在图片
        /// </summary>
        /// <param name="netAlbumID">相簿Id</param>
        /// <param name="fileNotExitList">文件列表</param>
        public static void DownloadNotExist(long netAlbumID, System.Collections.ArrayList fileNotExitList)
        {
            // A null cache root means there is nowhere to save, so the method logs the problem and
            // queues nothing.
            string cacheFolderPath = CommunicationUtil.GetUserCacheFolder();

            if ( cacheFolderPath == null )
            {
                PhoebeGlobalTrace.WriteMsgLog("get user caches when user download photo", true);
                return;
            }

            // Adds the album name as a subfolder ending in a backslash. If that path is too long,
            // it is cut to MaxFolderPathLength - 1 characters and a backslash is appended, so the
            // result is exactly MaxFolderPathLength characters long.
            cacheFolderPath = cacheFolderPath + NetAlbumDataOperations.GetNetAlbumNodeAttribute(netAlbumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute) + @"\";
            if (PhoebeGlobalUtil.IsExceedMaxFolderPathLength(cacheFolderPath))
            {
                cacheFolderPath = cacheFolderPath.Substring(0, PhoebeGlobalUtil.MaxFolderPathLength - 1) + @"\";
            }
            // The lists are kept in pairs of URLs and IDs: the URL at index k belongs to the photo
            // ID at index k. PrepareDownloadMonitorData indexes photoIDList with the URL index, so
            // the two lists must stay in step.
            List<string> onlineThumURLList = new List<string>();
            List<string> mediumOnlineBigPhotoUrlList = new List<string>();
            List<string> bigOnlineURLList = new List<string>();

            List<long> onlineThumphotoIDList = new List<long>();
            List<long> mediumPhotoIDList = new List<long>();
            List<long> bigOnlinephotoIDList = new List<long>();

            // fileNotExitList is read as consecutive triples of URL, photo ID and tag. For
            // example, {"u1","17","SF","u2","18","OF"} yields one SF entry (u1, 17) and one OF
            // entry (u2, 18). The count must be a multiple of 3 or the i + 1 / i + 2 reads go out
            // of range. The tag match is ordinal, so it is case-sensitive, and any other tag skips
            // the triple.
            for (int i = 0; i < fileNotExitList.Count; i += 3)
            {
                if (0 == string.Compare(fileNotExitList[i + 2].ToString(), "SF", StringComparison.Ordinal))
                {
                    onlineThumURLList.Add(fileNotExitList[i].ToString());
                    onlineThumphotoIDList.Add(PhoebeGlobalUtil.StringToLong(fileNotExitList[i + 1].ToString()));
                }
                else if (0 == string.Compare(fileNotExitList[i + 2].ToString(), "MF", StringComparison.Ordinal))
                {
                    mediumOnlineBigPhotoUrlList.Add(fileNotExitList[i].ToString());
                    mediumPhotoIDList.Add(PhoebeGlobalUtil.StringToLong(fileNotExitList[i + 1].ToString()));
                }
                else if (0 == string.Compare(fileNotExitList[i + 2].ToString(), "OF", StringComparison.Ordinal))
                {
                    bigOnlineURLList.Add(fileNotExitList[i].ToString());
                    bigOnlinephotoIDList.Add(PhoebeGlobalUtil.StringToLong(fileNotExitList[i + 1].ToString()));
                }
            }

            // Each non-empty size group becomes its own batch with its own batch guid, queued in
            // the order SF, MF, OF. The tag travels with each request so that
            // DownloadShowRightNotExist can pick which cache attribute to set.
            if (onlineThumURLList.Count > 0)
            {
                DownloadPhotoBackground(onlineThumURLList, OperationType.ShowRightNotExist, netAlbumID, onlineThumphotoIDList, cacheFolderPath, "SF");
            }

            if (mediumOnlineBigPhotoUrlList.Count > 0)
            {
                DownloadPhotoBackground(mediumOnlineBigPhotoUrlList, OperationType.ShowRightNotExist, netAlbumID, mediumPhotoIDList, cacheFolderPath, "MF");
            }

            if (bigOnlineURLList.Count > 0)
            {
                DownloadPhotoBackground(bigOnlineURLList, OperationType.ShowRightNotExist, netAlbumID, bigOnlinephotoIDList, cacheFolderPath, "OF");
            }

            // The queued requests hold their own copies of each URL string and photo ID, so
            // clearing these local lists does not affect downloads already posted.
            onlineThumURLList.Clear();
            mediumOnlineBigPhotoUrlList.Clear();
            bigOnlineURLList.Clear();
            onlineThumphotoIDList.Clear();
            bigOnlinephotoIDList.Clear();
            mediumPhotoIDList.Clear();
        }

        /// <summary>
        /// Builds one entry per non-empty URL, each with a fresh guid that is used both as the
        /// request guid and in the file name made by BuildDownloadPhotoPath. If the album is
        /// unknown, it returns an empty list, so the caller posts nothing.
        /// </summary>
        private static PrepareDownloadMonitorDataList PrepareDownloadMonitorData(Guid currentTranJobGuid, List<string> urlList,
                                                                List<long> photoIDList, long albumID, string targetPath, OperationType operationType, string infoTag)
        {

            PrepareDownloadMonitorDataList retPrepareDownloadMonitorDataList = new PrepareDownloadMonitorDataList(currentTranJobGuid);
            string fileapath = "";
            string url = "";
            // The album node is looked up once per batch and is used to find each photo's
            // description.
            NetAlbumObject naNode = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumNodeByAlbumID(albumID);
            if (naNode == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("albumNode is null in PrepareDownloadMonitorData " + albumID.ToString(), true);
                return retPrepareDownloadMonitorDataList;
            }
            NetPhotoObject itemPhoto = null;
            for (int i = 0; i < urlList.Count; i++)
            {
                url = urlList[i];

                Guid photoGuid = Guid.NewGuid();
                // An empty URL is logged and skipped, so the result can hold fewer entries than
                // urlList.
                if (String.IsNullOrEmpty(url))
                {
                    PhoebeGlobalTrace.WriteMsgLog("Download URL empty", true);
                    continue;
                }

                if (naNode.SortPhotoIDListAttribute.Count >= 0)
                {
                    // When the photo is found, its description is passed to
                    // BuildDownloadPhotoPath. Otherwise an empty description is passed instead.
                    itemPhoto = naNode.GetNetPhotoObject(photoIDList[i]);
                    if (itemPhoto != null)
                    {
                        
                        string desc = itemPhoto.NetPhotoBaseDataAttribute.photoDescription;
                        fileapath = BuildDownloadPhotoPath(url, desc, photoGuid, targetPath);

                    }
                    else
                    {
                        
                        fileapath = BuildDownloadPhotoPath(url, string.Empty, photoGuid, targetPath);
                    }
                   
                }
                else
                {
                    fileapath = BuildDownloadPhotoPath(url, string.Empty, photoGuid, targetPath);
                }

                PrepareDownloadMonitorData prepareDownloadMonitorData = new PrepareDownloadMonitorData(photoGuid, fileapath, url, photoIDList[i]);
                // Inserting at the front reverses the order: URLs [a, b, c] give the list [c, b,
                // a].
                retPrepareDownloadMonitorDataList.prepareDownloadDataList.Insert(0, prepareDownloadMonitorData);
            }

            return retPrepareDownloadMonitorDataList;
        }

        /// <summary>
        /// Walks the list from the last index down to 0. This undoes the reversal made by
        /// PrepareDownloadMonitorData, so [c, b, a] is posted as a, b, c, matching the caller's
        /// original order.
        /// </summary>
        private static void PrepareDownloadRequestData(PrepareDownloadMonitorDataList dataList, long albumID, string targetPath, OperationType operationType, string infoTag)
        {
            PrepareDownloadMonitorData prepareDownloadMonitorData = null;
            //倒序排列
            for (int cnt = dataList.prepareDownloadDataList.Count - 1; cnt >= 0; cnt--)
            {
                prepareDownloadMonitorData = dataList.prepareDownloadDataList[cnt];
                // The photo's own guid, not the batch guid, becomes the request guid.
                PostSingleDownloadPhotoRequest(prepareDownloadMonitorData.gTaskGuid, prepareDownloadMonitorData.sURL, operationType, albumID,
                    prepareDownloadMonitorData.lPhotoID, targetPath, prepareDownloadMonitorData.sFilePath, infoTag);
            }
        }
        #endregion

        #region 提交下载请求
        /// <summary>
        /// Builds one NetLink request for one photo. The response body is written straight to
        /// sDownloadPhtotoPath, the error and response callbacks of this class are attached, and
        /// the request is sent to a ThreadsManager queue chosen by operationType.
        /// </summary>
        public static void PostSingleDownloadPhotoRequest(Guid guid, string URL, OperationType operationType,
            long albumID, long photoID, string folderPath,string sDownloadPhtotoPath,string tag)
        {
            // An empty URL is logged and no request is created, so neither callback fires for it.
            if (String.IsNullOrEmpty(URL))
            {
                PhoebeGlobalTrace.WriteMsgLog("Download URL empty", true);
                return;
            } 

            NetLink.RequestData requestData = new NetLink.RequestData(guid);
            // The full download URL is placed in HTTPHost.
            requestData.httpHead.HTTPHost = URL;

            NetLink.Callback callback = new Com.Zenvalor.Phoebe.NetLink.Callback();
            callback.m_sTag = "url";
            callback.AddErrorDelegate(DownloadBackgroundPhotosErrCallback);
            callback.AddResponseDelegate(DownloadPhotosResponseCallback);

            requestData.CallbackFunc = callback;

            // ResponseUsingFile makes the response go to the file at sDownloadPhtotoPath. The
            // response callback later receives that path as ResponseDataFile.
            requestData.ResponseFile = sDownloadPhtotoPath;
            requestData.ResponseUsingFile = true;

            // This data carries the operation type, the album and photo IDs, the path and the tag
            // through to whichever callback runs.
            DownloadRequestToResponseData dataRRTr = new DownloadRequestToResponseData(guid, operationType, albumID, photoID, sDownloadPhtotoPath,tag);
            requestData.DataRequestToResponse = dataRRTr;

            // RightDownLoadBigPhoto uses BottomPicAPI and ShowRightNotExist uses the
            // multiple-thumbnail transport. Other operation types keep the request's default
            // transport type unless handled below.
            if (operationType == OperationType.RightDownLoadBigPhoto)
            {
                requestData.TransportType = NetLink.TransType.BottomPicAPI;

            }
            else if (operationType == OperationType.ShowRightNotExist)
            {
                requestData.TransportType = NetLink.TransType.TRANS_MULTIPLE_THUMBNAIL_DOWNLOAD;
            }

            // Album cover requests are switched to AlbumCoverAPI and go through the OtherAPI
            // queue. Every other operation goes through ThumbnailDownload.
            if (operationType == OperationType.NetAlbumCoverImage)
            {
                requestData.TransportType = NetLink.TransType.AlbumCoverAPI;
                ThreadsManager.ThreadsManager.OtherAPI(requestData);
            }
            else
            {
                ThreadsManager.ThreadsManager.ThumbnailDownload(requestData);
            }
            
        }

        /// <summary>
        /// Posts a batch of downloads into folderPath under one batch guid. If DownloadTagetPath
        /// rejects the folder, nothing is queued.
        /// </summary>
        public static void DownloadPhotoBackground(List<string> URLList, OperationType operationType, long albumID, List<long> photoIDList, string folderPath,string tag)
        {
            if (!DownloadTagetPath(folderPath))
            {
                return;
            }

            Guid guid = Guid.NewGuid();
            // An unknown album or all-empty URLs give an empty list, in which case no request is
            // posted.
            PrepareDownloadMonitorDataList prepareDataList = PrepareDownloadMonitorData(guid, URLList, photoIDList, albumID, folderPath, operationType, tag);

            if (prepareDataList.prepareDownloadDataList.Count > 0)
            {
                PrepareDownloadRequestData(prepareDataList, albumID, folderPath, operationType, tag);
            }
        }
        /// <summary>
        /// 下载单张照片
        /// </summary>
        public static void DownSinglePhotoFromAlbum(string URL, OperationType operationType,  long albumID, long photoID, string folderPath,string tag)
        {
            // Passes null delegates, which leaves any crop delegates registered earlier in place.
            DownSinglePhotoFromAlbum(URL, operationType, albumID, photoID, folderPath, tag, null, null);
        }

        /// <summary>
        /// 下载单张照片从相簿
        /// </summary>
        /// <param name="URL">URL</param>
        /// <param name="operationType">操作类型</param>
        /// <param name="albumID">相簿Id</param>
        /// <param name="photoID">照片Id</param>
        /// <param name="folderPath">
        /// 照片下载到本地的目录
        /// 如果是上传到相簿封面，则目录为相簿缓冲区目录
        /// 如果是准备拖动到右侧显示区，则目录为用户缓冲区目录
        /// </param>
        public static void DownSinglePhotoFromAlbum(string URL, OperationType operationType,  long albumID, long photoID, string folderPath, string tag,
            PhoebeGlobal.GlobalDelegateWithPostArgs addPhotoDelegate, PhoebeGlobal.GlobalDelegateWithPostArgs addPhotoErrorDelegate)
        {
            // The delegates go into static fields shared by every download. A null argument keeps
            // the earlier value, and a new value replaces it for any crop downloads still pending.
            if (addPhotoDelegate != null)
            {
                m_CropDownloadPhotoResponseDelegate = addPhotoDelegate;
            }

            if (addPhotoErrorDelegate != null)
            {
                m_CropDownloadPhotoErrorDelegate = addPhotoErrorDelegate;
            }

            // Only when folderPath is exactly the user cache root is the album-name subfolder
            // added. It is truncated the same way as in DownloadNotExist; any other folder is used
            // as given.
            if (folderPath == CommunicationUtil.GetUserCacheFolder())
            {
                folderPath = folderPath + NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute) + @"\";
                if (PhoebeGlobalUtil.IsExceedMaxFolderPathLength(folderPath))
                {
                    folderPath = folderPath.Substring(0, PhoebeGlobalUtil.MaxFolderPathLength - 1) + @"\";
                }
            }

            if (!DownloadTagetPath(folderPath))
            {
                return;
            }

            // Wraps the single photo into one-item lists so it can reuse the batch preparation and
            // posting path.
            List<string> urlList = new List<string>(1);
            List<long> photoIDList = new List<long>(1);
            urlList.Add(URL);
            photoIDList.Add(photoID);

            Guid guid = Guid.NewGuid();
            PrepareDownloadMonitorDataList prepareDataList =
               PrepareDownloadMonitorData(guid, urlList, photoIDList, albumID, folderPath, operationType, tag);
            if (prepareDataList.prepareDownloadDataList.Count > 0)
            {
                PrepareDownloadRequestData(prepareDataList, albumID, folderPath, operationType, tag);
            }

            urlList.Clear();
            photoIDList.Clear();
        }
        #endregion

        #region 下载完成处理

        //全局变量，存储后台下载相关信息
        public static PhoebeGlobal.GlobalDelegateWithPostArgs m_CropDownloadPhotoResponseDelegate;
        /// <summary>
        /// Invoked by DownloadBackgroundPhotosErrCallback with a CropDownloadErrorArgs when a
        /// CropPhotoToDownload request fails. The field above receives the saved path on success.
        /// </summary>
        public static PhoebeGlobal.GlobalDelegateWithPostArgs m_CropDownloadPhotoErrorDelegate;

        /// <summary>
        /// Logs every failure, then handles it by the operation type stored on the request.
        /// </summary>
        private static void DownloadBackgroundPhotosErrCallback(
                                   Guid GID, //此任务的GUID
                                   PhoebeGlobal.ErrorCode errCode,
                                   NetLink.RequestData requestData, //对应的请求数据
                                   string sTag)//标签
        {
            PhoebeGlobalTrace.WriteMsgLog("Back download error:  " + errCode.ToString(), true);

            DownloadRequestToResponseData data = requestData.DataRequestToResponse as DownloadRequestToResponseData;
            // A full disk cancels every queued multiple-thumbnail download, sends the disk-full
            // message and marks the album load as failed on the UI dispatcher. It then returns
            // before any per-type handling.
            if (errCode == ErrorCode.Error_DiskFullSpace)
            {
                ThreadsManager.ThreadsManager.CancleAllTasks(NetLink.TransType.TRANS_MULTIPLE_THUMBNAIL_DOWNLOAD);
                PhoebeGlobalUtil.SendDiskFullMessage(11006, 0);

                // Application.Current is checked because the state change must run through the WPF
                // application's dispatcher. Without an application, the state is left unchanged.
                if (System.Windows.Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(System.Windows.Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                    {
                        FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(FManager.LoadNetAlbumStateEnum.LoadFailed);
                    }));
                }
                return;
            }

            if (data.m_OperationType == OperationType.RightDownLoadBigPhoto)
            {
                // For a big-photo download, only the photo ID is passed on to the error delegate.
                CommunicationAccessPhoebe.m_DownloadErrorMFDelegate.Invoke(data.m_lPhotoID);
            }
            else if (data.m_OperationType == OperationType.ShowRightNotExist)
            {
                // Album IDs are compared as strings, and only failures for the album currently
                // shown are counted. Such a failure sets PARTLYFAIL on the UI dispatcher and
                // clears all background transfer jobs.
                if (data.m_lAlbumID.ToString() == FManagerDatas.s_lstPhotosShow.ID)
                {
                    ++DownloadSFErrorCount;
                    if (System.Windows.Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(System.Windows.Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                        {
                            FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(FManager.LoadNetAlbumStateEnum.PARTLYFAIL);
                            
                        }));
                    }
                    //移除后台任务

                    TranJobsManager.UniqueInstanceDown.TranJobs_Background.Clear();
                }
            }
            else if (data.m_OperationType == OperationType.CropPhotoToDownload)
            {
                // Reports a failed crop download to the error delegate registered through
                // DownSinglePhotoFromAlbum.
                m_CropDownloadPhotoErrorDelegate(new CropDownloadErrorArgs(errCode));
            }
            else if (data.m_OperationType == OperationType.DownLoadMFToSetWallPaper)
            {
                // Reports a failed wallpaper download with the intended file path and the flag
                // false.
                CommunicationAccessPhoebe.m_ProcessDownloadMFToSetWallPaperDelegate(new DelegateDownloadMFToSetWallPaperArgs(data.m_sPhotoPath, false));
            }
        }

        /// <summary>
        /// 下载完毕回调
        /// </summary>
        /// <param name="GID">下载时的GID</param>
        /// <param name="responseData">响应数据</param>
        protected static void DownloadPhotosResponseCallback(Guid GID, NetLink.ResponseData responseData, string sTag)
        {
            
            // The file the response was written to is used as the downloaded photo's path.
            DownloadPhotoSuccessByURL(GID, responseData.DataRequestToResponse, responseData.ResponseDataFile);
        }

        /// <summary>
        /// Handles a completed download according to its operation type. Request data of another
        /// type makes it return early, and operation types without a case do nothing.
        /// </summary>
        private static void DownloadPhotoSuccessByURL(Guid photoGuid, NetLink.BaseDataRequestToResponse dataRequestToResponse, string sDownloadPhotoPath)
        {
            DownloadRequestToResponseData requestData = dataRequestToResponse as DownloadRequestToResponseData;

            if(requestData == null)
            {
                return;
            }

            switch (requestData.m_OperationType)
            {
                case OperationType.ShowRightNotExist:
                                            
                    {
                        if (System.Windows.Application.Current != null)
                        {
                            PhoebeGlobalUtil.Invoke_s(System.Windows.Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                            {
                                // Removes the background transfer job found by the completed
                                // request's guid, doing so through the UI dispatcher.
                                TranJobsManager.UniqueInstanceDown.RemoveBackgroundJob(TranJobsManager.UniqueInstanceDown.GetTranJobByGuid(photoGuid));
                            }));
                        }

                        DownloadShowRightNotExist(requestData, sDownloadPhotoPath);
                    }
                    break;
                case OperationType.NetAlbumCoverImage:
                    {
                        // Stores the local file as the album's cover image path.
                        NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(requestData.m_lAlbumID,
                                                                             XmlConstStringDefine.
                                                                                 sNet_AlbumElement_ColverImageLocalPathAttribute,
                                                                             sDownloadPhotoPath);
                    }
                    break;
                case OperationType.SFIMage:
                    {
                        ProcessDownloadSF(photoGuid, requestData, sDownloadPhotoPath);
                    }
                    break;
                case OperationType.RightDownLoadBigPhoto:
                    {
                        // The big photo and its request data are handed to the delegate for the
                        // right-side display.
                        CommunicationAccessPhoebe.m_RightDownLoadBigPhotoProcessDelegate(new RightDownloadBigPhotoProcessArgs(requestData, sDownloadPhotoPath));
                    }
                    break;
                case OperationType.CropPhotoToDownload:
                    {
                        // Records the file as the photo's MF cache first, then gives its path to
                        // the crop response delegate.
                        CropPhotoToDownloadProcess(requestData, sDownloadPhotoPath);
                        m_CropDownloadPhotoResponseDelegate(new CropDownloadArgs(sDownloadPhotoPath));
                    }
                    break;
                case OperationType.DownLoadMFToSetWallPaper:
                    {
                        ProcessDownloadMFToSetWallPaper(requestData, sDownloadPhotoPath);
                    }
                    break;
            }
        }

        private static void DownloadShowRightNotExist(DownloadRequestToResponseData data, string sDownloadPhotoPath)
        {
            // The tag chooses which cache attribute receives the file path: SF, MF or OF. Any
            // other tag updates none of them, but the display steps below still run.
            if (data.m_sTag == "SF")
            {
                 NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(data.m_lPhotoID,
                                                                                XmlConstStringDefine.
                                                                                    sNet_PhotoElement_SFCACHEAttribute,
                                                                                sDownloadPhotoPath);
           }
            else if (data.m_sTag == "MF")
            {
                NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(data.m_lPhotoID,
                                                                          XmlConstStringDefine.
                                                                            sNet_PhotoElement_MFCACHEAttribute,
                                                                        sDownloadPhotoPath);
            }
            else if (data.m_sTag == "OF")
            {
                NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(data.m_lPhotoID,
                                                                          XmlConstStringDefine.
                                                                            sNet_PhotoElement_OFCACHEAttribute,
                                                                        sDownloadPhotoPath);
            }

            // The sync state is read on the calling thread and captured by the closure built
            // below.
            int synState = NetAlbumDataOperations.GetPhotoNodeSynByPhotoID(data.m_lPhotoID);
            // The photo is shown only if its album is the one currently displayed and that album
            // is a NetAlbum or TOPPINNED.
            if (FManagerDatas.s_lstPhotosShow.ID == data.m_lAlbumID.ToString() && (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum || FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.TOPPINNED))
            {
                if (System.Windows.Application.Current != null )
                {
                    System.Threading.ThreadStart addDelegate = () =>
                        {
                            // Every inserted item is typed NetAlbum, even when the shown album is
                            // TOPPINNED.
                            RightShowPhoto photoItem = new RightShowPhoto(sDownloadPhotoPath, synState, AlbumType.NetAlbum, data.m_lPhotoID);
                            // The photo is inserted at its index within the album, so photos
                            // finishing out of order still land in album order.
                            int photoIndex = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumObjectManager().GetPhotoIndex(data.m_lAlbumID, data.m_lPhotoID);
                            FManagerDatas.s_lstPhotosShow.InsertPhoto(photoItem, photoIndex);
                            long count = NetAlbumDataOperations.GetAlbumPhotoCount(data.m_lAlbumID);
                            if (CommunicationAccessPhoebe.m_ProcessShowImageFileInfoBorderMargin != null)
                            {
                                CommunicationAccessPhoebe.m_ProcessShowImageFileInfoBorderMargin();
                            }
                            // Compares the shown count with the album's photo count. Equal means
                            // the load is complete; more means it failed. Fewer means the load is
                            // partly failed if any SF error was counted, and otherwise still
                            // loading with no state change. For example, 19 shown out of 20 with
                            // DownloadSFErrorCount at 1 gives PARTLYFAIL. Every state set here
                            // also clears the background jobs.
                            if (FManagerDatas.s_lstPhotosShow.Count == count)
                            {
                                FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(FManager.LoadNetAlbumStateEnum.CompletedLoadNetAlbum);
                                TranJobsManager.UniqueInstanceDown.TranJobs_Background.Clear();
                            }
                            else if(FManagerDatas.s_lstPhotosShow.Count > count)
                            {
                                FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(FManager.LoadNetAlbumStateEnum.LoadFailed);
                                TranJobsManager.UniqueInstanceDown.TranJobs_Background.Clear();
                            }
                            else
                            {
                                if (DownloadSFErrorCount > 0)
                                {
                                    FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(FManager.LoadNetAlbumStateEnum.PARTLYFAIL);
                                    TranJobsManager.UniqueInstanceDown.TranJobs_Background.Clear();
                                }
                            }
                        };
                    PhoebeGlobalUtil.Invoke_s(System.Windows.Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, addDelegate);
                }

            }

        }

        /// <summary>
        /// Records the file as the photo's SF cache, adds the photo to the right side through the
        /// base helper and then registers the file in the local file data with sync state GREATER.
        /// </summary>
        private static void ProcessDownloadSF(Guid photoGuid, DownloadRequestToResponseData data, string sDownloadPhotoPath)
        {
            NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(data.m_lPhotoID,
                                                                     XmlConstStringDefine.
                                                                         sNet_PhotoElement_SFCACHEAttribute,
                                                                     sDownloadPhotoPath);
            DownloadToLocalAddPhotoToRight(data.m_lAlbumID, data.m_sTag, sDownloadPhotoPath, 2, data.m_lPhotoID);

            //下载完成后放到本地文件信息中
            LocalFolderDataOperations.AddFileToLocal(data.m_sTag, data.m_lPhotoID, sDownloadPhotoPath, SyncStatesEnum.GREATER);

        }

        /// <summary>
        /// A cropped download is recorded as the photo's MF cache.
        /// </summary>
        private static void CropPhotoToDownloadProcess(DownloadRequestToResponseData data, string sDownloadPhotoPath)
        {
            NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(data.m_lPhotoID,
                                                                XmlConstStringDefine.
                                                                    sNet_PhotoElement_MFCACHEAttribute,
                                                                sDownloadPhotoPath);
        }

        /// <summary>
        /// Records the file as the MF cache, then reports success with the flag true, but only if
        /// the wallpaper delegate is registered.
        /// </summary>
        private static void ProcessDownloadMFToSetWallPaper(DownloadRequestToResponseData data, string sDownloadPhotoPath)
        {
            NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(data.m_lPhotoID,
                                                                XmlConstStringDefine.
                                                                    sNet_PhotoElement_MFCACHEAttribute,
                                                                sDownloadPhotoPath);

            if (CommunicationAccessPhoebe.m_ProcessDownloadMFToSetWallPaperDelegate != null)
            {
                CommunicationAccessPhoebe.m_ProcessDownloadMFToSetWallPaperDelegate(new DelegateDownloadMFToSetWallPaperArgs(sDownloadPhotoPath, true));
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries the saved file path to m_CropDownloadPhotoResponseDelegate.
    /// </summary>
    public class CropDownloadArgs : PhoebeGlobal.DelegateBasePostArgs
    {
        public string m_CropDownloadPath;
        public CropDownloadArgs(string sPath)
        {
            m_CropDownloadPath = sPath;
        }
    }

    /// <summary>
    /// Carries the failure code to m_CropDownloadPhotoErrorDelegate.
    /// </summary>
    public class CropDownloadErrorArgs : PhoebeGlobal.DelegateBasePostArgs
    {
        public PhoebeGlobal.ErrorCode m_CropDownloadErrorCode;
        public CropDownloadErrorArgs(PhoebeGlobal.ErrorCode errorCode)
        {
            m_CropDownloadErrorCode = errorCode;
        }
    }

    /// <summary>
    /// Attached to every request as DataRequestToResponse and read back by both callbacks.
    /// m_sPhotoPath is the target file path, and m_sTag is the size tag: SF, MF or OF for not-exist
    /// batches, otherwise whatever the caller passed.
    /// </summary>
    public class DownloadRequestToResponseData : NetLink.BaseDataRequestToResponse
    {
        public OperationType m_OperationType;
        public long m_lAlbumID;
        public long m_lPhotoID;
        public string m_sPhotoPath;
        public string m_sTag;

        public DownloadRequestToResponseData(Guid m_Guid, OperationType opType, long albumID, long photoID, string photoPath, string tag)
            : base(m_Guid)
        {
            m_OperationType = opType;
            m_lAlbumID = albumID;
            m_lPhotoID = photoID;
            m_sPhotoPath = photoPath;
            m_sTag = tag;
        }
    }


}
