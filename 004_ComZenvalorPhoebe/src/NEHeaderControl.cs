/*
 * Drives a sidebar menu whose content is a Grid holding a scroll viewer of item sections and a
 * stack panel of "shadow" copies of first-level headers. OnApplyTemplate finds those parts and
 * hooks the scroll event, and AddNewShadowHeader must then be called to fill the panel. On each
 * vertical scroll, a section's shadow header is shown once the offset passes a threshold built
 * from the visible sections before it. Clicking a shadow scrolls the viewer back to that
 * threshold. The three part fields are shared by every method.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe
{
    // 侧边栏的菜单控件。
    class NEHeaderControl : ContentControl
    {
        /// <summary>
        /// Used only to serialize rebuilds of the shadow header panel in AddNewShadowHeader.
        /// </summary>
        private object m_locker = new object();
        private StackPanel HeaderStackPanel;
        private AnimatedScrollViewer ContentScrollViewer;
        private NEItemsControl m_SectionsCtrl;

        public override void OnApplyTemplate()
        {
            Loaded += OnLoaded;

            //找到标题栈面板和所用的scroll控件
            if (Content is Grid && (Content as Grid).Children.Count >= 2)
            {
                // Relies on the Grid's child order: index 1 is the header panel and index 0 the
                // scroll viewer. A child of another type leaves its field null.
                HeaderStackPanel = (Content as Grid).Children[1] as StackPanel;
                ContentScrollViewer = (Content as Grid).Children[0] as AnimatedScrollViewer;
            }

            // 查找Scroll控件及其子控件
            if (ContentScrollViewer != null)
            {
                // If the viewer's content is not an NEItemsControl this stays null, and
                // AddNewShadowHeader then does nothing.
                m_SectionsCtrl = ContentScrollViewer.Content as NEItemsControl;
                ContentScrollViewer.ScrollChanged += new ScrollChangedEventHandler(LeftScrollViewer_ScrollChanged);
            }
        }

        // 添加新的影子标题横条
        public void AddNewShadowHeader()
        {
            // 清除原有影子节点
            if (HeaderStackPanel != null && m_SectionsCtrl != null)
            {
                // Any exception in the rebuild is swallowed by the empty catch below, so the panel
                // keeps whatever headers were added before it.
                try
                {
                    lock (m_locker)
                    {
                        // Clearing first lets this be called again without duplicating headers,
                        // since each shadow is re-added from its section.
                        HeaderStackPanel.Children.Clear();

                        for (int i = 0; i < m_SectionsCtrl.Items.Count; ++i)
                        {
                            NEItemSection sc = m_SectionsCtrl.Items[i] as NEItemSection;
                            if (sc.RealHeader is FirstLevelHeaderButton)
                            {
                                FirstLevelHeaderButton button = sc.RealHeader as FirstLevelHeaderButton;
                                // Shadows are created lazily and only for sections whose real
                                // header is a FirstLevelHeaderButton.
                                if (button.ShadowHeader == null)
                                    button.ShadowCopy();

                                if (button != null && button.ShadowHeader != null)
                                {
                                    // Removing before adding keeps exactly one ShadowClick
                                    // subscription however many times the panel is rebuilt.
                                    button.ShadowHeader.Click -= new RoutedEventHandler(ShadowClick);
                                    button.ShadowHeader.Click += new RoutedEventHandler(ShadowClick);
                                    HeaderStackPanel.Children.Add(button.ShadowHeader);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {

        }


        // 滚动条滚动事件
        private void LeftScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Ignores events with neither vertical movement nor extent change, such as horizontal
            // scrolling or a viewport resize.
            if (e.VerticalChange == 0 && e.ExtentHeightChange == 0)
                return;

            // ScrollChanged is a bubbling routed event, so one raised by a nested scroll viewer
            // carries that viewer's extent; this keeps only events whose extent matches the outer
            // viewer.
            if (ContentScrollViewer.ExtentHeight != e.ExtentHeight)
                return;

            // Nothing to toggle until AddNewShadowHeader has filled the panel.
            if (HeaderStackPanel.Children.Count <= 0)
                return;

            for (int i = 0; i < m_SectionsCtrl.Items.Count; i++)
            {
                NEItemSection sc = m_SectionsCtrl.Items[i] as NEItemSection;
                if (sc.Visibility == Visibility.Visible)
                {
                    // The test is strict: at exactly the threshold offset the shadow is collapsed.
                    if (e.VerticalOffset > GetShadowVisibleOffsetList(i))
                        SetShadowHeader(i, true);
                    else
                        SetShadowHeader(i, false);
                }
            }
        }

        // 返回影子标题横条出现的OffSet
        private double GetShadowVisibleOffsetList(int index)
        {
            // The first section's threshold is 0, so its shadow shows at any offset above zero.
            if (index == 0)
                return 0;

            double lstMarginHeight = 0;
            double lstSectionHeight = 0;

            for (int i = 0; i < index; i++)
            {
                NEItemSection sc = m_SectionsCtrl.Items[i] as NEItemSection;
                // Hidden sections are skipped, so they add nothing to the threshold.
                if (sc != null && sc.Visibility == Visibility.Visible)
                {
                    lstMarginHeight = lstMarginHeight + sc.ActualHeight;
                    if (sc.RealHeader != null)
                        lstSectionHeight = lstSectionHeight + sc.RealHeader.ActualHeight;
                }
            }

            // Sums the heights of earlier visible sections minus their headers' heights. For
            // sections of 200 and 150 with 30-high headers, index 2 gives 350 - 60 = 290.
            return (lstMarginHeight - lstSectionHeight);
        }


        // 设置影子标题横条
        private void SetShadowHeader(int iIndex, bool bIsVisible)
        {
            if (m_SectionsCtrl.Items.Count >= iIndex)
            {
                NEItemSection sc = m_SectionsCtrl.Items[iIndex] as NEItemSection;
                // IsVisible is stricter than the caller's Visibility check, because it also needs
                // the section to be in the visual tree with visible ancestors.
                if (sc.IsVisible)
                {
                    FirstLevelHeaderButton button = sc.RealHeader as FirstLevelHeaderButton;
                    if (button != null && button.ShadowHeader != null)
                    {
                        if (bIsVisible)
                        {
                            button.ShadowHeader.Visibility = Visibility.Visible;
                            // Runs on every scroll event past the threshold, not just the first
                            // time the shadow appears.
                            button.ShadowHeader.DoAfterShadowShow();
                        }
                        else
                        {
                            if (button.ShadowHeader != null)
                                button.ShadowHeader.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        // 影子标题横条点击事件
        private void ShadowClick(object sender, RoutedEventArgs e)
        {
            // The sender is the shadow header that was clicked, and it is matched by reference
            // against each section's ShadowHeader.
            HeaderToggleButton button = sender as HeaderToggleButton;

            for (int i = 0; i < m_SectionsCtrl.Items.Count; ++i)
            {
                NEItemSection sc = m_SectionsCtrl.Items[i] as NEItemSection;
                if (sc.RealHeader != null && sc.RealHeader.IsVisible)
                {
                    FirstLevelHeaderButton fb = sc.RealHeader as FirstLevelHeaderButton;
                    // Scrolls only when the viewer is at or past this section's threshold, which
                    // is when its shadow is showing. Animating to exactly the threshold makes the
                    // scroll handler's strict test collapse the shadow again.
                    if (fb != null && fb.ShadowHeader == button && (GetShadowVisibleOffsetList(i) != -1) && (ContentScrollViewer.VerticalOffset >= GetShadowVisibleOffsetList(i)))
                    {
                        ContentScrollViewer.TargetVerticalOffset = GetShadowVisibleOffsetList(i);
                    }
                }
            }
        }

    }
}
