/*
 * Handles the error callbacks for upload transfers. The disconnect and cancel-retry paths mirror
 * the download handler, and uploads share the counters, the monitor flags and the list reordering.
 * Callbacks that find no job record their guid in UploadTraningErrorHelper by category. A
 * disk-full error, or an album-not-exist status after a request, stops uploads for that album.
 * Both of those handlers delete recovery records, mark matching jobs as global errors on the UI
 * dispatcher, cancel waiting tasks through ThreadsManager and raise IsGlobalErrorCancelTraningJob
 * for transfers in progress. The static IsNewTranJobsError and m_lCurrentNotExistAlbumID keep
 * repeated reports from repeating that work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ThreadsManager;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class UploadErrorProcess : INetAlbumErrorProcess
    {
        /// <summary>
        /// Locked around the album-not-exist handling in ProcessTranCompletedError, so concurrent
        /// completion callbacks run ProcessNotExistAlbum one at a time.
        /// </summary>
        private static object albumNotExistAlbumObject = new object();           // 相册不存在同步对象  
        private static object uploadCompletedObject = new object();            // 上传过程中状态正常同步对象
        private static object uploadTranObject = new object();              // 正在传入过程中的同步对象
        /// <summary>
        /// Set by ProcessNotExistAlbum and ProcessUploadDiskFullSapce and never reset in this file.
        /// Once it is true, the disk-full handler returns at once, and the album handler skips its
        /// index rebuild and message window.
        /// </summary>
        public static bool IsNewTranJobsError = false;                      // 上传任务中有相册不存在
        /// <summary>
        /// Album ID of the last album-not-exist report, where 0 means none has been seen yet.
        /// </summary>
        private static long m_lCurrentNotExistAlbumID = 0;
       
        /// <summary>
        /// Counted up by Error_CancelTrying callbacks and compared with iTotalCancelTrans. Both are
        /// zeroed on a match or on a disconnect reset.
        /// </summary>
        public static int iCancelReTrans = 0;
        
      
        public static int iTotalCancelTrans = 0;
        
        /// <summary>
        /// Set to true on an album-not-exist status and inside the disk-full dispatcher delegate;
        /// this file never sets it back to false.
        /// </summary>
        public static bool IsAllTranJobGlobalError = false;             // 错误后，所有任务都视为Global错误
        /// <summary>
        /// 上传过程中的网络错误
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="errorCode"></param>
        public void ProcessTraningError(Guid guid, BaseDataRequestToResponse baseDataRequestToResponse, ErrorCode errorCode)
        {
            PhoebeGlobalTrace.WriteMsgLog("Upload error  is " + errorCode.ToString(), true);
            // Acts only if the upload monitor already shows a disconnect. It clears that flag,
            // re-enables UploadTry and zeroes the cancel counters on the dispatcher, and it always
            // returns.
            if (ErrorCode.Error_NetWorkDisconnect == errorCode)
            {
                if (TranJobsMonitor.UniqueInstanceUp.NetDisconnectErrorProperty
                    && Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                                            DispatcherPriority.Send,
                                                            new ThreadStart(
                                                                        delegate()
                                                                        {                                                                           
                                                                            TranJobsMonitor.UniqueInstanceUp.NetDisconnectErrorProperty = false;
                                                                            TranJobsMonitor.UniqueInstanceUp.TranJobIsCompleted = false;
                                                                            NetControlCallback.UploadTry = true;
                                                                            iCancelReTrans = 0;
                                                                            iTotalCancelTrans = 0;
                                                                        }
                                                                        ));
                }
                return;
            }
            if (errorCode == ErrorCode.Error_CancelTrying)
            {
                // For example, with iTotalCancelTrans at 2, the second cancel zeroes both counters
                // and sets UploadTry; earlier cancels only increment and return.
                iCancelReTrans++;
                if (iCancelReTrans == iTotalCancelTrans)
                {
                    iCancelReTrans = 0;
                    iTotalCancelTrans = 0;
                    NetControlCallback.UploadTry = true;

                }
                return;
            }
            int index = 0;
            // Besides the job, the lookup returns the job's index in the uncompleted list, which
            // the Error_None branch uses to move the job forward.
            TranJob currentTranJob = TranJobsManager.UniqueInstanceUp.GetTranJobByGuid(guid, out index);
            if (null == currentTranJob)
            {
                PhoebeGlobalTrace.WriteMsgLog("Upload error  is " + errorCode.ToString() + "not found tran job in monitor", true);        //上传数据错误
                //上传但没有相应的上传任务的情况
                /*    处理文件格式不支持没正确上传的问题          2010/02-04        */
                if (errorCode == ErrorCode.Error_None)         // 如果是重试，则添加重试动作
                {
                    UploadTraningErrorHelper.Add(guid, IsUploadTraningErrorEnum.Retry);
                }
                else if (errorCode == ErrorCode.Error_ImageCodecInfoNotFound)  // 如果是文件格式不支持，则添加文件格式不支持的动作
                {
                    UploadTraningErrorHelper.Add(guid, IsUploadTraningErrorEnum.FileForamt);
                }
                else
                {
                    UploadTraningErrorHelper.Add(guid, IsUploadTraningErrorEnum.UploadError);
                }
                if (errorCode == ErrorCode.Error_None)//重试
                {
                    // Unlike the download handler, the completed check runs here on the callback
                    // thread, and only the flag assignment is dispatched.
                    NetControlCallback.m_clThreadSleep.Set();
                    if (TranJobsMonitor.UniqueInstanceUp != null)
                    {
                        if (TranJobsMonitor.UniqueInstanceUp.TranJobIsCompleted)
                        {
                            return;
                        }
                        if (Application.Current != null)
                        {
                            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                                            DispatcherPriority.Send,
                                                            new ThreadStart(
                                                                        delegate()
                                                                        {
                                                                            TranJobsMonitor.UniqueInstanceUp.NetDisconnectErrorProperty = true;                                                                
                                                                        }));
                        }
                    }
                }
                // Every path with no matching job returns here, so the monitor refresh at the end
                // is skipped.
                return;
            }
            else if (errorCode == ErrorCode.Error_None)
            {
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                                            DispatcherPriority.Send,
                                                            new ThreadStart(
                                                                        delegate()
                                                                        {
                                                                            if (TranJobsMonitor.UniqueInstanceUp != null)
                                                                            {
                                                                                // If the monitor has completed, the job's retry flag
                                                                                // is cleared and it is not reordered.
                                                                                if (TranJobsMonitor.UniqueInstanceUp.TranJobIsCompleted)
                                                                                {
                                                                                    currentTranJob.IsRetryProperty = false;
                                                                                    return;
                                                                                }
                                                                                TranJobsMonitor.UniqueInstanceUp.NetDisconnectErrorProperty = true;                                                                      
                                                                            }
                                                                            // Moves a job at index 3 or later to the front under
                                                                            // the shared lock. For example, index 4 in a list of
                                                                            // 6 becomes index 0, while indexes 0 to 2 are left
                                                                            // alone.
                                                                            if (index >= 3 && index < TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Count)
                                                                            {
                                                                                lock (TranJobsManager.UnCompletedTranJob)
                                                                                {
                                                                                    TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Move(index, 0);
                                                                                }
                                                                            }
                                                                        }));
                }
                ProcessErrorString.ProcessWebException(currentTranJob, TranType.Upload);//发送的请求中的网络错误,其它错误看下面逻辑
                return;
            }
            else
            {
                ///////////////////后添加的代码:2010/02/04
                if (errorCode == ErrorCode.Error_DiskFullSpace)
                {
                    // The disk-full case returns before the monitor refresh below. The `as` cast
                    // yields null for a job that is not an UploadTranJob.
                    ProcessUploadDiskFullSapce(currentTranJob as UploadTranJob, ErrorCode.Error_DiskFullSpace);
                    return;
                }
                /////////////////后添加的代码结束                     
                ProcessErrorString.ProcessTraningError(currentTranJob, errorCode, TranType.Upload);
            }
            // Reached only for a known job with a code other than Error_None, disconnect,
            // cancel-retry or disk-full.
            ProcessErrorString.ProcessCompletedMonitorUI(TranType.Upload);       //刷新

        }

        /// <summary>
        /// 处理请求完成后的错误
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="status"></param>
        public void ProcessTranCompletedError(Guid guid, BaseDataRequestToResponse baseDataRequestToResponse, ServerAPIStatus status)
        {            
            PhoebeGlobalTrace.WriteMsgLog("Upload Status is " + status.ToString(), true);           
            TranJob currentTranJob = TranJobsManager.UniqueInstanceUp.GetTranJobByGuid(guid);
            if (currentTranJob == null)
            {
                return;
            }
            // However it starts, the job leaves this check with its success flag false.
            if (currentTranJob.IsSuccessProperty)                               // 去除界面上因网络中断所引起的问题           
            {
                currentTranJob.IsSuccessProperty = false;
            }
            // A failed request is reset on the UI thread to progress 0, not retrying and
            // successful, and then posted again through ProcessRetryUploadPhoto. Dispatcher.Invoke
            // blocks until the delegate has run.
            if (status == ServerAPIStatus.Upload_FailedToRequest)
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                       new ThreadStart(
                                    delegate()
                                    {
                                        currentTranJob.IsRetryProperty = false;
                                        currentTranJob.Progress = 0;
                                        currentTranJob.IsSuccessProperty = true;                                        
                                    }));
                }
                ProcessRetryUploadPhoto(currentTranJob as UploadTranJob);
                return;
            }

            // Both album statuses set the global-error flag and are handled under
            // albumNotExistAlbumObject. Any other status goes to the shared error handler and
            // refreshes the monitor.
            if (status == ServerAPIStatus.Upload_AlbumNotExist_LogNetPhotoService|| status == ServerAPIStatus.WebError_AlbumIDNotFound  )
            {
                lock (albumNotExistAlbumObject)
                {
                    IsAllTranJobGlobalError = true;
                    ProcessNotExistAlbum((UploadTranJob)currentTranJob, status);
                }
                return;
            }
            else
            {
                ProcessErrorString.ProcessTransCompletedError(currentTranJob, status, TranType.Upload);                
                ProcessErrorString.ProcessCompletedMonitorUI(TranType.Upload);
            }
        }

        /// <summary>
        /// 处理相册不存在错误
        /// </summary>
        /// <param name="currentTranJob"></param>
        /// <param name="status"></param>
        private void ProcessNotExistAlbum(UploadTranJob currentTranJob, ServerAPIStatus status)
        {
            List<Guid> waitList = new List<Guid>();                             // 等待执行列表
            List<Guid> tranList = new List<Guid>();                             // 正在执行列表
            // Skips repeat reports for the album handled last. The first report for album 42
            // stores 42 and proceeds, a second report for 42 returns, and a report for album 57
            // replaces the stored ID and proceeds.
            if (m_lCurrentNotExistAlbumID == 0)
            {
                m_lCurrentNotExistAlbumID = currentTranJob.m_UploadTranDataInfo.AlbumIDProperty;
            }
            else
            {
                if (m_lCurrentNotExistAlbumID == currentTranJob.m_UploadTranDataInfo.AlbumIDProperty)
                {
                    return;
                }
                else
                {
                    m_lCurrentNotExistAlbumID = currentTranJob.m_UploadTranDataInfo.AlbumIDProperty;
                }
            }
            // The reporting job loses its recovery record and gets a per-job message chosen by
            // status. Each status has its own message string.
            FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(currentTranJob.GuidProperty.ToString());
            if (status == ServerAPIStatus.Upload_AlbumNotExist_LogNetPhotoService)
                ProcessErrorString.ProcessSingleTranJobUI(currentTranJob, PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadError"),
                    PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_AlbumNotExisted"));
            if (status == ServerAPIStatus.WebError_AlbumIDNotFound)
            {
                ProcessErrorString.ProcessSingleTranJobUI(currentTranJob, PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadError"),
                    PhoebeGlobalUtil.GetStringByID("SID_TranJobError_MorePhotoInAlbum"));
            }
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                        DispatcherPriority.Send,
                                        new ThreadStart(
                                                    delegate()
                                                    {
                                                        currentTranJob.IsGlobalErrorProperty = true;
                                                    }));
            }
            NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob = true;//上传任务已经错误，不在继续，等待错误修改
            // Walks the uncompleted list from last to first. Every job in the same album has its
            // recovery record deleted, gets the per-job message and is marked as a global error.
            // Any exception for one job skips to the next.
            for (int index = TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Count - 1; index >= 0; index--)
            {
                UploadTranJob job = (UploadTranJob)TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted[index];
                if (job.m_UploadTranDataInfo.AlbumIDProperty == currentTranJob.m_UploadTranDataInfo.AlbumIDProperty)
                {
                    try
                    {
                        // A progress of 0 puts the job in the waiting list, and any other value
                        // below 100 puts it in the transferring list. Jobs at 100 or more are
                        // marked but not counted.
                        if (job.Progress == 0)
                        {
                            waitList.Add(job.GuidProperty);
                        }
                        else if (job.Progress < 100)
                        {
                            tranList.Add(job.GuidProperty);  //tranjob error url
                        }
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(job.GuidProperty.ToString());
                        if (status == ServerAPIStatus.Upload_AlbumNotExist_LogNetPhotoService)
                            ProcessErrorString.ProcessSingleTranJobUI(job, PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadError"),
                                PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_AlbumNotExisted"));
                        if (status == ServerAPIStatus.WebError_AlbumIDNotFound)
                        {
                            ProcessErrorString.ProcessSingleTranJobUI(job, PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadError"),
                                PhoebeGlobalUtil.GetStringByID("SID_TranJobError_MorePhotoInAlbum"));
                        }
                        if (Application.Current != null)
                        {
                            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                                    DispatcherPriority.Send,
                                                    new ThreadStart(
                                                                delegate()
                                                                {
                                                                    job.IsGlobalErrorProperty = true;
                                                                    job.IsSuccessProperty = false;
                                                                }));
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                        DispatcherPriority.Send,
                                        new ThreadStart(
                                                    delegate()
                                                    {
                                                        // Adds every caught job to NumberFailed. For
                                                        // example, with a total of 10, 6 completed and 4
                                                        // caught, failed becomes 4 and 10 == 4 + 6, so the
                                                        // monitor is marked completed.
                                                        TranJobsManager.UniqueInstanceUp.NumberFailed += waitList.Count + tranList.Count;
                                                      
                                                        if (TranJobsManager.UniqueInstanceUp.NumberTotal
                                                                == TranJobsManager.UniqueInstanceUp.NumberFailed + TranJobsManager.UniqueInstanceUp.NumberCompleted
                                                            && TranJobsMonitor.UniqueInstanceUp != null)
                                                        {
                                                            TranJobsMonitor.UniqueInstanceUp.TranJobIsCompleted = true;
                                                        }
                                                    }));
            }
            // Waiting jobs are cancelled directly, while transfers already under way are only
            // signalled through the ProcessErrorString flag.
            if (waitList.Count > 0)
            {
                ThreadsManager.ThreadsManager.CancleMultiTasks(waitList, true);    //处理等待队列
            }
            if (tranList.Count > 0)
            {
                ProcessErrorString.IsGlobalErrorCancelTraningJob = true;           //处理正在上传队列   
            }
            // Only the first call that reaches this point rebuilds the album index and shows the
            // status-specific error window.
            if (IsNewTranJobsError)
            {
                return;
            }
            IsNewTranJobsError = true;                                               // 等待更新目录，然后再显示错误
            NetAlbumNormalHelper.UniqueInstance.CreateAlbumIndex();

            if (status == ServerAPIStatus.Upload_AlbumNotExist_LogNetPhotoService)
                ProcessErrorString.ShowErrorMessageWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"),
                                                        PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"),
                                                        PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_AlbumNotExisted"));
            if (status == ServerAPIStatus.WebError_AlbumIDNotFound)
                ProcessErrorString.ShowErrorMessageWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"),
                                                        PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"),
                                                        PhoebeGlobalUtil.GetStringByID("SID_TranJobError_MorePhotoInAlbum"));
        }

        /// <summary>
        /// 磁盘空间不够时，上传错误处理函数
        /// </summary>
        /// <param name="currentTranJob"></param>
        /// <param name="status"></param>
        private void ProcessUploadDiskFullSapce(UploadTranJob currentTranJob, ErrorCode errirCode)
        {
            // Checked and set without a lock, so the entire handler runs at most once while the
            // flag stays true.
            if (IsNewTranJobsError)//懒的加异步状态
                return;
            IsNewTranJobsError = true;//懒的加异步状态
            List<Guid> waitList = new List<Guid>();                             // 等待执行列表
            List<Guid> tranList = new List<Guid>();                             // 正在执行列表
            // The steps match ProcessNotExistAlbum, but with the disk-space message and no
            // album-ID check.
            FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(currentTranJob.GuidProperty.ToString());
            if (errirCode == ErrorCode.Error_DiskFullSpace)
                ProcessErrorString.ProcessSingleTranJobUI(currentTranJob,
                        PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadError"),
                        PhoebeGlobalUtil.GetStringByID("SID_DiskSpace_TranDiskSpaceNotEnough"));
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                        DispatcherPriority.Send,
                                        new ThreadStart(
                                                    delegate()
                                                    {
                                                        currentTranJob.IsGlobalErrorProperty = true;
                                                    }));
            }
            NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob = true;//上传任务已经错误，不在继续，等待错误修改
            // Sorts same-album jobs by progress exactly as in ProcessNotExistAlbum: 0 means
            // waiting, and any other value below 100 means transferring. All of them are marked as
            // global errors.
            for (int index = TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Count - 1; index >= 0; index--)
            {
                UploadTranJob job = (UploadTranJob)TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted[index];
                if (job.m_UploadTranDataInfo.AlbumIDProperty == currentTranJob.m_UploadTranDataInfo.AlbumIDProperty)
                {
                    try
                    {
                        if (job.Progress == 0)
                        {
                            waitList.Add(job.GuidProperty);
                        }
                        else if (job.Progress < 100)
                        {
                            tranList.Add(job.GuidProperty);  //tranjob error url
                        }
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(job.GuidProperty.ToString());
                        if (errirCode == ErrorCode.Error_DiskFullSpace)
                            ProcessErrorString.ProcessSingleTranJobUI(job,
                                PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadError"),
                                PhoebeGlobalUtil.GetStringByID("SID_DiskSpace_TranDiskSpaceNotEnough"));
                        if (Application.Current != null)
                        {
                            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                                    DispatcherPriority.Send,
                                                    new ThreadStart(
                                                                delegate()
                                                                {
                                                                    job.IsGlobalErrorProperty = true;
                                                                    job.IsSuccessProperty = false;
                                                                }));
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                        DispatcherPriority.Send,
                                        new ThreadStart(
                                                    delegate()
                                                    {
                                                        // Only the waiting jobs are added to NumberFailed.
                                                        // The monitor is then marked completed, and
                                                        // IsAllTranJobGlobalError set, without comparing the
                                                        // totals.
                                                        TranJobsManager.UniqueInstanceUp.NumberFailed += waitList.Count;
                                                        if (TranJobsMonitor.UniqueInstanceUp != null)
                                                        {
                                                            IsAllTranJobGlobalError = true;//所有任务globla
                                                            TranJobsMonitor.UniqueInstanceUp.TranJobIsCompleted = true;
                                                        }
                                                    }));
            }
            // The waiting jobs are cancelled, and the in-progress ones are signalled through
            // IsGlobalErrorCancelTraningJob.
            if (waitList.Count > 0)
            {
                ThreadsManager.ThreadsManager.CancleMultiTasks(waitList, true);      //处理等待队列
            }
            if (tranList.Count > 0)
            {
                ProcessErrorString.IsGlobalErrorCancelTraningJob = true;           //处理正在上传队列   
            }
        }

        /// <summary>
        /// 重试替换菜单
        /// </summary>
        /// <param name="tranJob"></param>
        private void ProcessRetryUploadPhoto(UploadTranJob tranJob)
        {
            // A null job, which includes a failed `as` cast from the caller, does nothing.
            // Otherwise the request is posted again along with the MD5 of the job's local file.
            if (tranJob != null)
            {
                string strMD5 = PhoebeGlobalUtil.GetPhotoMd5(tranJob.m_UploadTranDataInfo.FilePathProperty);
                NetAlbumUploadHelper.UniqueInstance.PostSingleUploadPhotoRequest(tranJob.m_UploadTranDataInfo, strMD5, true, true);
            }            
        }
    }
}
