/*
 * Process-wide static state and helpers: shared references to the main window, managers and data
 * sources, plus thread control for the app. Clearing the photo view is marshalled onto the WPF
 * dispatcher, import and scan threads are suspended or resumed under one lock, and registered
 * sub-threads are aborted on demand. Photo-view loading runs on at most one background thread at a
 * time, because BeginNewLoad must stop the previous loader through StopLoad before it starts
 * another. The XML version check lazily creates its progress manager and caches the result in
 * FManagerDatas.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PrintPhotoControl;

using Application = System.Windows.Application;

namespace Com.Zenvalor.Phoebe
{
    public static class GlobalManager
    {
        /// <summary>
        /// Serializes only ProcessImportThreadAndScanThread; the photo-view loader uses its own
        /// lock below.
        /// </summary>
        private static readonly object threadLock = new object();
        /// <summary>
        /// Created over ThreadsManage but not started here.
        /// </summary>
        public static Thread g_threadsManager = new Thread(ThreadsManager.ThreadsManager.ThreadsManage);
        public static string[] g_PhoebeAppArgs = null;

        /// <summary>
        /// Built once when the type initializes, from PhoebeGlobalUtil.GetTempPath and a fixed file
        /// name.
        /// </summary>
        public static string m_sFilePathBetweenPrecess = PhoebeGlobalUtil.GetTempPath() + @"\phoebeview.filelist.tmp";

        public static MonitorAnimationManager g_MonitorAnimationManager = null;

        public static TaskDataManager g_TaskDataManager = null;

        public static NetAlbumSpaceShowDataSource g_NetAlbumSpaceShowData = null;

        public static string g_sVersion = "";

        public static System.Threading.Thread g_InitDataSourceThread = null;
        /// <summary>
        /// Threads registered here are aborted, and the list is cleared, by TerminateAllSubThread.
        /// </summary>
        public static System.Collections.ArrayList g_ThreadList = new System.Collections.ArrayList();


        public static MainWindow g_MainWindow = null;

        public static NEAnimation g_ShowBigPhotoGridAnimation = null;
        public static DisplayPhotoCollection g_DisplayPhotoCollection = null;

        public static Com.Zenvalor.Phoebe.PhoebeGlobalUI.SuperficialWindow g_UploadSuperficialWindow = null;
        public static Com.Zenvalor.Phoebe.PhoebeGlobalUI.SuperficialWindow g_DownloadSuperficialWindow = null;
        public static NetAlbumManage g_NetAlbumManage = null;
        public static ChoseAlbumManage g_ChoseAlbumManage = null;
        public static LocalFolderManage g_LocalFolderManage = null;


        public static XmlVersionUpdateProgressWindow g_XmlVersionUpdateProgressWindow = null;
        public static XmlUpdateProgressMananger g_XmlUpdateProgressMananger = null;

        #region  processname
        public static string g_sExeName = "Phoebe";
        #endregion

        public static void CleanPhotosShow(CleanPhotosShowArgs args)
        {
            // Without a WPF Application object there is no dispatcher to run the reset on, so the
            // call does nothing.
            if (Application.Current == null)
            {
                return;
            }
            // The reset touches shared photo lists and main-window controls, so it runs through
            // the application dispatcher instead of directly on the caller's thread.
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(() =>
            {
                // Items matching args are removed, then the list's album type and ID are reset so
                // that no album is marked as shown.
                FManagerDatas.s_lstPhotosShow.RemoveAll(args);
                FManagerDatas.s_lstPhotosShow.AlbumType = AlbumType.NONE;
                FManagerDatas.s_lstPhotosShow.ID = "";

                g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.NONE;
                g_MainWindow.DescriptionTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_MW_ClickToAddDescription");
                g_MainWindow.SelectedCollectionName.Text = "";
                FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(LoadNetAlbumStateEnum.LOADENDTIP);
                PrintProjectManager.HidePrintProjectInfoBar();
            }));
        }

        /// <summary>
        /// The lock keeps a resume and a suspend from interleaving. Suspend sets the two suspend
        /// flags, which the threads check between folders; it does not stop either thread.
        /// </summary>
        public static void ProcessImportThreadAndScanThread(ThreadOperationType threadOperationType)
        {
            lock (threadLock)
            {
                switch (threadOperationType)
                {
                    case ThreadOperationType.Resume:
                        FileProcessAssistant.UniqueInstance.ResumeImportFolderThead();
                        FileProcessAssistant.UniqueInstance.ResumeScanFolderThead();
                        break;
                    case ThreadOperationType.Suspend:
                        FileProcessAssistant.UniqueInstance.ScanSuspend = true;
                        FileProcessAssistant.UniqueInstance.ImportSuspend = true;
                        break;
                    // Any other operation value is ignored.
                    default:
                        break;
                    
                }
            }
        }//end ProcessImportThreadAndScanThread(ThreadOperationType threadOperationType)


        /// <summary>
        /// Aborts each registered thread, empties the list, then stops the import folder thread.
        /// Any exception is swallowed, so if one Abort throws, the threads after it stay in the
        /// list and the import thread is not stopped.
        /// </summary>
        public static void TerminateAllSubThread()
        {
            try
            {
                if (g_ThreadList.Count > 0)
                {
                    for (int i = 0; i < g_ThreadList.Count; i++)
                    {
                        Thread thread = (System.Threading.Thread)g_ThreadList[i];
                        thread.Abort();
                    }
                    g_ThreadList.Clear();
                }
                FileProcessAssistant.UniqueInstance.StopImportFolderThread();
            }
            catch (System.Exception)
            {

            }
        }//end TerminateAllSubThread


        /// <summary>
        /// The single photo-view loader thread, guarded by s_PhotoViewLoadLock; it is null once the
        /// loader has been confirmed stopped.
        /// </summary>
        private static Thread s_PhotoViewLoadThread = null;
        private static object s_PhotoViewLoadLock = new object();
        public static bool BeginNewLoad(ThreadStart loadFunc)
        {
            lock (s_PhotoViewLoadLock)
            {
                // StopLoad takes the same lock again, which Monitor allows on the owning thread;
                // if the old loader has not ended, no new one starts and false is returned.
                if (!StopLoad())
                {
                    return false;
                }
                s_PhotoViewLoadThread = new Thread(loadFunc);
                // A background thread, so an unfinished load does not keep the process alive at
                // exit.
                s_PhotoViewLoadThread.IsBackground = true;
                s_PhotoViewLoadThread.Priority = ThreadPriority.AboveNormal;

                s_PhotoViewLoadThread.Start();
                return true;
            }
        }
        public static bool StopLoad()
        {
            lock (s_PhotoViewLoadLock)
            {
                // Either no loader has run, or the last one was already cleared.
                if (s_PhotoViewLoadThread == null)
                {
                    return true;
                }
                if (s_PhotoViewLoadThread.IsAlive)
                {
                    try
                    {
                        // A suspended thread is resumed first so that the abort can be delivered
                        // to it.
                        if (s_PhotoViewLoadThread.ThreadState == ThreadState.Suspended)
                            s_PhotoViewLoadThread.Resume();
                        s_PhotoViewLoadThread.Abort();
                        // Waits at most 5000 ms for the abort to finish; the state check below
                        // decides the result.
                        s_PhotoViewLoadThread.Join(5000);
                    }
                    catch (System.Exception e)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("Error when abort viewloadthread: " + e.Message, true);
                    }
                }
                // A thread that finished on its own is Stopped and is cleared the same way. One
                // still unwinding after the wait is kept and false is returned, so a later call
                // retries.
                if ((s_PhotoViewLoadThread.ThreadState & (ThreadState.Aborted | ThreadState.Stopped)) != 0)
                {
                    s_PhotoViewLoadThread = null;
                    return true;
                }
                else
                    return false;
            }
        }
        public static bool IsLoading()
        {
            // True whenever a loader reference is held, even if that thread has finished but
            // StopLoad has not yet cleared it.
            return (s_PhotoViewLoadThread != null);
        }


		public static void IsNeedXmlUpdate()
		{
			// The progress manager is created on first use and reused on later calls.
			if (g_XmlUpdateProgressMananger == null)
			{
				g_XmlUpdateProgressMananger = new XmlUpdateProgressMananger();
			}

			FManagerDatas.s_IsNeedXmlUpdate = g_XmlUpdateProgressMananger.PrepareCheckXmlVersion();
		}
    }//end class GlobalManager

}
