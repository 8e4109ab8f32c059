/*
 * Shows a notification dialog in one of two layouts picked by the constructor: a normal panel with
 * optional bold and plain text lines, or a size-limited panel that shows one of two fixed text
 * blocks. Each instance carries a Guid that the single button's click handler passes to
 * NESingleManager.DeleteWindowGuid. That handler then reactivates the main window, runs the
 * optional OK delegate, sets DialogResult when the window is modal, and closes. The three span
 * handlers open web pages in the default browser and show a modal error box, owned by the main
 * window, when the browser cannot be launched.
 */
using System;
using System.Windows;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Microsoft.Win32;


namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// SigletonWindow.xaml 的交互逻辑
    /// 适合于通知类的、相对独立单元的消息框，新出现的通知类窗口，会自动挤掉处于显示状态的通知窗口
    /// </summary>
    public partial class SigletonWindow : Window
    {
        /// <summary>
        /// Callback type for the OK button; it takes no arguments and returns nothing.
        /// </summary>
        public delegate void OKButtonDelegate();
        /// <summary>
        /// Public field; null means no callback. It is invoked before DialogResult is set and
        /// before Close, so the callback runs while this window is still open.
        /// </summary>
        public OKButtonDelegate m_OKButtonDelegate = null;
        /// <summary>
        /// Cleared by the click handler; the only other writer is IsShowProperty, so callers must
        /// set it to true themselves when showing the window.
        /// </summary>
        private bool m_bIsShow = false;
        private Guid m_guid;


        public SigletonWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Normal layout: a null or empty text argument collapses its line instead of leaving a
        /// blank gap. An empty button text falls back to the localized OK string. The button is
        /// made the default, so Enter triggers it.
        /// </summary>
        public SigletonWindow(Guid guid, string title, string boldText, string normalText, string buttonText1)
            : this()
        {
            NormalErrorPanel.Visibility = Visibility.Visible;
            SizeLimitedErrorPanel.Visibility = Visibility.Collapsed;
            m_guid = guid;
            this.Title = title;

            if (string.IsNullOrEmpty(boldText))
            {
                Control_Text1.Visibility = Visibility.Collapsed;
            }
            else
            {
                Control_Text1.Text = boldText;
            }


            if (string.IsNullOrEmpty(normalText))
            {
                Control_Text2.Visibility = Visibility.Collapsed;
            }
            else
            {
                Control_Text2.Text = normalText;
            }

            if (string.IsNullOrEmpty(buttonText1))
            {
                Control_Button1.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
            }
            else
            {
                Control_Button1.Content = buttonText1;
            }

            Control_Button1.IsDefault = true;
        }

        /// <summary>
        /// Size-limited layout: boldText goes to Control_Text3, and sizeLimited=true shows
        /// Control_Text4 and hides Control_Text5, while false does the reverse. Button text and
        /// default handling match the other constructor.
        /// </summary>
        public SigletonWindow(Guid guid, string title, string boldText, string buttonText1, bool sizeLimited)
            : this()
        {
            m_guid = guid;
            this.Title = title;
            if (string.IsNullOrEmpty(boldText))
            {
                Control_Text3.Visibility = Visibility.Collapsed;
            }
            else
            {
                Control_Text3.Text = boldText;
            }
            
            NormalErrorPanel.Visibility = Visibility.Collapsed;
            SizeLimitedErrorPanel.Visibility = Visibility.Visible;
            if (sizeLimited)
            {
                Control_Text4.Visibility = Visibility.Visible;
                Control_Text5.Visibility = Visibility.Collapsed;
            }
            else
            {
                Control_Text4.Visibility = Visibility.Collapsed;
                Control_Text5.Visibility = Visibility.Visible;
            }

            if (string.IsNullOrEmpty(buttonText1))
            {
                Control_Button1.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
            }
            else
            {
                Control_Button1.Content = buttonText1;
            }

            Control_Button1.IsDefault = true;
        }

        #region properties

        /// <summary>
        /// The click handler hands the current value to DeleteWindowGuid, so whatever is stored
        /// here at click time is the Guid removed.
        /// </summary>
        public Guid GuidFlagProperty
        {
            set
            {
                m_guid = value;
            }
            get
            {
                return m_guid;
            }
        }

        /// <summary>
        /// Plain flag; setting it does not show or hide the window.
        /// </summary>
        public bool IsShowProperty
        {
            set
            {
                m_bIsShow = value;
            }
            get
            {
                return m_bIsShow;
            }
        }

        #endregion

        /// <summary>
        /// event handling
        /// </summary>
        private void Control_Button1_Click(object sender, RoutedEventArgs e)
        {

            // Bookkeeping is done before the delegate runs and before closing, so the callback
            // already sees this window as not shown and its Guid as deleted.
            m_bIsShow = false;
            NESingleManager.UniqueInstance.DeleteWindowGuid(m_guid);
            Application.Current.MainWindow.Activate();
            if (null != m_OKButtonDelegate)
            {
                m_OKButtonDelegate();
            }


            // WPF lets DialogResult be set only on a window opened with ShowDialog and throws
            // otherwise; the IsModel check guards that, and any exception that still occurs is
            // logged rather than stopping Close.
            if (PhoebeGlobalUtil.IsModel(this))
            {
                try
                {
                    this.DialogResult = true;
                }
                catch (Exception exc)
                {
                    PhoebeGlobalTrace.WriteMsgLog(exc.Message, true);
                }
            }

            Close();
        }

        #region helper methods

        /// <summary>
        /// SetMsgBoxIcon
        /// </summary>
        public void SetMsgBoxIcon(MsgBoxWindowType type)
        {
            
            // Types other than these three leave the icon unchanged; a missing resource key or a
            // resource that is not an ImageSource leaves Source null because of the "as" cast.
            if (type == MsgBoxWindowType.Information)
            {
                MsgBoxIcon.Source = Application.Current.Resources["MsgBoxWinIcon_Tip"] as System.Windows.Media.ImageSource;
            }
            else if (type == MsgBoxWindowType.Warning)
            {
                MsgBoxIcon.Source = Application.Current.Resources["MsgBoxWinIcon_Warn"] as System.Windows.Media.ImageSource;
            }
            else if (type == MsgBoxWindowType.Error)
            {
                MsgBoxIcon.Source = Application.Current.Resources["MsgBoxWinIcon_Error"] as System.Windows.Media.ImageSource;
            }
        }
        #endregion

        #region span的MouseLeftButtonUp

        private void SpanUpdate_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            

            // The address is built from the account username, which appears in both the path and
            // the query string, plus the session token.
            string url = "http://photo.album.example/photo/clean/" + AccountInfo.username + "/?u=" + AccountInfo.username
                         + "&NTES_SESS=" + AccountInfo.token;
            // The error box is shown modally, so this handler blocks until the user dismisses it.
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(url))
            {
                MsgBoxWindow msgWindow = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"),
                         PhoebeGlobalUtil.GetStringByID("SID_Public_OpenBrowserError"),
                         "",
                         "",
                         PhoebeGlobalUtil.GetStringByID("SID_Public_OK"),
                         "");
                msgWindow.Owner = Application.Current.MainWindow;
                msgWindow.SetMsgBoxIcon(MsgBoxWindowType.Error);
                msgWindow.ShowMsgBox(true);
            }
        }

        private void SpanClean_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same pattern as the handler above, with a different page path on the same host.
            string url = "http://photo.album.example/photo/storage/" + AccountInfo.username + "/?u=" + AccountInfo.username
                         + "&NTES_SESS=" + AccountInfo.token;
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(url))
            {
                MsgBoxWindow msgWindow = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"),
                         PhoebeGlobalUtil.GetStringByID("SID_Public_OpenBrowserError"),
                         "",
                         "",
                         PhoebeGlobalUtil.GetStringByID("SID_Public_OK"),
                         "");
                msgWindow.Owner = Application.Current.MainWindow;
                msgWindow.SetMsgBoxIcon(MsgBoxWindowType.Error);
                msgWindow.ShowMsgBox(true);
            }
        }

        private void SpanCancel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A fixed help page that uses no account data.
            string url = "http://help.album.example/07/0129/11/360I4UJQ007525K2.html";
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(url))
            {
                MsgBoxWindow msgWindow = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"),
                         PhoebeGlobalUtil.GetStringByID("SID_Public_OpenBrowserError"),
                         "",
                         "",
                         PhoebeGlobalUtil.GetStringByID("SID_Public_OK"),
                         "");
                msgWindow.Owner = Application.Current.MainWindow;
                msgWindow.SetMsgBoxIcon(MsgBoxWindowType.Error);
                msgWindow.ShowMsgBox(true);
            }
        }
        #endregion
    }
}
