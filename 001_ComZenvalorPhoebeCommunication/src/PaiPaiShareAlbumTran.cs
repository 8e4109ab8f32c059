/*
 * Fetches PaiPai album lists, photo lists and individual photo files through ThreadsManager, then
 * hands the results to delegates supplied by the caller. Each public method first stores its
 * response and error delegates in fields of the single instance. It then builds a RequestData
 * whose Callback points at this class's callback methods, and queues it. When the network layer
 * calls back, the result is decoded into PhotoGroupData or PaiPaiPhotoData lists, or into download
 * response or error args, and passed to the stored delegate. A new call replaces the delegates
 * that any earlier pending request of that kind will report to.
 */
using System;


using System.Collections.Generic;





using Com.Zenvalor.Phoebe.ServerAPI;

using Com.Zenvalor.Phoebe.NetLink;

using Com.Zenvalor.Phoebe.ThreadsManager;

using Com.Zenvalor.Phoebe.PhoebeGlobal;

using Com.Zenvalor.Phoebe.FManager;




namespace Com.Zenvalor.Phoebe.Communication
{
    public class PaiPaiShareAlbumTran
    {
        private GetPhotoGroupIndex_Response m_GetPhotoGroupIndex_Response = null;
        private GetPhotoGroupIndex_Error m_GetPhotoGroupIndex_Error = null;

        private GetPhotoIndex_Response m_GetPhotoIndex_Response = null;
        private GetPhotoIndex_Error m_GetPhotoIndex_Error = null;

        private DownloadPaiPaiPhoto_Response m_DownloadPaiPaiPhoto_Response = null;
        private DownloadPaiPaiPhoto_Error m_DownloadPaiPaiPhoto_Error = null;

        private static volatile PaiPaiShareAlbumTran instance = null;
        private static object syncRoot = new Object();

        private PaiPaiShareAlbumTran()
        {
        }

        /// <summary>
        /// Uses the same double-checked locking as GlobalTranDataManager, so only one instance is
        /// ever created.
        /// </summary>
        public static PaiPaiShareAlbumTran UniqueInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new PaiPaiShareAlbumTran();
                    }
                } 
                return instance;
            }
        }


        /// <summary>
        /// 获取拍拍专辑列表信息
        /// </summary>
        /// <param name="picTypeList">拍拍照片文字类型</param>
        /// <param name="pageNumber">页码</param>
        /// <param name="numberPerPage">每页显示的记录数量</param>
        /// <param name="responseFunc">通讯层事件响应函数</param>
        /// <param name="errorFunc">通讯层错误函数</param>
        public void GetPhotoGroupIndex(List<PicType> picTypeList, int pageNumber, int numberPerPage,
           GetPhotoGroupIndex_Response responseFunc, GetPhotoGroupIndex_Error errorFunc)
        {
            // The delegates are stored before the request is queued so the callbacks can find them
            // when the reply arrives; a later call to this method overwrites them.
            m_GetPhotoGroupIndex_Response = responseFunc;
            m_GetPhotoGroupIndex_Error = errorFunc;
            Guid guid = Guid.NewGuid();

            Callback callBack = new Callback();
            callBack.AddErrorDelegate(new NetCallBackDelegate_Error(this.GetGroupIndexErrorCallBack));
            callBack.AddResponseDelegate(new NetCallBackDelegate_Response(this.GetGroupIndexResponseCallBack));

            RequestData request
                = ServerAPILib.EncodeGetPPAppmtTypePicGroupIndex(guid, callBack, picTypeList, pageNumber, numberPerPage);
            RequestData reqData = null;

            // A request is sent only when picTypeList is non-empty. For a null or empty list, the
            // method returns without queuing anything or calling either delegate.
            if (picTypeList != null && picTypeList.Count > 0)
            {
                reqData = request;

                if (reqData == null)
                {
                    PhoebeGlobalTrace.WriteMsgLog("Build PaipaiPhotoGroupRequest error", true);
                    return;
                }

                // Only the first pic type is carried through to the response, where it becomes
                // each group's m_ThemeType string. For example, a list of two types still tags
                // every group with the first type's number.
                reqData.DataRequestToResponse = new PaiPaiGetGroupIndexArgs(guid, (int)picTypeList[0]);

                // The reply is not written to a file, unlike DownloadPhotoByURL, which sets this
                // flag to true and gives a target path.
                reqData.ResponseUsingFile = false;
                ThreadsManager.ThreadsManager.OtherAPI(reqData);
            }
        }

        /// <summary>
        /// 获取专辑列表信息错误函数
        /// </summary>
        public void GetGroupIndexErrorCallBack(Guid GID, ErrorCode errCode, RequestData requestData, string tag)
        {
            // Only the error code is passed on; the guid, request and tag are not used.
            if (m_GetPhotoGroupIndex_Error != null)
            {
                m_GetPhotoGroupIndex_Error(errCode);
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_GetPhotoGroupIndex_Error is null", true);
            }
        }

        public void GetGroupIndexResponseCallBack(Guid GID, ResponseData responseData, string tag)
        {
            GetPPAppmtTypePicGroupIndexResult result
                = ServerAPILib.DecodeGetPPAppmtTypePicGroupIndex(responseData);

            List<PhotoGroupData> photoGroupDataList = new List<PhotoGroupData>();

            // The args set in GetPhotoGroupIndex come back on the response. Without them the theme
            // type is unknown, so the response delegate is not called at all.
            PaiPaiGetGroupIndexArgs args = responseData.DataRequestToResponse as PaiPaiGetGroupIndexArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("GetGroupIndexResponseCallBack args is not PaiPaiGetGroupIndexArgs " + result.ToString(), true);
                return;
            }

            // Groups are built only when the status is OK and there is at least one item; any
            // other status falls through with an empty list.
            if (result.Status == ErrorCode.RET_OK && result.PictureItems.Count > 0)
            {
                foreach (PicGroupItem item in result.PictureItems)
                {
                    PhotoGroupData groupData = new PhotoGroupData();
                    groupData.m_PhotoGroupID = item.PictureGroupId;
                    groupData.m_PhotoGroupTitle = item.Title;
                    groupData.m_ThemeType = args.m_PicType.ToString();
                    groupData.m_PhotoGroupCreateTime = item.CreatTime;
                    groupData.m_Liked = item.Liked;
                    groupData.m_IsRecommended = item.Recommended;
                    groupData.m_CommentCount = item.CommentCount;
                    // m_BrowseCount is always 0 here, as is m_ConcernCreateUserCount further down.
                    groupData.m_BrowseCount = 0;
                    groupData.m_PhotoGroupCount = item.PictrueGroupSize;
                    // The two location parts, and further down the camera brand and model, are
                    // joined with no separator between them.
                    groupData.m_City = item.Location2 + item.Location3;
                    groupData.m_IsSelected = item.Selected;

                    // Pic75Url, Pic480Url and Pic240Url go to the TF, MF and SF URL fields in that
                    // order, and the matching cache fields start empty.
                    groupData.m_sCoverTFURL = item.Pic75Url;
                    groupData.m_sCoverMFURL = item.Pic480Url;
                    groupData.m_sCoverSFURL = item.Pic240Url;
                    groupData.m_sCoverTFCache = string.Empty;
                    groupData.m_sCoverMFCache = string.Empty;
                    groupData.m_sCoverSFCache = string.Empty;

                    // PaiPai only
                    groupData.m_ClassName = item.FolderName;
                    groupData.m_ClassURL = item.FolderLink;
                    groupData.m_sUserNickName = item.NickName;
                    groupData.m_sUserFullName = item.UserName;
                    groupData.m_sUserShortName = item.UserNameWithSuffix;
                    groupData.m_sUserID = item.UserID.ToString();
                    groupData.m_sCanvas = item.CameraBrand + item.CameraModel;
                    groupData.m_ConcernCreateUserCount = 0;

                    photoGroupDataList.Add(groupData);
                }

            }

            if (m_GetPhotoGroupIndex_Response != null)
            {
                // An empty result, whether from an error status or an empty list, is reported as
                // null rather than as an empty list, so the delegate must handle null.
                if (photoGroupDataList.Count > 0)
                {
                    m_GetPhotoGroupIndex_Response(photoGroupDataList);
                }
                else
                {
                    m_GetPhotoGroupIndex_Response(null);
                }
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_GetPhotoGroupIndex_Response is null", true);
            }
        }

        /// <summary>
        /// 获取拍拍相片列表
        /// </summary>
        /// <param name="photoGroupID">相册ID</param>
        /// <param name="responseFunc">响应函数</param>
        /// <param name="errorFunc">错误函数</param>
        public void GetPhotoIndex(long photoGroupID, GetPhotoIndex_Response responseFunc, GetPhotoIndex_Error errorFunc)
        {
            m_GetPhotoIndex_Response = responseFunc;
            m_GetPhotoIndex_Error = errorFunc;

            Guid guid = Guid.NewGuid();
            Callback callBack = new Callback();
            callBack.AddErrorDelegate(new NetCallBackDelegate_Error(this.GetPhotoIndexErrorCallBack));
            callBack.AddResponseDelegate(new NetCallBackDelegate_Response(this.GetPhotoIndexResponseCallBack));
            // Unlike GetPhotoGroupIndex, no args object is attached here, and the response
            // callback needs none.
            RequestData reqData
                = ServerAPILib.EncodeGetPPAppmtTypePicIndex(guid, callBack, photoGroupID);
            if (reqData == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("GetPhotoIndex request is null", true);
                return;
            }

            reqData.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(reqData);
        }

        /// <summary>
        /// 获取相片列表信息错误函数
        /// </summary>
        public void GetPhotoIndexErrorCallBack(Guid GID, ErrorCode errCode, RequestData requestData, string tag)
        {
            // As in the group-list error path, only errCode reaches the caller's delegate.
            if (m_GetPhotoIndex_Error != null)
            {
                m_GetPhotoIndex_Error(errCode);
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_GetPhotoIndex_Error  is null", true);
            }
        }


        public void GetPhotoIndexResponseCallBack(Guid GID, ResponseData responseData, string tag)
        {
            GetPPAppmtTypePicIndexResult result
                = ServerAPILib.DecodeGetPPAppmtTypePicIndex(responseData);

            List<PaiPaiPhotoData> photoDataList = new List<PaiPaiPhotoData>();

            // Same rule as the group list: only an OK status with items produces entries, and an
            // empty list is passed on as null below.
            if (result.Status == ErrorCode.RET_OK && result.PictureItems.Count > 0)
            {
                foreach (PicItem item in result.PictureItems)
                {
                    PaiPaiPhotoData photoData = new PaiPaiPhotoData();
                    photoData.m_lPhotoID = item.PictureGroupItemId;
                    photoData.m_lGroupID = item.PictureGroupId;
                    photoData.m_sPhotoTFURL = item.Pic75Url;
                    photoData.m_sPhotoMFURL = item.Pic480Url;
                    photoData.m_sPhotoSFURL = item.Pic240Url;
                    photoData.m_sPhotoTFCache = string.Empty;
                    photoData.m_sPhotoMFCache = string.Empty;
                    photoData.m_sPhotoSFCache = string.Empty;
                    photoData.m_sCanvas = item.CameraBrand + item.CameraModel;

                    photoDataList.Add(photoData);
                }

            }

            if (m_GetPhotoIndex_Response != null)
            {
                if (photoDataList.Count > 0)
                {
                    m_GetPhotoIndex_Response(photoDataList);
                }
                else
                {
                    m_GetPhotoIndex_Response(null);
                }
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_GetPhotoIndex_Response  is null", true);
            }
            
        }

        /// <summary>

        /// 按URL地址下载相片

        /// </summary>

        /// <param name="args">下载参数</param>

        /// <param name="downloadResponse">下载完成函数</param>

        /// <param name="downloadError">下载错误函数</param>

        public void DownloadPhotoByURL(DownloadPaiPaiPhotoArgs args,
            DownloadPaiPaiPhoto_Response downloadResponse,
            DownloadPaiPaiPhoto_Error downloadError)
        {
            m_DownloadPaiPaiPhoto_Response = downloadResponse;

            m_DownloadPaiPaiPhoto_Error = downloadError;

            // Each failed check logs a message and returns without calling either delegate, so the
            // caller hears nothing about that request.
            if (!NetAlbumDownloadHelperBase.DownloadTagetPath(args.m_sTargetFolderPath))
            {
                PhoebeGlobalTrace.WriteMsgLog("PaiPai downloadTargetPath Failed", true);
                return;
            }
            if (string.IsNullOrEmpty(args.m_sURL))
            {
                PhoebeGlobalTrace.WriteMsgLog("PaiPai downloadPhotoURL is null", true);
                return;
            }

            // The local file path is built from the URL, the request guid and the target folder;
            // an empty result stops the download.
            string sDownloadPhotoPath = NetAlbumDownloadHelperBase.BuildDownloadPhotoPath(args.m_sURL,string.Empty , args.m_Guid, args.m_sTargetFolderPath);
            if (string.IsNullOrEmpty(sDownloadPhotoPath))
            {
                PhoebeGlobalTrace.WriteMsgLog("PaiPai Build DownloadPhotoPath is null", true);
                return;
            }

            //生成请求

            RequestData req = new RequestData(args.m_Guid);

            //生成寻址信息
            req.httpHead.HTTPHost = args.m_sURL;

            //生成回调函数
            Callback callBack = new Callback();

            // The tag is handed back to the callbacks as sTag, though neither callback here reads
            // it.
            callBack.m_sTag = "PaiPaiUrl";

            //添加这两个回调函数，一个处理response数据，一个处理error
            callBack.AddErrorDelegate(new NetCallBackDelegate_Error(DownloadBackgroundPhotosErrCallback));
            callBack.AddResponseDelegate(new NetCallBackDelegate_Response(DownloadPhotosResponseCallback));
            req.CallbackFunc = callBack;

            //设定下载文件存储位置
            req.ResponseFile = sDownloadPhotoPath;

            // With ResponseUsingFile set to true the body goes to ResponseFile, and the response
            // callback reports responseData.ResponseDataFile as the photo path.
            req.ResponseUsingFile = true;

            // Attaching args lets both callbacks recover the photo ID, album ID, theme name and
            // operation type of this particular download.
            req.DataRequestToResponse = args;

            // The operation type chooses the transport type: RightDownLoadBigPhoto gives
            // PaiPaiDownLoadToFold and ShowRightNotExist gives PaiPaiReloadBigPhoto. Other types
            // are not assigned one at this point.
            if (args.m_PaiPaiOperationType == OperationType.RightDownLoadBigPhoto)
            {
                req.TransportType = TransType.PaiPaiDownLoadToFold;
            }
            else if (args.m_PaiPaiOperationType == OperationType.ShowRightNotExist)
            {
                req.TransportType = TransType.PaiPaiReloadBigPhoto;
            }

            // Album covers go through OtherAPI with PaiPaiLoadCoverImage; every other operation
            // type goes through ThumbnailDownload.
            if (args.m_PaiPaiOperationType == OperationType.PaiPaiAlbumCoverImage)
            {
                req.TransportType = TransType.PaiPaiLoadCoverImage;

                ThreadsManager.ThreadsManager.OtherAPI(req);
            }
            else
            {
                ThreadsManager.ThreadsManager.ThumbnailDownload(req);
            }
        }


        /// <summary>

        /// 按URL下载相片错误函数

        /// </summary>

        private void DownloadBackgroundPhotosErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string sTag)
        {
            // The error args report requestData.ResponseFile, the path the photo was to be saved
            // to, along with the IDs copied from the request args.
            DownloadPaiPaiPhotoArgs args = requestData.DataRequestToResponse as DownloadPaiPaiPhotoArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("DownloadBackgroundPhotosErrCallback args is not DownloadPaiPaiPhotoArgs " + errCode, true);
                return;
            }

            // Without a registered error delegate, the failure is only logged.
            if (m_DownloadPaiPaiPhoto_Error != null)
            {
                DownloadPaiPaiPhotoErrorArgs paiPaiPhotoErrorArgs = new DownloadPaiPaiPhotoErrorArgs();
                paiPaiPhotoErrorArgs.errorCode = errCode;
                paiPaiPhotoErrorArgs.OperationType = (int)args.m_PaiPaiOperationType;
                paiPaiPhotoErrorArgs.groupID = args.groupID;
                paiPaiPhotoErrorArgs.photoID = args.photoID;
                paiPaiPhotoErrorArgs.sPhotoPath = requestData.ResponseFile;
                paiPaiPhotoErrorArgs.themeName = args.themeName;
                m_DownloadPaiPaiPhoto_Error(paiPaiPhotoErrorArgs);
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_DownloadPaiPaiPhoto_Error is null", true);
            }
        }



        /// <summary>

        /// 按URL下载相片响应函数

        /// </summary>

        /// <param name="GID">对应的Guid</param>

        /// <param name="responseData">response数据</param>

        private void DownloadPhotosResponseCallback(Guid GID, ResponseData responseData, string sTag)
        {
            DownloadPaiPaiPhotoArgs args = responseData.DataRequestToResponse as DownloadPaiPaiPhotoArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("DownloadBackgroundPhotosErrCallback args is not DownloadPaiPaiPhotoArgs", true);
                return;
            }

            if (m_DownloadPaiPaiPhoto_Response != null)
            {
                DownloadPaiPaiPhotoResponseArgs paiPaiPhotoResponseArgs = new DownloadPaiPaiPhotoResponseArgs();
                paiPaiPhotoResponseArgs.OperationType = (int)args.m_PaiPaiOperationType;
                paiPaiPhotoResponseArgs.groupID = args.groupID;
                paiPaiPhotoResponseArgs.photoID = args.photoID;
                // sPhotoPath comes from ResponseDataFile on the response, whereas the error path
                // uses the request's ResponseFile.
                paiPaiPhotoResponseArgs.sPhotoPath = responseData.ResponseDataFile;
                paiPaiPhotoResponseArgs.themeName = args.themeName;

                m_DownloadPaiPaiPhoto_Response(paiPaiPhotoResponseArgs);
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_DownloadPaiPaiPhoto_Response is null", true);
            }
        }
    }

    /// <summary>
    /// Request args for the album list: m_PicType holds the first PicType as an int so the response
    /// can label each group with it.
    /// </summary>
    public class PaiPaiGetGroupIndexArgs : BaseDataRequestToResponse
    {
        public int m_PicType;

        public PaiPaiGetGroupIndexArgs(Guid guid, int type)
            : base(guid)
        {
            m_PicType = type;
        }
    }
}
