using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// This class manages attaching dependency properties so that a ListBox
    /// raises events when a manipulation on the ListBox is performed.
    /// </summary>
    /// <typeparam name="ItemType">the type of item this ListBox is bound to.
    /// This class will only work if the ListBox is bound to an ObservableCollection.</typeparam>
    public class NEListBoxManager<ItemType> : DependencyObject
        where ItemType : class
    {
        #region Properties

        /// <summary>
        /// The private instance of the ListBox that this object manages.
        /// </summary>
        private ListBox m_listbox;

        /// <summary>
        /// Gets or sets the instance of the ListBox that this object manages.
        /// This property may be null if no listbox currently exists.
        /// </summary>
        public ListBox InnerListBox
        {
            get
            {
                return m_listbox;
            }
            set
            {
                // Unhooks the old ListBox first so it no longer raises drag events into this
                // manager.
                if (m_listbox != null)
                {
                    m_listbox.KeyUp -= new KeyEventHandler(ListBox_KeyUp);
                    m_listbox.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(ListBox_PreviewMouseLeftButtonDown);
                    m_listbox.PreviewMouseMove -= new MouseEventHandler(ListBox_PreviewMouseMove);
                    m_listbox.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(ListBox_PreviewMouseLeftButtonUp);
                    m_listbox.DragOver -= new DragEventHandler(ListBox_DragOver);
                    m_listbox.Drop -= new DragEventHandler(ListBox_Drop);
                }

                m_listbox = value;
                if (m_listbox != null)
                {
                    if (!m_listbox.AllowDrop)
                    {
                        // Drop and DragOver are only raised when AllowDrop is true.
                        m_listbox.AllowDrop = true;
                    }
                    m_listbox.KeyUp += new KeyEventHandler(ListBox_KeyUp);
                    m_listbox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ListBox_PreviewMouseLeftButtonDown);
                    m_listbox.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(ListBox_PreviewMouseLeftButtonUp);
                    m_listbox.PreviewMouseMove += new MouseEventHandler(ListBox_PreviewMouseMove);
                    m_listbox.DragOver += new DragEventHandler(ListBox_DragOver);
                    m_listbox.Drop += new DragEventHandler(ListBox_Drop);
                }
            }
        }


        public ObservableCollection<ItemType> itemsSource;

        #endregion

        public NEListBoxManager(ListBox listBox)
        {
            this.InnerListBox = listBox;
            if (listBox != null)
            {
                this.InnerListBox.SelectionMode = SelectionMode.Extended;
            }

            // Throws NullReferenceException when listBox is null, even though the setter and the
            // check above accept null.
            this.itemsSource = listBox.ItemsSource as ObservableCollection<ItemType>;

            if (this.itemsSource == null)
            {
                throw new Exception("A ListBox managed by ListBoxDragManager must have its ItemsSource set to an ObservableCollection<ItemType>.");
            }
        }

        /// <summary>
        /// These attached properties are stored on the ListBox itself, so the drag state for one
        /// press lives on that control.
        /// </summary>
        private static DependencyProperty DraggingElementProperty = DependencyProperty.RegisterAttached("DraggingElement", typeof(ItemType), typeof(NEListBoxManager<ItemType>), new FrameworkPropertyMetadata(null));
        private static DependencyProperty IsDownProperty = DependencyProperty.RegisterAttached("IsDown", typeof(bool), typeof(NEListBoxManager<ItemType>), new FrameworkPropertyMetadata(false));
        private static DependencyProperty StartPointProperty = DependencyProperty.RegisterAttached("StartPoint", typeof(Point), typeof(NEListBoxManager<ItemType>), new FrameworkPropertyMetadata(new Point()));

        private void ListBox_KeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Handles PreviewMouseLeftButtonDown on the ListBox.
        /// Get the datacontext (ItemType object) of the ListBoxItem that is currently
        /// being moused over and store this value using SetValue. Set IsDown to true.
        /// </summary>
        /// <param name="sender">reference to the ListBox</param>
        /// <param name="e">information about the event</param>
        private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox listbox = (ListBox)sender;

            ItemType data = GetBoundItemFromPoint(listbox, e.GetPosition(listbox));
            // Presses outside any item leave IsDown unset, so no drag starts from empty space or
            // the ListBox background.
            if (data != default(ItemType))
            {
                listbox.SetValue(IsDownProperty, true);
                listbox.SetValue(DraggingElementProperty, data);
                listbox.SetValue(StartPointProperty, e.GetPosition(listbox));
            }
        }

        /// <summary>
        /// Handles PreviewMouseLeftButtonUp on the ListBox.
        /// Sets IsDown to false.
        /// </summary>
        private void ListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListBox listbox = (ListBox)sender;

            listbox.ClearValue(IsDownProperty);
            listbox.ClearValue(DraggingElementProperty);
            listbox.ClearValue(StartPointProperty);
        }

        /// <summary>
        /// Detects when the ListBox is dragged. If IsDown is true, the drag operation
        /// is started using DoDragDrop and IsDown is set to false.
        /// </summary>
        private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed )
            {
                // A press that began on a scroll bar starts no drag.
                if (IsHitScrollbar() == true)
                {
                    return;
                }
                ListBox listbox = (ListBox)sender;

                bool isDown = (bool)listbox.GetValue(IsDownProperty);

                if (isDown == true)
                {
                    Point startPoint = (Point)listbox.GetValue(StartPointProperty);
                    Point newPoint = e.GetPosition(listbox);
                    // A drag starts only after the pointer moves past the system drag threshold on
                    // either axis. This keeps plain clicks from starting a drag.
                    if ((Math.Abs(newPoint.X - startPoint.X) > SystemParameters.MinimumHorizontalDragDistance)
                    || (Math.Abs(e.GetPosition(listbox).Y - startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
                    {
                        DragStarted(listbox);
                    }
                }
            }
        }

        /// <summary>
        /// Start the drag and drop operation. Set IsDown to false because the mouse button
        /// is not down anymore -- DoDragDrop holds program execution until the drag
        /// and drop operation is complete.
        /// </summary>
        /// <param name="listbox">reference to the ListBox</param>
        private void DragStarted(ListBox listbox)
        {
            // IsDown is cleared before DoDragDrop, because that call blocks until the drop ends
            // and the mouse-up that follows would otherwise find it still set.
            listbox.ClearValue(IsDownProperty);

            ItemType data = (ItemType)listbox.GetValue(DraggingElementProperty);
            DataObject obj = new DataObject(NEDataFormats.ListboxFiles, data);

            DragDropEffects effects = DragDrop.DoDragDrop(listbox, obj, DragDropEffects.Copy | DragDropEffects.Move);
            // On a Move result the item is removed from the source. When the drop lands on the
            // same ListBox, Drop has already added the same reference again, so Remove takes out
            // the first equal occurrence.
            if ((effects & DragDropEffects.Move) != 0)
            {
                ObservableCollection<ItemType> items = (ObservableCollection<ItemType>)listbox.ItemsSource;
                items.Remove(data);
            }
        }

        /// <summary>
        /// DragOver event handler for the ListBox.
        /// </summary>
        private void ListBox_DragOver(object sender, DragEventArgs e)
        {
           
        }

        /// <summary>
        /// Drop event handler for the ListBox.
        /// </summary>
        private void ListBox_Drop(object sender, DragEventArgs e)
        {
            ListBox listbox = (ListBox)sender;
            ObservableCollection<ItemType> items = (ObservableCollection<ItemType>)listbox.ItemsSource;
            // Passing true allows a converted format. Dropped items are always appended at the
            // end, not placed at the drop point.
            if (e.Data.GetDataPresent(NEDataFormats.ListboxFiles,true))
            {
                items.Add((ItemType)e.Data.GetData(NEDataFormats.ListboxFiles,true));
                // Holding Ctrl reports Copy, so the source keeps its item. Without Ctrl the result
                // is Move, and DragStarted removes the item from the source.
                e.Effects = ((e.KeyStates & DragDropKeyStates.ControlKey) != 0) ? DragDropEffects.Copy : DragDropEffects.Move;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 判断鼠标是否选中了滑块,若选中了滑块，则不作处理
        /// </summary>
        /// <returns></returns>
        private bool IsHitScrollbar()
        {
            Point startPoint = (Point)this.m_listbox.GetValue(StartPointProperty);
            HitTestResult pointResult = VisualTreeHelper.HitTest(this.m_listbox, startPoint);
            if (pointResult == null)
            {
                return false;
            }
            DependencyObject uieHit = pointResult.VisualHit;
            // The hit is the innermost part, such as the thumb's border, so the walk goes up
            // towards the ListBox looking for a ScrollBar.
            while (uieHit != null && uieHit != this.m_listbox)
            {
                if (uieHit is ScrollBar)
                {
                    return true;
                }
                uieHit = VisualTreeHelper.GetParent(uieHit);
            }
            return false;
        }

        /// <summary>
        /// Searches up the VisualTree from the element at the given point
        /// for the item bound to its container.
        /// </summary>
        /// <param name="box">The ListBox to search</param>
        /// <param name="point">The point relative to the ListBox</param>
        /// <returns>The bound item, or null if none is found</returns>
        private ItemType GetBoundItemFromPoint(ListBox box, Point point)
        {
            UIElement element = box.InputHitTest(point) as UIElement;

            while (element != null)
            {
                // Reaching the ListBox itself means no item container was found along the path.
                if (element == box)
                {
                    return default(ItemType);
                }

                // ItemFromContainer returns UnsetValue for any element that is not a generated
                // container, so the loop walks up the tree until it finds one.
                object bound = box.ItemContainerGenerator.ItemFromContainer(element);
                bool isUnSetValue = object.ReferenceEquals(bound, DependencyProperty.UnsetValue);
                if (!isUnSetValue)
                {
                    return (ItemType)bound;
                }

                element = VisualTreeHelper.GetParent(element) as UIElement;
            }

            return default(ItemType);
        }
    }
}
