/*
 * Makes a button whose Click can repeat while it is held, timed from the system keyboard settings.
 * When IsRepeat is true, pressing the left mouse button or Space starts a DispatcherTimer. The
 * first tick comes after Delay and later ticks come after Interval. Each tick raises OnClick while
 * the button is still pressed. Mouse up, Space up or loss of mouse capture stops the timer, which
 * is kept and restarted on the next press. The other dependency properties are only stored and are
 * not read by this logic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class ButtonItem : System.Windows.Controls.Primitives.ButtonBase
    {
        /// <summary>
        /// Data Members
        /// </summary>
        DispatcherTimer m_timer;
        /// <summary>
        /// Registered in the static constructor with a default of null for ItemImage and false for
        /// the flags; of the four, only IsRepeat is read by code in this class.
        /// </summary>
        public static readonly DependencyProperty ItemImageProperty;

        public static readonly DependencyProperty IsRepeatProperty;
        public static readonly DependencyProperty IsHighLightProperty;
        public static readonly DependencyProperty IsExpandedProperty;

        static ButtonItem()
        {
            ItemImageProperty = DependencyProperty.Register("ItemImage", typeof(ImageSource), typeof(ButtonItem), new PropertyMetadata(null));
            IsRepeatProperty = DependencyProperty.Register("IsRepeat", typeof(bool), typeof(ButtonItem), new PropertyMetadata(false));

            IsHighLightProperty = DependencyProperty.Register("IsHighLight", typeof(bool), typeof(ButtonItem), new PropertyMetadata(false));


            IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(ButtonItem), new PropertyMetadata(false));

            // Makes WPF look up the default style keyed by the ButtonItem type instead of the
            // ButtonBase one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonItem), new FrameworkPropertyMetadata(typeof(ButtonItem)));
        }
        public ButtonItem()
        {
            // Nothing.
        }

        public bool IsHighLight
        {
            get
            {
                return (bool)GetValue(IsHighLightProperty);
            }
            set
            {
                SetValue(IsHighLightProperty, value);
            }
        }

        public bool IsExpanded
        {
            get
            {
                return (bool)GetValue(IsExpandedProperty);
            }
            set
            {
                SetValue(IsExpandedProperty, value);
            }
        }
        public ImageSource ItemImage
        {
            get
            {
                return (ImageSource)GetValue(ItemImageProperty);
            }
            set
            {
                SetValue(ItemImageProperty, value);
            }
        }

        public bool IsRepeat
        {
            get
            {
                return (bool)GetValue(IsRepeatProperty);
            }
            set
            {
                SetValue(IsRepeatProperty, value);
            }
        }

        /// <summary>
        /// First-tick delay in milliseconds, taken from the system keyboard delay setting (0 to 3)
        /// and mapped to 250 to 1000 ms; for example 1 gives (1 + 1) * 250 = 500 ms, and an
        /// out-of-range value is treated as 0, giving 250 ms.
        /// </summary>
        private int Delay
        {
            get
            {
                int delay = SystemParameters.KeyboardDelay;
                if ((delay < 0) || (delay > 3))
                    delay = 0;
                return (delay + 1) * 250;
            }
        }

        /// <summary>
        /// Repeat period in milliseconds, taken from the system keyboard speed (0 to 31) and mapped
        /// linearly from 400 ms down to 33 ms using integer division; for example 20 gives (11 *
        /// 367) / 31 = 130, plus 33 = 163 ms, and an out-of-range value is treated as 31, the
        /// fastest, giving 33 ms.
        /// </summary>
        private int Interval
        {
            get
            {
                int interval = SystemParameters.KeyboardSpeed;
                if ((interval < 0) || (interval > 31))
                    interval = 31;
                return (((31 - interval) * (400 - 33)) / 31) + 33;
            }
        }

        private void StartTimer()
        {
            // StartTimer() is invoked by mouse down or space key down
            // StopTimer() is invoked by mouse up, space key up or a timer

            if (IsRepeat)
            {
                if (m_timer == null)
                {
                    // Create timer
                    m_timer = new DispatcherTimer();
                    // The timer is created and subscribed only here and only once, so each tick
                    // calls OnTimeout a single time.
                    m_timer.Tick += OnTimeout;
                }
                else if (m_timer.IsEnabled)
                {
                    // Prevent repeated space key down events
                    return;
                }

                // (Re)Start timer
                m_timer.Interval = TimeSpan.FromMilliseconds(Delay);
                // Because the interval is reset to Delay before each start, every new hold waits
                // the full delay again, even though OnTimeout shortened the interval during the
                // previous hold.
                m_timer.Start();
            }
        }

        private void StopTimer()
        {
            // Only stops the timer; the instance is kept for the next StartTimer.
            if (IsRepeat && (m_timer != null))
            {
                m_timer.Stop();
            }
        }

        private void OnTimeout(object sender, EventArgs e)
        {
            // Called each time the DispatcherTimer ticks
            TimeSpan interval = TimeSpan.FromMilliseconds(Interval);
            if (m_timer.Interval != interval)
            {
                // Use the system keyboard repeat interval on the second and subsequent ticks
                m_timer.Interval = interval;
            }

            // A tick that finds the button not pressed raises no click, but the timer keeps
            // running until a release or a capture loss stops it.
            if (IsPressed)
            {
                OnClick();
            }
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // The base call runs first so that IsPressed reflects this press before deciding
            // whether to start repeating.
            base.OnMouseLeftButtonDown(e);

            if (IsPressed)
            {
                StartTimer();
            }
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            StopTimer();
        }

        protected override void OnLostMouseCapture(System.Windows.Input.MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // Losing capture, for example to another window, ends the hold just as a release does.
            StopTimer();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Auto-repeated key-down events also reach StartTimer and are ignored there while the
            // timer is running.
            if (e.Key == Key.Space)
            {
                StartTimer();
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // The timer is stopped before the base handler processes the key release.
            if (e.Key == Key.Space)
            {
                StopTimer();
            }
            base.OnKeyUp(e);
        }
    }
}
