/*
 * Lays out square cells in rows across the available width. It realizes item containers only for
 * rows in view and provides vertical IScrollInfo by shifting itself with a TranslateTransform.
 * Each measure pass recomputes the extent and clamps the offset, then turns the offset into a
 * range of item indices. It realizes containers for that range and removes the others, notifying
 * m_callback as containers come and go. Arrange places each container at the absolute cell for its
 * item index. The vertical scroll methods and MakeVisible go through SetVerticalOffset, which
 * clamps the offset, moves the transform and invalidates measure so the next pass realizes the
 * newly visible rows.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 虚拟动态加载布局完毕的回调
    /// </summary>
    public delegate void VirtualizingWrapPanelArrangedCallBack();


    /// <summary>
    /// 每个Item的回调
    /// </summary>
    /// <param name="parentTag"></param>
    /// 参数用法，父节点标识，传入的参数为Item所属父节点的Tag
    /// <param name="nIndex"></param>
    /// 参数用法，控件在父节点模型列表从0开始的索引数
    /// <param name="nFlag"></param>
    /// 参数用法，0读取数据，1释放资源
    /// 当nFlag为0的时候，将数据从父节点模型列表中读取
    /// 当nFlag为1的时候，释放索引为nIndex所指代的数据对象相关资源
    public delegate void VirtualizingWrapPanelCallBack(object parentTag,int nIndex,int nFlag);

    /// <summary>
    /// Lays out square cells of ChildSize in rows and makes containers only for the rows in
    /// view. m_callback hears of each item made (flag 0) or dropped (flag 1); m_arrangedcallback
    /// is called after each layout.
    /// </summary>
    public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
    {
        public VirtualizingWrapPanelCallBack m_callback = null;
        public VirtualizingWrapPanelArrangedCallBack m_arrangedcallback = null;

        /// <summary>
        /// Sets both the width and the height of every cell; because it affects measure, changing
        /// it recomputes the rows, the extent and the visible range.
        /// </summary>
        public static readonly DependencyProperty ChildSizeProperty = DependencyProperty.Register("ChildSize", typeof(double), typeof(VirtualizingWrapPanel),
            new FrameworkPropertyMetadata(100.0d, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Children are arranged at absolute positions, such as row 5 at Y 500, and this transform,
        /// set to minus the offset, slides the panel up so that the scrolled rows land in the
        /// viewport.
        /// </summary>
        private readonly TranslateTransform m_Trans = new TranslateTransform();
        private ScrollViewer m_Owner;
        private bool m_CanHScroll = false;
        private bool m_CanVScroll = false;
        private Size m_Extent = new Size(0, 0);
        private Size m_Viewport = new Size(0, 0);
        private Point m_Offset;
        private int m_FirstVisible = 0;
        /// <summary>
        /// Starting at 0 and -1 describes an empty range until the first measure.
        /// </summary>
        private int m_LastVisible = -1;

        public VirtualizingWrapPanel()
        {
            this.RenderTransform = m_Trans;
        }

        public double ChildSize
        {
            get
            {
                return (double)GetValue(ChildSizeProperty);
            }
            set
            {
                SetValue(ChildSizeProperty, value);
            }
        }

        /// <summary>
        /// The first and last item index in view; end is below begin when nothing is.
        /// </summary>
        public void GetVisibleRangeTrue(out int nBegin, out int nEnd)
        {
            // The values come from the most recent measure pass.
            nBegin = m_FirstVisible;
            nEnd = m_LastVisible;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // UpdateScrollInfo has to run first, because the range is computed from the viewport
            // it stores and from the offset it clamps.
            UpdateScrollInfo(availableSize);
            ComputeVisibleRange();

            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;
            if (m_LastVisible >= m_FirstVisible)
            {
                GeneratorPosition startPos = generator.GeneratorPositionFromIndex(m_FirstVisible);
                // An offset of 0 means the first item already has a container at that child index;
                // otherwise the index points at the preceding realized container, so new children
                // go one place after it.
                int childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;
                // Passing true makes the generator return an already realized first item instead
                // of skipping it.
                using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
                {
                    for (int itemIndex = m_FirstVisible; itemIndex <= m_LastVisible; ++itemIndex, ++childIndex)
                    {
                        bool bNewlyRealized;
                        UIElement child = generator.GenerateNext(out bNewlyRealized) as UIElement;
                        if (child == null)
                        {
                            break;
                        }
                        // Only newly realized containers are inserted, prepared and reported with
                        // flag 0; reused ones are just measured again.
                        if (bNewlyRealized)
                        {
                            if (childIndex >= children.Count)
                            {
                                AddInternalChild(child);
                            }
                            else
                            {
                                InsertInternalChild(childIndex, child);
                            }
                            generator.PrepareItemContainer(child);
                            if (m_callback != null)
                            {
                                m_callback(this.Tag, itemIndex, 0);
                            }
                        }
                        child.Measure(new Size(ChildSize, ChildSize));
                    }
                }
            }
            // Runs after generation, so containers outside the new range are dropped.
            CleanUpItems();

            // Under an unbounded constraint the panel asks for its full extent, such as 300 by 400
            // for 10 items, 3 per row, at 100 units; otherwise it takes all the space offered.
            double width = double.IsInfinity(availableSize.Width) ? m_Extent.Width : availableSize.Width;
            double height = double.IsInfinity(availableSize.Height) ? m_Extent.Height : availableSize.Height;
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            UpdateScrollInfo(finalSize);
            IItemContainerGenerator generator = this.ItemContainerGenerator;
            int perRow = GetChildrenPerRow(finalSize.Width);
            for (int i = 0; i < this.InternalChildren.Count; i++)
            {
                int itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                // The item index, not the child index, decides the cell: item 7 with 3 per row and
                // size 100 goes to X 100, Y 200.
                this.InternalChildren[i].Arrange(new Rect((itemIndex % perRow) * ChildSize, (itemIndex / perRow) * ChildSize, ChildSize, ChildSize));
            }
            if (m_arrangedcallback != null)
            {
                m_arrangedcallback();
            }
            return finalSize;
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // Remove, Replace and Move drop the affected children so that InternalChildren stays
            // aligned with the generator's positions; other actions remove nothing here.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
        }

        // Containers of items out of view are given back to the generator.
        private void CleanUpItems()
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;
            // The loop walks backwards so that removing a child does not shift the indices still
            // to be visited.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition childPos = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(childPos);
                if (itemIndex < m_FirstVisible || itemIndex > m_LastVisible)
                {
                    // The generator and the child list are trimmed together, which keeps generator
                    // positions equal to child indices.
                    generator.Remove(childPos, 1);
                    RemoveInternalChildRange(i, 1);
                    if (m_callback != null && itemIndex >= 0)
                    {
                        m_callback(this.Tag, itemIndex, 1);
                    }
                }
            }
        }

        private int GetItemCount()
        {
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            // Returns 0 when the panel has no ItemsControl owner.
            return owner == null ? 0 : owner.Items.Count;
        }

        private int GetChildrenPerRow(double width)
        {
            // A non-positive size or an unbounded width puts all items in one row, at least 1
            // wide; otherwise 350 units at size 100 give 3.
            if (ChildSize <= 0 || double.IsInfinity(width))
            {
                return Math.Max(1, GetItemCount());
            }
            return Math.Max(1, (int)Math.Floor(width / ChildSize));
        }

        private void ComputeVisibleRange()
        {
            int perRow = GetChildrenPerRow(m_Viewport.Width);
            int count = GetItemCount();
            if (ChildSize <= 0)
            {
                m_FirstVisible = 0;
                m_LastVisible = count - 1;
                return;
            }
            // Rows that are only partly visible count as visible. Example: offset 250, viewport
            // height 300, size 100, 3 per row gives first 6 and last 17, which is then capped at
            // count minus 1. With 0 items the last index is -1.
            m_FirstVisible = (int)Math.Floor(m_Offset.Y / ChildSize) * perRow;
            m_LastVisible = (int)Math.Ceiling((m_Offset.Y + m_Viewport.Height) / ChildSize) * perRow - 1;
            m_LastVisible = Math.Min(m_LastVisible, count - 1);
        }

        private void UpdateScrollInfo(Size availableSize)
        {
            int perRow = GetChildrenPerRow(availableSize.Width);
            // Rounds up: 10 items at 3 per row make 4 rows.
            int rows = (GetItemCount() + perRow - 1) / perRow;
            Size extent = new Size(perRow * ChildSize, rows * ChildSize);
            // The owner is told only when the extent or viewport changes, which limits scroll bar
            // updates.
            if (extent != m_Extent || availableSize != m_Viewport)
            {
                m_Extent = extent;
                m_Viewport = availableSize;
                if (m_Owner != null)
                {
                    m_Owner.InvalidateScrollInfo();
                }
            }
            double maxOffset = Math.Max(0, m_Extent.Height - m_Viewport.Height);
            // When the content shrinks below the current offset, the offset and the transform are
            // pulled back to the new bottom.
            if (m_Offset.Y > maxOffset)
            {
                m_Offset.Y = maxOffset;
                m_Trans.Y = -maxOffset;
            }
        }

        #region IScrollInfo

        /// <summary>
        /// This value is only stored, and the scroll methods do not read it.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get { return m_CanHScroll; }
            set { m_CanHScroll = value; }
        }

        public bool CanVerticallyScroll
        {
            get { return m_CanVScroll; }
            set { m_CanVScroll = value; }
        }

        public double ExtentWidth
        {
            get { return m_Extent.Width; }
        }

        public double ExtentHeight
        {
            get { return m_Extent.Height; }
        }

        public double ViewportWidth
        {
            get { return m_Viewport.Width; }
        }

        public double ViewportHeight
        {
            get { return m_Viewport.Height; }
        }

        public double HorizontalOffset
        {
            get { return m_Offset.X; }
        }

        public double VerticalOffset
        {
            get { return m_Offset.Y; }
        }

        public ScrollViewer ScrollOwner
        {
            get { return m_Owner; }
            set { m_Owner = value; }
        }

        public void LineUp()
        {
            // A line moves a quarter of a cell, a wheel notch half a cell, and a page one viewport
            // height.
            SetVerticalOffset(VerticalOffset - ChildSize / 4);
        }

        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + ChildSize / 4);
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - m_Viewport.Height);
        }

        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + m_Viewport.Height);
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(VerticalOffset - ChildSize / 2);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + ChildSize / 2);
        }

        public void LineLeft()
        {
        }

        public void LineRight()
        {
        }

        public void PageLeft()
        {
        }

        public void PageRight()
        {
        }

        public void MouseWheelLeft()
        {
        }

        public void MouseWheelRight()
        {
        }

        /// <summary>
        /// Horizontal scrolling does nothing, so the horizontal offset stays 0.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
        }

        public void SetVerticalOffset(double offset)
        {
            // Clamps to the range from 0 to extent minus viewport, with the outer Max giving 0
            // when the content is shorter than the viewport. Example: extent 400 and viewport 300
            // allow 0 to 100, so 150 becomes 100.
            offset = Math.Max(0, Math.Min(offset, m_Extent.Height - m_Viewport.Height));
            m_Offset.Y = offset;
            m_Trans.Y = -offset;
            if (m_Owner != null)
            {
                m_Owner.InvalidateScrollInfo();
            }
            // The new offset changes which rows are visible, so measure has to run again to
            // realize and clean up containers.
            InvalidateMeasure();
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            UIElement element = visual as UIElement;
            if (element != null)
            {
                int childIndex = this.InternalChildren.IndexOf(element);
                if (childIndex >= 0)
                {
                    int itemIndex = this.ItemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(childIndex, 0));
                    // Only the row's top matters, and the view scrolls the least amount that shows
                    // the whole row. Example: item 10, 3 per row, size 100 gives top 300; with
                    // offset 0 and viewport 250 the offset becomes 150.
                    double top = (itemIndex / GetChildrenPerRow(m_Viewport.Width)) * ChildSize;
                    if (top < m_Offset.Y)
                    {
                        SetVerticalOffset(top);
                    }
                    else if (top + ChildSize > m_Offset.Y + m_Viewport.Height)
                    {
                        SetVerticalOffset(top + ChildSize - m_Viewport.Height);
                    }
                }
            }
            // The rectangle is returned unchanged, and elements that are not children of the panel
            // cause no scroll.
            return rectangle;
        }

        #endregion
    }
}
