/*
 * Runs print tasks on one background worker thread fed by a queue. It tracks started tasks so they
 * can be aborted, finished, stopped or told about deleted photos. EnqueueTask adds under a lock
 * and signals an AutoResetEvent. The worker dequeues one task at a time, moves it to the
 * processing list, subscribes to its finish event and starts it, and waits on the event while the
 * queue is empty. A null task is the stop signal Dispose sends, and every access to both
 * collections takes the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Windows;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;


namespace Com.Zenvalor.Phoebe.Communication
{
    public class TaskManager:IDisposable
    {
        /// <summary>
        /// CLR type initialization creates the single instance, and with it the worker thread,
        /// without explicit locking.
        /// </summary>
        private class TaskManagerCreater
        {
            internal static readonly TaskManager uniqueInstance = new TaskManager();
        }
        public static TaskManager UniqueInstance
        {
            get
            {
                return TaskManagerCreater.uniqueInstance;
            }
        }

        private Thread worker;
        /// <summary>
        /// An AutoResetEvent stays signaled if Set runs while the worker is busy, so a task queued
        /// between the worker's empty check and WaitOne is not missed.
        /// </summary>
        private EventWaitHandle wh = new AutoResetEvent(false);
        private object locker = new object();

        private Queue<PrintTask> WaitedTasks = new Queue<PrintTask>();
        private List<PrintTask> ProcessingTasks = new List<PrintTask>();
        

        private TaskManager()
        {
            // A background thread does not keep the process alive at exit.
            worker = new Thread(Work);
            worker.IsBackground = true;
            worker.Priority = ThreadPriority.Normal;
            worker.Start();
        }

        public void EnqueueTask(PrintTask task)
        {
            lock (locker)
            {
                WaitedTasks.Enqueue(task);
            }

            wh.Set();
        }
        
        //需要主线程调用
        public void Dispose()
        {
            // Queues the null stop signal, then Join blocks until the worker leaves its loop; only
            // after that are the event and lock released.
            EnqueueTask(null);
            worker.Join();
            wh.Close();
            locker = null;
        }

        void Work()
        {
            while (true)
            {
                PrintTask task = null;
                lock (locker)
                {
                    // One task per pass. After starting it, the loop comes straight back to check
                    // the queue again instead of waiting.
                    if (WaitedTasks.Count > 0)
                    {
                        task = WaitedTasks.Dequeue();
                        ProcessingTasks.Add(task);

                        if (task == null)
                            break;
                    }
                }
                if (task != null)
                {
                    task.PrintTaskFinish += new PrintTask.PrintTaskFinishDelegate(task_Finished);
                    // Start runs on the worker thread, so the next task is dequeued only after
                    // Start returns.
                    task.Start(task.TaskName);
                }
                else
                {
                    wh.WaitOne();
                }

            }
        }

        /// <summary>
        /// Called when a task finishes: stops the task's purchase-state timer and drops the task
        /// from the processing list.
        /// </summary>
        void task_Finished(PrintTaskEventArgs ev)
        {
            if (ev != null)
            {
                lock (locker)
                {
                    if (ProcessingTasks != null)
                    {
                        ev.Task.m_tGetPurchaseStateTime.Stop();
                        ProcessingTasks.Remove(ev.Task);
                    }
                }
            }
        }

        public void CancelAllTaskProcess()
        {
            lock (locker)
            {
                if (ProcessingTasks.Count <= 0)
                {
                    return;
                }

                // Walking backwards keeps the remaining indexes valid while items are removed.
                for (int i = ProcessingTasks.Count - 1; i >= 0; i--)
                {
                    PrintTask task = ProcessingTasks[i] as PrintTask;
                    task.Abort();
                    ProcessingTasks.Remove(task);
                }
            }
        }

        //删除上传文件
        public void DeleteUploadPhoto(string path)
        {
            lock (locker)
            {
                if (ProcessingTasks.Count > 0)
                {
                    for (int i = ProcessingTasks.Count - 1; i >= 0; i--)
                    {
                        PrintTask task = ProcessingTasks[i];
                        // The enum comparison follows declaration order, so only tasks at or
                        // before the photo upload stage get the deletion.
                        if (task.PrintTaskExcuteState <= FManager.PrintProjectExecuteStates.UploadPrintPhoto)
                        {
                            task.DeletePhotobyUser(path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the timer and forgets every processing task with that name, not just the first
        /// one.
        /// </summary>
        public void StopGetProjectState(string sTaskName)
        {
            lock (locker)
            {
                if (ProcessingTasks.Count <= 0)
                {
                    return;
                }

                for (int i = ProcessingTasks.Count - 1; i >= 0; i--)
                {
                    PrintTask task = ProcessingTasks[i] as PrintTask;
                    if (task.TaskName == sTaskName)
                    {
                        task.m_tGetPurchaseStateTime.Stop();
                        ProcessingTasks.Remove(task);
                    }
                }
            }
        }

        /// <summary>
        /// On success the task is told it is done but stays in the list; on failure it is aborted
        /// and removed.
        /// </summary>
        public void PrintTaskDone(string sTaskName, bool bIsSuccess)
        {
            lock (locker)
            {
                if (ProcessingTasks.Count <= 0)
                {
                    return;
                }

                for (int i = ProcessingTasks.Count - 1; i >= 0; i--)
                {
                    PrintTask task = ProcessingTasks[i] as PrintTask;
                    if (task.TaskName == sTaskName)
                    {
                        if (bIsSuccess)
                        {
                            task.PrintTaskDone();
                        }
                        else
                        {
                            task.Abort();
                            ProcessingTasks.Remove(task);
                        }
                    }
                }
            }
        }

    }
}
