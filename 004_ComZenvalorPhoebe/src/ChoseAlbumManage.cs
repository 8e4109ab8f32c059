/*
 * Code behind the chosen-album list box in the album panel. It finds an album from the selected or
 * clicked item's ChoseAlbumDataInfo, adds dropped photos to it, and renames, creates, deletes and
 * shows albums on the right pane. It also pushes an album's photos to a cloud album. Most handlers
 * find their album by walking up the visual tree from the sender to the enclosing ListBoxItem and
 * reading its Content. Context-menu actions act on m_guidRightClickOn, which the item click
 * handlers set before the menu is used. Catalogue changes go through ChoseAlbumDataOperations and
 * cloud work through the NetAlbum helpers, while FManagerDatas.s_lstPhotosShow tells what the
 * right pane currently shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Common;
using Com.Zenvalor.Phoebe.CommonDialog;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.Communication;
using System.Windows.Media.Effects;
using System.IO;

namespace Com.Zenvalor.Phoebe{
    public partial class ChoseAlbumManage : ResourceDictionary{
        /// <summary>
        /// Localized default name for a new album, read once when the class is first used;
        /// NewChoseAlbum appends 2, 3 and so on when this name is already taken.
        /// </summary>
        private static string s_DefaultNewName = PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_DefaultName");

        //记录右键的那个item
        private string m_guidRightClickOn = string.Empty;

        //上传到云相册的文件列表
        private string[] FileList;

        /// <summary>
        /// 获得当前Content属性为ChoseAlbumDataInfo的ListBoxItem的Guid。
        /// </summary>
        /// <returns>Content属性为ChoseAlbumDataInfo的ListBoxItem的Guid，找不到则为空串</returns>
        public string GetSelectedChoseGuid()
        {
            // Reads the list box's current selection, so the result follows the selection and not
            // the last clicked item recorded in m_guidRightClickOn.
            ChoseAlbumDataInfo p_chInfo = GlobalManager.g_MainWindow.PART_MyAlbumsControl.ChoseAlbumListBox.SelectedItem as ChoseAlbumDataInfo;
            // No selection, or a selected item of another type, gives an empty string rather than
            // null, so callers can test with IsNullOrEmpty.
            if (p_chInfo == null)
            {
                return String.Empty;
            }
            return p_chInfo.ChoseAlbumGuid;
        }

        /// <summary>
        /// 获得当前Content属性为ChoseAlbumDataInfo的ListBoxItem的选集名称
        /// </summary>
        /// <returns>Content属性为ChoseAlbumDataInfo的ListBoxItem的选集名称，找不到则为空串</returns>
        public string GetSelectedChoseAlbumName()
        {
            // Same lookup as GetSelectedChoseGuid, returning the album's display name instead of
            // its guid.
            ChoseAlbumDataInfo p_chInfo = GlobalManager.g_MainWindow.PART_MyAlbumsControl.ChoseAlbumListBox.SelectedItem as ChoseAlbumDataInfo;
            if (p_chInfo == null)
            {
                return String.Empty;
            }
            return p_chInfo.ChoseAlbumNameProperty;
        }//func_end

        /// <summary>
        /// 获得当前给定element所属的Content属性为ChoseAlbumDataInfo的ListBoxItem的选集Guid
        /// </summary>
        /// <param name="element">该元素所属于的UI元素的DataContext属性必须为ChoseAlbumDataInfo</param>
        /// <returns>UI元素所属的Content属性为ChoseAlbumDataInfo的ListBoxItem的Guid，找不到则为空串</returns>
        private string GetSelectedChoseGuid(FrameworkElement element)
        {
            //向上查找所属的ListBoxItem
            DependencyObject p_dobj = element;
            // Starts at the element itself and climbs one visual parent at a time; reaching the
            // root without meeting a ListBoxItem leaves p_dobj null.
            while (p_dobj != null && !(p_dobj is ListBoxItem))
            {
                p_dobj = VisualTreeHelper.GetParent(p_dobj);
            }
            if (p_dobj == null)
            {
                return String.Empty;
            }
            // The item's Content is read here, not its DataContext, so an item that holds some
            // other type also ends in an empty string.
            ChoseAlbumDataInfo p_chInfo = (p_dobj as ListBoxItem).Content as ChoseAlbumDataInfo;
            if (p_chInfo == null)
            {
                return String.Empty;
            }
            return p_chInfo.ChoseAlbumGuid;
        }//func_end

        /// <summary>
        /// Drop handler on an album item. What it does depends on what the right pane shows:
        /// local-folder photos are added by path, photos from another chosen album are moved, and
        /// cloud photos are first downloaded to a local folder.
        /// </summary>
        private void ChoseAlbum_Drop(object sender, DragEventArgs e)
        {
            #region 获取右侧拖动的图片
            // Stays null unless the drag carries the List<RightShowPhoto> format; any other drag
            // content makes the drop do nothing.
            List<RightShowPhoto> p_ls_PhotoList = null;
            //组合处理
            if (e.Data.GetDataPresent(typeof(List<RightShowPhoto>)))
            {

                object p_obj=e.Data.GetData(typeof(List<RightShowPhoto>));

                p_ls_PhotoList = p_obj as List<RightShowPhoto>;
            }

            //如果没有拖动的图片，直接返回
            if (p_ls_PhotoList == null)
            {
                return;
            }
            #endregion

            #region 判断目的ChoseAlbum的Guid
            // Takes the sender's direct visual parent as the ListBoxItem, with no upward walk as
            // in the other lookups, so the drop target must sit directly inside the item.
            DependencyObject p_dobj = VisualTreeHelper.GetParent(sender as DependencyObject);
            ChoseAlbumDataInfo p_chInfo = (p_dobj as ListBoxItem).Content as ChoseAlbumDataInfo;

            // An item whose Content is not a ChoseAlbumDataInfo ends the drop before anything is
            // added.
            if (p_chInfo == null)
            {
                return;
            }
            #endregion

            #region 判断右侧当前显示的是什么文件
            //当右侧显示的是本地文件夹时
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local)
            {
                // Each photo is added on its own call, so a duplicate only raises a tip for that
                // photo and the remaining photos are still added.
                foreach (RightShowPhoto p_rsp in p_ls_PhotoList)
                {
                    //每次插入一个item
                    int p_iret = ChoseAlbumDataOperations.AddChoseFileNode
                                    (p_chInfo.ChoseAlbumGuid
                                    , p_rsp.PhotoProperty.FilePath
                                    , true);
                    // Any return other than 1 is treated as a duplicate, and the tip is anchored
                    // to the drop target element.
                    if (p_iret!=1)
                    {
                        ErrorTip.ShowTip(
                             PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_ChoseAlbum_DuplicateAdd")
                            , sender as System.Windows.FrameworkElement);
                    }//重复项
                }//foreach

                //重新计算选集有变更
                ChoseAlbumDataOperations.MaintainChoseAlbumSynState(p_chInfo.ChoseAlbumGuid);
            }//当右侧显示的是本地文件夹时
            else//当右侧显示的是选集或云相册时
            {
                // Locals for both branches below; only the cloud branch uses them.
                string p_sTempDirectory;
                MsgBoxWindow p_msgBoxWindow;
                List<long> p_lsPhotoIDs;
                List<string> p_lsURLS;
                long p_lAlbumId;



                // A drop from one chosen album onto another is a move: the photo is added to the
                // target, and it is removed from the source only when that add returned 1, so a
                // duplicate stays in the source.
                if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.ChoseAlbum)
                {
                    // Dropping onto the same album that the right pane is showing does nothing.
                    if (FManagerDatas.s_lstPhotosShow.ID == p_chInfo.ChoseAlbumGuid.ToString())
                    {
                        return;
                    }

                    foreach (RightShowPhoto p_rsp in p_ls_PhotoList)
                    {
                        //每次插入一个item
                        int p_iret = ChoseAlbumDataOperations.AddChoseFileNode
                                        (p_chInfo.ChoseAlbumGuid
                                        , p_rsp.PhotoProperty.FilePath
                                        , true);
                        if (p_iret != 1)
                        {
                            ErrorTip.ShowTip(
                                 PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_ChoseAlbum_DuplicateAdd")
                                , sender as System.Windows.FrameworkElement);
                        }//
                        else
                        {
                            // In this branch s_lstPhotosShow.ID is the source album's guid,
                            // because the right pane shows a chosen album.
                            ChoseAlbumDataOperations.DelChoseFileNode(FManagerDatas.s_lstPhotosShow.ID, p_rsp.PhotoProperty.FilePath);
                        }
                    }

                }
                else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
                {
                
                    p_sTempDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    p_sTempDirectory += "\\Phoebe";

                    if(!Directory.Exists(p_sTempDirectory))
                    {
                        // If creating the folder throws, an error box is shown and the drop ends
                        // without downloading anything.
                        try
                        {
                            Directory.CreateDirectory(p_sTempDirectory);
                        }
                        catch (Exception)
                        {
                            p_msgBoxWindow = new MsgBoxWindow(
                                PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_FolderCreateFail")
                                , PhoebeGlobalUtil.GetStringByID("SID_MW_CreateDefaultFolderError")
                                , ""
                                , ""
                                , ""
                                , PhoebeGlobalUtil.GetStringByID("SID_Public_OK")
                                , "");

                            p_msgBoxWindow.Owner = Application.Current.MainWindow;

                            p_msgBoxWindow.SetMsgBoxIcon(MsgBoxWindowType.Error);
                            p_msgBoxWindow.ShowMsgBox(false);

                            return;
                        }



                    }//if(!Directory.Exists(p_sTempDirectory))

                    //从右侧获得ID列表
                    p_lsPhotoIDs = new List<long>();
                    // Filled by the URL lookup below through its out parameter; this empty list is
                    // replaced there.
                    p_lsURLS = new List<string>();

                    // The photo ids, in drop order, are passed to both the URL lookup and the
                    // download call.
                    foreach (RightShowPhoto p_rsp in p_ls_PhotoList)
                    {
                        p_lsPhotoIDs.Add(p_rsp.PhotoProperty.PhotoIDProperty);
                    }

                    // Here the right pane's ID is the cloud album id as text; a value that
                    // StringToLong turns into 0 stops the drop.
                    p_lAlbumId = PhoebeGlobalUtil.StringToLong(FManagerDatas.s_lstPhotosShow.ID);



                    if (p_lAlbumId == 0)
                    {
                        return;
                    }

                    // Fetches the original-image URLs for the dropped photo ids of this cloud
                    // album.
                    NetAlbumDataOperations.GetOFURLListByPhotoIDList(
                        p_lAlbumId
                        , p_lsPhotoIDs
                        , out p_lsURLS);//得到原图URL列表

                    // The download helper gets the URLs, ids, target folder and target album guid;
                    // this method adds nothing to the chosen album itself.
                    NetAlbumDownloadHelper.UniqueInstance.DownLoadPhotoFromAlbum(p_lsURLS, OperationType.SAVEDIRECTORY2CHOSE
                        , p_lAlbumId, p_lsPhotoIDs
                        , p_sTempDirectory, p_chInfo.ChoseAlbumGuid.ToString());

                }//当右侧显示的是云相册时
            }
            #endregion
        }

        /// <summary>
        /// Selects the album with the given guid in the list and then shows it on the right; a guid
        /// that FindeChoseAlbumDataInfo cannot find does nothing.
        /// </summary>
        public void SelectedAlbumItem(string choseGuid)
        {
            ChoseAlbumDataInfo p_chInfo = FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(choseGuid);
            if (p_chInfo == null)
            {
                return;
            }
            //选中该选集并在右侧显示
            GlobalManager.g_MainWindow.PART_MyAlbumsControl.ChoseAlbumListBox.SelectedItem = p_chInfo;
            UpdateImageToRight(p_chInfo);
        }//func_end

        //针对“我的选集”点击选集时专用
        public void UpdateImageToRight(ChoseAlbumDataInfo albumInfo)
        {
            // A null album does nothing.
            if (albumInfo == null)
            {
                return;
            }
            string p_chGuid = albumInfo.ChoseAlbumGuid.ToString();

            // An album already shown on the right, whose guid equals s_lstPhotosShow.ID, is not
            // reloaded, so repeated clicks on the same item do not reload its photos.
            if (p_chGuid == FManagerDatas.s_lstPhotosShow.ID)
            {
                return;
            }

            // The right pane's id and type are recorded before loading, so later checks such as
            // the drop handler's same-album test see this album.
            MyAlbumsAssistant.UniqueInstance.SetIDInPhotoShow(p_chGuid, AlbumType.ChoseAlbum);
            ChoseAlbumDataOperations.MaintainChoseAlbumSynState(albumInfo.ChoseAlbumGuid);
            ShowChoseAlbumOnRight(albumInfo);
        }//func_end

        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the rename box becomes visible, it takes focus and selects all its text,
            // so typing replaces the old name.
            if ((bool)e.NewValue)
            {
                (sender as TextBox).Focus();
                (sender as TextBox).SelectAll();
            }
        }//func_end

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            //找到对应的ListBoxItem
            DependencyObject p_dobj = VisualTreeHelper.GetParent(sender as DependencyObject);
            // Climbs until a ListBoxItem is found; the text box is expected to live inside a list
            // item.
            while (!(p_dobj is ListBoxItem))
            {
                p_dobj = VisualTreeHelper.GetParent(p_dobj);
            }//while

            //触发改变
            ListBoxItem p_lbox = p_dobj as ListBoxItem;
            ChoseAlbumDataInfo p_chInfo = p_lbox.Content as ChoseAlbumDataInfo;
            //显示text box
            if (p_chInfo.IsNew)
            {
                (sender as TextBox).Focus();
                (sender as TextBox).SelectAll();
                // IsNew is cleared after the first focus, so the box is not focused again when the
                // template loads a second time.
                p_chInfo.IsNew = false;
            }
        }//func_end

        /// <summary>
        /// Commits the name the same way Enter does; Esc is not handled in this class.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            //LostFocus和Enter都刷新List界面
            this.EnterTextBox(sender as TextBox);
        }//func_end

        /// <summary>
        /// Records the clicked item's guid for the context-menu handlers; the sender's direct
        /// visual parent must be the ListBoxItem.
        /// </summary>
        private void Item_RightClick(object sender, MouseEventArgs e)
        {
            ListBoxItem p_lbox = VisualTreeHelper.GetParent(sender as DependencyObject) as ListBoxItem;
            m_guidRightClickOn = (p_lbox.Content as ChoseAlbumDataInfo).ChoseAlbumGuid;
        }

        /// <summary>
        /// A left click also records the guid, so menu commands act on the item last clicked with
        /// either button.
        /// </summary>
        private void Item_LeftClick(object sender, MouseEventArgs e)
        {
            ListBoxItem p_lbox = VisualTreeHelper.GetParent(sender as DependencyObject) as ListBoxItem;
            m_guidRightClickOn = (p_lbox.Content as ChoseAlbumDataInfo).ChoseAlbumGuid;
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Return commits; other keys just edit the text.
            if (e.Key == Key.Return)
            {
                //LostFocus和Enter都刷新List界面
                this.EnterTextBox(sender as TextBox);
            }//if
        }//func_end

        /// <summary>
        /// Hover animation: plays the main window's SB_Left_Over storyboard on the item's grid.
        /// Selected items are skipped, and a missing resource plays nothing.
        /// </summary>
        private void Local_MouseEnter(object sender,MouseEventArgs e)
        {
            object local = VisualTreeHelper.GetParent((System.Windows.Media.Visual)(sender as Grid));
            // The grid's visual parent is read as the ListBoxItem to check IsSelected.
            if((local as ListBoxItem).IsSelected)
                return;
            Storyboard SB_Left = null;
            SB_Left = Application.Current.MainWindow.Resources["SB_Left_Over"] as Storyboard;
            if (SB_Left != null)
                (sender as Grid).BeginStoryboard(SB_Left);
        }
        /// <summary>
        /// Counterpart for mouse leave using SB_Left_Hide, with the same rule that skips selected
        /// items.
        /// </summary>
        private void Local_MouseLeave(object sender,MouseEventArgs e)
        {
            object local = VisualTreeHelper.GetParent((System.Windows.Media.Visual)(sender as Grid));
            if ((local as ListBoxItem).IsSelected)
                return;

            Storyboard SB_Left = null;
            SB_Left = Application.Current.MainWindow.Resources["SB_Left_Hide"] as Storyboard;
            if (SB_Left != null)
                (sender as Grid).BeginStoryboard(SB_Left);
       
        }

        private void ChoseAlbumListBoxItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject p_dobj = VisualTreeHelper.GetParent(sender as DependencyObject);
            ListBoxItem p_ListBoxItem = p_dobj as ListBoxItem;

            // A right-button press on an already selected item is marked handled, so the preview
            // event goes no further; on an unselected item it passes through.
            if ((p_ListBoxItem != null) && p_ListBoxItem.IsSelected)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Deletes the album recorded by the last click, after a warning box in which the second
        /// button (Cancel) has focus.
        /// </summary>
        public void Menu_DelChoseAlbum(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(m_guidRightClickOn))
            {
                return;
            }


            // Two description lines for the confirmation box; the caption is empty.
            string p_sConfirmDescription1 = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DeleteAlbumDialog_DeleteMultiTip");
            string p_sConfirmDescription2 = PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_DelPhoto_NotDeleteLocal_Descript");

            MsgBoxWindow p_msgBoxWindow = new MsgBoxWindow("", p_sConfirmDescription1, p_sConfirmDescription2, "", ""
                , PhoebeGlobalUtil.GetStringByID("SID_Public_Delete"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
            p_msgBoxWindow.Owner = Application.Current.MainWindow;
            p_msgBoxWindow.SetMsgBoxIcon(MsgBoxWindowType.Warning);
            p_msgBoxWindow.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_TWO);
            bool? p_bDialogResult = p_msgBoxWindow.ShowMsgBox(true);
            // Only an explicit true result deletes; a false or null result leaves the album as it
            // is.
            if (p_bDialogResult.HasValue && p_bDialogResult.Value)
            {
                //删除选集前解除与网络相册的绑定，照片文件留在磁盘上
                long p_relatedAlbumId = PhoebeGlobalUtil.StringToLong(ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(m_guidRightClickOn, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute));
                // An id of 0 or below, meaning unbound or not parseable, skips the unbinding.
                if (p_relatedAlbumId > 0)
                {
                    SynCommonUtil.ReleaseSynBindingRelation(p_relatedAlbumId, m_guidRightClickOn, NetSynTo.CHOOSED);
                }
                ChoseAlbumDataOperations.DelChoseAlbum(m_guidRightClickOn);
            }

            // Cleared whatever the answer was, so a later menu command without a new click returns
            // at the empty-guid check.
            m_guidRightClickOn = string.Empty;
        }//func_end

        private void Menu_ModifyName(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(m_guidRightClickOn))
            {
                return;
            }

            // Puts the recorded album into edit mode; the new name is committed later by
            // EnterTextBox when the box loses focus or Return is pressed.
            ChoseAlbumDataOperations.EditChoseAlbum(m_guidRightClickOn);

            m_guidRightClickOn = string.Empty;
        }//func_end

        /// <summary>
        /// Static, so it can be called without an instance. Anything other than a
        /// ChoseAlbumDataInfo is ignored. It shows the description, sets the right pane's title,
        /// refreshes the sync state, and loads the photos.
        /// </summary>
        public static void ShowChoseAlbumOnRight(Object item)
        {
            string albumId;

            #region 选集处理
            if (item is ChoseAlbumDataInfo)
            {
                albumId = (item as ChoseAlbumDataInfo).ChoseAlbumGuid;
                // The description is read from the album's catalogue node attribute, not from the
                // list item.
                string albumDescString = ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(albumId, XmlConstStringDefine.sChose_AlbumElement_DescAttribute);

                //加载描述
                GlobalManager.g_MainWindow.ShowAlbumDescription(albumDescString); 
            }
            else
            {
                return;
            }
            #endregion

            CommonUtil.SetRightNameAndImage(AlbumType.ChoseAlbum, (item as ChoseAlbumDataInfo).ChoseAlbumNameProperty);
            ChoseAlbumDataOperations.MaintainChoseAlbumSynState(albumId);

            // The import and scan threads are suspended while the album's photos load and resumed
            // right after.
            GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Suspend);
            ChoseAlbumDataOperations.ShowChoseAlbum(albumId);
            GlobalManager.ProcessImportThreadAndScanThread(ThreadOperationType.Resume);
        }//func_end

        //只用来处理修改后回车或者失去输入焦点的情况，按下Esc则不会触发
        private void EnterTextBox(TextBox tbox)
        {
            //查找对应的选集对象
            DependencyObject p_dobj = tbox;
            // Climbs to the owning ListBoxItem; a box outside any item does nothing.
            while (p_dobj != null)
            {
                if (p_dobj is ListBoxItem)
                {
                    break;
                }
                p_dobj = VisualTreeHelper.GetParent(p_dobj);
            }//while

            if (p_dobj == null)
            {
                return;
            }

            ContentControl p_contentControl=p_dobj as ContentControl;
            ListBoxItem p_lbox =p_contentControl as ListBoxItem;
            if (p_lbox != null)
            {
                ChoseAlbumDataInfo p_chInfo = p_lbox.Content as ChoseAlbumDataInfo;

                //如果新名字为空，则设为原来的名字
                if (tbox.Text.Length <= 0)
                {
                    // An empty name is replaced by the current one, so the name comparison below
                    // finds no change and no unbinding prompt appears.
                    tbox.Text = p_chInfo.ChoseAlbumNameProperty;
                }



                #region 当本地选集已绑定到云相册，若本地选集名称改变，提示云相册选集绑定状态将解除
                bool p_bSynState = false;
                long p_relatedAlbumId = 0;
                // The unbinding prompt appears only when the name really changed, the album has a
                // cloud id above 0, and the user is logged in; otherwise p_bSynState stays false
                // and the binding is kept.
                if (tbox.Text != p_chInfo.ChoseAlbumNameProperty)
                {
                    p_relatedAlbumId = PhoebeGlobalUtil.StringToLong(ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(p_chInfo.ChoseAlbumGuid, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute));
                    if (p_relatedAlbumId > 0 && AccountInfo.IsLoginIn())
                    {
                        string p_sNetAlbumName = NetAlbumDataOperations.GetNetAlbumNodeAttribute(p_relatedAlbumId, XmlConstStringDefine.sNet_AlbumElement_NameAttribute);

                        MsgBoxWindow p_msgBoxWindow = new MsgBoxWindow(""
                            , PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_Rename_ChoseBolderInfo")
                            , PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_Rename_ChoseFirstInfo")
                            , ""
                            , ""
                            , PhoebeGlobalUtil.GetStringByID("SID_Public_Yes")
                            , PhoebeGlobalUtil.GetStringByID("SID_Public_No"));

                        p_msgBoxWindow.Owner = Application.Current.MainWindow;
                        p_msgBoxWindow.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                        bool? p_bDialogResult = p_msgBoxWindow.ShowMsgBox(true);

                        // Answering No restores the old name, leaves edit mode and keeps the
                        // binding, with no rename. A null result, such as a closed box, counts as
                        // Yes.
                        if (p_bDialogResult.HasValue && !p_bDialogResult.Value)
                        {
                            tbox.Text = p_chInfo.ChoseAlbumNameProperty;
                            p_chInfo.Editable = false;
                            p_bSynState = false;
                            return;
                        }

                        p_bSynState = true;
                    }//p_relatedAlbumId > 0
                }//if
                #endregion

                // A result of 0 is shown as a name-already-exists tip and the binding is kept. Any
                // other result calls LockChoseAlbum and then unbinds, but only if the user
                // confirmed the prompt.
                if (ChoseAlbumDataOperations.ModifyChoseAlbumName(p_chInfo.ChoseAlbumGuid, tbox.Text) == 0)
                {
                    ErrorTip.ShowTip(
                        PhoebeGlobalUtil.GetStringByID("SID_ErrorTip_ChoseAlbum_NameExisted")
                        , tbox as System.Windows.FrameworkElement);
                }
                else
                {
                    ChoseAlbumDataOperations.LockChoseAlbum(p_chInfo.ChoseAlbumGuid);
                    //如果已确认解除绑定
                    if (p_bSynState && p_relatedAlbumId > 0)
                    {
                        SynCommonUtil.ReleaseSynBindingRelation(p_relatedAlbumId, p_chInfo.ChoseAlbumGuid, NetSynTo.CHOOSED);
                    }
                }//else
            }//if(p_lbox!=null)
        }//func_end

        public static void NewChoseAlbum()
        {
            //新建选集：缺省名已被占用时在名后加序号
            string p_sName = s_DefaultNewName;
            string p_sGuid = ChoseAlbumDataOperations.AddChoseAlbum(p_sName, string.Empty);
            // Among one more name than there are albums one is free; an empty guid after that means
            // the catalogue took no album at all.
            int p_iCount = FileManager.UniqueInstance.ChoseAlbumDataSource.Count;
            // For example, with 3 albums already named default, default2 and default3, the first
            // add fails, the count is 3, and the loop tries 2 and 3 before succeeding with
            // default4.
            for (int i = 2; string.IsNullOrEmpty(p_sGuid) && i <= p_iCount + 1; i++)
            {
                p_sName = s_DefaultNewName + i.ToString();
                p_sGuid = ChoseAlbumDataOperations.AddChoseAlbum(p_sName, string.Empty);
            }
            // Every attempt failed, so nothing is selected or edited.
            if (string.IsNullOrEmpty(p_sGuid))
            {
                return;
            }
            //选中新选集并进入改名状态
            GlobalManager.g_ChoseAlbumManage.SelectedAlbumItem(p_sGuid);
            ChoseAlbumDataOperations.EditChoseAlbum(p_sGuid);
        }//func_end

        private void Menu_UpdateChoseToNetAlbumClick(object sender, RoutedEventArgs e)
        {
            // The album is found through the context menu's placement target, not through
            // m_guidRightClickOn.
            DependencyObject p_dobj = ContextMenuService.GetPlacementTarget(
                                    LogicalTreeHelper.GetParent(sender as MenuItem));
            if (p_dobj == null)
            {
                return;
            }

            // An album with no files shows an information box and stops before any login prompt.
            int p_iFileCount = ((p_dobj as ListBoxItem).Content as ChoseAlbumDataInfo).FilesCountProperty;
            if (p_iFileCount == 0)
            {
                MsgBoxWindow p_msgBoxWindow = new MsgBoxWindow(""
                        , PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_NoPhotoExisted_Caption")
                        , PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_NoPhotoExisted_Descript")
                        , ""
                        , ""
                        , PhoebeGlobalUtil.GetStringByID("SID_Public_OK")
                        , "");

                p_msgBoxWindow.Owner = Application.Current.MainWindow;
                p_msgBoxWindow.SetMsgBoxIcon(MsgBoxWindowType.Information);
                p_msgBoxWindow.ShowMsgBox(true);

                return;
            }//if

            (sender as MenuItem).PointToScreen(new Point(0, 0));

            #region 登陆状态
            // When no one is logged in, a login is attempted; if it fails or is cancelled, the
            // upload ends.
            if (!AccountInfo.IsLoginIn()
            && !LoginAssistant.DoLogin()) {
             return;
            }
            #endregion

            ChoseAlbumDataInfo p_chInfo = (p_dobj as ListBoxItem).Content as ChoseAlbumDataInfo;
            if (p_chInfo == null)
            {
                return;
            }

            string p_sChoseGuid = p_chInfo.ChoseAlbumGuid;
            if (String.IsNullOrEmpty(p_sChoseGuid))
            {
                return;
            }

            // The full paths of the album's files are kept in the FileList field; a null result
            // from the lookup stops the upload.
            FileList = ChoseAlbumDataOperations.GetChoseFileNodeAttributeArray(p_sChoseGuid, XmlConstStringDefine.sChose_FileElement_FullPathAttribute);
            if (FileList == null)
            {
                return;
            }

            // The files are uploaded under the chosen album's name.
            NetAlbumUploadHelper.UniqueInstance.UpLoadPhotoToAlbum(p_chInfo.ChoseAlbumNameProperty, FileList);
        }//func_end

        private void ChoseAlbumNameInput_TextChanged(object sender, RoutedEventArgs e)
        {
            if(sender != null && sender is TextBox && (sender as TextBox).ToolTip != null)
            {
                ((sender as TextBox).ToolTip as ToolTip).IsOpen = false;
            }
        }//func_end

        private void ChoseAlbumSyncButton_Click(object sender, RoutedEventArgs e)
        {
            //得到guid
            DependencyObject p_dobj = VisualTreeHelper.GetParent(sender as DependencyObject);
            string p_sChoseGuid = String.Empty;
            while (p_dobj != null)
            {
                if (p_dobj is ListBoxItem)
                {
                    // The guid comes from the item's DataContext, which is not the Content read by
                    // the other handlers.
                    p_sChoseGuid = ((p_dobj as ListBoxItem).DataContext as ChoseAlbumDataInfo).ChoseAlbumGuid;
                    break;
                }
                p_dobj = VisualTreeHelper.GetParent(p_dobj);
            }//while

            // No enclosing item, or an empty guid, ends the click before any login prompt.
            if (String.IsNullOrEmpty(p_sChoseGuid))
            {
                return;
            }

            #region 登陆状态
            if (!AccountInfo.IsLoginIn()
            && !LoginAssistant.DoLogin()) {
             return;
            }
            #endregion

            this.ChoseSynToNetAlbum(p_sChoseGuid);
        }//func_end

        //去同步到云相册
        //不管是已经有绑定信息的，还是没有绑定信息的，都使用这个函数处理，这个函数将处理具体的逻辑
        private void Menu_ChoseSynToNetAlbum(object sender, RoutedEventArgs e)
        {
            // The context menu's placement target is cast straight to ListBoxItem.
            ListBoxItem p_lbox = (ListBoxItem)ContextMenuService.GetPlacementTarget(
                                    LogicalTreeHelper.GetParent(sender as MenuItem));

            string p_sChoseGuid = (p_lbox.Content as ChoseAlbumDataInfo).ChoseAlbumGuid;

            #region 登陆状态
            if (!AccountInfo.IsLoginIn()
            && !LoginAssistant.DoLogin()) {
             return;
            }
            #endregion

            this.ChoseSynToNetAlbum(p_sChoseGuid);
        }//func_end

        private void ChoseSynToNetAlbum(string choseGuid)
        {
            // An album with no files shows a sync-specific information box and stops.
            int p_iFileCountOfChoseAlbum = ChoseAlbumDataOperations.GetFileCountByChoseGuid(choseGuid.ToString());
            if (p_iFileCountOfChoseAlbum == 0)
            {
                MsgBoxWindow p_msgBoxWindow = new MsgBoxWindow(""
                        , PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_NoPhotoExisted_Caption")
                        , PhoebeGlobalUtil.GetStringByID("SID_ChoseAlbum_NoPhotoExisted_Descript_Sync")
                        , ""
                        , ""
                        , PhoebeGlobalUtil.GetStringByID("SID_Public_OK")
                        , "");

                p_msgBoxWindow.Owner = Application.Current.MainWindow;
                p_msgBoxWindow.SetMsgBoxIcon(MsgBoxWindowType.Information);
                p_msgBoxWindow.ShowMsgBox(true);

                return;
            }//if
            long albumId;

            string p_s_currentAlbumId = ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(
                    choseGuid, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute);
            albumId = PhoebeGlobalUtil.StringToLong(p_s_currentAlbumId);

            // The stored cloud id decides the path: 0 means unbound and opens the create dialog, a
            // value above 0 means an incremental sync, and a negative value does nothing.
            if (albumId == 0)
            {
                this.NotExistSynChoseAlbumToNetAlbum(choseGuid);
            }//不存在对应的云相册

            //已经绑定的选集去同步
            else if (albumId > 0)
            {
                #region 提示框是否要同步
                MsgBoxWindow p_msgBoxWindow = new MsgBoxWindow(""
                    , PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_IncremantalSyncToNet_Confirm")
                    , PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_IncremantalSyncToNet_Attention")
                    , PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_IncremantalSyncToNet_NeverMindAgain")
                    , ""
                    , PhoebeGlobalUtil.GetStringByID("SID_Public_Sync")
                    , PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));

                // The checkbox shows the inverse of SynReminds_ChoseToNetModify; its state after
                // the dialog closes is not read here.
                p_msgBoxWindow.Control_CheckBoxOne.IsChecked = !OptionsManager.SynReminds_ChoseToNetModify;

                p_msgBoxWindow.Owner = Application.Current.MainWindow;
                p_msgBoxWindow.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                bool? p_bDialogResult = p_msgBoxWindow.ShowMsgBox(true);

                // Only an explicit false stops the sync; a null result goes on.
                if (p_bDialogResult.HasValue && !p_bDialogResult.Value)
                {
                    return;
                }
                #endregion

                // If the bound cloud album no longer exists, the binding is reset to id 0 with
                // NotSync, and the create path runs as for an unbound album.
                if (!NetAlbumUploadHelper.UniqueInstance.IsAlbumExist(albumId, false))
                {
                    ChoseAlbumDataOperations.ModifyChoseAlbumNodeSyn(
                        choseGuid, 0, SyncStatesEnum.NotSync, true);
                    this.NotExistSynChoseAlbumToNetAlbum(choseGuid);

                    return;
                }
                else
                {
                    this.ExistSynChoseAlbumToNetAlbum(albumId, choseGuid);

                    //选集的说明栏信息上传。
                    string p_sChoseDesc = ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(
                    choseGuid, XmlConstStringDefine.sChose_AlbumElement_DescAttribute);

                    // After the photo sync, the local description is also sent to the cloud album.
                    NetAlbumNormalHelper.UniqueInstance.ModifyAlbumDesc(albumId, p_sChoseDesc, ModifyAlbumDescEnum.OpSynModify);
                        
                }//已经存在
            }//if
        }//func_end

        //不存在对应的云相册
        private void NotExistSynChoseAlbumToNetAlbum(string choseGuid)
        {
            // Shows the create-and-sync dialog over the main window, positioned and animated
            // before ShowDialog.
            LocalFolderSynToNetAlbum localSyn = new LocalFolderSynToNetAlbum();
            localSyn.Owner = Application.Current.MainWindow;
            MouseUtilities.GetCurMousePosition();
            localSyn.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(localSyn);
            localSyn.ShowWindowAnimation();

            bool p_bDialogResult = false;
            try
            {
                // A null dialog result makes .Value throw; that exception is caught and counts as
                // cancel, just like false.
                p_bDialogResult = localSyn.ShowDialog().Value;
            }
            catch (Exception)
            {
                p_bDialogResult = false;
            }

            // On OK the album's photos are uploaded to the newly created cloud album, along with
            // the password taken from the dialog.
            if (p_bDialogResult)
            {
                //将选集中的照片上传到那个创建的选集中
                NetAlbumUploadHelper.UniqueInstance.UpdateChoseSynToAlbumByNotBinding(choseGuid, localSyn.PasswordProperty);

            }//if (p_bDialogResult)
        }

        //已经存在对应的云相册
        private void ExistSynChoseAlbumToNetAlbum(long albumID, string choseGuid)
        {
            // Incremental sync with a bound cloud album in three parts: deletions by cloud id,
            // re-uploads of modified files with their cloud ids, and uploads of new files.
            // Afterwards the cloud album records the chosen album's guid, and the sync state is
            // recomputed.
            List<String> p_s_ModifiedFilePhoebeList = new List<String>();    //修改照片的Phoebe路径
            ArrayList p_a_NewFilePhoebeList = new ArrayList();          //新增照片的Phoebe路径
            ArrayList p_a_DelFileNetId = new ArrayList();               //删除照片的NetId
            List<long> p_a_ModifiedFileNetId = new List<long>();        //修改照片的NetID

            // Besides returning the modified paths, the lookup fills p_a_ModifiedFileNetId through
            // its ref parameter.
            p_s_ModifiedFilePhoebeList = ChoseAlbumDataOperations.GetModifyFileListChoseSynToNet(choseGuid, ref p_a_ModifiedFileNetId);
            p_a_NewFilePhoebeList = ChoseAlbumDataOperations.GetAddFileListChoseSynToNet(choseGuid);
            p_a_DelFileNetId = ChoseAlbumDataOperations.GetDelFileListChoseSynToNet(choseGuid, albumID);
            if (p_a_DelFileNetId != null && p_a_DelFileNetId.Count > 0)
            {
                string netPhotoIds = "";
                foreach (long netId in p_a_DelFileNetId)
                {
                    // Ids are joined with ';' and the trailing separator is cut off; for example,
                    // ids 12 and 34 give "12;34;" and then "12;34".
                    netPhotoIds += netId.ToString() + ";";
                }
                if (!String.IsNullOrEmpty(netPhotoIds))
                {
                    netPhotoIds = netPhotoIds.Substring(0, netPhotoIds.Length - 1);
                    NetAlbumNormalHelper.UniqueInstance.DeletePhotoList(OperationType.DELETEPHOTOFORSYNCHRONIZATIONCHOSE, albumID, netPhotoIds, choseGuid.ToString());
                }
            }//if
            // Each of the three uploads or deletions runs only when its list is non-empty.
            if (p_s_ModifiedFilePhoebeList.Count > 0)
            {
                NetAlbumUploadHelper.UniqueInstance.ModifyPhotoSynToNetAlbum(p_s_ModifiedFilePhoebeList, albumID, p_a_ModifiedFileNetId, OperationType.MODIFYPHOTOFORSYNCHRONIZATIONFROMCHOSE, new Guid(choseGuid));
            }
            if (p_a_NewFilePhoebeList.Count > 0)
            {
                //把ArrayList转换为string[]类型
                string[] p_filesToSynToNetAlbum = new string[p_a_NewFilePhoebeList.Count];
                // ArrayList.CopyTo into a string array needs every entry to be a string.
                p_a_NewFilePhoebeList.CopyTo(p_filesToSynToNetAlbum);

                // New files go up as PRINT uploads without a watermark, tagged with the chosen
                // album's guid.
                NetAlbumUploadHelper.UniqueInstance.ExecuteUploadPhotosToAlbum(p_filesToSynToNetAlbum, albumID, OperationType.NEWPHOTOFORSYNCHRONIZATIONFROMCHOSE, UploadPhotoType.PRINT, new Guid(choseGuid), new AddWaterMarkArgs(false), false);
            }//if

            //设置云相册的选集Guid
            NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(albumID
                , XmlConstStringDefine.sNet_AlbumElement_SynChoseGuidAttribute
                , choseGuid.ToString());

            // The sync check is updated before MaintainChoseAlbumSynState recomputes the album's
            // state.
            SynCommonUtil.UpdateSynCheck(choseGuid, AlbumType.ChoseAlbum);
            ChoseAlbumDataOperations.MaintainChoseAlbumSynState(choseGuid);
        }//func_end
    }//public partial class ChoseAlbumManage
}//namespace
