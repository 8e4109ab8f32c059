/*
 * Renders a small status strip for one transfer direction, upload or download, chosen by
 * SetTranType. It reads counts and network state from that direction's TranJobsManager and
 * TranJobsMonitor singletons. Setting TranJobIsFinished selects the text: false renders progress
 * counts or a network-error notice, and true renders the final completed or failed count and
 * starts a 60-second timer that collapses the control. Visibility changes keep the timer running
 * only while the control is finished and visible. Clicking the text opens the direction's monitor
 * window; the cancel button asks for confirmation if jobs remain, cancels them, hides the strip,
 * re-stacks the upload strip's margin and calls AlbumsSynHelper.RemoveAll.
 */
using System;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Timer = System.Windows.Forms.Timer;
using UserControl = System.Windows.Controls.UserControl;


namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// TranslateMiniControl.xaml 的交互逻辑
    /// </summary>
    public partial class TranslateMiniControl : UserControl
    {
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that created it, so TimerEventProcessor
        /// can change Visibility without dispatching.
        /// </summary>
        private Timer m_tTimer = new Timer();
        /// <summary>
        /// Stays Download until SetTranType is called; every text and cancel path branches on this
        /// value.
        /// </summary>
        private TranType m_tranType = TranType.Download;
        /// <summary>
        /// Written only through the TranJobIsFinished setter, which also redraws the text.
        /// </summary>
        private bool m_bTranJobIsFinished;
        /// <summary>
        /// 界面提示字符
        /// </summary>
        private string sUploadingStateString = PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_Uploading");
        /// <summary>
        /// These strings are looked up once when the instance's fields initialize; all text built
        /// later concatenates these cached values.
        /// </summary>
        private string sUploadedStateString = PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_Completed_Upload");
        private string sDownloadingStateString = PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_Downloading");
        private string sDownloadedStateString = PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_Completed_Download");
        private string sErrorCountString = PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_Failed");
        private string sTotal = PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_Total");
        private string sPage = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_TranPhotoPage");
        private string sSynbol = PhoebeGlobalUtil.GetStringByID("SID_Public_Synbol");
        private string sAntiSynbol = PhoebeGlobalUtil.GetStringByID("SID_Public_AntiSynbol");

        public TranslateMiniControl()
        {
            InitializeComponent();
            // The interval is 60000 ms, which is 60 seconds between finishing and auto-hiding.
            m_tTimer.Interval = 60000;
            // The handler is attached once here; later code only starts and stops the timer.
            m_tTimer.Tick += new System.EventHandler(this.TimerEventProcessor);
        }

        /// <summary>
        /// Call this before TranJobIsFinished is set so the text comes from the right singletons.
        /// The progress background comes from this control's resources, and a missing key yields a
        /// null brush.
        /// </summary>
        public void SetTranType(TranType tranType)
        {
            m_tranType = tranType;
            if (TranType.Download == m_tranType)
            {
                CancelButton.ToolTip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_TranMiniControl_CancelDownload");
                ProgressBorder.Background = Resources["DownloadBrush"] as Brush;
            }
            else
            {
                CancelButton.ToolTip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_TranMiniControl_CancelUpload");
                ProgressBorder.Background = Resources["UploadBrush"] as Brush;
            }
        }

        /// <summary>
        /// 刷新界面显示，正在上传或者下载
        /// </summary>
        public void TranJobTranslating()
        {
            // A network disconnect takes priority: the text becomes the error string, and the
            // tooltip keeps whatever value it had.
            if (TranType.Download == m_tranType)
            {
                if (TranJobsMonitor.UniqueInstanceDown.NetDisconnectErrorProperty)
                {
                    TipTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_NetError");
                }
                else
                {
                    CancelButton.ToolTip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_TranMiniControl_CancelDownload");
                    // The text is state + open symbol + completed + page word + total word + total
                    // + page word + close symbol; with 3 of 10 done this reads as downloading,
                    // open symbol, "3", page, total, "10", page, close symbol.
                    TipTextBlock.Text = sDownloadingStateString;
                    TipTextBlock.Text += sSynbol;
                    TipTextBlock.Text += TranJobsManager.UniqueInstanceDown.NumberCompleted;
                    TipTextBlock.Text += sPage;
                    TipTextBlock.Text += sTotal;
                    TipTextBlock.Text += TranJobsManager.UniqueInstanceDown.NumberTotal;
                    TipTextBlock.Text += sPage;
                    TipTextBlock.Text += sAntiSynbol;
                }
            }
            else
            {
                // The upload branch mirrors the download one, reading from the Up singletons.
                if (TranJobsMonitor.UniqueInstanceUp.NetDisconnectErrorProperty)
                {
                    TipTextBlock.Text = PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_NetError");
                }
                else
                {
                    CancelButton.ToolTip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_TranMiniControl_CancelUpload");
                    TipTextBlock.Text = sUploadingStateString;
                    TipTextBlock.Text += sSynbol;
                    TipTextBlock.Text += TranJobsManager.UniqueInstanceUp.NumberCompleted;
                    TipTextBlock.Text += sPage;
                    TipTextBlock.Text += sTotal;
                    TipTextBlock.Text += TranJobsManager.UniqueInstanceUp.NumberTotal;
                    TipTextBlock.Text += sPage;
                    TipTextBlock.Text += sAntiSynbol;
                }
            }
        }

        /// <summary>
        /// 刷新界面显示，上传或者下载完成
        /// </summary>
        public void TranJobTranslated()
        {
            // The timer starts only if the control is visible now; if it is hidden,
            // TranMiniGrid_IsVisibleChanged starts the timer once it becomes visible.
            if (Visibility.Visible == this.Visibility)
            {
                m_tTimer.Start();
            }

            // With jobs finished, the cancel button acts as a close button, so its tooltip
            // changes.
            CancelButton.ToolTip = PhoebeGlobalUtil.GetStringByID("SID_Public_Close");
            if (TranType.Download == m_tranType)
            {
                TipTextBlock.Text = sDownloadedStateString;
                TipTextBlock.Text += sSynbol;
                // With zero failures the full completed/total count is shown; with any failure
                // only the failed count is shown, e.g. 2 failed gives state, open symbol, "2",
                // page word, failed word, close symbol.
                if (0 == TranJobsManager.UniqueInstanceDown.NumberFailed)
                {
                    TipTextBlock.Text += TranJobsManager.UniqueInstanceDown.NumberCompleted;
                    TipTextBlock.Text += sPage;
                    TipTextBlock.Text += sTotal;
                    TipTextBlock.Text += TranJobsManager.UniqueInstanceDown.NumberTotal;
                    TipTextBlock.Text += sPage;
                    TipTextBlock.Text += sAntiSynbol;
                }
                else
                {
                    TipTextBlock.Text += TranJobsManager.UniqueInstanceDown.NumberFailed;
                    TipTextBlock.Text += sPage;
                    TipTextBlock.Text += sErrorCountString;
                    TipTextBlock.Text += sAntiSynbol;
                }
            }
            else
            {
                TipTextBlock.Text = sUploadedStateString;
                TipTextBlock.Text += sSynbol;
                if (0 == TranJobsManager.UniqueInstanceUp.NumberFailed)
                {
                    TipTextBlock.Text += TranJobsManager.UniqueInstanceUp.NumberCompleted;
                    TipTextBlock.Text += sPage;
                    TipTextBlock.Text += sTotal;
                    TipTextBlock.Text += TranJobsManager.UniqueInstanceUp.NumberTotal;
                    TipTextBlock.Text += sPage;
                    TipTextBlock.Text += sAntiSynbol;
                }
                else
                {
                    TipTextBlock.Text += TranJobsManager.UniqueInstanceUp.NumberFailed;
                    TipTextBlock.Text += sPage;
                    TipTextBlock.Text += sErrorCountString;
                    TipTextBlock.Text += sAntiSynbol;
                }
            }
        }

        /// <summary>
        /// The setter redraws on every assignment, even when the value does not change, which makes
        /// it usable as a refresh.
        /// </summary>
        public bool TranJobIsFinished
        {
            get
            {
                return m_bTranJobIsFinished;
            }
            set
            {
                m_bTranJobIsFinished = value;
                if (false == m_bTranJobIsFinished)
                {
                    TranJobTranslating();
                }
                else
                {
                    TranJobTranslated();
                }
            }
        }

        #region button和textblock的点击事件

        /// <summary>
        /// textblock的单击事件，显示窗口
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the first press of a click opens the monitor window, so a double click does not
            // open it twice.
            if (e.ClickCount == 1)
            {
                if (TranType.Download == m_tranType)
                {
                    MonitorAnimationManager.UniqueInstance.ShowMonitorWindow(sender, e, TranJobsMonitor.UniqueInstanceDown);
                }
                else
                {
                    MonitorAnimationManager.UniqueInstance.ShowMonitorWindow(sender, e, TranJobsMonitor.UniqueInstanceUp);
                }
            }
        }

        /// <summary>
        /// 窗口右上角的平台按钮点击事件，清除迷谱控件
        /// </summary>
        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This stays false when the user declines the confirmation, and then the control
            // remains visible.
            bool bCancel = false;
            if (TranType.Download == m_tranType)
            {
                bCancel = CancelNotDownloadTransJob();
            }
            else
            {
                bCancel = CancelNotUploadTransJob();
            }


            if (bCancel)
            {
                this.Visibility = Visibility.Collapsed;
            }

            // The bottom margin stacks the upload strip above the download strip: 66 when both are
            // visible, 36 when only upload is. Because this runs after this control may have just
            // collapsed, cancelling the download strip drops the upload strip to 36.
            if (Visibility.Visible == MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.Visibility)
            {
                if (Visibility.Visible == MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.Visibility)
                {
                    MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.Margin = new Thickness(0, 0, 21, 66);
                }
                else
                {
                    MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.Margin = new Thickness(0, 0, 21, 36);
                }
            }


            // This call runs whether or not the cancel went ahead.
            AlbumsSynHelper.RemoveAll();

        }

        /// <summary>
        /// 窗口右上角的平台按钮点击事件中取消上传任务调用
        /// </summary>
        /// <returns></returns>
        private bool CancelNotUploadTransJob()
        {
            // Jobs remain while total exceeds completed + failed, e.g. 10 total, 6 completed and 1
            // failed gives 10 > 7, so the user is asked first; when every job is settled the
            // cancel proceeds without a prompt.
            if (TranJobsManager.UniqueInstanceUp.NumberTotal > TranJobsManager.UniqueInstanceUp.NumberCompleted + TranJobsManager.UniqueInstanceUp.NumberFailed)
            {
                MsgBoxWindow msgWindow = new MsgBoxWindow("",
                    PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_CloseConfirm_Upload"),
                    "", "", "",
                    PhoebeGlobalUtil.GetStringByID("SID_Public_OK"),
                    PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                msgWindow.Owner = Application.Current.MainWindow;

                msgWindow.SetMsgBoxIcon(MsgBoxWindowType.Information);
                bool? result = msgWindow.ShowMsgBox(true);
                // Only an explicit false aborts; a null result proceeds with cancellation just
                // like true.
                if (null != result && false == result)
                {
                    return false;
                }
            }

            // Exceptions from CancelAllTaskProcess are swallowed so the upload monitor's cancel
            // still runs.
            try
            {
                TaskManager.UniqueInstance.CancelAllTaskProcess();
            }
            catch (Exception)
            { }
             TranJobsMonitor.UniqueInstanceUp.ProcessCancelUploadTranJob();
            return true;
        }

        /// <summary>
        /// 窗口右上角的平台按钮点击事件中取消下载任务时调用
        /// </summary>
        /// <returns></returns>
        private bool CancelNotDownloadTransJob()
        {
            if (TranJobsManager.UniqueInstanceDown.NumberTotal >
                TranJobsManager.UniqueInstanceDown.NumberCompleted + TranJobsManager.UniqueInstanceDown.NumberFailed)
            {

                MsgBoxWindow msgWindow = new MsgBoxWindow("",
                    PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_CloseConfirm_Download"),
                    "", "", "",
                    PhoebeGlobalUtil.GetStringByID("SID_Public_OK"),
                    PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                msgWindow.Owner = Application.Current.MainWindow;

                msgWindow.SetMsgBoxIcon(MsgBoxWindowType.Information);
                bool? result = msgWindow.ShowMsgBox(true);
                if (null != result && false == result)
                {
                    return false;
                }
            }
            
            // The download path cancels only through the monitor and does not call TaskManager.
            TranJobsMonitor.UniqueInstanceDown.ProcessCancelDownloadTranJob();
            return true;
        }

        /// <summary>
        /// 平台控制条隐藏与显示事件处理函数，用于控制控件的时钟
        /// </summary>
        private void TranMiniGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The timer runs only when the jobs are finished and Visibility is Visible; every
            // other combination stops it. Exceptions from Start and Stop are ignored.
            if (true == TranJobIsFinished && Visibility.Visible == this.Visibility)
            {
                try
                {
                    m_tTimer.Start();
                }
                catch (Exception)
                { }
            }
            else
            {
                try
                {
                    m_tTimer.Stop();
                }
                catch (Exception)
                { }
            }
        }

        private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            // Collapsing here raises IsVisibleChanged, which stops the timer because the control
            // is no longer visible, so the timer fires at most once per showing.
            if (Visibility.Visible == this.Visibility)
            {
                this.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// 获取TipTextBlock控件
        /// </summary>
        public TextBlock GetTipBlock()
        {
            // Callers can read or overwrite the text directly, but the next TranJobIsFinished
            // assignment replaces whatever they set.
            return TipTextBlock;
        }
    }
}
