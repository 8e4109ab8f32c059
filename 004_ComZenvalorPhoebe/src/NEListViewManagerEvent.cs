/*
 * Wires keyboard, mouse and command behaviour into two shared list views: the right-hand photo
 * list and the photo basket list. Init should run once, after both NEListViewManager instances
 * exist. It hooks KeyDown and assigns the click delegates on each list, and it registers a Ctrl+A
 * command for the ListView class. The handlers read the current album type and basket state from
 * FManagerDatas, and controls on GlobalManager.g_MainWindow. With these they decide whether to
 * delete photos, open the large photo view, trim the left-side selection or offer to add every
 * photo to the basket.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhotoEdit;


namespace Com.Zenvalor.Phoebe
{
    public class NEListViewManagerEvent
    {
        /// <summary>
        /// InitializeCommands creates this. Init has no guard, so each call adds another KeyDown
        /// handler and another class-level command binding.
        /// </summary>
        private static RoutedCommand m_SelectAllCommand = null;

        // 全局数据类型按钮事件方法
        public static void Init()
        {
            // 右侧照片列表注册事件
			NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.KeyDown += new KeyEventHandler(listView_KeyDown);
			// These are delegate fields that the list-view manager invokes. Assigning with =
			// replaces any earlier handler instead of adding one.
			NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.m_DoubleClickDelegate = new NEListViewManagerDelegate(NEListViewDoubleClick);
			NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.m_ClickDelegate = new NEListViewManagerDelegate(ShowToolTip);
			NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.m_PreViewLeftButtonDownDelegate = new GlobalDelegateWithNoArgs(DelegatePreviewLeftButtonDown);

            // 照片篮列表事件
			NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.InnerListView.KeyDown += new KeyEventHandler(listView_KeyDown);
			NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.m_DoubleClickDelegate = new NEListViewManagerDelegate(NEListViewDoubleClick);
			NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.m_ClickDelegate = new NEListViewManagerDelegate(ShowToolTip);
			NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.m_PreViewLeftButtonDownDelegate = new GlobalDelegateWithNoArgs(DelegatePreviewLeftButtonDown);

            // 初始化commands
            InitializeCommands();
        }

        /// <summary>
        /// Runs before a left press lands in a list. For the current album type, if its left-side
        /// list box has more than one item selected, it cuts the selection back to the first item
        /// and passes that selection to UpdateLeftToRigth. Any other album type leaves the
        /// selection untouched.
        /// </summary>
        private static void DelegatePreviewLeftButtonDown()
        {
			if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.AlbumBrowser)
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count > 1)
                {
                    // Removes from the end down to index 1, so the indices still to be visited
                    // stay valid as the list shrinks. With 3 selected, index 2 goes, then index 1,
                    // and index 0 stays.
                    for (int i = GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.Count - 1; i >= 1; i--)
                    {
                        GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems.RemoveAt(i);
                    }

					GlobalManager.g_MainWindow.UpdateLeftToRigth(GlobalManager.g_MainWindow.PART_MyAlbumsControl.LocalFolderListBox.SelectedItems, AlbumType.VelronexAlbumBrowser);
                }
            }
			else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.VelronexAlbumBrowser)
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count > 1)
                {
                    for (int i = GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.Count - 1; i >= 1; i--)
                    {
                        GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems.RemoveAt(i);
                    }

					GlobalManager.g_MainWindow.UpdateLeftToRigth(GlobalManager.g_MainWindow.PART_MyAlbumsControl.NetAlbumListBox.SelectedItems, AlbumType.VelronexAlbumBrowser);
                }
            }
			else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.PrintProjectAlbumBrowser)
            {
                if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems.Count > 1)
                {
                    for (int i = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems.Count - 1; i >= 1; i--)
                    {
                        GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems.RemoveAt(i);
                    }

					GlobalManager.g_MainWindow.UpdateLeftToRigth(GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems, AlbumType.VelronexAlbumBrowser);
                }
            }
        }

        private static void InitializeCommands()
        {
            // Command for Ctrl+A
            m_SelectAllCommand = new RoutedCommand("SelectAllCommand", typeof(ListView));
            // Registered on the ListView class, so every ListView in the application, the basket
            // list included, gets Ctrl+A. The Name check in the handler limits the basket offer to
            // the right photo list.
            CommandManager.RegisterClassCommandBinding(typeof(ListView), new CommandBinding(m_SelectAllCommand, new ExecutedRoutedEventHandler(OnSelectAllCommand)));
            CommandManager.RegisterClassInputBinding(typeof(ListView), new InputBinding(m_SelectAllCommand,
                                                     new KeyGesture(Key.A, ModifierKeys.Control)));
        }

        /// <summary>
        /// Selects every item first. After that, and only under the conditions below, it asks
        /// whether to add them all to the basket.
        /// </summary>
        private static void OnSelectAllCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ListView lv = sender as ListView;
            lv.SelectAll();

            // Offering to add everything to the basket happens only in the right photo list, with
            // the basket collapsed, and outside search results, print projects and shared
            // albums.
            if (lv != null && lv.Name == "photosItemsControl" &&
				FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed &&
				FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.SearchResult &&
				FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.PrintProjectAlbumBrowser && 
				FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.ShareAlbumBrowser)
            {
                MsgBoxWindow mwin = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_PhotosBasket_AddAllToBasket"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "", PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                mwin.Owner = Application.Current.MainWindow;
                mwin.SetMsgBoxIcon(MsgBoxWindowType.Normal);

                (mwin.ShowMsgBox(true) == true ? (Action)delegate()
                {
                    foreach (RightShowPhoto item in lv.Items)
                    {
                        FManagerDatas.s_PhotosBasketDataSource.AddPhotoToBasket(new BasketPhoto(item.PhotoProperty));
                    }
					//分析数据
					Analysis.UniqueInstance.PostUserMessage(PostMessageType.TOOLBARCLICK_ADDALL2BASKET);
                } : delegate { })();
            }
        }

        /// <summary>
        /// Handles only Delete and Return for both list views. Other keys fall through the switch
        /// with no effect.
        /// </summary>
        private static void listView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // 删除控制 Delete
                case Key.Delete:

                    // Delete held with Ctrl plus either Alt key returns at once. Ctrl+Delete or
                    // Alt+Delete alone still continue on to deletion.
                    if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) ||
                        e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
                    {
                        if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt))
                            return;
                        if (e.KeyboardDevice.IsKeyDown(Key.RightAlt))
                            return;
                    }

                    // The right list is told apart from the basket list by its Name,
                    // photosItemsControl. Any other sender is treated as the basket.
                    ListView sourceView = sender as ListView;
                    // 右侧删除控制,当在右侧大图模式情况下无效
                    if (sourceView.Name == "photosItemsControl")
                    {
						// Right-list deletion covers only the VelronexAlbumBrowser, AlbumBrowser
						// and Local album types, and only while the large photo view is collapsed.
						// Other album types delete nothing.
						if (AlbumType.VelronexAlbumBrowser == FManagerDatas.s_lstPhotosShow.AlbumType)
                        {
                            // 如果在网络相册中，就进行网络相册相关的删除方法
                            if (GlobalManager.g_MainWindow.RightDisplayPhotoControl.Visibility != Visibility.Collapsed)
                            {
                                return;
                            }
                            NetAlbumManage.DeleteAlbumPhoto();
                        }
						else if (AlbumType.AlbumBrowser == FManagerDatas.s_lstPhotosShow.AlbumType || 
							 AlbumType.Local == FManagerDatas.s_lstPhotosShow.AlbumType)
						{
							 if (GlobalManager.g_MainWindow.RightDisplayPhotoControl.Visibility != Visibility.Collapsed)
                            {
                                return;
                            }
                            LocalFolderManage.DeleteLocalPhoto(true);
						}
                    }
                    // 照片篮删除控制
                    else
                    {
                        // Walks the selection from the last item to the first, because removing a
                        // photo from the basket can shrink SelectedItems. With 2 selected, index 1
                        // is removed before index 0.
                        for (int i = sourceView.SelectedItems.Count; i > 0; i--)
                        {
                            int nSelectedIndex = i - 1;
                            BasketPhoto photo = sourceView.SelectedItems[nSelectedIndex] as BasketPhoto;
                            if (photo != null && photo is BasketPhoto)
                            {
                                // 删除选中列表里照片
                                FManagerDatas.s_PhotosBasketDataSource.RemovePhoto((BasketPhoto)photo);
                            }
                        }
                    }
                    break;
                case Key.Return:
                    // Return opens the right list's selected photo in the large view, unless that
                    // view is already visible. It reads the right photo list whichever list raised
                    // the key.
                    if (GlobalManager.g_MainWindow.RightDisplayPhotoControl.Visibility != Visibility.Visible)
                    {
                        int nSelectionIndex = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedIndex;
                        // SelectedIndex is -1 when nothing is selected, so nothing opens.
                        if (nSelectionIndex < 0)
                            return;
                        else
                        {
                            // 打开选中的照片，并且显示出来
                            GlobalManager.g_MainWindow.RightDisplayPhotoControl.DisplaySelectedPhoto(nSelectionIndex, NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.Items,
                                BigShowPhotoFromEnum.Right);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Ignores its argument. It shows the basket-locked tip beside the basket button for 1.5
        /// seconds, at the button's left middle.
        /// </summary>
        private static void ShowToolTip(DelegateBasePostArgs args)
        {
            // 照片篮此时如果被锁定，弹出提示
            ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_Basket_LockedPhoto"),
                                    GlobalManager.g_MainWindow.PART_PhotosBasketButton,
                                    GlobalManager.g_MainWindow.PART_PhotosBasketButton.ToolTip,
                                    TimeSpan.FromSeconds(1.5),
                                    ErrorTipPositions.LeftMiddle);
        }

        /// <summary>
        /// Opens the photo at the clicked index in the large view, using the items of the list that
        /// raised the event. The control name tells the right list from the basket, and argument
        /// types other than NEListViewDoubleClickArgs are ignored.
        /// </summary>
        private static void NEListViewDoubleClick(DelegateBasePostArgs args)
        {
            if (args is NEListViewDoubleClickArgs)
            {
                // 来源于右侧照片列表
                if ((args as NEListViewDoubleClickArgs).m_sControlName == "photosItemsControl")
                {
                    GlobalManager.g_MainWindow.RightDisplayPhotoControl.DisplaySelectedPhoto((args as NEListViewDoubleClickArgs).m_Index,
                        NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.Items, BigShowPhotoFromEnum.Right);
                }
                    // 来源于照片篮
                else
                {
                    GlobalManager.g_MainWindow.RightDisplayPhotoControl.DisplaySelectedPhoto((args as NEListViewDoubleClickArgs).m_Index,
                        NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.InnerListView.Items, BigShowPhotoFromEnum.Basket);
                }
            }
        }
    }
}
