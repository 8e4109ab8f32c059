using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// This class allows a single UI element or an entire visual tree to be 
    /// drag and droppable, without having to mess with the AllowDrop, Drop, 
    /// DragOver, DragEnter, and DragLeave events.
    /// </summary>
    /// <typeparam name="ItemType">
    /// The type of data object the listview bound to.
    /// </typeparam>
    public class NEListViewManager<ItemType> where ItemType : class
    {
        #region Data

        /// <summary>
        /// Static, so one flag is shared by the grid and the basket managers: it is cleared when a
        /// drop appends items, and InitDrag sets it back.
        /// </summary>
        private static bool m_isSelf = true;

        internal static NEListViewManager<RightShowPhoto> uniqueInstanceListView = null;

        internal static NEListViewManager<BasketPhoto> uniqueInstanceBasket = null;

        private static object syncRoot = new object();

        #region ListView

        System.Windows.Controls.ListView m_listView = null;

        Point m_ptMouseDown;

        #endregion // Imagelistview

        #region DragAdorner

        // The UI element which is following the mouse cursor around.
        DragAdorner m_dragAdorner;

        // Opacity for the drag adorner.
        double m_dragAdornerOpacity;

        // the opt mode of list view
        // 0 = normal, 1 = drag, 2 = multi sel
        int m_nOptFlag;

        // Used to show and hide the drag adorner.
        AdornerLayer m_adornerLayer;

        // Used to determine when the mouse cursor has moved far enough away
        // from the mouse-down point to start a drag operation.
        System.Windows.Size m_dragThreshold;

        #endregion // DragAdorner

        /// <summary>
        /// The current ListViewItem materal, used to drag
        /// </summary>
        private ItemType m_currentType = default(ItemType);

        /// <summary>
        /// Null means no basket toggle happened on this press; true or false records whether the
        /// pressed photo was in the basket before the click.
        /// </summary>
        private bool? m_IsInBasketBefore = null;
        #endregion // Data
        #region InnerData
      

        public ObservableCollection<ItemType> itemsSource;
        #endregion

        #region DraFromOutDelegate
        /// <summary>
        /// const string string for filename, used by drag and drop from other control group to list view
        /// </summary>
        public delegate void DragFromOutDelegate(string[] fileList) ;
        public DragFromOutDelegate m_DragFromOutDelegate = null;

        public NEListViewManagerDelegate m_ClickDelegate = null;

        public NEListViewManagerDelegate m_DoubleClickDelegate = null;

        public VirtualizingWrapPanelArrangedCallBack m_ImageArrangedDelegate = null;

        private NEListViewManager()
        {
            m_dragAdornerOpacity = 0.7;
            m_nOptFlag = 0;
            m_adornerLayer = null;
        }
        /// <summary>
        /// Get unique listview instance
        /// </summary>
        public static NEListViewManager<RightShowPhoto> ListViewUniqueInstance
        {
            get
            {
                // Double-checked creation. The two properties share syncRoot, so each singleton is
                // built at most once.
                if (uniqueInstanceListView == null)
                {
                    lock (syncRoot)
                    {
                        if (uniqueInstanceListView == null)
                        {
                            uniqueInstanceListView = new NEListViewManager<RightShowPhoto>();
                        }
                    }
                }
                return uniqueInstanceListView;
            }
        }
        /// <summary>
        /// Get basket listview instance
        /// </summary>
        public static NEListViewManager<BasketPhoto> BasketListViewUniqueInstance
        {
            get
            {
                if (uniqueInstanceBasket == null)
                {
                    lock (syncRoot)
                    {
                        if (uniqueInstanceBasket == null)
                        {
                            uniqueInstanceBasket = new NEListViewManager<BasketPhoto>();
                        }
                    }
                }
                return uniqueInstanceBasket;
            }
        }
        #endregion
        #region Interface
        /// <summary>
        /// Gets or sets the opacity of the drag adorner, between 0 and 1.
        /// </summary>
        public double DragAdornerOpacity
        {
            get { return m_dragAdornerOpacity; }
            set
            {
                if (value < 0.0 || value > 1.0)
                {
                    throw new ArgumentOutOfRangeException("DragAdornerOpacity", value, "Must be between 0 and 1.");
                }
                m_dragAdornerOpacity = value;
            }
        }

        public VirtualizingWrapPanel m_pWrapPanel = null;
        /// <summary>
        /// Get the wrap panel in these listview
        /// </summary>
        public VirtualizingWrapPanel InnerWrappanel
        {
            get
            {
                if (m_pWrapPanel == null)
                {
                    // The panel is looked up by name in the ListView template, so this returns
                    // null until the template is applied. The arranged callback is only attached
                    // on the first lookup, so m_ImageArrangedDelegate must be set before that.
                    m_pWrapPanel = (VirtualizingWrapPanel)InnerListView.Template.FindName("MainWrapPanel", InnerListView);
                    if (null != m_ImageArrangedDelegate)
                    {
                        m_pWrapPanel.m_arrangedcallback = m_ImageArrangedDelegate;
                    }
                }
                return m_pWrapPanel;
            }
        }
        public ListView InnerListView
        {
            get { return m_listView; }
            set
            {
                if (m_listView != null)
                {
                    m_listView.PreviewMouseLeftButtonDown -= this.listView_PreviewMouseLeftButtonDown;
                    m_listView.PreviewMouseMove -= this.listView_PreviewMouseMove;
                    m_listView.PreviewMouseLeftButtonUp -= this.listView_PreviewMouseLeftButtonUp;
                    m_listView.Drop -= this.listView_Drop;
                    m_listView.Loaded -= this.listView_Loaded;
                    // Members of ListViewDragManager need to be cleaned up.
                    Keyboard.RemovePreviewKeyDownHandler(m_listView, listView_PreviewkeyDown);
                }

                m_listView = value;

                if (m_listView != null)
                {
                    if (!m_listView.AllowDrop)
                    {
                        m_listView.AllowDrop = true;
                    }

                    m_listView.PreviewMouseLeftButtonDown += this.listView_PreviewMouseLeftButtonDown;
                    m_listView.PreviewMouseLeftButtonUp += this.listView_PreviewMouseLeftButtonUp;
                    m_listView.PreviewMouseMove += this.listView_PreviewMouseMove;
                    m_listView.Drop +=this.listView_Drop;
                    m_listView.Loaded += this.listView_Loaded;
                    Keyboard.AddPreviewKeyDownHandler(m_listView, listView_PreviewkeyDown);
                }

                // The setter reads m_listView without a null check, so setting InnerListView to
                // null throws here.
                InnerListView.SelectionMode = SelectionMode.Extended;

                // Only the initial ItemsSource instance is kept; drops add, remove and insert
                // directly into it, so replacing ItemsSource later breaks that link.
                itemsSource = m_listView.ItemsSource as ObservableCollection<ItemType>;
                if (itemsSource == null)
                {
                    throw new Exception("A ListView managed by ListViewDragManager must have its " + "ItemsSource set to an ObservableCollection<ItemType>.");
                }
            }
        }

        private void listView_Loaded(object sender, RoutedEventArgs e)
        {
            InitCallBack();
        }

        public NEListViewManager(ListView listView)
        {
            m_dragAdornerOpacity = 0.7;
            InnerListView =listView;
            m_nOptFlag = 0;
            m_adornerLayer = null;
            if (listView!=null)
            {
                InnerListView.SelectionMode = SelectionMode.Extended;
            }
            

            // The listView null check above does not protect this line; a null listView throws
            // here, and the setter has already dereferenced it.
            itemsSource = listView.ItemsSource as ObservableCollection<ItemType>;
            if (itemsSource == null)
            {
                throw new Exception("A ListView managed by ListViewDragManager must have its " + "ItemsSource set to an ObservableCollection<ItemType>.");
            }
        }
        /// <summary>
        /// deal with key event
        /// left and right=change selection to next or prev
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listView_PreviewkeyDown(object sender, KeyEventArgs e)
        {
            // Only Left and Right are handled. Selection and focus move to the neighbouring
            // container, and the list's own arrow handling is suppressed.
            if ((Keyboard.GetKeyStates(Key.Left) & KeyStates.Down) > 0 || (Keyboard.GetKeyStates(Key.Right) & KeyStates.Down) > 0)
            {
                Key key=e.Key;
                int index=m_listView.SelectedIndex;

                ListViewItem item;
          
             
                //change the current image

                switch(key)
                {
                    case Key.Left:
                        e.Handled = true;
                        // With no selection, SelectedIndex is -1: Left steps to -2 and is dropped
                        // by the range check, while Right steps to index 0.
                        if (index == 0)
                        {
                            return;
                        }
                        else
                        {
                            index--;
                        }
                        break;
                    case Key.Right:
                        e.Handled = true;
                        if (index >= (itemsSource.Count-1))
                        {
                            return;
                        }
                        else
                        {
                            index++;
                        }
                        break;
                }
                if (index >= 0 && index < itemsSource.Count)
                {
                    // Another key pressed while an arrow is held leaves the selection as it is.
                    if (m_listView.SelectedIndex != index)
                    {
                        m_listView.SelectedIndex = index;
                    }
                    item = GetListViewItem(index);
                    if (item != null)
                    {
                        item.Focus();
                    }
                }
            }
        }

        void listView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A press or release on a thumb, track or scrollbar ends the gesture without touching
            // the selection or the basket, and m_ptMouseDown is left as it was.
            bool bHit = IsHitScrollbar(m_ptMouseDown) | IsHitScrollbar(Mouse.GetPosition(sender as FrameworkElement));
            if (bHit)
            {
                if (m_listView.IsMouseCaptureWithin)
                {
                    m_listView.ReleaseMouseCapture();
                }
                if (m_nOptFlag == 2)
                {
                    EndMultiSelect();
                }
                return;
            }
            //tell the listview we finish the capturing
            if (m_listView.IsMouseCaptureWithin)
            {
                m_listView.ReleaseMouseCapture();
            }

            if (m_nOptFlag == 2)
            {
                EndMultiSelect();//multi selection
            }
            else if(m_nOptFlag == 0 && !bHit && m_currentType == null && !MultiSelectHelper.IsShiftOrCtrlKey())
            {
                m_listView.SelectedItems.Clear();//single selecetion and cancell
                
            }
            //clean the mouse down point
            m_ptMouseDown.X = m_ptMouseDown.Y = 0;

        
            // Only the main photo grid with the basket collapsed, outside the Root and Recycle
            // albums, adds the selection to the basket on release. A nonzero m_ptMouseDown is
            // cleared just above, so this runs after any rubber band or drag has ended.
            if ((sender as FrameworkElement).Name == "photosItemsControl"
                   && FManagerDatas.s_PhotosBasketDataSource != null
                   && FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed
                   && FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.Root
                   && FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.Recycle)
            {
                // m_IsInBasketBefore is set by the mouse-down handler; true means the click
                // removed a photo that was already in the basket, so its selection must not be
                // added straight back on release.
                if (m_IsInBasketBefore != true && m_listView.SelectedItems.Count > 0)
                {
                    IList items = m_listView.SelectedItems;
                    foreach (RightShowPhoto photo in items)
                    {
                        
                        FManagerDatas.s_PhotosBasketDataSource.AddPhotoToBasket(new BasketPhoto(photo.PhotoProperty));
                    }
                }

                // Reset to null so a later release that had no matching basket-aware mouse-down
                // cannot reuse an old answer.
                m_IsInBasketBefore = null;
            }
        }

        /// <summary>
        /// used to judget if the mouse down happened inside of the scroll bar area
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        private bool IsHitScrollbar(Point pt)
        {
            HitTestResult hit = VisualTreeHelper.HitTest(m_listView, pt);
            if (hit == null)
                return false;

            DependencyObject current = hit.VisualHit;
            //used if the mouse position was changed from outside to the listview,
            //because the move message will set a default mouse up point
            while (current != null)
            {
                if (current is Window)
                    break;

                if (current is Thumb || current is Track || current is ScrollBar)
                {
                    return true;
                }

                current = VisualTreeHelper.GetParent(current);
            }
            return false;
        }
        /// <summary>
        /// Move the selected item.
        /// After enough movement in a direction, we see if picture is to be dragged
        /// If so ,set related object and start a drag operation
        /// else we continue to multiselect if the IsmultiSelectionStarted is true
        
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Get the current mouse position
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point point = e.MouseDevice.GetPosition(InnerListView);
                // Use the Mouse utility class to determine the location of the mouse pointer.
                if (m_nOptFlag == 0)
                {
                    // A press exactly at the list's top-left corner is read as "no press", so no
                    // drag or rubber band starts from there.
                    if ((m_ptMouseDown.X == 0 && m_ptMouseDown.Y == 0))
                    {
                        return;
                    }
                    // Only after the pointer passes the system drag distance in either axis does
                    // the move choose between a drag and a rubber band.
                    if ((Math.Abs(point.X - m_ptMouseDown.X) > SystemParameters.MinimumHorizontalDragDistance) ||
                        (Math.Abs(point.Y - m_ptMouseDown.Y) > SystemParameters.MinimumVerticalDragDistance))
                    {
                        // A single selected photo under the pointer in the main grid starts a
                        // drag; anything else, including the basket list, starts a rubber band
                        // selection. Multi-photo drags are started from the mouse-down handler.
                        if ((sender as FrameworkElement).Name == "photosItemsControl" && InnerListView.SelectedItems.Count == 1 && GetItemAtLocation(point) != null)
                        {
                            //drag start and we will not consider the multi select in this flow
                            InitDrag();
                        }
                        else
                        {
                            //multi sel start
                            InitMultiSelect();
                        }                        
                    }                    
                }
                else if (m_nOptFlag == 2)
                {
                    //continue to multiselect
                    DoMultiSelect(sender, e);
                }
            }
        }
        #endregion //Interface

        public GlobalDelegateWithNoArgs m_PreViewLeftButtonDownDelegate = null;
        /// <summary>
        /// Event handler for PreviewMouseLeftButtonDown, which we use to 
        /// store the mouse-down point, in case the user is beginning a drag 
        /// operation.
        /// </summary>
        void listView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_PreViewLeftButtonDownDelegate != null)
            {
                m_PreViewLeftButtonDownDelegate();
            }
            ListView lv = sender as ListView;
            if (e.ClickCount == 1)
            {
                m_ptMouseDown = e.GetPosition(lv);//save the mouse down point

                // Null when the press lands on empty space, a scrollbar or anything whose
                // DataContext is not ItemType; later steps read that null as "no item pressed".
                m_currentType = GetItemAtLocation(m_ptMouseDown);

                // The count is taken before the basket toggle below, so it reflects the selection
                // as it stood before this click.
                int nSelection = InnerListView.SelectedItems.Count;
                //For the basket, if change the click to add\remove
                if (lv.Name == "photosItemsControl" && FManagerDatas.s_PhotosBasketDataSource != null
            && FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed
            && FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.Root)
                {
                    RightShowPhoto photo = m_currentType as RightShowPhoto;
                    if (photo == null)
                    {
                        return;
                    }
                    // Null leaves the basket as it is; true removes the photo unless the album is
                    // Recycle or AnnualRingAlbum; false adds it, except in Recycle where the click
                    // delegate is called instead.
                    m_IsInBasketBefore = FManagerDatas.s_PhotosBasketDataSource.ContainPhoto(photo.PhotoProperty) ;
                   
                    if (m_IsInBasketBefore != null)
                    {
                        if (m_IsInBasketBefore == true)
                        {
                            if (FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.Recycle
                                && FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.AnnualRingAlbum)
                            {
                                FManagerDatas.s_PhotosBasketDataSource.RemovePhoto(PhotoCombinObjectManager.UniqueInstance.GetBasketPhoto(photo.PhotoProperty));
                            }
                        }
                        else if (m_IsInBasketBefore == false)//save and check these photo
                        {
                            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Recycle)
                            {
                                // m_ClickDelegate is invoked without a null check, so a Recycle
                                // album click needs it assigned.
                                this.m_ClickDelegate(new DelegateBasePostArgs());
                            }
                            else
                            {
                                FManagerDatas.s_PhotosBasketDataSource.AddPhotoToBasket(new BasketPhoto(photo.PhotoProperty));
                            }
                        }
                    }
                }
                //For the basket, if change the click to add\remove

                if (e.LeftButton == MouseButtonState.Pressed && nSelection > 1 && m_currentType != null && lv.Name == "photosItemsControl")
                {
                    if (InnerListView.SelectedItems.Contains(m_currentType))
                    {
                        if (MultiSelectHelper.IsShiftOrCtrlKey())
                        {
                            return;
                        }
                        //only allow drag in these photos
                        InitDrag();//multi drag
                    }
                }
                else
                {
                    m_nOptFlag = 0;
                }
            }
            else
            {
                // Any ClickCount other than 1 is treated as a double click. It only fires when the
                // pressed item is already selected, and it reports SelectedIndex, which is the
                // first selected item and not always the one pressed.
                int eIndex = -1;
                m_currentType = GetItemAtLocation(e.GetPosition(lv));
                ListViewItem currentItem = GetListViewItem(m_currentType);

                if (currentItem != null && currentItem.IsSelected && m_currentType != null)
                {
                    eIndex = InnerListView.SelectedIndex;
                    if (eIndex != -1 && eIndex < itemsSource.Count)
                    {
                        // m_DoubleClickDelegate is called without a null check.
                        m_DoubleClickDelegate(new NEListViewDoubleClickArgs(lv.Name, eIndex));
                    }
                }
            }
        }

        private void InitAdorner()
        {
            //check selection item count

            if (InnerListView.SelectedItems.Count == 0)
            {
                return;
            }
            int index = 0;
            ListViewItem listViewItem;
            foreach (ItemType item in InnerListView.SelectedItems)
            {
                // At most nine selected items are drawn in the drag image: the first builds the
                // adorner and the next eight are added to it.
                if (index >= 9)
                    break;
                listViewItem = GetListViewItem(item);
                if (index == 0)
                {
                    // DragScope must already be set, which InitDrag does before calling this.
                    // listViewItem can be null when containers are not generated or the item is
                    // virtualized away.
                    m_dragAdorner = new DragAdorner(DragScope, listViewItem, MouseUtilities.GetMousePosition(m_listView));
                    m_dragAdorner.Opacity = DragAdornerOpacity;
                    if (m_adornerLayer == null)
                    {
                        m_adornerLayer = AdornerLayer.GetAdornerLayer(InnerListView);
                    }
                    m_adornerLayer.Add(m_dragAdorner);
                }
                if (m_dragAdorner != null && index > 0)
                {
                    m_dragAdorner.AddItem(listViewItem);
                }
                index++;
            }
            // The Recycle album shows a "no" cursor for the whole drag; EndAdorner always puts the
            // Arrow cursor back.
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Recycle)
            {
                Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.No;
            }
        }

        private void EndAdorner()
        {
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            if (m_adornerLayer != null)
            {
                // m_dragAdorner may already be null, for example when nothing was selected, so
                // this relies on Remove and CleanItem coping with that case.
                m_adornerLayer.Remove(m_dragAdorner);
                m_dragAdorner.CleanItem();
                m_dragAdorner = null;
            }
        }

        ListViewItem GetListViewItem(ItemType dataItem)
        {
            // All container lookups return null until the generator has finished; callers must
            // handle null both here and for virtualized items that have no container.
            if (InnerListView.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                return null;
            }
            return InnerListView.ItemContainerGenerator.ContainerFromItem(dataItem) as ListViewItem;
        }
        ListViewItem GetListViewItem(int index)
        {
            if (InnerListView.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                return null;
            }
            return InnerListView.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
        }
        ItemType GetListViewItemType(ListViewItem dataItem)
        {
            if (InnerListView.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                return null;
            }
            return InnerListView.ItemContainerGenerator.ItemFromContainer(dataItem) as ItemType;
        }
        /// <summary>
        /// Get the select item in listview
        /// </summary>
        /// <returns>ArrayList store the first item in selection in container</returns>
        public ArrayList GetSelectedItemData()
        {
            // Items are walked in list order rather than selection order, so the result is in
            // display order.
            ArrayList result = new ArrayList();

            foreach (ItemType item in InnerListView.Items)
            {
                if (InnerListView.SelectedItems.Contains(item))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// drag infomation of selected item date array list
        /// 1:set drag scope and djust drop allow of drag scope
        /// 2:start drag in new scope
        /// 3:judge drag action,if has anything need judgement,judge in this step
        /// 4:Recovery sender mode of list view
        /// </summary>
        private void InitDrag()
        {
            //1:
            DragScope = Application.Current.MainWindow.Content as FrameworkElement;
            DragScope.AllowDrop = true;
            
            DragEventHandler previewdragover = new DragEventHandler(DragScope_DragOver);
            DragScope.PreviewDragOver += previewdragover;

            //this mode stand for drag mode
            m_nOptFlag = 1;
            //add draging mask
            InitAdorner();
            DragDropEffects effect;
            // In the Root album the drag runs with no allowed effect, so no drop target can accept
            // it.
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Root)
            {
                effect = DragDropEffects.None;
            }
            else
            {
                effect = DragDropEffects.Move | DragDropEffects.Link;       
            }
            //2:start data drag
            //save all image in selection item to a generic list and use string type for this list
           
            List<ItemType> dataArrayList = new List<ItemType>();
            foreach (ItemType item in InnerListView.SelectedItems)
            {
                dataArrayList.Add(item);
            }
            // DoDragDrop blocks until the drop finishes, and listView_Drop runs inside this call.
            DragDropEffects reValue = DragDrop.DoDragDrop(InnerListView, dataArrayList, effect);

            if (reValue != DragDropEffects.None)
            {
                // m_isSelf is static and shared by both manager instances. A drop that added items
                // to another list clears it. In that case the adorner is removed here and the flag
                // is reset further down, rather than returning early with m_nOptFlag still set to
                // 1.
                if(m_isSelf)
                {
                    EndAdorner();
                    return;
                }
                else
                {
                    m_isSelf = true;
                }
                
            }
            //3 no operation
          
            //4:Recovery the option mode
            EndAdorner();
            m_nOptFlag = 0;
        }
        /// <summary>
        /// Gets or sets the DragScope, which is only useful when setting it 
        /// right after the ListViewDragManager is created.
        /// </summary>
        public System.Windows.FrameworkElement DragScope
        {
            get { return m_dragScope; }
            set
            {
                m_dragScope = value;
            }
        }
        /// <summary>
        /// init multi select
        /// 
        /// </summary>
        private void InitMultiSelect()
        {
            // A rubber band never starts from a press on a scrollbar; m_nOptFlag stays 0.
            if (IsHitScrollbar(m_ptMouseDown))
            {
                return;
            }
            m_nOptFlag = 2;
            MultiSelectHelper.BeginMultiSelect(InnerListView, m_ptMouseDown);
            if (!m_listView.IsMouseCaptured)
            {
                // The mouse is captured so the rubber band keeps following the pointer outside the
                // list. The mouse-up handler releases the capture.
                m_listView.CaptureMouse();
            }
        }

        private void DoMultiSelect(Object sender, MouseEventArgs e)
        {
            Point point = e.MouseDevice.GetPosition(InnerListView);
            MultiSelectHelper.OnMouseMove(m_ptMouseDown, point);
        }

        private void EndMultiSelect()
        {
            m_nOptFlag = 0;
            MultiSelectHelper.EndMultiSelect();
        }

        /// <summary>
        /// Event handler for the adorner's parent's DragOver event.  We update 
        /// the dragged data item's new location, based on where the drag is
        /// currently occurring.
        /// </summary>
        void DragScope_DragOver(object sender, DragEventArgs e)
        {

            UpdateDragAdornerLocation(sender, e);
        }

        /// <summary>
        /// Updates the location of the adorner in a DragOver event.
        /// </summary>
        void UpdateDragAdornerLocation(object sender, DragEventArgs e)
        {
            Point ptNow = e.GetPosition(DragScope);
            if (m_dragAdorner != null)
            {
                // The offset is measured from the press point, which is in list coordinates, to
                // the current point in DragScope coordinates. This only lines up when both share
                // an origin.
                m_dragAdorner.SetOffsets(ptNow.X - m_ptMouseDown.X, ptNow.Y - m_ptMouseDown.Y);
            }
        }

        /// <summary>
        /// Event handler for the ListView's Drop event.
        /// </summary>
        void listView_Drop(object sender, DragEventArgs e)
        {
            // modify for drag and drop into basket
            // Basket drag and drop file into fmanager
            ListView lv = sender as ListView;
            // A drop on the basket list adds every dragged RightShowPhoto to the basket and leaves
            // the source list alone.
            if (lv != null && lv.Name == "PART_PhotosBasketLisViewControl")
            {
                // The drag payload from the main grid is a List<RightShowPhoto>.
                List<RightShowPhoto> al = e.Data.GetData(typeof(List<RightShowPhoto>)) as List<RightShowPhoto>;
                if (al == null || al.Count == 0)
                {
                    return;
                }
                foreach (RightShowPhoto photo in al)
                {
                    if (photo != null)
                    {
                        FManagerDatas.s_PhotosBasketDataSource.AddPhotoToBasket(new BasketPhoto(photo.PhotoProperty));
                    }
                }
            }
            // Internal drag and drop
            else if (e.Data.GetDataPresent(typeof(List<ItemType>)))
            {
                List<ItemType> al = e.Data.GetData(typeof(List<ItemType>)) as List<ItemType>;
                if (al == null || al.Count == 0)
                {
                    return;
                }
                #region filter the other dragflg
                // Items are matched by ToString() rather than by reference. Dragged items not
                // already present are appended, and m_isSelf is cleared to tell InitDrag that the
                // drop came from another list.
                foreach (ItemType raplyItem in al)
                {
                    bool blnSame = false;
                    foreach (ItemType item in itemsSource)
                    {
                        if (item.ToString() == raplyItem.ToString())
                        {
                            blnSame = true;
                            break;
                        }
                    }

                    if (!blnSame)
                    {
                        itemsSource.Add(raplyItem);
                        m_isSelf = false;
                    }
                }
                #endregion
                // The target is the item under the drop point; null means empty space or a
                // scrollbar, where the drop only does the appending above.
                ItemType index = GetItemAtLocation(e.GetPosition(e.Source as UIElement));
                //if dragi nto scrollbar,do nothing
                if (index == null)
                {
                    if (!m_isSelf)
                    {
                        return;
                    }
                    else
                    {
                        m_isSelf = true;
                    }
                    return;
                }
                //if drag in same item,do nothing
                if (al.Contains(index))
                {
                   return;
                }

                foreach (ItemType item in al)
                {
                    itemsSource.Remove(item);
                }
                // The target index is taken after the dragged items are removed, so they are
                // inserted starting at the target's new position. For example, with A B C D E,
                // dragging B and C onto E removes them to give A D E, E is at 2, and the result is
                // A D B C E.
                int idex = itemsSource.IndexOf(index);

                InnerListView.SelectedItems.Clear();
                for (int i = 0; i < al.Count; ++i)
                {
                    ItemType item = al[i];
                    itemsSource.Insert(i + idex, item);
                    InnerListView.SelectedItems.Add(item);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Given a location in the ListView's coordinate system, return the 
        /// data item within it, or null if none of the ListView's items are
        /// at that location.
        /// </summary>
        public ItemType GetItemAtLocation(Point location)
        {
            ItemType data = default(ItemType);
            HitTestResult result = VisualTreeHelper.HitTest(InnerListView, location);
            if (result == null)
            {
                return default(ItemType);
            }
            if (result.VisualHit is FrameworkElement)
            {
                object datatemp = (result.VisualHit as FrameworkElement).DataContext;
                if (datatemp is ItemType)
                {
                    data = (ItemType)datatemp;
                }
            }
            return data;
        }
        /// <summary>
        /// Init Callback function
        /// </summary>
        public void InitCallBack()
        {
            if (InnerWrappanel != null)
            {
                InnerWrappanel.m_callback = new VirtualizingWrapPanelCallBack(PanelItemCallback);
            }
        }
        /// <summary>
        /// Init SilentCallback function
        /// </summary>
        public void InitSilentCallback()
        {
            if (Photo.m_SilentCallback == null)
            {
                Photo.m_SilentCallback = new PhotoIdleCallBack(PhotoIdleCallback);
            }
        }
      

        private void PhotoIdleCallback()
        {
            int nBegin = 0, nEnd = 0;
            if (null != InnerWrappanel)
            {
                if (null != System.Windows.Application.Current)
                {
                    // Only the visible range is read on the UI dispatcher. The thumbnail queueing
                    // below runs on the calling thread and reads the grid's Items from there.
                    PhoebeGlobalUtil.Invoke_s(System.Windows.Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, () =>
                    {
                        // dispatch may cause app died in close request including GetVisibleRangeTrue.
                        this.InnerWrappanel.GetVisibleRangeTrue(out nBegin, out nEnd);
                    });
                }

                if (nEnd >= nBegin)
                {
                    int count = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.Items.Count;
                    RightShowPhoto photo = null;
                    // The range is clipped to the current item count, since the panel's range can
                    // be behind the list's contents.
                    for (int i = nBegin; i <= nEnd && i < count; ++i)
                    {
                        photo = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.Items[i] as RightShowPhoto;
                        // photo is used without a null check, so every item in the grid must be a
                        // RightShowPhoto.
                        Photo.AddPhotoToLoadSilent(photo.PhotoProperty);
                    }
                }
            }
        }
        /// <summary>
        /// Panel Callback function
        /// </summary>
        /// <param name="parentTag">tag</param>
        /// <param name="nIndex">index</param>
        /// <param name="nFlag">flags</param>
        private void PanelItemCallback(object parentTag, int nIndex, int nFlag)
        {
            // Only tag 0 is handled, and it always refers to the main grid singleton, whichever
            // manager registered the callback. Flag 1 releases the thumbnail; any other flag marks
            // it to be created again.
            int tag = Convert.ToInt32(parentTag);
            if (tag == 0)
            {
                // The index comes from the panel and can be out of range once the list has
                // changed, so it is checked before indexing.
                if (nIndex < 0 || nIndex > NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.Items.Count - 1)
                {
                    return;
                }
                RightShowPhoto photo = NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.Items[nIndex] as RightShowPhoto;
                if (photo != null)
                {
                    if (nFlag == 1)
                    {
                        photo.PhotoProperty.CleanUp();
                    }
                    else
                    {
                        photo.PhotoProperty.SetNeedCreate(true);
                    }
                }
            }
        }
        /// <summary>
        /// Set item in listview to focus
        /// </summary>
        public void SetSelectedItemFocus()
        {
            if (NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItem == null)
            {
                return;
            }
            ListViewItem item = (ListViewItem)NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.ItemContainerGenerator.ContainerFromItem(NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItem);
            if (item != null)
            {
                item.Focus();
            }
        }

        private System.Windows.FrameworkElement m_dragScope;
    }
}
