/*
 * Shows the CropPhoto items of one print size and handles the mouse, keyboard and context-menu
 * work on them. A left press records the point and the photo under it. Moving past the system drag
 * distance then starts either a drag of the selection, with a DragAdorner showing up to nine
 * items, or a rubber-band selection through MultiSelectHelper; the release ends whichever is
 * active. A drop adds photos of this list's size, or moves dragged photos within one list in front
 * of the photo they land on. The static m_isSelf flag carries the result of a drop back to the
 * list that started the drag, which then removes the moved photos from its own data. Deleting and
 * changing the size are handed to delegates set by the owner.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PrintListView : ListView
    {
        #region Delegate
        public delegate void RemoveAlltabListViewDataDelegate(CropPhoto photo);
        public delegate void DeletePhotosDelegate(List<CropPhoto> photos);
        public delegate void SetInchDelegate(object obj);
        public delegate void CountChangedDelegate();
        public delegate void IsBeenOperaDelegate();
        #endregion
        #region 右键菜单项
        /// <summary>
        /// Positions in the shared context menu's Items: MODIFY is 0 and DELETE is 2.
        /// </summary>
        private enum ListViewMenuIndex
        {
            MODIFY,
            DELETE = (MODIFY + 2)
        }
        #endregion
        #region private member
        /// <summary>
        /// Shared by every PrintListView: a drop that adds photos to a list sets it to false, and
        /// the list that started the drag reads it after DoDragDrop returns, removes the dragged
        /// photos from its own data and sets it back to true.
        /// </summary>
        private static bool m_isSelf = true;
        /// <summary>
        /// Press point taken relative to the element that raised the press; (0, 0) stands for no
        /// pending press, which the release handler restores and the move handler checks.
        /// </summary>
        private Point m_ptMouseDown;
        private DragAdorner m_dragAdorner = null;
        private double m_dragAdornerOpacity = 1;
        private bool m_bShowDrageAdorner = true;
        private int m_nOptFlag = 0;
        //0无，1拖拽， 2多选
        private AdornerLayer m_adornerLayer = null;
        private FrameworkElement m_dragScope = null;
        public VirtualizingWrapPanel m_pWrapPanel;
        /// <summary>
        /// Photo under the last left press, or null when the press landed on empty space.
        /// </summary>
        private CropPhoto m_currentType = null;
        PrintPhotoDataSource m_CropPhotoDatas = null;
        private Grid m_MenuGrid;
        /// <summary>
        /// Photo under the last right press; null keeps the context menu from opening.
        /// </summary>
        private CropPhoto m_photoOnClick;
        #endregion
        #region public property

        /// <summary>
        /// Opacity given to each new drag adorner; values outside 0 to 1 are rejected with
        /// ArgumentOutOfRangeException.
        /// </summary>
        public double DragAdornerOpacity
        {
            get
            {
                return m_dragAdornerOpacity;
            }
            set
            {
                if ((value < 0) || (value > 1))
                {
                    throw new ArgumentOutOfRangeException("DragAdornerOpacity", value, "Must be between 0 and 1.");
                }
                m_dragAdornerOpacity = value;
            }
        }

        public bool ShowDragAdorner
        {
            get { return m_bShowDrageAdorner; }
            set { m_bShowDrageAdorner = value; }
        }

        /// <summary>
        /// The collection this list edits; drop, drag removal and the duplicate check all read
        /// Datas.CropPhotosData, so it has to be set before those run.
        /// </summary>
        public PrintPhotoDataSource Datas
        {
            get { return m_CropPhotoDatas; }
            set { m_CropPhotoDatas = value; }
        }

        //右键菜单 父控件容器
        public static NETabControl m_tabControl = null;
        //右键菜单
        public static ContextMenu m_ContextMenu = null;
        #endregion
        #region public event
        /// <summary>
        /// Hooks set by the owner; each is called only when it is not null, and CountChanged and
        /// IsBeenOpera are called only when both are set.
        /// </summary>
        public RemoveAlltabListViewDataDelegate RemoveAlltabListViewData = null;
        public DeletePhotosDelegate DeletePhotos = null;
        public SetInchDelegate SetInch = null;
        public CountChangedDelegate CountChanged = null;
        public IsBeenOperaDelegate IsBeenOpera = null;
        #endregion

        #region ctor
        public PrintListView()
            : base()
        {
        }
        #endregion

        #region override

        /// <summary>
        /// Turns on AllowDrop so drops reach listView_Drop, wires the template's MenuGrid to the
        /// context-menu handlers, and attaches the mouse, key and drop handlers to this list.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (!this.AllowDrop)
            {
                this.AllowDrop = true;
            }

            m_MenuGrid = this.Template.FindName("MenuGrid", this) as Grid;
            if (m_MenuGrid != null)
            {
                m_MenuGrid.ContextMenuOpening +=
                    new ContextMenuEventHandler(PrintPhoto_ContextMenuOpening);
                m_MenuGrid.PreviewMouseRightButtonDown +=
                    new MouseButtonEventHandler(PrintPhoto_PreviewMouseRightButtonDown);

                // The context menu is static, so only the first instance to get here loads it and
                // subscribes its Modify and Delete items. Those clicks therefore run on that
                // instance, which is why the delete handler works on the selected tab's list
                // instead of this one.
                if (m_ContextMenu == null)
                {
                    m_ContextMenu = this.FindResource("PrintPhoto_ContextMenu") as ContextMenu;
                    MenuItem itemModify = m_ContextMenu.Items[(int)ListViewMenuIndex.MODIFY] as MenuItem;
                    MenuItem itemDeleInch = m_ContextMenu.Items[(int)ListViewMenuIndex.DELETE] as MenuItem;

                    if (itemModify != null && itemDeleInch != null)
                    {
                        itemModify.Click += new RoutedEventHandler(ModifyInchMenuItem_Click);
                        itemDeleInch.Click += new RoutedEventHandler(DeletePhotoFromInch_Click);
                    }

                }

            }

            if (m_tabControl == null)
            {
                m_tabControl = PhoebeGloablUIUtil.TryFindParent<NETabControl>(this);
            }
            this.KeyUp += new KeyEventHandler(listView_KeyUp);
            this.PreviewMouseLeftButtonDown +=
                new MouseButtonEventHandler(listView_PreviewMouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp +=
                new MouseButtonEventHandler(listView_PreviewMouseLeftButtonUp);
            this.PreviewMouseMove +=
                new MouseEventHandler(listView_PreviewMouseMove);
            this.Drop +=
                new DragEventHandler(listView_Drop);
            Keyboard.AddPreviewKeyDownHandler(this, listView_PreviewkeyDown);
        }
        #endregion override
        /// <summary>
        /// Walks from the element under pt up the visual tree, stopping at the window, and reports
        /// whether any ancestor is a Thumb, Track or ScrollBar; presses there must not start a
        /// rubber band or clear the selection.
        /// </summary>
        private bool IsHitScrollbar(Point pt)
        {
            HitTestResult result = VisualTreeHelper.HitTest(this, pt);
            if (result == null)
            {
                return false;
            }
            for (DependencyObject parentHit = result.VisualHit; parentHit != null; parentHit = VisualTreeHelper.GetParent(parentHit))
            {
                if (parentHit is System.Windows.Window)
                {
                    break;
                }
                if ((parentHit is Thumb) ||
                    (parentHit is Track) ||
                    (parentHit is ScrollBar))
                {
                    return true;
                }
            }
            return false;
        }

        #region 创建 销毁Adorner
        /// <summary>
        /// Builds one adorner from at most nine selected items. The first item creates the
        /// DragAdorner at the current mouse position and adds it to the cached adorner layer, and
        /// up to eight more are added to it with AddItem. With 12 selected, items 0 through 8 are
        /// shown and the rest are left out.
        /// </summary>
        private void InitAdorner()
        {
            if (this.SelectedItems.Count == 0)
            {
                return;
            }

            int iIndex = 0;
            foreach (CropPhoto photo in this.SelectedItems)
            {
                if (iIndex >= 9)
                {
                    break;
                }
                ListViewItem listViewItem = GetListViewItem(photo);
                if (iIndex == 0)
                {
                    m_dragAdorner = new DragAdorner(DragScope, listViewItem, MouseUtilities.GetMousePosition(this));
                    m_dragAdorner.Opacity = DragAdornerOpacity;
                    if (m_adornerLayer == null)
                    {
                        m_adornerLayer = AdornerLayer.GetAdornerLayer(this);
                    }
                    m_adornerLayer.Add(m_dragAdorner);

                }
                if (m_dragAdorner != null)
                {
                    if (iIndex > 0)
                    {
                        m_dragAdorner.AddItem(listViewItem);
                    }
                }
                iIndex += 1;
            }
        }

        /// <summary>
        /// Removes the adorner from the layer and clears its items, so the next drag builds a new
        /// one.
        /// </summary>
        private void EndAdorner()
        {
            if (m_adornerLayer != null)
            {
                m_adornerLayer.Remove(m_dragAdorner);
                m_dragAdorner.CleanItem();
                m_dragAdorner = null;
            }
        }
        #endregion 创建 销毁Adorner

        /// <summary>
        /// Moves the adorner by the distance from the press point to the cursor; a press at (40,
        /// 30) and a cursor at (140, 80) give offsets of (100, 50).
        /// </summary>
        void UpdateDragAdornerLocation(object sender, DragEventArgs e)
        {
            Point ptCursor = e.GetPosition(DragScope);
            if (m_dragAdorner != null)
            {
                m_dragAdorner.SetOffsets(ptCursor.X - m_ptMouseDown.X, ptCursor.Y - m_ptMouseDown.Y);
            }
        }
        #region 拖拽
        /// <summary>
        /// Runs a whole drag. The main window's content becomes the drag scope so the adorner
        /// follows the cursor across the window, and DoDragDrop blocks until the drop or cancel. If
        /// the drop went to another list, m_isSelf is false by then, and the photos are removed
        /// here and reported through RemoveAlltabListViewData, CountChanged and IsBeenOpera.
        /// </summary>
        void InitDrag()
        {
            DragScope = Application.Current.MainWindow.Content as FrameworkElement;
            DragScope.AllowDrop = true;
            DragEventHandler featuresDrop = new DragEventHandler(DragScope_DragOver);
            DragScope.PreviewDragOver += featuresDrop;

            m_nOptFlag = 1;
            InitAdorner();
            DragDropEffects allowedEffects = DragDropEffects.Move | DragDropEffects.Link;
            // A copy of the selection is the drag payload, because the drop clears and refills
            // SelectedItems and the removal loop below must not walk a collection that changes.
            List<CropPhoto> dragPhotoList = new List<CropPhoto>();
            foreach (CropPhoto photo in this.SelectedItems)
            {
                dragPhotoList.Add(photo);
            }

            if (DragDrop.DoDragDrop(this, dragPhotoList, allowedEffects) != DragDropEffects.None)
            {
                // A value that is still true means the drop added nothing elsewhere: either a
                // reorder in this list or photos that were already present, so nothing is removed
                // here.
                if (m_isSelf)
                {
                    EndAdorner();
                    return;
                }
                else
                {
                    foreach (CropPhoto photo in dragPhotoList)
                    {
                        Datas.CropPhotosData.Remove(photo);
                        if (RemoveAlltabListViewData != null)
                        {
                            RemoveAlltabListViewData(photo);
                        }
                    }
                    if (CountChanged != null && IsBeenOpera != null)
                    {
                        CountChanged();
                        IsBeenOpera();
                    }

                    m_isSelf = true;
                }
            }
            EndAdorner();
            m_nOptFlag = 0;
        }

        public FrameworkElement DragScope
        {
            get { return m_dragScope; }
            set { m_dragScope = value; }
        }
        #endregion
        #region  多选
        /// <summary>
        /// Begins a rubber-band selection from the press point unless the press was on a scrollbar,
        /// and captures the mouse so moves outside the list still reach it.
        /// </summary>
        void InitMultiSelect()
        {
            if (IsHitScrollbar(m_ptMouseDown))
            {
                // clicking on the scrollbar
                return;
            }

            m_nOptFlag = 2;
            MultiSelectHelper.BeginMultiSelect(this, m_ptMouseDown);
            if (!IsMouseCaptured)
            {
                CaptureMouse();
            }
        }

        /// <summary>
        /// Negative coordinates are clamped to 0, so a cursor at (-15, 40) is passed as (0, 40) and
        /// the band does not extend past the list's left and top edges.
        /// </summary>
        void DoMultiSelect(Object sender, MouseEventArgs e)
        {
            Point ptCursor = e.MouseDevice.GetPosition(this);
            if (ptCursor.X < 0)
            {
                ptCursor.X = 0;
            }
            if (ptCursor.Y < 0)
            {
                ptCursor.Y = 0;
            }
            MultiSelectHelper.OnMouseMove(m_ptMouseDown, ptCursor);

        }

        void EndMultiSelect()
        {
            m_nOptFlag = 0;
            MultiSelectHelper.EndMultiSelect();
        }
        #endregion
        /// <summary>
        /// Starts from the parent, so oChild itself is never returned even when it is a
        /// ListViewItem; returns null when no ancestor is one.
        /// </summary>
        protected ListViewItem GetListViewItemFromChild(DependencyObject oChild)
        {
            DependencyObject parent = oChild;
            while (parent != null)
            {
                parent = VisualTreeHelper.GetParent(parent);
                if (parent != null && parent is ListViewItem)
                {
                    return parent as ListViewItem;
                }
            }
            return null;
        }

        void DragScope_DragOver(object sender, DragEventArgs e)
        {

            UpdateDragAdornerLocation(sender, e);
        }


        /// <summary>
        /// Handles a drop of a List&lt;CropPhoto&gt; in two parts. First, if this list's Name is
        /// one of the five size names, each dropped photo whose original path is not already here
        /// is added as a new CropPhoto of that size, and m_isSelf is cleared to tell the source
        /// list. Second, when the photos came from this list and land on another photo, they are
        /// moved in front of it.
        /// </summary>
        public void listView_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(List<CropPhoto>)))
            {
                List<CropPhoto> crptoList = e.Data.GetData(typeof(List<CropPhoto>)) as List<CropPhoto>;

                if (crptoList == null || crptoList.Count == 0)
                {
                    return;
                }

                // -1 marks a list name outside the five known ones; for such a list nothing is
                // added.
                PhotoSize photoSize = (PhotoSize)(-1);
                switch(this.Name)
                {
                    case "PART_Six_photosItemsControl":
                        photoSize = PhotoSize.Type_SixInch;
                        break;
                    case "PART_quanjin_Six_photosItemsControl":
                        photoSize = PhotoSize.Type_FullSixInch;
                        break;
                    case "PART_Seven_photosItemsControl":
                        photoSize = PhotoSize.Type_SevenInch;
                        break;
                    case "PART_Eight_photosItemsControl":
                        photoSize = PhotoSize.Type_EightInch;
                        break;
                    case "PART_Ten_photosItemsControl":
                        photoSize = PhotoSize.Type_TenInch;
                        break;
                }

                if(photoSize != (PhotoSize)(-1))
                {
                    for (int i = 0; i < crptoList.Count; i++)
                    {
                        CropPhoto srcPhoto = crptoList[i];
                        // Photos dragged within one list are already present by path, so nothing
                        // is added and m_isSelf stays true.
                        if (!IsContainsCropPhotoinListViewMgr(srcPhoto.OriPhotoPath))
                        {
                            CropPhoto photoToAdd = new CropPhoto(srcPhoto , photoSize);
                            CropPhoto.AddPhotoToTabItemsource( photoToAdd);
                            m_isSelf = false;
                        }    
                    }
                }

              

                CropPhoto photoLocation = GetItemAtLocation(e.GetPosition(this));
                #region 在不同tab控件之间拖拽 计算落下点
                if (photoLocation == null)
                {
                    if (m_isSelf)
                    {
                        m_isSelf = true;
                    }
                    return;
                }
                #endregion
                // Dropping onto one of the dragged photos leaves the order unchanged.
                if (crptoList.Contains(photoLocation))
                {
                    return;
                }
                // Photos dragged from another size list are not reordered here.
                if (!this.Items.Contains(crptoList[0]))
                {
                    return;
                }


                // All dragged photos are removed first and the target's index is read afterwards.
                // With Items showing A B C D E, dragging B and C onto E leaves A D E, E is at
                // index 2, and inserting at 2 and 3 gives A D B C E, with B and C selected again.
                foreach (CropPhoto photo in crptoList)
                {
                    Datas.CropPhotosData.Remove(photo);
                }
                #region 计算 落下点
                int newLocation = this.Items.IndexOf(photoLocation);
                #endregion
                this.SelectedItems.Clear();
                for (int i = 0; i < crptoList.Count; i++)
                {
                    CropPhoto crop = crptoList[i];
                    Datas.CropPhotosData.Insert(i + newLocation, crop);
                    this.SelectedItems.Add(crop);
                }
            }
            // The event is marked handled even when the data is not a photo list.
            e.Handled = true;
        }

        /// <summary>
        /// Acts on single clicks only: records the press point and the photo under it. With more
        /// than one photo selected, a plain press on a selected photo starts the drag right away,
        /// and with Shift or Ctrl held it does nothing. Otherwise the operation flag goes back to
        /// 0, except when several photos are selected and the press is on an unselected one.
        /// </summary>
        private void listView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                m_ptMouseDown = e.GetPosition(e.Source as UIElement);
                int iSelectedNumber = this.SelectedItems.Count;
                m_currentType = GetItemAtLocation(m_ptMouseDown);
                if (e.LeftButton == MouseButtonState.Pressed &&
                    iSelectedNumber >1 &&
                    m_currentType != null)
                {
                    if (this.SelectedItems.Contains(m_currentType))
                    {
                        if (MultiSelectHelper.IsShiftOrCtrlKey())
                        {
                            return;
                        }
                        InitDrag();
                        return;
                    }
                }
                else
                {
                    m_nOptFlag = 0;
                }
            }
        }

        /// <summary>
        /// Remembers the photo under the right press for the context menu. The event is marked
        /// handled when there is no photo there, and when that photo's container is already
        /// selected, so that the list's own right-press handling does not run and the current
        /// selection is kept for the menu actions.
        /// </summary>
        private void PrintPhoto_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid listViewMenuGrid = sender as Grid;
            ListView listViewMgr = PhoebeGlobalUI.PhoebeGloablUIUtil.TryFindParent<ListView>(listViewMenuGrid); 
            m_photoOnClick = GetItemAtLocation(e.GetPosition(this));
            ListViewItem photoOnClick = listViewMgr.ItemContainerGenerator.ContainerFromItem(m_photoOnClick) as ListViewItem;
            if (m_photoOnClick == null)
            {
                e.Handled = true;
            }

            if (photoOnClick != null && photoOnClick.IsSelected)
            {
               e.Handled = true;
            }
        }
        #region 响应右键菜单操作
        /// <summary>
        /// The menu item itself is passed on as the argument.
        /// </summary>
        private void ModifyInchMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (SetInch != null)
            {
                SetInch(sender);
            }
        }

        private void DeletePhotoFromInch_Click(object sender, RoutedEventArgs e)
        {
            //根据当前 寸数类别
            if (m_tabControl != null)
            {
                // Works on the list shown in the selected tab, which need not be this instance,
                // and passes a copy of its selection to DeletePhotos.
                PrintListView listViewMgr = m_tabControl.SelectedContent as PrintListView;
                if (listViewMgr != null&& listViewMgr.SelectedItems.Count > 0)
                {
                    List<CropPhoto> photos = new List<CropPhoto>();
                    for (int i = 0; i < listViewMgr.SelectedItems.Count; i++)
                    {
                        photos.Add(listViewMgr.SelectedItems[i] as CropPhoto);
                    }

                    if (DeletePhotos != null)
                    {
                        DeletePhotos(photos);
                    }
                }

            }
        }
        #endregion
        /// <summary>
        /// Pressing Delete with a selection passes a copy of the selected photos to DeletePhotos;
        /// other keys are ignored.
        /// </summary>
        private void listView_KeyUp(object sender, KeyEventArgs e)
        {
            ListView listView = sender as ListView;
            if (e.Key == Key.Delete && listView.SelectedItems.Count > 0)
            {
                List<CropPhoto> photos = new List<CropPhoto>();
                for (int i = 0; i < listView.SelectedItems.Count; i++)
                {
                    photos.Add(listView.SelectedItems[i] as CropPhoto);
                }

                if (DeletePhotos != null)
                {
                    DeletePhotos(photos);
                }
            }
        }

        /// <summary>
        /// Acts only while Left or Right is physically down. The event is marked handled so
        /// ListView's own navigation does not run. Selection and focus stop at the first and last
        /// items instead of wrapping.
        /// </summary>
        private void listView_PreviewkeyDown(object sender, KeyEventArgs e)
        {

            if (((byte)Keyboard.GetKeyStates(Key.Left) & (byte)KeyStates.Down) > 0 ||
               ((byte)Keyboard.GetKeyStates(Key.Right) & (byte)KeyStates.Down) > 0)
            {
                Key key = e.Key;
                int currentSelected = this.SelectedIndex;
                switch (key)
                {
                    case Key.Left:
                        {
                            e.Handled = true;

                            // At the first item, Left is swallowed without moving.
                            if (currentSelected == 0)
                            {
                                return;
                            }

                            currentSelected--;

                        }

                        break;

                    case Key.Right:
                        {
                            e.Handled = true;

                            // At the last item, Right is swallowed. With nothing selected,
                            // SelectedIndex is -1, so Right selects item 0, while Left gives -2
                            // and the range check below does nothing.
                            if (currentSelected >= this.Items.Count - 1)
                            {
                                return;
                            }

                            currentSelected++;

                        }

                        break;
                }

                if (currentSelected >= 0 && currentSelected < this.Items.Count)
                {
                    // Another key pressed while an arrow is held leaves the selection as it is.
                    if (this.SelectedIndex != currentSelected)
                    {
                        this.SelectedIndex = currentSelected;
                    }
                    // Focus moves to the new item's container, which is null when it has not been
                    // generated, for instance when it is virtualized out of view.
                    ListViewItem selectedItem = GetListViewItem(currentSelected);
                    if(selectedItem != null)
                        selectedItem.Focus();
                }
            }
        }

        /// <summary>
        /// Cancels the menu when the right press was not on a photo.
        /// </summary>
        private void PrintPhoto_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (m_photoOnClick == null)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Ends the current press. With no drag or band active, a click on empty space that is not
        /// on a scrollbar at either the press or release point, and made without Shift or Ctrl,
        /// clears the selection; an active band is ended. Capture is released and the press point
        /// is reset to (0, 0).
        /// </summary>
        private void listView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bool isScrollbar = IsHitScrollbar(m_ptMouseDown) | IsHitScrollbar(Mouse.GetPosition(sender as UIElement));
            if (m_nOptFlag == 0)
            {
                if (m_currentType == null && !isScrollbar && !MultiSelectHelper.IsShiftOrCtrlKey())
                {
                    SelectedItems.Clear();
                }
            }
            else if (m_nOptFlag == 2)
            {
                EndMultiSelect();
            }
            if (IsMouseCaptureWithin)
            {
                ReleaseMouseCapture();
            }
            m_ptMouseDown.X = m_ptMouseDown.Y = 0;
        }
        /// <summary>
        /// While the left button is down and nothing is active, the first move past the system drag
        /// distance on either axis starts a drag when exactly one photo is selected and the cursor
        /// is over a photo, and a rubber band otherwise. During a band, each move updates it. A
        /// press point of (0, 0) means no press was recorded, so nothing starts.
        /// </summary>
        private void listView_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point ptCursor = e.MouseDevice.GetPosition(this);
                if (m_nOptFlag == 0)
                {
                    if (m_ptMouseDown.X == 0 && m_ptMouseDown.Y == 0)
                    {
                        return;
                    }
                    if (Math.Abs(ptCursor.X - m_ptMouseDown.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(ptCursor.Y - m_ptMouseDown.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {

                        if (this.SelectedItems.Count == 1 && GetItemAtLocation(ptCursor) != null)
                        {
                            InitDrag();
                        }
                        else
                        {
                            InitMultiSelect();
                        }
                    }
                }
                else if (m_nOptFlag == 2)
                {
                    DoMultiSelect(sender, e);
                }
            }
        }


        /// <summary>
        /// Returns the DataContext of the element hit at location when it is a CropPhoto; elements
        /// inside an item's template inherit that item, so any part of a photo tile finds it.
        /// Returns null for a miss or for other data.
        /// </summary>
        public CropPhoto GetItemAtLocation(Point location)
        {
            CropPhoto v_relateData = null;
            //得到鼠标位置处的元素
            HitTestResult result = VisualTreeHelper.HitTest(this, location);
            if (result == null)
            {
                return null;
            }
            if ((result.VisualHit) is FrameworkElement)
            {
                //得到鼠标位置元素关联的数据项
                object v_Data = ((FrameworkElement)(result.VisualHit)).DataContext;
                if (v_Data is CropPhoto)
                {
                    v_relateData = (CropPhoto)v_Data;
                }
            }
            return v_relateData;
        }

        /// <summary>
        /// Returns null until the generator has built containers, and also for items that have no
        /// container.
        /// </summary>
        private ListViewItem GetListViewItem(CropPhoto dataItem)
        {
            if (this.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return null;
            }
            return this.ItemContainerGenerator.ContainerFromItem(dataItem) as ListViewItem;
        }

        private ListViewItem GetListViewItem(int index)
        {
            if (this.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return null;
            }

            return this.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
        }

        /// <summary>
        /// Exact, case-sensitive comparison of the path against every photo in Datas; the drop uses
        /// it to skip photos this list already has.
        /// </summary>
        public bool IsContainsCropPhotoinListViewMgr(string orifilepath)
        {
            foreach(CropPhoto photo in Datas.CropPhotosData)
            {
                if (orifilepath == photo.OriPhotoPath)
                    return true;
            }
            return false;
        }

    }
}
