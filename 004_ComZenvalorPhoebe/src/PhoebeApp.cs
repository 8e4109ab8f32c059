/*
 * Starts the WPF application. It reads the command-line switches, keeps a single running instance,
 * and loads options, theme and string resources before creating the main window. Data setup (temp
 * folders, album managers, XML documents) runs on a background thread started in Main.
 * InitDataOnStartEvent lets the auto-start path in StartMainWindow wait for that setup before
 * starting the shared threads manager. State passes through GlobalManager static fields, including
 * the argument array that JudgeOneInstance forwards to a running instance through a file and a
 * window message. Unhandled UI exceptions save data, log and show a crash window, and exit stops
 * the threads manager and deletes held-back thumbnails.
 */
using System;
using System.Windows;
using System.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Diagnostics;
using System.IO;
using System.Windows.Resources;
using System.Xml;
using System.Windows.Markup;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.Communication;

namespace Com.Zenvalor.Phoebe
{
    public class PhoebeApp : Application
    {
        /// <summary>
        /// Switches are matched by exact, case-sensitive string equality in Main; any other
        /// argument is ignored.
        /// </summary>
        private const string c_sArgs_UploadByStartPhoebe = "-UploadByStartPhoebe";
        private const string c_sArgs_StartRepeat = "/restart";
        private const string c_sArgs_AutoStart = "-AutoStart";
        private const string c_sArgs_NormalStart = "ilovephoebe2009";
        /// <summary>
        /// Set once by InitDataOnStart. Only the auto-start path calls WaitOne, which consumes the
        /// signal and resets the event.
        /// </summary>
        public static AutoResetEvent InitDataOnStartEvent = new AutoResetEvent(false);

        /// <summary>
        /// Filled from the arguments in Main before any later startup step reads them.
        /// </summary>
        public bool m_bRestart;
        public bool m_bAutoStart;
        public bool m_bNormalStart;

        [STAThread]
        private static void Main(string[] args)
        {
            // With no arguments at all, the process returns at once without logging or showing
            // anything.
            if (args.Length == 0)
            {
                return;
            }
            PhoebeGlobalTrace.WriteMsgLog("------------------ phoebe app begin -------------------", false);
            PhoebeApp phoebeApp = new PhoebeApp();            
            phoebeApp.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Stored before JudgeOneInstance, which writes these same arguments out for an already
            // running instance.
            GlobalManager.g_PhoebeAppArgs = args;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == c_sArgs_UploadByStartPhoebe)
                {
                    Common.UploadFileHelper.IsCalledByStartPhoebe = true;
                }
                else if (args[i] == c_sArgs_StartRepeat)
                {
                    phoebeApp.m_bRestart = true;
                }
                else if (args[i] == c_sArgs_AutoStart)
                {
                    phoebeApp.m_bAutoStart = true;
                }
                else if (args[i] == c_sArgs_NormalStart)
                {
                    phoebeApp.m_bNormalStart = true;
                }
            }
            // A restart skips the single-instance check. Otherwise this process shuts down when
            // another process of the same name exists and the hand-off file was written.
            if (!phoebeApp.m_bRestart && !phoebeApp.JudgeOneInstance())
            {
                phoebeApp.Shutdown();
                return;
            }
            //只有自动启动，正常启动的状态下的才发
            phoebeApp.PostMsgToStart(8898);

            // Data setup runs alongside config, theme and resource loading. Because it is a
            // background thread, it does not keep the process alive once the UI has ended.
            Thread thInitData = new Thread(delegate()
            {
                InitDataOnStart();
            });
            thInitData.IsBackground = true;
            thInitData.Priority = ThreadPriority.Normal;
            thInitData.Start();            

            // Options load first because the theme path below is built from
            // OptionsManager.ThemeName.
            phoebeApp.LoadConfig();
            phoebeApp.LoadCurrentTheme();
            phoebeApp.LoadResources();

            phoebeApp.PostMsgToStart(8897);
            
            // Fails hard: a topmost warning is shown and the app shuts down before any main window
            // exists. The threshold here is smaller than the one checked after the window is
            // shown.
            if (!PhoebeGlobalUtil.IsDiskAvailableFreeSpaceEnough(104857600))
            {
                MsgBoxWindow msg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_DiskSpace_NotEnoughSpace"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                msg.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                msg.Topmost = true;
                msg.ShowMsgBox(true);
                phoebeApp.Shutdown();
                return;
            }
           
            // Run blocks until the application shuts down. An exception escaping window creation
            // or the dispatcher loop is logged and Main returns without the end-of-run log line.
            try
            {               
                phoebeApp.StartMainWindow();
                phoebeApp.Run();
            }
            catch (Exception ex)
            {
                Process.GetCurrentProcess().Close();
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                return;
            }
            Process.GetCurrentProcess().Close();
            PhoebeGlobalTrace.WriteMsgLog("------------------ phoebe app end -------------------", false);
        }

        //给开机自启的通知客户端发送消息
        public void PostMsgToStart(int nMsg)
        { 
            // Runs only when started with the normal-start argument. The target is a top-level
            // window found first by title, then by class name; if neither exists, nothing is sent.
            // SendMessage blocks until that window has handled the message.
            if(m_bNormalStart)
            {   
                IntPtr hwnd = PhoebeGlobalNativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, "ILOVEPHOEBE2009");
                if (hwnd != IntPtr.Zero)
                {
                    PhoebeGlobalNativeMethods.SendMessage(hwnd, nMsg, 0, 0);
                }
                else
                {
                    hwnd = PhoebeGlobalNativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, "ILOVEPHOEBE", null);
                    if (hwnd != IntPtr.Zero)
                    {
                        PhoebeGlobalNativeMethods.SendMessage(hwnd, nMsg, 0, 0);
                    }
                } 
             }
        }

        protected void LoadConfig()
        {
            OptionsManager.LoadOptions(); 
            GlobalManager.g_sVersion = GetVersionfromFile.m_clVersionLocalProgram.ToString();
            PhoebeGlobalTrace.WriteMsgLog(String.Format("Current Version [Main]: {0}", GlobalManager.g_sVersion), false);
            string sOSInfo = System.Environment.OSVersion.VersionString;
            PhoebeGlobalTrace.WriteMsgLog(String.Format("System Version : {0}", sOSInfo), false);
            
            Proxy.ResetProxy();
         }                 

        protected void LoadCurrentTheme()
        {
            // A missing or unreadable theme file is ignored, and the app continues without that
            // theme's resources.
            try
            {
                ResourceDictionary themeResourceDictionary = new ResourceDictionary();
                // siteoforigin resolves against the folder the application was launched from, so
                // the theme is read from disk at theme/<ThemeName>/Phoebe.xaml rather than from
                // the assembly.
                themeResourceDictionary.Source = new Uri(string.Format("pack://siteoforigin:,,,/theme/{0}/Phoebe.xaml", OptionsManager.ThemeName));
                this.Resources.MergedDictionaries.Add(themeResourceDictionary);
            }
            catch (Exception)
            {

            }
        }
        
        protected void LoadResources()
        {
            // The string table is loaded loosely from the application folder, after the theme. The
            // two compiled dictionaries below are merged after it, and later merged dictionaries
            // win on a duplicate key.
            string path = PhoebeGlobalUtil.GetAppPath() + "\\stringid.xaml";
            _LoadResource(path);

            //add global resource
            ResourceDictionary rd = Application.LoadComponent(new Uri("GlobalResource/DialogWithTitle.xaml", System.UriKind.Relative)) as ResourceDictionary;
            Resources.MergedDictionaries.Add(rd);
            rd = Application.LoadComponent(new Uri("GlobalResource/GlobalResource_Main.xaml", System.UriKind.Relative)) as ResourceDictionary;
            Resources.MergedDictionaries.Add(rd);
        }

        private void _LoadResource(string path)
        {
            object rd = null;
            XmlTextReader xmlRdr = null;
            try
            {
                xmlRdr = new XmlTextReader(path);
                // With no resolver, external DTDs or entities named in the file are not fetched
                // during parsing.
                xmlRdr.XmlResolver = null;
                rd = XamlReader.Load(xmlRdr);
            }
            catch (Exception)
            {
                // Any read or parse error is swallowed and nothing is merged.
                return;
            }

            // Only a ResourceDictionary root is merged; any other root object is dropped.
            if (rd != null && rd is ResourceDictionary)
            {
                Resources.MergedDictionaries.Add((ResourceDictionary)rd);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Attached during Run, once base startup has completed.
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Phoebe_DispatcherUnhandledException);
        }

        private void StartMainWindow()
        {
            // The first appearance of the window depends on the start mode and lock settings.
            // Auto-start goes to the tray and waits for data. Lock-at-start, or no lock file,
            // shows the window locked and asks to unlock. Any other start is a plain Show.
            MainWindow mainWindow = new MainWindow();
            Application.Current.MainWindow = mainWindow;
            TrayIconMenuHelper.RegisterContextMenu(mainWindow.Resources["TrayIconContextMenu"] as System.Windows.Controls.ContextMenu);
           
            //detect whether lock file exist, if not, saved one
            LockPhoebeAssistant.UniqueInstance.InitLockInfo(LockPhoebeAssistant.s_sDefaultPasswd);
            // When no lock file is reported, the lock state is set at once, and the else-if branch
            // below also matches this state for a non-auto start.
            if (MainWindowState.NoLockFile == LockPhoebeAssistant.UniqueInstance.lockInfo.LockState)
            {
                LockPhoebeAssistant.UniqueInstance.SetLockState(true);
            }
            
            if (m_bAutoStart)
            {                
                mainWindow.ShowMainWindow(ShowMainWindowEnum.BYAUTOSTART);
                // With the lock asked at start, the program waits in the tray, locked.
                if (LockPhoebeAssistant.UniqueInstance.lockInfo.bLockWhenStart)
                {
                    LockPhoebeAssistant.UniqueInstance.SetLockState(true);
                }
                // Blocks the UI thread until InitDataOnStart has run, so the threads manager
                // starts and s_IsNeedXmlUpdate is read only after data setup. The other two paths
                // do not wait here.
                InitDataOnStartEvent.WaitOne();
                GlobalManager.g_threadsManager.IsBackground = true;
                GlobalManager.g_threadsManager.Start();
                // A pending XML update takes priority over auto-login. The window is only brought
                // forward, unless the program is locked.
                if (FManager.FManagerDatas.s_IsNeedXmlUpdate)
                {
                    mainWindow.ShowMainWindow(ShowMainWindowEnum.BYOTHERPROCESS);
                }
                else if (LoginAssistant.IsNeedAutoLogin())
                {
                    LoginAssistant.DoAutoLogin(true);
                }
            }
            else if (LockPhoebeAssistant.UniqueInstance.lockInfo.bLockWhenStart
                || MainWindowState.NoLockFile == LockPhoebeAssistant.UniqueInstance.lockInfo.LockState)
            {
                (Application.Current as PhoebeApp).PostMsgToStart(16);
                mainWindow.ShowMainWindow(ShowMainWindowEnum.BYAUTOSTART);
                // Locked first, so that a cancelled password leaves the window in the tray, locked.
                LockPhoebeAssistant.UniqueInstance.SetLockState(true);
                GlobalManager.g_MainWindow.UnlockPhoebe();
            }
            else
            {
                mainWindow.Show();
                mainWindow.DoafterShow();
            }

       

            // Uses a larger threshold than the check in Main, and a shortfall here only shows a
            // notice; startup continues.
            if (!PhoebeGlobalUtil.IsDiskAvailableFreeSpaceEnough(314572800))
            {
                PhoebeGlobalUI.SuperficialWindowController.UniqueInstance.DiskNotEnoughSupWin();
            }
          
        }
  

        /// <summary>
        /// On logoff or system shutdown, the window size and data are saved first. The session end
        /// is then cancelled whenever ExitProcess(false) returns false.
        /// </summary>
        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            base.OnSessionEnding(e);
            MainWindow win = Application.Current.MainWindow as MainWindow;
            //保存窗口大小
            win.SaveWindowSize();
            win.SaveBeforeExit();
            e.Cancel = !win.ExitProcess(false);
        }

        private void Phoebe_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Data and options are saved before anything is logged or shown, so they are written
            // before the crash dialog appears.
            FManager.FCommonUtil.SaveAllXMLFile();
            OptionsManager.SaveOptions();
            PhoebeGlobalTrace.WriteMsgLog("==========================Exception Begin==========================", true);
            PhoebeGlobalTrace.WriteMsgLog("Source:\r\n" + e.Exception.Source, true);
            PhoebeGlobalTrace.WriteMsgLog("TargetSite:\r\n" + e.Exception.TargetSite.ToString(), true);
            PhoebeGlobalTrace.WriteMsgLog("StackTrace:\r\n" + e.Exception.StackTrace, true);
            PhoebeGlobalTrace.WriteMsgLog("Message:\r\n" + e.Exception.Message, true);
            PhoebeGlobalTrace.WriteMsgLog("==========================Exception End==========================", true);
            if (e.Exception.InnerException != null)
            {
                PhoebeGlobalTrace.WriteMsgLog("InnerException:\r\n" + e.Exception.InnerException.ToString(), true);
            }
                        
            CrashWindow crashWindow = new CrashWindow();
            crashWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            crashWindow.ShowInTaskbar = false;
            crashWindow.ShowDialog();
            // Marking the exception handled keeps the dispatcher running after the crash dialog
            // closes, instead of ending the app.
            e.Handled = true;
        }

        protected override void OnExit(ExitEventArgs args)
        {
            DoThingsBeforeExit();
            base.OnExit(args);
        }

        public void DoThingsBeforeExit()
        {           
            // The null check and reset make the threads-manager shutdown run at most once, while
            // thumbnail deletion runs on every call.
            if (GlobalManager.g_threadsManager != null)
            {
                ThreadsManager.ThreadsManager.ThreadsManageEnd();
                GlobalManager.g_threadsManager = null;
            }
            // the thumbnails held back for deleting until exit
            ExitDeleteThumbNailManager.UniqueInstance.Delete();
        }
     
        public bool JudgeOneInstance()
        { //For running by manual, first start, return true to the mainwindow to finish loaded;

            // Another instance is any process with the same name and a different id. For the first
            // such process, the arguments are written one per line to the shared hand-off file and
            // a message is posted to the window with that title. If writing fails, the error is
            // logged and the next process is tried; true means no hand-off succeeded.
            Process currentProcess = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
            foreach (Process process in processes)
            {
                if (process.Id != currentProcess.Id)
                {
                    try
                    {
                        FileStream fs = new FileStream(GlobalManager.m_sFilePathBetweenPrecess, FileMode.Create, FileAccess.Write);
                        StreamWriter sw = new StreamWriter(fs);
                        foreach (string sArg in GlobalManager.g_PhoebeAppArgs)
                        {
                            sw.WriteLine(sArg);
                        }
                        sw.Close();
                        fs.Close();
                        IntPtr PhoebeHwnd = PhoebeGlobalNativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, "相片管家");
                        if (PhoebeHwnd != IntPtr.Zero)
                        {
                            //Send Msg To Another process
                            PhoebeGlobalNativeMethods.PostMessage(PhoebeHwnd, 11005, 1, 0);                            
                        }
                        // False is returned once the file is written, even if the target window
                        // was not found.
                        return false;
                    }
                    catch (Exception exception)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("[JudgeOneInstance]: " + exception.Message, true);
                    }
                }
            }
            //This is no other instance of phoebe.
            return true;
        }

        /// <summary>
        /// Runs on the background thread. The event is set after IsNeedXmlUpdate, so the UI thread
        /// that waits for it reads the catalogues' upgrade flag already set.
        /// </summary>
        private static void InitDataOnStart()
        {            
            CreateTempDir();
           
            GlobalManager.g_NetAlbumManage = new NetAlbumManage();
            GlobalManager.g_LocalFolderManage = new LocalFolderManage();
            GlobalManager.g_ChoseAlbumManage = new ChoseAlbumManage();
            FManager.Photo.m_SilentCallback = null;

            FManager.FileManager.UniqueInstance.InitXmlDocument();

            GlobalManager.IsNeedXmlUpdate();
            InitDataOnStartEvent.Set();
        }

        /// <summary>
        /// Runs the same steps for the per-user temp folder and the shared thumbnail folder. A
        /// plain file occupying the path is deleted, and a missing folder is created and marked
        /// hidden. An existing folder keeps its attributes.
        /// </summary>
        private static void CreateTempDir()
        {
            try
            {
                string sDir = PhoebeGlobalUtil.GetAppDataPath() + "\\temp";                
                //若是文件则删掉
                if (File.Exists(sDir))
                {
                    File.Delete(sDir);
                }
                //如果不存在该文件夹，则创建，并且改为隐藏的
                if (!Directory.Exists(sDir))
                {
                    Directory.CreateDirectory(sDir, null);
                    //设为EasyPhoto隐藏
                    FileAttributes attrs = File.GetAttributes(sDir);
                    File.SetAttributes(sDir, attrs | FileAttributes.Hidden);
                }

                //创建公共目录下相片缩略图目录,并且改为隐藏的
                sDir = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\thumbnail";
                //若是文件则直接删掉
                if (File.Exists(sDir))
                {
                    File.Delete(sDir);
                }
                //如果不存在该文件夹，则创建，并且改为隐藏的
                if (!Directory.Exists(sDir))
                {
                    Directory.CreateDirectory(sDir, null);
                    //设为EasyPhoto隐藏
                    FileAttributes attrs = File.GetAttributes(sDir);
                    File.SetAttributes(sDir, attrs | FileAttributes.Hidden);
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When Create Temp Directory]: " + ex.Message, true);
                // Any failure in either folder is logged and the application is asked to shut down
                // with exit code -1.
                Application.Current.Shutdown(-1);
            }
        }
    }
}
