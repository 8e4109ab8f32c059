/*
 * Code-behind for a photo album list. Selecting a single photo copies its upload time, camera and
 * address into the detail text blocks. Double-clicking a group cover, marked by PhotoID 0, asks
 * the business controller for that group's photos.
 */
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// PaiPaiAlbumArea.xaml 的交互逻辑
    /// </summary>
    public partial class PaiPaiAlbumArea : UserControl
    {
        public PaiPaiAlbumArea()
        {
            InitializeComponent();

            this.photosItemsControl.SelectionChanged += new SelectionChangedEventHandler(this.photosItemsControl_SelectionChanged);
            this.photosItemsControl.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.photosItemsControl_MouseDoubleClick);
        }

        private void photosItemsControl_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a true double click acts; a third rapid click raises the event again with
            // ClickCount 3 and is ignored.
            if (e.ClickCount == 2)
            {
                // Acts on the list's current selection rather than hit-testing the mouse position.
                TheirRightShowPhoto photoInfo = this.photosItemsControl.SelectedItem as TheirRightShowPhoto;
                // A group's cover opens the group's pictures.
                if (photoInfo != null && photoInfo.PhotoID == 0)
                {
                    PaiPaiBusinessController.UniqueInstance.GetGroupPhotoIndex(photoInfo.GroupID);
                }
            }
        }

        private void photosItemsControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection or several selected, the detail blocks keep the last single
            // photo's text instead of clearing.
            if (this.photosItemsControl.SelectedItems.Count == 0)
                return;

            if (this.photosItemsControl.SelectedItems.Count > 1)
                return;

            TheirRightShowPhoto photoInfo = this.photosItemsControl.SelectedItem as TheirRightShowPhoto;
            this.UploadTimeBlock.Text = photoInfo.UploadTime;
            this.ShootCameraBlock.Text = photoInfo.Camera;
            this.ShootAddressBlock.Text = photoInfo.Address;
        }
    }
}
