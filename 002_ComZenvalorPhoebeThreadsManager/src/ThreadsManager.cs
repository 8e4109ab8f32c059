/*
 * Static front for all background transfers: six ThreadsPool instances take requests through the
 * public entry methods, and ThreadsManage refills them. Upload entry methods tag the request with
 * an encode TransportType and queue it on the encode pool, whose worker posts it on to the upload
 * pool; downloads, thumbnails, helper sends and other API calls go straight to their own pools.
 * ThreadsManage blocks its calling thread in a loop on m_clCheckResetEvent, which a worker sets
 * each time it parks. The cancel methods remove only requests still waiting in a queue.
 */
using System;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.NetLink;
using System.Collections;
using System.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;// PhoebeGlobalTrace

namespace Com.Zenvalor.Phoebe.ThreadsManager
{
    static public class ThreadsManager
    {
        /// <summary>
        /// Auto-reset, so signals from several workers that park before the manager wakes merge
        /// into one pass; each pass drains every pool, so one wake covers all of them.
        /// </summary>
        static public AutoResetEvent m_clCheckResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Worker limits per pool are: encode 1, upload 3, download 3, other API 1, thumbnail 2,
        /// helper send 1. The item passed in is only a prototype whose AddThread makes the real
        /// workers, and no worker starts until work arrives.
        /// </summary>
        static public ThreadsPool m_clEncodeThreadsPool = new ThreadsPool(1, new EncodeThread());  //发送加密线程池
        static public ThreadsPool m_clUploadThreadsPool = new ThreadsPool(3, new UploadThread());  //上传线程池
        static public ThreadsPool m_clDownloadThreadsPool = new ThreadsPool(3, new DownloadThread());  //下载线程池
        static public ThreadsPool m_clOtherAPIThreadsPool = new ThreadsPool(1, new OtherAPIThread());//OtherAPI线程池
        static public ThreadsPool m_clThumbnailDownloadThreadsPool = new ThreadsPool(2, new ThumbnailDownloadThread());//下载头像线程池
        static public ThreadsPool m_clAssistantTransThreadsPool = new ThreadsPool(1, new AssistantTransThread());//helper发送线程池

        /// <summary>
        /// Cleared once by ThreadsManageEnd; both the loop condition and the check after each wake
        /// stop ThreadsManage.
        /// </summary>
        static private bool m_bRunning = true;
        /// <summary>
        /// Makes CancleMultiTasks and CancleSingleTask run one at a time; the queue locks inside
        /// them guard against the pools.
        /// </summary>
        static private object lockObject = new object();


        public static void ThreadsManage()
        {
            while (m_bRunning)
            {
                // Blocks until a worker parks in suspend or ThreadsManageEnd sets the event.
                m_clCheckResetEvent.WaitOne();

                // Needed because ThreadsManageEnd sets the event to wake this loop for shutdown,
                // not to hand out work.
                if (m_bRunning != true)
                    return;
                // For each pool, free workers above MaxThreads are dropped first, then queued
                // requests go to free or new workers.
                m_clOtherAPIThreadsPool.CleanThreads();
                m_clOtherAPIThreadsPool.PoolAdd();

                m_clEncodeThreadsPool.CleanThreads();
                m_clEncodeThreadsPool.PoolAdd();

                m_clUploadThreadsPool.CleanThreads();
                m_clUploadThreadsPool.PoolAdd();

                m_clDownloadThreadsPool.CleanThreads();
                m_clDownloadThreadsPool.PoolAdd();

                m_clThumbnailDownloadThreadsPool.CleanThreads();
                m_clThumbnailDownloadThreadsPool.PoolAdd();

                m_clAssistantTransThreadsPool.CleanThreads();
                m_clAssistantTransThreadsPool.PoolAdd();
            }
        }

        /// <summary>
        /// 快速手机公众号上传
        /// </summary>
        /// <param name="clRequestData"></param>
        public static void QuickCommonUpload(RequestData clRequestData)
        {
            // The encode type chosen here decides which ServerAPILib call and which flags
            // EncodeThread uses; the same object then travels on to the upload pool.
            clRequestData.TransportType = TransType.TRANS_QUICK_COMMON_UPLOAD_ENCODE;
            m_clEncodeThreadsPool.QueueAdd(clRequestData, false);
        }

        /// <summary>
        /// 打印公众号上传
        /// </summary>
        /// <param name="clRequestData"></param>
        public static void PrintCommonUpload(RequestData clRequestData)
        {
            clRequestData.TransportType = TransType.TRANS_PRINT_COMMON_UPLOAD_ENCODE;
            m_clEncodeThreadsPool.QueueAdd(clRequestData, false);
        }

        /// <summary>
        /// 同步快速手机上传
        /// </summary>
        /// <param name="clRequestData"></param>
        public static void QuickSynchronousUpload(RequestData clRequestData)
        {
            clRequestData.TransportType = TransType.TRANS_QUICK_SYNCH_UPLOAD_ENCODE;
            m_clEncodeThreadsPool.QueueAdd(clRequestData, false);
        }

        /// <summary>
        /// 同步打印上传
        /// </summary>
        /// <param name="clRequestData"></param>
        public static void PrintSynchronousUpload(RequestData clRequestData)
        {
            clRequestData.TransportType = TransType.TRANS_PRINT_SYNCH_UPLOAD_ENCODE;
            m_clEncodeThreadsPool.QueueAdd(clRequestData, false);
        }

        /// <summary>
        /// 快速打印上传
        /// </summary>
        /// <param name="clRequestData"></param>
        public static void QuickPrintUpload(RequestData clRequestData)
        {
            clRequestData.TransportType = TransType.TRANS_QUICK_PRINT_UPLOAD_ENCODE;
            m_clEncodeThreadsPool.QueueAdd(clRequestData, false);
        }

        /// <summary>
        /// 匿名上传
        /// </summary>
        /// <param name="clRequestData"></param>
        public static void AnonymouesUpload(RequestData clRequestData)
        {
            // This type also lets the request jump to the front of the queue when the encode pool
            // is busy, unlike the other encode types.
            clRequestData.TransportType = TransType.TRans_ANONYMUES_UPLOAD_ENCODE;
            m_clEncodeThreadsPool.QueueAdd(clRequestData, false);
        }

        /// <summary>
        ///  上传
        /// </summary>
        /// <param name="clRequestData"></param>
        public static void Post(RequestData clRequestData)
        {
            // Called directly for ready requests and by EncodeThread after encoding; TransportType
            // is left as it was set.
            m_clUploadThreadsPool.QueueAdd(clRequestData, false);
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="clRequestData"></param>
        public static void Download(RequestData clRequestData)
        {
            // The download types listed in QueueAdd jump to the front of the queue when all
            // workers are busy.
            m_clDownloadThreadsPool.QueueAdd(clRequestData, false);
        }

        /// <summary>
        /// 下载头像
        /// </summary>
        /// <param name="clRequestData"></param>
        public static void ThumbnailDownload(RequestData clRequestData)
        {
            m_clThumbnailDownloadThreadsPool.QueueAdd(clRequestData, false);
        }
        /// <summary>
        /// 发送Helper
        /// </summary>
        /// <param name="clRequestData"></param>
        public static void AssistantTrans(RequestData clRequestData)
        {
            m_clAssistantTransThreadsPool.QueueAdd(clRequestData, false);
        }
        public static void OtherAPI(RequestData clRequestData)
        {
            m_clOtherAPIThreadsPool.QueueAdd(clRequestData, false);
        }
        public static void ThreadsManageEnd()
        {
            // Runs once; later calls return at once.
            if (m_bRunning != true)
                return;
            m_bRunning = false;
            // Wakes ThreadsManage so it sees m_bRunning false and returns.
            m_clCheckResetEvent.Set();
            // Each CloseThreadsPool marks its workers to stop and wakes them; queued requests stay
            // in the queues.
            m_clEncodeThreadsPool.CloseThreadsPool();
            m_clUploadThreadsPool.CloseThreadsPool();
            m_clDownloadThreadsPool.CloseThreadsPool();
            m_clOtherAPIThreadsPool.CloseThreadsPool();
        }

        public static int UploadTaskNum()
        {
            // Upload work includes requests still waiting to be encoded: for example 1 encoding, 2
            // queued for encoding, 3 sending and 1 queued to send gives 7.
            return m_clUploadThreadsPool.RunningThreads + m_clUploadThreadsPool.m_clTasksQueue.Count +
                m_clEncodeThreadsPool.RunningThreads + m_clEncodeThreadsPool.m_clTasksQueue.Count;
        }

        public static int DownloadTaskNum()
        {
            return m_clDownloadThreadsPool.RunningThreads + m_clDownloadThreadsPool.m_clTasksQueue.Count;
        }

        /// <summary>
        /// 清空所有队列
        /// </summary>
        public static void ClearAllQueue()
        {
            m_clEncodeThreadsPool.ClearQueue();
            m_clUploadThreadsPool.ClearQueue();
            m_clDownloadThreadsPool.ClearQueue();
            m_clOtherAPIThreadsPool.ClearQueue();
            m_clThumbnailDownloadThreadsPool.ClearQueue();
            m_clAssistantTransThreadsPool.ClearQueue();
        }

        /// <summary>
        /// 清空下载头像队列
        /// </summary>
        public static void CancleThumbnailDownload()
        {
            m_clThumbnailDownloadThreadsPool.m_clTasksQueue.Clear();
        }

        /// <summary>
        /// 取消多个任务
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="uploadOrDownload">true:Upload; false:Download</param>
        /// <returns></returns>
        public static System.Collections.Generic.List<Guid> CancleMultiTasks(System.Collections.Generic.List<Guid> guids, bool uploadOrDownload)
        {
            lock (lockObject)
            {
                // Collects the guids actually removed from a queue; it is the return value.
                List<Guid> noSureTasks = new List<Guid>();
                try
                {
                    if (uploadOrDownload)
                    {
                        // Upload cancels search the encode queue first, then the upload queue with
                        // whichever guids are still unmatched.
                        ArrayList tasksQueueList1 = m_clEncodeThreadsPool.m_clTasksQueue;
                        lock (tasksQueueList1.SyncRoot)
                        {
                            // Walks the queue backwards so removing index i doesn't shift the
                            // items still to be checked. Each match also removes the guid from the
                            // caller's list, so on return guids holds only ids not found in these
                            // queues. Example: queue [A, B, C], guids [B, D] → B is removed, the
                            // result is [B] and guids becomes [D].
                            for (int i = tasksQueueList1.Count - 1; i >= 0; i--)
                            {
                                for (int j = guids.Count - 1; j >= 0; j--)
                                {
                                    if (((RequestData)tasksQueueList1[i]).guid == guids[j])
                                    {
                                        tasksQueueList1.Remove(tasksQueueList1[i]);
                                        noSureTasks.Add(guids[j]);
                                        guids.Remove(guids[j]);
                                        // Stops checking this queue entry once a guid has matched
                                        // it, since the entry is gone.
                                        break;
                                    }
                                }
                            }
                        }
                        ArrayList tasksQueueList2 = m_clUploadThreadsPool.m_clTasksQueue;
                        lock (tasksQueueList2.SyncRoot)
                        {
                            for (int i = tasksQueueList2.Count - 1; i >= 0; i--)
                            {
                                for (int j = guids.Count - 1; j >= 0; j--)
                                {
                                    if (((RequestData)tasksQueueList2[i]).guid == guids[j])
                                    {
                                        tasksQueueList2.Remove(tasksQueueList2[i]);
                                        noSureTasks.Add(guids[j]);
                                        guids.Remove(guids[j]);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Download cancels look only at the download queue; the thumbnail, helper
                        // and other API queues are not searched.
                        ArrayList tasksQueueList = m_clDownloadThreadsPool.m_clTasksQueue;
                        lock (tasksQueueList.SyncRoot)
                        {
                            for (int i = tasksQueueList.Count - 1; i >= 0; i--)
                            {
                                for (int j = guids.Count - 1; j >= 0; j--)
                                {
                                    if (((RequestData)tasksQueueList[i]).guid == guids[j])
                                    {
                                        tasksQueueList.Remove(tasksQueueList[i]);
                                        noSureTasks.Add(guids[j]);
                                        guids.Remove(guids[j]);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged, and the guids removed before it are still returned.
                    PhoebeGlobalTrace.WriteMsgLog("CancleMultiTasks: " + ex.Message.ToString(), true);
                }
                return noSureTasks;
            }
        }

        /// <summary>
        /// 取消单个任务
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="uploadOrDownload">true:Upload; false:Download</param>
        /// <returns></returns>
        public static bool CancleSingleTask(Guid guid, bool uploadOrDownload)
        {
            lock (lockObject)
            {
                bool result;
                try
                {
                    if (uploadOrDownload)
                    {
                        // The encode queue comes first: a guid found there returns true without
                        // checking the upload queue.
                        ArrayList tasksQueueList1 = m_clEncodeThreadsPool.m_clTasksQueue;
                        lock (tasksQueueList1.SyncRoot)
                        {
                            for (int i = tasksQueueList1.Count - 1; i >= 0; i--)
                            {
                                // Only the last queued request with this guid is removed, because
                                // the scan runs backwards and returns on the first match.
                                if (((RequestData)tasksQueueList1[i]).guid == guid)
                                {
                                    tasksQueueList1.Remove(tasksQueueList1[i]);
                                    result = true;
                                    return result;
                                }
                            }
                        }
                        ArrayList tasksQueueList2 = m_clUploadThreadsPool.m_clTasksQueue;
                        lock (tasksQueueList2.SyncRoot)
                        {
                            for (int i = tasksQueueList2.Count - 1; i >= 0; i--)
                            {
                                if (((RequestData)tasksQueueList2[i]).guid == guid)
                                {
                                    tasksQueueList2.Remove(tasksQueueList2[i]);
                                    result = true;
                                    return result;
                                }
                            }
                        }
                    }
                    else
                    {
                        ArrayList tasksQueueList = m_clDownloadThreadsPool.m_clTasksQueue;
                        lock (tasksQueueList.SyncRoot)
                        {
                            for (int i = tasksQueueList.Count - 1; i >= 0; i--)
                            {
                                if (((RequestData)tasksQueueList[i]).guid == guid)
                                {
                                    tasksQueueList.Remove(tasksQueueList[i]);
                                    result = true;
                                    return result;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("CancleSingleTask: " + ex.Message.ToString(), true);
                }
                // Reached when no searched queue holds the guid or an exception was logged; a
                // request already given to a worker also gives false.
                result = false;
                return result;
            }
        }

        /// <summary>
        /// 取消所有任务
        /// </summary>
        /// <param name="transType"></param>
        /// <returns></returns>
        public static int CancleAllTasks(TransType transType)
        {
            // Sum of the requests removed, read under each queue's lock so the count matches what
            // Clear removed.
            int count = 0;
            try
            {
                // Only Upload, Download and TRANS_MULTIPLE_THUMBNAIL_DOWNLOAD select a queue; any
                // other type clears nothing and returns 0.
                if (transType == TransType.Upload)
                {
                    lock (m_clEncodeThreadsPool.m_clTasksQueue.SyncRoot)
                    {
                        count += m_clEncodeThreadsPool.m_clTasksQueue.Count;
                        m_clEncodeThreadsPool.m_clTasksQueue.Clear();
                    }
                    lock (m_clUploadThreadsPool.m_clTasksQueue.SyncRoot)
                    {
                        count += m_clUploadThreadsPool.m_clTasksQueue.Count;
                        m_clUploadThreadsPool.m_clTasksQueue.Clear();
                    }
                }
                else if (transType == TransType.Download)
                {
                    lock (m_clDownloadThreadsPool.m_clTasksQueue.SyncRoot)
                    {
                        count += m_clDownloadThreadsPool.m_clTasksQueue.Count;
                        m_clDownloadThreadsPool.m_clTasksQueue.Clear();
                    }
                }
                else if (transType == TransType.TRANS_MULTIPLE_THUMBNAIL_DOWNLOAD)
                {
                    // The thumbnail queue is cleared without adding to count, so this branch
                    // returns 0.
                    m_clThumbnailDownloadThreadsPool.m_clTasksQueue.Clear();
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("CancleAllTasks: " + ex.Message.ToString(), true);
            }
            return count;
        }
    }
}
