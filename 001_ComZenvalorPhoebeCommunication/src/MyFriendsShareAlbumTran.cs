/*
 * Runs one shared object that sends friend-related requests: looking up a friend's album index
 * URL, fetching the friend's album list and per-album photo list from returned script URLs, and
 * downloading photo files. Each public method stores the caller's response and error delegates in
 * instance fields and builds a RequestData whose Callback points at a handler here. It attaches an
 * args object in DataRequestToResponse to carry friend and album identity back, then submits
 * through ThreadsManager. Handlers decode the reply, check the carried args type, then wrap
 * results for the stored delegate or only log. A later call of the same kind replaces the
 * delegates that pending replies will use.
 */
using System;
using System.Security.Cryptography;

using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class MyFriendsShareAlbumTran
    {
        /// <summary>
        /// Marked volatile so a thread reading instance outside the lock in UniqueInstance sees the
        /// object only after it is fully constructed.
        /// </summary>
        private static volatile MyFriendsShareAlbumTran instance = null;
        private static object syncRoot = new object();

        /// <summary>
        /// The private constructor leaves UniqueInstance as the only way to obtain the object.
        /// </summary>
        private MyFriendsShareAlbumTran() { }

        /// <summary>
        ///  线程安全的获取唯一的实例
        /// </summary>
        public static MyFriendsShareAlbumTran UniqueInstance
        {
            get
            {
                // Double-Check Locking
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // This second check inside the lock stops two threads that both passed the
                        // outer null test from each creating an object.
                        if (instance == null)
                        {
                            instance = new MyFriendsShareAlbumTran();
                        }
                    }

                }
                return instance;

            }
        }


        #region 添加删除好友
        /// <summary>
        /// Set on each AddFriend call and read later by IndexErrCallback and IndexResponseCallback
        /// when the network layer reports back.
        /// </summary>
        private GlobalDelegateWithPostArgs m_AddFriendIndexResponse;

        private GlobalDelegateWithPostArgs m_AddFriendIndexError;

        //添加好友
        public void AddFriend(string sAccountName, GlobalDelegateWithPostArgs responseDelegate, GlobalDelegateWithPostArgs errorDelegate)
        {
            // Only the request sent to the server uses the name returned by GetRightName; the
            // unmodified sAccountName travels in FriendAccountArgs and is what the caller gets
            // back.
            string sTarAccountName = LoginAssistant.GetRightName(sAccountName);
 
            // The delegates are stored before the request is queued, so they are in place when a
            // handler runs.
            m_AddFriendIndexResponse = responseDelegate;
            m_AddFriendIndexError = errorDelegate;

            Callback clTempCallback = new Callback();
            clTempCallback.AddErrorDelegate(new NetCallBackDelegate_Error(IndexErrCallback));
            clTempCallback.AddResponseDelegate(new NetCallBackDelegate_Response(IndexResponseCallback));
            Guid clGuid = Guid.NewGuid();
            // The encoder receives the callback object itself, so no CallbackFunc assignment
            // follows, unlike the hand-built requests below.
            RequestData tempData = ServerAPILib.EncodeGetOtherAlbumIndexUrl(clGuid, clTempCallback, sTarAccountName);
            // On a null request the failure goes to NetAlbumErrorManage, and neither caller
            // delegate is invoked.
            if (tempData == null)
            {
                string errMsg = "CreateAddFriendIndex, Requestdata is null";
                NetAlbumErrorManage.GetAlbumIndexError(errMsg);
                return;
            }
            // Carries the account name through the round trip so the handlers can tell the caller
            // which friend the reply belongs to.
            tempData.DataRequestToResponse = new FriendAccountArgs(clGuid ,sAccountName);

            tempData.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(tempData);

        }


        /// <summary>
        /// Forwards the error code and the carried account name to the stored error delegate. If
        /// the delegate is null or the request carries some other args type, it only logs.
        /// </summary>
        public void IndexErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string sTag)
        {
            if (m_AddFriendIndexError != null)
            {
                if (requestData.DataRequestToResponse is FriendAccountArgs)
                {
                    m_AddFriendIndexError(new AddFriendIndexErrorArgs(errCode, (requestData.DataRequestToResponse as FriendAccountArgs).m_sAccountName));
                }
                else
                {
                    PhoebeGlobalTrace.WriteMsgLog("IndexErrCallback args is not FriendAccountArgs", true);
                }

            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_AddFriendIndexError is null", true);
            }

        }


        /// <summary>
        /// Decodes the reply before any checks. The caller always receives the decoded result, with
        /// the flag set to true only when Status equals SUCCESS; any other status still arrives,
        /// with false.
        /// </summary>
        public void IndexResponseCallback(Guid GID, ResponseData responseData, string sTag)
        {
            GetAlbumIndexUrlResult getAlbumIndextResult = ServerAPI.ServerAPILib.DecodeGetAlbumIndexUrl(responseData);

            if (m_AddFriendIndexResponse != null)
            {
                if (responseData.DataRequestToResponse is FriendAccountArgs)
                {
                    if (getAlbumIndextResult.Status == ServerAPIStatus.SUCCESS)
                    {
                        m_AddFriendIndexResponse(new AddFriendIndexResponseArgs(getAlbumIndextResult, true, (responseData.DataRequestToResponse as FriendAccountArgs).m_sAccountName));
                    }
                    else
                    {
                        m_AddFriendIndexResponse(new AddFriendIndexResponseArgs(getAlbumIndextResult, false, (responseData.DataRequestToResponse as FriendAccountArgs).m_sAccountName));
                    }
                }
                else
                {
                    PhoebeGlobalTrace.WriteMsgLog("IndexResponseCallback args is not FriendAccountArgs", true);
                }

            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_AddFriendIndexResponse is null", true);
            }

        }
        #endregion

        #region 获取好友相册列表
        /// <param name="albumJSURL">非空</param>
        public void GetAlbumIndex(string albumJSURL, string sFriendAccountName, GlobalDelegateWithPostArgs getFriendAlbumIndexResponse, GlobalDelegateWithPostArgs getFriendAlbumIndexError)
        {
            // No server encoder is used here. The request is built by hand with albumJSURL used as
            // is for the host, so it must be the full script address obtained earlier.
            m_GetFriendAlbumIndexResponse = getFriendAlbumIndexResponse;
            m_GetFriendAlbumIndexError = getFriendAlbumIndexError;

            Guid clGuid = Guid.NewGuid();
            RequestData tempData = new RequestData(clGuid);
            tempData.httpHead.HTTPHost = albumJSURL;
            tempData.DataRequestToResponse = new FriendAccountArgs(clGuid,sFriendAccountName);

            Callback clTempCallback = new Callback();
            clTempCallback.AddResponseDelegate(new NetCallBackDelegate_Response(AlbumListResponseCallback));
            clTempCallback.AddErrorDelegate(new NetCallBackDelegate_Error(AlbumListErrCallback));
            // The callback is attached directly because this hand-built request has no encoder to
            // do it.
            tempData.CallbackFunc = clTempCallback;

            tempData.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(tempData);

        }

        private GlobalDelegateWithPostArgs m_GetFriendAlbumIndexResponse;

        private GlobalDelegateWithPostArgs m_GetFriendAlbumIndexError;

        /// <summary>
        /// Reports the error code with the carried friend name to the stored album-list error
        /// delegate, or only logs when that delegate or the args are missing.
        /// </summary>
        public void AlbumListErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            if (m_GetFriendAlbumIndexError != null)
            {
                if (requestData.DataRequestToResponse is FriendAccountArgs)
                {
                    m_GetFriendAlbumIndexError(new GetFriendAlbumIndexErrorArgs(errCode, (requestData.DataRequestToResponse as FriendAccountArgs).m_sAccountName));
                }
                else
                {
                    PhoebeGlobalTrace.WriteMsgLog("AlbumListErrCallback args is not FriendAccountArgs", true);
                }

            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_GetFriendAlbumIndexError is null", true);
            }

        }

        public void AlbumListResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            // Album lists are decoded with the FriendAlbum sequence type. Success here is judged
            // by decodeJsStatus equal to Ok, not by a ServerAPIStatus.
            GetAlbumsListResult result = ServerAPI.ServerAPILib.DecodeGetAlbumsList(responseData, AlbumSeqType.FriendAlbum);

            if (m_GetFriendAlbumIndexResponse != null)
            {
                if (responseData.DataRequestToResponse is FriendAccountArgs)
                {
                    if (result.decodeJsStatus == StatusCode.Ok)
                    {
                        m_GetFriendAlbumIndexResponse(new GetFriendAlbumIndexResponseArgs(result, true, (responseData.DataRequestToResponse as FriendAccountArgs).m_sAccountName));
                    }
                    else
                    {
                        m_GetFriendAlbumIndexResponse(new GetFriendAlbumIndexResponseArgs(result, false, (responseData.DataRequestToResponse as FriendAccountArgs).m_sAccountName));
                    }
                }
                else
                {
                    PhoebeGlobalTrace.WriteMsgLog("AlbumListResponseCallback args is not FriendAccountArgs", true);
                }

            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_GetFriendAlbumIndexResponse is null", true);
            }

        }
        #endregion


        #region 获取好友相册照片
        /// <summary>
        /// This static lock serialises the storing of delegates and the submitting of photo-list
        /// requests. That includes the retry path, which re-enters GetPhotoIndex from
        /// GetPrivatePhotoIndexResponseCallBack.
        /// </summary>
        private static readonly object lockPhotoListProcess = new object();
        public void GetPhotoIndex(string photoJSURL, string sFriendAccountName, long albumID, GlobalDelegateWithPostArgs getFriendPhotoIndexResponse, 
                                                                                GlobalDelegateWithPostArgs getFriendPhotoIndexError)
        {
            lock (lockPhotoListProcess)
            {
                // The delegates are replaced before the URL check. An empty URL still overwrites
                // them, even though no request goes out and neither delegate is called.
                m_GetFriendPhotoIndexResponse = getFriendPhotoIndexResponse;
                m_GetFriendPhotoIndexError = getFriendPhotoIndexError;

                // A null or empty script URL is logged with the album id, and the method returns
                // without notifying the caller.
                if (photoJSURL == null || "" == photoJSURL)
                {
                    string tempStr = "Friend GetPhotoList The JSURL is Empty album " + albumID;
                    PhoebeGlobalTrace.WriteMsgLog(tempStr, true);
                    return;
                }

                Guid clGuid = Guid.NewGuid();
                RequestData tempData = new RequestData(clGuid);
                // Friend name and album id ride along so PhotoListErrCallback can request a fresh
                // URL for the same album if the current one has expired.
                tempData.DataRequestToResponse = new GetFriendPhotoArgs(clGuid,sFriendAccountName, albumID);
                tempData.httpHead.HTTPHost = photoJSURL;

                Callback clTempCallback = new Callback();
                clTempCallback.AddErrorDelegate(new NetCallBackDelegate_Error(PhotoListErrCallback));
                clTempCallback.AddResponseDelegate(new NetCallBackDelegate_Response(PhotoListResponseCallback));
                tempData.CallbackFunc = clTempCallback;

                tempData.ResponseUsingFile = false;
                ThreadsManager.ThreadsManager.OtherAPI(tempData);
            }

        }


        private GlobalDelegateWithPostArgs m_GetFriendPhotoIndexResponse;

        private GlobalDelegateWithPostArgs m_GetFriendPhotoIndexError;


        /// <summary>
        /// 获取相片列表失败
        /// </summary>
        public void PhotoListErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            // A missing or wrong args type is logged with the error code and ends handling.
            // Without the album id, no retry or report is possible.
            GetFriendPhotoArgs photoArgs = requestData.DataRequestToResponse as GetFriendPhotoArgs;
            if (photoArgs==null)
            {
                PhoebeGlobalTrace.WriteMsgLog("PhotoListErrCallback args is not GetFriendPhotoArgs " + errCode, true);
                return;
            }
           
            string tempStr = "GetPhotoList error,ErrorCode " + errCode + " Friend is " + photoArgs.m_sFriendAccountName + " albumID is " + photoArgs.m_lAlbumID;
            PhoebeGlobalTrace.WriteMsgLog(tempStr, true);

            // An expired script URL (JsUrlOverdue, compared as int values) starts a refetch
            // instead of reporting. The chain is GetPrivateAndPassAlbumJSURL, then
            // GetPrivatePhotoIndexResponseCallBack, then GetPhotoIndex with the new URL, then back
            // to these photo-list handlers. The error delegate is not called on this path.
            if ((int)errCode == (int)ErrorCode.JsUrlOverdue)
            {
                //重新获取新的jsurl，再获取相片列表
                GetPrivateAndPassAlbumJSURL(photoArgs.m_lAlbumID,photoArgs.m_sFriendAccountName);
            }
            else
            {
                if (m_GetFriendPhotoIndexError != null)
                {
                    m_GetFriendPhotoIndexError(new GetFriendPhotoIndexErrorArgs(errCode, photoArgs.m_sFriendAccountName, photoArgs.m_lAlbumID));
                }
                else
                {
                    PhoebeGlobalTrace.WriteMsgLog("m_GetFriendPhotoIndexError is null", true);
                }

            }

        }



        /// <summary>
        /// Decodes first. After confirming the args type, it passes the result to the stored
        /// response delegate, flagged true only when decodeJsStatus is Ok.
        /// </summary>
        public void PhotoListResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            GetPhotosListResult result = ServerAPI.ServerAPILib.DecodeGetPhotosList(responseData, PhotoSeqType.FriendPhoto);

            GetFriendPhotoArgs photoArgs = responseData.DataRequestToResponse as GetFriendPhotoArgs;
            if (photoArgs == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("PhotoListResponseCallback args is not GetFriendPhotoArgs " + result.decodeJsStatus, true);
                return;
            }

            if (m_GetFriendPhotoIndexResponse != null)
            {
                if (result.decodeJsStatus == StatusCode.Ok)
                {
                    m_GetFriendPhotoIndexResponse(new GetFriendPhotoIndexResponseArgs(result, true, photoArgs.m_sFriendAccountName,photoArgs.m_lAlbumID));
                }
                else
                {
                    m_GetFriendPhotoIndexResponse(new GetFriendPhotoIndexResponseArgs(result, false, photoArgs.m_sFriendAccountName, photoArgs.m_lAlbumID));
                }

            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_GetFriendPhotoIndexResponse is null", true);
            }

        }

        /// <summary>
        /// Asks the server for the album's photo index using the logged-in user's username and
        /// token from AccountInfo. The friend name is not sent; it is carried only in
        /// GetFriendPhotoArgs for the follow-up call.
        /// </summary>
        public void GetPrivateAndPassAlbumJSURL(long albumID, string sFriendAccountInfo)
        {
            Callback clTempCallback = new Callback();
            clTempCallback.AddErrorDelegate(new NetCallBackDelegate_Error(GetPrivatePhotoIndexErrorCallBack));
            clTempCallback.AddResponseDelegate(new NetCallBackDelegate_Response(GetPrivatePhotoIndexResponseCallBack));
            Guid clGuid = Guid.NewGuid();
            RequestData tempData = ServerAPILib.EncodeGetPrivateAlbumPhotoIndex(clGuid, clTempCallback, albumID, AccountInfo.username, AccountInfo.token);
            if (tempData == null)
            {
                string errMsg = "GetPrivateAndPassAlbumJSURL RequestData is null";
                PhoebeGlobalTrace.WriteMsgLog(errMsg, true);
                return;
            }

            tempData.DataRequestToResponse = new GetFriendPhotoArgs(clGuid, sFriendAccountInfo, albumID);
            tempData.ResponseUsingFile = false;
            ThreadsManager.ThreadsManager.OtherAPI(tempData);
        }

        /// <summary>
        /// On SUCCESS it re-issues GetPhotoIndex with the fresh PhotoJs and the photo delegates
        /// currently stored, so the result reaches whichever caller last set them. Any other status
        /// is only logged, and neither delegate is called.
        /// </summary>
        private void GetPrivatePhotoIndexResponseCallBack(Guid GID, ResponseData responseData, string stag)
        {
            GetPrivateAlbumPhotoIndexResult getPrivatePhotoIndexResult = ServerAPI.ServerAPILib.DecodeGetPrivateAlbumPhotoIndex(responseData);

            GetFriendPhotoArgs photoArgs = responseData.DataRequestToResponse as GetFriendPhotoArgs;
            if (photoArgs == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("GetPrivatePhotoIndexResponseCallBack args is not GetFriendPhotoArgs " + getPrivatePhotoIndexResult.Status, true);
                return;
            }

            if (getPrivatePhotoIndexResult.Status == ServerAPIStatus.SUCCESS)
            {
                GetPhotoIndex(getPrivatePhotoIndexResult.PhotoJs, photoArgs.m_sFriendAccountName, photoArgs.m_lAlbumID, m_GetFriendPhotoIndexResponse, m_GetFriendPhotoIndexError);
            }
            else
            {
                string tempStr = "GetPrivateAndPassAlbumJSURL status is " + getPrivatePhotoIndexResult.Status + " Friend is " + photoArgs.m_sFriendAccountName + " AlbumID is " + photoArgs.m_lAlbumID;
                PhoebeGlobalTrace.WriteMsgLog(tempStr, true);
                return;
            }
        }

        /// <summary>
        /// A network failure while refetching the URL is only logged. The caller whose photo-list
        /// request expired receives no error delegate call.
        /// </summary>
        private void GetPrivatePhotoIndexErrorCallBack(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            GetFriendPhotoArgs photoArgs = requestData.DataRequestToResponse as GetFriendPhotoArgs;
            if (photoArgs == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("GetPrivatePhotoIndexErrorCallBack args is not GetFriendPhotoArgs " + errCode, true);
                return;
            }
            string tempStr = "Friend GetPrivateAndPassAlbumJSURL ErrorCode is " + errCode + "  " + photoArgs.m_sFriendAccountName + " " + photoArgs.m_lAlbumID;
            PhoebeGlobalTrace.WriteMsgLog(tempStr, true);
            return;

        }
        #endregion


        #region 下载照片



        /// <summary>
        /// Three checks run first: the target folder must pass DownloadTagetPath, the URL must be
        /// non-empty, and a download path must be built. Any failure is logged and returns without
        /// calling either delegate. The request then goes to one of two ThreadsManager queues
        /// depending on the operation type.
        /// </summary>
        public void DownloadPhotoByURL(DownloadFriendPhotoArgs args, GlobalDelegateWithPostArgs downloadResponse, GlobalDelegateWithPostArgs downloadError)
        {
            this.m_DownloadFriendPhotoResponse = downloadResponse;
            this.m_DownloadFriendPhotoError = downloadError;

            if (!NetAlbumDownloadHelperBase.DownloadTagetPath(args.m_sTargetFolderPath))
            {
                PhoebeGlobalTrace.WriteMsgLog("friend downloadTargetPath Failed", true);
                return;
            }

            if (string.IsNullOrEmpty(args.m_sURL))
            {
                PhoebeGlobalTrace.WriteMsgLog("friend downloadPhotoURL is null", true);
                return;
            }

            // The photo's description attribute, read from the friend data store by account, album
            // and photo id, is one input to the file path built below.
            string photoDesc = MyFriendDataOperaion.UniqueInstance.GetFriendPhotoAttribute(args.m_sAccountName, 
                                            args.albumID, args.photoID, XmlConstStringDefine.sFriAlbum_PhotoElement_DescAttribute);
            string downloadPath = NetAlbumDownloadHelperBase.BuildDownloadPhotoPath(args.m_sURL, photoDesc, args.m_Guid, args.m_sTargetFolderPath);

            if (string.IsNullOrEmpty(downloadPath))
            {
                PhoebeGlobalTrace.WriteMsgLog("friend Build DownloadPhotoPath is null", true);
                return;
            }
            // The planned path is written back into the caller's args object, so the error handler
            // can report where the file was meant to go.
            args.m_sPhotoPath = downloadPath;


            // The request reuses args.m_Guid instead of a new Guid, so its id matches the one the
            // caller created the args with.
            RequestData tempData = new RequestData(args.m_Guid);
            tempData.httpHead.HTTPHost = args.m_sURL;

            Callback clTempCallback = new Callback();
            // The tag is set on the callback, but the download handlers here do not read sTag.
            clTempCallback.m_sTag = "friendUrl";
            clTempCallback.AddErrorDelegate(new NetCallBackDelegate_Error(DownloadBackgroundPhotosErrCallback));
            clTempCallback.AddResponseDelegate(new NetCallBackDelegate_Response(DownloadPhotosResponseCallback));
            tempData.CallbackFunc = clTempCallback;
            // With ResponseUsingFile true, the reply body is saved to downloadPath instead of
            // being held in memory.
            tempData.ResponseFile = downloadPath;
            tempData.ResponseUsingFile = true;

            tempData.DataRequestToResponse = args;

            // Maps operation types to transport types: RightDownLoadBigPhoto to FriendRightPhoto,
            // ShowRightNotExist to RightNotExist, and FriendAlbumCoverImage (below) to
            // FriendAlbumCoverImage. Any other type keeps the RequestData default.
            if (args.m_FriendOperationType == OperationType.RightDownLoadBigPhoto)
            {
                tempData.TransportType = TransType.FriendRightPhoto;
            }
            else if (args.m_FriendOperationType == OperationType.ShowRightNotExist)
            {
                tempData.TransportType = TransType.RightNotExist;
            }

            // Cover images go through the general OtherAPI queue; every other operation type goes
            // through ThumbnailDownload.
            if (args.m_FriendOperationType == OperationType.FriendAlbumCoverImage)
            {
                tempData.TransportType = TransType.FriendAlbumCoverImage;
                ThreadsManager.ThreadsManager.OtherAPI(tempData);
            }
            else
            {
                ThreadsManager.ThreadsManager.ThumbnailDownload(tempData);
            }

        }


        private GlobalDelegateWithPostArgs m_DownloadFriendPhotoResponse;

        private GlobalDelegateWithPostArgs m_DownloadFriendPhotoError;




        /// <summary>
        /// Copies the carried identifiers, operation type and planned path into a
        /// DownloadFriendPhotoErrorArgs for the stored error delegate, or only logs.
        /// </summary>
        private void DownloadBackgroundPhotosErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string sTag)
        {
            DownloadFriendPhotoArgs photoArgs = requestData.DataRequestToResponse as DownloadFriendPhotoArgs;
            if (photoArgs == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("DownloadBackgroundPhotosErrCallback is not DownloadFriendPhotoArgs " + errCode, true);
                return;
            }

            if (m_DownloadFriendPhotoError != null)
            {
                DownloadFriendPhotoErrorArgs fErrorArgs = new DownloadFriendPhotoErrorArgs();
                fErrorArgs.errorCode = errCode;
                fErrorArgs.OperationType = (int)photoArgs.m_FriendOperationType;
                fErrorArgs.albumID = photoArgs.albumID;
                fErrorArgs.photoID = photoArgs.photoID;
                fErrorArgs.sPhotoPath = photoArgs.m_sPhotoPath;
                fErrorArgs.sFriendAccountName = photoArgs.m_sAccountName;

                m_DownloadFriendPhotoError(fErrorArgs);
            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_DownloadFriendPhotoError is null", true);
            }


        }

        private void DownloadPhotosResponseCallback(Guid GID, ResponseData responseData, string sTag)
        {
            DownloadFriendPhotoArgs photoArgs = responseData.DataRequestToResponse as DownloadFriendPhotoArgs;
            if (photoArgs == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("DownloadPhotosResponseCallback is not DownloadFriendPhotoArgs", true);
                return;
            }

            if (m_DownloadFriendPhotoResponse != null)
            {
                DownloadFriendPhotoResponseArgs fResponseArgs = new DownloadFriendPhotoResponseArgs();
                fResponseArgs.OperationType = (int)photoArgs.m_FriendOperationType;
                fResponseArgs.albumID = photoArgs.albumID;
                fResponseArgs.photoID = photoArgs.photoID;
                // The reported path comes from the network layer's ResponseDataFile, not from the
                // path saved in args.
                fResponseArgs.sPhotoPath = responseData.ResponseDataFile;
                fResponseArgs.sFriendAccountName = photoArgs.m_sAccountName;

                m_DownloadFriendPhotoResponse(fResponseArgs);

            }
            else
            {
                PhoebeGlobalTrace.WriteMsgLog("m_DownloadFriendPhotoResponse is null", true);
            }

          
        }


        #endregion
    }



    //添加好友


    #region 添加 查看好友
    public class AddFriendIndexErrorArgs : DelegateBasePostArgs
    {
        public ErrorCode m_ErrCode;
        public string m_sAccountName;

        public AddFriendIndexErrorArgs(ErrorCode errCode, string sAccountName)
        {
            m_ErrCode = errCode;
            m_sAccountName = sAccountName;
        }
    }

    public class AddFriendIndexResponseArgs : DelegateBasePostArgs
    {
        /// <summary>
        /// True only when the decoded Status was SUCCESS; m_GetIndexResult holds the decoded result
        /// either way.
        /// </summary>
        public bool m_IsSuccess;
        public GetAlbumIndexUrlResult m_GetIndexResult;
        public string m_sAccountName;

        public AddFriendIndexResponseArgs(GetAlbumIndexUrlResult indexResult, bool bSuccess, string sAccountName)
        {
            m_GetIndexResult = indexResult;
            m_IsSuccess = bSuccess;
            m_sAccountName = sAccountName;
        }
    }

    public class GetFriendAlbumIndexResponseArgs : DelegateBasePostArgs
    {
        /// <summary>
        /// True only when decodeJsStatus was Ok; the decoded list result is kept either way.
        /// </summary>
        public bool m_IsSuccess;
        public GetAlbumsListResult m_AlbumsListResult;
        public string m_sAccountName;

        public GetFriendAlbumIndexResponseArgs(GetAlbumsListResult albumsListResult, bool bSuccess, string sAccountName)
        {
            m_AlbumsListResult = albumsListResult;
            m_IsSuccess = bSuccess;
            m_sAccountName = sAccountName;
        }
    }

    public class GetFriendAlbumIndexErrorArgs : DelegateBasePostArgs
    {
        public ErrorCode m_ErrCode;
        public string m_sAccountName;

        public GetFriendAlbumIndexErrorArgs(ErrorCode errCode, string sAccountName)
        {
            m_ErrCode = errCode;
            m_sAccountName = sAccountName;
        }
    }

    public class GetFriendPhotoIndexResponseArgs : DelegateBasePostArgs
    {
        /// <summary>
        /// True only when the photo list's decodeJsStatus was Ok.
        /// </summary>
        public bool m_IsSuccess;
        public GetPhotosListResult m_PhotoListResult;
        public string m_sAccountName;
        public long m_AlbumID;

        public GetFriendPhotoIndexResponseArgs(GetPhotosListResult photosListResult, bool bSuccess, string sAccountName, long albumID)
        {
            m_PhotoListResult = photosListResult;
            m_IsSuccess = bSuccess;
            m_sAccountName = sAccountName;
            m_AlbumID = albumID;
        }
    }

    public class GetFriendPhotoIndexErrorArgs : DelegateBasePostArgs
    {
        public ErrorCode m_ErrCode;
        public string m_sAccountName;
        public long m_albumID;

        public GetFriendPhotoIndexErrorArgs(ErrorCode errCode, string sAccountName, long albumID)
        {
            m_ErrCode = errCode;
            m_sAccountName = sAccountName;
            m_albumID = albumID;
        }
    }

    #endregion

    #region 下载照片

    /// <summary>
    /// Serves as both the input to DownloadPhotoByURL and the request's DataRequestToResponse; its
    /// Guid also becomes the RequestData id.
    /// </summary>
    public class DownloadFriendPhotoArgs : BaseDataRequestToResponse
    {
        public string m_sURL;           //非空  下载URL

        public long albumID;
        public long photoID;

        public OperationType m_FriendOperationType;  //下载行为

        public string m_sTargetFolderPath;  //非空
        public string m_sAccountName;
        /// <summary>
        /// Filled in by DownloadPhotoByURL once the download path is built; callers do not need to
        /// set it.
        /// </summary>
        public string m_sPhotoPath;

        public DownloadFriendPhotoArgs(Guid guid)
            : base(guid)
        {
        }

    }

    /// <summary>
    /// 下载照片成功
    /// </summary>
    public class DownloadFriendPhotoResponseArgs : DelegateBasePostArgs
    {
        public long albumID;
        public long photoID;
        public string sFriendAccountName;
        public string sPhotoPath;

        /// <summary>
        /// Holds the OperationType enum value cast to int.
        /// </summary>
        public int OperationType;
    }

    /// <summary>
    /// 下载相片失败
    /// </summary>
    public class DownloadFriendPhotoErrorArgs : DelegateBasePostArgs
    {
        public long albumID;
        public long photoID;
        public string sFriendAccountName;
        public string sPhotoPath;
        public int OperationType;

        public ErrorCode errorCode;
    }

    #endregion

    #region 
    //获取旧索引传的参数
    public class FriendAccountArgs : BaseDataRequestToResponse
    {
        /// <summary>
        /// Carries the raw account name through both the add-friend index lookup and the album-list
        /// fetch.
        /// </summary>
        public string m_sAccountName;

        public FriendAccountArgs(Guid guid, string sAccountName)
            : base(guid)
        {
            m_sAccountName = sAccountName;
        }
    }


    /// <summary>
    /// Carries the friend and album through the photo-list request and the private-index refetch
    /// that follows an expired URL.
    /// </summary>
    public class GetFriendPhotoArgs : BaseDataRequestToResponse
    {
        public string m_sFriendAccountName;
        public long m_lAlbumID;            

        public GetFriendPhotoArgs(Guid guid, string sAccountName, long albumID)
            : base(guid)
        {
            m_sFriendAccountName = sAccountName;
            m_lAlbumID = albumID;
        }
    }


    #endregion
}
