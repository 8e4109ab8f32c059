/*
 * Keeps a single shared queue of file paths and deletes the queued files from disk in batches.
 * Callers reach the queue through UniqueInstance and call Add; once the queue reaches its limit,
 * Add flushes it through Delete, and Delete can also be called directly to flush everything.
 * Delete logs failures through PhoebeGlobalTrace and drops the entry anyway.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    public class ExitDeleteThumbNailManager
    {
        /// <summary>
        /// Guards m_DeleteFileList during Delete and during the append in Add; syncRoot only guards
        /// creation of the instance.
        /// </summary>
        private static object lockObject = new object();
        private List<string> m_DeleteFileList;
        private int m_Max = 1000;

        private static volatile ExitDeleteThumbNailManager instance = null;
        private static object syncRoot = new Object();
        private ExitDeleteThumbNailManager() 
        {
            m_DeleteFileList = new List<string>();
        }
        public static ExitDeleteThumbNailManager UniqueInstance
        {
            get
            {
                // The outer check skips the lock once the instance exists, and the inner check
                // stops two threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new ExitDeleteThumbNailManager();
                        }
                    }
                }

                return instance;
            }
        }

        public void Delete()
        {
            lock (lockObject)
            {
                if (m_DeleteFileList.Count > 0)
                {
                    // Walking from the end lets RemoveAt(n) run without shifting entries not yet
                    // visited.
                    for (int n = m_DeleteFileList.Count - 1; n >= 0; n--)
                    {
                        if (File.Exists(m_DeleteFileList[n]))
                        {
                            try
                            {
                                File.Delete(m_DeleteFileList[n]);
                            }
                            catch (Exception msg)
                            {
                                PhoebeGlobalTrace.WriteMsgLog("Delete thumbnail fail " + msg.Message.ToString() + m_DeleteFileList[n], true);
                            }
                        }

                        // The entry is removed whether the delete worked, failed or the file was
                        // missing, so Delete always empties the list and failed paths are not
                        // retried.
                        m_DeleteFileList.RemoveAt(n);
                    }
                }
            }
        }

        public void Add(string sFilePath)
        {
            // For example, with m_Max at 1000 and 1000 paths queued, those files are deleted first
            // and the new path leaves the count at 1.
            if (m_DeleteFileList.Count >= m_Max)
            {
                Delete();
            }
            
            // Delete empties the list, so this holds only if other calls added entries between the
            // two checks; the limit then doubles, 1000 to 2000.
            if (m_DeleteFileList.Count >= m_Max)
            {
                m_Max *= 2;
            }
            
            lock (lockObject)
            {
                m_DeleteFileList.Add(sFilePath);
            }
        }
    }
}
