/*
 * Drives a WPF window that shows the progress of either upload or download transfer jobs. There is
 * one lazily created instance per direction, and each is bound to the matching TranJobsManager,
 * whose job lists and counters the window reads, resets and clears. Setting TranJobIsCompleted
 * switches the layout between the in-progress state (TranslateJobExcuted) and the finished state
 * (TranslateJobCompleted). NetDisconnectErrorProperty lays a network-error panel over the
 * in-progress view. The cancel, retry, close and minimize actions change the manager's
 * NumberTotal, NumberCompleted and NumberFailed and then ask MonitorAnimationManager to hide the
 * window. A per-job context menu offers open, view, browse and delete actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.Windows.Threading;


namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// PrintMonitor.xaml 的交互逻辑
    /// </summary>
    public partial class TranJobsMonitor : Com.Zenvalor.Phoebe.PhoebeGlobalUI.AnimationWindow 
    {
		#region 全局变量区
		/// <summary>
		/// The manager whose TranJobs_UnCompleted and TranJobs_Completed lists and counters this
		/// window reads and resets. SetMonitorType assigns it and also makes it the DataContext of
		/// LayoutRoot.
		/// </summary>
		private TranJobsManager tranJobsManager;
		/// <summary>
		/// Static, so every instance created by _init overwrites it with that window's
		/// "DefaultThumbnail" resource.
		/// </summary>
		public static ImageSource DefaultThumbnail;
		public Point m_ptBeforeMove;
		public double m_dOriginWidth = 0;
		public double m_dOriginHeight = 0;
		/// <summary>
		/// When false, TranslateJobExcuted skips growing the window back to full height.
		/// TranslateJobCompleted and RetryTraningButton_Click set it back to true.
		/// </summary>
		public bool IsShowWindowAnimationCompleted = true;
		public double m_dAnimationWidth = 40;
		public double m_dAnimationHeight = 40;
		public static int s_DecodePixelWidth = 58;

        /// <summary>
        /// The difference between expanded and collapsed height. For example, a designed Height of
        /// 300 gives m_fMaxHeight 300 and m_fMinHeight 276.
        /// </summary>
        private double m_fChangeRange = 24;
        /// <summary>
        /// Backing field for TranJobIsCompleted. The setter also copies it into the manager.
        /// </summary>
        private bool m_bTranJobIsCompleted = false;
        /// <summary>
        /// Backing field for NetDisconnectErrorProperty. NetDisconnectErrorUI reads it to decide
        /// which panels to show.
        /// </summary>
        private bool m_bNetDisconnectError = false;

        /// <summary>
        /// Captured once in _init from the XAML Height, before any height animation runs.
        /// </summary>
        private double m_fMaxHeight;
        private double m_fMinHeight;

        /// <summary>
        /// Set by SetMonitorType. Every upload/download branch in this class tests it.
        /// </summary>
        public TranType m_TranType;
        #endregion
        
        #region 公共属性
        /// <summary>
        /// Assigning here only replaces the field. LayoutRoot.DataContext keeps pointing at
        /// whatever SetMonitorType bound.
        /// </summary>
        public TranJobsManager readonlyTranJobsManager
        {
			get { return tranJobsManager; }
			set { tranJobsManager = value; }
        }

        /// <summary>
        /// Read-only view of the direction chosen at construction.
        /// </summary>
        public TranType TranJobMonitorWindowType
        {
            get
            {
                return m_TranType;
            }
        }

        #endregion 
        #region
		/// <summary>
		/// Restores the auto-close checkbox from the per-direction option. The Checked and
		/// Unchecked handlers are already attached in _init, so a change here writes the same value
		/// straight back to OptionsManager.
		/// </summary>
		private void TranJobsMonitor_Loaded(object sender, RoutedEventArgs e)
		{
			if (CheckBox_IsAutoClose != null)
			{
				if (TranType.Upload == m_TranType)
				{
					CheckBox_IsAutoClose.IsChecked = OptionsManager.TranMonitorOptions_IsAutoClose_Upload;
				}
				else if (TranType.Download == m_TranType)
				{
					CheckBox_IsAutoClose.IsChecked = OptionsManager.TranMonitorOptions_IsAutoClose_Download;
				}
			}
			// Routes the title-bar minimize and close buttons to this window's handlers, which
			// return true after acting.
			m_dMinButtonDelegate = new TitleButtonDelegate(MinButtonClickDelegate);
			m_dCloseButtonDelegate = new TitleButtonDelegate(CloseButtonClickDeletate);
		}

        private void OnWrapPanel(object parentTag, int nIndex, int nFlag)
        {
        }

        /// <summary>
        /// Depth-first search of the visual tree for the first element of type T whose visual
        /// parent is an ItemsPresenter, which is how an ItemsControl hosts its items panel. A child
        /// that is T but not under an ItemsPresenter is searched further rather than returned. The
        /// result is default(T) when nothing matches.
        /// </summary>
        private T FindItemsPanel<T>(Visual visual)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                Visual cv = VisualTreeHelper.GetChild(visual, i) as Visual;
                if (cv != null)
                {
                    // T is unconstrained, so the cast goes through object; a direct cast from
                    // Visual to T would not compile.
                    if (cv is T && VisualTreeHelper.GetParent(cv) is ItemsPresenter)
                    {
                        return (T)(object)cv;
                    }
                    else
                    {
                        // Only a non-null result ends the search; otherwise the loop moves on to
                        // the next sibling.
                        T o = FindItemsPanel<T>(cv);
                        if (o != null)
                        {
                            return (T)(object)o;
                        }
                    }
                }
            }
            // null for reference types, which is how callers learn that no panel was found.
            return default(T);
        }

		/// <summary>
		/// Returns the same field as the readonlyTranJobsManager getter.
		/// </summary>
		public TranJobsManager GetTranJobsManagerDataSource()
		{
			return tranJobsManager;
		}

        #endregion

        #region 构造函数
        //external instance,
		private TranJobsMonitor(TranJobsManager manager, TranType tranType)
		{
			// Must run before _init, because _init reads Resources and the named controls that
			// InitializeComponent creates.
			InitializeComponent();
			_init(manager, tranType);
		}


        #region
        /// <summary>
        /// Volatile so the unlocked first null check in the getters sees a fully published window.
        /// Both getters share syncRoot, so only one window is created at a time.
        /// </summary>
        private static volatile TranJobsMonitor uniqueInstanceUp = null;
        private static volatile TranJobsMonitor uniqueInstanceDown = null;
        private static object syncRoot = new object();
        public static TranJobsMonitor UniqueInstanceUp
        {
            get
            {
                // Double-checked locking: the outer check avoids taking the lock once the window
                // exists, and the inner check stops a second thread that waited on the lock from
                // building another window.
                if (uniqueInstanceUp == null)
                {
                    lock (syncRoot)
                    {
                        if (uniqueInstanceUp == null)
                        {
                            // The upload window is always paired with the upload manager and
                            // TranType.Upload.
                            uniqueInstanceUp = new TranJobsMonitor(TranJobsManager.UniqueInstanceUp, TranType.Upload);
                        }
                    }
                }

                return uniqueInstanceUp;
            }
        }
        public static TranJobsMonitor UniqueInstanceDown
        {
            get
            {
                if (uniqueInstanceDown == null)
                {
                    lock (syncRoot)
                    {
                        if (uniqueInstanceDown == null)
                        {
                            // The download window is always paired with the download manager and
                            // TranType.Download.
                            uniqueInstanceDown = new TranJobsMonitor(TranJobsManager.UniqueInstanceDown, TranType.Download);
                        }
                    }
                }

                return uniqueInstanceDown;
            }
        }
        #endregion

        /// <summary>
        /// One-time setup called only from the constructor. It records the height limits, binds the
        /// manager, sets the animation centre, hooks events and starts in the in-progress button
        /// layout.
        /// </summary>
        private void _init(TranJobsManager manager, TranType tranType)
        {
            DefaultThumbnail = (ImageSource)this.Resources["DefaultThumbnail"];
            // Read before SetMonitorType or any animation changes Height. Later reads of Height
            // can return an animated value held by BeginAnimation.
            m_fMaxHeight = this.Height;
            m_fMinHeight = this.Height - m_fChangeRange;
            SetMonitorType(manager,tranType);
            // Half the designed size, so scale animations in AnimationWindow pivot on the window's
            // middle.
            CenterX = Width / 2;
            CenterY = Height / 2;

            // Checkbox handlers are attached here, before Loaded assigns IsChecked, so that
            // assignment also triggers them.
            Loaded += new RoutedEventHandler(TranJobsMonitor_Loaded);
            CheckBox_IsAutoClose.Checked += CheckBox_IsAutoClose_Checked;
            CheckBox_IsAutoClose.Unchecked += CheckBox_IsAutoClose_Unchecked;

            MinButtonVisibility = System.Windows.Visibility.Visible;
            MinButtonToolTip = PhoebeGlobalUtil.GetStringByID("SID_Public_Min");
            // Starts with Cancel shown and the completed button hidden, matching the state
            // TranslateJobExcuted produces.
            TranJobCompltedButton.Visibility = Visibility.Collapsed;
            CancelTraningButton.Visibility = Visibility.Visible;
            
        }
        #endregion


		/// <summary>
		/// Chooses the localized title, cancel-button text and completion tip for the direction. A
		/// TranType other than Upload or Download leaves those texts unchanged but still binds the
		/// manager.
		/// </summary>
		private void SetMonitorType(TranJobsManager manager, TranType tranType)
		{
			m_TranType = tranType;
            //将全局的管理变量Mgr更新为实际管理对象（对于下载是局部管理对象）
			tranJobsManager = manager;
			if (TranType.Download == tranType)
			{
				this.Title = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_Tile_Download");
				this.CancelTraningButton.Content = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_CancelDownload"); ;

                this.CompletedTipTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_DownloadPhotoCompleted");
			}
			else if (TranType.Upload == tranType)
			{
				this.Title = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_Tile_Upload"); ;
				this.CancelTraningButton.Content = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_CancelUpload"); ;
				this.CompletedTipTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadPhotoCompleted");
			}

			// The XAML bindings under LayoutRoot read the job lists and counters from this
			// manager.
			LayoutRoot.DataContext = manager;
		}

		/// <summary>
		/// Runs when the hide animation finishes. It collapses the window and then runs a
		/// zero-length 0→1 animation on Opacity and ScaleTimes. That animation holds both at 1, so
		/// the next show starts from full values instead of from where the hide left them.
		/// </summary>
		protected override void WindowLeftAnimation_Completed(object sender, EventArgs e)
		{
			DoubleAnimation downAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0)));
			Visibility = System.Windows.Visibility.Collapsed;
			this.BeginAnimation(UIElement.OpacityProperty, downAnimation);
			this.BeginAnimation(AnimationWindow.ScaleTimesProperty, downAnimation);
		}


        #region public method and property
        /// <summary>
        /// 转下载任务执行
        /// </summary>
        private void TranslateJobExcuted()
        {
            // Puts the window into the in-progress layout. For uploads, when every job has failed
            // with a global error the call returns at once and leaves the completed layout in
            // place.
            if (TranType.Upload == m_TranType &&  UploadErrorProcess.IsAllTranJobGlobalError)
            {
                return;
            }
            //If IsAllTranJobGlobalError is true---all uploadjob failed, don't judge the status of transjob 

            CancelTraningButton.Visibility = Visibility.Visible;
            TranJobCompltedButton.Visibility = Visibility.Collapsed;
            RetryTraningButton.Visibility = Visibility.Collapsed;
            TranslatingStackPanel.Visibility = Visibility.Visible;
            TranJobsProgressBar.Visibility = Visibility.Visible;
            TranslateCompletedStackPanel.Visibility = System.Windows.Visibility.Collapsed;
            Part_FailedCompletedStackPanel.Visibility = Visibility.Collapsed;
            CheckBox_IsAutoClose.Visibility = System.Windows.Visibility.Visible;
           
            // Shows the first tab while nothing has completed yet.
            if (tranJobsManager.TranJobs_Completed.Count == 0)
            {
                TabControl_JobList.SelectedIndex = 0;
            }

            // Applied after the panels above are made visible, so an active network error can hide
            // the progress bar, the in-progress panel and the checkbox again.
            NetDisconnectErrorUI();

            // Grows the window back to m_fMaxHeight over 0.2 s only if it was collapsed, for
            // example from 276 back to 300.
            if (IsShowWindowAnimationCompleted)
            {
                if (this.Height < m_fMaxHeight)
                {
                    DoubleAnimation da = new DoubleAnimation(m_fMaxHeight, new Duration(TimeSpan.FromSeconds(0.2)));
                    this.BeginAnimation(HeightProperty, da);
                }
            }
        }
        /// <summary>
        /// 转下载任务完成
        /// </summary>
        private void TranslateJobCompleted()
        {
            // Puts the window into the finished layout. It picks one of three outcomes from
            // NumberFailed and ProcessFailedCompleted, clears retry flags and shrinks the window.
            IsShowWindowAnimationCompleted = true;

            CancelTraningButton.Visibility = Visibility.Collapsed;
            TranJobCompltedButton.Visibility = Visibility.Visible;
            TranJobCompltedButton.IsDefault = true;
            TranslatingStackPanel.Visibility = Visibility.Collapsed;
            TranslateCompletedStackPanel.Visibility = Visibility.Visible;
            Part_FailedCompletedStackPanel.Visibility = Visibility.Collapsed;

            // Moves to the second tab once no job is left in the uncompleted list.
            if (tranJobsManager.TranJobs_UnCompleted.Count == 0)
            {
                TabControl_JobList.SelectedIndex = 1;
            }

            // No failures gives the success counts with a close button. Failures where
            // ProcessFailedCompleted is true give the partial-failure panel with only a close
            // button. Any other failures give the failure counts and a retry button.
            if (tranJobsManager.NumberFailed == 0)
            {
                CompletedUINotFailed();
            }
            else
            {
                if (ProcessFailedCompleted())
                {
                    TranJobCompltedButton.Content = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_CloseButton"); ;
                    TranJobCompltedButton.Visibility = Visibility.Visible;
                    RetryTraningButton.Visibility = Visibility.Collapsed;
                    TranslateCompletedStackPanel.Visibility = Visibility.Collapsed;
                    TranslatingStackPanel.Visibility = Visibility.Collapsed;
                    CancelTraningButton.Visibility = Visibility.Collapsed;
                    Part_FailedCompletedStackPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    CompletedUIFailed();
                }	
            }



            // Done after the branch above, so the progress bar and the network-error panel end
            // hidden whichever outcome was chosen.
            TranJobsProgressBar.Visibility = Visibility.Collapsed;
            CheckBox_IsAutoClose.Visibility = System.Windows.Visibility.Visible;
            NetErrorAndRetryStackPanel.Visibility = Visibility.Collapsed;

            // Clears the retry mark on every job still in the uncompleted list. Index order does
            // not matter here because nothing is removed.
            for (int index = tranJobsManager.TranJobs_UnCompleted.Count - 1; index >= 0; index--)
            {
                tranJobsManager.TranJobs_UnCompleted[index].IsRetryProperty = false;
            }

            // Shrinks to m_fMinHeight over 0.2 s if the window is taller, for example 300 to 276.
            if (this.Height > m_fMinHeight)
            {
                DoubleAnimation da = new DoubleAnimation(m_fMinHeight, new Duration(TimeSpan.FromSeconds(0.2)));
                this.BeginAnimation(HeightProperty, da);
            }
        }

        /// <summary>
        /// Success layout: close label, success counts visible, failure counts hidden.
        /// RetryUploadTranJob also uses it when every retried job fails the file checks.
        /// </summary>
        private void CompletedUINotFailed()
        {
            TranJobCompltedButton.Content = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_CloseButton"); 
            RetryTraningButton.Visibility = Visibility.Collapsed;

            SuccessTextBlock.Visibility = Visibility.Visible;
            SuccessNumberTextBlock.Visibility = Visibility.Visible;
            FailedTextBlock.Visibility = Visibility.Collapsed;
            FailedNumberTextBlock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Failure layout: enables the retry button with direction-specific text and swaps the
        /// success counts for the failure counts.
        /// </summary>
        private void CompletedUIFailed()
        {
            TranJobCompltedButton.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Close"); 
            RetryTraningButton.Visibility = Visibility.Visible;
            RetryTraningButton.IsEnabled = true;
            if (this.m_TranType == TranType.Download)
            {
                RetryTraningButton.Content = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_RetryDownload"); 
            }
            else
            {
                RetryTraningButton.Content = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_RetryUpload"); 
            }

            SuccessTextBlock.Visibility = Visibility.Collapsed;
            SuccessNumberTextBlock.Visibility = Visibility.Collapsed;
            FailedTextBlock.Visibility = Visibility.Visible;
            FailedNumberTextBlock.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 获取TranJobMonitor窗口是否数据转移已完成的属性
        /// </summary>
        public bool TranJobIsCompleted
        {
            // Returns the local flag, not the manager's copy.
            get
            {
                return m_bTranJobIsCompleted;
            }

            // Setting the flag always re-runs the matching layout, even when the value is
            // unchanged. RetryDownloadTranJob and RetryUploadTranJob set false once per job, for
            // example.
            set
            {
                m_bTranJobIsCompleted = value;
                // Kept in step with the manager so that code holding only the manager sees the
                // same state.
                tranJobsManager.TranJobIsCompleted = value;
                if (m_bTranJobIsCompleted == false)
                {
                    TranslateJobExcuted();
                }
                else
                {
                    TranslateJobCompleted();
                }
            }
        }

        /// <summary>
        /// Setting this value always redraws through NetDisconnectErrorUI.
        /// </summary>
        public bool NetDisconnectErrorProperty
        {
            get
            {
                return m_bNetDisconnectError;
            }

            set
            {
                m_bNetDisconnectError = value;
                NetDisconnectErrorUI();
            }
        }

        /// <summary>
        /// Shows or hides the network-error panel. While jobs are running, an error shows a red
        /// message, enables the immediate-retry button and hides the progress pieces. A true error
        /// after completion changes nothing. The false branch restores the progress bar, the
        /// in-progress panel and the checkbox whatever the completion state.
        /// </summary>
        public void NetDisconnectErrorUI()
        {
            if (m_bNetDisconnectError)
            {
                if (TranJobIsCompleted)
                {
                    return;
                }
                NetErrorAndRetryStackPanel.Visibility = Visibility.Visible;
                NetErrorDescriptionTextBlock.Visibility = Visibility.Visible;
                ImmediateRetryButton.IsEnabled = true;
                SolidColorBrush bg = new SolidColorBrush();
                // Opaque red, marking the failure. ImmediateRetryButton_Click switches the same
                // text to grey.
                bg.Color = Color.FromArgb(0xFF, 0xFF, 0x00, 0x00);
                NetErrorDescriptionTextBlock.Foreground = bg;
                NetErrorDescriptionTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_NetErrorDescriptionTextBlock_Descript"); 
                RetryDescriptionTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_RetryDescriptionTextBlock_Descript"); 
                RetryDescriptionTextBlock.Visibility = Visibility.Visible;

                TranJobsProgressBar.Visibility = Visibility.Collapsed;
                TranslatingStackPanel.Visibility = Visibility.Collapsed;
                CheckBox_IsAutoClose.Visibility = Visibility.Collapsed;

                if (TranType.Upload == m_TranType)
                {
                    return;
                }
            }
            else
            {
                // The false branch does not check TranJobIsCompleted before showing these.
                NetErrorAndRetryStackPanel.Visibility = Visibility.Collapsed;
                TranJobsProgressBar.Visibility = Visibility.Visible;
                TranslatingStackPanel.Visibility = Visibility.Visible;
                CheckBox_IsAutoClose.Visibility = Visibility.Visible;

            }
        }
        #endregion

        #region 页面上的控件的响应函数
        /// <summary>
        /// Replaces the error text with a grey retry message and disables the button until
        /// NetDisconnectErrorUI re-enables it on the next error. It then calls Set on
        /// NetControlCallback.m_clThreadSleep, the same handle the cancel paths signal before
        /// cancelling.
        /// </summary>
        private void ImmediateRetryButton_Click(object sender, RoutedEventArgs e)
        {
            SolidColorBrush bg = new SolidColorBrush();
            bg.Color = Color.FromArgb(0xFF, 0x44, 0x44, 0x44);
            NetErrorDescriptionTextBlock.Foreground = bg;
            NetErrorDescriptionTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_RetryNetConnect"); 
            NetErrorDescriptionTextBlock.Visibility = Visibility.Visible;
            RetryDescriptionTextBlock.Visibility = Visibility.Hidden;
            ImmediateRetryButton.IsEnabled = false;

            ThreadsManager.NetControlCallback.m_clThreadSleep.Set();
        }

        /// <summary>
        /// Stores the unchecked state in the per-direction option. Comparing with true maps a null
        /// (indeterminate) IsChecked to false.
        /// </summary>
        private void CheckBox_IsAutoClose_Unchecked(object sender, RoutedEventArgs e)
        {
            if (TranType.Upload == m_TranType)
            {
                OptionsManager.TranMonitorOptions_IsAutoClose_Upload = CheckBox_IsAutoClose.IsChecked == true;
            }
            else if (TranType.Download == m_TranType)
            {
                OptionsManager.TranMonitorOptions_IsAutoClose_Download = CheckBox_IsAutoClose.IsChecked == true;
            }
        }

        /// <summary>
        /// Same body as the Unchecked handler, so either event stores the checkbox's current value.
        /// </summary>
        private void CheckBox_IsAutoClose_Checked(object sender, RoutedEventArgs e)
        {
            if (TranType.Upload == m_TranType)
            {
                OptionsManager.TranMonitorOptions_IsAutoClose_Upload = CheckBox_IsAutoClose.IsChecked == true;
            }
            else if (TranType.Download == m_TranType)
            {
                OptionsManager.TranMonitorOptions_IsAutoClose_Download = CheckBox_IsAutoClose.IsChecked == true;
            }
        }
        #endregion

        #region 页面上的控件的响应函数
        /// <summary>
        /// Finished-state button. For uploads it clears the global-error flag and sends the
        /// print-completion notice, resets the manager if every job is accounted for, drops album
        /// sync entries and hides the window.
        /// </summary>
        private void TranJobCompltedButton_Click(object sender, RoutedEventArgs e)
        {
            #region Upload

            if (TranType.Upload == m_TranType)
            {
                UploadErrorProcess.IsAllTranJobGlobalError = false;

                //Even if there are no failures jobs. It is necessary to notify the print task
                //has been completed, that there are errors, so as to SDK release resources.
                NetAlbumUploadPhotoBaseHelper.NotifyPrintTaskCompletedHasError();
            }

            #endregion

            // Resets only when every job is accounted for. For example, Total 10 with 7 completed
            // and 3 failed clears both lists, while 7 + 2 keeps them.
            if (tranJobsManager.NumberTotal == tranJobsManager.NumberCompleted + tranJobsManager.NumberFailed)
            {                
                tranJobsManager.TranJobs_UnCompleted.Clear();
                tranJobsManager.TranJobs_Completed.Clear();
                tranJobsManager.NumberTotal = 0;
                tranJobsManager.NumberFailed = 0;
                tranJobsManager.NumberCompleted = 0;
            }
            // Runs whether or not the lists were reset.
            AlbumsSynHelper.RemoveAll();
            MonitorAnimationManager.UniqueInstance.HideTranJobsWindows(this, TranMonitorAnimationOperation.CompletedOperation);
        }

        //关闭框框
        private void closeJobButton_Click(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree from the clicked close button to the ListBoxItem that holds
            // it, whose Content is the job.
            DependencyObject d = VisualTreeHelper.GetParent(sender as DependencyObject);
            while(d!=null)
            {
                if(d is ListBoxItem)
                {
                    ListBoxItem item = (d as ListBoxItem);
                    TranJob tranJob = item.Content as TranJob;
                    // Failed jobs are only taken off the list, plus print handling for uploads.
                    // Successful jobs go through DeleteTranJob, which cancels the transfer first.
                    if (tranJob.IsSuccessProperty == false)
                    {
                        tranJobsManager.RemoveFailedJob(tranJob);
                        if (TranType.Upload == m_TranType)
                        {
                            //上传特别处理
                            DeletePrintUploadFailedTranJob(tranJob);
                        }
                    }
                    else
                    {
                        DeleteTranJob(tranJob);
                    }
                    
                    // Removing the last uncompleted job switches the window to the finished
                    // layout.
                    if(tranJobsManager.TranJobs_UnCompleted.Count == 0)
                        this.TranJobIsCompleted = true;
                    break;
                    
                }
                d = VisualTreeHelper.GetParent(d);
            }
        }

        /// <summary>
        /// Cancels one job and, only if the cancel succeeds, removes it from the direction's
        /// manager and from the recovery store. Upload print jobs (IsPrintProperty 1) first ask for
        /// confirmation, and a declined dialog leaves the job untouched. A null job does nothing.
        /// </summary>
        private void DeleteTranJob(TranJob tranJob)
        {
            if (tranJob == null)
            {
                return;
            }
            bool isCanceled = false;
            if (m_TranType == TranType.Download)
            {
                // For downloads the second argument is false; for uploads it is true.
                isCanceled = ThreadsManager.ThreadsManager.CancleSingleTask(tranJob.GuidProperty, false);
            }
            else
            {
                if (tranJob.IsPrintProperty == 1)
                {
                    MsgBoxWindow msg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_PrintProject_TranMonitorWindow_DeletePhotoTitle"), 
                        PhoebeGlobalUtil.GetStringByID("SID_PrintProject_TranMonitorWindow_DeletePhotoTip"), "","", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    msg.Owner = System.Windows.Application.Current.MainWindow;
                    msg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    if (msg.ShowMsgBox(true) != true)
                        return;
                }
                isCanceled = ThreadsManager.ThreadsManager.CancleSingleTask(tranJob.GuidProperty, true);
            }
                
            // A false result from CancleSingleTask leaves the job in the list and its recovery
            // record in place.
            if (isCanceled)
            {
                if (tranJob.IsPrintProperty == 1)
                {
                    TaskManager.UniqueInstance.DeleteUploadPhoto(tranJob.FilePathProperty);
                }

                if (m_TranType == TranType.Download)
                {
                    TranJobsManager.UniqueInstanceDown.RemoveJob(tranJob);
                }
                else
                {
                    NetAlbumUploadPhotoBaseHelper.ProcessPrintTranJob(tranJob as UploadTranJob);
                    TranJobsManager.UniqueInstanceUp.RemoveJob(tranJob);
                }

                // Recovery records are keyed by the job's GUID in string form.
                FManager.FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(tranJob.GuidProperty.ToString());
            }
			
        }

        //This function is to handle the failed print uploadjob.
        public void DeletePrintUploadFailedTranJob(TranJob tranJob)
        {
            // Only upload jobs whose operation type is PrintUpload get print handling; any other
            // job returns without change.
            UploadTranJob uploadTranJob = tranJob as UploadTranJob;
            if (uploadTranJob == null)
            {
                return;
            }

            if (uploadTranJob.m_UploadTranDataInfo.UploadOperationTypeProperty == UploadOperationType.PrintUpload)
            {
                NetAlbumUploadPhotoBaseHelper.ProcessPrintTranJob(uploadTranJob);
            }
        }

        /// <summary>
        /// After cancelling, brings the main window forward and resets its cursor. Failures there,
        /// for example when no main window exists, are swallowed.
        /// </summary>
        private void CancelTraningButton_Click(object sender, RoutedEventArgs e)
        {
            CancelNotTransJob();


            try
            {
                Application.Current.MainWindow.Activate();
                Application.Current.MainWindow.Cursor = Cursors.Arrow;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Cancels the remaining jobs of this direction. With nothing uncompleted it only zeroes
        /// the counters and hides the window. Otherwise it asks for confirmation unless the network
        /// is down, because a disconnected session cancels without asking. Declining the dialog
        /// returns with nothing changed.
        /// </summary>
        private void CancelNotTransJob()
        {
            if (tranJobsManager.TranJobs_UnCompleted.Count == 0)
            {
                tranJobsManager.NumberTotal = 0;
                tranJobsManager.NumberCompleted = 0;
                tranJobsManager.NumberFailed = 0;
                MonitorAnimationManager.UniqueInstance.HideMonitorWindowForCancel(this);

                if (m_TranType == TranType.Upload)
                {
                    UploadErrorProcess.IsAllTranJobGlobalError = false;
                }
                return;
            }

            if (TranType.Download == m_TranType)
            {
                if (NetDisconnectErrorProperty == false)
                {
                    MsgBoxWindow msg = new MsgBoxWindow("",
                        PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_StopDownloadConfirm_Caption"),
                        PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_StopDownloadConfirm_Descript"),
                        "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    msg.Owner = System.Windows.Application.Current.MainWindow;
                    msg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    if (msg.ShowMsgBox(true) != true)
                        return;

                    // Re-checks after the modal dialog, because the jobs may have finished while
                    // it was open; in that case only the counters are reset and the window hidden.
                    if (ProcessCancelTranJobAfterJobCompleted())
                    {
                        return;
                    }
                }
                ProcessCancelDownloadTranJob();
            }
            else
            {
                if (NetDisconnectErrorProperty == false)
                {
                    MsgBoxWindow msg = new MsgBoxWindow("",
                        PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_StopUploadConfirm_Caption"),
                        PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_StopUploadConfirm_Descript"),
                        "",
                        "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    msg.Owner = System.Windows.Application.Current.MainWindow;
                    msg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    if (msg.ShowMsgBox(true) != true)
                        return;

                    // The user's space is refreshed on both upload exits, whether jobs remained or
                    // finished during the dialog.
                    if (ProcessCancelTranJobAfterJobCompleted())
                    {
                        NetAlbumNormalHelper.UniqueInstance.GetUserSpace();
                        return;
                    }
                }
                ProcessCancelUploadTranJob();

                NetAlbumNormalHelper.UniqueInstance.GetUserSpace();
            }
        }

        /// <summary>
        /// Stops every download. Both helper flags are set first so running jobs and download
        /// threads stop taking work. When the network is down, retries are switched off and the
        /// sleeping thread is woken before the cancel, and the number of jobs counted as cancelled
        /// is stored. Recovery records for all uncompleted jobs are deleted, the list and counters
        /// cleared and the window hidden. TranJobs_Completed is left untouched.
        /// </summary>
        public void ProcessCancelDownloadTranJob()
        {
            //When cancel download, if the job is downloading, or the download threads are running,
            //then the task should not be downloaded. The two bool coexist.
            NetAlbumDownloadHelper.IsStopAllDownloadTranJob = true;
            NetAlbumDownloadHelper.IsDownloadJobsCancelled = true;

            if(NetDisconnectErrorProperty)
            {
                NetControlCallback.DownloadTry = false;
                NetControlCallback.m_clThreadSleep.Set();
                
                // iTotalCancelTrans = uncompleted − NumberFailed − the count returned by
                // CancleAllTasks. For example, 12 uncompleted, 2 failed and 3 returned gives 7.
                int failed =ThreadsManager.ThreadsManager.CancleAllTasks(NetLink.TransType.Download);
                DownloadErrorProcess.iTotalCancelTrans = TranJobsManager.UniqueInstanceDown.TranJobs_UnCompleted.Count - (int)TranJobsManager.UniqueInstanceDown.NumberFailed - failed;
            }
            else
            {
                ThreadsManager.ThreadsManager.CancleAllTasks(NetLink.TransType.Download);
            }
            
            
            //Clear recover files
            for (int index = TranJobsManager.UniqueInstanceDown.TranJobs_UnCompleted.Count - 1; index >= 0; index--)
            {
                // Reads the list before the Clear below, so each GUID is still available.
                FManager.FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(TranJobsManager.UniqueInstanceDown.TranJobs_UnCompleted[index].GuidProperty.ToString());
            }
            AlbumsSynHelper.RemoveAll();
            TranJobsManager.UniqueInstanceDown.TranJobs_UnCompleted.Clear();
            TranJobsManager.UniqueInstanceDown.NumberTotal = 0;
            TranJobsManager.UniqueInstanceDown.NumberCompleted = 0;
            TranJobsManager.UniqueInstanceDown.NumberFailed = 0;

            MonitorAnimationManager.UniqueInstance.HideMonitorWindowForCancel(this);
        }

        /// <summary>
        /// Upload counterpart of ProcessCancelDownloadTranJob. In addition it clears the
        /// global-error flag, stops the upload thread manager and reports each unfinished print
        /// operation as not completed before the transfer data and lists are cleared.
        /// </summary>
        public void ProcessCancelUploadTranJob()
        {
            UploadErrorProcess.IsAllTranJobGlobalError = false;

            NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob = true;
            NetAlbumUploadPhotoBaseHelper.IsUploadJobsCancelled = true;

            int failed;

            //When cancle all TranJobs,set some value.
            if (NetDisconnectErrorProperty)
            {
                NetControlCallback.UploadTry = false;
                NetControlCallback.m_clThreadSleep.Set();

                
                failed = ThreadsManager.ThreadsManager.CancleAllTasks(NetLink.TransType.Upload);
                // For example, 12 uncompleted, 2 failed and 3 returned by CancleAllTasks gives
                // iTotalCancelTrans 7.
                UploadErrorProcess.iTotalCancelTrans = TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Count - (int)TranJobsManager.UniqueInstanceUp.NumberFailed - failed;
            }
            else
            {
                ThreadsManager.ThreadsManager.CancleAllTasks(NetLink.TransType.Upload);
            }

            // Called after the tasks are cancelled and before the list is walked.
            UploadPhotoThreadManager.StopAllThread();

            UploadTranJob uploadTranjob = null;
            //Clear recover files
            for (int index = TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Count - 1; index >= 0; index--)
            {
                
                FManager.FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted[index].GuidProperty.ToString());

                uploadTranjob = TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted[index] as UploadTranJob;
                // Only PrintUpload jobs need the print callback. Other jobs just lose their
                // recovery record.
                if (uploadTranjob != null && uploadTranjob.m_UploadTranDataInfo.UploadOperationTypeProperty == UploadOperationType.PrintUpload)
                {
                    OperationTranDataManager operationTranDataManager = GlobalTranDataManager.UniqueInstance.Find(uploadTranjob.m_UploadTranDataInfo.OperationGuidProperty);
                    if (operationTranDataManager == null)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("Not Found Print OperationTranDataManager in completed", true);
                        return;
                    }                    

                    // NotifyPrint marks the operation as reported, so an operation shared by
                    // several jobs sends the false result only once.
                    if (!operationTranDataManager.NotifyPrint)
                    {
                        CommunicationAccessPhoebe.m_UploadPrintTaskCompletedDelegate.Invoke(new UploadPrintTaskDoneArgs( operationTranDataManager.GuidProperty.ToString(), false));
                        operationTranDataManager.NotifyPrint = true;
                    }
                }
            }
            // Runs after the loop, because the loop still looks up operations in
            // GlobalTranDataManager.
            GlobalTranDataManager.UniqueInstance.RemoveAll();

            AlbumsSynHelper.RemoveAll();

            TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Clear();
            TranJobsManager.UniqueInstanceUp.NumberTotal = 0;
            TranJobsManager.UniqueInstanceUp.NumberCompleted = 0;
            TranJobsManager.UniqueInstanceUp.NumberFailed = 0;

            MonitorAnimationManager.UniqueInstance.HideMonitorWindowForCancel(this);
        }

        /// <summary>
        /// Returns true and hides the window with zeroed counters when nothing is left uncompleted.
        /// Callers then skip the full cancel.
        /// </summary>
        private bool ProcessCancelTranJobAfterJobCompleted()
        {
            if (tranJobsManager.TranJobs_UnCompleted.Count == 0)
            {
                MonitorAnimationManager.UniqueInstance.HideMonitorWindowForCancel(this);
                tranJobsManager.NumberCompleted = 0;
                tranJobsManager.NumberFailed = 0;
                tranJobsManager.NumberTotal = 0;
               
                return true;
            }

            return false;
        }


        /// <summary>
        /// Adjusts the job's context menu before it opens. The job comes from the ListViewItem that
        /// is the grid's direct visual parent, and menu items are addressed by TranJobMenuItems
        /// indexes. Delete is enabled only before any progress. Browser and file actions depend on
        /// direction, progress and PhotoID.
        /// </summary>
        private void TranJob_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ListViewItem item = VisualTreeHelper.GetParent(sender as DependencyObject) as ListViewItem;
            if (item == null)
            {
                return;
            }
            TranJob tranJob = item.Content as TranJob;
            if (tranJob == null)
            {
                return;
            }

            ContextMenu menu = (sender as Grid).ContextMenu;

            if (menu == null)
            {
                return;
            }

            // TranJobMenuItems follows the order of the ContextMenu resource's items.
            if (tranJob.Progress > 0)
            {
                (menu.Items[(int)TranJobMenuItems.Delete] as MenuItem).IsEnabled = false;
            }
            else
            {
                (menu.Items[(int)TranJobMenuItems.Delete] as MenuItem).IsEnabled = true;
            }

            if (tranJob is UploadTranJob)
            {
                // Upload jobs show the browser item only at 100 % progress and enable it only with
                // a non-zero PhotoID.
                if (tranJob.Progress >= 100)
                {
                    (menu.Items[(int)TranJobMenuItems.OpenInWebBrowser] as MenuItem).Visibility = Visibility.Visible;
                }
                else
                {
                    (menu.Items[(int)TranJobMenuItems.OpenInWebBrowser] as MenuItem).Visibility = Visibility.Collapsed;
                }

                if ((tranJob as UploadTranJob).m_UploadTranDataInfo.PhotoIDProperty == 0)
                {
                    (menu.Items[(int)TranJobMenuItems.OpenInWebBrowser] as MenuItem).IsEnabled = false;
                }
                else
                {
                    (menu.Items[(int)TranJobMenuItems.OpenInWebBrowser] as MenuItem).IsEnabled = true;
                }
            }

            else if (tranJob is DownloadTranJob)
            {
                // Download jobs always show and enable the browser item. The file-related items
                // appear only at 100 %.
                if (tranJob.Progress >= 100)
                {
                    (menu.Items[(int)TranJobMenuItems.OpenInWebBrowser] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)TranJobMenuItems.OpenInWebBrowser] as MenuItem).IsEnabled = true;

                    (menu.Items[(int)TranJobMenuItems.ViewPhoto] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)TranJobMenuItems.Separator] as Separator).Visibility = Visibility.Visible;
                    (menu.Items[(int)TranJobMenuItems.OpenBy] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)TranJobMenuItems.OpenInExplorer] as MenuItem).Visibility = Visibility.Visible;
                }
                else
                {
                    (menu.Items[(int)TranJobMenuItems.OpenInWebBrowser] as MenuItem).Visibility = Visibility.Visible;
                    (menu.Items[(int)TranJobMenuItems.OpenInWebBrowser] as MenuItem).IsEnabled = true;
                    (menu.Items[(int)TranJobMenuItems.ViewPhoto] as MenuItem).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)TranJobMenuItems.Separator] as Separator).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)TranJobMenuItems.OpenBy] as MenuItem).Visibility = Visibility.Collapsed;
                    (menu.Items[(int)TranJobMenuItems.OpenInExplorer] as MenuItem).Visibility = Visibility.Collapsed;
                }
            }
            (menu.Items[(int)TranJobMenuItems.ViewPhoto] as MenuItem).Visibility = Visibility.Collapsed;

            // The open-with submenu is rebuilt every time the menu opens, from the current file's
            // extension.
            OpenWithByUpdate(menu.Items[(int)TranJobMenuItems.OpenBy] as MenuItem, tranJob);
        }

        /// <summary>
        /// Fills the submenu with applications registered for the file's extension. The submenu
        /// stays empty when the path gives no extension or GetExtension throws. Only entries with
        /// both a tag and a path are added, each with a 16×16 icon when one exists and with its
        /// OpenFileMenuItem in Tag for OpenWithProg.
        /// </summary>
        private void OpenWithByUpdate(MenuItem openWithList, TranJob tranJob)
        {
            
            openWithList.Items.Clear();
            string suffix = string.Empty;
            try
            {
                suffix = System.IO.Path.GetExtension(tranJob.FilePathProperty);
            }
            catch (Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog("TranJobMonitor OpenWithByUpdate" + e.Message, true);
                return;
            }
            if (string.IsNullOrEmpty(suffix))
                return;

            List<OpenFileMenuItem> appList = PhoebeGlobalUtil.GetAppList(suffix, true);

            try
            {
                for (int i = 0; i < appList.Count; i++)
                {
                    if (string.IsNullOrEmpty(appList[i].fileOpenTag) == false && string.IsNullOrEmpty(appList[i].fileOpenPath) == false)
                    {
                        MenuItem menuTem = new MenuItem();
                        menuTem.Header = appList[i].fileOpenTag;
                        menuTem.Tag = appList[i];
                        if (appList[i].fileIcon != null)
                        {
                            Image img = new Image();
                            img.Height = img.Width = 16;
                            // Converts the icon to a bitmap so WPF can display it as an Image
                            // source.
                            img.Source = (ImageSource)PhoebeGlobalUtil.ConvertBitmapToBitmapSource(appList[i].fileIcon.ToBitmap());
                            menuTem.Icon = img;
                        }

                        menuTem.Click += new RoutedEventHandler(OpenWithProg);
                        openWithList.Items.Add(menuTem);
                    }
                }
            }
            catch (Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog("Failed to update OpenWithList: " + e.Message, true);
            }
        }

		/// <summary>
		/// Finds the job by climbing from the clicked entry to the parent MenuItem, then the
		/// ContextMenu, then its PlacementTarget grid, then that grid's ListViewItem. Nothing
		/// happens if the file no longer exists or Tag holds no OpenFileMenuItem.
		/// </summary>
		private void OpenWithProg(object sender, RoutedEventArgs e)
		{
			MenuItem item = sender as MenuItem;
			Grid grid = (((((item).Parent) as MenuItem).Parent) as ContextMenu).PlacementTarget as Grid;
			ListViewItem listViewItem = VisualTreeHelper.GetParent(grid) as ListViewItem;
			TranJob selectedTranJob = listViewItem.Content as TranJob;

			if (selectedTranJob == null)
			{
				PhoebeGlobalTrace.WriteMsgLog("OpenWithProg tranJob is null", true);
				return;
			}
			OpenFileMenuItem openWithItem = item.Tag as OpenFileMenuItem;
			if (System.IO.File.Exists(selectedTranJob.FilePathProperty) && null != openWithItem)
			{
				// Case-insensitive match on the executable name, so "PhoebeView.exe" also opens
				// the file in the built-in viewer instead of through the app delegate.
				if (openWithItem.fileOpenName.ToLower() == "phoebeview.exe")
				{
					ViewPhotosByPhoebeView(selectedTranJob);
				}
				else
				{
					CommunicationAccessPhoebe.m_OpenFileWithAppDelegate(new OpenFileWithAppArgs(openWithItem.fileOpenName, selectedTranJob.FilePathProperty, openWithItem.fileOpenPath));
				}
			}
		}

        /// <summary>
        /// Same lookup as OpenWithProg but one Parent step shorter, because View Photo sits
        /// directly in the ContextMenu.
        /// </summary>
        private void TranJobMenuItems_ViewPhoto_Click(object sender, RoutedEventArgs e)
        {
            Grid grid = (((sender as MenuItem).Parent) as ContextMenu).PlacementTarget as Grid;
            ListViewItem item = VisualTreeHelper.GetParent(grid) as ListViewItem;
            TranJob selectedTranJob = item.Content as TranJob;

            if (selectedTranJob == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("ViewPhoto tranJob is null", true);
                return;
            }

            ViewPhotosByPhoebeView(selectedTranJob);

        }

        /// <summary>
        /// For uploads the file's folder is turned into a standard path and looked up by GUID, and
        /// the call logs and stops if either step gives an empty string. For downloads the viewer
        /// opens only if the file exists.
        /// </summary>
        private void ViewPhotosByPhoebeView(TranJob tranJob)
        {
            if (TranType.Upload == m_TranType)
            {
                string folderPath = PhoebeGlobalUtil.GetStandardDirPath(System.IO.Path.GetDirectoryName(tranJob.FilePathProperty));
                if (string.IsNullOrEmpty(folderPath))
                {
                    PhoebeGlobalTrace.WriteMsgLog("ViewPhoto Upload folderPath is null", true);
                    return;
                }
                string folderGuid = FManager.LocalFolderDataOperations.GetFolderGuidByFullPath(folderPath);

                if (string.IsNullOrEmpty(folderGuid))
                {
                    PhoebeGlobalTrace.WriteMsgLog("ViewPhoto Upload folderGuid is null", true);
                    return;
                }

                CommunicationAccessPhoebe.m_ViewLocalPhotosDelegate(new ViewLocalPhotosArgs(tranJob.FilePathProperty, folderGuid));
            }
            else
            {
                if (System.IO.File.Exists(tranJob.FilePathProperty))
                {
                    CommunicationAccessPhoebe.m_ViewPhotosDelegate(new ViewPhotosArgs(tranJob.FilePathProperty));
                }
            }
        }

		/// <summary>
		/// Opens the job's photo online with the current account's username and token, passing
		/// album and photo IDs as strings.
		/// </summary>
		private void TranJobMenuItems_OpenInWebBrowser_Click(object sender, RoutedEventArgs e)
		{
			Grid grid = (((sender as MenuItem).Parent) as ContextMenu).PlacementTarget as Grid;
			ListViewItem item = VisualTreeHelper.GetParent(grid) as ListViewItem;
			TranJob selectedTranJob = item.Content as TranJob;

			if (selectedTranJob == null)
			{
				PhoebeGlobalTrace.WriteMsgLog("OpenInWebBrowser tranJob is null", true);
				return;
			}
			CommunicationUtil.OpenNetPhotoWithBrowerByAlubmIdAndPhotoID(AccountInfo.username, AccountInfo.token,
                selectedTranJob.AlbumID.ToString(), selectedTranJob.PhotoIDProperty.ToString());
		}

		/// <summary>
		/// Failed jobs are only removed from the list. Unlike closeJobButton_Click, this path does
		/// no print handling for uploads and no completion check. Other jobs go through
		/// DeleteTranJob, which cancels first.
		/// </summary>
		private void TranJobMenuItems_Delete_Click(object sender, RoutedEventArgs e)
		{
			Grid grid = (((sender as MenuItem).Parent) as ContextMenu).PlacementTarget as Grid;
			ListViewItem item = VisualTreeHelper.GetParent(grid) as ListViewItem;
			TranJob selectedTranJob = item.Content as TranJob;

			if (selectedTranJob == null)
			{
				PhoebeGlobalTrace.WriteMsgLog("Delete tranJob is null", true);
				return;
			}

			if (selectedTranJob.IsSuccessProperty == false)
			{
				tranJobsManager.RemoveFailedJob(selectedTranJob);
				return;
			}

			DeleteTranJob(selectedTranJob);
		}

		private void TranJobMenuItems_OpenInExplorer_Click(object sender, RoutedEventArgs e)
		{
			Grid grid = (((sender as MenuItem).Parent) as ContextMenu).PlacementTarget as Grid;
			ListViewItem item = VisualTreeHelper.GetParent(grid) as ListViewItem;
			TranJob selectedTranJob = item.Content as TranJob;

			if (selectedTranJob == null)
			{
				PhoebeGlobalTrace.WriteMsgLog("OpenInExplorer tranJob is null", true);
				return;
			}
			try
			{
				// Quoting the path keeps spaces intact in explorer's /select argument. Start
				// failures are logged.
				System.Diagnostics.Process.Start(PhoebeGlobalUtil.GetExplorerPath(), "/select, \"" + selectedTranJob.FilePathProperty + "\"");
			}
			catch (Exception ex)
			{
				PhoebeGlobalTrace.WriteMsgLog("Error Start Exploer.exe: " + ex.Message, true);
			}
		}
        #endregion


		/// <summary>
		/// Hides the window as a minimize and tells the matching mini control whether the jobs are
		/// finished. The mini controls are checked for null because they may not exist yet. Always
		/// returns true.
		/// </summary>
		private bool MinButtonClickDelegate()
		{
			MonitorAnimationManager.UniqueInstance.HideTranJobsWindows(this, TranMonitorAnimationOperation.MinOperation);

			if (true == TranJobIsCompleted)
			{
				if (TranType.Download == m_TranType)
				{
					if (null != MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl)
					{
						MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.TranJobIsFinished = true;
					}
				}
				else
				{
					if (null != MonitorAnimationManager.UniqueInstance.m_UploadMiniControl)
					{
						MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.TranJobIsFinished = true;
					}
				}
			}
			else
			{
				if (TranType.Download == m_TranType)
				{
					if (null != MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl)
					{
						MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.TranJobIsFinished = false;
					}
				}
				else
				{
					if (null != MonitorAnimationManager.UniqueInstance.m_UploadMiniControl)
					{
						MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.TranJobIsFinished = false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Title-bar close. When every job is accounted for, it behaves like the completed button
		/// and also clears GlobalTranDataManager. Otherwise it runs the cancel path, which may ask
		/// for confirmation. AlbumsSynHelper.RemoveAll runs in both cases, including when the user
		/// declines the confirmation.
		/// </summary>
		private bool CloseButtonClickDeletate()
		{
			if (tranJobsManager.NumberTotal == tranJobsManager.NumberCompleted + tranJobsManager.NumberFailed)
			{
                if (m_TranType == TranType.Upload)
                {
                    UploadErrorProcess.IsAllTranJobGlobalError = false;
                    NetAlbumUploadPhotoBaseHelper.NotifyPrintTaskCompletedHasError();
                }
				tranJobsManager.TranJobs_UnCompleted.Clear();
				tranJobsManager.TranJobs_Completed.Clear();
				tranJobsManager.NumberTotal = 0;
				tranJobsManager.NumberFailed = 0;
				tranJobsManager.NumberCompleted = 0;
				GlobalTranDataManager.UniqueInstance.RemoveAll();
                MonitorAnimationManager.UniqueInstance.HideTranJobsWindows(this, TranMonitorAnimationOperation.CompletedOperation);
			}
			else
			{
				CancelNotTransJob();
				try
				{
					Application.Current.MainWindow.Activate();
					Application.Current.MainWindow.Cursor = Cursors.Arrow;
				}
				catch (Exception) { }
			}
			AlbumsSynHelper.RemoveAll();
			return true;
		}

        /// <summary>
        /// Disabling the button first ignores repeated clicks while retrying. NumberFailed restarts
        /// at 0 because the retry methods count failures again. Setting TranJobIsCompleted false
        /// switches the window back to the in-progress layout.
        /// </summary>
        private void RetryTraningButton_Click(object sender, RoutedEventArgs e)
        {
            RetryTraningButton.IsEnabled = false;
            TabControl_JobList.SelectedIndex=0;
            tranJobsManager.NumberFailed = 0;
            TranJobIsCompleted = false;
            IsShowWindowAnimationCompleted = true;
            if (TranType.Download == m_TranType)
            {
                RetryDownloadTranJob();
            }
            else
            {
                RetryUploadTranJob();
            }
        }

        /// <summary>
        /// Walks the uncompleted list from the end. It resets each download job's error, success,
        /// retry, progress and tooltip state and posts it again. Entries that are not
        /// DownloadTranJob are counted as failed.
        /// </summary>
        private void RetryDownloadTranJob()
        {
            DownloadTranJob tranJob = null;
            for (int index = tranJobsManager.TranJobs_UnCompleted.Count - 1; index >= 0; index--)
            {
                tranJob = tranJobsManager.TranJobs_UnCompleted[index] as DownloadTranJob;

                if (null != tranJob)
                {
                    tranJob.IsGlobalErrorProperty = false;
                    tranJob.IsSuccessProperty = true;
                    tranJob.IsRetryProperty = true;
                    tranJob.Progress = 0;
                    tranJob.ErrorToolTipProperty = string.Empty;
                    // These flags are set again for every job; each TranJobIsCompleted assignment
                    // re-runs TranslateJobExcuted.
                    TranJobIsCompleted = false;
                    NetDisconnectErrorProperty = false;
                    DownloadErrorProcess.IsNewTranJobsError = false;
					NetAlbumDownloadHelper.UniqueInstance.PostSingleDownloadPhotoRequest(tranJob.GuidProperty, tranJob.URLProperty, tranJob.OperationTypeProperty,
						tranJob.AlbumID, tranJob.PhotoIDProperty, tranJob.TargetFolderPathProperty, tranJob.FilePathProperty, tranJob.TagProperty, null, null);
                }
                else
                {
                    tranJobsManager.NumberFailed += 1;
                }
               
            }
        }

        /// <summary>
        /// 重新去检查,涵盖各种情况,1.原图已经被删除 2.文件格式已经被改变 3.文件大小发生改变
        /// </summary>
        private void RetryUploadTranJob()
        {
            UploadTranJob tranJob = null;
            long fileLength=0;

            bool IsUploadJobFailed = false;
            int iFormatOrSizeErrorCount = 0;
            for (int index = tranJobsManager.TranJobs_UnCompleted.Count - 1; index >= 0; index--)
            {
                // Entries that are not UploadTranJob go to the else branch, where they count as
                // failed without any file check.
                tranJob = tranJobsManager.TranJobs_UnCompleted[index] as UploadTranJob;
                if (null != tranJob)
                {
                    //1.检查文件格式有没有被修改
                    if (NetAlbumUploadHelper.UniqueInstance.IsUploadFileFarmatRight(tranJob.m_UploadTranDataInfo) == false)
                    {
                        iFormatOrSizeErrorCount++;
                        // A bad extension adds to NumberFailed here. A missing file is counted by
                        // IsUploadFileFarmatRight, and a length failure below by
                        // IsUploadFileLengthRight.
                        if (System.IO.File.Exists(tranJob.FilePathProperty))
                        {
                            tranJobsManager.NumberFailed += 1;
                        }
                        IsUploadJobFailed = true;
                        continue;
                    }

                    //2.检查文件的长度有没有被修改
                    if (NetAlbumUploadHelper.UniqueInstance.IsUploadFileLengthRight(tranJob.FilePathProperty, tranJob.m_UploadTranDataInfo, out fileLength) == false)
                    {
                        iFormatOrSizeErrorCount++;
                        IsUploadJobFailed = true;
                        continue;
                    }

                    tranJob.IsGlobalErrorProperty = false;
                    tranJob.IsSuccessProperty = true;
                    tranJob.IsRetryProperty = true;
                    tranJob.Progress = 0;
                    tranJob.ErrorToolTipProperty = string.Empty;
                    TranJobIsCompleted = false;
                    NetDisconnectErrorProperty = false;
                    UploadErrorProcess.IsNewTranJobsError = false;

                    // Anonymous jobs go through the anonymous helper as print-photo operations.
                    // Other jobs are posted with the file's MD5 computed now, so a changed file is
                    // hashed afresh.
                    if (tranJob.m_UploadTranDataInfo.IsAnoymityTranJobProperty)
                    {
                        AnonymityUploadPhotoHelper.UniqueInstance.PostSingleAnoymityUploadPhotoRequest(tranJob.m_UploadTranDataInfo, OperationType.PrintPhoto);
                    }
                    else
                    {
						string md5 = PhoebeGlobalUtil.GetPhotoMd5(tranJob.m_UploadTranDataInfo.FilePathProperty);
                        NetAlbumUploadHelper.UniqueInstance.PostSingleUploadPhotoRequest(tranJob.m_UploadTranDataInfo, md5, true, true);
                    }
                }
                else
                {
                    tranJobsManager.NumberFailed += 1;
                    IsUploadJobFailed = true;
                }
            }
            // If any job was rejected, the progress UI is refreshed. The window shrinks once
            // completed plus failed equals the total. When every uncompleted job failed the file
            // checks, the partial-failure panel is shown, for example 4 of 4 rejected; 3 of 4
            // rejected does not show it.
            if (IsUploadJobFailed == true)
            {
                NetAlbumUploadHelper.UniqueInstance.UploadProcessUI();
                if (tranJobsManager.NumberCompleted + tranJobsManager.NumberFailed == tranJobsManager.NumberTotal)
                {
                    DoubleAnimation da = new DoubleAnimation(m_fMinHeight, new Duration(TimeSpan.FromSeconds(0.2)));
                    this.BeginAnimation(HeightProperty, da);
                }
                // Entries that are not UploadTranJob add to NumberFailed but not to this count.
                if (iFormatOrSizeErrorCount == tranJobsManager.TranJobs_UnCompleted.Count)
                {
                    TranslateCompletedStackPanel.Visibility = Visibility.Collapsed;
                    TranslatingStackPanel.Visibility = Visibility.Collapsed;
                    Part_FailedCompletedStackPanel.Visibility = Visibility.Visible;
                    CompletedUINotFailed();
                }   
            }   
        }
        /// <summary>
        /// Returns true when the upload global-error flag is set, or when every uncompleted job has
        /// a bad format or a file over 15 MB. The scan stops at the first entry that is not an
        /// UploadTranJob. So a non-empty download list gives 0 ≠ Count and false, while an empty
        /// list gives 0 == 0 and true.
        /// </summary>
        private bool ProcessFailedCompleted()
        {
            if (UploadErrorProcess.IsAllTranJobGlobalError == true)
            {
                return true;
            }

            bool bM = false;
            UploadTranJob tranJob = null;
            int iFormatOrSizeErrorCount = 0;
            for (int index = tranJobsManager.TranJobs_UnCompleted.Count - 1; index >= 0; index--)
            {
                tranJob = tranJobsManager.TranJobs_UnCompleted[index] as UploadTranJob;
                if (null == tranJob)
                    break;
                if (NetAlbumUploadHelper.UniqueInstance.IsUploadFileFarmatRight(tranJob.m_UploadTranDataInfo) == false)
                {
                    iFormatOrSizeErrorCount++;
                    continue;
                }
                // Only reached when the format check passed, so a job is never counted twice.
                if (IsUploadFileTooLarge(tranJob.FilePathProperty))
                {
                    iFormatOrSizeErrorCount++;
                }
            }
            if (iFormatOrSizeErrorCount == tranJobsManager.TranJobs_UnCompleted.Count)
            {
                bM = true;
            }
            return bM;
        }

        /// <summary>
        /// True when the file is larger than 15 MB (15 × 1024 × 1024 = 15,728,640 bytes); a path
        /// that FileInfo rejects gives false.
        /// </summary>
        private bool IsUploadFileTooLarge(string filePath)
        {
            System.IO.FileInfo file = null;
            try
            {
                file = new System.IO.FileInfo(filePath);
            }
            catch (Exception)
            {
                return false;
            }
            // A file that does not exist also gives false, whatever its recorded size.
            if (file.Exists && file.Length > 15 * 1024 * 1024)
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// For uploads only, opens in the browser the photo of the last entry in
		/// TranJobs_Completed. Nothing happens while that list is empty.
		/// </summary>
		private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (TranType.Upload == m_TranType)
			{
				if (tranJobsManager.TranJobs_Completed.Count > 0)
				{
					long albumId =  tranJobsManager.TranJobs_Completed[tranJobsManager.TranJobs_Completed.Count - 1].AlbumID;
					long photoId =  tranJobsManager.TranJobs_Completed[tranJobsManager.TranJobs_Completed.Count - 1].PhotoIDProperty;

					CommunicationUtil.OpenNetPhotoWithBrowerByAlubmIdAndPhotoID(AccountInfo.username, AccountInfo.token, albumId.ToString(), photoId.ToString());
				}
			}
		}
    }

}
