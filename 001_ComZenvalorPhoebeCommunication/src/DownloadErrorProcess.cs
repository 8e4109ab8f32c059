/*
 * Handles the error callbacks for download transfers through the INetAlbumErrorProcess interface.
 * ProcessTraningError branches on the error code. A network disconnect resets the monitor on the
 * UI dispatcher and re-enables download retries. Cancel-retry callbacks are counted in shared
 * static counters. Error_None either signals the retry wait handle or flags the monitor as
 * disconnected. Any other code goes to ProcessErrorString and refreshes the monitor.
 * ProcessTranCompletedError handles server status errors after a request finishes, but only for
 * jobs still flagged as successful.
 */
using System;
using System.Linq;
using System.Threading;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ThreadsManager;
using System.Windows;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class DownloadErrorProcess : INetAlbumErrorProcess
    {
        public static bool IsNewTranJobsError = false;             //上传任务中有相册不存在
        /// <summary>
        /// Counts Error_CancelTrying callbacks until the count equals iTotalCancelTrans; this file
        /// only ever resets the two counters to zero.
        /// </summary>
        public static int iCancelReTrans = 0; //取消重试
        public static int iTotalCancelTrans = 0;
        /// <summary>
        /// 上传过程中的网络错误
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="errorCode"></param>
        public void ProcessTraningError(Guid guid, BaseDataRequestToResponse baseDataRequestToResponse, ErrorCode errorCode)
        {
            PhoebeGlobalTrace.WriteMsgLog("Download  error is " + errorCode.ToString(), true);
            // The disconnect path acts only when the monitor is already showing a disconnect and a
            // WPF application exists. It always returns, so a disconnect never reaches the job
            // lookup below.
            if (ErrorCode.Error_NetWorkDisconnect == errorCode)
            {              
                if (TranJobsMonitor.UniqueInstanceDown.NetDisconnectErrorProperty
                    && Application.Current != null)
                {
                    // The monitor properties are changed inside a delegate handed to the
                    // application dispatcher at Send priority, rather than directly on this
                    // callback thread.
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                                            DispatcherPriority.Send,
                                                            new ThreadStart(
                                                                        delegate()
                                                                        {
                                                                            TranJobsMonitor.UniqueInstanceDown.NetDisconnectErrorProperty = false;
                                                                            TranJobsMonitor.UniqueInstanceDown.TranJobIsCompleted = false;
                                                                            NetControlCallback.DownloadTry = true;
                                                                            // Zeroing both counters here means a later run of
                                                                            // cancel callbacks starts counting from scratch.
                                                                            iCancelReTrans = 0;
                                                                            iTotalCancelTrans = 0;
                                                                        }
                                                                        ));
                }
                return;
            }
            // Each cancel increments the counter and returns. With iTotalCancelTrans at 3, the
            // third cancel makes 3 == 3, which re-enables DownloadTry and zeroes both counters.
            if (errorCode == ErrorCode.Error_CancelTrying)//取消重试
            { 
                   iCancelReTrans ++;
                   if(iCancelReTrans== iTotalCancelTrans)
                   {
                       NetControlCallback.DownloadTry = true;
                       iCancelReTrans = 0;
                       iTotalCancelTrans = 0;
                   }
                   return;
            }
            int index = 0;
            // The out index is the job's position in the uncompleted list; the Error_None branch
            // below uses it to reorder the list.
            TranJob currentTranJob = TranJobsManager.UniqueInstanceDown.GetTranJobByGuid(guid, out index);
            if (null == currentTranJob)
            {
                // With no matching job, only Error_None does anything: it signals m_clThreadSleep
                // and may flag the monitor. Any other code with no job ends here after the first
                // log line.
                if (errorCode == ErrorCode.Error_None)//重试
                {
                    NetControlCallback.m_clThreadSleep.Set();
                    if (Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                                                DispatcherPriority.Send,
                                                                new ThreadStart(
                                                                            delegate()
                                                                            {
                                                                                if (TranJobsMonitor.UniqueInstanceDown != null)
                                                                                {
                                                                                    // A monitor already marked completed keeps its
                                                                                    // disconnect flag unchanged.
                                                                                    if (TranJobsMonitor.UniqueInstanceDown.TranJobIsCompleted)// 重试时，可能会出现没有执行任务
                                                                                    {
                                                                                        return;
                                                                                    }
                                                                                    TranJobsMonitor.UniqueInstanceDown.NetDisconnectErrorProperty = true;
                                                                                }
                                                                            }));
                    }
                    PhoebeGlobalTrace.WriteMsgLog("Download error  is " + errorCode.ToString() + "not found tran job in monitor", true);
                    return;
                }
            }
            else
            {
                if (errorCode == ErrorCode.Error_None)
                {
                    if (Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                                                                DispatcherPriority.Send,
                                                                new ThreadStart(
                                                                            delegate()
                                                                            {
                                                                                if (TranJobsMonitor.UniqueInstanceDown != null)
                                                                                {
                                                                                    // When the monitor has completed, the job's retry
                                                                                    // flag is cleared and the reorder step is skipped.
                                                                                    if (TranJobsMonitor.UniqueInstanceDown.TranJobIsCompleted)// 重试时，可能会出现没有执行任务，所以查找不到
                                                                                    {
                                                                                        currentTranJob.IsRetryProperty = false;
                                                                                        return;
                                                                                    }
                                                                                    TranJobsMonitor.UniqueInstanceDown.NetDisconnectErrorProperty = true;
                                                                                }
                                                                                // Jobs at positions 0 to 2 stay where they are. A
                                                                                // job found at index 5 in a list of 8 is moved to
                                                                                // position 0 under the shared list lock. The Count
                                                                                // check guards against the list having shrunk since
                                                                                // the lookup.
                                                                                if (index >= 3 && index < TranJobsManager.UniqueInstanceDown.TranJobs_UnCompleted.Count)
                                                                                {
                                                                                    lock (TranJobsManager.UnCompletedTranJob)
                                                                                    {
                                                                                        TranJobsManager.UniqueInstanceDown.TranJobs_UnCompleted.Move(index, 0);
                                                                                    }
                                                                                }
                                                                            }));
                    }
                    // Runs on the callback thread, after the dispatcher call has been made.
                    ProcessErrorString.ProcessWebException(currentTranJob, TranType.Download);
                    return;//发送的请求中的网络错误,其它错误看下面逻辑
                }
                else
                {
                    // Non-retry errors on a known job are passed to the shared error handler, and
                    // then the download monitor is refreshed.
                    ProcessErrorString.ProcessTraningError(currentTranJob, errorCode, TranType.Download);
                    ProcessErrorString.ProcessCompletedMonitorUI(TranType.Download);//刷新
                }
            }
        }

        /// <summary>
        /// 处理请求完成后的错误
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="status"></param>
        public void ProcessTranCompletedError(Guid guid, BaseDataRequestToResponse baseDataRequestToResponse, ServerAPIStatus status)
        {
            PhoebeGlobalTrace.WriteMsgLog("download status is " + status.ToString(), true);          
            TranJob currentTranJob = TranJobsManager.UniqueInstanceDown.GetTranJobByGuid(guid); 
            // A null job, or one whose success flag is already false, is ignored. Clearing the
            // flag first means a second completed-error for the same job is skipped.
            if (currentTranJob != null && currentTranJob.IsSuccessProperty)// 去除界面上网络中断所引起的问题
            {
                currentTranJob.IsSuccessProperty = false;
                ProcessErrorString.ProcessTransCompletedError(currentTranJob, status, TranType.Download);               
                ProcessErrorString.ProcessCompletedMonitorUI(TranType.Download);

            }
        }
    }
}
