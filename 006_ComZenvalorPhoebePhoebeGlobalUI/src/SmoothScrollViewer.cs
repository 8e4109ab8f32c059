/*
 * ScrollViewer subclass that scrolls vertically through AniVerticalOffset, an animatable property
 * whose change callback calls ScrollToVerticalOffset. Setting TargetVerticalOffset either animates
 * AniVerticalOffset there or jumps. The template part PART_AniVerticalScrollBar is kept in step:
 * scrollbar moves set the target, wheel notches set AniVerticalOffset directly, and
 * OnScrollChanged pushes outside offset changes back to the scrollbar. Comparing new values
 * against AniVerticalOffset tells these sources apart and keeps updates from looping.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class SmoothScrollViewer : ScrollViewer
    {
        #region constant

        static TimeSpan s_ScrollAnimation_TimeSpan_Normal = TimeSpan.FromSeconds(0.4);
        static TimeSpan s_ScrollAnimation_TimeSpan_MouseWheel = TimeSpan.FromSeconds(0.15);
        /// <summary>
        /// Control points (0,0) and (1,1) make the spline linear, so animated scrolls move at
        /// constant speed.
        /// </summary>
        static KeySpline s_ScrollAnimation_KeySpline = new KeySpline(0, 0, 1, 1);

        #endregion


        #region Dependency Properties

        // 滚动动画显示的值
        public double AniVerticalOffset
        {
            get { return (double)GetValue(AniVerticalOffsetProperty); }
            set { SetValue(AniVerticalOffsetProperty, value); }
        }
        public static readonly DependencyProperty AniVerticalOffsetProperty =
            DependencyProperty.Register("AniVerticalOffset", typeof(double), typeof(SmoothScrollViewer)
            , new PropertyMetadata(0.0, OnAniVerticalOffsetChanged));

        /// <summary>
        /// Every value, animated or set locally, is applied to the real scroll position here.
        /// </summary>
        static void OnAniVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmoothScrollViewer scrollViewer = (SmoothScrollViewer)d;
            scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
        }


        // 滚动动画的目标值
        public double TargetVerticalOffset
        {
            get { return (double)GetValue(TargetVerticalOffsetProperty); }
            // The scroll starts in the CLR setter, not in a property callback. It runs only when
            // code assigns this property; a binding or a direct SetValue changes the value without
            // scrolling.
            set 
            { 
                SetValue(TargetVerticalOffsetProperty, value);

                    if (IsAnimateScroll)
                    {
                        AnimateScrollToOffset(this);
                    }
                    else
                    {
                        NormalScrollToOffset(this);
                    }
            }
        }
        /// <summary>
        /// Registered without metadata, so it defaults to 0.0 and has no change callback.
        /// </summary>
        public static readonly DependencyProperty TargetVerticalOffsetProperty =
            DependencyProperty.Register("TargetVerticalOffset", typeof(double), typeof(SmoothScrollViewer));


        // 是否使用动画滚动
        public bool IsAnimateScroll
        {
            get { return (bool)GetValue(IsAnimateScrollProperty); }
            set { SetValue(IsAnimateScrollProperty, value); }
        }
        public static readonly DependencyProperty IsAnimateScrollProperty =
            DependencyProperty.Register("IsAnimateScroll", typeof(bool), typeof(SmoothScrollViewer)
            , new PropertyMetadata(false));

        #endregion


        #region Override Methods
        /// <summary>
        /// Stays null until the template supplies PART_AniVerticalScrollBar.
        /// </summary>
        ScrollBar m_VerticalScrollBar = null;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // 滚动条操作
            ScrollBar scrollBar = GetTemplateChild("PART_AniVerticalScrollBar") as ScrollBar;
            if (scrollBar != null)
            {
                m_VerticalScrollBar = scrollBar;
                // Each arrow click on the scrollbar moves it by 24 units.
                m_VerticalScrollBar.SmallChange = 24;
                m_VerticalScrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_VerticalScrollBar_ValueChanged);
            }

            // Handled in the preview phase so that it runs before ScrollViewer's own wheel
            // handling and can mark the event handled.
            this.PreviewMouseWheel += new MouseWheelEventHandler(AnimatedScrollViewer_PreviewMouseWheel);  
        }

        /// <summary>
        /// A zero VerticalChange, such as a horizontal-only scroll, is ignored.
        /// </summary>
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);

            // 当前值无效
            if (e.VerticalChange == 0)
            {
                return;
            }

            // 滚动条滚动
            if (e.VerticalOffset != AniVerticalOffset)
            {
                // An offset that differs from AniVerticalOffset came from outside this class's
                // animation. The scrollbar is moved to match, and its ValueChanged then sets the
                // target, which is already reached.
                m_VerticalScrollBar.Value = e.VerticalOffset;
            }
            // 滚动条滚动动画
            else
            {
                if (e.VerticalOffset != AniVerticalOffset && e.VerticalOffset != TargetVerticalOffset)
                {
                    TargetVerticalOffset = e.VerticalOffset;
                }
            }

            // Recorded so that later scroll and scrollbar events compare against the latest real
            // offset.
            AniVerticalOffset = e.VerticalOffset;
        }

        /// <summary>
        /// Ignores events from a disabled scrollbar.
        /// </summary>
        void m_VerticalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!(sender is ScrollBar) || (sender as ScrollBar).IsEnabled == false)
            {
                return;
            }

            //动作：滚轮动作，滚动条滚动动作
            //控制：AniVerticalOffset，滚轮，滚动条

            // 滚动条
            if ((double)e.NewValue != AniVerticalOffset)
            {
                // A value different from AniVerticalOffset means the user moved the scrollbar, so
                // it becomes the new target and animates or jumps there.
                TargetVerticalOffset = (double)e.NewValue;
            }
            // 滚轮
            else
            {
                if ((double)e.NewValue != this.VerticalOffset)
                {
                    AniVerticalOffset = (double)e.NewValue;
                }
            }
        }

        /// <summary>
        /// Every notch moves 120 units whatever the Delta size, and a positive Delta scrolls up.
        /// For example, AniVerticalOffset 100 plus an up notch gives -20, which is clamped to 0.
        /// Likewise, 450 plus a down notch with ScrollableHeight 500 gives 570, which is clamped to
        /// 500.
        /// </summary>
        void AnimatedScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            SmoothScrollViewer smoothSV = sender as SmoothScrollViewer;
            double newVerticalOffset = smoothSV.AniVerticalOffset - ((e.Delta > 0) ? 120 : (-120));

            if (newVerticalOffset < 0)
            {
                newVerticalOffset = 0;
            }

            if (newVerticalOffset > smoothSV.ScrollableHeight)
            {
                newVerticalOffset = smoothSV.ScrollableHeight;
            }

            if (e.Delta != 0)
            {
                // At a limit nothing changes, so the event stays unhandled and the base
                // ScrollViewer receives it. Otherwise any running animation is removed first so
                // that the new local value takes effect. Setting the scrollbar afterwards raises
                // ValueChanged with a value equal to AniVerticalOffset, which avoids starting a
                // new target.
                if (newVerticalOffset != smoothSV.m_VerticalScrollBar.Value || newVerticalOffset != smoothSV.AniVerticalOffset)
                {
                    // 停止所有动画
                    BeginAnimation(AniVerticalOffsetProperty, null);

                    if (newVerticalOffset != smoothSV.AniVerticalOffset)
                    {
                        smoothSV.AniVerticalOffset = newVerticalOffset;
                    }
                    if (newVerticalOffset != smoothSV.m_VerticalScrollBar.Value)
                    {
                        smoothSV.m_VerticalScrollBar.Value = newVerticalOffset;
                    }
                    e.Handled = true;
                }
            }

        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Duration is distance divided by 3000 units per second. A 600-unit move takes 0.2 s, and
        /// moves under 3 units take less than 0.001 s and jump instead. The animation starts from
        /// the real VerticalOffset, so an interrupted scroll continues from where it stopped.
        /// </summary>
        void AnimateScrollToOffset(SmoothScrollViewer scrollViewer)
        {
            // 停止所有动画
            BeginAnimation(AniVerticalOffsetProperty, null);
            if (scrollViewer.TargetVerticalOffset == scrollViewer.VerticalOffset)
            {
                return;
            }

            // 滚动动画要用的时间
            TimeSpan time = TimeSpan.FromSeconds(Math.Abs((scrollViewer.TargetVerticalOffset - scrollViewer.VerticalOffset) / 3000.0));
            // 如果时间很短
            if (time.TotalSeconds < 0.001)
            {
                // 则不使用动画直接移动到目标位置
                NormalScrollToOffset(scrollViewer);
                return;
            }

            // 滚动动画
            DoubleAnimationUsingKeyFrames scrollAnimation = new DoubleAnimationUsingKeyFrames();
            SplineDoubleKeyFrame startFrame = new SplineDoubleKeyFrame(scrollViewer.VerticalOffset, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
            SplineDoubleKeyFrame endFrame = new SplineDoubleKeyFrame(scrollViewer.TargetVerticalOffset, time, s_ScrollAnimation_KeySpline);
            // 起始值
            scrollAnimation.KeyFrames.Add(startFrame);
            // 结束值
            scrollAnimation.KeyFrames.Add(endFrame);
            // 开始动画
            scrollViewer.BeginAnimation(AniVerticalOffsetProperty, scrollAnimation);
        }

        /// <summary>
        /// Assigning AniVerticalOffset triggers its change callback, which performs the scroll.
        /// </summary>
        void NormalScrollToOffset(SmoothScrollViewer scrollViewer)
        {
            scrollViewer.AniVerticalOffset = scrollViewer.TargetVerticalOffset;
        }

        #endregion
    }


}
