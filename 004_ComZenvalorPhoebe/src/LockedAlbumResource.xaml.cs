/*
 * Handles the unlock button in the locked-album list. It unlocks the album bound to the clicked
 * row and selects that album in the manager for its album type. The encrypted-album expander
 * collapses once the locked list holds no items.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe
{
    public partial class LockedAlbumResource : ResourceDictionary
    {

        #region 响应方法
        private void LockedAlbumUnlockButton_Click(object sender, RoutedEventArgs e)
        {
            ListBox lockedAlbumListBox = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LockedAlbumListBox;
            if (lockedAlbumListBox == null)
                return;

            // the row whose button was pressed, which need not be the selected row
            LockedAlbumData albumData = (sender as FrameworkElement).DataContext as LockedAlbumData;
            if (albumData == null)
                return;

            LockAlbumOperations.UnlockAlbum(albumData);

            // Chosen albums go to the chose-album manager; every other album type goes to the
            // local folder manager.
            if (albumData.AlbumType == AlbumType.ChoseAlbum)
                GlobalManager.g_ChoseAlbumManage.SelectedAlbumItem(albumData.ID);
            else
                GlobalManager.g_LocalFolderManage.SelectedAlbumItem(albumData.ID);

            // This check runs after unlocking, so the expander closes only if the list is empty at
            // that point.
            if (lockedAlbumListBox.Items.Count <= 0)
            {
                GlobalManager.g_MainWindow.PART_MyAlbumsControl.PART_EncryptAlbum.IsExpanded = false;
            }
        }

        #endregion
    }
}
