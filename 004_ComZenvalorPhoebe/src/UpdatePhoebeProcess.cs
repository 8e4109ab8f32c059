/*
 * Runs the update dialog flow for the application through one lazily created instance.
 * StartDisplayUpdateInfo records the mode and the root XML bytes. It then either opens an
 * UpdateWindow on the UI dispatcher or, for TipUpdate, shows the superficial window. The window
 * calls back into InitDisplay, DownLoadFile, UpdatePhoebe and ExitUpdate. A PhoebeUpdate worker
 * does the version check and the download and reports through delegate fields wired here; each
 * report is marshalled with BeginInvoke before any control is touched. bIsRun, m_updateState,
 * m_sRootxml and the cached ProgramDownloaded.xml document carry state between these steps, and
 * ExitUpdate resets them.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.Update;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
namespace Com.Zenvalor.Phoebe
{
    internal sealed class UpdatePhoebeProcess
    {
        /// <summary>
        /// Nested holder class: its static field is set by the type initializer the first time
        /// UniqueInstance reads it, so the runtime creates the single instance lazily and exactly
        /// once.
        /// </summary>
        private class UpdatePhoebeProcessCreater
        {
            /// <summary>
            /// The explicit static constructor stops the type from being marked beforefieldinit, so
            /// initialization waits for first access instead of running at an earlier point the
            /// runtime picks.
            /// </summary>
            static UpdatePhoebeProcessCreater() { }

            internal readonly static UpdatePhoebeProcess uniqueInstance = new UpdatePhoebeProcess();
        }
        public static UpdatePhoebeProcess UniqueInstance
        {
            get
            {
                return UpdatePhoebeProcessCreater.uniqueInstance;
            }
        }

        /// <summary>
        /// Private, so UniqueInstance is the only way to obtain the object.
        /// </summary>
        private UpdatePhoebeProcess()
        {
        }
        /// <summary>
        /// Window currently shown; it is assigned on the dispatcher in
        /// NewUpdateWindowandSetDeleFunc and dropped by ExitUpdate, and the UI helpers below do
        /// nothing while it is null.
        /// </summary>
        private UpdateWindow m_UpdateWindow = null;
        /// <summary>
        /// Worker that checks and downloads; created on demand in InitDisplay and then reused, with
        /// its delegate fields wired by Start and DownLoadFile and cleared by ExitUpdate.
        /// </summary>
        public Update.PhoebeUpdate m_update;
        /// <summary>
        /// Re-entry guard: set when a check or a forced update begins, and cleared by ExitUpdate or
        /// by a progress report with zero files; while it is set, StartDisplayUpdateInfo only
        /// records its arguments and returns.
        /// </summary>
        private bool bIsRun = false;
        /// <summary>
        /// Root XML bytes, supplied by the caller or by the check callback, and later handed to
        /// RootXmlProcess to start the download.
        /// </summary>
        private byte[] m_sRootxml = null;
        /// <summary>
        /// Cached ProgramDownloaded.xml, loaded by CheckResDelegate or, if still null, by
        /// DisplayOneGrid.
        /// </summary>
        private XmlDocument downloaded = null;
        private string m_sProgramDownloadedPath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\Update\\ProgramDownloaded.xml";
        /// <summary>
        /// Mode chosen by the caller; InitDisplay, CheckResDelegate and LoadFileCompleteDelegate
        /// branch on it.
        /// </summary>
        private UpdateState m_updateState = UpdateState.NoUpdate;
        public bool bIsRunProp
        {
            get { return bIsRun; }
            set { bIsRun = value; }
        }
        /// <summary>
        /// 更新弹出窗口的显示内容
        /// </summary>
        private void DisplayOneGrid(DisplayType type)
        {
            // All four grids are hidden first, so exactly one is visible afterwards. The TipGrid
            // case leaves the window state to the caller, which sets it right after; the other
            // cases set it here.
            if (m_UpdateWindow != null)
            {
                m_UpdateWindow.TipGrid.Visibility = Visibility.Hidden;
                m_UpdateWindow.UpdateTipGrid.Visibility = Visibility.Hidden;
                m_UpdateWindow.LoadingGrid.Visibility = Visibility.Hidden;
                m_UpdateWindow.LoadTipGrid.Visibility = Visibility.Hidden;

                switch (type)
                {
                    case DisplayType.TipGrid:
                        m_UpdateWindow.TipGrid.Visibility = Visibility.Visible;

                        break;
                    case DisplayType.UpdateTipGrid:
                        {
                            m_UpdateWindow.UpdateTipGrid.Visibility = Visibility.Visible;
                            try
                            {
                                // Reuses a document already loaded by CheckResDelegate and reads
                                // the disk only when nothing is cached.
                                if (downloaded == null)
                                {
                                    downloaded = new XmlDocument();
                                    downloaded.Load(PhoebeGlobalUtil.GetPublicAppDataPath() + "\\Update\\ProgramDownloaded.xml");
                                }
                                var programdownloaded = downloaded.GetElementsByTagName("Descs");
                                // XmlNodeList's indexer returns null when no "Descs" element
                                // exists, which leaves the list unchanged; otherwise each child of
                                // the first such element becomes one list line.
                                var item = programdownloaded[0];
                                if (item != null)
                                {
                                    if (m_UpdateWindow.VersionDesListBoxUDtip != null)
                                    {
                                        foreach (XmlNode node in item.ChildNodes)
                                        {
                                            m_UpdateWindow.VersionDesListBoxUDtip.Items.Add(node.InnerText);
                                        }
                                    }

                                }
                            }
                            catch (Exception)
                            {

                            }
                            // Reached even when reading failed, since the exception above is
                            // swallowed, so the window still enters the update prompt with
                            // whatever descriptions were added.
                            m_UpdateWindow.m_updateWindowState = UpdateWindowState.UPDATETIP;
                        }

                        break;
                    case DisplayType.LoadingGrid:
                        {
                            m_UpdateWindow.LoadingGrid.Visibility = Visibility.Visible;
                            m_UpdateWindow.m_updateWindowState = UpdateWindowState.LOADING;
                        }
                        break;
                    case DisplayType.LoadTipGrid:
                        {
                            m_UpdateWindow.LoadTipGrid.Visibility = Visibility.Visible;
                            m_UpdateWindow.m_updateWindowState = UpdateWindowState.LOADTIP;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void IsAutoUpdating()
        {
            if (m_UpdateWindow != null)
            {
                // Shows the tip grid with the "updating" text and a single OK button, with the
                // retry button hidden.
                DisplayOneGrid(DisplayType.TipGrid);
                m_UpdateWindow.m_updateWindowState = UpdateWindowState.UPDATING;
                m_UpdateWindow.TipDes.Text = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_Updating");
                m_UpdateWindow.CancelBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
                m_UpdateWindow.LoadAgainBtn.Visibility = Visibility.Hidden;
                m_UpdateWindow.TipIcon.Source = Application.Current.Resources["MsgBoxWinIcon_Tip"] as ImageSource;
            }
        }

        private void IsChecking()
        {
            if (m_UpdateWindow != null)
            {
                // Checking screen: the tip grid with a Cancel button, set before the worker's
                // check starts in Start.
                DisplayOneGrid(DisplayType.TipGrid);
                m_UpdateWindow.m_updateWindowState = UpdateWindowState.CHECKING;
                m_UpdateWindow.TipDes.Text = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_CheckVersionTip");
                m_UpdateWindow.CancelBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel");
                m_UpdateWindow.LoadAgainBtn.Visibility = Visibility.Hidden;
                m_UpdateWindow.TipIcon.Source = Application.Current.Resources["MsgBoxWinIcon_Tip"] as ImageSource;
            }
        }

        private void NoNeedUpdateTip()
        {
            if (m_UpdateWindow != null)
            {
                DisplayOneGrid(DisplayType.TipGrid);
                m_UpdateWindow.m_updateWindowState = UpdateWindowState.INFOTIP;
                // The version shown is GetVersionfromFile.m_clVersionLocalProgram turned to text
                // with ToString.
                m_UpdateWindow.CurrentVersionTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_CurrentVersion") + GetVersionfromFile.m_clVersionLocalProgram.ToString();
                m_UpdateWindow.TipDes.Text = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_HasBeenTheLastVersion");
                m_UpdateWindow.CancelBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
                m_UpdateWindow.TipIcon.Source = Application.Current.Resources["MsgBoxWinIcon_Tip"] as ImageSource;
                m_UpdateWindow.LoadAgainBtn.Visibility = Visibility.Hidden;
            }
        }

        private void IsLoadFileDisplay(string[] currentDesList)
        {
            if (m_UpdateWindow != null)
            {
                // Switches to the load prompt, then adds one list entry per description string
                // returned by the check.
                DisplayOneGrid(DisplayType.LoadTipGrid);
                for (int i = 0; i < currentDesList.Length; i++)
                {
                    m_UpdateWindow.VersionDevelopListBox.Items.Add(currentDesList[i]);
                }
            }
        }

        private void LoadingFileDisplay()
        {
            if (m_UpdateWindow != null)
            {
                DisplayOneGrid(DisplayType.LoadingGrid);
            }
        }

        private void IsUpdateDisplay()
        {
            if (m_UpdateWindow != null)
            {
                DisplayOneGrid(DisplayType.UpdateTipGrid);
            }
        }

        private void IsMustbeUpdatedDisplay()
        {
            if (m_UpdateWindow != null)
            {
                DisplayOneGrid(DisplayType.TipGrid);
                m_UpdateWindow.m_updateWindowState = UpdateWindowState.MUSTUPDATETIP;
                // The window's close button is hidden, and the visible cancel button carries the
                // "need update" label instead of a cancel text.
                m_UpdateWindow.CloseButtonVisibility = Visibility.Hidden;
                m_UpdateWindow.TipDes.Text = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_MustbeUpdatedTip");
                m_UpdateWindow.LoadAgainBtn.Visibility = Visibility.Hidden;
                m_UpdateWindow.CancelBtn.Visibility = Visibility.Visible;
                m_UpdateWindow.CancelBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_NeedUpdate");
                m_UpdateWindow.TipIcon.Source = Application.Current.Resources["MsgBoxWinIcon_Tip"] as ImageSource;
            }
        }
        /// <summary>
        /// 初始化显示的窗体
        /// </summary>
        private void InitDisplay()
        {
            // Passed to the window as its InitDisplay delegate. AutoUpdate shows the updating tip
            // and TipUpdate shows the update prompt. ForceUpdate marks the run as started and
            // shows the must-update prompt without any check. Every other mode starts a version
            // check unless one is already running.
            if (m_updateState == UpdateState.AutoUpdate)
            {
                this.IsAutoUpdating();
            }
            else if (m_updateState == UpdateState.TipUpdate)
            {
                this.IsUpdateDisplay();
            }
            else if (m_updateState == UpdateState.ForceUpdate)
            {
                bIsRun = true;
                if (m_update == null)
                {
                    // Created here so that DownLoadFile, which does nothing when m_update is null,
                    // can work after the forced prompt.
                    m_update = new PhoebeUpdate();
                }
                IsMustbeUpdatedDisplay();
            }
            else
            {
                // Guard against starting a second check while one is in progress.
                if (!bIsRun)
                {
                    bIsRun = true;
                    if (m_update == null)
                    {
                        m_update = new PhoebeUpdate();
                    }
                    this.Start();
                }
            }
        }
        /// <summary>
        /// 退出更新
        /// </summary>
        private void ExitUpdate()
        {
            // Passed to the window as CancelUpdate. Clearing the five callbacks detaches this
            // object from the worker. Both this object's mode and the shared static
            // PhoebeUpdate.sm_UpdateState return to NoUpdate, so a later StartDisplayUpdateInfo
            // starts fresh.
            bIsRun = false;
            if (m_UpdateWindow != null)
            {
                m_UpdateWindow = null;
            }
            if (m_update != null)
            {
                m_update.m_CheckUpdateDelegate = null;
                m_update.m_CheckVersionError = null;
                m_update.m_LoadFileProgressDelegate = null;
                m_update.m_LoadFileCompleteDelegate = null;
                m_update.m_LoadProgramFileError = null;
            }
            m_updateState = UpdateState.NoUpdate;
            PhoebeUpdate.sm_UpdateState = UpdateState.NoUpdate;
        }

        /// <summary>
        /// 供启动界面调用，防止闪烁，直接发送更新指令开始更新
        /// </summary>
        public void StartDisplayUpdateInfo(UpdateState updateState, byte[] sRootXML)
        {
            // A null argument keeps the bytes stored earlier rather than erasing them.
            if (sRootXML != null)
            {
                m_sRootxml = sRootXML;
            }

            // The mode is recorded before the running check, so even an ignored call changes the
            // mode that later callbacks read.
            m_updateState = updateState;
            if (bIsRun)
            {
                return;
            }
            // AutoUpdate, ForceUpdate and CheckUpdate open the dialog. TipUpdate shows the
            // superficial window with AutoUpdateStart and UpdateSuperWindowHide as its handlers.
            // NoUpdate does nothing.
            if (updateState == UpdateState.AutoUpdate)
            {
                NewUpdateWindowandSetDeleFunc();
            }
            else if (updateState == UpdateState.TipUpdate)
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
                    {
                        SuperficialWindowController.UniqueInstance.UpdateShowSupWin(AutoUpdateStart, UpdateSuperWindowHide);
                    });
                }
            }
            else if (updateState == UpdateState.ForceUpdate)
            {
                NewUpdateWindowandSetDeleFunc();
            }
            else if (updateState == UpdateState.CheckUpdate)
            {
                NewUpdateWindowandSetDeleFunc();
            }
        }
        /// <summary>
        /// 为了启动快速检查，不卡主线程，找一个新线程调用更新模块，创建窗口交给主线程
        /// </summary>
        private void NewUpdateWindowandSetDeleFunc()
        {
            if (Application.Current != null)
            {
                // Window creation and ShowDialog run on the dispatcher at Send, its highest
                // priority; ShowDialog returns only when the window closes, so this queued
                // delegate stays active for the dialog's whole life.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
                {
                    m_UpdateWindow = new UpdateWindow();
                    // Wires the window back to this object: StartLoadFile begins the download,
                    // StartUpdate exits to install, InitDisplay picks the first screen and
                    // CancelUpdate tears everything down.
                    m_UpdateWindow.StartLoadFile = DownLoadFile;
                    m_UpdateWindow.StartUpdate = UpdatePhoebe;
                    m_UpdateWindow.InitDisplay = InitDisplay;
                    m_UpdateWindow.CancelUpdate = ExitUpdate;
                    m_UpdateWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // The owner is set only when the main window is visible; otherwise the dialog
                    // stands alone, centred on screen.
                    if (Application.Current.MainWindow.Visibility == Visibility.Visible)
                    {
                        m_UpdateWindow.Owner = Application.Current.MainWindow;
                    }
                    m_UpdateWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    PhoebeGlobalUtil.AdjustWindowStartUpLocation(m_UpdateWindow);
                    m_UpdateWindow.ShowWindowAnimation();
                    try
                    {
                        m_UpdateWindow.ShowDialog();
                    }
                    catch (System.Exception)
                    {
                        //没有主窗口的情况
                    }
                });
            }
        }
        private void AutoUpdateStart(RoutedEventArgs args)
        {
            // Handler for the superficial window's action; it ignores the event args and exits
            // through UpdatePhoebe.
            UpdatePhoebe();
        }
        /// <summary>
        ///开始下载prodgram.root.xml
        /// </summary>
        private void Start()
        {
            if (m_update != null)
            {
                // The checking screen is shown and the callbacks wired before UpdateManager runs,
                // so a result that arrives finds the window in CHECKING state and reaches this
                // object.
                this.IsChecking();
                m_update.m_CheckUpdateDelegate = CheckResDelegate;
                m_update.m_CheckVersionError = CheckVersionError;
                m_update.UpdateManager();
            }
        }

        /// <summary>
        /// 供弹出窗口”更新“按钮调用，弹出窗口加载更新文件
        /// </summary>
        private void DownLoadFile()
        {
            if (m_update != null)
            {
                // Switches to the loading grid and wires the progress, completion and error
                // callbacks. Only then does it feed the stored root XML to RootXmlProcess, because
                // the worker reports results only through those delegates.
                LoadingFileDisplay();
                m_update.m_LoadFileProgressDelegate = LoadFileProgressDelegate;
                m_update.m_LoadFileCompleteDelegate = LoadFileCompleteDelegate;
                m_update.m_LoadProgramFileError = LoadProgramFileError;
                m_update.RootXmlProcess(m_sRootxml);
            }
        }
        /// <summary>
        /// 更新完毕 关闭Phoebe
        /// </summary>
        private static void UpdatePhoebe()
        {
            // Sets the main window's m_bIsCloseByTranIcon flag before calling ExitProcess(true);
            // being static, it uses only GlobalManager's window and no state of this instance.
            GlobalManager.g_MainWindow.m_bIsCloseByTranIcon = true;
            GlobalManager.g_MainWindow.ExitProcess(true);
        }
        /// <summary>
        /// 更新窗口关闭
        /// </summary>
        /// <param name="bHideRes">是否还继续显示</param>
        private void UpdateSuperWindowHide(bool bHideRes)
        {
            // The bool argument is ignored; only a pending TipUpdate in the shared static state is
            // reset to NoUpdate, and other modes are left alone.
            if (PhoebeUpdate.sm_UpdateState == UpdateState.TipUpdate)
            {
                PhoebeUpdate.sm_UpdateState = UpdateState.NoUpdate;
            }
        }

        #region 错误提示与同步步骤提示等
        /// <summary>
        /// 检查版本时提示错误
        /// </summary>
        private void CheckVersionError(int res, string error)
        {
            // The text and icon are picked on the calling thread and captured by the dispatched
            // delegate. Unlisted codes keep the timeout text and leave the icon null, and the
            // error string is never displayed.
            UpdateConnectError errorType = (UpdateConnectError)res;
            string sDes = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_DownloadTimeOut_Descript");
            ImageSource imaSource = null;
            switch (errorType)
            {
                //连接出现问题
                case UpdateConnectError.UpdateErrorConnect:
                    {
                        sDes = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_DownloadTimeOut_Descript");
                        imaSource = Application.Current.Resources["MsgBoxWinIcon_Tip"] as ImageSource;
                    }
                    break;
                case UpdateConnectError.UpdateErrorNormal:
                    {
                        sDes = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_HasBeenTheLastVersion");
                        imaSource = Application.Current.Resources["MsgBoxWinIcon_Tip"] as ImageSource;
                    }
                    break;
                default:
                    break;
            }

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
                {
                    // Checked inside the dispatched delegate because ExitUpdate may have dropped
                    // the window before this runs.
                    if (m_UpdateWindow != null)
                    {
                        DisplayOneGrid(DisplayType.TipGrid);
                        m_UpdateWindow.m_updateWindowState = UpdateWindowState.CHECKERRORTIP;
                        m_UpdateWindow.TipDes.Text = sDes;
                        m_UpdateWindow.TipIcon.Source = imaSource;
                        m_UpdateWindow.LoadAgainBtn.Visibility = Visibility.Hidden;
                        m_UpdateWindow.CancelBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
                    }
                });
            }
        }
        /// <summary>
        /// 加载文件时提示错误
        /// </summary>
        private void LoadProgramFileError(int res, string error)
        {
            // Same mapping for download failures; LoadFileCompleteDelegate also calls it, with
            // UpdateErrorLoadFileError and an empty message.
            UpdateConnectError errorType = (UpdateConnectError)res;
            string sDes = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_DownloadTimeOut_Descript");
            ImageSource imaSource = null;
            switch (errorType)
            {
                //连接出现问题
                case UpdateConnectError.UpdateErrorConnect:
                    {
                        sDes = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_DownloadTimeOut_Descript");
                        imaSource = Application.Current.Resources["MsgBoxWinIcon_Tip"] as ImageSource;
                    }
                    break;
                case UpdateConnectError.UpdateErrorLoadFileError:
                    {
                        sDes = PhoebeGlobalUtil.GetStringByID("SID_UpdateDialog_LoadfileErrorTip");
                        imaSource = Application.Current.Resources["MsgBoxWinIcon_Tip"] as ImageSource;
                    }
                    break;
                default:
                    break;
            }
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
                {
                    if (m_UpdateWindow != null)
                    {
                        DisplayOneGrid(DisplayType.TipGrid);
                        m_UpdateWindow.m_updateWindowState = UpdateWindowState.LOADERRORTIP;
                        m_UpdateWindow.TipDes.Text = sDes;
                        m_UpdateWindow.TipIcon.Source = imaSource;
                        m_UpdateWindow.CancelBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel");
                        // Unlike a check error, this screen makes the retry button visible and
                        // labels the cancel button Cancel.
                        m_UpdateWindow.LoadAgainBtn.Visibility = Visibility.Visible;
                    }
                });
            }

        }
        /// <summary>
        /// 检查版本回调，更新回调
        /// </summary>
        private void CheckResDelegate(bool bNeedCheck, byte[] sRootxml, string[] sDesList)
        {
            // Stored on the worker's thread before dispatching, so a later DownLoadFile passes
            // these bytes on.
            m_sRootxml = sRootxml;
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
                {
                    if (bNeedCheck)
                    {
                        try
                        {
                            // If an earlier run left ProgramDownloaded.xml with Status
                            // "DownloadCompleted", the download is skipped: a forced update exits
                            // at once, and any other mode shows the update prompt.
                            if (File.Exists(m_sProgramDownloadedPath))
                            {
                                downloaded = new XmlDocument();
                                downloaded.Load(PhoebeGlobalUtil.GetPublicAppDataPath() + "\\Update\\ProgramDownloaded.xml");

                                // Without a Downloaded root element the indexer returns null and
                                // reading Status throws; the catch logs the message, and the flow
                                // falls through to the download prompt.
                                if (downloaded["Downloaded"]["Status"] != null)
                                {
                                    string status = downloaded["Downloaded"]["Status"].InnerText;
                                    if (status != null && status == "DownloadCompleted")
                                    {
                                        if (m_updateState == UpdateState.ForceUpdate)
                                        {
                                            UpdatePhoebe();
                                        }
                                        else
                                        {
                                            IsUpdateDisplay();
                                        }
                                        return;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                        }
                        // Reached when no completed download is recorded or reading failed: it
                        // lists the descriptions and waits for the user to start loading.
                        IsLoadFileDisplay(sDesList);
                    }
                    else
                    {
                        // bNeedCheck false means no newer version, so the current-version notice
                        // is shown.
                        NoNeedUpdateTip();
                    }
                });
            }
        }

        /// <summary>
        /// 文件下载进度委托函数
        /// </summary>
        /// <param name="bRes">check down load result</param>
        private void LoadFileProgressDelegate(int iCompleteNum, int iTotalNum, string sFilePath, bool bRes)
        {
            // A zero total means nothing to download: the running flag is cleared and the window's
            // hide animation plays, and returning here also keeps the division below from using
            // zero.
            if (iTotalNum == 0)
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
                    {
                        bIsRun = false;
                        m_UpdateWindow.HideWindowAnimation();
                    });
                }

                return;
            }
            string fileName;
            // Builds the name shown. For example "C:\\x\\Core.Lib.dll" becomes "Core.Lib.dll"
            // after the last backslash, then "Core" when cut at the first dot. A path with no
            // backslash is kept whole, since -1 + 1 is 0, and an empty path gives an empty name.
            if (sFilePath == "")
            {
                fileName = sFilePath;
            }
            else
            {
                fileName = sFilePath.Substring(sFilePath.LastIndexOf("\\") + 1);
                int dotIndex = fileName.IndexOf(".");
                if (dotIndex >= 0)
                {
                    fileName = fileName.Substring(0, dotIndex);
                }
            }

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
                {
                    if (m_UpdateWindow != null)
                    {
                        // Updates only while the dialog has no DialogResult yet.
                        if (m_UpdateWindow.DialogResult == null)
                        {
                            string sFilename = PhoebeGlobalUtil.GetAppPath() + "\\" + fileName;
                            string sTips;
                            if (bRes)
                            {
                                sTips = sFilename + PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_DownloadPhotoCompleted");
                            }
                            else
                            {
                                sTips = sFilename + PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_DownloadError");
                            }
                            // Percentage from the counts: 3 of 12 files gives 3.0 / 12 * 100 = 25;
                            // the cast to double stops integer division from giving 0.
                            m_UpdateWindow.LoadFileProgressBar.Value = (double)iCompleteNum / iTotalNum * 100;
                            m_UpdateWindow.DetailListView.Items.Add(sTips);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 文件下载完成委托函数
        /// </summary>
        private void LoadFileCompleteDelegate(bool bRetcode)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
                {
                    // Success matches CheckResDelegate's already-downloaded case: a forced update
                    // exits and other modes show the prompt. Failure is reported as a load-file
                    // error, with retry offered.
                    if (bRetcode)
                    {
                        if (m_updateState == UpdateState.ForceUpdate)
                        {
                            UpdatePhoebe();
                        }
                        else
                        {
                            IsUpdateDisplay();
                        }
                    }
                    else
                    {
                        LoadProgramFileError((int)UpdateConnectError.UpdateErrorLoadFileError, "");
                    }
                });
            }
        }
        #endregion
    }
}
