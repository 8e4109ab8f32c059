/*
 * Keeps one process-wide list of window task GUIDs, so code can record that an album window is
 * open, test for it and remove it. The single instance is created lazily with double-checked
 * locking on a volatile field. AddWindowGuid calls FindWindowGuid first, so adding a GUID that is
 * already present does nothing.
 */
using System;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.Communication;
using System.Windows;
using Com.Zenvalor.Phoebe.FManager;
using System.Web;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 负责相册窗口和Email联动的单例类
    /// </summary>
    public class NESingleManager
    {
        /// <summary>
        /// Guards only the search in FindWindowGuid; creating the instance uses the separate
        /// syncRoot lock.
        /// </summary>
        private static readonly object lockObject = new object();
        /// <summary>
        /// 负责记录已经打开的相册窗口任务guid
        /// </summary>
        private List<Guid> m_ShowWindowGuid;
        private static volatile NESingleManager instance = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        private NESingleManager()
        {
            m_ShowWindowGuid = new List<Guid>();
        }

        private static object syncRoot = new Object();
        public static NESingleManager UniqueInstance
        {
            get
            {
                // The outer null test skips the lock once the instance exists; the inner test
                // stops two threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new NESingleManager();
                    }
                }

                return instance;
            }
        }
        public void AddWindowGuid(Guid guid)
        {
            if (FindWindowGuid(guid) == false)
            {
                m_ShowWindowGuid.Add(guid);
            }
        }

        public void DeleteWindowGuid(Guid guid)
        {
            // Remove deletes the first matching GUID and does nothing when the GUID is absent.
            m_ShowWindowGuid.Remove(guid);
        }

        public bool FindWindowGuid(Guid guid)
        {
            lock (lockObject)
            {
                foreach (Guid i in m_ShowWindowGuid)
                {
                    if (guid == i)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
