/*
 * Progress strip for a folder import in the My Albums pane of the main window. On load it takes
 * its begin and stop storyboards from that pane's resources. BeginImportStoryBoard shows the strip
 * and starts the spinning ring, and EndImportStoryBoard stops them. The Stop button asks for
 * confirmation before stopping the import thread. EndImport saves the local folder XML, plays the
 * end animation, re-enables the import entry points and clears the scan suspend flag.
 * GlobalManager.g_MainWindow must be set before the control loads or any of these methods run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// ImportFolderProgressControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImportFolderProgressControl : UserControl
    {
        private Storyboard beginStoryboard;
        private Storyboard stopStoryboard;

        public ImportFolderProgressControl()
        {
            this.InitializeComponent();

            // Storyboards are looked up at Loaded time, when the main window's album control and
            // its resources already exist.
            this.Loaded += new RoutedEventHandler(ImportFolderProgressControl_Loaded);
        }//end ImportFolderProgressControl()

        private void ImportFolderProgressControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The as casts leave a field null when a key is missing; both storyboard methods check
            // for that.
            this.beginStoryboard = GlobalManager.g_MainWindow.PART_MyAlbumsControl.Resources["SB_ImportProcess_Begin"] as Storyboard;
            this.stopStoryboard = GlobalManager.g_MainWindow.PART_MyAlbumsControl.Resources["SB_ImportProcess_Stop"] as Storyboard;
        }

        private string m_sCloseButtonToolTipStr = "";
        public string CloseButtonToolTipStr
        {
            get
            {
                return m_sCloseButtonToolTipStr;
            }
            // Setting the text also pushes it onto the Stop button's tooltip.
            set
            {
                m_sCloseButtonToolTipStr = value;
                this.Stop.ToolTip = m_sCloseButtonToolTipStr;
            }
        }


        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            CloseImportFolder();
        }//end Stop_Click(object sender, RoutedEventArgs e)

        private void CloseImportFolder()
        {
            MsgBoxWindow mbw = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_DirOptPrcCtrl_StopScanConfirm_Caption"), PhoebeGlobalUtil.GetStringByID("SID_DirOptPrcCtrl_StopScanConfirm_Descript"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
            mbw.Owner = System.Windows.Application.Current.MainWindow;
            mbw.SetMsgBoxIcon(MsgBoxWindowType.Information);
            // Cancel is focused and marked as default, so pressing Enter keeps the import running.
            mbw.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_TWO);
            mbw.Control_ButtonOne.IsDefault = false;
            mbw.Control_ButtonTwo.IsDefault = true;
            // Only OK continues; cancelling returns without touching the import.
            bool bResult = mbw.ShowMsgBox(true).Value;
            if (!bResult)
            {
                return;
            }
            else
            {
                // The current import id is cleared before the import thread is told to stop.
                LocalFolderDataOperations.sCurrentImportGuid = string.Empty;
                FileProcessAssistant.UniqueInstance.StopImportFolderThread();
            }
        }//end CloseImportFolder()


        public void EndImport()
        {
            //保存导入结束时的数据
            LocalFolderDataOperations.SaveLocalFolderXML();

            EndImportStoryBoard();

            // If the header is not a LocalAlbumFirstLevelHeaderButton, the as cast yields null and
            // the buttons are left unchanged. Otherwise the import button is re-enabled, along
            // with its shadow header's button when that exists.
            LocalAlbumFirstLevelHeaderButton albumLocal = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_LocalAlbum.RealHeader as LocalAlbumFirstLevelHeaderButton;
            if (albumLocal != null)
            {
                albumLocal.m_ImportLocalButton.IsEnabled = true;

                if (null != albumLocal.ShadowHeader && null != albumLocal.ShadowHeader.m_ImportLocalButton)
                {
                    albumLocal.ShadowHeader.m_ImportLocalButton.IsEnabled = true;
                }
            }
            
            GlobalManager.g_MainWindow.PART_MyAlbumsControl.ImportFolderTipHyper.IsEnabled = true;

            GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_LocalAlbum.IsExpanded = true;

            // Clears the ScanSuspend flag, which the Suspend case of
            // GlobalManager.ProcessImportThreadAndScanThread sets.
            FileProcessAssistant.UniqueInstance.ScanSuspend = false;
        }//end EndImport()


        public void BeginImportStoryBoard()
        {
            GlobalManager.g_MainWindow.PART_MyAlbumsControl.ImportFolderProgControl.Visibility = Visibility.Visible;
            RotatingRing.BeginAnimation(new Uri("pack://siteoforigin:,,,/SysImage/ImportDirs_RotatingRing.gif"));

            if (FileProcessAssistant.UniqueInstance.ImportIsRun)
            {
                // The stop tooltip is set only while an import thread is running, and it is set
                // through the main window's instance of this control.
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.ImportFolderProgControl.CloseButtonToolTipStr = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_ImportDialog_StopImport");
            }
            
            if (beginStoryboard != null)
            {
                // Passing true makes the storyboard controllable, with the album control as its
                // containing element.
                beginStoryboard.Begin(GlobalManager.g_MainWindow.PART_MyAlbumsControl, true);
            }
        }//end BeginImportStoryBoard()
		
        public void EndImportStoryBoard()
        {
            RotatingRing.StopAnimation();
            if (stopStoryboard != null)
            {
                stopStoryboard.Begin(GlobalManager.g_MainWindow.PART_MyAlbumsControl, true);
            }
            else
            {
                // With no stop storyboard found, the strip is hidden directly instead of by
                // animation.
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.ImportFolderProgControl.Visibility = Visibility.Hidden;
            }
        }//end EndImportStoryBoard()
    }
}
