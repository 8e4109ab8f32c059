using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Com.Zenvalor.Phoebe.Common;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.Properties;
using Com.Zenvalor.Phoebe.Update;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// The window's life cycle: show and hide to the tray, lock, close and exit, size and state,
    /// the first start and the welcome screen.
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        private WelcomeUserControl m_WelcomeControl = null;

        #region Show, hide, lock

        /// <summary>
        /// Brings the window up. At auto-start the window stays in the tray and only the start-up
        /// work runs. Returns false while the program is locked: the window is not shown then.
        /// </summary>
        public bool ShowMainWindow(ShowMainWindowEnum showType)
        {
            if (showType == ShowMainWindowEnum.BYAUTOSTART)
            {
                // Hidden, it still gets its handle: dialogs take it as their owner, and the
                // messages of other processes find it by its title.
                new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
                DoafterShow();
                return true;
            }
            if (LockPhoebeAssistant.UniqueInstance.lockInfo.LockState == MainWindowState.Lock)
            {
                return false;
            }
            if (!this.IsVisible)
            {
                this.Show();
            }
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = DefaultWinState;
            }
            CommonUtil.BringWindowToTop(this);
            DoafterShow();
            return true;
        }

        public void HideMainWindowToIcon()
        {
            this.Hide();
        }

        /// <summary>
        /// Asks for the lock password; the right one unlocks the program and shows the window.
        /// </summary>
        public void UnlockPhoebe()
        {
            if (unlockWin != null && UnlockConfirmWindow.bIsExsitOne)
            {
                unlockWin.BringtoTop();
                return;
            }
            unlockWin = new UnlockConfirmWindow();
            if (this.IsVisible)
            {
                unlockWin.Owner = this;
            }
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(unlockWin);
            unlockWin.ShowWindowAnimation();
            unlockWin.ShowDialog();
            bool bUnlocked = unlockWin.IsOKButtonProperty;
            unlockWin = null;
            if (bUnlocked)
            {
                LockPhoebeAssistant.UniqueInstance.SetLockState(false);
            }
        }

        private void m_notifyIcon_Click(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                TrayIconMenuHelper.ShowContextMenu();
                return;
            }
            if (LockPhoebeAssistant.UniqueInstance.lockInfo.LockState == MainWindowState.Lock)
            {
                UnlockPhoebe();
                return;
            }
            ShowMainWindow(ShowMainWindowEnum.BYICONCLICK);
        }

        private void MenuItemUnlock_Click(object sender, RoutedEventArgs e)
        {
            UnlockPhoebe();
        }

        private void MenuItemCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            PhoebeUpdate.sm_UpdateState = UpdateState.CheckUpdate;
            UpdatePhoebeProcess.UniqueInstance.StartDisplayUpdateInfo(UpdateState.CheckUpdate, null);
        }

        private void MenuItemExit_Click(object sender, RoutedEventArgs e)
        {
            SaveWindowSize();
            SaveBeforeExit();
            ExitProcess(false);
        }

        #endregion

        #region Title bar buttons

        private void MW_MinButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessMinButtonClick();
        }

        private void MW_MaxNormalButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessMaxButtonClick();
        }

        private void MW_CloseButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessCloseButtonClick();
        }

        public bool ProcessMinButtonClick()
        {
            this.WindowState = WindowState.Minimized;
            return true;
        }

        public bool ProcessMaxButtonClick()
        {
            this.WindowState = (this.WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
            return true;
        }

        /// <summary>
        /// Closing asks, unless told not to, whether to go to the tray or exit (OptionsManager's
        /// CloseWindowMode); in the print view the button only goes back to the main view.
        /// </summary>
        public bool ProcessCloseButtonClick()
        {
            if (m_PrintControl != null && m_PrintControl.Visibility == Visibility.Visible)
            {
                PhoebeGloablUIUtil.HackCallEvent(m_PrintControl.PrintWinBackBtn, "Click", EventArgs.Empty);
                return false;
            }
            if (OptionsManager.CloseWindowMode_IsRemind)
            {
                PhoebeWindowCloseDialog dialog = new PhoebeWindowCloseDialog();
                dialog.Owner = this;
                dialog.CloseWindowEnumProperty = (int)OptionsManager.CloseWindowMode_Mode;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(dialog);
                dialog.ShowWindowAnimation();
                dialog.ShowDialog();
                if (!dialog.IsOKButtonProperty)
                {
                    return false;
                }
                OptionsManager.CloseWindowMode_Mode = (dialog.CloseWindowEnumProperty == 1) ? CloseWindowModes.Exit : CloseWindowModes.Mini;
                OptionsManager.CloseWindowMode_IsRemind = !dialog.NotToTipProperty;
                OptionsManager.SaveOptions();
            }
            if (OptionsManager.CloseWindowMode_Mode == CloseWindowModes.Exit)
            {
                SaveWindowSize();
                SaveBeforeExit();
                return ExitProcess(false);
            }
            HideMainWindowToIcon();
            return true;
        }

        #endregion

        #region Exit

        public void SaveWindowSize()
        {
            if (this.WindowState == WindowState.Normal)
            {
                Settings.Default.Width = this.Width;
                Settings.Default.Height = this.Height;
            }
            Settings.Default.WindowState = (this.WindowState == WindowState.Minimized) ? DefaultWinState : this.WindowState;
            Settings.Default.Save();
        }

        public void SaveBeforeExit()
        {
            FCommonUtil.SaveAllXMLFile();
            OptionsManager.SaveOptions();
        }

        /// <summary>
        /// Ends the transfer threads, removes the unfinished-transfer file and the tray icon and
        /// shuts down; with bUpdate the downloaded update is handed to UpdatePhoebe.exe first.
        /// </summary>
        public bool ExitProcess(bool bUpdate)
        {
            ExitThreadProcess();
            DeleteTranJobFile();
            if (m_notifyIcon != null)
            {
                m_notifyIcon.Visible = false;
                m_notifyIcon.Dispose();
            }
            if (bUpdate)
            {
                // the updater ends this process: the data is saved first
                SaveBeforeExit();
                try
                {
                    Process.Start(PhoebeGlobalUtil.GetAppPath() + "\\UpdatePhoebe.exe", "/ZenvaLor163 /Phoebe");
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("[ExitProcess] start UpdatePhoebe.exe: " + ex.Message, true);
                }
            }
            if (Application.Current != null)
            {
                Application.Current.Shutdown();
            }
            return true;
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Alt+F4 and the task bar go through the same choice as the close button.
            if (!m_bIsCloseByTranIcon)
            {
                e.Cancel = true;
                ProcessCloseButtonClick();
            }
        }

        #endregion

        #region Size, state, focus, drag

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState != WindowState.Minimized)
            {
                DefaultWinState = this.WindowState;
            }
            MW_MaxNormalButton.IsChecked = (this.WindowState == WindowState.Maximized);
        }

        private void MainSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ProcessFileInfoBorderMargin();
        }

        private void MainLostFocus(object sender, RoutedEventArgs e)
        {
            DoMainLostFocus(false);
        }

        private void MainWindow_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && !ShowBigPhotoIsVisible())
            {
                PART_PhotosBasketButton.IsEnabled = true;
            }
        }

        private void MainWindow_PreviewDragLeave(object sender, DragEventArgs e)
        {
            DoMainLostFocus(false);
        }

        private bool ShowBigPhotoIsVisible()
        {
            return RightDisplayPhotoControl.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Keeps the photo information bar clear of the list's vertical scroll bar. The photo
        /// loading threads call it too; it runs on the window's thread.
        /// </summary>
        public void ProcessFileInfoBorderMargin()
        {
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new ThreadStart(ProcessFileInfoBorderMargin));
                return;
            }
            ScrollViewer scrollViewer = null;
            if (photosItemsControl.Template != null)
            {
                scrollViewer = photosItemsControl.Template.FindName("MainScrollViewer", photosItemsControl) as ScrollViewer;
            }
            double dRight = 0;
            if (scrollViewer != null && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                dRight = SystemParameters.VerticalScrollBarWidth;
            }
            PicInfoBar.Margin = new Thickness(0, 0, dRight, 0);
        }

        #endregion

        #region Sort

        private static readonly string[] s_SortProperties = { "PhotoProperty.FileDate", "PhotoProperty.FileDate", "PhotoProperty.FileName", "PhotoProperty.FileName", "PhotoProperty.FileSize", "PhotoProperty.FileSize" };

        /// <summary>
        /// Fills the sort menu the first time (date, name, size, each up and down, then none) and
        /// enables it only when photos are shown.
        /// </summary>
        private void DoBeforeSortContextMenuOpen()
        {
            ContextMenu menu = MenuBtn_Sort.ContextMenu;
            if (menu.Items.Count == 0)
            {
                for (int i = 0; i <= s_SortProperties.Length; i++)
                {
                    MenuItem item = new MenuItem();
                    item.Tag = i;
                    item.Header = (i < s_SortProperties.Length) ? s_SortProperties[i].Substring(s_SortProperties[i].IndexOf('.') + 1) + ((i % 2 == 0) ? " +" : " -") : "-";
                    item.Click += new RoutedEventHandler(SortMenuItem_Click);
                    menu.Items.Add(item);
                }
            }
            bool bHasPhotos = photosItemsControl.Items.Count > 0;
            foreach (object item in menu.Items)
            {
                (item as MenuItem).IsEnabled = bHasPhotos;
            }
        }

        private void SortMenuItem_Click(object sender, RoutedEventArgs e)
        {
            int index = (int)(sender as MenuItem).Tag;
            ICollectionView view = CollectionViewSource.GetDefaultView(photosItemsControl.ItemsSource);
            if (view == null)
            {
                return;
            }
            view.SortDescriptions.Clear();
            if (index < s_SortProperties.Length)
            {
                view.SortDescriptions.Add(new SortDescription(s_SortProperties[index], (index % 2 == 0) ? ListSortDirection.Ascending : ListSortDirection.Descending));
            }
        }

        #endregion

        #region Start-up

        /// <summary>
        /// After the left side is built: the start-up work (log-in, arguments, update check, scan)
        /// runs on a background thread.
        /// </summary>
        private void AfterInitLeft()
        {
            TreeParallelChange(OptionsManager.LocalShowType);
            SelectLastAlbum();
            Thread thread = new Thread(new ThreadStart(MainWindow_DoAfterInitDataSource));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Selects the album selected when the program last closed.
        /// </summary>
        public void SelectLastAlbum()
        {
            // also called from the folder scan thread
            if (!CheckAccess())
            {
                Dispatcher.BeginInvoke(new ThreadStart(SelectLastAlbum));
                return;
            }
            if (OptionsManager.DefaultSelectAlbum_AlbumType == AlbumType.Local)
            {
                // A folder chosen in the tree is kept by its id, one chosen in the list by its row.
                string folderGuid = OptionsManager.DefaultSelectAlbum_FolderGuid;
                if (!string.IsNullOrEmpty(folderGuid)
                    && GlobalManager.g_LocalFolderManage.SelectedAlbumItem(folderGuid) == (int)ExportResultEnum.SUCCESS)
                {
                    return;
                }
                ListBox listBox = PART_MyAlbumsControl.LocalFolderListBox;
                int index = OptionsManager.DefaultSelectAlbum_Index;
                if (listBox.Items.Count > 0)
                {
                    listBox.SelectedIndex = (index >= 0 && index < listBox.Items.Count) ? index : 0;
                }
            }
            else
            {
                SetDefaultAlbum();
            }
        }

        /// <summary>
        /// Recovers the transfers left unfinished by the last run, once the user is logged in.
        /// </summary>
        public void ProcessRecoverTranJob()
        {
            if (RecoverTranJob.m_IsRecoverTran || !AccountInfo.IsLoginIn())
            {
                return;
            }
            RecoverTranJob recover = new RecoverTranJob();
            if (recover.Init())
            {
                recover.StartTranJob(AccountInfo.m_sFullusername);
            }
        }

        /// <summary>
        /// The welcome screen, shown over the window until its Next button, unless skipped.
        /// </summary>
        private void ShowWelcomeScreen()
        {
            if (OptionsManager.SkipWelcome == SkipWelcome.Skip || m_WelcomeControl != null)
            {
                return;
            }
            m_WelcomeControl = new WelcomeUserControl();
            Grid.SetColumnSpan(m_WelcomeControl, 3);
            Grid.SetRowSpan(m_WelcomeControl, 4);
            LayoutRoot.Children.Add(m_WelcomeControl);
            m_WelcomeControl.NextBtn.Click += new RoutedEventHandler(WelcomeNextBtn_Click);
        }

        private void WelcomeNextBtn_Click(object sender, RoutedEventArgs e)
        {
            if (m_WelcomeControl.SkipWelcomeCheckBox.IsChecked == true)
            {
                OptionsManager.SkipWelcome = SkipWelcome.Skip;
                OptionsManager.SaveOptions();
            }
            LayoutRoot.Children.Remove(m_WelcomeControl);
            m_WelcomeControl = null;
        }

        /// <summary>
        /// On the first start with no folder imported yet, the import of local folders opens.
        /// </summary>
        private void FirstStartOpration()
        {
            if (OptionsManager.InitLoadValue != InitLoadValues.FirstInit)
            {
                return;
            }
            OptionsManager.InitLoadValue = InitLoadValues.NotFirstInit;
            OptionsManager.SaveOptions();
            if (PART_MyAlbumsControl.LocalFolderListBox.Items.Count == 0)
            {
                LocalFolderManage.DoImportLocalFolder();
            }
        }

        #endregion
    }
}
