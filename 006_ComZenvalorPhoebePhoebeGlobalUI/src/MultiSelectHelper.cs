/*
 * Drives rubber-band selection on a ListView whose template holds a ScrollViewer, a
 * VirtualizingWrapPanel of fixed-size cells and a selection Rectangle. BeginMultiSelect caches
 * those parts in static fields and records the press point. Each OnMouseMove and each vertical
 * scroll then redraws the band and compares the cells covered by the previous band with those of
 * the new one, adding and removing ListView selections. Points are stored in scrolled content
 * coordinates, so the band's start stays anchored while the view scrolls. All state is static, so
 * one selection session runs at a time, and EndMultiSelect releases it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Input;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class MultiSelectHelper
    {
        /// <summary>
        /// Sets how far the band must reach into a cell before it counts: with 0.7 the threshold is
        /// (1 - 0.7) / 2 = 15% of ChildSize, so with ChildSize 100 a right edge at 15 reaches
        /// column 0 while 14 does not.
        /// </summary>
        internal const double EFFECTIVE_P = 0.7d; 

    //初始化多选有关信息
        private static bool b_HasBegin = false;
        /// <summary>
        /// The ListView template must contain parts named MainScrollViewer, MainWrapPanel and
        /// PART_SelectRect. The parts are cached before the PtMouseLast and PtMouseDown setters
        /// run, because those setters read the ListView, the panel and the scroll offset.
        /// </summary>
        public static void BeginMultiSelect(ListView listView, Point pointDown)
        {
            // An open session is closed first, so the scroll handler is not attached twice.
            if (b_HasBegin)
            {
                EndMultiSelect();
            }
            b_HasBegin = true;

            m_InnerListView = listView;
            m_InnerScrollViewer = listView.Template.FindName("MainScrollViewer",listView) as ScrollViewer;
            m_InnerPanel = listView.Template.FindName("MainWrapPanel", listView) as VirtualizingWrapPanel;
            m_SelectedRect = listView.Template.FindName("PART_SelectRect", listView) as Rectangle;
            m_SelectedRect.Visibility = Visibility.Visible;

            PtMouseLast = pointDown;
            PtMouseDown = pointDown;

            // Columns per row, truncated: a panel 530 wide with ChildSize 100 gives 5, and the
            // cell at row i, column j maps to item index 5 * i + j.
            m_NumPerRow = (int)(m_InnerPanel.ActualWidth / m_InnerPanel.ChildSize);

            m_InnerScrollViewer.ScrollChanged += new ScrollChangedEventHandler(m_InnerScrollViewer_ScrollChanged);
            // Without Ctrl or Shift a new drag replaces the previous selection; with either key
            // held it extends it.
            if (!IsShiftOrCtrlKey())
            {
                listView.SelectedItems.Clear();
            }

        }

    //结束结束多选有关信息
        public static void EndMultiSelect()
        {
            if (b_HasBegin)
            {
                // Removing a newly created delegate works because delegate equality compares
                // target and method, so it matches the one added in BeginMultiSelect.
                m_InnerScrollViewer.ScrollChanged -= new ScrollChangedEventHandler(m_InnerScrollViewer_ScrollChanged);

                m_SelectedRect.Width = 0.0d;
                m_SelectedRect.Height = 0.0d;
                m_SelectedRect.Visibility = Visibility.Hidden;

                // Dropping the references and clearing the flag makes a second EndMultiSelect call
                // do nothing.
                m_SelectedRect = null;
                m_InnerScrollViewer = null;
                m_InnerPanel = null;
                m_InnerListView = null;

                b_HasBegin = false;
            }
        }

//进行多选处理
        public static void OnMouseMove(Point pointDown,Point pointCurrent)
        {
            // The previous content-space point is saved before the setter overwrites it, so
            // UpdateSelectedItems can compare the old band with the new one. UpdateDragRect gets
            // viewport points through the getters, while UpdateSelectedItems gets the raw
            // content-space fields.
            Point ptLastOri = m_ptMouseLast;
            PtMouseLast = pointCurrent;
            UpdateDragRect(PtMouseDown, PtMouseLast);
            UpdateSelectedItems(m_ptMouseDown, m_ptMouseLast, ptLastOri);
        }

        /// <summary>
        /// Scrolling moves content under a still pointer, so the last point is shifted by the same
        /// vertical change in content space: with VerticalChange 50, a point at content Y 200
        /// becomes 250.
        /// </summary>
        public static void m_InnerScrollViewer_ScrollChanged(object sender,ScrollChangedEventArgs e)
        {
            if (e.VerticalChange != 0.0d)
            {
                Point ptLastOri = m_ptMouseLast;
                m_ptMouseLast.Y += e.VerticalChange;
                UpdateSelectedItems(m_ptMouseDown, m_ptMouseLast, ptLastOri);
            }
        }

        private static ScrollViewer m_InnerScrollViewer = null;
        private static Rectangle m_SelectedRect;

        private static ListView m_InnerListView;
        private static VirtualizingWrapPanel m_InnerPanel;

        private static List<object> m_SelectedItems = new List<object>();

        private static int m_NumPerRow;

        /// <summary>
        /// Last pointer position in scrolled content coordinates, that is viewport Y plus
        /// VerticalOffset.
        /// </summary>
        private static Point m_ptMouseLast;

        public static Point PtMouseLast
        {
            //若没有Listview不进行处理
            //获取正确位置
            //转换成内部滚动坐标
        
            get { return GetOriPoint(m_ptMouseLast); }
            // Returns without storing when no session is active. The value is clamped to the
            // ListView's viewport, shifted into content space, then clamped to the panel's
            // horizontal extent and to just below its top margin, with no lower limit in Y.
            set {
                if (m_InnerListView == null || m_InnerPanel == null)
                {
                    return;
                }

                //第一步，保证值在List范围内
                GetRightPoint(ref value ,0.0d, 0.0d, m_InnerListView.ActualWidth,  m_InnerListView.ActualHeight);

                //第二步，转换为内部坐标
                m_ptMouseLast = GetInnerPoint(value); 

                //第三步，保证值在控件范围内
                GetRightPoint(ref m_ptMouseLast, m_InnerPanel.Margin.Left, m_InnerPanel.Margin.Top + 1.0d,  m_InnerPanel.ActualWidth + m_InnerPanel.Margin.Left , double.MaxValue);
            
            }
        }

    
        private static Point m_ptMouseDown;
        public static Point PtMouseDown
        {
            //下面部分与上面相同
            get { return GetOriPoint(m_ptMouseDown); }
            // No null check guards this setter, so it may only be assigned after BeginMultiSelect
            // has cached the ListView, the panel and the ScrollViewer.
            set
            {
                //第一步，保证值在List范围内
                GetRightPoint(ref value, 0.0d, 0.0d, m_InnerListView.ActualWidth, m_InnerListView.ActualHeight);

                //第二步，转换为内部坐标
                m_ptMouseDown = GetInnerPoint(value);

                //第三步，保证值在控件范围内
                GetRightPoint(ref m_ptMouseDown, m_InnerPanel.Margin.Left, m_InnerPanel.Margin.Top + 1.0d, m_InnerPanel.ActualWidth + m_InnerPanel.Margin.Left, double.MaxValue);
            }
        }

    //将平行于ListView的坐标系转换至于ListView中一个元素的坐标系
        public static Point GetInnerPoint(Point point)
        {
            // With VerticalOffset 300, a viewport point at Y 40 becomes content Y 340; GetOriPoint
            // reverses this.
            return new Point(point.X, point.Y + m_InnerScrollViewer.VerticalOffset);
        }

    //将List中元素的坐标转换为List中的坐标系
        public static Point GetOriPoint(Point point)
        {
            return new Point(point.X, point.Y - m_InnerScrollViewer.VerticalOffset);
        }

    //将不在范围内的点移至范围内
        public static void GetRightPoint(ref Point point, double minX, double minY,double maxX, double maxY)
        {
            //保证点在范围内
            if (point.X < minX)
            {
                point.X = minX;
            }
            if (point.Y < minY)
            {
                point.Y = minY;
            }
            // Maximum checks run after minimum checks, so if a minimum exceeds its maximum the
            // point ends at the maximum.
            if (point.X > maxX)
            {
                point.X = maxX;
            }
            if (point.Y > maxY)
            {
                point.Y = maxY;
            }
        }

        //返回在指定大小范围内的矩形
        public static Rect GetRightRect(Rect rect,double maxRight,double maxBottom)
        {
                // Left and Top are clamped into [0, max], while width and height are cut at the
                // max edge and floored at 0. With Left 300, Width 200 and maxRight 400 the result
                // has X 300 and width 100; with Left 450, X becomes 400 and the width 0.
                double x = ((rect.Left < 0.0) ? 0.0 : rect.Left);
                x = ((x > maxRight) ? maxRight : x);
                double y = ((rect.Top < 0.0) ? 0.0 : rect.Top);
                y = ((y > maxBottom) ? maxBottom : y);
                double w = ((rect.Left + rect.Width > maxRight) ? (maxRight - rect.Left) : rect.Width);
                double h = ((rect.Top + rect.Height > maxBottom) ? (maxBottom - rect.Top) : rect.Height);
                w = ((w > 0.0) ? w : 0.0);
                h = ((h > 0.0) ? h : 0.0);
                return new Rect(x, y, w, h);
        }

    //更新SelectedItems
        public static void UpdateSelectedItems(Point ptDown,Point ptCurrent,Point ptCurrentOri)
        {
            // Nothing changed if the moving corner stayed put, which happens when clamping pins it
            // in place.
            if (ptCurrent == ptCurrentOri)
            {
                return;
            }
            //获取老的有效矩形
            Rect rectangleOri = new Rect(
                new Point(ptDown.X - m_InnerPanel.Margin.Left,ptDown.Y - m_InnerPanel.Margin.Top),
                new Point(ptCurrentOri.X - m_InnerPanel.Margin.Left,ptCurrentOri.Y - m_InnerPanel.Margin.Top));

            // The old band is built from the previous corner, shifted into the panel's own
            // coordinates by removing its margin, and clipped to the panel width only, so rows are
            // unbounded.
            rectangleOri = GetRightRect(rectangleOri, m_InnerPanel.ActualWidth,double.MaxValue);

            //求得原先有效矩形的有效中有效方块，用以TEST
            int startXOri = GetRectAngleStart(m_InnerPanel.ChildSize, EFFECTIVE_P, rectangleOri.Left);
            int startYOri = GetRectAngleStart(m_InnerPanel.ChildSize, EFFECTIVE_P,rectangleOri.Top);
            int nNumPerRow = m_NumPerRow;

            int endXOri = GetRectAngleEnd(m_InnerPanel.ChildSize, EFFECTIVE_P,rectangleOri.Width + rectangleOri.Left);
            int endYOri = GetRectAngleEnd(m_InnerPanel.ChildSize, EFFECTIVE_P, rectangleOri.Height + rectangleOri.Top);

            Rect rectangle = new Rect(
                new Point(ptDown.X - m_InnerPanel.Margin.Left,ptDown.Y - m_InnerPanel.Margin.Top),
                new Point(ptCurrent.X - m_InnerPanel.Margin.Left,ptCurrent.Y - m_InnerPanel.Margin.Top));

            rectangle =GetRightRect(rectangle, m_InnerPanel.ActualWidth, double.MaxValue);
            //求得新矩形的一个有效方块
            int startX = GetRectAngleStart(m_InnerPanel.ChildSize, EFFECTIVE_P,rectangle.Left);
            int startY = GetRectAngleStart(m_InnerPanel.ChildSize, EFFECTIVE_P,rectangle.Top);

            //求得新矩形的另一个有效方块
            int endX = GetRectAngleEnd(m_InnerPanel.ChildSize, EFFECTIVE_P,rectangle.Width + rectangle.Left);
            int endY = GetRectAngleEnd(m_InnerPanel.ChildSize, EFFECTIVE_P,rectangle.Height + rectangle.Top);

            //如果两次结果一样就不进行操作
            if(startX == startXOri && startY == startYOri && endX == endXOri && endY == endYOri)
            {
                return;
            }

            //遍历方块增加列表中的内容
            if (endX >= startX && endY >= startY)
            {
                // Every covered cell is selected. Cells past the last column or at or past
                // Items.Count are skipped.
                for (int i = startY; i <= endY; ++i)
                {
                    for (int j = startX; j <= endX && j < m_NumPerRow; ++j)
                    {
                        int index = m_NumPerRow * i + j;
                        if (index < m_InnerListView.Items.Count)
                        {
                            if (!(m_InnerListView.SelectedItems.Contains(m_InnerListView.Items[index])))
                            {
                                m_InnerListView.SelectedItems.Add(m_InnerListView.Items[index]);
                            }
                        }
                    }
                }
            
            }
            //遍历老方块减小列表中的内容
            if (endXOri >= startXOri && endYOri >= startYOri)
            {
                for (int i = startYOri; i <= endYOri; ++i)
                {
                    for (int j = startXOri; j <= endXOri && j < m_NumPerRow; ++j)
                    {
                        // Only cells the old band covered and the new band does not are
                        // deselected, so cells inside both bands are left as they are.
                        if (i < startY || i > endY || j < startX || j > endX)
                        {
                            int index = m_NumPerRow * i + j;

                            if (index < m_InnerListView.Items.Count)
                            {
                                if (m_InnerListView.SelectedItems.Contains(m_InnerListView.Items[index]))
                                {
                                    m_InnerListView.SelectedItems.Remove(m_InnerListView.Items[index]);
                                }
                            }
                        }
                    }
                }
            
            }
        }

        /// <summary>
        /// Inserts Items[index] into SelectedItems before the first selected entry whose position
        /// in Items is at or after index, or at the end if there is none. If SelectedItems is
        /// already ordered by item position, it stays ordered. Each step is written to the console.
        /// </summary>
        private static void AddSelectedItem(int index)
        {
            Console.WriteLine("index is " + index.ToString());
            if(m_InnerListView.SelectedItems.Count == 0)
            {
                m_InnerListView.SelectedItems.Add(m_InnerListView.Items[index]);
                return;
            }
            int min = 0;
            int selIndex = -1;
            int i = 0;
            for (i = 0; i < m_InnerListView.SelectedItems.Count;++i )
            {
                selIndex = m_InnerListView.Items.IndexOf(m_InnerListView.SelectedItems[i]);
                Console.WriteLine("position is " + i.ToString() + " selIndex is " + selIndex.ToString());
                if (selIndex >= index)
                {
                    break;
                }
                min = i;
            }
            min = i;
            Console.WriteLine("min is " + min.ToString());
            m_InnerListView.SelectedItems.Insert(min, m_InnerListView.Items[index]);
        }

        public static int GetRectAngleEnd(double childSize,double effectiveP,double x)
        {
            // Last cell index reached by edge x: with ChildSize 100 and 0.7, x 15 yields 0 and x
            // 14 yields -1, so an end below a start leaves the selection loops empty.
            return (int)((x / childSize) + 0.5d + (0.5d * effectiveP)) - 1;
        }

        public static int GetRectAngleStart(double childSize,double effectiveP,double x )
        {
            // First cell index from edge x: with ChildSize 100 and 0.7, x 84 yields 0 and x 85
            // yields 1, because the band then covers less than 15 units of column 0.
            return (int)((x / childSize) + 1.5d - (0.5d * effectiveP)) - 1;
        }

        public static void UpdateDragRect(Point ptDown, Point ptCurrent)
        {
            //首先应该将两个起点移至范围内
            //然后限制点的范围，不允许超出范围

            Thickness thicknessWrapPanel = m_InnerPanel.Margin; 
            // The press corner is kept right of the panel margin and within the ListView's height
            // plus one pixel each way. The current corner has no upper limits, so the band may run
            // past the view.
            GetRightPoint(ref ptDown, thicknessWrapPanel.Left, -1.0d, double.MaxValue, m_InnerListView.ActualHeight + 1.0d);
            GetRightPoint(ref ptCurrent, m_InnerPanel.Margin.Left, -1.0d, double.MaxValue, double.MaxValue);

            Rect rect = new Rect(ptDown,ptCurrent);

            // The shape is placed by its top-left margin and sized from the normalized Rect, so
            // dragging up or left still gives a positive width and height.
            m_SelectedRect.Margin = new Thickness(rect.Left,rect.Top,0.0d,0.0d);
            m_SelectedRect.Width = rect.Width;
            m_SelectedRect.Height = rect.Height;
        }

        public static bool IsShiftOrCtrlKey()
        {
            bool bRet = false;
            // Returns true when Ctrl, Shift or both are held.
            if((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                bRet = true;
            }
            else if((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                bRet = true;
            }
            else if((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                bRet = true;
            }
            return bRet;
        }
    }
}
