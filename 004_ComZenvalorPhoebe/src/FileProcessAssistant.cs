/*
 * Runs two background jobs over the photo catalogue kept in FManagerDatas.m_LocalFolderXMLManage,
 * coordinated through one shared instance. The scan thread walks the catalogued folder tree
 * breadth-first. It adds new importable files, drops catalogued files that no longer qualify, and
 * collects uncatalogued subfolders that hold pictures. When the walk ends it saves the catalogue
 * and, on the UI thread, offers or starts an import of those subfolders. The import thread works
 * through a list of FolderOperationNode entries; StartFolderImport suspends the scan and the
 * import thread resumes it as its last step. Each thread pauses at loop checkpoints while its
 * suspend flag is set, blocking on an AutoResetEvent until a resume call signals it, and stop
 * flags end the loops at the same checkpoints.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;


namespace Com.Zenvalor.Phoebe
{
    public class FileProcessAssistant   
    {
        public static FileProcessAssistant UniqueInstance
        {
            get { return FileProcessAssistantCenter.uniqueInstance; }
        }
        /// <summary>
        /// Replaced with a new Thread whenever a finished scan is started again; ScanIsRun reads it
        /// together with m_bScanIsStop.
        /// </summary>
        public Thread m_ScanThread = null;
        /// <summary>
        /// Replaced with a new Thread whenever a finished import is started again; ImportIsRun
        /// reads it together with m_bImportIsStop.
        /// </summary>
        public Thread m_ImportScanThread = null;

        /// <summary>
        /// A thread paused in SuspendScanFolderThead or SuspendImportFolderThead blocks on its
        /// event until the matching resume method calls Set. Being auto-reset, each Set releases
        /// one WaitOne, and a Set made while nobody waits stays pending for the next WaitOne.
        /// </summary>
        private static AutoResetEvent m_clScanResumeResetEvent = new AutoResetEvent(false);
        private static AutoResetEvent m_clImportResumeResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// The worker threads read the suspend flags at their checkpoints without locking; the
        /// writes go through m_suspendlockStack.
        /// </summary>
        private bool m_bScanIsSuspended = false;
        private bool m_bImportIsSuspended = false;        
        private Queue<string> folderGuidList = new Queue<string>();
        private static readonly Object m_suspendlockStack = new Object();
        /// <summary>
        /// Holds the uncatalogued subfolders with pictures found by the current scan.
        /// InitScanFolder resets it to null and CheckSubfolderHavePic creates it on the first find,
        /// so null means nothing was found.
        /// </summary>
        private List<FolderOperationNode> ImportNewFoldersList;
        /// <summary>
        /// When true at the end or stop of an import, the first local album is selected on the UI
        /// thread. It is set only when an import starts with no local folders while the right pane
        /// shows nothing or the local album.
        /// </summary>
        private bool bIsNeedSetDefault = false;
        /// <summary>
        /// Both stop flags start as true, so ScanIsRun and ImportIsRun report false before any
        /// thread has run.
        /// </summary>
        private bool m_bScanIsStop = true;
        private bool m_bImportIsStop = true;
        /// <summary>
        /// Set during an import. m_bIsSelectAny means at least one node asked for an import, and
        /// m_bIsImportAny means one actually brought in photos. Together they choose the closing
        /// message or sound.
        /// </summary>
        private bool m_bIsImportAny = false;
        private bool m_bIsSelectAny = false;
        /// <summary>
        /// Working copy of the nodes for the import thread, stored in reverse so that the thread's
        /// backward loop handles them in the caller's order.
        /// </summary>
        private List<FolderOperationNode> m_ImportFolderList;
        /// <summary>
        /// True when the import only deletes folders; the free-space check is then skipped.
        /// </summary>
        private bool m_bIsJustDel;
        private static AutoResetEvent m_SetFolderEvent = new AutoResetEvent(false);
        public bool ScanSuspend
        {
            // Setting true only raises the flag, and the scan thread pauses at its next
            // checkpoint. Setting false on a suspended scan calls ResumeScanFolderThead, which
            // clears the flag and signals the waiting thread. The flag is then written again under
            // the lock.
            set
            {
                if (m_bScanIsSuspended)
                {
                    if (value == false)
                    {
                        ResumeScanFolderThead();
                    }
                }
                lock (m_suspendlockStack)
                {
                    m_bScanIsSuspended = value;
                }
            }
        }

        public bool ImportSuspend
        {
            // Same scheme as ScanSuspend, for the import thread, which checks the flag before each
            // folder node.
            set
            {
                if (m_bImportIsSuspended)
                {
                    if (value == false)
                    {
                        ResumeImportFolderThead();
                    }
                }
                lock (m_suspendlockStack)
                {
                    m_bImportIsSuspended = value;
                }
            }
        }

        /// <summary>
        /// 判断扫描线程是否正在运行
        /// </summary>
        public bool ScanIsRun
        {
            // True only while a scan thread exists and is not marked stopped. InitScanFolder
            // clears the stop flag; EndScanFolder and StopScanFolderThread set it.
            get
            {
                if (m_ScanThread != null)
                {
                    if (!m_bScanIsStop)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool ImportIsRun
        {
            // True only while an import thread exists and is not marked stopped.
            // DoFolderImportThread clears the stop flag at its start and sets it after its loop.
            get
            {
                if (m_ImportScanThread != null)
                {
                    if (!m_bImportIsStop)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// 启动扫描文件夹线程
        /// </summary>
        /// <param name="importType">扫描主文件夹或者扫描魔幻云端</param>
        public void StartScanFolder(ImportFolderType importType)
        {
            // The first call creates the thread. Later calls resume a suspended scan instead of
            // starting a second one; otherwise they create a fresh thread and start it in place of
            // the old reference.
            if (null == m_ScanThread)
            {
                //线程尚未建立
                m_ScanThread = new Thread(InitScanFolder);
                // Lowest priority lets the scan yield to other threads. As a background thread it
                // does not keep the process alive at exit, and it is also recorded in
                // GlobalManager.g_ThreadList.
                m_ScanThread.Priority = System.Threading.ThreadPriority.Lowest;
                m_ScanThread.IsBackground = true;
                
                GlobalManager.g_ThreadList.Add(m_ScanThread);
                m_ScanThread.Start();
            }
            else
            {
                if (m_bScanIsSuspended)
                {
                    //线程正在暂停中
                    ResumeScanFolderThead();
                }
                else
                {
                    //线程尚不在暂停中
                    m_ScanThread = new Thread(InitScanFolder);
                    m_ScanThread.Priority = System.Threading.ThreadPriority.Lowest;
                    m_ScanThread.IsBackground = true;
                    
                    GlobalManager.g_ThreadList.Add(m_ScanThread);
                    m_ScanThread.Start();
                }
            }
        }

        /// <summary>
        /// 暂停已经运行的文件夹扫描线程
        /// </summary>
        private void SuspendScanFolderThead()
        {
            // Blocks only when the scan is not stopped and is still marked suspended, so a stopped
            // scan never starts waiting here. The Reset after WaitOne discards any extra signal
            // left by repeated resume calls.
            if (!m_bScanIsStop)
            {
                if (m_bScanIsSuspended)
                {
                    m_clScanResumeResetEvent.WaitOne();
                    m_clScanResumeResetEvent.Reset();
                }
            }
        }

        /// <summary>
        /// 恢复文件夹扫描线程
        /// </summary>
        public void ResumeScanFolderThead()
        {
            // Whether or not the scan is marked stopped, a suspended scan has its flag cleared
            // under the lock and the event set, which wakes a thread blocked in
            // SuspendScanFolderThead. If the scan is not suspended, nothing happens.
            if (m_bScanIsStop)
            {
                if (m_bScanIsSuspended)
                {
                    lock (m_suspendlockStack)
                    {
                        m_bScanIsSuspended = false;
                    }
                    m_clScanResumeResetEvent.Set();
                }
            }
            else
            {
                if (m_bScanIsSuspended)
                {
                    lock (m_suspendlockStack)
                    {
                        m_bScanIsSuspended = false;
                    }
                    m_clScanResumeResetEvent.Set();
                }
            }
        }

        /// <summary>
        /// 停止扫描文件夹线程
        /// </summary>
        public void StopScanFolderThread()
        {
            // The stop flag is set before the resume call. A thread woken from its pause then sees
            // the flag at the check after the checkpoint and returns without saving or calling
            // EndScanFolder.
            m_bScanIsStop = true;
            ResumeScanFolderThead();
        }

        #region 初始化扫描
        /// <summary>
        /// 初始化扫描
        /// </summary>
        public void InitScanFolder()
        {
            // Cleared so that ScanIsRun reports true, and the new-folder list starts empty for
            // this scan.
            m_bScanIsStop = false;
            ImportNewFoldersList = null;
            Queue<string> folderGuidQueue = new Queue<string>();
            string[] rootdirsGuid;
            // A null result from GetRootDirs ends the scan at once, with no save and no
            // EndScanFolder call.
            rootdirsGuid = FManagerDatas.m_LocalFolderXMLManage.GetRootDirs();
            if (rootdirsGuid == null)
            {
                return;
            }
            if (rootdirsGuid.Length > 0)
            {
                for (int i = 0; i < rootdirsGuid.Length; i++)
                {
                    folderGuidQueue.Enqueue(rootdirsGuid[i]);
                }
            }
            // The count is taken before this pass, so only the roots are dequeued here: each root
            // is removed and its children are appended. With roots A and B, where A has A1 and A2
            // and B has B1, the queue leaves this loop as A1, A2, B1. The main loop therefore
            // starts from the roots' children.
            int FolderCount = folderGuidQueue.Count;
            for(int j=0; j<FolderCount;j++)
            {
                if (m_bScanIsSuspended)
                {
                    SuspendScanFolderThead();
                }
                string folderGuid = folderGuidQueue.Dequeue();
                string[] subdirs = FManagerDatas.m_LocalFolderXMLManage.GetSubDirs(folderGuid);
                if (subdirs != null && subdirs.Length > 0)
                {
                    for (int m = 0; m < subdirs.Length; m++)
                    {
                        folderGuidQueue.Enqueue(subdirs[m]);
                    }
                }
            }
            int scanFileResult = 0;
            // Breadth-first walk. Each folder is scanned and then its children go to the back of
            // the queue, so all folders at one depth are handled before the next depth.
            while (folderGuidQueue.Count>0)
            {
                // Pause and stop checkpoint, once for each folder.
                if (m_bScanIsSuspended)
                {
                    SuspendScanFolderThead();
                }
                if (m_bScanIsStop)
                {
                    return;
                }
                string currentFolderGuid = folderGuidQueue.Dequeue();

                string folderFullPath = FManagerDatas.m_LocalFolderXMLManage.GetFolderNodeAttributeValueByGuid(currentFolderGuid,
                    XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
                if (string.IsNullOrEmpty(folderFullPath))
                {                    
                    // An empty path skips this folder and its subfolders. The walk goes on with
                    // the rest of the queue.
                    continue;
                }

                // An empty path makes ScanFileInCertainFolder look the path up from the guid. Only
                // the -4 result is acted on here; other results let the walk continue.
                scanFileResult = ScanFileInCertainFolder(currentFolderGuid, "");
                // -4 comes from AddFileToLocal. The catalogue is saved and EndScanFolder is
                // scheduled right away; the walk continues until EndScanFolder has run.
                if (scanFileResult == -4)
                {
                    try
                    {
                        FManagerDatas.m_LocalFolderXMLManage.SaveLocalFolderXMLFile();
                        if (Application.Current != null)
                        {
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                (ThreadStart)delegate()
                                {
                                    EndScanFolder();
                                });
                        }
                    }
                    catch (Exception)
                    {
                        // An exception from saving or queuing ends the scan thread at once.
                        return;
                    } 
                }

                // Outside BACKGROUND mode, uncatalogued subfolders with pictures are gathered into
                // ImportNewFoldersList for the prompt or import that follows the walk.
                if (PhoebeGlobal.OptionsManager.MyFileWatchModes != FileWatchModes.BACKGROUND)
                {
                    CheckNeedtoAdd(currentFolderGuid);
                }
                String[] currentSubdirs = FManagerDatas.m_LocalFolderXMLManage.GetSubDirs(currentFolderGuid);
                if (currentSubdirs != null && currentSubdirs.Length > 0)
                {
                    for (int n = 0; n < currentSubdirs.Length; n++)
                    {
                        folderGuidQueue.Enqueue(currentSubdirs[n]);
                    }
                }

            }
            // Normal end: the catalogue is saved and EndScanFolder is queued on the UI thread.
            FManagerDatas.m_LocalFolderXMLManage.SaveLocalFolderXMLFile();
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (ThreadStart)delegate()
                    {
                        EndScanFolder();
                    });
            }

            if (Application.Current != null)
            {
                // DoNewFolderImport is handed to the dispatcher to prompt for, or import, the
                // folders collected in this walk.
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                {
                    DoNewFolderImport(ImportNewFoldersList);
                });
            }
        }

        /// <summary>
        /// With a null or empty list nothing happens. In TIP mode the user picks folders in
        /// FileWatchTipWindow, and a false dialog result or an exception from ShowDialog cancels;
        /// otherwise the window's m_ImportNewFoldersList is imported. In any other mode the whole
        /// list is imported without asking. Both paths pass bIsJustDel as false, so the free-space
        /// check runs.
        /// </summary>
        private void DoNewFolderImport(List<FolderOperationNode> ImportNewFoldersList)
        {
            if (ImportNewFoldersList != null && ImportNewFoldersList.Count > 0)
            {
                if (PhoebeGlobal.OptionsManager.MyFileWatchModes == FileWatchModes.TIP)
                {                   
                    //弹出提示框
                    FileWatchTipWindow fileWatchTipWindow = new FileWatchTipWindow(ImportNewFoldersList);
                    fileWatchTipWindow.Owner = (Window)Application.Current.MainWindow;                  
                    PhoebeGlobalUtil.AdjustWindowStartUpLocation(fileWatchTipWindow);
                    fileWatchTipWindow.ShowWindowAnimation();

                    try
                    {
                        if (false == fileWatchTipWindow.ShowDialog())
                        {
                            return;
                        }                        
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    if (fileWatchTipWindow.m_ImportNewFoldersList != null && fileWatchTipWindow.m_ImportNewFoldersList.Count>0)
                    {
                        StartFolderImport(fileWatchTipWindow.m_ImportNewFoldersList, false);
                    }
                }
                else
                {
                    //导入
                    StartFolderImport(ImportNewFoldersList, false);
                }
            }
        }
        /// <summary>
        /// Returns true only for a surveilled folder with a catalogued path whose direct subfolders
        /// include an uncatalogued one holding an importable file. As a side effect, such
        /// subfolders are added to ImportNewFoldersList.
        /// </summary>
        public bool CheckNeedtoAdd(string currentFolderGuid)
        {
            bool bFolderCanAuthImport = FManagerDatas.m_LocalFolderXMLManage.GetIsSurveilByGuid(currentFolderGuid);
            if (!bFolderCanAuthImport)
            {
                return false;
            }

            string folderFullPath = FManagerDatas.m_LocalFolderXMLManage.GetFolderNodeAttributeValueByGuid(currentFolderGuid,
                XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
            if (string.IsNullOrEmpty(folderFullPath))
            {
                return false;
            }

            //判断其childfolder文件夹中是否包含可以导入的图片或者视频
            if (CheckSubfolderHavePic(folderFullPath))
            {
                //提示
                return true;
            }

            return false;
        }

        /// <summary>
        /// 结束文件扫描
        /// </summary>
        private void EndScanFolder()
        {        
            // Marking the scan stopped also ends, at its next checkpoint, a walk that is still
            // running after a -4 result. The delete callback is installed for SystemFilesWatch,
            // and the import thread is resumed if it is suspended.
            m_bScanIsStop = true;
            SystemFilesWatch.s_DeleteFolderCallBack = AfterDeleteFodler;
            ResumeImportFolderThead();
        }

        private void ScanDeleteFolder(string folderGuid)
        {
            // Only when the removed folder is the one shown in the photo list does the main window
            // move to its last album.
            if (folderGuid == FManagerDatas.s_lstPhotosShow.ID)
            {
                GlobalManager.g_MainWindow.SelectLastAlbum();
            }            
        }
        #endregion

        /// <summary>
        /// 扫描文件夹里是否增加或者删除图片
        /// </summary>
        /// <param name="guid">文件夹guid</param>
        /// <param name="folderPath">文件夹路径</param>
        private int ScanFileInCertainFolder(string guid, string folderPath)
        {
            // Returns 0 after both passes, and -4 or -1 when AddFileToLocal returns those. It also
            // returns -1 when neither guid nor path resolves, the folder is not surveilled, the
            // folder no longer exists, or the catalogue lists no files for it. Either argument may
            // be empty, in which case the other one is used to look it up.
            if (string.IsNullOrEmpty(guid) && string.IsNullOrEmpty(folderPath))
            {
                return -1;
            }

            
            #region 取guid或folderPath
            if (string.IsNullOrEmpty(guid))
            {
                guid = FManagerDatas.m_LocalFolderXMLManage.GetFolderGuidByFullPath(folderPath);
                if (string.IsNullOrEmpty(guid))
                {
                    return -1;
                }
            }
            else
            {
                folderPath = FManagerDatas.m_LocalFolderXMLManage.GetFolderNodeAttributeValueByGuid(guid,
                    XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
                if (string.IsNullOrEmpty(folderPath))
                {
                    return -1;
                }
            }
            #endregion

            bool bIsMonitory = FManagerDatas.m_LocalFolderXMLManage.GetIsSurveilByGuid(guid);
            if (!bIsMonitory)
            {
                return -1;
            }

            // folderPath is non-empty here, so the last-character index is valid. The trailing
            // backslash makes folderPath + picPath equal to Path.Combine(folderPath, picPath), so
            // the catalogue lookup and AddFileToLocal receive the same string: C:\Pics becomes
            // C:\Pics\ and a.jpg then gives C:\Pics\a.jpg.
            if (folderPath[folderPath.Length - 1] != '\\')
            {
                folderPath += '\\';
            }

            #region 如果本地文件夹已经不存在
            if (!Directory.Exists(folderPath))
            {
                // The catalogue entry is dropped and the view is moved off it if it is shown; -1
                // tells the caller that nothing was scanned.
                LocalFolderDataOperations.RemoveLocalFolder(guid);
                
                ScanDeleteFolder(guid);
                
                return -1;
            }
            #endregion
                        
            string[] AllTypeFiles = null;
            string[] AllFiles = null;
            // Both arrays hold names relative to folderPath, as the joins below show. AllFiles is
            // the list that CheckSubfolderHavePic treats as subfolders.
            FileFind.GetFiles(folderPath, out AllTypeFiles, out AllFiles);
            List<string> folderPic = null;
            String[] photosPath = FManagerDatas.m_LocalFolderXMLManage.GetArraysFileAttributeValuesByFolderGuid(guid,
                XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);
            if (photosPath != null)
            {
                folderPic = new List<string>(photosPath);
            }

            #region SCAN文件夹，检查新增的文件（增删改操作：这里只需要处理新增的情况）
            foreach (string picPath in AllTypeFiles)
            {
                // The 5 ms sleep for each file throttles the scan; a folder of 1,000 files takes
                // at least 5 seconds here.
                Thread.Sleep(5);
                FileInfo file = null;
                try
                {
                    file = new FileInfo(folderPath + picPath);
                    // Only files missing from the catalogue are considered. When the catalogue
                    // lists no files for the folder, every importable file is added.
                    if ( ( folderPic!=null && !folderPic.Contains(folderPath + picPath)) || folderPic == null)
                    {
                        if (null != file && FCommonUtil.IsFileImport(file))
                        {
                            // -1 aborts this folder, and -3 skips the remaining new files but
                            // still runs the deletion pass. -4 returns so that InitScanFolder
                            // saves and ends the scan. Any other result continues.
                            int addToLocalFileRet = LocalFolderDataOperations.AddFileToLocal(guid, Path.Combine(folderPath, picPath), true);                            
                            if (-1 == addToLocalFileRet)
                            {
                                return -1;
                            }
                            else if (-3 == addToLocalFileRet)
                            {
                                break;//如果文件夹已经不可见
                            }else if(-4 == addToLocalFileRet)
                            {
                                return -4;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // An exception skips only this file; the loop goes on with the next one.
                    file = null;
                }
            }
            #endregion

            #region SCAN文件夹， 检查删除的文件（增删改操作：这里只需要处理删除的情况）
            // A null list means the catalogue had no files for this folder, so there is nothing to
            // delete. The result is -1 even though files may have been added above.
            if (null == folderPic)
            {
                return -1;
            }
            else
            {
                // folderPic is a list copied from the lookup array, so removing catalogue entries
                // during this loop does not change what is being enumerated.
                foreach (string itemPath in folderPic)
                {
                    bool bIsDeleteFile = false;
                    try
                    {
                        FileInfo file = new FileInfo(itemPath);
                        // A catalogued file that no longer passes IsFileImport, or whose check
                        // throws, is removed from the catalogue in the finally block.
                        if (!FCommonUtil.IsFileImport(new FileInfo(itemPath)))
                        {
                            bIsDeleteFile = true;
                        }
                    }
                    catch (Exception)
                    {                   
                        bIsDeleteFile = true;
                    }
                    finally
                    {
                        if (bIsDeleteFile)//删除文件
                        {
                            LocalFolderDataOperations.DelFileFromLocal(guid, itemPath);
                        }
                    }                    
                }  
            }
            #endregion
            return 0;
        }

        private void ModiFileWatchType(RoutedEventArgs e)
        {
        }

        #region 文件夹中是否包含图片

        /// <summary>
        /// 文件夹中是否包含图片
        /// </summary>
        /// <param name="sFolderPath"></param>
        /// <returns></returns>
        private bool CheckSubfolderHavePic(string sFolderPath)
        {
            // Looks only at direct subfolders. Each one whose full path has no catalogue guid and
            // that directly contains an importable file is queued as a recursive,
            // not-yet-imported, non-delete node. Returns true if at least one node was queued.
            string[] AllTypeFiles = null;
            string[] AllFiles = null;
            FileFind.GetFiles(sFolderPath, out AllTypeFiles, out AllFiles);//获取所有文件（图片和文件夹）
            bool bIsNeedTip = false;
            foreach (string subfolderPath in AllFiles)
            {
                // The catalogue path is joined with a backslash, since nothing here ensures that
                // it ends with one.
                string todayFolder = sFolderPath + "\\" + subfolderPath;
                string folderGuid = FManagerDatas.m_LocalFolderXMLManage.GetFolderGuidByFullPath(todayFolder);
                //新文件夹且文件夹中包含图片，需要提示
                if (string.IsNullOrEmpty(folderGuid) && CheckFolderHavePic(todayFolder))
                {
                    // The list is created lazily here, and each scan starts with a new one, so
                    // only folders found by the current scan are offered.
                    if (null == ImportNewFoldersList)
                    {
                        ImportNewFoldersList = new List<FolderOperationNode>();
                    }
                    FolderOperationNode importFolderNode = new FolderOperationNode();
                    importFolderNode.FolderPath = todayFolder;
                    importFolderNode.IsImported = false;
                    importFolderNode.IsRecursive = true;
                    importFolderNode.IsDelete = false;
                    ImportNewFoldersList.Add(importFolderNode);                   
                    bIsNeedTip = true;
                }
            }
            //需要提醒加文件夹，确认
            return bIsNeedTip;
        }

        private bool CheckFolderHavePic(string sFolderPath)
        {
            // Returns true at the first direct file that IsFileImportStrongJudge accepts. A null
            // or false answer, or an exception, moves on to the next file. Subfolders are not
            // searched, and each file costs a 5 ms sleep.
            string[] AllTypeFiles = null;
            string[] AllFiles = null;
            FileFind.GetFiles(sFolderPath, out AllTypeFiles, out AllFiles);
            foreach (string picPath in AllTypeFiles)
            {
                Thread.Sleep(5);
                FileInfo file = null;
                try
                {
                    file = new FileInfo(sFolderPath + "\\" + picPath);
                    if (file != null)
                    {
                        bool? bCanImport = FCommonUtil.IsFileImportStrongJudge(file);
                        if (true == bCanImport)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception)
                {
                    file = null;
                }
            }
            return false;
        }
        #endregion
       
        #region 导入扫描

        /// <summary>
        /// 开始文件夹扫描，入口
        /// </summary>
        /// <param name="ImportFolderList"></param>
        public void StartFolderImport(List<FolderOperationNode> ImportFolderList, bool bIsJustDel)
        {
            // No import starts while a thread still walks m_ImportFolderList. The import buttons
            // are disabled meanwhile, and new folders are offered again at the next start.
            if (m_ImportScanThread != null && m_ImportScanThread.IsAlive)
            {
                // This early return leaves the scan untouched, because ScanSuspend is set only
                // after it.
                return;
            }

            // Pauses the scan for the length of the import; DoFolderImportThread sets ScanSuspend
            // back to false as its last step.
            ScanSuspend = true;
            bIsNeedSetDefault = false;//导入之前不需要提醒默认相册
            m_bIsJustDel = bIsJustDel;
            //如果导入，则先检查磁盘
            if (false == m_bIsJustDel)
            {
                // 104857600 bytes is 100 MiB (100 × 1024 × 1024). Below that, a message naming the
                // drive letter of the app data path is shown on the UI thread at Send priority,
                // and nothing is imported.
                if (!PhoebeGlobalUtil.IsDiskAvailableFreeSpaceEnough(104857600L))
                {
                    if (Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Send,
                            (ThreadStart)delegate()
                            {
                                MsgBoxWindow msgBox = new MsgBoxWindow("", string.Format(PhoebeGlobalUtil.GetStringByID("SID_ImportMsgWindow_DriverSpaceTooLow"),
                                    PhoebeGlobalUtil.GetAppDataPath().Substring(0, 1).ToUpper()), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
                                msgBox.Owner = System.Windows.Application.Current.MainWindow;
                                msgBox.ShowMsgBox(true);
                                m_bImportIsStop = true;
                            });                        
                    }                    
                    return;
                }
            }
            if (m_ImportFolderList == null)
            {
                m_ImportFolderList = new List<FolderOperationNode>();
            }

            // Reversed copy: input [X, Y, Z] is stored as [Z, Y, X]. The thread then walks from
            // index 2 down to 0, so X, Y and Z run in the caller's order.
            m_ImportFolderList.Clear();
            for (int i = ImportFolderList.Count - 1; i >= 0; i--)
            {
                FolderOperationNode insertNode = ImportFolderList[i];
                m_ImportFolderList.Add(insertNode);
            }

            // A live thread, even one blocked in a suspend, has already returned above, so any
            // thread met here has finished.
            if (null == m_ImportScanThread)
            {
                m_ImportScanThread = new Thread(DoFolderImportThread);
                m_ImportScanThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                m_ImportScanThread.IsBackground = true;
                m_ImportScanThread.Name = "DoFolderImportThread";
                GlobalManager.g_ThreadList.Add(m_ImportScanThread);
                m_ImportScanThread.Start();
            }
            else
            {
                if (m_bImportIsSuspended)
                {
                    ResumeImportFolderThead();
                }
                else
                {
                    m_ImportScanThread = new Thread(DoFolderImportThread);
                    m_ImportScanThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                    m_ImportScanThread.IsBackground = true;
                    m_ImportScanThread.Name = "DoFolderImportThread";
                    GlobalManager.g_ThreadList.Add(m_ImportScanThread);
                    m_ImportScanThread.Start();
                }
            }
        }

        /// <summary>
        /// 暂停已经运行的文件夹导入线程
        /// </summary>
        private void SuspendImportFolderThead()
        {
            // Blocks only when the import is not stopped and is still marked suspended. The Reset
            // after WaitOne discards any extra signal left by repeated resume calls.
            if (!m_bImportIsStop)
            {
                if (m_bImportIsSuspended)
                {
                    m_clImportResumeResetEvent.WaitOne();
                    m_clImportResumeResetEvent.Reset();
                }
            }
        }

        /// <summary>
        /// 恢复文件夹导入线程
        /// </summary>
        public void ResumeImportFolderThead()
        {
            // Whether or not the import is marked stopped, a suspended import has its flag cleared
            // under the lock and the event set, which wakes a thread blocked in
            // SuspendImportFolderThead.
            if (m_bImportIsStop)
            {
                if (m_bImportIsSuspended)
                {
                    lock (m_suspendlockStack)
                    {
                        m_bImportIsSuspended = false;
                    }
                    m_clImportResumeResetEvent.Set();
                }
            }
            else
            {
                if (m_bImportIsSuspended)
                {
                    lock (m_suspendlockStack)
                    {
                        m_bImportIsSuspended = false;
                    }
                    m_clImportResumeResetEvent.Set();
                }
            }
        }

        /// <summary>
        /// 停止文件夹导入线程
        /// </summary>
        public void StopImportFolderThread()
        {
            // The stop flag is written before the resume call, so a thread woken from its suspend
            // finishes its current node and breaks at the next loop check. The default-album
            // selection is queued on the UI thread and reads bIsNeedSetDefault when it runs.
            lock (m_suspendlockStack)
            {
                m_bImportIsStop = true;
            }

            ResumeImportFolderThead();
            LocalFolderDataOperations.StopImportFolder();

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        (ThreadStart)delegate()
                        {
                            if (bIsNeedSetDefault && FManagerDatas.s_LocalDataSource.LocalFolderDataCollection.Count>0)
                            {
                                GlobalManager.g_LocalFolderManage.SelectedAlbumItem(FManagerDatas.s_LocalDataSource.LocalFolderDataCollection[0].GuidFolderData);
                            }
                        });
            }
        }
        /// <summary>
        /// 文件扫描线程入口
        /// </summary>
        private void DoFolderImportThread()
        {
            // Clearing the stop flag makes ImportIsRun true for the thread's lifetime.
            lock (m_suspendlockStack)
            {
                m_bImportIsStop = false;
            }
            //开始时禁用按钮
            if (Application.Current != null)
            {
                // The import buttons on the local album header and its shadow header, and the tip
                // link, are disabled while the import runs. They are re-enabled after the loop.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        (ThreadStart)delegate()
                        {
                            LocalAlbumFirstLevelHeaderButton realHeader =
                                GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_LocalAlbum.RealHeader as LocalAlbumFirstLevelHeaderButton;
                            if (realHeader != null && realHeader.m_ImportLocalButton != null)
                            {
                                realHeader.m_ImportLocalButton.IsEnabled = false;
                                if (realHeader.ShadowHeader != null && realHeader.ShadowHeader.m_ImportLocalButton != null)
                                {
                                    realHeader.ShadowHeader.m_ImportLocalButton.IsEnabled = false;
                                }
                            }
                            GlobalManager.g_MainWindow.PART_MyAlbumsControl.ImportFolderTipHyper.IsEnabled = false;

                        });
            }
            
            m_bIsImportAny = false;
            m_bIsSelectAny = false;
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        (ThreadStart)delegate()
                        {
                            GlobalManager.g_MainWindow.ShowImportFolderProgressControl();
                            //当前显示的是空白 或者 本地相册
                            if (GlobalManager.g_MainWindow.MainWindowRightShowType == MainWindowRightShowTypeEnum.NONE
                                || GlobalManager.g_MainWindow.MainWindowRightShowType == MainWindowRightShowTypeEnum.LOCALALBUM)
                            {
                                // This runs asynchronously on the dispatcher, so bIsNeedSetDefault
                                // may be set after the loop has begun. It is read only by the
                                // closing UI call or by a stop.
                                if (FManagerDatas.s_LocalDataSource.LocalFolderDataCollection.Count == 0)
                                {
                                    bIsNeedSetDefault = true;
                                }
                            }
                        });
            }
                       
            // Walks the reversed list backwards (see StartFolderImport). A stop breaks before the
            // next node and clears bIsNeedSetDefault; a suspend blocks before the node is
            // executed.
            for(int i= m_ImportFolderList.Count-1;i>=0;i--)
            {
                FolderOperationNode folderNode = m_ImportFolderList[i];
                //判断是否结束 退出
                if (m_bImportIsStop)
                {
                    bIsNeedSetDefault = false;
                    break;
                }

                if (m_bImportIsSuspended)
                {
                    SuspendImportFolderThead();
                }

                ExecuteFolderOperataionList(folderNode);
            }
            // Marks the import finished and saves the catalogue before any UI follow-up.
            m_bImportIsStop = true;
            LocalFolderDataOperations.SaveLocalFolderXML();

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        (ThreadStart)delegate()
                        {
                            if (bIsNeedSetDefault && FManagerDatas.s_LocalDataSource.LocalFolderDataCollection.Count > 0)
                            {
                                GlobalManager.g_LocalFolderManage.SelectedAlbumItem(FManagerDatas.s_LocalDataSource.LocalFolderDataCollection[0].GuidFolderData);
                            }
                        });
            }

            //结束时启用按钮
            if (Application.Current != null)
            {
                // Re-enables the controls disabled at the start, and expands the local album if
                // anything was imported.
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                        (ThreadStart)delegate()
                        {
                            GlobalManager.g_MainWindow.ShowImportFolderProgressControl();
                            LocalAlbumFirstLevelHeaderButton realHeader =
                                GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_LocalAlbum.RealHeader as LocalAlbumFirstLevelHeaderButton;
                            if (realHeader != null)
                            {
                                realHeader.m_ImportLocalButton.IsEnabled = true;
                                if (realHeader.ShadowHeader != null && realHeader.ShadowHeader.m_ImportLocalButton != null)
                                {
                                    realHeader.ShadowHeader.m_ImportLocalButton.IsEnabled = true;
                                }
                            }

                            GlobalManager.g_MainWindow.PART_MyAlbumsControl.ImportFolderTipHyper.IsEnabled = true;
                            if (m_bIsImportAny)
                            {
                                GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_LocalAlbum.IsExpanded = true;
                            }
                        });
            }
            //对话框部分

            LocalFolderDataOperations.sCurrentImportGuid = string.Empty;
            // A selected import that brought in no photos gets a message. A successful one plays a
            // sound file from the media folder, whose name comes from a string resource.
            if (m_bIsSelectAny && !m_bIsImportAny)
            {
                if (Application.Current != null)
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_ImportFolder_NoPhotoAtAll"),
                            PhoebeGlobalUtil.GetStringByID("SID_ImportFolder_NoPhotoAtAllTip"), string.Empty, string.Empty,
                            PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                        msgBox.Owner = System.Windows.Application.Current.MainWindow;
                        msgBox.ShowMsgBox(false);
                    });                   
            }
            else if(m_bIsImportAny)//不能放到底部，前面会改变线程状态
            {
                string musicFilePath = PhoebeGlobalUtil.GetAppPath() + "\\media\\" + PhoebeGlobalUtil.GetStringByID("SID_Audio_FileImportSuccess");
                PhoebeGlobalUtil.PlayMusicTip(musicFilePath);         
            }
            // Releases the scan paused by StartFolderImport; the setter resumes it only if it is
            // still suspended.
            FileProcessAssistant.UniqueInstance.ScanSuspend = false;
        }

        /// <summary>
        /// IsImported with IsDelete removes the folder by its catalogued guid, if one exists, and
        /// records a delete in the progress object. A node that is not IsImported starts an import.
        /// IsImported without IsDelete does nothing. StartImportFolder returns true when photos
        /// were imported; null with an out-of-disk LastException shows a disk-full message, and
        /// other results are ignored.
        /// </summary>
        private void ExecuteFolderOperataionList(FolderOperationNode node)
        {
            //首先判断该文件夹可以被导入
            if (node.IsImported && node.IsDelete)//删除
            {
                string folderGuid = FManagerDatas.m_LocalFolderXMLManage.GetFolderGuidByFullPath(node.FolderPath);
                if (!string.IsNullOrEmpty(folderGuid))
                {
                    LocalFolderDataOperations.RemoveLocalFolder(folderGuid, node.IsRecursive, false, true, AfterDeleteFodler);
                }
                FManagerDatas.s_ImportFolderProgress.ImportOp = ImportFileOpTypeEnum.DelFilePath;
                FManagerDatas.s_ImportFolderProgress.ImprotFolderProperty = node.FolderPath;
            }
            else if (!node.IsImported)//导入
            {
                //设置过标志
                m_bIsSelectAny = true;
                bool? bIsImportSun = LocalFolderDataOperations.StartImportFolder(node.FolderPath, "", node.IsRecursive);
                if (true == bIsImportSun)//导入确实有照片，设置完照片标志
                {
                    m_bIsImportAny = true;
                    return;
                }else if(( null == bIsImportSun ) && PhoebeGlobalUtil.IsOutOfDiskSpaceException(PhoebeGlobalImage.LastException))//磁盘空间满
                {
                    if (Application.Current != null)
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                        {
                            MsgBoxWindow msgBox = new MsgBoxWindow(string.Empty, PhoebeGlobalUtil.GetStringByID("SID_DiskFull_Tip"),
                                string.Empty, string.Empty, string.Empty,
                                PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), string.Empty);
                            msgBox.Owner = GlobalManager.g_MainWindow;
                            msgBox.ShowMsgBox(true);
                        });                   
                }    
            }
        }
        #endregion

        /// <summary>
        /// Callback given to RemoveLocalFolder and, after a scan, to
        /// SystemFilesWatch.s_DeleteFolderCallBack. If the removed folder is the one in the photo
        /// list, the list is cleared and a default album is set on the UI thread.
        /// </summary>
        public void AfterDeleteFodler(string id)
        {
            if (FManagerDatas.s_lstPhotosShow.ID == id)
            {
                GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(true));

                if (Application.Current != null)
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        GlobalManager.g_MainWindow.SetDefaultAlbum();
                    });
            }
        }
        /// <summary>
        /// Holds the single instance, created by the nested class's static initializer before
        /// UniqueInstance first returns it. The private constructor below keeps other code from
        /// creating more.
        /// </summary>
        private class FileProcessAssistantCenter
        {
            internal static readonly FileProcessAssistant uniqueInstance = new FileProcessAssistant();
        }
        private FileProcessAssistant()
        {
        }
    }
}
