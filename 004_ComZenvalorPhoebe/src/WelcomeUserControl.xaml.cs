/*
 * Welcome page. Clicking the home-page link opens the site in the default browser. If the browser
 * cannot be launched, an error tip appears beside LinkPageTextBox. A pagehome analytics message is
 * posted either way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Microsoft.Win32;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe {
    /// <summary>
    /// Interaction logic for WelcomeUserControl.xaml
    /// </summary>
    public partial class WelcomeUserControl : UserControl {
        public WelcomeUserControl() {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(WelcomeWindow_Loaded);
        }

        #region Event Handler

        private void WelcomeWindow_Loaded(object sender, RoutedEventArgs e) {

        }

        private void PART_HomePage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (PhoebeGlobalUtil.OpenURLbyDefaultBrowser("http://www.photohome.example") == false) {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), LinkPageTextBox);
            }
            // Posted whether or not the browser opened.
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.pagehome, "pagehome");
        }

        #endregion Event Handler
    }
}
