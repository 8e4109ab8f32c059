/*
 * Keeps a process-wide registry of threads keyed by Guid, in two maps chosen by the IsMonitor
 * flag: monitor threads and request threads. AddThread registers a thread, FindThread looks one
 * up, StopThead stops and unregisters one, and StopAllThread stops every thread in both maps and
 * clears them. Every read or write of the maps takes the single threadObject lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class UploadPhotoThreadManager
    {
        public static void StopAllThread()
        {
            // Monitor threads are stopped before request threads, each map under the lock in turn.
            StopAllThread(m_MonitorThread);
            StopAllThread(m_RequestThread);
        }

        private static object threadObject = new object();

        //<GUID, Thread>
        private static Dictionary<Guid, Thread> m_MonitorThread = new Dictionary<Guid, Thread>();
        private static Dictionary<Guid, Thread> m_RequestThread = new Dictionary<Guid, Thread>();

        private static void StopAllThread(Dictionary<Guid, Thread> stopDicThread)
        {
            lock (threadObject)
            {
                // The lock is held through each Join, so other calls on the registry wait, up to
                // five seconds per thread.
                foreach (var iThread in stopDicThread.Values)
                {
                    if (iThread != null)
                    {
                        try
                        {
                            // A suspended thread is resumed first because Thread.Abort throws on a
                            // suspended thread.
                            if (iThread.ThreadState == ThreadState.Suspended)
                            {
                                iThread.Resume();
                            }
                            iThread.Abort();
                            iThread.Join(5000);
                        }
                        catch (Exception e)
                        {
                            // A failure on one thread is logged and the loop goes on; the map is
                            // cleared even so.
                            PhoebeGlobalTrace.WriteMsgLog("Error when Monitor Thread : " + e.Message, true);
                        }
                    }
                }
                stopDicThread.Clear();
            }
        }

        //中断单个线程
        public static void StopThead(bool IsMonitor, Guid guid)
        {
            // FindThread reads the map under the lock, but the entry may change on another thread
            // before it is removed below.
            Thread thread = FindThread(IsMonitor, guid);
            if (thread == null)
                return;

            try
            {
                if (thread.ThreadState == ThreadState.Suspended)
                {
                    thread.Resume();
                }
                thread.Abort();
                // Join waits at most five seconds; the entry is removed afterwards whether or not
                // the thread has ended or the abort threw.
                thread.Join(5000);
            }
            catch (Exception ex)
            {
                if (IsMonitor)
                {
                    PhoebeGlobalTrace.WriteMsgLog("Error when Monitor Thread : " + ex.Message, true);
                }
                else
                {
                    PhoebeGlobalTrace.WriteMsgLog("Error when Request Thread : " + ex.Message, true);
                }
            }

            if (IsMonitor == true)
            {
                lock (threadObject) { m_MonitorThread.Remove(guid); }
            }
            else
            {
                lock (threadObject) { m_RequestThread.Remove(guid); }
            }
        }

        /// <summary>
        /// Returns null when the guid is not in the chosen map.
        /// </summary>
        public static Thread FindThread(bool IsMonitor, Guid guid)
        {
            if (IsMonitor == true)
            {
                Thread thread = null;
                lock (threadObject) { m_MonitorThread.TryGetValue(guid, out thread); }
                return thread;
            }
            else
            {
                Thread thread = null;
                lock (threadObject) { m_RequestThread.TryGetValue(guid, out thread); }
                return thread;
            }
        }

        public static void AddThread(bool IsMonitor, Guid guid, Thread addThread)
        {
            // A guid that is already registered keeps its thread, and the new one is not stored,
            // with no error or return value to show it.
            Thread thread = FindThread(IsMonitor, guid);
            if (thread == null)
            {
                if (IsMonitor == true)
                {
                    lock (threadObject) { m_MonitorThread.Add(guid, addThread); }
                }
                else
                {
                    lock (threadObject) { m_RequestThread.Add(guid, addThread); }
                }
            }
        }
    }
}
