/*
 * Code-behind for a content control that loads its visuals from a XAML resource and drives the
 * shared-album area: friend album sections and subscribed subject sections. Expanded and
 * SelectionChanged events bubbling up from child sections and list boxes are caught at this
 * control and dispatched by element name to business controllers. Named parts are looked up with
 * FindName, some on Loaded and some in OnApplyTemplate, and the handlers check that the parts they
 * use were found. Adding subjects opens a modal dialog seeded with a copy of the current subject
 * list, then writes each returned checked state back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe
{
    public class NEShareAlbumControl : ContentControl, IComponentConnector
        {
            const string m_xaml = "ShareAlbumControlRes.xaml";

            /// <summary>
            /// Set to true once InitializeComponent has started loading the XAML for this instance.
            /// </summary>
            protected bool m_contentLoaded;

            #region 构造与初始化
            public NEShareAlbumControl()
                : base()
            {
                if (m_contentLoaded)
                    return;
                // The XAML is loaded before the handlers are attached. Both handlers listen for
                // bubbling events, so they fire for any matching descendant and filter by the
                // source element's Name.
                InitializeComponent();

                // 添加分区展开事件的处理
                this.AddHandler(NEItemSection.ExpandedEvent, new RoutedEventHandler(OnSectionExpanded));
                // 好友相册的选择事件
                this.AddHandler(ListBox.SelectionChangedEvent, new SelectionChangedEventHandler(OnFriendAlbumSelected));
            }
            #endregion

            #region 控件组件
            /// <summary>
            /// Resolved by name in Onloaded. They stay null if the loaded XAML has no element with
            /// that name.
            /// </summary>
            private NEItemSection NoticeFriendSec;
            private NEItemSection SubjectsSec;
            private AddNewItemHyperLinkControl m_AddFriendItemHyperLickControl;//按钮 添加更多关注
            private AddNewItemHyperLinkControl m_AddSubjectItemHyperLickControl;//按钮 添加更多关注
            private ListBox m_PaipaiSubjectsListBox;//list box 关注列表
            #endregion

            #region 公用函数
            /// <summary>
            /// 初始化控件
            /// </summary>
            public void InitializeComponent()
            {
                m_contentLoaded = true;
                Uri resourceLocator = new Uri(@"ShareAlbum/LeftArea/ShareAlbumControlRes.xaml", UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
                this.Loaded += Onloaded;
            }

            /// <summary>
            /// Nothing is connected here. Named elements are obtained through FindName instead.
            /// </summary>
            void IComponentConnector.Connect(int connectionId, object target)
            {
            }

            private void Onloaded(object send, RoutedEventArgs e)
            {
                // Looks the sections up only while either is still unset, so later Loaded events
                // reuse the first result. If one name is missing, both lookups run again on the
                // next Loaded.
                if (NoticeFriendSec == null || SubjectsSec == null)
                {
                    // 加载好友相册栏
                    NoticeFriendSec = this.FindName("PART_NoticeFriends") as NEItemSection;
                    // 加载拍拍关注列表
                    SubjectsSec = this.FindName("PART_SubscribePaiPai") as NEItemSection;
                }
            }
            /// <summary>
            /// Resolves the two link controls and the subject list box by name. Each link gets a
            /// PreviewMouseDown handler only if it was found, so a missing element disables that
            /// action.
            /// </summary>
            public override void OnApplyTemplate()
            {
                // 绑定模版里面的好友部件
                m_AddFriendItemHyperLickControl = this.FindName("AddFriendsControl") as AddNewItemHyperLinkControl;
                // 绑定模版里的拍拍关注
                m_AddSubjectItemHyperLickControl = this.FindName("AddSubjectsControl") as AddNewItemHyperLinkControl;
                // 拍拍关注列表
                m_PaipaiSubjectsListBox = this.FindName("PART_SubscribePaiPaiListBox") as ListBox;

                if (m_AddFriendItemHyperLickControl != null)
                {
                    m_AddFriendItemHyperLickControl.PreviewMouseDown += new MouseButtonEventHandler(AddFriendItemHyperLickControl_PreviewMouseDown);
                }

                if (m_AddSubjectItemHyperLickControl != null)
                {
                    // AddSubject_Click takes RoutedEventArgs. Delegate contravariance lets it
                    // serve as a MouseButtonEventHandler, because MouseButtonEventArgs derives
                    // from RoutedEventArgs.
                    m_AddSubjectItemHyperLickControl.PreviewMouseDown += new MouseButtonEventHandler(AddSubject_Click);
                }
            }


            /// <summary>
            /// 处理关注的section expand事件（用于初始化大家关注和拍拍关注）
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="args"></param>
            private void OnSectionExpanded(object sender, RoutedEventArgs args)
            {
                // OriginalSource is used because this handler sits on the outer control and
                // receives Expanded events raised by nested sections. Sources that are not
                // NEItemSection are ignored.
                NEItemSection sec = args.OriginalSource as NEItemSection;
                if (sec != null)
                {
                    // 好友相册下一级菜单，不需要第触发展开事件
                    if (sec.Name == "PART_NoticeFriends")
                        return;

                    // 通知好友有新照片
                    if (sec.Name == "PART_NotifyFriendSection")
                    {
                        // Expanding the notify-friend section passes that section's header text to
                        // InitFriendAlbum.
                        FriendAlbumBusinessController.UniqueInstance.InitFriendAlbum(sec.HeaderText);
                        return;
                    }

                    // 拍拍关注下一级菜单，不需要第触发展开事件
                    if (sec.Name == "PART_SubscribePaiPai")
                        return;

                    // 拍拍关注的下一级菜单Expand事件
                    if (sec.Name == "SubscribePaipaiSection")
                    {
                        // The header text is mapped to a class type. A negative result means the
                        // name is not known, and no request is made. Known names request their
                        // photo group index with the arguments 1 and 6.
                        int nClassType = PaipaiSubjectDataOperations.UniqueInstance.paipaiSubjectXMLManage.GetClassTypeByName(sec.HeaderText);
                        if (nClassType >= 0)
                        {
                            // 从网络上请求数据
                            PaiPaiBusinessController.UniqueInstance.GetSubjectPhotoGroupIndex(sec.HeaderText, 1, 6);
                        }
                        // Sections whose name matches none of the four cases above fall out of the
                        // checks and do nothing.
                        return;
                    }

                }
            }

            /// <summary>
            /// An album chosen in a friend's section shows its photos on the right.
            /// </summary>
            private void OnFriendAlbumSelected(object sender, SelectionChangedEventArgs args)
            {
                ListBox albumsListBox = args.OriginalSource as ListBox;
                // SelectionChanged bubbles up from any Selector inside this control, so only the
                // list box named PART_FriendAlbumsListBox is acted on.
                if (albumsListBox != null && albumsListBox.Name == "PART_FriendAlbumsListBox")
                {
                    // The friend comes from the list box's DataContext and the album from its
                    // selected item. Clearing the selection leaves SelectedItem null, so nothing
                    // is shown.
                    MyFriendData friend = albumsListBox.DataContext as MyFriendData;
                    FriendAlbumData album = albumsListBox.SelectedItem as FriendAlbumData;
                    if (friend != null && album != null)
                    {
                        FriendAlbumBusinessController.UniqueInstance.ShowFriendAlbumPhotoOnRight(friend.FriendName, album.m_lAlbumID);
                    }
                }
            }

            /// <summary>
            /// 添加关注事件
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void AddSubjectItemHyperLickControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
            {

            }

            /// <summary>
            /// 添加好友事件
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void AddFriendItemHyperLickControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
            {
                FriendAlbumBusinessController.UniqueInstance.AddFriend();
            }

            /// <summary>
            /// This builds a name/type/checked snapshot of the subject list for the dialog. If the list
            /// box or its data source is missing, no window opens. An empty subject list still
            /// opens the window with an empty list.
            /// </summary>
            private void AddSubject_Click(object sender, RoutedEventArgs e)
            {
                List<SubscribeSubjects> subjectsCollection = null;
                if (m_PaipaiSubjectsListBox != null)
                {
                    PaipaiSubjectsAreaDataSource subjectsListBoxDataSource = m_PaipaiSubjectsListBox.DataContext as PaipaiSubjectsAreaDataSource;
                    if (subjectsListBoxDataSource != null)
                    {
                        subjectsCollection = new List<SubscribeSubjects>();
                        SubscribeSubjects subscribe;
                        // Copies each subject into a new SubscribeSubjects, mapping IsChoosed to
                        // IsChecked. The dialog edits these copies, not the bound
                        // PaipaiSubjectInfo objects.
                        foreach (PaipaiSubjectInfo subject in subjectsListBoxDataSource.SubjectsCollection)
                        {
                            subscribe = new SubscribeSubjects();
                            subscribe.SubjectName = subject.SubjectName;
                            subscribe.SubjectType = subject.SubjectType;
                            subscribe.IsChecked = subject.IsChoosed;
                            subjectsCollection.Add(subscribe);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }



                // The window gets the copied list. Once it closes, its own SubjectsCollection is
                // what the loop below reads.
                SubscribePaipaiSubjectsWindow subscribePaipaiSubjectsWindow = new SubscribePaipaiSubjectsWindow(subjectsCollection);
                subscribePaipaiSubjectsWindow.Owner = Application.Current.MainWindow;
                subscribePaipaiSubjectsWindow.Owner = Application.Current.MainWindow;
                //修改窗口显示在屏幕中央
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(subscribePaipaiSubjectsWindow);
                // The show animation is started before the modal ShowDialog call blocks.
                subscribePaipaiSubjectsWindow.ShowWindowAnimation();

                // Any exception from the dialog or from the update loop is caught and ignored.
                // That includes a null ShowDialog result failing the cast to bool. Subjects
                // updated before the exception keep their new state.
                bool bResult = false;
                try
                {
                    bResult = (bool)subscribePaipaiSubjectsWindow.ShowDialog();
                    if (bResult == true)
                    {
                        // Pushes the checked state of every returned subject through
                        // UpdatePaiPaiSubjectState, one call per subject, whether it changed or
                        // not.
                        foreach (SubscribeSubjects item in subscribePaipaiSubjectsWindow.SubjectsCollection)
                        {
                            FManager.PaipaiSubjectDataOperations.UniqueInstance.UpdatePaiPaiSubjectState(item.SubjectType, item.IsChecked);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }

            #endregion
        }
}
