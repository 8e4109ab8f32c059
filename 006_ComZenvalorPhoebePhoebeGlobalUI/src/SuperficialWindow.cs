/*
 * Shows small notification windows in the tray corner for finished uploads and downloads, a full
 * disk and a ready update, through a single lazily created controller. The controller keeps at
 * most one window per kind in an array indexed by the kind's int value. It closes the previous
 * window of a kind before showing a new one and clears the slot when that window closes. Each
 * window builds its content in code and places itself at the work area's bottom right once laid
 * out. Upload, download and file-watch kinds auto-close after eight seconds. On close a window
 * reports to an optional update delegate whether its link was clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// Sent with the link of an upload notification: the album the photos went to.
    /// </summary>
    public class UploadSuperficailWindowEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Set once by the constructor and passed to the link handler unchanged.
        /// </summary>
        public long AlbumID;

        public UploadSuperficailWindowEventArgs(long albumID)
        {
            AlbumID = albumID;
        }
    }

    /// <summary>
    /// Sent with the link of a download notification: the folder the photos went to.
    /// </summary>
    public class DownloadSuperficailWindowEventArgs : RoutedEventArgs
    {
        public Guid FolderGuid;

        public DownloadSuperficailWindowEventArgs(Guid folderGuid)
        {
            FolderGuid = folderGuid;
        }
    }

    /// <summary>
    /// The small notification shown above the tray when a transfer ends, the disk is full or an
    /// update is ready. Its link calls the handler it was given; a click elsewhere brings the
    /// main window up. Transfer notices close by themselves after a while.
    /// </summary>
    public class SuperficialWindow : Window
    {
        /// <summary>
        /// Only upload, download and file-watch notices start the timer that uses this.
        /// </summary>
        private const int AUTO_HIDE_SECONDS = 8;

        private SuperficialWindowShowType m_ShowType;
        private DoLinkDelegateHander m_DoLinkDelegate;
        /// <summary>
        /// Handed as-is to m_DoLinkDelegate when the link is clicked.
        /// </summary>
        private RoutedEventArgs m_LinkArgs;
        private DispatcherTimer m_HideTimer = null;
        /// <summary>
        /// Set by the link click before the window closes. This makes the mouse-up handler ignore
        /// that click and lets the Closed handler report it.
        /// </summary>
        private bool m_bLinkClicked = false;

        /// <summary>
        /// Assigned by the controller after construction; when it is null, a click on the window
        /// only closes it.
        /// </summary>
        public AccessPhoebeDelegate m_AccessPhoebeDelegate = null;
        /// <summary>
        /// Assigned only for the update notice, and only after Show.
        /// </summary>
        public UpdateHideCompletedDelegate m_UpdateHideDelegate = null;

        public SuperficialWindow(SuperficialWindowShowType showType, SuperficialWindowImageFlag imageFlag, string sMessage,
            string sLinkText, DoLinkDelegateHander doLink, RoutedEventArgs linkArgs)
        {
            m_ShowType = showType;
            m_DoLinkDelegate = doLink;
            m_LinkArgs = linkArgs;

            this.WindowStyle = WindowStyle.ToolWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;
            this.Topmost = true;
            // Setting ShowActivated to false keeps the notice from taking focus away from the
            // user's window.
            this.ShowActivated = false;
            this.Width = 260;
            // The width is fixed, and the height follows the wrapped text.
            this.SizeToContent = SizeToContent.Height;
            this.Title = PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_Title");

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(10);
            panel.Orientation = Orientation.Horizontal;

            TextBlock flagText = new TextBlock();
            flagText.FontSize = 20;
            flagText.Margin = new Thickness(0, 0, 10, 0);
            // Shows a check mark for success, a cross for failure and "!" for any other flag.
            flagText.Text = imageFlag == SuperficialWindowImageFlag.SuccessFlag ? "\u2714" : (imageFlag == SuperficialWindowImageFlag.FailedFlag ? "\u2716" : "!");
            flagText.Foreground = imageFlag == SuperficialWindowImageFlag.SuccessFlag ? Brushes.Green : (imageFlag == SuperficialWindowImageFlag.FailedFlag ? Brushes.Red : Brushes.DarkOrange);
            panel.Children.Add(flagText);

            TextBlock messageText = new TextBlock();
            messageText.TextWrapping = TextWrapping.Wrap;
            messageText.Width = 190;
            messageText.Inlines.Add(new Run(sMessage));
            // The link appears only when both a handler and link text are given;
            // DiskNotEnoughSupWin passes neither.
            if (doLink != null && !String.IsNullOrEmpty(sLinkText))
            {
                Hyperlink link = new Hyperlink(new Run(sLinkText));
                link.Click += Link_Click;
                messageText.Inlines.Add(new LineBreak());
                messageText.Inlines.Add(link);
            }
            panel.Children.Add(messageText);
            this.Content = panel;

            this.MouseLeftButtonUp += SuperficialWindow_MouseLeftButtonUp;
            this.Loaded += SuperficialWindow_Loaded;
            this.Closed += SuperficialWindow_Closed;
        }

        private void SuperficialWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Bottom right of the work area, above the tray.
            Rect workArea = SystemParameters.WorkArea;
            // ActualWidth and ActualHeight are known only after layout, which is why the window is
            // placed in Loaded. The 2-unit gap keeps it off the screen edge.
            this.Left = workArea.Right - this.ActualWidth - 2;
            this.Top = workArea.Bottom - this.ActualHeight - 2;

            if (m_ShowType == SuperficialWindowShowType.UPLOAD || m_ShowType == SuperficialWindowShowType.DOWNLOAD
                || m_ShowType == SuperficialWindowShowType.FILEWATCH)
            {
                m_HideTimer = new DispatcherTimer();
                m_HideTimer.Interval = TimeSpan.FromSeconds(AUTO_HIDE_SECONDS);
                m_HideTimer.Tick += HideTimer_Tick;
                m_HideTimer.Start();
            }
        }

        private void HideTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so the tick cannot repeat while the window closes.
            m_HideTimer.Stop();
            this.Close();
        }

        private void Link_Click(object sender, RoutedEventArgs e)
        {
            // Setting Handled stops the click from bubbling further.
            e.Handled = true;
            m_bLinkClicked = true;
            // Close runs before the handler, so every Closed handler sees m_bLinkClicked as true.
            // The controller's slot is also freed first, which lets the handler show a new notice
            // of the same kind.
            this.Close();
            m_DoLinkDelegate(m_LinkArgs);
        }

        private void SuperficialWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A link click also ends as a left-button-up on the window. Without this guard the
            // window would close twice and raise the main window.
            if (m_bLinkClicked)
            {
                return;
            }
            this.Close();
            if (m_AccessPhoebeDelegate != null)
            {
                m_AccessPhoebeDelegate(SuperficialWindowAccessPhoebeEnum.BringMainWindowTop);
            }
        }

        private void SuperficialWindow_Closed(object sender, EventArgs e)
        {
            // The timer is null for notice kinds that never started one.
            if (m_HideTimer != null)
            {
                m_HideTimer.Stop();
            }
            if (m_UpdateHideDelegate != null)
            {
                m_UpdateHideDelegate(m_bLinkClicked);
            }
        }
    }

    /// <summary>
    /// Shows the notifications, one window per kind: a new one of a kind replaces the old.
    /// </summary>
    public class SuperficialWindowController
    {
        /// <summary>
        /// Created on the first use of UniqueInstance, under s_Lock.
        /// </summary>
        private static SuperficialWindowController s_UniqueInstance = null;
        private static readonly object s_Lock = new object();

        /// <summary>
        /// Copied into every window this controller shows.
        /// </summary>
        public AccessPhoebeDelegate m_AccessPhoebeDelegate = null;
        /// <summary>
        /// Read at the moment a notice is shown, so set these before the matching call. A null
        /// value reaches the link handler as null.
        /// </summary>
        public UploadSuperficailWindowEventArgs m_UploadArgs = null;
        public DownloadSuperficailWindowEventArgs m_DownloadArgs = null;

        /// <summary>
        /// Has one slot per kind, indexed by (int)showType, so the kinds' values must run from 0 up
        /// to one less than the number of kinds.
        /// </summary>
        private SuperficialWindow[] m_Windows = new SuperficialWindow[Enum.GetValues(typeof(SuperficialWindowShowType)).Length];

        public static SuperficialWindowController UniqueInstance
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_UniqueInstance == null)
                    {
                        s_UniqueInstance = new SuperficialWindowController();
                    }
                    return s_UniqueInstance;
                }
            }
        }

        private SuperficialWindowController()
        {
        }

        public void UploadSuccessShowSupWin(DoLinkDelegateHander doLink)
        {
            ShowSupWin(SuperficialWindowShowType.UPLOAD, SuperficialWindowImageFlag.SuccessFlag,
                PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_UploadSuccess"),
                PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_UploadLink"), doLink, m_UploadArgs);
        }

        public void UploadFailedShowSupWin(long nFailed, DoLinkDelegateHander doLink)
        {
            // The failed count is inserted into the localized format string.
            ShowSupWin(SuperficialWindowShowType.UPLOAD, SuperficialWindowImageFlag.FailedFlag,
                String.Format(PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_UploadFailed"), nFailed),
                PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_UploadLink"), doLink, m_UploadArgs);
        }

        public void DownloadSuccessShowSupWin(DoLinkDelegateHander doLink)
        {
            ShowSupWin(SuperficialWindowShowType.DOWNLOAD, SuperficialWindowImageFlag.SuccessFlag,
                PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_DownloadSuccess"),
                PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_DownloadLink"), doLink, m_DownloadArgs);
        }

        public void DownloadFailedShowSupWin(long nFailed, DoLinkDelegateHander doLink)
        {
            ShowSupWin(SuperficialWindowShowType.DOWNLOAD, SuperficialWindowImageFlag.FailedFlag,
                String.Format(PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_DownloadFailed"), nFailed),
                PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_DownloadLink"), doLink, m_DownloadArgs);
        }

        /// <summary>
        /// An update is ready: the link starts it, and hideDelegate hears whether it was taken.
        /// </summary>
        public void UpdateShowSupWin(DoLinkDelegateHander doUpdate, UpdateHideCompletedDelegate hideDelegate)
        {
            SuperficialWindow window = ShowSupWin(SuperficialWindowShowType.UPDATE, SuperficialWindowImageFlag.InfoFlag,
                PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_Update"),
                PhoebeGlobalUtil.GetStringByID("SID_SuperficialWindow_UpdateLink"), doUpdate, new RoutedEventArgs());
            // Assigned after Show; it is read only when the window closes.
            window.m_UpdateHideDelegate = hideDelegate;
        }

        public void DiskNotEnoughSupWin()
        {
            ShowSupWin(SuperficialWindowShowType.DiskNotEnough, SuperficialWindowImageFlag.InfoFlag,
                PhoebeGlobalUtil.GetStringByID("SID_DiskFull_Tip"), null, null, null);
        }

        private SuperficialWindow ShowSupWin(SuperficialWindowShowType showType, SuperficialWindowImageFlag imageFlag, string sMessage,
            string sLinkText, DoLinkDelegateHander doLink, RoutedEventArgs linkArgs)
        {
            // Closing the old window runs its Closed delegate below, which frees its slot before
            // the new window takes it.
            SuperficialWindow oldWindow = m_Windows[(int)showType];
            if (oldWindow != null)
            {
                oldWindow.Close();
            }
            SuperficialWindow window = new SuperficialWindow(showType, imageFlag, sMessage, sLinkText, doLink, linkArgs);
            window.m_AccessPhoebeDelegate = m_AccessPhoebeDelegate;
            window.Closed += delegate(object sender, EventArgs e)
            {
                // A window clears the slot only while the slot still holds it, so it never removes
                // a newer window of the same kind.
                if (m_Windows[(int)showType] == window)
                {
                    m_Windows[(int)showType] = null;
                }
            };
            m_Windows[(int)showType] = window;
            // Show returns at once. The window stays until it is clicked, its timer fires, or a
            // newer notice of its kind replaces it.
            window.Show();
            return window;
        }
    }
}
