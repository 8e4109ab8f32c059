/*
 * Provides the left navigation pane of the photo library. It shows net albums, local folders (as a
 * list and as a tree), locked albums, print projects and chosen albums, and keeps a single
 * selection across all of them. When the user selects something, it clears every other list, sets
 * `GlobalManager.g_MainWindow.MainWindowRightShowType` and passes the selected items to
 * `UpdateLeftToRigth`. That same window object, along with the static
 * `LocalTreeViewData.s_SelectedItem`, the `FManagerDatas` collections and `OptionsManager`, is
 * state it shares with the rest of the program. The constructor runs `InitializeComponent` first,
 * and `OnApplyTemplate` then finds the login and register parts and binds the count and state
 * properties to the list boxes. Delete keys are turned into Click events on items of the folder
 * and album context menus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PrintPhotoControl;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// 个人图书馆控件，对应左侧导航栏
    /// </summary>
    public partial class MyAlbumsControl : ContentControl
    {           
        #region 依赖属性定义

        /// <summary>
        /// 当前网络相册数
        /// </summary>
        public int NetAlbumCount
        {
            get { return (int)GetValue(NetAlbumCountProperty); }
            set { SetValue(NetAlbumCountProperty, value); }
        }

        /// <summary>
        /// Registered with a default of 0. `OnApplyTemplate` binds it to `ItemsSource.Count` of
        /// `NetAlbumListBox`, so if that list's source holds 5 albums the property reads 5. It
        /// stays at 0 until the binding exists and can resolve.
        /// </summary>
        public static readonly DependencyProperty NetAlbumCountProperty =
            DependencyProperty.Register("NetAlbumCount", typeof(int), typeof(MyAlbumsControl), new PropertyMetadata(0));




        /// <summary>
        /// 当前个人相册数
        /// </summary>
        public int LocalAlbumCount
        {
            get { return (int)GetValue(LocalAlbumCountProperty); }
            set { SetValue(LocalAlbumCountProperty, value); }
        }

        /// <summary>
        /// Default 0, and set the same way: `OnApplyTemplate` binds it to `ItemsSource.Count` of
        /// `LocalFolderListBox`.
        /// </summary>
        public static readonly DependencyProperty LocalAlbumCountProperty =
            DependencyProperty.Register("LocalAlbumCount", typeof(int), typeof(MyAlbumsControl), new PropertyMetadata(0));



        /// <summary>
        /// 当前加载相册状态
        /// </summary>
        public LoadNetAlbumStateEnum CurrentNetAlbumLoadState
        {
            get { return (LoadNetAlbumStateEnum)GetValue(CurrentNetAlbumLoadStateProperty); }
            set { SetValue(CurrentNetAlbumLoadStateProperty, value); }
        }

        /// <summary>
        /// Starts at `LoadNetAlbum_Init` and is bound in `OnApplyTemplate` to
        /// `DataContext.LoadNetAlbumState` of `NetAlbumListBox`. `ListBox_SelectionChanged` resets
        /// that state to Init through `s_NetAlbumDataSource` whenever a non-net list takes the
        /// selection.
        /// </summary>
        public static readonly DependencyProperty CurrentNetAlbumLoadStateProperty =
            DependencyProperty.Register("CurrentNetAlbumLoadState", typeof(LoadNetAlbumStateEnum), typeof(MyAlbumsControl), new PropertyMetadata(LoadNetAlbumStateEnum.LoadNetAlbum_Init));      
        
        
        
        /// <summary>
        /// 快捷键是否显示打印界面依赖属性
        /// </summary>
        public bool IsShowInfo
        {
            // Not set directly here. `OnApplyTemplate` binds it to `DataContext.IsShowInfo` of
            // `PrintProjectsListBox`, and it keeps its default of false until that path resolves.
            get { return (bool)GetValue( IsShowInfoProperty ); }
            set { this.SetValue( IsShowInfoProperty, value ); }
        }
        // 注册
        public static readonly DependencyProperty IsShowInfoProperty =
            DependencyProperty.Register( "IsShowInfo",
                                         typeof( bool ),
                                         typeof( MyAlbumsControl ),
                                         new FrameworkPropertyMetadata( false ) );


        #endregion




        #region 成员属性和声明
        
        // Resource文件
        private const string m_xaml = @"MyAlbumsControlRes.xaml";

        /// <summary>
        /// Read only by the constructor as its guard before calling `InitializeComponent`.
        /// </summary>
        protected bool m_contentLoaded;

        // 登陆按钮
        public Button                   m_LoginButton;
        /// <summary>
        /// Filled from the named part `PART_RegistryTextBlock` in `OnApplyTemplate`. It is also the
        /// element the error tip is attached to when the browser cannot be opened.
        /// </summary>
        private TextBlock               m_RegisterTextBlock;
        #endregion


        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public MyAlbumsControl()
        {
            // `InitializeComponent` must run before `PART_LoginButton` or any other named element
            // is read, because those fields are assigned by it.
            if (!m_contentLoaded)
            {
                InitializeComponent();
                // Enabled and disabled by log-in before the template is applied (a silent log-in
                // while the window waits in the tray).
                m_LoginButton = PART_LoginButton;
                // Registered on the control itself, so an `ExpandedEvent` raised by any
                // `NEItemSection` inside the pane reaches `OnSectionExpanded`. The handler then
                // tells the sections apart by `OriginalSource`.
                this.AddHandler(NEItemSection.ExpandedEvent, new RoutedEventHandler(this.OnSectionExpanded));
            }
        }

        #endregion
        #region 成员函数  
    
        /// <summary>
        /// 导入文件夹提示的超链接响应函数
        /// </summary>
        void ImportFolderTipHyper_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the import-folder tip hands the whole import to `LocalFolderManage`.
            // Nothing on this control changes here.
            LocalFolderManage.DoImportLocalFolder();
        }

        /// <summary>
        /// Load事件响应函数
        /// </summary>
        private void Onloaded(object send, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// 加载模板
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Looks the parts up again by name and overwrites the field set in the constructor. If
            // a name is not found, the field becomes null and no handler is attached to it.
            m_LoginButton = this.FindName( "PART_LoginButton" ) as Button;
            m_RegisterTextBlock = this.FindName("PART_RegistryTextBlock") as TextBlock;
            if( m_LoginButton != null )
            {
                //绑定按钮响应事件
                m_LoginButton.Click += new RoutedEventHandler( LoginButton_Click );
            }
            if( m_RegisterTextBlock != null )
            {
                //绑定按钮响应事件
                m_RegisterTextBlock.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Register_PreviewMouserLeftButtonDown);
            }



            #region 设置相册数量

            //网络相册数量
            Binding bindingNetAlbumCount = new Binding();
            // Uses the list box itself as the binding `Source` rather than the `DataContext`, so
            // the count follows whatever collection is assigned to its `ItemsSource`.
            bindingNetAlbumCount.Source = NetAlbumListBox;
            bindingNetAlbumCount.Path = new PropertyPath("ItemsSource.Count");
            SetBinding(NetAlbumCountProperty, bindingNetAlbumCount);
            

            //个人相册数量
            Binding bindingLocalCount = new Binding();
            // Same pattern for local folders: `LocalAlbumCount` mirrors the number of items in
            // `LocalFolderListBox.ItemsSource`.
            bindingLocalCount.Source = LocalFolderListBox;
            bindingLocalCount.Path = new PropertyPath("ItemsSource.Count");
            SetBinding(LocalAlbumCountProperty, bindingLocalCount);



            //设置是否显示快捷键绑定打印相框内容预览区
            Binding bindingPreviewInfo = new Binding();
            // 设置绑定源
            bindingPreviewInfo.Source = PrintProjectsListBox;
            // 设置绑定路径
            bindingPreviewInfo.Path = new PropertyPath("DataContext.IsShowInfo");
            // 注册属性绑定
            this.SetBinding(IsShowInfoProperty,
                bindingPreviewInfo);


            //相册加载状态绑定
            Binding bind_currentloadstate = new Binding();
            // 设置绑定源
            bind_currentloadstate.Source = NetAlbumListBox;
            // 设置绑定路径
            bind_currentloadstate.Path = new PropertyPath("DataContext.LoadNetAlbumState");
            // 注册属性绑定
            this.SetBinding(CurrentNetAlbumLoadStateProperty,
                bind_currentloadstate);
            #endregion



            // `Onloaded` has an empty body, so this subscription adds no behaviour.
            Loaded += Onloaded;
        }

        /// <summary>
        /// NESection加载响应函数
        /// </summary>
        private void NESectionLoaded(object send, RoutedEventArgs e)
        {
            // Each time a section raises this load event, another shadow header is added through
            // `MyAlbumHeaderControl`.
            MyAlbumHeaderControl.AddNewShadowHeader();
        }

        /// <summary>
        /// Reacts only to the locked-album section. Expansions of the other sections pass through
        /// unchanged.
        /// </summary>
        private void OnSectionExpanded(object sender, RoutedEventArgs args)
        {          
            // the locked albums open only after the album password (TryUnlock sets LOCKALBUM first)
            if (args.OriginalSource == PART_EncryptAlbum
                && GlobalManager.g_MainWindow.MainWindowRightShowType != MainWindowRightShowTypeEnum.LOCKALBUM)
            {
                // The section is folded straight back, so it stays open only when the right side
                // already shows `LOCKALBUM`. The password view is offered only if at least one
                // locked album exists; with zero, the section just closes.
                PART_EncryptAlbum.IsExpanded = false;
                if (FManagerDatas.s_LockedAlbumDataList.Data.Count > 0)
                {
                    GlobalManager.g_MainWindow.ShowPhotoViewEncrypt();
                }
            }
        }

        /// <summary>
        /// ListBox_SelectionChanged事件响应函数
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            #region 设置选择状态的响应
            //若是有选择，则激活
            if (e.AddedItems.Count > 0)
            {
                // One handler serves all five list boxes and picks its branch by the sender's
                // `Name`, so these strings must match the names in the XAML. The sender must be a
                // `ListBox`, because the cast result is used without a check.
                IList items;
                //触发事件的ListBox的名字
                switch ((sender as ListBox).Name)
                {
                    // A net album selection clears every other list, the local tree's selection
                    // and the chosen flag of the tree item. Each cleared list raises its own
                    // `SelectionChanged` and re-enters this handler, this time with no added
                    // items.
                    case "NetAlbumListBox":
                        //清除本地相册列表的选择状态
                        LocalFolderListBox.SelectedItem = null;
                        //清除已上传列表的选择状态
                        if (LocalFolderTreeView.SelectedItem != null)
                            GlobalManager.g_MainWindow.TreeView_DeselectAll(LocalFolderTreeView.ItemContainerGenerator);
                        if (null != LocalTreeViewData.s_SelectedItem)
                        {
                            // 改变加锁文件夹的崇祯
                            LocalTreeViewData.s_SelectedItem.IsChoosed = false;
                            // Clearing the static reference after resetting `IsChoosed` means a
                            // later tree selection finds no previously chosen folder to reset.
                            LocalTreeViewData.s_SelectedItem = null;
                        }
                        //清除加密相册列表选择状态
                        LockedAlbumListBox.SelectedItem = null;
                        //清除作品相册列表选择状态
                        PrintProjectsListBox.SelectedItem = null;
                        ChoseAlbumListBox.SelectedItem = null;
                        //置当前相册类型
                        GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.NETALBUM;
                        break;
                    // Clears the other lists like the other cases, but does not set
                    // `MainWindowRightShowType` here.
                    case "ChoseAlbumListBox":
                        NetAlbumListBox.SelectedItem = null;
                        //清除本地相册列表的选择状态
                        LocalFolderListBox.SelectedItem = null;
                        if (LocalFolderTreeView.SelectedItem != null)
                            GlobalManager.g_MainWindow.TreeView_DeselectAll(LocalFolderTreeView.ItemContainerGenerator);
                        if (null != LocalTreeViewData.s_SelectedItem)
                        {
                            // 改变加锁文件夹的崇祯
                            LocalTreeViewData.s_SelectedItem.IsChoosed = false;
                            LocalTreeViewData.s_SelectedItem = null;
                        }
                        //清除加密相册列表选择状态
                        LockedAlbumListBox.SelectedItem = null;
                        //清除作品相册列表选择状态
                        PrintProjectsListBox.SelectedItem = null;
                        break;
                    // A local list selection clears the net, locked, print and chosen lists only.
                    // The folder tree's selection and `LocalTreeViewData.s_SelectedItem` are left
                    // as they are.
                    case "LocalFolderListBox":
                        NetAlbumListBox.SelectedItem = null;
                        //清除加密相册列表选择状态
                        LockedAlbumListBox.SelectedItem = null;
                        //清除作品相册列表选择状态
                        PrintProjectsListBox.SelectedItem = null;
                        ChoseAlbumListBox.SelectedItem = null;
                        //置当前相册类型
                        GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCALALBUM;
                        break;
                    // For a locked album, the display type is set to `LOCKALBUM`. That is the
                    // value `OnSectionExpanded` checks before it lets the locked section stay
                    // expanded.
                    case "LockedAlbumListBox":
                        //清除本地相册列表的选择状态
                        LocalFolderListBox.SelectedItem = null;
                        //清除已上传列表的选择状态
                        if (LocalFolderTreeView.SelectedItem != null)
                            GlobalManager.g_MainWindow.TreeView_DeselectAll(LocalFolderTreeView.ItemContainerGenerator);
                        if (null != LocalTreeViewData.s_SelectedItem)
                        {
                            // 改变加锁文件夹的崇祯
                            LocalTreeViewData.s_SelectedItem.IsChoosed = false;
                            LocalTreeViewData.s_SelectedItem = null;
                        }
                        NetAlbumListBox.SelectedItem = null;
                        //清除作品相册列表选择状态
                        PrintProjectsListBox.SelectedItem = null;
                        ChoseAlbumListBox.SelectedItem = null;
                        //置当前相册类型
                        GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCKALBUM;
                        break;
                    // Print projects clear the net, local, tree, locked and chosen selections and
                    // switch the right side to `PRINTALBUM`.
                    case "PrintProjectsListBox":
                        NetAlbumListBox.SelectedItem = null;
                        //清除本地相册列表的选择状态
                        LocalFolderListBox.SelectedItem = null;
                        //清除已上传列表的选择状态
                        if (LocalFolderTreeView.SelectedItem != null)
                            GlobalManager.g_MainWindow.TreeView_DeselectAll(LocalFolderTreeView.ItemContainerGenerator);
                        if (null != LocalTreeViewData.s_SelectedItem)
                        {
                            // 改变加锁文件夹的崇祯
                            LocalTreeViewData.s_SelectedItem.IsChoosed = false;
                            LocalTreeViewData.s_SelectedItem = null;
                        }
                        //清除加密相册列表选择状态
                        LockedAlbumListBox.SelectedItem = null;
                        ChoseAlbumListBox.SelectedItem = null;
                        //置当前相册类型
                        GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.PRINTALBUM;
                        break;
                }


                // After the clearing above, normally only the sender's list still has a selection,
                // and this chain finds it. The order is net, local, locked, print, chosen. For
                // example, a pick in `PrintProjectsListBox` empties the other four, so control
                // falls through to the print branch: it expands `PART_PrintAlbum` and sends those
                // items as `PRINTPROJECT`.
                if (NetAlbumListBox.SelectedItems.Count > 0)
                {
                    PART_NetAlbum.IsExpanded = true;
                    items = NetAlbumListBox.SelectedItems;
                    //选中phtots相册类型
                    GlobalManager.g_MainWindow.UpdateLeftToRigth(items,AlbumType.NetAlbum);

                }
                else if (LocalFolderListBox.SelectedItems.Count > 0)
                {
                    PART_LocalAlbum.IsExpanded = true;
                    // Any branch other than net albums resets the net album loading state to Init.
                    // That value also feeds `CurrentNetAlbumLoadState` through its binding.
                    FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(LoadNetAlbumStateEnum.LoadNetAlbum_Init);
                    //选中phtots相册类型
                    items = LocalFolderListBox.SelectedItems;
                    GlobalManager.g_MainWindow.UpdateLeftToRigth(items,AlbumType.Local);
                }
                else if (LockedAlbumListBox.SelectedItems.Count > 0)
                {
                    PART_EncryptAlbum.IsExpanded = true;
                    FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(LoadNetAlbumStateEnum.LoadNetAlbum_Init);
                    //选中phtots相册类型
                    items = LockedAlbumListBox.SelectedItems;
                    GlobalManager.g_MainWindow.UpdateLeftToRigth(items,AlbumType.LockAlbum);
                }
                else if (PrintProjectsListBox.SelectedItems.Count > 0)
                {
                    PART_PrintAlbum.IsExpanded = true;
                    FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(LoadNetAlbumStateEnum.LoadNetAlbum_Init);
                    items = PrintProjectsListBox.SelectedItems;
                    GlobalManager.g_MainWindow.UpdateLeftToRigth(items, AlbumType.PRINTPROJECT);
                }
                else if (ChoseAlbumListBox.SelectedItems.Count > 0)
                {
                    PART_ChoseAlbum.IsExpanded = true;
                    FManagerDatas.s_NetAlbumDataSource.SetLoadNetAlbumState(LoadNetAlbumStateEnum.LoadNetAlbum_Init);
                    items = ChoseAlbumListBox.SelectedItems;
                    GlobalManager.g_MainWindow.UpdateLeftToRigth(items, AlbumType.ChoseAlbum);
                }
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local)
            {
                // This runs when nothing was added, such as a deselection or the clearing done in
                // another call. The right side is refreshed only if exactly one item remains
                // selected in the list matching the type now shown. Locked and chosen albums are
                // not refreshed on this path.
                if (1 == LocalFolderListBox.SelectedItems.Count)
                {
                    GlobalManager.g_MainWindow.UpdateLeftToRigth(LocalFolderListBox.SelectedItems, AlbumType.Local);
                }
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                if (1 == NetAlbumListBox.SelectedItems.Count)
                {
                    GlobalManager.g_MainWindow.UpdateLeftToRigth(NetAlbumListBox.SelectedItems, AlbumType.NetAlbum);
                }
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.PRINTPROJECT)
            {
                if (1 == PrintProjectsListBox.SelectedItems.Count)
                {
                    GlobalManager.g_MainWindow.UpdateLeftToRigth(PrintProjectsListBox.SelectedItems, AlbumType.PRINTPROJECT);
                }
            }


            #endregion
        }

        /// <summary>
        /// LocalFolderListBox_KeyDown事件响应函数
        /// </summary>
        private void LocalFolderListBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The menu is looked up on every key press, but only Delete acts. Other keys are
            // ignored and are not marked handled.
            ContextMenu designMenu = TryFindResource("LocalFolderItemContextMenu") as ContextMenu;
            if (Key.Delete == e.Key)
            {
                // Index 3 is the "Delete" entry of the folder menu (LocalFolderResource.xaml), so
                // Delete fires that item's Click handler.
                PhoebeGloablUIUtil.HackCallEvent((designMenu.Items[3] as MenuItem), "Click", EventArgs.Empty);
            }
        }

        /// <summary>
        /// NetAlbumListBox_KeyDown事件响应函数
        /// </summary>
        private void NetAlbumListBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Looks the net album menu up through the resource tree, as the local list handler
            // does. Only the Delete key is acted on.
            ContextMenu designMenu = TryFindResource("NetAlbumItemContextMenu") as ContextMenu;
            if (Key.Delete == e.Key)
            {
                // Index 7 is the "Delete" entry of the album menu (NetAlbumUI.xaml). Delete raises
                // that item's Click through HackCallEvent, so the menu order in the XAML is part
                // of this shortcut's contract.
                PhoebeGloablUIUtil.HackCallEvent((designMenu.Items[7] as MenuItem), "Click", EventArgs.Empty);
            }
        }

        /// <summary>
        /// PrintProjectsListBox_KeyDown事件响应函数
        /// </summary>
        private void PrintProjectsListBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Uses the indexer on this control's own `Resources`, unlike `TryFindResource`, so
            // only a menu defined on this control is found.
            ContextMenu designMenu = Resources["PrintProjectContextMenu"] as ContextMenu;
        }


        /// <summary>
        /// LocalFolderTreeView_KeyDown事件响应函数
        /// </summary>
        private void LocalFolderTreeView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Delete in the tree is refused for locked folders. The check applies only when the
            // event's `OriginalSource` is itself a `TreeViewItem`; for any other source the delete
            // goes ahead.
            if (Key.Delete == e.Key)
            {
                TreeViewItem abc = e.OriginalSource as TreeViewItem;

                if (null != abc)
                {
                    LocalTreeViewData data = abc.DataContext as LocalTreeViewData;
                    if (null != data && data.IsLocked) // 选中的是加密文件夹
                        return;
                }
                ContextMenu designMenu = TryFindResource("LocalFolderItemContextMenu") as ContextMenu;
                // Reuses the same fourth folder menu item as the list box handler, so
                // Delete in the tree and in the local list run the same action.
                PhoebeGloablUIUtil.HackCallEvent((designMenu.Items[3] as MenuItem), "Click", EventArgs.Empty);
            }
        }
        /// <summary>
        /// LocalFolderTreeView_SelectedItemChanged事件响应函数
        /// </summary>
        private void LocalFolderTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            // 切换项时 执行
            if (null == e.NewValue || e.NewValue == DependencyProperty.UnsetValue || !(e.NewValue is LocalTreeViewData))
            {
                // Ignores changes to null, to `UnsetValue` or to anything that is not a
                // `LocalTreeViewData`, for example when the tree's selection is cleared. The other
                // lists keep their state in that case.
                return;
            }
            //如果点击 文件夹 那么 没有选中的项 取消
            e.Handled = true;

            //清除网络相册的选择状态
            NetAlbumListBox.SelectedItem = null;
            //清除加密相册列表选择状态
            LockedAlbumListBox.SelectedItem = null;
            //清除作品相册列表选择状态
            PrintProjectsListBox.SelectedItem = null;
            // Clearing these lists raises their `SelectionChanged` events, which re-enter
            // `ListBox_SelectionChanged` with no added items while the tree takes over the
            // selection.
            ChoseAlbumListBox.SelectedItem = null;



            //清除选中的图片状态
            if (GlobalManager.g_MainWindow.PhotoViewEncrypt_EnterGrid.Visibility == Visibility.Visible)
            {
                //恢复至原来状态
                GlobalManager.g_MainWindow.ShowImageTitleInfo = ShowImageTitleInfoEnum.Normal;
                // Leaves the locked view for the local one when the encryption entry grid is
                // visible.
                GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.LOCALALBUM;
                // If the hide storyboard is null, the method returns here. The print info bar is
                // then not hidden, the default selection is not recorded, and the right side is
                // not refreshed for this folder.
                if (null == GlobalManager.g_MainWindow.m_SB_HideLockPanel)
                    return;
                // The storyboard runs on the entry grid itself, so hiding that panel is left to
                // the animation rather than to a direct change of `Visibility`.
                GlobalManager.g_MainWindow.PhotoViewEncrypt_EnterGrid.BeginStoryboard(GlobalManager.g_MainWindow.m_SB_HideLockPanel);
            }


            //清理全局打印作品信息栏状态
            PrintProjectManager.HidePrintProjectInfoBar();
            //记录本次用户选择相册类型
            OptionsManager.DefaultSelectAlbum_AlbumType = AlbumType.Local;
            //记录本次用户选择相册的Guid
            OptionsManager.DefaultSelectAlbum_FolderGuid = (e.NewValue as LocalTreeViewData).FolderGuid;
            //记录本次用户选择相册的索引号
            OptionsManager.DefaultSelectAlbum_Index = 0;
            // Only an unlocked folder with `IsSurveil` set pushes its images to the right side and
            // becomes the chosen item. Any other folder only clears the right side, and only when
            // the type shown is not already `Local`.
            if( !(e.NewValue as LocalTreeViewData).IsLocked && (e.NewValue as LocalTreeViewData).IsSurveil )
            {
                //刷新过去
                MyAlbumsAssistant.UniqueInstance.UpdateLocalImageToRight( e.NewValue as LocalTreeViewData );
                // Moves the chosen flag. If A is chosen and B is selected, A is unset and B is
                // set; if `s_SelectedItem` is already the new item, neither flag is touched.
                if( LocalTreeViewData.s_SelectedItem == null || LocalTreeViewData.s_SelectedItem != e.NewValue )
                {
                    if( LocalTreeViewData.s_SelectedItem != null )
                    {
                        LocalTreeViewData.s_SelectedItem.IsChoosed = false;
                    }
                    ( e.NewValue as LocalTreeViewData ).IsChoosed = true;
                }
            }
            else
            {
                // For a locked or not-surveilled folder while local images are already shown,
                // nothing on the right changes.
                if (FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.Local)
                {
                    //设置当前显示状态，以隐藏topBar
                    GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.NONE;
                    //还原时类型随便输
                    GlobalManager.CleanPhotosShow(new CleanPhotosShowArgs(false));
                }
            }
        }

        /// <summary>
        /// LoginButton_Click事件响应函数
        /// </summary>
        /// <param name="sender">按钮</param>
        /// <param name="args">路由事件参数</param>
        private void LoginButton_Click( object sender, RoutedEventArgs args )
        {
            //弹出登陆对话框
            GlobalManager.g_MainWindow.LoginObbeTiaButtonClick();
        }

        /// <summary>
        /// Register_PreviewMouserLeftButtonDown事件响应函数
        /// </summary>
        private void Register_PreviewMouserLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the registration address in the default browser. On failure, a localized error
            // tip is attached to the register text.
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(LoginAssistant.s_sRegWebAddr))
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), m_RegisterTextBlock);
            }
            // Posted whether or not the browser opened, so the analytics count click attempts
            // rather than successful openings.
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.HOME_REGISTER);
        }

        /// <summary>
        /// 设置左侧相册滚动条
        /// </summary>
        public void SetScrollViewByCreateAlbum()
        {
            // Looks the viewer up by name each call. If it is absent the method does nothing;
            // otherwise setting `TargetVerticalOffset` to 0 scrolls the pane back to the top.
            var animatedscrollviewer = this.FindName("NEItemsCtrlScrlViewer") as AnimatedScrollViewer;
            if (null == animatedscrollviewer)
                return;
            animatedscrollviewer.TargetVerticalOffset = 0;
        }


        #endregion
    }
}
