/*
 * Animates the transfer progress window between its full 514 by 435 form and the small download or
 * upload mini control, through one shared instance created lazily with double-checked locking.
 * Hiding runs a chain of Completed handlers: shrink the height, then shrink, fade and move onto
 * the control, then collapse the window and decide the control's visibility. Showing runs the
 * reverse: place the window over the control, fade in while moving to the center, then grow to
 * full size. The handlers read the monitorWindow, m_Operation and mini-control fields set by the
 * public calls, so a new call mid-chain redirects the remaining steps.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 进度窗口和小条控件的动画类
    /// </summary>
    public class MonitorAnimationManager
    {
        /// <summary>
        /// 保存进度窗口句柄
        /// </summary>
        private TranJobsMonitor monitorWindow;
        /// <summary>
        /// Stored by HideTranJobsWindows and read only when the hide chain ends, to choose between
        /// collapsing and showing the mini control once all jobs are done.
        /// </summary>
        private TranMonitorAnimationOperation m_Operation;  //区分是取消还是完成操作。

        //上传和下载小条对象
        public TranslateMiniControl m_DownloadMiniControl = null;
        /// <summary>
        /// Both mini controls must be assigned before any public method runs, because every
        /// animation path reads their size and screen position.
        /// </summary>
        public TranslateMiniControl m_UploadMiniControl = null;

        /// <summary>
        /// Target size of the expanded window; also used to center it over the main window.
        /// </summary>
        private double monitorWidth = 514;
        private double monitorHeight = 435;

        //记录弹出进度窗口的状态，第一次弹出的时候，要求根据父窗口设定Left\Top
        private bool firstShowFlag = true;

        #region UniqueInstance
        /// <summary>
        /// 唯一实例对象
        /// </summary>
        private static volatile MonitorAnimationManager instance = null;
        /// <summary>
        /// 同步根对象
        /// </summary>
        private static object syncRoot = new Object();

        /// <summary>
        /// 构造函数不允许外部访问（防止外部创建对象！）
        /// </summary>
        private MonitorAnimationManager(){}

        /// <summary>
        /// 获取唯一实例对象
        /// </summary>
        public static MonitorAnimationManager UniqueInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)       // 锁定！（即访问线程一个一个来，防止同时创建对象！）
                    {
                        if (instance == null)
                        {
                            instance = new MonitorAnimationManager();       //在这里创建对象！
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// 隐藏进度窗口方法
        /// </summary>
        /// <param name="pMonitorWindow">进度窗口</param>
        public void HideMonitorWindowForCancel(TranJobsMonitor pMonitorWindow)
        {
            //进度窗口隐藏动画
            pMonitorWindow.HideWindowAnimation();
        }

        /// <summary>
        /// 进度窗口隐藏，准备显示小条！
        /// </summary>
        /// <param name="pMonitorWindow">进度窗口</param>
        public void HideTranJobsWindows(TranJobsMonitor pMonitorWindow,
                                        TranMonitorAnimationOperation operation)
        {
            // Saved for aniWidth_Completed_Hide, which runs only after both animation stages have
            // finished.
            this.m_Operation = operation;

            //使主窗口获得焦点，即使进度窗口本身打开的。
            Application.Current.MainWindow.Activate();

            //显示对应的小条控件... 
            monitorWindow = pMonitorWindow;
            // The matching mini control is shown first, so it is on screen as the target the
            // window shrinks toward.
            if (monitorWindow.m_TranType == TranType.Download)
            {
                m_DownloadMiniControl.Visibility = Visibility.Visible;
            }
            else
            {
                m_UploadMiniControl.Visibility = Visibility.Visible;
            }
            monitorWindow.TabControl_JobList.Focus();       //使进度窗口布局可见,否则实际信息为0

            double timeSpan = 0.1;	//动画播放时间：秒

            DoubleAnimation aniHeight;
            if (monitorWindow.m_TranType == TranType.Download)
            {
                // First stage, 0.1 s: only the height shrinks, to twice the mini control's height;
                // e.g. a 435-high window with a 30-high control goes to 60.
                aniHeight = new DoubleAnimation(monitorWindow.ActualHeight,
                                                               m_DownloadMiniControl.ActualHeight * 2,
                                                               new Duration(TimeSpan.FromSeconds(timeSpan)));
                // The next stage starts only when this animation completes, keeping the two stages
                // in order.
                aniHeight.Completed +=new EventHandler(aniHeight_Completed);
                monitorWindow.BeginAnimation(Window.HeightProperty, aniHeight);
            }
            else
            {
                aniHeight = new DoubleAnimation(monitorWindow.ActualHeight,
                                                              m_UploadMiniControl.ActualHeight * 2,
                                                              new Duration(TimeSpan.FromSeconds(timeSpan)));
                aniHeight.Completed += new EventHandler(aniHeight_Completed);
                monitorWindow.BeginAnimation(Window.HeightProperty, aniHeight);
            }
        }

        /// <summary>
        /// Reads the shared monitorWindow, so the same window must stay set until the chain ends.
        /// </summary>
        private void aniHeight_Completed(object sender, EventArgs e)
        {
            if (monitorWindow.m_TranType == TranType.Download)
            {
                ExecuteHeightAnimation(m_DownloadMiniControl);
            }
            else
            {
                ExecuteHeightAnimation(m_UploadMiniControl);
            }
        }

        private void ExecuteHeightAnimation(TranslateMiniControl miniControl)
        {
            double timeSpan = 0.2;
            // Second stage, 0.2 s: height from twice to once the control's height, width to the
            // control's width, opacity 1 to 0, and position to the control's top-left corner, all
            // at the same time.
            DoubleAnimation aniWidth = new DoubleAnimation(monitorWindow.ActualWidth,
                                                              miniControl.ActualWidth,
                                                              new Duration(TimeSpan.FromSeconds(timeSpan)));
            DoubleAnimation aniHeight = new DoubleAnimation(miniControl.ActualHeight * 2,
                                                               miniControl.ActualHeight,
                                                               new Duration(TimeSpan.FromSeconds(timeSpan)));
            DoubleAnimation aniOpacity = new DoubleAnimation(1d, 0d,
                                                             new Duration(TimeSpan.FromSeconds(timeSpan)));

            double newLeft;
            double newTop;
            // The control's top-left corner in screen coordinates becomes the window's final Left
            // and Top.
            Point p2 = miniControl.PointToScreen(new Point(0, 0));
            newLeft = p2.X;
            Point p1 = miniControl.PointToScreen(new Point(0, 0));
            newTop = p1.Y;

            DoubleAnimation aniLeft = new DoubleAnimation(monitorWindow.PointToScreen(new Point(0, 0)).X, newLeft, new Duration(TimeSpan.FromSeconds(timeSpan)));
            DoubleAnimation aniTop = new DoubleAnimation(monitorWindow.PointToScreen(new Point(0, 0)).Y, newTop, new Duration(TimeSpan.FromSeconds(timeSpan)));

            // Only the width animation triggers the final step; all five share one duration, so
            // they end together.
            aniWidth.Completed += new EventHandler(aniWidth_Completed_Hide);

            monitorWindow.BeginAnimation(Window.HeightProperty, aniHeight);
            monitorWindow.BeginAnimation(Window.WidthProperty, aniWidth);
            monitorWindow.BeginAnimation(Window.OpacityProperty, aniOpacity);
            monitorWindow.BeginAnimation(Window.LeftProperty, aniLeft);
            monitorWindow.BeginAnimation(Window.TopProperty, aniTop);

        }

        private void aniWidth_Completed_Hide(object sender, EventArgs e)
        {
            // The window is hidden; the mini control's state then depends on whether every job has
            // ended, counted as completed plus failed equal to total.
            monitorWindow.Visibility = Visibility.Collapsed;
            //如果完成了执行切换小条控件...
            if ((monitorWindow.readonlyTranJobsManager.NumberTotal == monitorWindow.readonlyTranJobsManager.NumberCompleted + monitorWindow.readonlyTranJobsManager.NumberFailed))
            {
                // All jobs ended after a completion removes the mini control, and after a cancel
                // it stays visible; here the manager instance, not m_TranType, picks which
                // control.
                if (this.m_Operation == TranMonitorAnimationOperation.CompletedOperation)            //且为传输完成操作。
                {
                    if (monitorWindow.readonlyTranJobsManager == TranJobsManager.UniqueInstanceUp)
                    {
                        m_UploadMiniControl.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        m_DownloadMiniControl.Visibility = Visibility.Collapsed;
                    }
                }
                else //取消操作窗口才显示！
                {
                    if (monitorWindow.readonlyTranJobsManager == TranJobsManager.UniqueInstanceUp)
                    {
                        m_UploadMiniControl.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_DownloadMiniControl.Visibility = Visibility.Visible;
                    }
                }
                
            }
            else
            {
                //上传才显示，
                if (monitorWindow.m_TranType == TranType.Upload)
                {
                    // Jobs are still running: this transfer's control is shown and, if the other
                    // one is also visible, the upload control is raised with a 66 bottom margin so
                    // the two stack instead of overlapping.
                    m_UploadMiniControl.Visibility = Visibility.Visible;
                    if (m_DownloadMiniControl.Visibility == Visibility.Visible)
                    {
                        m_UploadMiniControl.Margin = new Thickness(0, 0, 21, 66);
                    }
                }
                else
                {
                    m_DownloadMiniControl.Visibility = Visibility.Visible;
                    if (m_UploadMiniControl.Visibility == Visibility.Visible)
                    {
                        // The download branch also moves the upload control, since the upload
                        // control is the one stacked above.
                        m_UploadMiniControl.Margin = new Thickness(0, 0, 21, 66);
                    }
                }
            }

        }
        /// <summary>
        /// 显示进度窗口方法
        /// </summary>
        /// <param name="pMonitorWindow">进度窗口</param>
        public void ShowTranJobsWindows(TranJobsMonitor pMonitorWindow)
        {
            // Each public entry point replaces the shared monitorWindow that the completion
            // handlers read later.
            monitorWindow = pMonitorWindow;
            if (monitorWindow.m_TranType == TranType.Download)
            {
                ExecuteShowTranJobsWindows(m_DownloadMiniControl);
            }
            else
            {
                ExecuteShowTranJobsWindows(m_UploadMiniControl);
            }
        }

        private void ExecuteShowTranJobsWindows(TranslateMiniControl pMiniControl)
        {
            monitorWindow.TranJobsProgressBar.Visibility = Visibility.Visible;      //进度条显示
            monitorWindow.Owner = Application.Current.MainWindow;
            monitorWindow.TranJobIsCompleted = false;

            TextBlock senderText = (TextBlock)pMiniControl.TipTextBlock;
            monitorWindow.Visibility = Visibility.Visible;
            // Continues through the same expand path as a click on the mini control's tip text.
            ShowMonitorWindow(senderText, null, monitorWindow);
            monitorWindow.TabControl_JobList.SelectedIndex = 0;
        }

        /// <summary>
        /// 显示进度窗口方法
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件对象</param>
        /// <param name="pMonitorWindow">进度窗口</param>
        public void ShowMonitorWindow(object sender, MouseButtonEventArgs e, TranJobsMonitor pMonitorWindow)
        {
            monitorWindow = pMonitorWindow;
            if (monitorWindow.m_TranType == TranType.Download)
            {
                ExecuteShowMonitorWindow(m_DownloadMiniControl);
            }
            else
            {
                ExecuteShowMonitorWindow(m_UploadMiniControl);
            }
        }

        private void ExecuteShowMonitorWindow(TranslateMiniControl miniControl)
        {
            // Cleared here and set true only by ExecuteHeightCompleted at the end of the expand
            // chain.
            monitorWindow.IsShowWindowAnimationCompleted = false;         //下次打开动画完成后设为真！
            miniControl.TranJobIsFinished = false;

            monitorWindow.Visibility = Visibility.Visible;
            miniControl.Visibility = Visibility.Visible;

            //第一次运行的时候，没有执行动画而是直接显示进度
            //窗口，和动画不一样的是，它出现在父窗口的正中央
            if (firstShowFlag)
            {
                // On the first show there is no animation: the window is centered on its owner and
                // shown, and clearing the flag makes later calls animate.
                monitorWindow.Owner = Application.Current.MainWindow;
                //居中
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(monitorWindow);
                monitorWindow.Visibility = Visibility.Visible;
                monitorWindow.Show();
                firstShowFlag = false;
                return;
            }
            //应用动画（显示大窗口）
            //爆开和渐变
            monitorWindow.BeginAnimation(Window.WidthProperty, null);
            // Passing null removes the earlier animations; because an animation holds its end
            // value, the Width, Height, Top, Left and Opacity assignments below would otherwise
            // not take effect.
            monitorWindow.BeginAnimation(Window.HeightProperty, null);
            monitorWindow.BeginAnimation(Window.OpacityProperty, null);
            monitorWindow.BeginAnimation(Window.LeftProperty, null);
            monitorWindow.BeginAnimation(Window.TopProperty, null);

            //Note: 先设置进度窗口Width Height !!!一定要先设置width.height(因为Owner)
            monitorWindow.Width = miniControl.ActualWidth;
            monitorWindow.Height = miniControl.ActualHeight;

            // The window starts exactly over the mini control: same size, same top-left screen
            // point, fully transparent.
            monitorWindow.Top = miniControl.PointToScreen(new Point(0, 0)).Y;
            monitorWindow.Left = miniControl.PointToScreen(new Point(0, 0)).X;

            monitorWindow.Opacity = 0;
            double timeSpan = 0.1;
            DoubleAnimation aniOpacity = new DoubleAnimation(0, 1,
                new Duration(TimeSpan.FromSeconds(timeSpan)));

            //获取主窗口位置
            Point a = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
            // Centers the 514 by 435 window over the main window; e.g. with the main window at
            // screen (100, 50) and 1200 by 800: Left = 100 + 600 - 257 = 443, Top = 50 + 400 -
            // 217.5 = 232.5.
            double newLeft = a.X + (Application.Current.MainWindow.ActualWidth / 2 - monitorWidth / 2);
            Point b = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
            double newTop = b.Y + (Application.Current.MainWindow.ActualHeight / 2 - monitorHeight / 2);

            // Only a To value is given, so the move starts from the current Left and Top, which
            // were just set to the control's corner.
            DoubleAnimation aniLeft = new DoubleAnimation(newLeft, new Duration(TimeSpan.FromSeconds(timeSpan)));
            DoubleAnimation aniTop = new DoubleAnimation(newTop, new Duration(TimeSpan.FromSeconds(timeSpan)));

            // The 0.1 s fade and move end together, and completion of the Left animation starts
            // the growth stage.
            aniLeft.Completed += new EventHandler(aniOpacity_Completed_Show);

            monitorWindow.BeginAnimation(Window.OpacityProperty, aniOpacity);
            monitorWindow.BeginAnimation(Window.LeftProperty, aniLeft);
            monitorWindow.BeginAnimation(Window.TopProperty, aniTop);
        }

        private void aniOpacity_Completed_Show(object sender, EventArgs e)
        {
            if (monitorWindow.m_TranType == TranType.Download)
            {
                ExecuteOpacityCompleted(m_DownloadMiniControl);
            }
            else
            {
                ExecuteOpacityCompleted(m_UploadMiniControl);
            }
        }

        private void ExecuteOpacityCompleted(TranslateMiniControl miniControl)
        {
            double timeSpan = 0.2;
            // Grows from the control's size to 514 by 435 over 0.2 s, with Left and Top already at
            // the centered position computed for the full size.
            DoubleAnimation aniHeight = new DoubleAnimation(miniControl.ActualHeight,
                                                              monitorHeight,
                                                              new Duration(TimeSpan.FromSeconds(timeSpan)));
            DoubleAnimation aniWidth = new DoubleAnimation(miniControl.ActualWidth,
                                                              monitorWidth,
                                                              new Duration(TimeSpan.FromSeconds(timeSpan)));
            // Height completion finishes the chain, and the width animation runs for the same 0.2
            // s.
            aniHeight.Completed +=new EventHandler(aniHeight_Completed_Show);

            monitorWindow.BeginAnimation(Window.HeightProperty, aniHeight);
            monitorWindow.BeginAnimation(Window.WidthProperty, aniWidth);
        }

        private void aniHeight_Completed_Show(object sender, EventArgs e)
        {
            if (monitorWindow.m_TranType == TranType.Download)
            {
                ExecuteHeightCompleted(m_DownloadMiniControl);
            }
            else
            {
                ExecuteHeightCompleted(m_UploadMiniControl);
            }
        }

        private void ExecuteHeightCompleted(TranslateMiniControl miniControl)
        {
            monitorWindow.Visibility = Visibility.Visible;
            // The mini control is hidden only once the window has fully expanded.
            miniControl.Visibility = Visibility.Collapsed;

            monitorWindow.IsShowWindowAnimationCompleted = true;      //展开动画执行完毕！
            //展开动画执行完毕，如果恰好传输完成...
            if ((monitorWindow.readonlyTranJobsManager.NumberTotal ==
                monitorWindow.readonlyTranJobsManager.NumberCompleted + monitorWindow.readonlyTranJobsManager.NumberFailed))
            {
                // If every job ended while the window was expanding, both completion flags are
                // raised here.
                monitorWindow.TranJobIsCompleted = true;
                miniControl.TranJobIsFinished = true;
            }
        }
    }
}
