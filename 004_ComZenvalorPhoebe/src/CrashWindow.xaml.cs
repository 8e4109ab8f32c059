using System;
using System.Diagnostics;
using System.Windows;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Shown after an unhandled error, once the data and options are saved: close the program or
    /// start it again (/restart, which skips the single-instance check).
    /// </summary>
    public partial class CrashWindow : Window
    {
        public CrashWindow()
        {
            InitializeComponent();
            RestartBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Retry");
            CloseBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Close");
        }

        private void RestartBtn_Click(object sender, RoutedEventArgs e)
        {
            // the unfinished transfers are written before the new copy starts
            CloseProgram();
            try
            {
                Process.Start(PhoebeGlobalUtil.GetAppPath() + "\\" + GlobalManager.g_sExeName + ".exe", "/restart");
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[CrashWindow] restart: " + ex.Message, true);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseProgram();
        }

        private void CloseProgram()
        {
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.ExitProcess(false);
            }
            else
            {
                Application.Current.Shutdown();
            }
            // Unlike a normal exit, the unfinished transfers are kept for the next start: the
            // store is written again after ExitProcess deleted its file.
            FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
        }
    }
}
