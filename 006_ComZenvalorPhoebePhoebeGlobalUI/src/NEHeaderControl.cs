/*
 * Pins a shadow copy of each section header above a scrolling list of sections. The content must
 * be a Grid with an AnimatedScrollViewer as child 0 and a StackPanel as child 1; the scroll
 * viewer's content is an NEItemsControl whose items are read as NEItemSection. OnApplyTemplate
 * must find these parts before AddNewShadowHeader can fill the panel with each first-level
 * header's shadow. On every real scroll, each visible section's shadow is shown once the offset
 * passes that section's computed start and hidden otherwise. Clicking a shadow scrolls back to
 * that section's start.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class NEHeaderControl : ContentControl
    {
        public NEHeaderControl()
            : base()
        {
        }
        /// <summary>
        /// Serializes AddNewShadowHeader's rebuild of the header panel.
        /// </summary>
        object m_locker = new object();

        /// <summary>
        /// Child 1 of the content Grid; it holds the shadow headers.
        /// </summary>
        StackPanel HeaderStackPanel;
        /// <summary>
        /// Child 0 of the content Grid; its ScrollChanged drives the shadows, and its
        /// TargetVerticalOffset is set when a shadow is clicked.
        /// </summary>
        AnimatedScrollViewer ContentScrollViewer;
        /// <summary>
        /// Content of ContentScrollViewer; each of its items is read as an NEItemSection.
        /// </summary>
        NEItemsControl m_SectionsCtrl;

        public override void OnApplyTemplate()
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);

            Grid MainGrid = Content as Grid;
            // With fewer than two children the fields stay null, and AddNewShadowHeader then does
            // nothing.
            if (MainGrid != null && MainGrid.Children.Count >= 2)
            {
                HeaderStackPanel = MainGrid.Children[1] as StackPanel;
                ContentScrollViewer = MainGrid.Children[0] as AnimatedScrollViewer;
            }

            if (ContentScrollViewer != null)
            {
                m_SectionsCtrl = ContentScrollViewer.Content as NEItemsControl;

                //content与ScrollViewer滚动条连接
                ContentScrollViewer.ScrollChanged += LeftScrollViewer_ScrollChanged;
            }
        }

        /// <summary>
        /// 增加影子Header
        /// </summary>
        public void AddNewShadowHeader()
        {
            if (HeaderStackPanel != null && m_SectionsCtrl != null)
            {
                lock (m_locker)
                {

                    try
                    {
                        // The panel is cleared first so a repeated call rebuilds the list instead
                        // of adding each shadow again; a WPF element already in a panel cannot be
                        // added a second time.
                        HeaderStackPanel.Children.Clear();
                        for (int index = 0; index < m_SectionsCtrl.Items.Count; ++index)
                        {
                            NEItemSection item = m_SectionsCtrl.Items[index] as NEItemSection;
                            if (item.RealHeader is FirstLevelHeaderButton)
                            {
                                FirstLevelHeaderButton head = item.RealHeader as FirstLevelHeaderButton;
                                if (head.ShadowHeader == null)
                                {
                                    // Asks the header to build its shadow; if ShadowHeader is
                                    // still null afterwards, the section is left out of the panel.
                                    head.ShadowCopy();
                                }
                                if (head != null && head.ShadowHeader != null)
                                {
                                    // Removing before adding keeps exactly one ShadowClick handler
                                    // per shadow across repeated calls.
                                    head.ShadowHeader.Click -= ShadowClick;
                                    head.ShadowHeader.Click += ShadowClick;
                                    HeaderStackPanel.Children.Add(head.ShadowHeader);
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A failure stops the rebuild at that item, and the panel keeps the
                        // shadows added so far.
                        System.Diagnostics.Debug.WriteLine(ex.Message);
                    }
                }
            }

        }

        /// <summary>
        /// OnLoaded
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 设置滚动条位置
        /// </summary>
        private void LeftScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Ignores changes that move neither the offset nor the content height, such as a
            // viewport-only resize.
            if(e.VerticalChange == 0 && e.ExtentHeightChange == 0)
            {
                return ;
            }
            //保证整体区域的大小没有变化
            if (ContentScrollViewer.ExtentHeight != e.ExtentHeight)
            {
                return;
            }

            // Before AddNewShadowHeader has run there is nothing to show or hide.
            if (HeaderStackPanel.Children.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < m_SectionsCtrl.Items.Count; i++)
            {
                NEItemSection item = m_SectionsCtrl.Items[i] as NEItemSection;
                if (item.Visibility == Visibility.Visible)
                {
                    // Example: with a threshold of 290, an offset of 300 shows the shadow of
                    // section i, while an offset of exactly 290 hides it.
                    if (e.VerticalOffset > GetShadowVisibleOffsetList(i))
                    {
                        SetShadowHeader(i, true);
                    }
                    else
                    {
                        SetShadowHeader(i, false);
                    }
                }
            }
        }

        /// <summary>
        /// 获取影子header可见的便宜量
        /// </summary>
        /// <param name="index">item的序号</param>
        /// <returns>影子header可见的便宜量</returns>
        private double GetShadowVisibleOffsetList(int index)
        {
            // The first section's threshold is 0, so its shadow shows as soon as the view scrolls
            // at all.
            if (index == 0)
            {
                return 0.0;
            }

            double VerticalOffset = 0.0;
            double dHeaderHeight = 0.0;

            // This sums the heights of the visible sections before index and subtracts their real
            // headers' heights. Example: sections 0 and 1, visible at 200 and 150 high with
            // 30-high headers, give 350 - 60 = 290 for index 2. A collapsed section adds nothing.
            for (int i = 0; i < index; i++)
            {
                NEItemSection NEItem = m_SectionsCtrl.Items[i] as NEItemSection;
                if (NEItem != null && NEItem.Visibility == Visibility.Visible)
                {
                    //计算滚动条的其实便宜量
                    VerticalOffset += NEItem.ActualHeight;
                    if (NEItem.RealHeader != null)
                    {
                        dHeaderHeight += NEItem.RealHeader.ActualHeight;
                    }
                }
            }

            return VerticalOffset - dHeaderHeight; 

        }

        /// <summary>
        /// 设置影子可见性
        /// </summary>
        /// <param name="iIndex">第几项</param>
        /// <param name="bIsVisible">影子是否可见</param>
        private void SetShadowHeader(int iIndex, bool bIsVisible)
        {
            if (m_SectionsCtrl.Items.Count >= iIndex)
            {
                NEItemSection NEItem = m_SectionsCtrl.Items[iIndex] as NEItemSection;
                // IsVisible is also false when an ancestor is hidden; such a section's shadow is
                // left as it is.
                if (NEItem.IsVisible)
                {
                    FirstLevelHeaderButton Header = NEItem.RealHeader as FirstLevelHeaderButton;
                    if (Header != null && Header.ShadowHeader != null)
                    {
                        if (bIsVisible)
                        {
                            // The shadow is shown before DoAfterShadowShow, so the hook runs on a
                            // visible shadow.
                            Header.ShadowHeader.Visibility = Visibility.Visible;
                            Header.ShadowHeader.DoAfterShadowShow();

                        }
                        else
                        {
                            if (Header.ShadowHeader != null)
                            {
                                // Collapsed rather than Hidden, so the shadow takes no room in the
                                // header panel.
                                Header.ShadowHeader.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 阴影函数
        /// </summary>
        /// <param name="sender">阴影控件指针</param>
        /// <param name="e">参数</param>
        private void ShadowClick(object sender, RoutedEventArgs e)
        {
            HeaderToggleButton ShadowHeaderCtrl = sender as HeaderToggleButton;
            for (int i = 0; i < m_SectionsCtrl.Items.Count; i++)
            {
                NEItemSection NEItem = m_SectionsCtrl.Items[i] as NEItemSection;
                if (NEItem.RealHeader != null && NEItem.RealHeader.IsVisible)
                {

                    FirstLevelHeaderButton Header = NEItem.RealHeader as FirstLevelHeaderButton;
                    // Picks the section whose real header owns the clicked shadow. It scrolls only
                    // when the current offset is at least that section's threshold, so a click
                    // moves back to the section's start and never forward.
                    if (Header != null && Header.ShadowHeader == ShadowHeaderCtrl && GetShadowVisibleOffsetList(i) != -1 
                        && ContentScrollViewer.VerticalOffset >= GetShadowVisibleOffsetList(i))
                    {
                        ContentScrollViewer.TargetVerticalOffset = GetShadowVisibleOffsetList(i);
                    }
                }
            }
        }
    }

}
