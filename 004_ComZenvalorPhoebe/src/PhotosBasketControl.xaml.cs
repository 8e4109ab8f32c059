/*
 * A WPF user control for the photo basket. It hands its ListView to the shared
 * NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance, then uses that instance to find
 * photos under the pointer or among the selected items. Every removal or clearing goes through
 * FManagerDatas.s_PhotosBasketDataSource, never straight through the list. CheckNetPhotoandRemove
 * is public so other code can ask whether net-album photos may be dropped before going on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe
{
    public partial class PhotosBasketControl : UserControl
    {
        public PhotosBasketControl()
        {
            // Init must come after InitializeComponent, because PART_PhotosBasketLisViewControl
            // and its ContextMenu only exist once the XAML has loaded.
            InitializeComponent();
            Init();
        }

        private void delete_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The position is measured against the inner ListView; when the click is not over an
            // item the lookup gives null and nothing is removed.
            BasketPhoto Photo_instance = NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.GetItemAtLocation(e.GetPosition((IInputElement)NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.InnerListView));
            if (Photo_instance != null)
            {
                FManagerDatas.s_PhotosBasketDataSource.RemovePhoto(Photo_instance);
            }
        }

        private void Init()
        {
            // From here on, every lookup made through the shared manager works on this control's
            // ListView.
            NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.InnerListView = PART_PhotosBasketLisViewControl;

            ((MenuItem)(PART_PhotosBasketLisViewControl.ContextMenu.Items[(int)BasketMenuItems.Remove])).Click += new System.Windows.RoutedEventHandler(Menu_Remove_Click);
            ((MenuItem)(PART_PhotosBasketLisViewControl.ContextMenu.Items[(int)BasketMenuItems.Clear])).Click += new System.Windows.RoutedEventHandler(Menu_Clear_Click);
        }


        private void Menu_Remove_Click(object sender, RoutedEventArgs e)
        {
            // Removes each selected photo; a null or empty selection does nothing.
            ArrayList SelectedBasketPhotoDataList = NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.GetSelectedItemData();
            if (SelectedBasketPhotoDataList != null
                && SelectedBasketPhotoDataList.Count > 0)
            {
                foreach (BasketPhoto Basket_Photo_instance in SelectedBasketPhotoDataList)
                {
                    if (Basket_Photo_instance != null)
                    {
                        FManagerDatas.s_PhotosBasketDataSource.RemovePhoto(Basket_Photo_instance);
                    }
                }
            }


        }

        private void Menu_Clear_Click(object sender, RoutedEventArgs e)
        {
            FManagerDatas.s_PhotosBasketDataSource.CleanPhotos();
        }

        private void PART_PhotosBasketLisViewControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The Remove entry is enabled only when the context menu opens over an actual photo,
            // while Clear stays available.
            BasketPhoto Photo_instance = NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.GetItemAtLocation(MouseUtilities.GetMousePosition(PART_PhotosBasketLisViewControl));
            if (Photo_instance == null)
            {
                ((MenuItem)(PART_PhotosBasketLisViewControl.ContextMenu.Items[(int)BasketMenuItems.Remove])).IsEnabled = false;
            }
            else
            {
                ((MenuItem)(PART_PhotosBasketLisViewControl.ContextMenu.Items[(int)BasketMenuItems.Remove])).IsEnabled = true;
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            GlobalManager.g_MainWindow.ClosePhotosBasket();
        }

        private void PhotosRightClick(object sender, MouseEventArgs e)
        {
            BasketPhoto Photo_instance = NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.GetItemAtLocation(e.GetPosition((IInputElement)NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.InnerListView));
            ListViewItem listviewitem = NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.InnerListView.ItemContainerGenerator.ContainerFromItem(Photo_instance) as ListViewItem;
            if (listviewitem != null)
            {
                // When the photo under the pointer is already selected, the event is marked
                // handled and returned from, so handlers further along the route do not act on it.
                if (listviewitem.IsSelected)
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true when it is fine to go on: either there were no net-album photos, or the
        /// user confirmed and they were removed. It returns false when the user cancels.
        /// </summary>
        public bool CheckNetPhotoandRemove()
        {
            ArrayList must_remove_photos = new ArrayList();
            // The scan walks the items from last to first, so the collected photos, and the later
            // removals, run in reverse list order.
            for (int i = NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.itemsSource.Count - 1; i >= 0; i--)
            {
                BasketPhoto Photo_instance = NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.itemsSource[i];
                if (Photo_instance.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
                {
                    must_remove_photos.Add(Photo_instance);
                }
            }
            if (must_remove_photos.Count > 0)
            {
                MsgBoxWindow msgBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_LogoutwithNetPhoto_Tip"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_Exit"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                msgBox.Owner = Application.Current.MainWindow;
                msgBox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                bool? ret = msgBox.ShowMsgBox(true);
                // This is true only when the dialog returns true; false or null counts as cancel
                // and leaves the basket as it was, since nothing is removed before this point.
                if (ret.GetValueOrDefault() && ret.HasValue)
                {
                    foreach (BasketPhoto b_photo in must_remove_photos)
                    {
                        FManagerDatas.s_PhotosBasketDataSource.RemovePhoto(b_photo);
                    }

                    return true;
                }
                else
                {
                    return false;
                }

            }
            return true;
        }
    }
}
