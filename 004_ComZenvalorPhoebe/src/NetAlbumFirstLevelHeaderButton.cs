using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// The net album header: after log-in it shows the account and the account menu button
    /// (change account, log out, open in the browser, copy links); after log-out it hides them.
    /// Template parts PART_AccountName (TextBlock) and PART_AccountMenuButton (Button) are optional.
    /// </summary>
    class NetAlbumFirstLevelHeaderButton : FirstLevelHeaderButton
    {
        private TextBlock m_AccountName;
        private Button m_AccountMenuButton;

        public NetAlbumFirstLevelHeaderButton() : base()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_AccountName = Template.FindName("PART_AccountName", this) as TextBlock;
            m_AccountMenuButton = Template.FindName("PART_AccountMenuButton", this) as Button;
            if (m_AccountMenuButton != null)
            {
                m_AccountMenuButton.Click += new RoutedEventHandler(AccountMenuButton_Click);
            }
            if (AccountInfo.IsLoginIn())
            {
                ShowControlsAfterLogin();
            }
            else
            {
                ShowControlsAfterLogout();
            }
        }

        private void AccountMenuButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_AccountMenuButton.ContextMenu != null)
            {
                m_AccountMenuButton.ContextMenu.PlacementTarget = m_AccountMenuButton;
                m_AccountMenuButton.ContextMenu.IsOpen = true;
            }
        }

        public void ShowControlsAfterLogin()
        {
            if (m_AccountName != null)
            {
                m_AccountName.Text = AccountInfo.m_sFullusername;
                m_AccountName.Visibility = Visibility.Visible;
            }
            if (m_AccountMenuButton != null)
            {
                m_AccountMenuButton.Visibility = Visibility.Visible;
            }
        }

        private void ShowControlsAfterLogout()
        {
            if (m_AccountName != null)
            {
                m_AccountName.Text = string.Empty;
                m_AccountName.Visibility = Visibility.Collapsed;
            }
            if (m_AccountMenuButton != null)
            {
                m_AccountMenuButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The header's part of logging out; true once the account is no longer shown.
        /// </summary>
        public bool AccountUserLogout()
        {
            ShowControlsAfterLogout();
            return true;
        }
    }
}
