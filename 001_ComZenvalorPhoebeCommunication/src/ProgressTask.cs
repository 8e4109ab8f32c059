/*
 * Runs work on its own background thread and reports through events. Start raises Started on the
 * caller's thread, then runs PerformTask on a new thread with the given parameter; the base
 * PerformTask only raises Finished, so overriding it supplies the work. Abort logs, sets
 * IsAborting and forcibly aborts the thread if it has not ended within a second.
 */
using System;
using System.Threading;
using System.Windows;

namespace Com.Zenvalor.Phoebe.Communication
{

    public abstract class Task
    {
        public event ProgressEventHandler Progress;
        public event AddLogEventHandler AddLog;
        public event EventHandler Started;//事件,任务开始时运行
        public event EventHandler Finished;//事件,任务结束时运行

        protected Thread m_thread;//线程
        private bool aborting = false;//是否中止线程
        public bool IsAborting
        {
            get
            {
                return aborting;
            }
            private set
            {
                aborting = value;
            }
        }

        protected string taskName;//任务名
        public string TaskName
        {
            get
            {
                return taskName;
            }
        }

        protected Task()
        { }
        protected Task(string name)
        {
            taskName = name;
        }

        public void Start(object param)
        {
            // Started fires synchronously on the caller's thread, before the worker thread is
            // created.
            OnStart();
            m_thread = new Thread(PerformTask);
            // A background thread does not keep the process alive when the application exits.
            m_thread.IsBackground = true;
            m_thread.Start(param);
        }

        protected virtual void PerformTask(object param)
        {
            try
            {
                // Finished is raised on the worker thread, not the caller's, and any exception
                // from its handlers, an abort included, is swallowed.
                OnFinished();
            }
            catch (ThreadAbortException) { }
            catch (Exception) { }
        }

        protected virtual void OnStart()
        {
            if (Started != null)
                Started(this, new EventArgs());
        }
        protected virtual void OnFinished()
        {
            if (Finished != null)
                Finished(this, new EventArgs());
        }
        protected virtual void OnProgress(int percent)
        {
            if (Progress != null)
                Progress(percent);
        }
        protected virtual void OnAddLog(string text)
        {
            if (AddLog != null)
                AddLog(text);
        }

        public virtual void Abort()
        {
            OnAddLog("User aborted " + TaskName);
            IsAborting = true;

            // If Start was never called, m_thread is null and only the log entry and the flag
            // change.
            if ((m_thread != null) && !m_thread.Join(1000))
            {
                m_thread.Abort();
            }
        }
    }
}
