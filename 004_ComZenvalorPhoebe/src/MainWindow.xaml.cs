/*
 * Sets up the application's main window: named XAML parts, the tray icon, window and control
 * events, shared data sources and singletons, the restored size, and the callbacks that other
 * processes and helper windows use to reach the window. DoafterShow runs its body only once;
 * unless the app was auto-started it waits for start-up data, then queues the XML data check. That
 * check either shows a modal update window or goes straight to building the left pane.
 * MainWindow_DoAfterInitDataSource runs the remaining start-up work (login, argument handling,
 * welcome screen, update check, analytics), pauses, then starts the folder scan. Much of this work
 * is queued with BeginInvoke, so it runs later on the dispatcher rather than inline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.CustomWnd;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.Common;
using Com.Zenvalor.Phoebe.PrintPhotoControl;
using Com.Zenvalor.Phoebe.Update;
using Com.Zenvalor.Phoebe.Properties;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 成员变量
        private const int m_MaxDesc = 250;
        private const double m_StoryboardTime = 0.2;
        /// <summary>
        /// The pause, in milliseconds, that MainWindow_DoAfterInitDataSource sleeps before starting
        /// the folder scan; 3000 means three seconds.
        /// </summary>
        private int m_fStartScanDelay = 3000;
        private const double m_ExpandAnimationTime = 0.1;
        private const double m_ExpandAnimationMaxTime = 0.4;
        private const double m_fToolBarErrorTipShowTime = 2;
        /// <summary>
        /// The tray icon is a Windows Forms component, so this WPF window owns a
        /// System.Windows.Forms object for its tray presence.
        /// </summary>
        private System.Windows.Forms.NotifyIcon m_notifyIcon = null;

        /// <summary>
        /// Public so that other code can start or query the unlock animation; its Completed event
        /// is hooked to sb_unlock_Completed in Init.
        /// </summary>
        public Storyboard m_SB_HideLockPanel = null;
        public bool m_bIsCloseByTranIcon = false;

        private DispatcherTimer m_timerCopyURLTip;
        private DispatcherTimer m_timerSetWallPaperTip;

        WindowState DefaultWinState;     //窗间最大化前的状态

        private PhoebeGlobalNativeMethods.RECT rectWindow = new PhoebeGlobalNativeMethods.RECT();
        private PhoebeGlobalNativeMethods.RECT rectIcon = new PhoebeGlobalNativeMethods.RECT();

        private double m_fPhotosBasketUnExpandHeight = 80;
        private double m_fPhotosBasketMinHeight = 155;
        private double m_fPhotosBasketExpandHeight = 215;
        private TimeSpan m_tsPhotosBasketExpand = TimeSpan.FromMilliseconds(120);

        bool IsKeyReturn = false;

        public bool DownloadHide = false;
        public bool UploadHide = false;

        private bool bHaveShowed = false;

        bool IsCtrlKeyPress = false;

        #region 弹出窗口
        UnlockConfirmWindow unlockWin = null;
        PhotoPrintControl m_PrintControl;
        PhotoEditControl m_EditControl;
        PhotoPersonalityControl m_PersonalityControl;
        #endregion

        #endregion

        /// <summary>
        /// 图片在MainWindow中的显示类型
        /// </summary>
        public ShowImageTitleInfoEnum ShowImageTitleInfo
        {
            // WPF bindings and styles call GetValue and SetValue on the dependency property
            // directly and skip these wrappers, so any logic added to the get or set bodies would
            // not run for bound updates.
            get { return (ShowImageTitleInfoEnum)GetValue(ShowImageTitleInfoProperty); }
            set { SetValue(ShowImageTitleInfoProperty, value); }
        }

        public MainWindowRightShowTypeEnum MainWindowRightShowType
        {
            get { return (MainWindowRightShowTypeEnum)GetValue(MainWindowRightShowTypeProperty); }
            set { SetValue(MainWindowRightShowTypeProperty, value); }
        }

        #region  与相册编号有关的附加依赖属性
        /// <summary>
        /// 判断当前选中的相册号的类型，不同的类型对应的按钮的可用不可用状态不同，
        /// 因此需要用此附加属性通过绑定设置按钮是否可用
        /// </summary>
        public AlbumType AlbumTypeToButtonIsEnable
        {
            get { return (AlbumType)GetValue(AlbumTypeToButtonIsEnableProperty); }
            set { SetValue(AlbumTypeToButtonIsEnableProperty, value); }
        }

        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindow()
        {
            // Must come before Init, because Init reads named parts such as
            // PART_Upload_MiniControl and photosItemsControl, which exist only once the XAML has
            // been loaded.
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// 界面初始化
        /// </summary>
        private void Init()
        {
            // Registered first, because later steps and callbacks (the disk-full handler, the
            // helper-window callback) reach this window through GlobalManager.g_MainWindow.
            GlobalManager.g_MainWindow = this;

            //托盘控件
            m_notifyIcon = new System.Windows.Forms.NotifyIcon();
            m_notifyIcon.BalloonTipText = "";
            m_notifyIcon.BalloonTipTitle = "";
            m_notifyIcon.Text = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_TranIcon");
            // The icon is loaded from Phoebe.ico in the application directory, so a missing file
            // makes the System.Drawing.Icon constructor throw during window construction.
            m_notifyIcon.Icon = new System.Drawing.Icon(PhoebeGlobalUtil.GetAppPath() + "\\" + "Phoebe.ico");
            m_notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(m_notifyIcon_Click);
            m_notifyIcon.Visible = true;

            //添加事件
            AddEvent();
            SetCommunicationAccessPhoebeDelegate();

            PART_Upload_MiniControl.DataContext = TranJobsManager.UniqueInstanceUp;
            PART_Download_MiniControl.DataContext = TranJobsManager.UniqueInstanceDown;
            MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl = PART_Download_MiniControl;
            MonitorAnimationManager.UniqueInstance.m_UploadMiniControl = PART_Upload_MiniControl;

            // Takes the PhotoList object that the "Photos" ObjectDataProvider resource exposes, so
            // FManagerDatas and the XAML bindings share one list and changes made through
            // FManagerDatas are what the view displays.
            FManagerDatas.s_lstPhotosShow = (PhotoList)(this.Resources["Photos"] as ObjectDataProvider).Data;
            NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView = this.photosItemsControl;
            NEListViewManagerEvent.Init();

            m_SB_HideLockPanel = this.Resources["SB_PhotoViewUnlock"] as Storyboard;
            m_SB_HideLockPanel.Completed += new EventHandler(sb_unlock_Completed);

            AddCallBack();

            //读取窗体位置
            WindowState = Settings.Default.WindowState;
            DefaultWinState = Settings.Default.WindowState;
            // The state-change handler is called directly with null sender and arguments, so that
            // handler must tolerate nulls; it runs here to apply the restored state once during
            // start-up.
            MainWindow_StateChanged(null, null);
            // Only a non-maximized window gets an explicit size and position; a maximized one
            // keeps the restored Maximized state.
            if (WindowState != WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                WindowStartupLocation = WindowStartupLocation.Manual;
                // A saved size that is NaN or infinite cannot be used, so the window falls back to
                // its minimum size.
                if (double.IsNaN(Settings.Default.Width) || double.IsNaN(Settings.Default.Height)
                    || double.IsInfinity(Settings.Default.Width) || double.IsInfinity(Settings.Default.Height))
                {
                    Width = MinWidth;
                    Height = MinHeight;
                    // Centred in the primary screen's working area: with a 1920-pixel-wide working
                    // area and a MinWidth of 800, Left becomes (1920 - 800) / 2 = 560.
                    Left = ((System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - MinWidth) / 2);
                    Top = ((System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - MinHeight) / 2);
                }
                else
                {
                    Width = Settings.Default.Width;
                    Height = Settings.Default.Height;
                    // Only the saved width and height are reused; the position is always
                    // recomputed to centre the window, so a previously saved position is not
                    // restored here.
                    Left = ((System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - Settings.Default.Width) / 2);
                    Top = ((System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - Settings.Default.Height) / 2);
                }
            }

            SuperficialWindowController.UniqueInstance.m_AccessPhoebeDelegate = SuperficailWindowAccessPhoebe;

            // Both tip timers are created stopped with a three-second interval; whatever shows a
            // tip starts them, and their Tick handlers presumably hide it.
            m_timerCopyURLTip = new DispatcherTimer();
            m_timerCopyURLTip.Tick += new EventHandler(OnTimerShowPrecentTick);
            m_timerCopyURLTip.Interval = TimeSpan.FromSeconds(3);
            m_timerCopyURLTip.Stop();

            m_timerSetWallPaperTip = new DispatcherTimer();
            m_timerSetWallPaperTip.Tick += new EventHandler(OnTimerShowSetWapperPaperErrorTick);
            m_timerSetWallPaperTip.Interval = TimeSpan.FromSeconds(3);
            m_timerSetWallPaperTip.Stop();

            // Sets the maximize/restore toggle so that its checked state matches whether the
            // window opened maximized.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                MW_MaxNormalButton.IsChecked = true;
            }
            else
            {
                MW_MaxNormalButton.IsChecked = false;
            }

            NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.m_ImageArrangedDelegate = ProcessFileInfoBorderMargin;

            PART_ShowBigPhotoCloseButton.Click += new RoutedEventHandler(ShowBigPhotoCloseButton_Click);            

            // Pressing the left button anywhere on the window, unless a child handles the event
            // first, starts a drag of the whole window.
            this.MouseLeftButtonDown += new MouseButtonEventHandler(MainWindow_MouseLeftButtonDown);
        }

        private void MainWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void ShowBigPhotoCloseButton_Click(object sender, RoutedEventArgs e)
        {
            RightDisplayPhotoControl.CloseDisplayPhotoControl(true, true);
        }

        /// <summary>
        /// Only BringMainWindowTop is acted on; every other value is ignored.
        /// </summary>
        private void SuperficailWindowAccessPhoebe(SuperficialWindowAccessPhoebeEnum accessPhobebEnum)
        {
            if (accessPhobebEnum == SuperficialWindowAccessPhoebeEnum.BringMainWindowTop)
            {
                // A locked window is not brought forward directly: the unlock flow runs instead
                // and the show is skipped.
                if (LockPhoebeAssistant.UniqueInstance.lockInfo.LockState == MainWindowState.Lock)
                {
                    UnlockPhoebe();
                    return;
                }
                GlobalManager.g_MainWindow.ShowMainWindow(ShowMainWindowEnum.BYICONCLICK);
            }
        }

        private void AddCallBack()
        {
            // These hooks let WindowChrome, which handles messages arriving from other processes,
            // call into this window; UploadFileDelegate and PhoebeDelegate are added with +=, so
            // calling AddCallBack twice would make each run twice per event.
            MenuBtn_Sort.m_DoBeforeOpenDelegate = DoBeforeSortContextMenuOpen;
            WindowChrome.m_ShowPhoebeDelegate = ShowWindoweDelegate;
            WindowChrome.UploadFileDelegate += CallUploadFiles;
            WindowChrome.PhoebeDelegate += OnPhoebeDelegate;
            WindowChrome.SaveDownloadFileInfoDelegate = SaveDownloadFileInfoFromPhoebeView;
            WindowChrome.DiskFullSpaceDelegate = DiskFullSpaceError;
            WindowChrome.MainWindowProc = MainWindowProc;
            PART_MyAlbumsControl.ChoseAlbumListBox.KeyDown += ChoseAlbumListBox_KeyDown;
        }

        private IntPtr MainWindowProc(int msg, IntPtr wParam, IntPtr lParam, out bool handled)
        {
            // Every message is reported as not handled and IntPtr.Zero is returned, so this hook
            // only observes device-change messages and passes them on to USBManager.
            handled = false;

            switch (msg)
            {
                case 537:   // WM_DEVICECHANGE
                    {
                        // A new USBManager is created for each device-change message, so that
                        // class must not depend on state kept between messages.
                        USBManager obj = new USBManager();
                        obj.ProcessUsbWindowMessage(wParam, lParam);
                        break;
                    }
                default:
                    break;
            }
            return IntPtr.Zero;
        }

        private void DiskFullSpaceError(int flag)
        {
            // Nothing is shown when the import progress control does not exist, not even the
            // disk-space window.
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.ImportFolderProgControl == null)
            {
                return;
            }

            // A flag of 1 means an import was running: the current import id is cleared and the
            // import is ended before the warning is shown. A flag of 0 only shows the warning, and
            // any other value does nothing.
            if (flag == 1)
            {
                LocalFolderDataOperations.sCurrentImportGuid = string.Empty;
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.ImportFolderProgControl.EndImport();
                if (Application.Current != null)
                {
                    // The warning is queued on the UI dispatcher, because this callback may run on
                    // a non-UI thread.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                        delegate()
                        {
                            SuperficialWindowController.UniqueInstance.DiskNotEnoughSupWin();
                        }));
                }
            }
            else if (flag == 0)
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                        delegate()
                        {
                            SuperficialWindowController.UniqueInstance.DiskNotEnoughSupWin();
                        }));
                }
            }
        }

        public void SaveDownloadFileInfoFromPhoebeView()
        {
            if (FManagerDatas.m_NetAlbumXMLManage == null)
            {
                return;
            }
            //下载完成以后存储文件命名、文件路径及下载后位置
            string sAlbumID = string.Empty;
            string sPhotoID = string.Empty;
            string sDown = string.Empty;

            // The refresh file lives in a directory derived from the user's Internet cache folder;
            // if that folder path is empty there is nothing to read.
            string sRefreshFile = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
            if (string.IsNullOrEmpty(sRefreshFile))
            {
                return;
            }

            try
            {
                // PhoebeRefresh.txt is expected to hold three lines in order: album id, photo id,
                // and the local path of the downloaded file. Any missing or empty line, or any
                // read error, ends the method without changes.
                sDown = PhoebeGlobalUtil.GetExtractDirPath(sRefreshFile) + "PhoebeRefresh.txt";
                if (File.Exists(sDown))
                {
                    StreamReader streamReader = new StreamReader(sDown);
                    sAlbumID = streamReader.ReadLine();
                    sPhotoID = streamReader.ReadLine();
                    sDown = streamReader.ReadLine();
                    streamReader.Close();
                }
                else
                {
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }

            if ((string.IsNullOrEmpty(sAlbumID)) || (string.IsNullOrEmpty(sPhotoID)) || (string.IsNullOrEmpty(sDown)))
            {
                return;
            }

            // The path is recorded only if the downloaded file actually exists on disk.
            if (!File.Exists(sDown))
            {
                return;
            }

            XmlNode sourceNode = FManagerDatas.m_NetAlbumXMLManage.GetPhotoNodeByAlbumIDAndPhotoID(sAlbumID, sPhotoID);
            if (sourceNode != null)
            {
                // Stores the downloaded file's path on the matching photo node in the net album
                // XML; if no node matches that album and photo id, nothing is written.
                XmlHelper.SetAttributeValue(sourceNode, XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute, sDown);
            }
        }

        private void ShowWindoweDelegate()
        {
            if (Application.Current == null)
            {
                return;
            }
            ShowMainWindow(ShowMainWindowEnum.BYOTHERPROCESS);
        }

        private void CallUploadFiles()
        {
            if (Application.Current == null)
            {
                return;
            }

            // The flag is set before the upload runs, so the upload helper can tell that the
            // request came through the start-up path from another process.
            UploadFileHelper.IsCalledByStartPhoebe = true;
            UpdateFileFromOtherApp();
        }


        private void OnPhoebeDelegate()
        {
            if (Application.Current == null)
            {
                return;
            }
            //当显示界面失败的时候，这个时候可能是界面已经在显示了，就删除文件，并且退出
            if (!ShowMainWindow(ShowMainWindowEnum.BYOTHERPROCESS))
            {
                try
                {
                    // The handoff file is still deleted when the window cannot be shown, so its
                    // arguments are not picked up by a later call.
                    File.Delete(GlobalManager.m_sFilePathBetweenPrecess);
                }
                catch (Exception)
                {
                }
                return;
            }

            //显示当前的货窗口的过程中，当系统无后台线程在执行的时候，立刻处理参数，如果有后台线程执行，不处理，后台线程执行完毕以后，再处理
            //处理任务参照主窗口启动后处理参数的过程：Application.Current.MainWindow  事件ArgsExecute(GlobalManager.g_PhoebeAppArgs);
            //进程间通信携带参数的时候，先把参数存储到临时文件，然后再解析参数

            //参见GlobalManager.g_PhoebeAppArgs 参数解析
            if (File.Exists(GlobalManager.m_sFilePathBetweenPrecess))
            {
                string[] strPhoebeOpenArgs = null;
                List<string> lstString = new List<string>();
                string sFilePath = string.Empty;
                FileStream fileStream = new FileStream(GlobalManager.m_sFilePathBetweenPrecess, FileMode.Open, FileAccess.Read);
                StreamReader streamreader = new StreamReader(fileStream);

                try
                {
                    // Reading stops at the end of the file or at the first empty line, so for
                    // lines "a", "", "b" only "a" is passed on.
                    while (!string.IsNullOrEmpty(sFilePath = streamreader.ReadLine()))
                    {
                        lstString.Add(sFilePath);
                    }
                }
                catch (Exception)
                {
                }

                strPhoebeOpenArgs = lstString.ToArray();

                streamreader.Close();
                fileStream.Close();

                // The file is deleted after it is read, so each handoff is processed once. It is
                // deleted even when it held no arguments.
                File.Delete(GlobalManager.m_sFilePathBetweenPrecess);

                //调用,参见GlobalManager.g_PhoebeAppArgs 参数解析
                if (strPhoebeOpenArgs.Length > 0)
                {
                    //参数处理函数，scanshare...
                    ArgsExecute(strPhoebeOpenArgs);
                }
            }
        }

        #region 附加的事件
        private void AddEvent()
        {
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);

            PreviewKeyDown += new KeyEventHandler(OnPreviewKeyDown);
            LostFocus += new RoutedEventHandler(MainLostFocus);
            StateChanged += new EventHandler(MainWindow_StateChanged);
            this.SizeChanged += new SizeChangedEventHandler(MainSizeChanged);

            // The inner toggle button can be null, for example when the control's template has not
            // been applied yet; in that case no click handler is attached.
            if (PART_PhotosBasketButton.NEToggleButton != null)
            {
                PART_PhotosBasketButton.NEToggleButton.Click += new RoutedEventHandler(PART_PhotosBasketButton_Click);
            }
            PART_PhotosBasketButton.Drop += new DragEventHandler(PART_PhotosBasketButton_Drop);

            // The rest of these handlers cover keyboard, focus, sizing, the basket drop target,
            // list selection and drag feedback over the whole window.
            photosItemsControl.SelectionChanged += new SelectionChangedEventHandler(photosItemsControl_SelectionChanged);

            this.PreviewDragOver += new DragEventHandler(MainWindow_PreviewDragOver);
            this.PreviewDragLeave += new DragEventHandler(MainWindow_PreviewDragLeave);
        }
        #endregion

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 主窗口显示之后执行，用来显示广告和初始化数据
        /// </summary>
        public void DoafterShow()
        {
            // Later calls return at once, so the data wait and the XML check happen only once per
            // window.
            if (bHaveShowed)
            {
                return;
            }
            bHaveShowed = true;

            // Unless the app was auto-started, this blocks the calling thread until the start-up
            // data signals ready, then starts the thread that drains the transfer pools' queues
            // (the auto-start path starts it itself).
            if (!(Application.Current as PhoebeApp).m_bAutoStart)
            {
                PhoebeApp.InitDataOnStartEvent.WaitOne();
                // Marked as a background thread so it does not keep the process alive once the
                // foreground threads end.
                GlobalManager.g_threadsManager.IsBackground = true;
                GlobalManager.g_threadsManager.Start();
            }

            // Queued rather than called, so the XML check, which may open a modal dialog, runs
            // after this method returns.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                delegate()
                {
                    CheckXmlUpdate();
                }));
        }

        public void CheckXmlUpdate()
        {
            if (FManagerDatas.s_IsNeedXmlUpdate)
            {
                // When an XML update is needed, a topmost modal progress window owned by this
                // window is shown; this branch does not call AfterCheckXmlData itself.
                GlobalManager.g_XmlVersionUpdateProgressWindow = new XmlVersionUpdateProgressWindow(GlobalManager.g_XmlUpdateProgressMananger);
                GlobalManager.g_XmlVersionUpdateProgressWindow.Owner = this;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(GlobalManager.g_XmlVersionUpdateProgressWindow);
                GlobalManager.g_XmlVersionUpdateProgressWindow.Topmost = true;
                GlobalManager.g_XmlVersionUpdateProgressWindow.ShowWindowAnimation();
                GlobalManager.g_XmlVersionUpdateProgressWindow.ShowDialog();
            }
            else
            {
                AfterCheckXmlData();
            }
        }

        public void AfterCheckXmlData()
        {
            // Builds the left pane and then runs the follow-up step; reached directly only when no
            // XML update is needed.
            InitLeft();
            AfterInitLeft();
        }

        /// <summary>
        /// 执行登录，广告添加，以及版本升级工作
        /// </summary>
        public void MainWindow_DoLast()
        {
            //自动登录
            if (LoginAssistant.IsNeedAutoLogin())
            {
                // Auto-login runs synchronously, before any of the queued work below.
                LoginAssistant.DoAutoLogin(false);
            }

            if (Application.Current != null)
            {
                // Files handed over by another app are handled before the command-line arguments,
                // and both wait until the dispatcher runs queued work.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                    delegate()
                    {
                        UpdateFileFromOtherApp();
                        ArgsExecute(GlobalManager.g_PhoebeAppArgs);
                    }));
            }

            MW_ShowAdAndFirstStartUp();

            // Runs inline, after the welcome screen has been queued but most likely before it
            // appears.
            AutoUpdate();

            PrintCommunicatewithPELVITIX.UniqueInstance.AskPrintParam();

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                    delegate()
                    {
                        Analysis.UniqueInstance.PostPhoebeSize();
                    }));
            }

            // Startup analytics are posted inline here, while the size report above waits on the
            // dispatcher. The method ends with a forced collection to reclaim start-up
            // allocations.
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.START);
            CommonUtil.SetFontCacheServiceAutoRun();
            PhoebeGlobalUtil.ForceGC();
        }

        private void MW_ShowAdAndFirstStartUp()
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
                    delegate()
                    {
                        // The welcome screen is shown before the first-start steps, and both run
                        // inside one queued delegate.
                        ShowWelcomeScreen();
                        FirstStartOpration();
                    }));
            }
        }

        /// <summary>
        /// 
        /// 数据源初始化后会执行的操作：1)本地相册更新；2)启动扫描图片
        /// </summary>
        public void MainWindow_DoAfterInitDataSource()
        {
            // The work that MainWindow_DoLast queues cannot run until the dispatcher is free, so
            // if this is called on the UI thread it runs only after the sleep and the scan call
            // below.
            MainWindow_DoLast();
            // Blocks whatever thread calls this method for m_fStartScanDelay milliseconds (3000,
            // i.e. three seconds) before the scan starts.
            Thread.Sleep(m_fStartScanDelay);
            FileProcessAssistant.UniqueInstance.StartScanFolder(ImportFolderType.BYPHOEBESTART);
        }

        private void AutoUpdate()
        {
            PhoebeUpdate update = new PhoebeUpdate();

            #region 成员初始化
            UpdatePhoebeProcess updatePhoebeProcess = UpdatePhoebeProcess.UniqueInstance;
            // The check starts only when no update process is running; otherwise the new
            // PhoebeUpdate object is not used.
            if (updatePhoebeProcess.bIsRunProp == false)
            {
                PhoebeUpdate.sm_UpdateState = UpdateState.AUTOCHECK;
                // Both outcomes, a finished background download and a mandatory update, use the
                // same display routine.
                update.m_AutoUpdateDownloadedCompletedDelegate = updatePhoebeProcess.StartDisplayUpdateInfo;
                update.m_AutoUpdateMustbeUpdatedDelegate = updatePhoebeProcess.StartDisplayUpdateInfo;
                // Kept on the update process so that object can reach the update once the display
                // routine is called.
                updatePhoebeProcess.m_update = update;
                update.UpdateManager();
            }
            #endregion
        }
    }
}
