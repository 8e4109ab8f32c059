/*
 * A message dialog with two layouts: a normal panel with a bold line and a plain line, and a
 * size-limited panel that shows one of two fixed texts chosen by a flag. Each instance carries a
 * Guid. Clicking OK clears the shown flag, removes that Guid through NESingleManager, activates
 * the main window, runs the optional OK callback, sets DialogResult when shown modally, and
 * closes. Three link handlers open account or help pages in the default browser, and show an error
 * box when the browser cannot be launched.
 */
using System;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Media;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    public partial class SigletonWindow : Window
    {
        /// <summary>
        /// Nothing in this class sets this true; callers set it through IsShowProperty, and the OK
        /// click resets it.
        /// </summary>
        private bool m_bIsShow;

        /// <summary>
        /// Passed to NESingleManager.DeleteWindowGuid when OK is clicked.
        /// </summary>
        private Guid m_guid;

        /// <summary>
        /// Optional callback that runs on OK, after the main window is activated and before this
        /// window closes.
        /// </summary>
        public OKButtonDelegate m_OKButtonDelegate;

        public SigletonWindow()
        {
            // Both other constructors chain here, so the XAML elements exist before they are
            // configured.
            InitializeComponent();
        }

        // 消息提示的窗口
        public SigletonWindow(Guid guid, string title, string boldText, string normalText, string buttonText1)
            : this()
        {
            this.NormalErrorPanel.Visibility = Visibility.Visible;
            this.SizeLimitedErrorPanel.Visibility = Visibility.Collapsed;

            this.m_guid = guid;

            this.Title = title;

            // An empty line is collapsed rather than left as a blank gap.
            if (string.IsNullOrEmpty(boldText))
                this.Control_Text1.Visibility = Visibility.Collapsed;
            else this.Control_Text1.Text = boldText;

            if (string.IsNullOrEmpty(normalText))
                this.Control_Text2.Visibility = Visibility.Collapsed;
            else this.Control_Text2.Text = normalText;

            // With no caption given, the button falls back to the localized OK string.
            if (string.IsNullOrEmpty(buttonText1))
                this.Control_Button1.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
            else this.Control_Button1.Content = buttonText1;
            // IsDefault lets Enter trigger the button.
            this.Control_Button1.IsDefault = true;
        }

        // 消息提示的窗口
        public SigletonWindow(Guid guid, string title, string boldText, string buttonText1, bool sizeLimited)
            : this()
        {
            // This overload is picked over the normal one only by its bool fifth argument; a
            // string in that position selects the other constructor.
            this.m_guid = guid;

            this.Title = title;

            if (string.IsNullOrEmpty(boldText))
                this.Control_Text3.Visibility = Visibility.Collapsed;
            else this.Control_Text3.Text = boldText;

            this.NormalErrorPanel.Visibility = Visibility.Collapsed;
            this.SizeLimitedErrorPanel.Visibility = Visibility.Visible;

            // Exactly one of the two fixed texts is visible: Text4 when sizeLimited is true, Text5
            // otherwise.
            if(sizeLimited)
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
                this.Control_Button1.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
            else this.Control_Button1.Content = buttonText1;
            this.Control_Button1.IsDefault = true;
        }

        // 遵守C#类属性书写规则创建的类属性
        #region Property

        public Guid GuidFlagProperty
        {
            get { return this.m_guid; }
            set { this.m_guid = value; }
        }

        // 是否正在显示
        public bool IsShowProperty
        {
            get { return this.m_bIsShow; }
            set { this.m_bIsShow = value; }
        }

        #endregion

        // 遵守C#事件绑定规则创建的事件
        #region Event

        private void Control_Button1_Click(object sender, RoutedEventArgs e)
        {
            this.m_bIsShow = false;
            NESingleManager.UniqueInstance.DeleteWindowGuid(this.m_guid);

            // m_OKButtonDelegate调用之前应该把主界面显示出来。
            Application.Current.MainWindow.Activate();

            // 处理委托
            if (m_OKButtonDelegate != null)
                m_OKButtonDelegate();

            // DialogResult can only be set on a window opened with ShowDialog, where setting it
            // also closes the window. The modal check and the logged catch keep this click from
            // failing.
            if (PhoebeGlobalUtil.IsModel(this))
            {
                try
                {
                    this.DialogResult = true;
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                }
            }

            this.Close();
        }

        /// <summary>
        /// Icons come from application resources and become null if the key is missing or not an
        /// ImageSource. Any other type leaves the icon unchanged.
        /// </summary>
        public void SetMsgBoxIcon(MsgBoxWindowType type)
        {
            switch (type)
            {
                case MsgBoxWindowType.Information:
                    MsgBoxIcon.Source = Application.Current.Resources["MsgBoxWinIcon_Tip"] as ImageSource;
                    break;
                case MsgBoxWindowType.Warning:
                    MsgBoxIcon.Source = Application.Current.Resources["MsgBoxWinIcon_Warn"] as ImageSource;
                    break;
                case MsgBoxWindowType.Error:
                    MsgBoxIcon.Source = Application.Current.Resources["MsgBoxWinIcon_Error"] as ImageSource;
                    break;
                default: break;
            }
        }

        private void SpanUpdate_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Builds the account page address from the username, with the session token carried in
            // the query string.
            string url = @"http://photo.example/photo/storage/" + AccountInfo.username + @"/?u=" + AccountInfo.username + @"&NTES_SESS=" + AccountInfo.token;
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(url))
            {
                // On failure, a modal error box owned by the main window is shown instead.
                MsgBoxWindow mbw = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), PhoebeGlobalUtil.GetStringByID("SID_Public_OpenBrowserError"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                mbw.Owner = Application.Current.MainWindow;
                mbw.SetMsgBoxIcon(MsgBoxWindowType.Error);
                mbw.ShowMsgBox(true);
            }
        }

        private void SpanClean_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same flow as the update link but with a different path.
            string url = @"http://photo.example/photo/clean/" + AccountInfo.username + @"/?u=" + AccountInfo.username + @"&NTES_SESS=" + AccountInfo.token;
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(url))
            {
                MsgBoxWindow mbw = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), PhoebeGlobalUtil.GetStringByID("SID_Public_OpenBrowserError"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                mbw.Owner = Application.Current.MainWindow;
                mbw.SetMsgBoxIcon(MsgBoxWindowType.Error);
                mbw.ShowMsgBox(true);
            }
        }

        private void SpanCancel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A fixed help page that carries no account data.
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(@"http://help.example/07/0129/11/360I4UJQ007525K2.html"))
            {
                MsgBoxWindow mbw = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), PhoebeGlobalUtil.GetStringByID("SID_Public_OpenBrowserError"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                mbw.Owner = Application.Current.MainWindow;
                mbw.SetMsgBoxIcon(MsgBoxWindowType.Error);
                mbw.ShowMsgBox(true);
            }
        }

        #endregion

        #region delegate

        /// <summary>
        /// Parameterless callback type nested in the window, so callers name it
        /// SigletonWindow.OKButtonDelegate.
        /// </summary>
        public delegate void OKButtonDelegate();

        #endregion
    }
}
