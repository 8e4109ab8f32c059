/*
 * Fixed-limit worker pool: requests go into m_clTasksQueue or straight to a free worker, and
 * workers are created lazily, up to MaxThreads, from a prototype item's AddThread. A worker counts
 * as running from resume until its next suspend; RunningThreads and each item's m_bFree change
 * together under m_oRunningThreadsNum. QueueAdd, PoolAdd and the MaxThreads setter lock the
 * queue's SyncRoot, so hand-outs from callers and from the manager loop don't interleave.
 * ThreadsManager calls CleanThreads and then PoolAdd each time a worker parks.
 */
using System;
using System.Collections;
using System.Threading;
using Com.Zenvalor.Phoebe.NetLink;     // RequestData
using Com.Zenvalor.Phoebe.PhoebeGlobal;// PhoebeGlobalTrace

namespace Com.Zenvalor.Phoebe.ThreadsManager
{
    public class ThreadsPool
    {
        /// <param name="iMax">线程池最大线程数</param>
        /// <param name="clThreadsPoolItem">线程池线程工作</param>
        public ThreadsPool(int iMax, ThreadsPoolItem clThreadsPoolItem)
        {
            // The queue must exist before MaxThreads is set, since its setter locks the queue's
            // SyncRoot. With the queue empty, setting MaxThreads here starts no workers, because
            // the growth loop breaks on its first pass.
            m_clThreadsArrayList = new ArrayList(0);
            m_clTasksQueue = new ArrayList();

            MaxThreads = iMax;
            m_clThreadsPoolItem = clThreadsPoolItem;
            // The prototype points at this pool, so the workers cloned by its AddThread share it.
            m_clThreadsPoolItem.clThreadsPoolPoint = this;
        }

        /// <summary>
        /// Pending requests, with the front at index 0; its SyncRoot is the lock for all hand-out
        /// work.
        /// </summary>
        public ArrayList m_clTasksQueue = null;
        /// <summary>
        /// 最大线程数。
        /// 若将MaxThreads减小凯氏扩容清容
        /// </summary>
        public int MaxThreads
        {
            get
            {
                return m_iMaxThreads;
            }

            set
            {
                lock (m_clTasksQueue.SyncRoot)
                {
                    // Growing starts one worker per added slot, but only while requests are
                    // waiting; for example 3 → 5 with one request queued starts one worker and
                    // gives it that request.
                    if (value > m_iMaxThreads)//扩容
                    {
                        for (int i = 0; i < value - m_iMaxThreads; i++)
                        {
                            if (m_clTasksQueue.Count <= 0)
                                break;
                            m_clThreadsArrayList.Add(m_clThreadsPoolItem.AddThread());
                            ThreadsPoolItem threadsPoolItem = ((ThreadsPoolItem)m_clThreadsArrayList[Count - 1]);
                            // Waits until the new thread blocks in suspend, so its decrement and
                            // m_bFree = true happen before resume counts it again and clears
                            // m_bFree; otherwise a working thread could be left marked free.
                            while ((threadsPoolItem.m_clThreadPoint.ThreadState & System.Threading.ThreadState.WaitSleepJoin) == 0)
                                System.Threading.Thread.Sleep(100);
                            RequestData requestData = (RequestData)m_clTasksQueue[0];
                            m_clTasksQueue.RemoveAt(0);
                            ((ThreadsPoolItem)m_clThreadsArrayList[Count - 1]).resume(requestData);
                        }
                    }
                    else if (value < m_iMaxThreads)
                    {
                        // Shrinking aborts and removes free workers until the list is no longer
                        // than RunningThreads; busy workers stay.
                        int j = 0;
                        while (m_clThreadsArrayList.Count > RunningThreads)
                        {
                            if (((ThreadsPoolItem)m_clThreadsArrayList[j]).m_bFree)
                            {
                                ((ThreadsPoolItem)m_clThreadsArrayList[j]).m_clThreadPoint.Abort();
                                m_clThreadsArrayList.RemoveAt(j);
                            }
                            else
                                j++;
                        }
                    }
                    m_iMaxThreads = value;
                }
            }
        }

        /// <summary>
        /// 运行中线程数
        /// </summary>
        public int RunningThreads
        {
            get
            {
                return m_iRunningThreads;
            }
        }

        private object m_oRunningThreadsNum = new object();
        /// <summary>
        /// 运行中线程+1
        /// </summary>
        public void RunningIncrease()
        {
            // Used by AddThread before the new thread exists, so there is no item whose m_bFree
            // could be set.
            Monitor.Enter(m_oRunningThreadsNum);
            m_iRunningThreads++;
            Monitor.Exit(m_oRunningThreadsNum);
        }
        /// <summary>
        /// 运行中线程+1
        /// </summary>
        /// <param name="threadItem"></param>
        public void RunningIncrease(ThreadsPoolItem threadItem)
        {
            Monitor.Enter(m_oRunningThreadsNum);
            m_iRunningThreads++;
            // The count and the free flag change together, so QueueAdd and PoolAdd, which rely on
            // both, see them in step.
            threadItem.m_bFree = false;
            Monitor.Exit(m_oRunningThreadsNum);
        }
        /// <summary>
        /// 运行中线程-1
        /// </summary>
        public void RunningDecrease()
        {
            Monitor.Enter(m_oRunningThreadsNum);
            m_iRunningThreads--;
            Monitor.Exit(m_oRunningThreadsNum);
        }
        /// <summary>
        /// 运行中线程-1
        /// </summary>
        /// <param name="threadItem"></param>
        public void RunningDecrease(ThreadsPoolItem threadItem)
        {
            Monitor.Enter(m_oRunningThreadsNum);
            m_iRunningThreads--;
            threadItem.m_bFree = true;
            Monitor.Exit(m_oRunningThreadsNum);
        }

        /// <summary>
        //ThreadsPool的线程个数
        /// </summary>
        public int Count
        {
            get
            {
                return m_clThreadsArrayList.Count;
            }
        }

        /// <summary>
        /// 加入请求队列
        /// </summary>
        /// <param name="clRequestData">请求</param>
        public void QueueAdd(RequestData clRequestData, bool IsTryAgain)
        {
            lock (m_clTasksQueue.SyncRoot)
            {
                // A null request is ignored and queues nothing.
                if (clRequestData == null)
                    return;
                int i = 0;
                // Example with MaxThreads 3: Running 1 and Count 2 resumes the free worker;
                // Running 2 and Count 2 starts a third worker; Running 3 queues the request, at
                // the front for retries and for the download and anonymous-encode types listed
                // below, else at the back.
                if (RunningThreads < MaxThreads)//该线程池的最大线程数未达到
                {
                    if (RunningThreads < Count)//有空闲的线程
                    {
                        for (; i < m_clThreadsArrayList.Count; i++)
                        {
                            if (((ThreadsPoolItem)m_clThreadsArrayList[i]).m_bFree)
                            {
                                ((ThreadsPoolItem)m_clThreadsArrayList[i]).resume(clRequestData);
                                return;
                            }
                        }
                        // Reached if no worker shows m_bFree despite the counts; the request then
                        // waits for PoolAdd.
                        m_clTasksQueue.Insert(m_clTasksQueue.Count, clRequestData);
                    }
                    else        //没有空闲的线程
                    {
                        // Same start-then-wait sequence as in MaxThreads, so resume runs only
                        // after the new worker has parked.
                        m_clThreadsArrayList.Add(m_clThreadsPoolItem.AddThread());
                        ThreadsPoolItem threadsPoolItem = ((ThreadsPoolItem)m_clThreadsArrayList[Count - 1]);
                        while ((threadsPoolItem.m_clThreadPoint.ThreadState & System.Threading.ThreadState.WaitSleepJoin) == 0)
                            System.Threading.Thread.Sleep(100);
                        ((ThreadsPoolItem)m_clThreadsArrayList[Count - 1]).resume(clRequestData);
                    }
                }
                else if (IsTryAgain ||
                         clRequestData.TransportType == TransType.TRans_ANONYMUES_UPLOAD_ENCODE ||
                         clRequestData.TransportType == TransType.Download ||
                         clRequestData.TransportType == TransType.TRANS_HEAD_DOWNLOAD ||
                         clRequestData.TransportType == TransType.TRANS_HEAD_DOWNLOAD_TRY_AGAIN ||
                         clRequestData.TransportType == TransType.TRANS_PHOTO_DOWNLOAD ||
                         clRequestData.TransportType == TransType.TRANS_MULTIPLE_THUMBNAIL_DOWNLOAD ||
                         clRequestData.TransportType == TransType.TRANS_THUMBNAIL_DOWNLOAD ||
                         clRequestData.TransportType == TransType.TRANS_GET_CONTACT ||
                         clRequestData.TransportType == TransType.TRANS_DESTTYPE_DOWNLOAD)
                    //该线程池的运行的线程数达到最大(要排队)但仍要立即请求
                    m_clTasksQueue.Insert(0, clRequestData);
                else   //加入该线程池的请求队列队尾
                    m_clTasksQueue.Insert(m_clTasksQueue.Count, clRequestData);
            }
        }

        /// <summary>
        /// 线程池请求队列
        /// </summary>
        public void PoolAdd()
        {
            // Drains the queue into idle or new workers until the running count reaches MaxThreads,
            // the queue empties or no worker shows free yet. The manager loop calls it after each
            // worker finishes.
            lock (m_clTasksQueue.SyncRoot)
            {
                while (RunningThreads < MaxThreads && m_clTasksQueue.Count > 0)
                {
                    if (RunningThreads < Count)
                    {
                        bool bHanded = false;
                        for (int i = 0; i < m_clThreadsArrayList.Count; i++)
                        {
                            if (((ThreadsPoolItem)m_clThreadsArrayList[i]).m_bFree)
                            {
                                // Takes from the front, so requests that QueueAdd inserted at
                                // index 0 go out first.
                                RequestData requestData = (RequestData)m_clTasksQueue[0];
                                m_clTasksQueue.RemoveAt(0);
                                ((ThreadsPoolItem)m_clThreadsArrayList[i]).resume(requestData);
                                bHanded = true;
                                break;
                            }
                        }
                        if (!bHanded)
                            break;
                    }
                    else
                    {
                        m_clThreadsArrayList.Add(m_clThreadsPoolItem.AddThread());
                        ThreadsPoolItem threadsPoolItem = ((ThreadsPoolItem)m_clThreadsArrayList[Count - 1]);
                        while ((threadsPoolItem.m_clThreadPoint.ThreadState & System.Threading.ThreadState.WaitSleepJoin) == 0)
                            System.Threading.Thread.Sleep(100);
                        RequestData requestData = (RequestData)m_clTasksQueue[0];
                        m_clTasksQueue.RemoveAt(0);
                        ((ThreadsPoolItem)m_clThreadsArrayList[Count - 1]).resume(requestData);
                    }
                }
            }
        }

        /// <summary>
        /// 清理线程池内超额的空闲线程
        /// </summary>
        public void CleanThreads()
        {
            int i = 0;
            // Only free workers are aborted; for example Count 5, MaxThreads 3 and RunningThreads
            // 1 removes free workers until Count is 3.
            while (Count > MaxThreads && Count > RunningThreads && i < m_clThreadsArrayList.Count)
            {
                if (((ThreadsPoolItem)m_clThreadsArrayList[i]).m_bFree)
                {
                    ((ThreadsPoolItem)m_clThreadsArrayList[i]).m_clThreadPoint.Abort();
                    m_clThreadsArrayList.RemoveAt(i);
                }
                else
                    i++;
            }
        }

        /// <summary>
        /// 关闭整个线程池
        /// </summary>
        public void CloseThreadsPool()
        {
            // Each worker gets m_bStop before resume(null), so when it wakes it skips further
            // waiting and returns from aThread.
            for (int i = 0; i < MaxThreads && i < m_clThreadsArrayList.Count; i++)
            {
                ThreadsPoolItem threadsPoolItem = (ThreadsPoolItem)m_clThreadsArrayList[i];
                threadsPoolItem.m_bStop = true;
                threadsPoolItem.resume(null);
            }
            // The list is emptied even though the woken threads may still be finishing; queued
            // requests are kept.
            m_clThreadsArrayList.Clear();
        }
        /// <summary>
        /// 清空请求队列
        /// </summary>
        public void ClearQueue()
        {
            // Drops pending requests only; workers already resumed keep their jobs.
            m_clTasksQueue.Clear();
        }

        /// <summary>
        /// Prototype item, used only for AddThread.
        /// </summary>
        private ThreadsPoolItem m_clThreadsPoolItem;
        /// <summary>
        /// Every created worker, free or running; Count reports its length.
        /// </summary>
        private ArrayList m_clThreadsArrayList;
        private int m_iMaxThreads;
        /// <summary>
        /// Changed only through RunningIncrease and RunningDecrease, under m_oRunningThreadsNum.
        /// </summary>
        private int m_iRunningThreads;
    }
}
