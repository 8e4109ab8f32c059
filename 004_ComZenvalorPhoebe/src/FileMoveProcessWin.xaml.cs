/*
 * A single progress window at a time is kept in s_ProcessWin. CreateProcessWin clears the stop
 * flag and builds the window owned by the main window. ShowProcessWin then shows it modally unless
 * the work thread has already ended. UpdateProcess and CloseProcessWin can be called from the
 * worker and hand their work to the window's dispatcher. The Stop button only sets the shared flag
 * that the worker polls.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// The progress of a copy or move of photos. The working thread reports through the static
    /// methods, from any thread; Stop asks it to end at the next file (GetIsStopped).
    /// </summary>
    public partial class FileMoveProcessWin : AnimationWindow
    {
        private static FileMoveProcessWin s_ProcessWin = null;
        /// <summary>
        /// Volatile, so the worker thread sees the write made on the UI thread by StopBtn_Click.
        /// </summary>
        private static volatile bool s_bIsStopped = false;
        private Thread m_WorkThread;

        private FileMoveProcessWin(Thread workThread, string sTitle)
        {
            InitializeComponent();
            m_WorkThread = workThread;
            this.Title = sTitle;
            StopBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel");
        }

        public static void CreateProcessWin(Thread workThread, string sTitle)
        {
            s_bIsStopped = false;
            s_ProcessWin = new FileMoveProcessWin(workThread, sTitle);
            s_ProcessWin.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(s_ProcessWin);
        }

        public static void ShowProcessWin()
        {
            // The field is read once into a local, so a CloseProcessWin on another thread clearing
            // it cannot cause a null access below.
            FileMoveProcessWin win = s_ProcessWin;
            if (win == null)
            {
                return;
            }
            // The thread may already have finished and closed the window.
            if (win.m_WorkThread != null && !win.m_WorkThread.IsAlive)
            {
                return;
            }
            win.ShowWindowAnimation();
            // ShowDialog blocks the caller until CloseProcessWin hides the window.
            win.ShowDialog();
        }

        public static void UpdateProcess(double dPercent)
        {
            FileMoveProcessWin win = s_ProcessWin;
            if (win == null)
            {
                return;
            }
            win.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
            {
                win.ProcessBar.Value = dPercent;
            }));
        }

        public static bool GetIsStopped()
        {
            return s_bIsStopped;
        }

        public static void CloseProcessWin()
        {
            FileMoveProcessWin win = s_ProcessWin;
            // Clearing the field first makes later UpdateProcess calls do nothing once closing has
            // begun.
            s_ProcessWin = null;
            if (win == null)
            {
                return;
            }
            win.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
            {
                // A window that was never shown, for example because the thread ended before
                // ShowProcessWin, has nothing to hide.
                if (win.IsVisible)
                {
                    win.HideWindowAnimation();
                }
            }));
        }

        private void StopBtn_Click(object sender, RoutedEventArgs e)
        {
            s_bIsStopped = true;
            StopBtn.IsEnabled = false;
        }
    }
}
