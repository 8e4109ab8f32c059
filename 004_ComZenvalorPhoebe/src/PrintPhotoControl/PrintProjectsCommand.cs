/*
 * Handles the events of the print-project list in the albums panel. This covers the selected look
 * of item parts as they load, hover animations, the context menu's enabled state, in-place
 * renaming and dropping photos onto a project. Most handlers read the selected PrintProject from
 * the main window's PrintProjectsListBox and pass it to PrintProjectManager or
 * PrintProjectOperationManager. A drop stores the dropped photos and the target project in fields,
 * then runs its dialogs later through the dispatcher. The size window calls
 * AddPhotostoPrintProject back, and that callback reads those same fields, so it only makes sense
 * after a drop has filled them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Shapes;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication;
using System.Windows.Resources;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Windows.Documents;




namespace Com.Zenvalor.Phoebe.PrintPhotoControl
{
    public partial class PrintProjectsCommand : ResourceDictionary
    {
        #region event

        /// <summary>
        /// Working copy of the photos from the latest drop. It is cleared and refilled on each
        /// drop, trimmed by DeleteFormatNotMatchPhoto, and read by AddPhotostoPrintProject.
        /// </summary>
        private ArrayList newDragedPhotos = new ArrayList();
        /// <summary>
        /// Photo list taken from the latest drop's data object; it is set back to null at the start
        /// of every drop.
        /// </summary>
        private List<RightShowPhoto> m_Dragdata = null;
        /// <summary>
        /// Project the latest drop landed on; AddPhotostoPrintProject adds the photos to this
        /// project.
        /// </summary>
        private PrintProject m_dragproject = null;

        #endregion



        #region 照片拖拽事件
        /// <summary>
        /// Shared Loaded handler for the Image, Rectangle and TextBlock parts of an item. When the
        /// containing ListBoxItem is already selected, it gives them the selected look: image fully
        /// opaque, rectangle at 0.8 opacity, text white. Parts of unselected items are left as they
        /// are.
        /// </summary>
        private void PrintListBoxItemChild_Loaded(object sender, RoutedEventArgs e)
        {
            Image childSender = sender as Image;
            Rectangle rectSender = sender as Rectangle;
            TextBlock textSender = sender as TextBlock;

            // The three casts target unrelated types, so at most one branch runs; any other sender
            // type is ignored.
            if (childSender != null)
            {
                ListBoxItem myListBoxItem = PhoebeGloablUIUtil.TryFindParent<ListBoxItem>(childSender);

                //如果是选中状态
                if (myListBoxItem != null && myListBoxItem.IsSelected == true)
                {
                    childSender.Opacity = 1.0;
                }
            }
            else if (rectSender != null)
            {
                ListBoxItem myListBoxItem = PhoebeGloablUIUtil.TryFindParent<ListBoxItem>(rectSender);

                //如果是选中状态
                if (myListBoxItem != null && myListBoxItem.IsSelected == true)
                {
                    rectSender.Opacity = 0.8;
                }
            }
            else if (textSender != null)
            {
                ListBoxItem myListBoxItem = PhoebeGloablUIUtil.TryFindParent<ListBoxItem>(textSender);

                //如果是选中状态
                if (myListBoxItem != null && myListBoxItem.IsSelected == true)
                {
                    SolidColorBrush brush = new SolidColorBrush();
                    // Alpha 255 with full red, green and blue gives opaque white.
                    brush.Color = Color.FromArgb(255, 255, 255, 255);
                    textSender.Foreground = brush;
                }
            }
        }

        #endregion

        #region 更新列表项

        /// <summary>
        /// Opens the project for editing from the list's current selection rather than from the
        /// sender, so it relies on the click having selected the item already.
        /// </summary>
        private void PrintProject_MouseClick(object sender, MouseEventArgs e)
        {
            PrintProject myproject = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem as PrintProject;

            PrintProjectManager.EditPrintProject(myproject);
        }

        private void PrintProject_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hovered Grid's visual parent is expected to be the ListBoxItem. Selected items
            // skip the animation so the hover effect does not replace their selected look.
            DependencyObject d = VisualTreeHelper.GetParent(sender as Visual);
            if ((d as ListBoxItem).IsSelected == true)
            {
                return;
            }

            // The storyboard is looked up in the main window's resources; if the key is missing
            // the cast yields null and nothing plays.
            Storyboard story = Application.Current.MainWindow.Resources["SB_Left_Over"] as Storyboard;
            if (story != null)
            {
                (sender as Grid).BeginStoryboard(story);
            }
            return;
        }

        private void PrintProject_MouseLeave(object sender, MouseEventArgs e)
        {
            DependencyObject d = VisualTreeHelper.GetParent(sender as Visual);
            if ((d as ListBoxItem).IsSelected == true)
            {
                return;
            }

            // Mirror of the mouse-enter handler, playing the hide storyboard on unselected items.
            Storyboard story = Application.Current.MainWindow.Resources["SB_Left_Hide"] as Storyboard;
            if (story != null)
            {
                (sender as Grid).BeginStoryboard(story);
            }
        }

        /// <summary>
        /// Rebuilds the menu's enabled state each time it opens, from the number of selected items,
        /// the project's update state and a permission check. Entries are addressed by index 0 to
        /// 6, so their order in the template must stay as is.
        /// </summary>
        private void PrintProject_MenuOpening(object sender, RoutedEventArgs e)
        {
            ContextMenu myMenu = (sender as Grid).ContextMenu;
            if (myMenu == null)
                return;

            //取出Project
            PrintProject myproject = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem as PrintProject;
            if (myproject == null)
            {
                return;
            }
            // The state is read before the multi-selection check but only used on the
            // single-selection path.
            PrintProjectExecuteStates state = PrintProjectOperationManager.UniqueInstance.GetUpdateState(myproject.PrintProjectId);

            //在选择多个时设置右键菜单为禁用
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItems.Count > 1)
            {
                // With more than one item selected, every entry is disabled and entry 0 is
                // collapsed.
                SetMenuItemEnable(myMenu, false);
                return;
            }

            // Single selection: all entries are enabled with entry 0 collapsed, then the state
            // disables some of them.
            SetMenuItemEnable(myMenu, true);
            // Example: OrderPrintFini makes entry 0 visible and disables 1, 2, 3 and 5, leaving 0,
            // 4 and 6 enabled before the permission check.
            if (state == PrintProjectExecuteStates.OrderPrintFini)
            {
                (myMenu.Items[0] as MenuItem).Visibility = Visibility.Visible;
                (myMenu.Items[2] as MenuItem).IsEnabled = false;
                (myMenu.Items[1] as MenuItem).IsEnabled = false;
                (myMenu.Items[5] as MenuItem).IsEnabled = false;
                (myMenu.Items[3] as MenuItem).IsEnabled = false;
            }
            else if (state == PrintProjectExecuteStates.OrderWaitPuchase)
            {
                (myMenu.Items[2] as MenuItem).IsEnabled = false;
                (myMenu.Items[1] as MenuItem).IsEnabled = false;
                (myMenu.Items[5] as MenuItem).IsEnabled = false;
                (myMenu.Items[0] as MenuItem).IsEnabled = false;
                (myMenu.Items[3] as MenuItem).IsEnabled = false;
            }
            else if (state == PrintProjectExecuteStates.UploadPrintPhoto)
            {
                (myMenu.Items[2] as MenuItem).IsEnabled = false;
                (myMenu.Items[3] as MenuItem).IsEnabled = false;
            }

            //拒绝权限操作时，禁用查询进度菜单项
            string errorInfo;
            // This check runs for every single-selection state and can only disable entry 6; the
            // error text is not used.
            PrintProjectXML printproject = PrintProjectOperationManager.UniqueInstance.GetProjectByID(myproject.PrintProjectId);
            if (!PrintProjectManager.PrintPrjAuthCheck(printproject, GetPrintProjectStateOpType.CheckUploadProcess, out errorInfo))
            {
                (myMenu.Items[6] as MenuItem).IsEnabled = false;
            }
        }

        /// <summary>
        /// Makes every MenuItem visible with the given enabled flag and skips other entries such as
        /// separators. It then leaves entry 0 collapsed, which assumes entry 0 is a MenuItem.
        /// </summary>
        private void SetMenuItemEnable(ContextMenu menu, bool bIsEnable)
        {
            foreach (object temp in menu.Items)
            {
                if (temp is MenuItem)
                {
                    (temp as MenuItem).Visibility = Visibility.Visible;
                    (temp as MenuItem).IsEnabled = bIsEnable;
                }
                (menu.Items[0] as MenuItem).Visibility = Visibility.Collapsed;
            }
        }

        private void MenuItem_CheckUpdateClick(object sender, RoutedEventArgs e)
        {
            // Takes no project argument, unlike the edit and pay commands.
            PrintProjectManager.ViewUploadProcess();
        }

        private void MenuItem_ContinueClick(object sender, RoutedEventArgs e)
        {
            PrintProjectManager.EditPrintProject(GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem as PrintProject);
        }

        private void MenuItem_PayClick(object sender, RoutedEventArgs e)
        {
            // The pay command does nothing when no project is selected.
            if (GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem != null)
            {
                PrintProject myproject = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem as PrintProject;
                PrintProjectManager.CheckPrintProjState(myproject);
            }
        }

        private void MenuItem_DeleteClick(object sender, RoutedEventArgs e)
        {
            // Takes no argument; the manager decides what to delete.
            PrintProjectManager.DelProject();
        }

        private void MenuItem_RefreshClick(object sender, RoutedEventArgs e)
        {
            PrintProject tempProject = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem as PrintProject;
            // Passes the selection, which may be null, with the Refresh operation type.
            PrintProjectManager.ShowToRight(tempProject, GetPrintProjectStateOpType.Refresh);
        }

        /// <summary>
        /// Switches the selected item into in-place editing by finding its container and the
        /// template parts label1 and PrintProjectReName. It shows the text box filled with the
        /// current name and selects all of it, so typing replaces the name.
        /// </summary>
        private void MenuItem_RenameClick(object sender, RoutedEventArgs e)
        {
            PrintProject myproject = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem as PrintProject;
            if (myproject == null)
            {
                return;
            }

            // The selected item must have a generated container, because paren is used below
            // without a null check.
            ListBoxItem paren = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.ItemContainerGenerator.ContainerFromItem(myproject) as ListBoxItem;

            TextBlock label = paren.Template.FindName("label1", paren) as TextBlock;
            TextBox renamebox = paren.Template.FindName("PrintProjectReName", paren) as TextBox;
            if (label != null && renamebox != null)
            {
                renamebox.Visibility = Visibility.Visible;
                label.Visibility = Visibility.Collapsed;
                renamebox.Text = label.Text;
                renamebox.SelectAll();
                renamebox.Focus();
            }
        }

        /// <summary>
        /// Losing focus commits the rename when a project is selected; the Enter handler below also
        /// commits, and both call RenameProject.
        /// </summary>
        private void PrintProjectReName_LostFocus(object sender, RoutedEventArgs e)
        {
            PrintProject myproject = GlobalManager.g_MainWindow.PART_MyAlbumsControl.PrintProjectsListBox.SelectedItem as PrintProject;
            if (myproject != null)
            {
                PrintProjectManager.RenameProject();
            }
        }

        private void PrintProjectReName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                PrintProjectManager.RenameProject();
            }
        }

        /// <summary>
        /// Caps the name at 30 characters. The length test uses the raw text, but the kept text is
        /// trimmed first. Example: 31 letters become the first 30; two leading spaces plus 29
        /// letters become the 29 letters. The assignment raises TextChanged again, but the new text
        /// is at most 30 long, so it does not loop.
        /// </summary>
        private void PrintProjectReName_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox desbox = sender as TextBox;
            if (desbox != null)
            {
                string desText = desbox.Text.Clone() as string;
                desText = desText.Trim();
                if (desbox.Text.Length > 30)
                {
                    desbox.Text = desText.Substring(0, Math.Min(30, desText.Length));
                    
                    // Puts the caret at the end so typing continues after the cut text.
                    desbox.SelectionStart = desbox.Text.Length;

                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_Print_RenameProject_ErrorTip"), desbox);
                }
            }
        }
        #endregion

        #region 拖拽
        /// <summary>
        /// Accepts only data of type List&lt;RightShowPhoto&gt; dropped onto a project item that
        /// passes the AddPhotosToProject permission check. The state and paper type are read at
        /// once. The dialogs are queued with BeginInvoke at Normal priority, so they open after the
        /// drop event has returned.
        /// </summary>
        private void PrintProject_Drop(object sender, DragEventArgs e)
        {
            // Cleared first so a list from an earlier drop is never reused.
            m_Dragdata = null;
            if (e.Data.GetDataPresent(typeof(List<RightShowPhoto>)))
            {
                m_Dragdata = e.Data.GetData(typeof(List<RightShowPhoto>)) as List<RightShowPhoto>;
            }
            if (m_Dragdata == null)
                return;
            ListBoxItem parent = VisualTreeHelper.GetParent(sender as DependencyObject) as ListBoxItem;
            if (parent == null)
            {
                return;
            }
            m_dragproject = parent.Content as PrintProject;
            if (m_dragproject == null)
            {
                return;
            }

            //权限检查
            PrintProjectXML printproject = PrintProjectOperationManager.UniqueInstance.GetProjectByID(m_dragproject.PrintProjectId);
            string errorinfo = null;
            if (!PrintProjectManager.PrintPrjAuthCheck(printproject,
                                                      GetPrintProjectStateOpType.AddPhotosToProject, out errorinfo))
            {
                // A failed permission check ends the drop without showing the error text.
                return;
            }

            PrintProjectExecuteStates state = PrintProjectOperationManager.UniqueInstance.GetUpdateState(m_dragproject.PrintProjectId);
            PaperType papertype=PrintProjectOperationManager.UniqueInstance.GetPhotoPaperType(m_dragproject.PrintProjectId);
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
                {
                    // A project in OrderPrintFini refuses new photos and shows a message instead.
                    if (state != PrintProjectExecuteStates.OrderPrintFini)
                    {
                        // Photos are copied into the field so that removing mismatched formats
                        // changes the copy, not the dropped list.
                        newDragedPhotos.Clear();
                        foreach (var item in m_Dragdata)
                        {
                            newDragedPhotos.Add(item);
                        }
                        // A non-null result lists photos whose format does not match. Only an
                        // explicit false from the dialog cancels the drop. A true or null result,
                        // or an exception that is caught and ignored, goes on to remove those
                        // photos.
                        List<BasketPhoto> FormatNotMatchPhotos = GlobalManager.g_MainWindow.IsAllFormatMatch(newDragedPhotos);
                        if (FormatNotMatchPhotos != null)
                        {
                            FormatNotMatchWindow dlgw = new FormatNotMatchWindow(FormatNotMatchPhotos);
                            dlgw.Owner = Application.Current.MainWindow;

                            PhoebeGlobalUtil.AdjustWindowStartUpLocation(dlgw);
                            dlgw.ShowWindowAnimation();
                            try
                            {
                                bool? res = dlgw.ShowDialog();
                                if (res != null && res == false)
                                {
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                            }

                            GlobalManager.g_MainWindow.DeleteFormatNotMatchPhoto(newDragedPhotos);
                        }
                        // Stops if removing mismatched photos left nothing to add.
                        if (newDragedPhotos.Count < 1)
                        {
                            return;
                        }


                        // Opens the size window with the project's paper type. Its AddPhotobyDrag
                        // callback is AddPhotostoPrintProject, which receives the chosen size.
                        ChooseSizeAndPaperWindow ownWindow = new ChooseSizeAndPaperWindow(ShowSizeWindowType.AddPhotosToProject, papertype, PhotoSize.BlankPaper);
                        ownWindow.Title = PhoebeGlobalUtil.GetStringByID("SID_Print_ChoseSize");
                        ownWindow.Owner = Application.Current.MainWindow;
                        ownWindow.AddPhotobyDrag = AddPhotostoPrintProject;
                        PhoebeGlobalUtil.AdjustWindowStartUpLocation(ownWindow);
                        ownWindow.ShowWindowAnimation();
                        try
                        {
                            ownWindow.ShowDialog();
                        }
                        catch (Exception exc)
                        {
                        }

                    }
                    else
                    {
                        // Informs the user that photos cannot be dropped onto this project, with a
                        // single OK button.
                        MsgBoxWindow dlgw = new MsgBoxWindow("", "", PhoebeGlobalUtil.GetStringByID("SID_Print_DragFail_ForUpdating_Descript"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                        dlgw.Owner = Application.Current.MainWindow;
                        dlgw.ShowMsgBox(false);
                    }
                });
            }
        }
        #endregion

        /// <summary>
        /// Callback from the size window. It turns the field's photos into a typed list and adds
        /// them to the dropped-on project with the chosen size and the current account name. It
        /// relies on both fields still holding the latest drop's values.
        /// </summary>
        void AddPhotostoPrintProject(PhotoSize size)
        {
            List<RightShowPhoto> tempList = new List<RightShowPhoto>();
            if (newDragedPhotos != null && m_dragproject != null)
            {
                foreach (var item in newDragedPhotos)
                {
                    tempList.Add(item as RightShowPhoto);
                }

                PrintProjectOperationManager.UniqueInstance.AddPhotototPhotoProject(m_dragproject.PrintProjectId, tempList,
                                                                                    size, AccountInfo.m_sFullusername);
            }
        }
    }
}
