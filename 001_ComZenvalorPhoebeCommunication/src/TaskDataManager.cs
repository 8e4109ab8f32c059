/*
 * Keeps a process-wide list of TaskDataBase objects that are looked up by their GUID, through a
 * lazily created singleton. Every list access takes the same lock. RemoveTaskData calls
 * FindTaskData while already holding it, which works because Monitor locks are re-entrant on the
 * same thread.
 */
using System;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class TaskDataManager
    {
        #region public datafunction
        private static volatile TaskDataManager instance = null;
        private static object syncRoot = new Object();
        private static object m_lock = new Object();
        private List<TaskDataBase> m_TaskDataList;
        private TaskDataManager()
        {
            m_TaskDataList = new List<TaskDataBase>();
        }

        public static TaskDataManager UniqueInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new TaskDataManager();
                        }
                    }

                }
                return instance;
            }
        }

        /// <summary>
        /// No duplicate or null check, so several entries can share a GUID.
        /// </summary>
        public void AddTaskData(TaskDataBase taskData)
        {
            lock (m_lock)
            {
                m_TaskDataList.Add(taskData);
            }
        }

        public void RemoveTaskData(Guid guid)
        {
            lock (m_lock)
            {
                TaskDataBase taskData = FindTaskData(guid);
                if (taskData != null)
                {
                    m_TaskDataList.Remove(taskData);
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose GuidProperty matches, or null; RemoveTaskData therefore
        /// removes only that first match.
        /// </summary>
        public TaskDataBase FindTaskData(Guid guid)
        {
            lock (m_lock)
            {
                foreach (TaskDataBase temp in m_TaskDataList)
                {
                    if (temp.GuidProperty == guid)
                    {
                        return temp;
                    }
                }
                return null;
            }
        }



        #endregion

    }

}
