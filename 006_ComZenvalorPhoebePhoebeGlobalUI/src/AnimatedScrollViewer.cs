/*
 * Routes vertical scrolling through a template scroll bar named PART_AniVerticalScrollBar and can
 * animate the move to a target offset. Setting TargetVerticalOffset through its CLR setter either
 * starts a key-frame animation of AniVerticalOffset or assigns that property directly. The
 * AniVerticalOffset change callback then pushes each value into the bar and scrolls the viewer.
 * The bar and the viewer keep each other in step: OnScrollChanged copies the viewer's offset into
 * the bar, and the bar's ValueChanged scrolls the viewer only when the two differ. The wheel is
 * intercepted and moves 48 units per event without animation. The offset callback, the wheel
 * handler and SyncScrollOffset read the bar field, which OnApplyTemplate sets only when the
 * template supplies the part.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 动画滚动视图类(非虚拟化弹簧滚动)
    /// </summary>
    [TemplatePart(Name = "PART_AniVerticalScrollBar", Type = typeof(ScrollBar))]
    public class AnimatedScrollViewer : ScrollViewer
    {
        /// <summary>
        /// 非动态滚动的垂直滚动条
        /// </summary>
        private ScrollBar m_VerticalScrollBar;

        #region 动画属性
        /// <summary>
        /// 普通转动时间
        /// </summary>
        static TimeSpan s_ScrollAnimation_TimeSpan_Normal = TimeSpan.FromSeconds(0.4);

        /// <summary>
        /// 鼠标滚轮动画时间
        /// </summary>
        static TimeSpan s_ScrollAnimation_TimeSpan_MouseWheel = TimeSpan.FromSeconds(0.15);

        /// <summary>
        /// 动画类型
        /// </summary>
        static KeySpline s_ScrollAnimation_KeySpline = new KeySpline(0.47, 0.24, 0.16, 0.93);

        /// <summary>
        /// 滚动类型
        /// </summary>
        ScrollTypes m_ScrollType = ScrollTypes.Normal;

        /// <summary>
        /// 用于动画过滤的Offset
        /// </summary>

        public double AniVerticalOffset
        {
            set
            {
                // Assigning a new value fires OnAniVerticalOffsetChanged, which moves both the bar
                // and the view; assigning the value it already holds raises no change and does not
                // scroll.
                SetValue(AniVerticalOffsetProperty, value);
            }
        }
        /// <summary>
        /// Animations run on this property because ScrollViewer.VerticalOffset is read-only; the
        /// change callback turns every animated frame into a ScrollToVerticalOffset call.
        /// </summary>
        public static readonly DependencyProperty AniVerticalOffsetProperty =
                DependencyProperty.Register(
                    "AniVerticalOffset",
                    typeof(double),
                    typeof(AnimatedScrollViewer),
                    new PropertyMetadata(0.0, OnAniVerticalOffsetChanged)
                );

        /// <summary>
        /// 通过动画偏移量改变，引起垂直滚动条的数值和滚动的变化。
        /// 因为动画无法直接改变scrollViewer.VerticalOffset，故通过animateVerticalOffset来改变，同时再将movingValue的值设为animateVerticalOffset
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnAniVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnimatedScrollViewer scrollViewer = (AnimatedScrollViewer)d;
            // Setting the bar raises its ValueChanged handler, which already asks for the same
            // scroll; the call below still scrolls when the bar held this value before.
            if ((double)e.NewValue != scrollViewer.m_VerticalScrollBar.Value)
            {
                scrollViewer.m_VerticalScrollBar.Value = (double)e.NewValue;
            }

            scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
        }
        #endregion

        #region 动画依赖属性
        /// <summary>
        /// 目标动画Offset属性
        /// </summary>
        public double TargetVerticalOffset
        {
            get
            {
                return (double)GetValue(TargetVerticalOffsetProperty);
            }
            // The scroll starts only from this CLR setter; a binding or a direct SetValue on
            // TargetVerticalOffsetProperty stores the value without scrolling.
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
        public static readonly DependencyProperty TargetVerticalOffsetProperty =
                DependencyProperty.Register(
                    "TargetVerticalOffset",
                    typeof(double),
                    typeof(AnimatedScrollViewer)
                );

        /// <summary>
        /// 滚动时是否使用动画
        /// </summary>
        public bool IsAnimateScroll
        {
            get
            {
                return (bool)GetValue(IsAnimateScrollProperty);
            }
            set
            {
                SetValue(IsAnimateScrollProperty, value);
            }
        }
        public static readonly DependencyProperty IsAnimateScrollProperty =
                DependencyProperty.Register(
                    "IsAnimateScroll",
                    typeof(bool),
                    typeof(AnimatedScrollViewer),
                    new PropertyMetadata(false)
                );
        #endregion

        #region 重载
        /// <summary>
        /// 获取控件模板
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ScrollBar verticalScrollBar = GetTemplateChild("PART_AniVerticalScrollBar") as ScrollBar;
            if (verticalScrollBar != null)
            {
                m_VerticalScrollBar = verticalScrollBar;
                // Arrow clicks move the bar by 24 units, half of the 48-unit wheel step.
                m_VerticalScrollBar.SmallChange = 24;
            }

            // The preview stage runs before the base ScrollViewer handles the wheel, so the
            // handler can take over the scroll.
            PreviewMouseWheel += new MouseWheelEventHandler(AnimatedScrollViewer_PreviewMouseWheel);

            // Attached only when the template part was found.
            if (m_VerticalScrollBar != null)
            {
                m_VerticalScrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_VerticalScrollBar_ValueChanged);
            }
        }

        /// <summary>
        /// 当通过非动态滚动条滚动时，动态滚动条的值进行改变。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);

            if (m_VerticalScrollBar != null)
            {
                // The viewer's offset is copied to the bar after any scroll, whatever caused it;
                // the bar's ValueChanged then finds the offsets equal and does nothing.
                m_VerticalScrollBar.Value = e.VerticalOffset;
            }
        }

        /// <summary>
        /// 动态滚动条的值改变的时，用于滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_VerticalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The equality test ends the loop between bar and viewer, so a value that came from
            // the viewer is not sent back to it.
            if (e.NewValue != this.VerticalOffset)
            {
                this.ScrollToVerticalOffset(e.NewValue);
            }
        }

        /// <summary>
        /// 截断鼠标滚轮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AnimatedScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            AnimatedScrollViewer scrollViewer = sender as AnimatedScrollViewer;
            if (e.Delta != 0)
            {
                // A positive Delta, the wheel turned away from the user, lowers the offset by 48,
                // and a negative one raises it by 48, whatever the size of Delta. Example: offset
                // 100 with Delta 120 gives 52.
                double offSetValue = scrollViewer.VerticalOffset - ((e.Delta > 0) ? 48 : -48);
                scrollViewer.ScrollToVerticalOffset(offSetValue);
                if (offSetValue != scrollViewer.m_VerticalScrollBar.Value)
                {
                    scrollViewer.m_VerticalScrollBar.Value = offSetValue;
                }
                // Marking the event handled keeps the base ScrollViewer from scrolling a second
                // time.
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// 手动重置垂直滚动条的值，用于合成列表自使用
        /// </summary>
        public void SyncScrollOffset()
        {
            this.ScrollToVerticalOffset(m_VerticalScrollBar.Value);
        }

        /// <summary>
        /// 普通动画动态
        /// </summary>
        /// <param name="scrollViewer"></param>
        private void AnimateScrollToOffset(AnimatedScrollViewer scrollViewer)
        {
            TimeSpan aniTimeSpan;
           
            // The m_ScrollType field picks the duration: 0.4 s for Normal and 0.15 s for
            // MouseWheel. None returns without starting an animation.
            if (scrollViewer.m_ScrollType == ScrollTypes.Normal)
            {
                aniTimeSpan = s_ScrollAnimation_TimeSpan_Normal;
            }
            else if (scrollViewer.m_ScrollType == ScrollTypes.MouseWheel)
            {
                aniTimeSpan = s_ScrollAnimation_TimeSpan_MouseWheel;
            }
            else
            {
                return;
            }
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames();
            // The first frame starts at the current VerticalOffset, so a new animation continues
            // from where the view is, even in the middle of an earlier one.
            SplineDoubleKeyFrame sStartofSkipCut = new SplineDoubleKeyFrame(scrollViewer.VerticalOffset, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
            SplineDoubleKeyFrame sEndofSkipCut = new SplineDoubleKeyFrame(scrollViewer.TargetVerticalOffset, aniTimeSpan, s_ScrollAnimation_KeySpline);
            animation.KeyFrames.Add(sStartofSkipCut);
            animation.KeyFrames.Add(sEndofSkipCut);
            // BeginAnimation replaces any running animation on the property, so a new target
            // interrupts the previous scroll.
            scrollViewer.BeginAnimation(AniVerticalOffsetProperty, animation);

            // The type is reset so that the next scroll uses the normal duration unless the type
            // is set again first.
            scrollViewer.m_ScrollType = ScrollTypes.Normal;
        }

       
        /// <summary>
        /// 不使用动态动画
        /// </summary>
        /// <param name="scrollViewer"></param>
        private void NormalScrollToOffset(AnimatedScrollViewer scrollViewer)
        {
            // This skips the animation, and the change callback scrolls in one step.
            scrollViewer.AniVerticalOffset = scrollViewer.TargetVerticalOffset;
        }
    }

    /// <summary>
    /// Selects the animation duration in AnimateScrollToOffset; None starts no animated scroll.
    /// </summary>
    public enum ScrollTypes
    {
        None,
        Normal,
        MouseWheel
    }
}
