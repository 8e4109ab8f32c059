/*
 * Shows a short-lived error message as the ToolTip of a target control and later removes it. A
 * ShowTip overload checks the target and builds an ErrorTip whose XAML ToolTip, MainTip, carries
 * the text. It places MainTip with SetPositon, installs it as the target's ToolTip and opens it.
 * The instance starts a DispatcherTimer and listens to the target's LostFocus, and either event
 * collapses MainTip. The resulting visibility change stops the timer, puts back the target's
 * earlier ToolTip and detaches the focus handler. Each call creates its own instance, so tips
 * share no state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// ErrorTip.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorTip : UserControl
    {
        #region 静态变量
        /// <summary>
        /// Default lifetime in seconds for the overloads that take no time; passed through
        /// TimeSpan.FromSeconds.
        /// </summary>
        public const double c_ShowTime = 1.5d;  // 1.5秒后自动关闭
        #endregion

        #region 类成员变量
        /// <summary>
        /// Control the tip is attached to; its LostFocus hides the tip, and its ToolTip is restored
        /// on hide.
        /// </summary>
        private FrameworkElement m_feTempTarget;
        /// <summary>
        /// Value written back to the target's ToolTip on hide; null when the caller gave none,
        /// which clears the ToolTip.
        /// </summary>
        private object m_OriToolTip;
        private DispatcherTimer m_timerAutoHide;
        /// <summary>
        /// When true, hiding the tip runs the cleanup in MainTip_IsVisibleChanged; every ShowTip
        /// passes true.
        /// </summary>
        private bool m_bIsOneTimeShow = true; //默认只使用一次
        #endregion

        #region 构造
        /// <summary>
        /// Wires the visibility handler after InitializeComponent, since MainTip exists only from
        /// then on; every other constructor chains here.
        /// </summary>
        public ErrorTip()
        {
            InitializeComponent();

            this.AddEventHandle();
        }

        /// <summary>
        /// A null target is allowed and simply gets no LostFocus subscription.
        /// </summary>
        private ErrorTip(bool isOneTimeShow, FrameworkElement tempTarget) : this()
        {
            this.m_bIsOneTimeShow = isOneTimeShow;

            if(tempTarget != null)
            {
                this.m_feTempTarget = tempTarget;
                this.m_feTempTarget.LostFocus += new RoutedEventHandler(tempTarget_LostFocus);
            }
        }

        private ErrorTip(bool isOneTimeShow, FrameworkElement tempTarget, object oriToolTip) : this(isOneTimeShow,tempTarget)
        {
            this.m_OriToolTip = oriToolTip;
        }

        /// <summary>
        /// The timer starts at construction, before ShowTip opens the tip, and ticks on the UI
        /// dispatcher.
        /// </summary>
        public ErrorTip(bool isOneTimeShow, FrameworkElement tempTarget, TimeSpan time) : this(isOneTimeShow, tempTarget)
        {
            this.m_timerAutoHide = new DispatcherTimer();
            this.m_timerAutoHide.Interval = time;
            this.m_timerAutoHide.Tick += new EventHandler(m_timerAutoHide_Tick);
            this.m_timerAutoHide.Start();
        }

        public ErrorTip(bool isOneTimeShow, FrameworkElement tempTarget, TimeSpan time, object oriToolTip) 
            : this(isOneTimeShow,tempTarget,oriToolTip)
        {
            this.m_timerAutoHide = new DispatcherTimer();
            this.m_timerAutoHide.Interval = time;
            this.m_timerAutoHide.Tick += new EventHandler(m_timerAutoHide_Tick);
            this.m_timerAutoHide.Start();
        }

        /// <summary>
        /// Only Top changes MainTip's style, to this control's ErrorTipStyle_Top resource; other
        /// positions keep the default style and are placed by SetPositon alone.
        /// </summary>
        public ErrorTip(bool isOneTimeShow, FrameworkElement tempTarget, TimeSpan time, object oriToolTip, ErrorTipPositions position)
            : this(isOneTimeShow, tempTarget, oriToolTip)
        {
            this.m_timerAutoHide = new DispatcherTimer();
            this.m_timerAutoHide.Interval = time;
            this.m_timerAutoHide.Tick += new EventHandler(m_timerAutoHide_Tick);
            this.m_timerAutoHide.Start();

            if (position == ErrorTipPositions.Top)
            {
                this.MainTip.Style = this.Resources["ErrorTipStyle_Top"] as Style;
            }
        }
        #endregion

        #region 注册事件

        private void AddEventHandle()
        {
            this.MainTip.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MainTip_IsVisibleChanged);
        }
        #endregion

        #region 事件处理器

        /// <summary>
        /// Cleanup runs only when MainTip becomes invisible and the tip is one-time. The target's
        /// ToolTip is restored only if it still holds this MainTip, so a ToolTip set by other code
        /// in the meantime is kept. Removing a freshly built delegate works because delegates with
        /// the same target and method compare equal.
        /// </summary>
        private void MainTip_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false && this.m_bIsOneTimeShow == true)
            {
                if (this.m_timerAutoHide != null)
                {
                    this.m_timerAutoHide.Stop();
                }
                if (this.m_feTempTarget != null)
                {
                    //还原原来的设置
                    if (this.m_feTempTarget.ToolTip != null && this.m_feTempTarget.ToolTip == this.MainTip)
                    {
                        this.m_feTempTarget.ToolTip = this.m_OriToolTip;
                    }
                    this.m_feTempTarget.LostFocus -= new RoutedEventHandler(tempTarget_LostFocus);
                }
            }
        }

        /// <summary>
        /// Collapsing MainTip raises IsVisibleChanged, which stops this timer for one-time tips;
        /// otherwise it keeps ticking.
        /// </summary>
        private void m_timerAutoHide_Tick(object sender, EventArgs e)
        {
            this.MainTip.Visibility = Visibility.Collapsed;
        }

        private void tempTarget_LostFocus(object sender, RoutedEventArgs e)
        {
            this.MainTip.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region 公共静态方法

        /// <summary>
        /// Does nothing for a null or invisible target, or when the target already shows an open
        /// ToolTip, so a second error never replaces one still on screen. Uses the 1.5 s lifetime
        /// and Right placement, clears the target's ToolTip afterwards, and swallows exceptions.
        /// </summary>
        public static void ShowTip(string errorTipText, FrameworkElement targetUIControl)
        {
            if(targetUIControl == null)
            {
                return;
            }

            //判断 是否可见
            if(targetUIControl.IsVisible == false)
            {
                return;
            }

            //判断 提示信息是否已经显示
            if(targetUIControl.ToolTip != null && 
                 targetUIControl.ToolTip is ToolTip &&
                 (targetUIControl.ToolTip as ToolTip).IsOpen == true)
            {
                return;
            }

            try
            {
                ErrorTip new_errortip = new ErrorTip(true, targetUIControl, TimeSpan.FromSeconds(c_ShowTime));
                new_errortip.MainTipText.Text = errorTipText;
                // Placement is set before the ToolTip is assigned and opened, because the popup
                // applies it when it opens.
                SetPositon(new_errortip.MainTip, targetUIControl, ErrorTipPositions.Right);
                targetUIControl.ToolTip = new_errortip.MainTip;
                new_errortip.MainTip.IsOpen = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same as the two-argument overload, but restores oriToolTip on the target when the tip
        /// hides.
        /// </summary>
        public static void ShowTip(string errorTipText, FrameworkElement targetUIControl, object oriToolTip)
        {
            if (targetUIControl == null)
            {
                return;
            }

            //判断 是否可见
            if (targetUIControl.IsVisible == false)
            {
                return;
            }

            //判断 提示信息是否已经显示
            if (targetUIControl.ToolTip != null &&
                targetUIControl.ToolTip is ToolTip &&
                (targetUIControl.ToolTip as ToolTip).IsOpen == true)
            {
                return;
            }

            try
            {
                ErrorTip new_errortip = new ErrorTip(true, targetUIControl, TimeSpan.FromSeconds(c_ShowTime), oriToolTip);
                new_errortip.MainTipText.Text = errorTipText;
                SetPositon(new_errortip.MainTip, targetUIControl, ErrorTipPositions.Right);
                targetUIControl.ToolTip = new_errortip.MainTip;
                new_errortip.MainTip.IsOpen = true;
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Caller-chosen lifetime and position; no original ToolTip is kept, so the target's
        /// ToolTip is cleared on hide.
        /// </summary>
        public static void ShowTip(string errorTipText, FrameworkElement targetUIControl,TimeSpan time,
            ErrorTipPositions position)
        {
            if (targetUIControl == null)
            {
                return;
            }

            //判断 是否可见
            if (targetUIControl.IsVisible == false)
            {
                return;
            }

            //判断 提示信息是否已经显示
            if (targetUIControl.ToolTip != null &&
                targetUIControl.ToolTip is ToolTip &&
                (targetUIControl.ToolTip as ToolTip).IsOpen == true)
            {
                return;
            }

            try
            {
                ErrorTip new_errortip = new ErrorTip(true, targetUIControl, time, null, position);
                new_errortip.MainTipText.Text = errorTipText;
                SetPositon(new_errortip.MainTip, targetUIControl, position);
                targetUIControl.ToolTip = new_errortip.MainTip;
                new_errortip.MainTip.IsOpen = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Caller-chosen lifetime and position, restoring oriToolTip on hide.
        /// </summary>
        public static void ShowTip(string errorTipText, FrameworkElement targetUIControl, 
            object oriToolTip, TimeSpan time, ErrorTipPositions position)
        {
            if (targetUIControl == null)
            {
                return;
            }

            //判断 是否可见
            if (targetUIControl.IsVisible == false)
            {
                return;
            }

            //判断 提示信息是否已经显示
            if (targetUIControl.ToolTip != null &&
                targetUIControl.ToolTip is ToolTip &&
                (targetUIControl.ToolTip as ToolTip).IsOpen == true)
            {
                return;
            }

            try
            {
                ErrorTip new_errortip = new ErrorTip(true, targetUIControl, time, oriToolTip, position);
                new_errortip.MainTipText.Text = errorTipText;
                SetPositon(new_errortip.MainTip, targetUIControl, position);
                targetUIControl.ToolTip = new_errortip.MainTip;
                new_errortip.MainTip.IsOpen = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Right places the tip at an absolute screen point computed from the target. The other
        /// positions use relative placement modes with offsets, and a value matched by none leaves
        /// placement untouched.
        /// </summary>
        private static void SetPositon(ToolTip tooltip, FrameworkElement targetUIControl, ErrorTipPositions position)
        {
            if(position == ErrorTipPositions.Right)
            {
                Point target_originPoint_ScreenCoord
                 = targetUIControl.PointToScreen(new Point((double)0, (double)0));

                tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.AbsolutePoint;
                // Example: a target whose top-left is at screen (100, 200) and whose size is 80x30
                // gives offsets 100+80+1 = 181 and 200+15-20 = 195, so the tip sits just right of
                // the target with its top 20 above the target's middle.
                tooltip.HorizontalOffset = target_originPoint_ScreenCoord.X + targetUIControl.ActualWidth + 1;
                tooltip.VerticalOffset = target_originPoint_ScreenCoord.Y + targetUIControl.ActualHeight / 2 - 20;

                tooltip.PlacementTarget = targetUIControl;
            }
            else if(position == ErrorTipPositions.Top)
            {
                tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                // Places the tip above the target, shifted 34 units right of its left edge.
                tooltip.HorizontalOffset = 34;
                tooltip.PlacementTarget = targetUIControl;
            }
            else if (position == ErrorTipPositions.CenterBottom)
            {
                tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                // With Bottom placement the tip starts at the target's horizontal middle; a width
                // of 120 gives an offset of 60.
                tooltip.HorizontalOffset = targetUIControl.ActualWidth / 2;
                tooltip.PlacementTarget = targetUIControl;
            }
            else if (position == ErrorTipPositions.BottomRight)
            {
                tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                tooltip.HorizontalOffset = targetUIControl.ActualWidth;
                tooltip.PlacementTarget = targetUIControl;
            }
            else if (position == ErrorTipPositions.LeftMiddle)
            {
                tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                // Uses the same vertical rule as Right: a height of 30 gives 15-20 = -5.
                tooltip.VerticalOffset = targetUIControl.ActualHeight / 2 - 20;
                tooltip.PlacementTarget = targetUIControl;
            }
        }
        #endregion
    }
}
