/*
 * Worker threads for the pools in ThreadsPool: each worker loops, parking in suspend until resume
 * wakes it with a request, then does one job and parks again. suspend lowers the pool's running
 * count, marks the worker free and signals ThreadsManager's check event, so the manager loop can
 * hand queued work to free workers. Encode workers prepare photo uploads and post the successful
 * ones to the upload pool; the other workers set the HTTP method where needed and send through
 * NetController. Each subclass's AddThread clones a started worker into the same pool, which is
 * how a pool grows from its prototype item.
 */
using System.Threading;
using Com.Zenvalor.Phoebe.NetLink;              //RequestData
using Com.Zenvalor.Phoebe.ServerAPI;            //ServerAPILib.EncodeUploadPhoto

namespace Com.Zenvalor.Phoebe.ThreadsManager
{
    /// <summary>
    /// Base for one pooled worker; suspend and resume change m_bFree and the pool's running count
    /// together, under the pool's lock object.
    /// </summary>
    public abstract class ThreadsPoolItem
    {
        /// <summary>
        /// 一个线程暂停，转到线程池管理
        /// </summary>
        public void suspend()
        {
            // The decrement and free flag come first, so the manager woken on the next line
            // already sees this worker as free when it drains the queues.
            clThreadsPoolPoint.RunningDecrease(this);
            ThreadsManager.m_clCheckResetEvent.Set();
            // A stopping worker returns without waiting, so its loop can exit on the m_bStop check
            // that follows.
            if (m_bStop)
                return;
            m_clResumeResetEvent.WaitOne();
        }
        /// <summary>
        /// 线程池恢复线程固定恢复为该线程
        /// </summary>
        /// <param name="clRequestData"></param>
        public void resume(RequestData clRequestData)
        {
            // Counts the worker as running and clears m_bFree before the wake, so a later QueueAdd
            // or PoolAdd won't pick the same worker.
            clThreadsPoolPoint.RunningIncrease(this);
            // A null request, as sent by CloseThreadsPool, only wakes the thread and leaves the
            // previous request in place; the worker then sees m_bStop and exits.
            if (clRequestData == null)
            {
                m_clResumeResetEvent.Set();
                return;
            }
            m_clRequestData = clRequestData;
            m_clResumeResetEvent.Set();
        }
        /// <summary>
        /// Runs on the worker's own thread; each override calls suspend before reading
        /// m_clRequestData, so it waits for its first job.
        /// </summary>
        public abstract void aThread();//线程例行工作
        public bool m_bFree = false;//线程是否空闲
        public bool m_bStop = false;
        protected AutoResetEvent m_clResumeResetEvent = new AutoResetEvent(false); //线程池恢复线程固定恢复为该线程，初值应该置为false，否则线程启动时工作
        public RequestData m_clRequestData = null;//当前线程请求内容
        public Thread m_clThreadPoint = null;//该线程
        public ThreadsPool clThreadsPoolPoint;//线程池
        /// <summary>
        /// Creates, starts and returns a new worker of the same kind that shares this pool;
        /// ThreadsPool adds the result to its worker list.
        /// </summary>
        public abstract ThreadsPoolItem AddThread();//线程池扩容,复制线程
    };

    public class EncodeThread : ThreadsPoolItem
    {
        public override void aThread() 
        {
            while (true)
            {
                // Parks until resume hands over a request; the first call also takes back the
                // running count that AddThread raised.
                suspend();
                if (m_bStop)
                    return;
                if (m_clRequestData != null)
                {
                    bool flag = false;
                    // The two flag arguments per type are: quick common and quick print pass
                    // false, true; print common passes false, false; quick synch passes true,
                    // true; print synch passes true, false. Any other type leaves flag false, and
                    // nothing is posted.
                    if (m_clRequestData.TransportType == TransType.TRANS_QUICK_COMMON_UPLOAD_ENCODE)
                    {
                        flag = ServerAPILib.EncodeUploadPhoto(m_clRequestData, m_clRequestData.username, m_clRequestData.token, false, true, m_clRequestData.waterMarkParam);
                    }
                    else if (m_clRequestData.TransportType == TransType.TRANS_PRINT_COMMON_UPLOAD_ENCODE)
                    {
                        flag = ServerAPILib.EncodeUploadPhoto(m_clRequestData, m_clRequestData.username, m_clRequestData.token, false, false, m_clRequestData.waterMarkParam);
                    }
                    else if (m_clRequestData.TransportType == TransType.TRANS_QUICK_PRINT_UPLOAD_ENCODE)
                    {
                        flag = ServerAPILib.EncodeUploadPhoto(m_clRequestData, m_clRequestData.username, m_clRequestData.token, false, true, m_clRequestData.waterMarkParam);
                    }
                    else if (m_clRequestData.TransportType == TransType.TRans_ANONYMUES_UPLOAD_ENCODE)
                    {
                        // Anonymous uploads use a separate encoder that takes no username, token
                        // or watermark.
                        flag = ServerAPILib.EncodeAnonymousUpload(m_clRequestData);
                    }
                    else if (m_clRequestData.TransportType == TransType.TRANS_QUICK_SYNCH_UPLOAD_ENCODE)
                    {
                        flag = ServerAPILib.EncodeUploadPhoto(m_clRequestData, m_clRequestData.username, m_clRequestData.token, true, true, m_clRequestData.waterMarkParam);
                    }
                    else if (m_clRequestData.TransportType == TransType.TRANS_PRINT_SYNCH_UPLOAD_ENCODE)
                    {
                        flag = ServerAPILib.EncodeUploadPhoto(m_clRequestData, m_clRequestData.username, m_clRequestData.token, true, false, m_clRequestData.waterMarkParam);
                    }
                    if (flag)
                    {
                        // A successfully encoded request moves on to the upload pool, which sends
                        // it; on false the request goes no further from this worker.
                        ThreadsManager.Post(m_clRequestData);
                    }
                }
            }
        }

        public override ThreadsPoolItem AddThread()
        {
            // Raised before the thread starts because its first suspend lowers the count again.
            // Example: Running 2 → 3 here → 2 when the new worker parks → 3 when the pool resumes
            // it with a job.
            clThreadsPoolPoint.RunningIncrease();
            EncodeThread newEncodeThread = new EncodeThread();
            newEncodeThread.clThreadsPoolPoint = clThreadsPoolPoint;
            newEncodeThread.m_clThreadPoint = new Thread(new ThreadStart(newEncodeThread.aThread));
            // Background, so a parked worker doesn't keep the process alive on exit.
            newEncodeThread.m_clThreadPoint.IsBackground = true;
            newEncodeThread.m_clThreadPoint.Start();
            return newEncodeThread;
        }
    }

    public class UploadThread : ThreadsPoolItem
    {
        public override void aThread() 
        {
            while (true)
            {
                suspend();
                if (m_bStop)
                    return;
                // Uses multipart/form-data only when the caller left the content type null, and
                // always sends as POST.
                if (m_clRequestData.httpHead.HTTPContentType == null)
                    m_clRequestData.httpHead.HTTPContentType = "multipart/form-data";
                m_clRequestData.httpHead.HTTPMethod = "POST";
                NetController.NetControl(m_clRequestData.guid, m_clRequestData);
            }
        }

        public override ThreadsPoolItem AddThread()
        {
            clThreadsPoolPoint.RunningIncrease();
            UploadThread newUploadThread = new UploadThread();
            newUploadThread.clThreadsPoolPoint = clThreadsPoolPoint;
            newUploadThread.m_clThreadPoint = new Thread(new ThreadStart(newUploadThread.aThread));
            newUploadThread.m_clThreadPoint.IsBackground = true;
            newUploadThread.m_clThreadPoint.Start();
            return newUploadThread;
        }
    }

    public class DownloadThread : ThreadsPoolItem
    {
        public override void aThread()
        {
            while (true)
            {
                suspend();
                if (m_bStop)
                    return;
                // Download requests are always sent as GET, whatever method the caller set.
                m_clRequestData.httpHead.HTTPMethod = "GET";
                NetController.NetControl(m_clRequestData.guid, m_clRequestData);
            }
        }

        public override ThreadsPoolItem AddThread()
        {
            clThreadsPoolPoint.RunningIncrease();
            DownloadThread newDownloadThread = new DownloadThread();
            newDownloadThread.clThreadsPoolPoint = clThreadsPoolPoint;
            newDownloadThread.m_clThreadPoint = new Thread(new ThreadStart(newDownloadThread.aThread));
            newDownloadThread.m_clThreadPoint.IsBackground = true;
            newDownloadThread.m_clThreadPoint.Start();
            return newDownloadThread;
        }
    }

    public class ThumbnailDownloadThread : ThreadsPoolItem
    {
        public override void aThread()
        {
            while (true)
            {
                suspend();
                if (m_bStop)
                    return;
                m_clRequestData.httpHead.HTTPMethod = "GET";
                // Same GET override as DownloadThread, but run in its own pool, so thumbnail
                // requests queue separately from downloads.
                NetController.NetControl(m_clRequestData.guid, m_clRequestData);
            }
        }

        public override ThreadsPoolItem AddThread()
        {
            clThreadsPoolPoint.RunningIncrease();
            ThumbnailDownloadThread newDownloadThread = new ThumbnailDownloadThread();
            newDownloadThread.clThreadsPoolPoint = clThreadsPoolPoint;
            newDownloadThread.m_clThreadPoint = new Thread(new ThreadStart(newDownloadThread.aThread));
            newDownloadThread.m_clThreadPoint.IsBackground = true;
            newDownloadThread.m_clThreadPoint.Start();
            return newDownloadThread;
        }
    }

    public class AssistantTransThread : ThreadsPoolItem
    {
        public override void aThread()
        {
            while (true)
            {
                suspend();
                if (m_bStop)
                    return;

                // Sends with whatever HTTP method the caller set on the request.
                NetController.NetControl(m_clRequestData.guid, m_clRequestData);
            }
        }

        public override ThreadsPoolItem AddThread()
        {
            clThreadsPoolPoint.RunningIncrease();
            AssistantTransThread newAssistantTransThread = new AssistantTransThread();
            newAssistantTransThread.clThreadsPoolPoint = clThreadsPoolPoint;
            newAssistantTransThread.m_clThreadPoint = new Thread(new ThreadStart(newAssistantTransThread.aThread));
            newAssistantTransThread.m_clThreadPoint.IsBackground = true;
            newAssistantTransThread.m_clThreadPoint.Start();
            return newAssistantTransThread;
        }
    }

    public class OtherAPIThread : ThreadsPoolItem
    {
        public override void aThread()
        {
            while (true)
            {
                suspend();
                if (m_bStop)
                    return;
                // Like AssistantTransThread, it leaves the method as the caller set it.
                NetController.NetControl(m_clRequestData.guid, m_clRequestData);
            }
        }

        public override ThreadsPoolItem AddThread()
        {
            clThreadsPoolPoint.RunningIncrease();
            OtherAPIThread newOtherAPIThread = new OtherAPIThread();
            newOtherAPIThread.clThreadsPoolPoint = clThreadsPoolPoint;
            newOtherAPIThread.m_clThreadPoint = new Thread(new ThreadStart(newOtherAPIThread.aThread));
            newOtherAPIThread.m_clThreadPoint.IsBackground = true;
            newOtherAPIThread.m_clThreadPoint.Start();
            return newOtherAPIThread;
        }
    }

}
