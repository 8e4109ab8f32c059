/*
 * Base WPF window that plays a scale-and-fade animation when it opens and when it closes, and
 * turns the close into a dialog result. The scale value, centre point and title-button settings
 * are dependency properties, so they can be animated or bound. ShowWindowAnimation and
 * HideWindowAnimation share one storyboard, and the hide path replaces whatever the show path put
 * in it. Subclasses hook in through three virtual methods: one runs after the show animation, one
 * can cancel the hide, and one ends the window once the fade is done.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class AnimationWindow : Window
    {
        public AnimationWindow()
        {
            // Starting ScaleTimes at 0 keeps the window at zero scale until ShowWindowAnimation
            // drives it to 1.
            this.CloseButtonVisibility = Visibility.Visible;

            this.ScaleTimes = 0;
        }

        /// <summary>
        /// The field name differs from the registered name "CloseButtonVisibility", and bindings go
        /// through the registered name.
        /// </summary>
        public static readonly DependencyProperty CloseButtonVisisbilityProperty = DependencyProperty.Register("CloseButtonVisibility", typeof(Visibility), typeof(AnimationWindow));

        /// <summary>
        /// Unlike the close button, the minimize button stays collapsed unless a caller sets it.
        /// </summary>
        public static readonly DependencyProperty MinButtonVisibilityProperty = DependencyProperty.Register("MinButtonVisibility", typeof(Visibility), typeof(AnimationWindow), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty MinButtonToolTipProperty = DependencyProperty.Register("MinButtonToolTip", typeof(string), typeof(AnimationWindow));

        /// <summary>
        /// ScaleTimes is the animation target for both the opening and closing scale; 1 means full
        /// size.
        /// </summary>
        public static readonly DependencyProperty ScaleTimesProperty = DependencyProperty.Register("ScaleTimes", typeof(double), typeof(AnimationWindow));

        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(AnimationWindow));

        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(AnimationWindow));

        public delegate bool TitleButtonDelegate();

        /// <summary>
        /// These are public fields, not properties; each delegate takes nothing and returns a bool.
        /// </summary>
        public TitleButtonDelegate m_dCloseButtonDelegate = null;

        public TitleButtonDelegate m_dMinButtonDelegate = null;

        //是否是OK按钮
        private bool m_bIsOKButton = true;
        /// <summary>
        /// Read by WindowLeftAnimation_Completed to pick true or false for DialogResult on a modal
        /// window.
        /// </summary>
        public bool IsOKButtonProperty
        {
            get
            {
                return m_bIsOKButton;
            }
            set
            {
                m_bIsOKButton = value;
            }
        }

        public Visibility CloseButtonVisibility
        {
            get
            {
                return (Visibility)this.GetValue(CloseButtonVisisbilityProperty);
            }
            set
            {
                this.SetValue(CloseButtonVisisbilityProperty, value);
            }
        }

        public Visibility MinButtonVisibility
        {
            get
            {
                return (Visibility)this.GetValue(MinButtonVisibilityProperty);
            }
            set
            {
                this.SetValue(MinButtonVisibilityProperty, value);
            }
        }

        public string MinButtonToolTip
        {
            get
            {
                return (string)this.GetValue(MinButtonToolTipProperty);
            }
            set
            {
                this.SetValue(MinButtonToolTipProperty, value);
            }
        }
        public double ScaleTimes
        {
            get
            {
                return (double)this.GetValue(ScaleTimesProperty);
            }
            set
            {
                this.SetValue(ScaleTimesProperty, value);
            }
        }

        public double CenterX
        {
            get
            {
                return (double)this.GetValue(CenterXProperty);
            }
            set
            {
                this.SetValue(CenterXProperty, value);
            }
        }

        public double CenterY
        {
            get
            {
                return (double)this.GetValue(CenterYProperty);
            }
            set
            {
                this.SetValue(CenterYProperty, value);
            }
        }

        /// <summary>
        /// One storyboard serves both animations; HideWindowAnimation clears its children before
        /// reusing it.
        /// </summary>
        Storyboard m_sb = new Storyboard();

        /// <summary>
        /// Both times are in seconds.
        /// </summary>
        const double m_StoryboardShowTime = 0.2;

        const double m_StoryboardHideTime = 0.3;

        /// <summary>
        /// 窗体打开动画
        /// </summary>
        public void ShowWindowAnimation()
        {
            // The centre is taken from Width and Height, not ActualWidth and ActualHeight as the
            // hide path uses.
            this.CenterX = this.Width / 2;
            this.CenterY = this.Height / 2;

            this.RenderTransformOrigin = new Point(0.5, 0.5);

            // ScaleTimes and Opacity both run from 0 to 1 over 0.2 s, so the window grows and
            // fades in together.
            DoubleAnimation da = PhoebeGlobalUtil.CreateDoubleAnimation(0, 1, m_StoryboardShowTime, false);
            DoubleAnimation da2 = PhoebeGlobalUtil.CreateDoubleAnimation(0, 1, m_StoryboardShowTime, false);
            m_sb.Children.Add(da);
            m_sb.Children.Add(da2);

            Storyboard.SetTargetProperty(da, new PropertyPath("ScaleTimes"));
            Storyboard.SetTargetProperty(da2, new PropertyPath("Opacity"));
            m_sb.Completed += WindowShowAnimation_Completed;

            m_sb.SpeedRatio = 1;
            // Passing true makes the storyboard controllable, so it can later be stopped or
            // changed through the same window.
            m_sb.Begin(this, true);
        }

        /// <summary>
        /// 窗体关闭动画
        /// </summary>
        public void HideWindowAnimation()
        {
            // A subclass can return false here to keep the window open, and then no animation or
            // close takes place.
            if (!WindowLeftAnimation_Before())
                return;

            double StoryboardHideScaleTime;
            // The overshoot is based on the larger side, so the window grows by about 25 pixels on
            // that side; for 400 by 300 it is 425 / 400 = 1.0625.
            if (this.ActualHeight > this.ActualWidth)
            {
                StoryboardHideScaleTime = (this.ActualHeight + 25) / this.ActualHeight;
            }
            else
            {
                StoryboardHideScaleTime = (this.ActualWidth + 25) / this.ActualWidth;
            }
            DoubleAnimationUsingKeyFrames da = new DoubleAnimationUsingKeyFrames();
            // The scale reaches the overshoot at 0.09 s, then moves to the value
            // m_StoryboardHideTime (0.3) by 0.3 s.
            da.KeyFrames.Add(new SplineDoubleKeyFrame(StoryboardHideScaleTime, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.09))));
            da.KeyFrames.Add(new SplineDoubleKeyFrame(m_StoryboardHideTime, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(m_StoryboardHideTime))));

            DoubleAnimation da2 = PhoebeGlobalUtil.CreateDoubleAnimation(1, 0, m_StoryboardHideTime, false);
            // The fade's end triggers the close, so the window closes only after Opacity reaches
            // 0.
            da2.Completed += WindowLeftAnimation_Completed;

            m_sb.Children.Clear();
            m_sb.Children.Add(da);
            m_sb.Children.Add(da2);

            Storyboard.SetTargetProperty(da, new PropertyPath("ScaleTimes"));
            Storyboard.SetTargetProperty(da2, new PropertyPath("Opacity"));

            m_sb.SpeedRatio = 1;
            m_sb.Begin(this, true);
        }

        protected virtual void WindowShowAnimation_Completed(object sender, EventArgs e)
        {

        }

        protected virtual bool WindowLeftAnimation_Before()
        {
            return true;
        }

        protected virtual void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            // DialogResult is set only on a modal window. WPF throws if it is set on a window not
            // shown as a dialog, so any exception is logged and the close still goes ahead.
            if (PhoebeGlobalUtil.IsModel(this))//模态窗口需设置返回值
            {
                try
                {
                    if (this.IsOKButtonProperty)
                    {
                        this.DialogResult = true;
                    }
                    else
                    {
                        this.DialogResult = false;
                    }
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                }
            }
            // Close runs in every case, modal or not.
            this.Close();
        }
    }
}
