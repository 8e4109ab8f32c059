using System;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.NetLink;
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
        /// Logs out: the server drops the token, the account, auto log-in and the user's albums
        /// are let go and "Log in" works again; true once done.
        /// </summary>
        public bool AccountUserLogout()
        {
            AccountProcess.Logout(Guid.NewGuid(), new Callback());
            NetAlbumNormalHelper.UniqueInstance.ClearSessions();
            AccountInfo.CleanAll();
            AccountInfo.SetIsLoginIn(false);
            LoginAssistant.SetAutoLogin(false);

            NetAlbumDataOperations.SaveNetAlbumXML();
            FManagerDatas.m_NetAlbumXMLManage.SetXmlDocumentNull();
            FileManager.UniqueInstance.NetAlbumDataSource.ClearNetAlbumDataInfo();
            FileManager.UniqueInstance.NetAlbumDataSource.MyAccountName = string.Empty;
            NetAlbumSpaceShowDataSource.UniqueInstance.IsReady = false;
            FManagerDatas.s_MyFriendDataSource.FriendsCollection.Clear();
            FManagerDatas.s_FriendsPhotoList.RemoveAll();
            GlobalManager.g_MainWindow.SetDefaultAlbum();

            LoginAssistant.InitLoginControls(false);
            ShowControlsAfterLogout();
            return true;
        }
    }
}
