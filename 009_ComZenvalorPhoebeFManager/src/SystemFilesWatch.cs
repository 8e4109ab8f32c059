/*
 * Keeps one FileSystemWatcher per watched root and turns its events into catalogue changes on
 * thread-pool threads. RefreshWatchFolders builds the set of watchers from the catalogue.
 * SuspendFileWatcher and ResumeFileWatcher nest through a counter, and m_Lock guards both the
 * dictionary and the counter. A created file goes through FileAdded, a deletion through
 * PathDeleted, and a rename through both in that order. Each handler checks the disk again before
 * it touches the catalogue, because the queued work can run well after the event was raised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Watches the watched (IsSurveil) root folders of the catalogue. A picture added to a
    /// catalogued folder is catalogued (and shown when its folder is shown), a deleted one
    /// leaves the catalogue, and a deleted catalogued folder is removed and reported through
    /// s_DeleteFolderCallBack. Bulk moves suspend it so they aren't taken for outside changes.
    /// </summary>
    public class SystemFilesWatch
    {
        /// <summary>
        /// Told the path of a catalogued folder deleted outside the program.
        /// </summary>
        public static DeleteFolderCallBack s_DeleteFolderCallBack = null;

        /// <summary>
        /// Guards m_Watchers and m_iSuspendCount. QueueUnlessSuspended also reads the counter under
        /// it, from the watcher's event threads.
        /// </summary>
        private readonly object m_Lock = new object();
        /// <summary>
        /// Keys ignore case, so C:\Photos and c:\photos share one watcher.
        /// </summary>
        private Dictionary<string, FileSystemWatcher> m_Watchers = new Dictionary<string, FileSystemWatcher>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Suspensions are counted: two Suspend calls need two Resume calls before events flow
        /// again.
        /// </summary>
        private int m_iSuspendCount = 0;

        /// <summary>
        /// Watches every existing watched root folder and drops watchers of folders gone from
        /// the catalogue.
        /// </summary>
        public void RefreshWatchFolders()
        {
            LocalFolderXMLManage xml = FManagerDatas.m_LocalFolderXMLManage;
            List<string> paths = new List<string>();
            // Only root folders get a watcher; IncludeSubdirectories covers the folders below
            // them.
            string[] roots = xml.GetRootDirs();
            if (roots != null)
            {
                foreach (string guid in roots)
                {
                    string path = xml.GetFolderNodeAttributeValueByGuid(guid, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
                    // A root is watched only when it is flagged IsSurveil, has a path and exists
                    // on disk now. A root that is missing now gets no watcher until a later
                    // refresh finds it.
                    if (xml.GetIsSurveilByGuid(guid) && !string.IsNullOrEmpty(path) && Directory.Exists(path))
                    {
                        paths.Add(path);
                    }
                }
            }
            lock (m_Lock)
            {
                List<string> stale = new List<string>();
                // Stale keys are gathered first and removed afterwards, because a Dictionary can't
                // be changed while it is being enumerated.
                foreach (string path in m_Watchers.Keys)
                {
                    if (!paths.Exists(delegate(string p) { return string.Equals(p, path, StringComparison.OrdinalIgnoreCase); }))
                    {
                        stale.Add(path);
                    }
                }
                foreach (string path in stale)
                {
                    // Raising is switched off before Dispose, so the watcher stops delivering
                    // events before it is released.
                    m_Watchers[path].EnableRaisingEvents = false;
                    m_Watchers[path].Dispose();
                    m_Watchers.Remove(path);
                }
                foreach (string path in paths)
                {
                    // A watcher that already exists is kept, so a refresh doesn't drop events on
                    // folders that are already watched.
                    if (m_Watchers.ContainsKey(path))
                    {
                        continue;
                    }
                    try
                    {
                        FileSystemWatcher watcher = new FileSystemWatcher(path);
                        watcher.IncludeSubdirectories = true;
                        // Only name changes are asked for, which is enough to raise the created,
                        // deleted and renamed events handled here. Content writes are not
                        // reported.
                        watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
                        watcher.Created += new FileSystemEventHandler(OnCreated);
                        watcher.Deleted += new FileSystemEventHandler(OnDeleted);
                        watcher.Renamed += new RenamedEventHandler(OnRenamed);
                        // A watcher made during a suspension starts switched off, and
                        // ResumeFileWatcher turns it on together with the rest.
                        watcher.EnableRaisingEvents = m_iSuspendCount == 0;
                        m_Watchers.Add(path, watcher);
                    }
                    catch (Exception ex)
                    {
                        // A root that can't be watched is logged and skipped, and the other roots
                        // still get their watchers.
                        PhoebeGlobalTrace.WriteMsgLog("[SystemFilesWatch]: " + ex.Message, true);
                    }
                }
            }
        }

        public void SuspendFileWatcher()
        {
            lock (m_Lock)
            {
                m_iSuspendCount++;
                // Every watcher is switched off on each call, not only on the first suspension.
                SetRaisingEvents(false);
            }
        }

        /// <summary>
        /// Ends one suspension; watching starts again when none is left.
        /// </summary>
        public void ResumeFileWatcher()
        {
            lock (m_Lock)
            {
                // Extra Resume calls can't drive the count below zero.
                if (m_iSuspendCount > 0)
                {
                    m_iSuspendCount--;
                }
                if (m_iSuspendCount == 0)
                {
                    SetRaisingEvents(true);
                }
            }
        }

        private void SetRaisingEvents(bool bEnable)
        {
            foreach (FileSystemWatcher watcher in m_Watchers.Values)
            {
                // One watcher that fails to switch doesn't stop the others from switching.
                try
                {
                    watcher.EnableRaisingEvents = bEnable;
                }
                catch (Exception)
                {
                }
            }
        }

        private void OnCreated(object sender, FileSystemEventArgs e)
        {
            string path = e.FullPath;
            QueueUnlessSuspended(delegate
            {
                FileAdded(path);
            });
        }

        private void OnDeleted(object sender, FileSystemEventArgs e)
        {
            string path = e.FullPath;
            QueueUnlessSuspended(delegate
            {
                PathDeleted(path);
            });
        }

        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            // Both paths are captured now. The queued work removes the old entry before adding the
            // new one, so a file renamed within a watched folder moves in the catalogue.
            string oldPath = e.OldFullPath;
            string newPath = e.FullPath;
            QueueUnlessSuspended(delegate
            {
                PathDeleted(oldPath);
                FileAdded(newPath);
            });
        }

        // The work of an event runs on the pool; while the watch is suspended there is none.
        private void QueueUnlessSuspended(WaitCallback work)
        {
            // The lock covers only the check; the work is queued after the lock is released.
            lock (m_Lock)
            {
                if (m_iSuspendCount > 0)
                {
                    return;
                }
            }
            ThreadPool.QueueUserWorkItem(work);
        }

        private void FileAdded(string filePath)
        {
            try
            {
                // By the time the pool runs this, the file may already be gone, as with a
                // short-lived temporary file.
                if (!File.Exists(filePath))
                {
                    return;
                }
                LocalFolderXMLManage xml = FManagerDatas.m_LocalFolderXMLManage;
                // The file's own folder must be catalogued and watched; a file whose folder isn't
                // catalogued is ignored.
                string folderGuid = xml.GetFolderGuidByFullPath(Path.GetDirectoryName(filePath));
                if (string.IsNullOrEmpty(folderGuid) || !xml.GetIsSurveilByGuid(folderGuid))
                {
                    return;
                }
                // The writer may still hold the file; wait until it can be read.
                for (int i = 0; i < 20 && !CanRead(filePath); i++)
                {
                    // Up to 20 tries 100 ms apart, about 2 seconds in all. After that the import
                    // check runs whether or not the file could be read.
                    Thread.Sleep(100);
                }
                // FCommonUtil.IsFileImport decides whether the file is a picture to catalogue; any
                // other file is ignored.
                if (FCommonUtil.IsFileImport(new FileInfo(filePath)))
                {
                    LocalFolderDataOperations.AddFileToLocal(folderGuid, filePath, true);
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[SystemFilesWatch][Added]: " + ex.Message, true);
            }
        }

        private void PathDeleted(string path)
        {
            try
            {
                LocalFolderXMLManage xml = FManagerDatas.m_LocalFolderXMLManage;
                // The path is first tried as a catalogued folder, and only when it isn't one is it
                // treated as a file of its parent.
                string folderGuid = xml.GetFolderGuidByFullPath(path);
                if (!string.IsNullOrEmpty(folderGuid))
                {
                    // The folder is removed only when it is really gone, so a delete event
                    // followed by re-creating the folder leaves it in the catalogue.
                    if (!Directory.Exists(path))
                    {
                        LocalFolderDataOperations.RemoveLocalFolder(folderGuid);
                        // Copied to a local so the field can't become null between the check and
                        // the call.
                        DeleteFolderCallBack callBack = s_DeleteFolderCallBack;
                        if (callBack != null)
                        {
                            callBack(path);
                        }
                    }
                    return;
                }
                string parentGuid = xml.GetFolderGuidByFullPath(Path.GetDirectoryName(path));
                // The entry is dropped only when the file is no longer on disk, so a file deleted
                // and written again keeps its entry.
                if (!string.IsNullOrEmpty(parentGuid) && !File.Exists(path))
                {
                    LocalFolderDataOperations.DelFileFromLocal(parentGuid, path);
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[SystemFilesWatch][Deleted]: " + ex.Message, true);
            }
        }

        private static bool CanRead(string filePath)
        {
            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // An empty file counts as not readable, so a file still at zero length keeps
                    // FileAdded waiting.
                    return stream.Length > 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
