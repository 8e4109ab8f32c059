using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe
{
    public partial class LockedAlbumResource : ResourceDictionary
    {

        #region 响应方法
        private void LockedAlbumUnlockButton_Click(object sender, RoutedEventArgs e)
        {
            // The handler lives in a resource dictionary, so it reaches the list through the main
            // window.
            ListBox lockedAlbumListBox = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LockedAlbumListBox;
            if (lockedAlbumListBox == null)
                return;

            LockedAlbumData albumData = lockedAlbumListBox.SelectedItem as LockedAlbumData;
            if (albumData == null)
                return;

            LockAlbumOperations.UnlockAlbum(albumData);

            GlobalManager.g_LocalFolderManage.SelectedAlbumItem(albumData.ID);

            // Once the locked list has no items, the encrypted-album expander is collapsed.
            if (lockedAlbumListBox.Items.Count <= 0)
            {
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_EncryptAlbum.IsExpanded = false;
            }
        }

        #endregion
    }
}
