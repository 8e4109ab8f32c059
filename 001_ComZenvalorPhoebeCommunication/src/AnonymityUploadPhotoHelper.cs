/*
 * Queues a batch of local photo files for anonymous print upload and then sends one upload request
 * per file. AnonymityUploadPhoto shows the wait cursor and calls PrepareAnonymityUploadPhotoData.
 * That method builds an OperationTranDataManager holding one UploadTranDataInfo per existing file,
 * puts a monitor job with a thumbnail on screen for each one, and registers the manager with
 * GlobalTranDataManager under the operation Guid. PrepareAnonymityUploadRequestData then finds the
 * manager by that Guid and posts the requests through ThreadsManager. Server replies come back to
 * AnonymityUploadPhotoResponseCallBack, which updates the monitor job, calls the caller's callback
 * stored with each file and hands the job to print processing. The static IsStopAllUploadTranJob
 * flag is cleared during preparation and checked again before jobs are shown and before requests
 * are sent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.IO;
using System.Windows.Media.Imaging;

namespace Com.Zenvalor.Phoebe.Communication 
{
    #region 匿名用户上传照片功能类
    /// <summary>
    /// Only one instance exists for the whole process, because the constructor is private and the
    /// object is reached through UniqueInstance.
    /// </summary>
    public class AnonymityUploadPhotoHelper : NetAlbumUploadPhotoBaseHelper
    {
        /// <summary>
        /// Marked volatile so that, with the double-checked lock in UniqueInstance, other threads
        /// never see a reference to a half-built object.
        /// </summary>
        private static volatile AnonymityUploadPhotoHelper instance = null;
        private static object syncRoot = new Object();

        //匿名用户上传照片的照片的最大和最小宽度
        public static int AnonymityUploadPhotoWidth = 2000;
        public static int AnonymityUploadPhotoHeight = 1600;

        private AnonymityUploadPhotoHelper()
        { }

        /// <summary>
        /// The outer null check skips the lock once the instance exists. The inner check inside the
        /// lock stops two threads that both saw null from creating two instances.
        /// </summary>
        public static AnonymityUploadPhotoHelper UniqueInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new AnonymityUploadPhotoHelper();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// PrepareAnonymityUploadPhotoData must run before the request step, because it is what
        /// registers the OperationTranDataManager that PrepareAnonymityUploadRequestData looks up
        /// by opGuid.
        /// </summary>
        public void AnonymityUploadPhoto(Guid opGuid, List<PrintUploadFileParam> m_PrintUploadObjects, OperationType operationType, string tag, AnonymityUploadPhotoCallBack otherResDelegate)
        {
            this.InitUploadJobMonitor();
            
            //对于此功能，只开一个运行队列就可以了
            this.InitUploadJobManage();

            // The cursor is changed through the dispatcher because MainWindow belongs to the UI
            // thread. The check on Application.Current skips this step when no WPF application
            // object exists.
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    Application.Current.MainWindow.Cursor = Cursors.Wait;
                }));
            }

            this.PrepareAnonymityUploadPhotoData(opGuid, m_PrintUploadObjects, operationType, otherResDelegate);
            OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(opGuid);
            if (opTranDataManager == null)
            {
                return;
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    Application.Current.MainWindow.Cursor = Cursors.Arrow;
                }));
            }

            // Only files that existed on disk got an entry, so the count is zero when none of the
            // paths exist, and then no request is sent.
            if (opTranDataManager.TranDataCount > 0)
            {
                this.PrepareAnonymityUploadRequestData(opGuid);
            }
        }

        /// <summary>
        /// 为匿名用户批量上传匿名照片准备上传的数据
        /// </summary>
        /// <param name="operationGuid">该操作的管理指标</param>
        /// <param name="m_PrintUploadObjects">需要上传的图片列表</param>
        /// <param name="operationType">打印上传操作类型是PrintUpload</param>
        /// <param name="otherResDelegate">照片上传成功后的回调</param>
        private void PrepareAnonymityUploadPhotoData(Guid operationGuid, List<PrintUploadFileParam> m_PrintUploadObjects, OperationType operationType, AnonymityUploadPhotoCallBack otherResDelegate)
        {
            // Collects one entry per file. It is added to the global registry only at the end of
            // this method, so a lookup by operationGuid before that point finds nothing.
            OperationTranDataManager opTranDataManager = new OperationTranDataManager(operationGuid, UploadPhotoType.AnonymityPrintPhoto);
            opTranDataManager.OperationTypeProperty = operationType;
            TranJob currentTranJob = null;
            // Clears the shared stop flag so that an earlier stop does not block this new batch.
            IsStopAllUploadTranJob = false;

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    // NumberTotal is raised by the full requested count up front, and the part
                    // that never reaches the monitor is taken back off after the loop.
                    TranJobsManager.UniqueInstanceUp.IsAddMonitorJobProperty = true;
                    TranJobsManager.UniqueInstanceUp.NumberTotal += m_PrintUploadObjects.Count;
                    TranJobsManager.UniqueInstanceUp.IsAddMonitorJobProperty = false;
                }));
            }

            int monitorCount = 0;

            ///扫面照片列表，处理每个没有上传的照片
            for (int nIndex = 0; nIndex < m_PrintUploadObjects.Count; nIndex++)
            {
                // A missing file gets no entry and no monitor job. It is only subtracted back out
                // of NumberTotal after the loop.
                if (File.Exists(m_PrintUploadObjects[nIndex].sFilePath))
                {
                    //生成一个上传文件的Guid（该Guid在整个客户端都唯一）
                    Guid sGUID = Guid.NewGuid();
                    //准备上传参数
                    //准备上传数据
                    UploadTranDataInfo uploadTranDataInfo = new UploadTranDataInfo(sGUID, m_PrintUploadObjects[nIndex].sFilePath, UploadOperationType.PrintUpload);
                    // g_NotPhotoSeq is the same sequence value later passed into UploadPhotoArgs
                    // when the request is built.
                    uploadTranDataInfo.PhotoSeqIndexProperty = PhoebeGlobalValue.g_NotPhotoSeq;
                    uploadTranDataInfo.IsAnoymityTranJobProperty = true;
                    uploadTranDataInfo.UploadPhotoTypeProperty = UploadPhotoType.AnonymityPrintPhoto;
                    uploadTranDataInfo.WidthProperty = m_PrintUploadObjects[nIndex].iWidth;
                    uploadTranDataInfo.HeightProperty = m_PrintUploadObjects[nIndex].iHeight;
                    uploadTranDataInfo.PhotoIDProperty = 0;
                    // The callback is stored on each file's entry, so
                    // AnonymityUploadProcessTranJobUI can call it once for every file that uploads
                    // successfully.
                    uploadTranDataInfo.AnonymityUploadPhotoCallBackProperty = otherResDelegate;

                    opTranDataManager.Add(uploadTranDataInfo);

                    //创建监控需要的数据
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        // The UploadTranJob is built on the UI thread. The currentTranJob variable
                        // it is assigned to is captured by the thumbnail lambda below.
                        currentTranJob = new UploadTranJob(uploadTranDataInfo);
                    }));

                    //从本地缓存文件中获取缩略图数据。
                    string sDataFilePath = PhoebeGlobalThumbNailManager.IsThumbnailCacheFileExists(m_PrintUploadObjects[nIndex].sFilePath);
                    // The cache lookup returns a path, or null or empty when there is no cache
                    // file. In that case a thumbnail data file is generated from the photo using
                    // FileManager.s_DecoderHeight.
                    if (string.IsNullOrEmpty(sDataFilePath))
                    {
                        sDataFilePath = PhoebeGlobalThumbNailManager.SaveThumbnailData(m_PrintUploadObjects[nIndex].sFilePath, FManager.FileManager.s_DecoderHeight, true, false, true);
                    }

                    System.Windows.Size thumbnailSize;
                    System.Windows.Media.Imaging.BitmapSource btAddPhoto = PhoebeGlobalImage.GetThumbnailFromDataFile(sDataFilePath, out thumbnailSize);
                    // When no thumbnail can be read, the entry stays in opTranDataManager and is
                    // still sent, but no monitor job is shown and monitorCount is not raised.
                    if (btAddPhoto != null)
                    {
                        // Freezing lets the bitmap, created on this thread, be used inside the
                        // dispatcher call that assigns it to the job.
                        btAddPhoto.Freeze();
                        if (Application.Current != null)
                        {
                            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                            {
                                currentTranJob.Thumbnail = btAddPhoto;
                                // The stop flag is read when the dispatcher runs this code, so a
                                // stop that comes in during the loop keeps later jobs out of the
                                // monitor.
                                if (currentTranJob != null && !NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob)
                                {
                                    TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Add(currentTranJob);
                                    monitorCount++;
                                    // A file that fails the format check still appears in the
                                    // monitor, marked with the format error. The same check makes
                                    // PrepareAnonymityUploadRequestData skip it when sending.
                                    if (!IsUploadFileFarmatRight(uploadTranDataInfo))
                                    {
                                        SetCurrentTranJobErrorInfo(currentTranJob as UploadTranJob, "SID_UploadPhotoError_Caption_FormatError", "SID_UploadPhotoError_FormatError");
                                    }
                                }
                            }));
                        }
                    }
                }
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                {
                   TranJobsManager.UniqueInstanceUp.IsAddMonitorJobProperty = true;
                   // Undoes the surplus added to NumberTotal before the loop: a file that is
                   // missing, has no thumbnail, or was stopped got counted there but never reached
                   // the monitor. Example: 5 requested, 4 queued, 3 shown gives 5 + (3 - 5) = 3.
                   TranJobsManager.UniqueInstanceUp.NumberTotal += (monitorCount - m_PrintUploadObjects.Count);
                   TranJobsManager.UniqueInstanceUp.IsAddMonitorJobProperty = false;
                }));
            }

            // Saves the transfer-job XML only after every job for this batch has been created.
            FManager.FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
            // Registration is the last step. AnonymityUploadPhoto finds the manager by its Guid
            // right after this method returns.
            GlobalTranDataManager.UniqueInstance.Add(opTranDataManager);
        }

        /// <summary>
        /// 通过操作Guid找到待上传的照片，逐个发送匿名上传请求。
        /// </summary>
        /// <param name="opGuid">操作Guid</param>
        private void PrepareAnonymityUploadRequestData(Guid opGuid)
        {
            // Returns early if a stop was requested between preparation and sending.
            if (NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob)
            {
                return;
            }

            OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(opGuid);
            if (opTranDataManager == null)
            {
                return;
            }

            UploadTranDataInfo uploadTranDataInfo = null;

            // The values are walked with a manual enumerator. Any exception from MoveNext ends the
            // walk quietly, and requests already posted stay posted.
            var ie = opTranDataManager.TranDataInfoDicProperty.Values.GetEnumerator();
            bool bMoveSuccess = false;

            try
            {
                bMoveSuccess = ie.MoveNext();
            }
            catch (Exception)
            {
                return;
            }

            while (bMoveSuccess)
            {
                // Entries that are not UploadTranDataInfo are skipped.
                uploadTranDataInfo = ie.Current as UploadTranDataInfo;
                if (uploadTranDataInfo == null)
                {
                    try
                    {
                        bMoveSuccess = ie.MoveNext();
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    continue;
                }

                // This is the same format check used during preparation, so files already marked
                // with the format error are not sent.
                if (!IsUploadFileFarmatRight(uploadTranDataInfo))
                {
                    try
                    {
                        bMoveSuccess = ie.MoveNext();
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    continue;
                }

                // Requests are posted one after another, one for each entry that passes the
                // checks.
                this.PostSingleAnoymityUploadPhotoRequest(uploadTranDataInfo, opTranDataManager.OperationTypeProperty);
                try
                {
                    bMoveSuccess = ie.MoveNext();
                }
                catch (Exception)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Builds one request with three callbacks: PhotoAddErrCallback for errors,
        /// AnonymityUploadPhotoResponseCallBack for the reply and AddPhotoProcessMonitor for send
        /// progress. The file's Guid is the request id, so the reply handler gets it as GID and
        /// uses it to find the monitor job.
        /// </summary>
        public void PostSingleAnoymityUploadPhotoRequest(UploadTranDataInfo upInfo, OperationType opType)
        {
            Callback callback = new Callback();
            callback.AddErrorDelegate(new NetCallBackDelegate_Error(this.PhotoAddErrCallback));
            callback.AddResponseDelegate(new NetCallBackDelegate_Response(this.AnonymityUploadPhotoResponseCallBack));
            callback.AddSendDelegate(new NetCallBackDelegate_Trans(this.AddPhotoProcessMonitor));

            RequestData requestData = new RequestData(upInfo.GuidProperty, upInfo.FilePathProperty, callback);
            requestData.ResponseUsingFile = false;
            // Album ID and photo ID are both 0 for an anonymous upload. This object is read back
            // from responseData.DataRequestToResponse in the response callback.
            requestData.DataRequestToResponse = new UploadPhotoArgs(upInfo.GuidProperty, opType, 0, 0, upInfo.FilePathProperty, PhoebeGlobalValue.g_sAnonyPrintUploadPhoto, PhoebeGlobalValue.g_NotPhotoSeq);

            requestData.aid = 0;

            //解决Uoload Panel 上进行多次单独上传 宽高不正确的 Bug
            requestData.Width = upInfo.WidthProperty;
            requestData.Height = upInfo.HeightProperty;

            ThreadsManager.ThreadsManager.AnonymouesUpload(requestData);
        }

        /// <summary>
        /// The reply is decoded before the args check, so the status can still be logged when the
        /// args are missing. On SUCCESS the job and the UI are updated; on any other status the
        /// Guid, args and status go to m_UploadErrorProcess.
        /// </summary>
        private void AnonymityUploadPhotoResponseCallBack(Guid GID, ResponseData responseData, string stag)
        {
            AnonymousUploadPhotosResult uploadPhotoResult = ServerAPILib.DecodeAnonymousUploadPhoto(responseData);

            UploadPhotoArgs args = responseData.DataRequestToResponse as UploadPhotoArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("AnonymityUploadPhotoResponseCallBack args is not UploadPhotoArgs " + uploadPhotoResult.Status.ToString(), true);
                return;
            }

            if (ServerAPIStatus.SUCCESS == uploadPhotoResult.Status)
            {
                AnonymityUploadProcessTranJobUI(GID, uploadPhotoResult, args);
                this.UploadProcessUI();
            }
            else
            {
                m_UploadErrorProcess.ProcessTranCompletedError(GID, args, uploadPhotoResult.Status);
            }
        }

        /// <summary>
        /// Finds the monitor job by the file Guid. If there is no job, for example because no
        /// thumbnail could be read or a stop was requested, the Guid is added to m_LostList once
        /// and the caller's callback is not called.
        /// </summary>
        public void AnonymityUploadProcessTranJobUI(Guid photoGuid, AnonymousUploadPhotosResult uploadPhotoResult, UploadPhotoArgs args)
        {
            UploadTranJob currentTranJob = TranJobsManager.UniqueInstanceUp.GetTranJobByGuid(photoGuid) as UploadTranJob;
            if (currentTranJob == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("currentTranJob null", true);
                if (!FindLostGuid(photoGuid))
                {
                    m_LostList.Add(photoGuid);
                }
                return;
            }

            this.UploadProcessTranJobUI(currentTranJob, 0, 0);

            if (currentTranJob.m_UploadTranDataInfo.AnonymityUploadPhotoCallBackProperty != null)
            {
                // The caller receives the file Guid, the decoded server result and the request
                // args.
                currentTranJob.m_UploadTranDataInfo.AnonymityUploadPhotoCallBackProperty(photoGuid, uploadPhotoResult, args);
            }
            // Print processing runs after the caller's callback has returned.
            ProcessPrintTranJob(currentTranJob);
        }
    }
    #endregion

    #region 相片上传和相册进度条回显的回调类
    /// <summary>
    /// UploadPhotoFileProcess方法的参数
    /// </summary>
    public class UploadPhotoArgs : BaseDataRequestToResponse
    {
        /// <summary>
        /// Every field is set only by the constructor. The anonymous upload path passes 0 for both
        /// the album ID and the photo ID.
        /// </summary>
        public OperationType m_OperationType;
        public long m_albumID;
        public string m_sUploadFilePath;
        public long m_sPhotoID;
        public string m_sTag;
        public int m_iPhotoSeqIndex;        //照片的序列

        //构造函数，主要是用于上传照片网络返回参数和数据的构造
        public UploadPhotoArgs(Guid guid, OperationType opType, long albumID, long photoID, string sUploadFilePath, string tag, int photoSeqIndex)
            : base(guid)
        {
            this.m_OperationType = opType;
            this.m_albumID = albumID;
            this.m_sPhotoID = photoID;
            this.m_sUploadFilePath = sUploadFilePath;
            this.m_sTag = tag;
            this.m_iPhotoSeqIndex = photoSeqIndex;
        }
    }
    #endregion

    /// <summary>
    /// 用于检查照片的MD5值
    /// </summary>
    public class CheckMD5Args : BaseDataRequestToResponse
    {
        /// <summary>
        /// Carries an operation Guid in addition to the per-request Guid passed to the base class.
        /// </summary>
        public Guid m_OpGuid;
        public CheckMD5Args(Guid guid, Guid opGuid)
            : base(guid)
        {
            m_OpGuid = opGuid;
        }
    }

    #region 打印多个文件作为打印操作的委托函数参数类
    /// <summary>
    /// Carries the album-creation args, the resulting album ID and a success flag to a delegate
    /// after a create-album reply.
    /// </summary>
    public class DeleagtePrintCreateAlbumResponseArgs : DelegateBasePostArgs
    {
        public NewAlbumArgs m_NewAlbumArgs;
        public long m_lAlbumID;
        public bool m_IsSuccess;

        public DeleagtePrintCreateAlbumResponseArgs(NewAlbumArgs args, long albumID, bool bSuccess)
        {
            this.m_NewAlbumArgs = args;
            this.m_lAlbumID = albumID;
            this.m_IsSuccess = bSuccess;
        }
    }

    /// <summary>
    /// Carries the album-creation args together with the error code when album creation fails.
    /// </summary>
    public class DeleagtePrintCreateAlbumErrorArgs : DelegateBasePostArgs
    {
        public NewAlbumArgs m_NewAlbumArgs;
        public ErrorCode m_ErrorCode;

        public DeleagtePrintCreateAlbumErrorArgs(NewAlbumArgs args, ErrorCode errCode)
        {
            this.m_ErrorCode = errCode;
            this.m_NewAlbumArgs = args;
        }
    }
    #endregion

    #region 提供给写真集上传的参数类
    /// <summary>
    /// Both constructors create a WaterMarkParam, so m_WaterMarkParam is never null after
    /// construction. The parameterless constructor leaves m_IsAddWaterMark false.
    /// </summary>
    public class AddWaterMarkArgs
    {
        public bool m_IsAddWaterMark;       //是否添加水印
        public WaterMarkParam m_WaterMarkParam;     //添加水印的参数信息

        public AddWaterMarkArgs()
        {
            m_WaterMarkParam = new WaterMarkParam();
        }

        public AddWaterMarkArgs(bool bIsAddWaterMark)
        {
            this.m_IsAddWaterMark = bIsAddWaterMark;
            m_WaterMarkParam = new WaterMarkParam();
        }
    }

    /// <summary>
    /// The four lists start out empty, so callers can append to them right away. sAlbumName and
    /// authType keep their default values until they are set.
    /// </summary>
    public class UploadPhotoBlogFootPrintObject
    {
        public string sAlbumName;
        public AuthType authType;
        public List<string> smallUrlList = new List<string>();
        public List<string> squareUrlList = new List<string>();
        public List<System.Drawing.Size> ofSizeList = new List<System.Drawing.Size>();
        public List<long> photoIdList = new List<long>();

    }
    #endregion
}
