/*
 * Shows the about dialog with the local program version and hides it with the window's hide
 * animation. It closes on a close-button click, on a left mouse button release, or when a timer
 * started on load fires. Every path goes through CloseSelf.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    public partial class AboutWindow : AnimationWindow
    {
        /// <summary>
        /// Delay in seconds before the timer started in the Loaded handler closes the window.
        /// </summary>
        private double m_AutoCloseTime = 5;
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void CloseSelf()
        {
            // Cleared before hiding so the shared flag no longer reports an open about window once
            // any close path runs.
            GlobalData.s_bIsAboutWinExists = false;
            this.HideWindowAnimation();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            CloseSelf();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            // The timer is stopped first, so it calls CloseSelf only once.
            CloseSelf();
        }

        private void PhoebeAboutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Label_Version.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Version") + " : " + GetVersionfromFile.m_clVersionLocalProgram.ToString();

            //管理器的版本控制对话框被定时器，为了解决发布时候管理器消失，必须关闭
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            // With the default of 5, the window closes itself about five seconds after loading.
            timer.Interval = TimeSpan.FromSeconds(m_AutoCloseTime);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        private void PhoebeAboutWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseSelf();
        }
    }
}
