/*
 * Plays a 0.1-second grow-and-fade-in or shrink-and-fade-out on one FrameworkElement by animating
 * its Width, Height and Opacity between zero and the size stored by Init. The owner constructs it
 * with the element, calls Init with the full size, then calls ShowWindowAnimation or
 * HideWindowAnimation. Each direction keeps one Storyboard, created on first use, and rebuilds
 * that storyboard's three child animations on every call. When the opacity child completes, the
 * matching delegate field is invoked if it is set. Animations are targeted by the element's Name,
 * so the element needs a Name that can be resolved from itself when Begin runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Com.Zenvalor.Phoebe
{
    #region NEAnimation

    /// <summary>
    /// NEAnimation class
    /// </summary>
    public class NEAnimation
    {
        /// <summary>
        /// animation StoryboardTime
        /// </summary>
        private const double m_StoryboardTime = 0.1;

        /// <summary>
        /// animation element
        /// </summary>
        private FrameworkElement m_UIAnimationObject = null;

        /// <summary>
        /// UI Size
        /// </summary>
        public Size m_szWnd;

        /// <summary>
        /// Callbacks run when the show or hide opacity animation completes. A null field means no
        /// callback.
        /// </summary>
        public ShowWindowAnimationCompletedDelegate m_ShowWindowAnimationCompletedDelegate = null;
        public HideWindowAnimationCompletedDelegate m_HideWindowAnimationCompletedDelegate = null;

        /// <summary>
        /// show window animation StoryBoard
        /// </summary>
        private Storyboard m_ShowStoryBoard = null;

        /// <summary>
        /// hide window animation StoryBoard
        /// </summary>
        private Storyboard m_HideStoryBoard = null;

#region APIs

        /// <summary>
        /// The element is stored as given. Its Name is read on every animation call.
        /// </summary>
        public NEAnimation(FrameworkElement element)
        {
            this.m_UIAnimationObject = element;
        }

        /// <summary>
        /// Must run before either animation. Otherwise m_szWnd stays 0x0, and width and height
        /// animate from 0 to 0.
        /// </summary>
        public void Init(double width, double height)
        {
            this.m_szWnd.Width = width;
            this.m_szWnd.Height = height;
        }

        public void ShowWindowAnimation()
        {
            // Created lazily and then reused, so StopShowWindowAnimation can stop the same
            // storyboard that was begun.
            if (this.m_ShowStoryBoard == null)
                m_ShowStoryBoard = new Storyboard();


            var duration = new Duration(TimeSpan.FromSeconds(m_StoryboardTime));

            var widthAnimation = new DoubleAnimation();
            var heightAnimation = new DoubleAnimation();
            var opacityAnimation = new DoubleAnimation();

            // Grows from nothing to the Init size; for example, 400x300 goes 0x0 to 400x300 while
            // opacity goes 0 to 1.
            widthAnimation.From = 0;
            widthAnimation.To = this.m_szWnd.Width;
            heightAnimation.From = 0;
            heightAnimation.To = this.m_szWnd.Height;
            opacityAnimation.From = 0;
            opacityAnimation.To = 1;

            widthAnimation.Duration = duration;
            heightAnimation.Duration = duration;
            opacityAnimation.Duration = duration;
            m_ShowStoryBoard.Duration = duration;

            // Only the opacity animation signals completion. All three share one duration, so they
            // end together. Fresh animation objects are made on each call, so handlers do not pile
            // up.
            opacityAnimation.Completed += ShowWindowAnimation_Completed;

            // Clearing drops the previous call's three animations; without it, repeated calls
            // would stack conflicting children.
            if (m_ShowStoryBoard.Children.Count > 0)
                m_ShowStoryBoard.Children.Clear();
            m_ShowStoryBoard.Children.Add(widthAnimation);
            m_ShowStoryBoard.Children.Add(heightAnimation);
            m_ShowStoryBoard.Children.Add(opacityAnimation);

            Storyboard.SetTargetName(widthAnimation, this.m_UIAnimationObject.Name);
            Storyboard.SetTargetName(heightAnimation, this.m_UIAnimationObject.Name);
            Storyboard.SetTargetName(opacityAnimation, this.m_UIAnimationObject.Name);

            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath("Width"));
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath("Height"));
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));

            // isControllable is true, which Storyboard.Stop(element) needs in order to act on this
            // storyboard later.
            m_ShowStoryBoard.Begin(this.m_UIAnimationObject, true);
        }

        /// <summary>
        /// Stops only the show storyboard, and discards any exception Stop throws.
        /// </summary>
        public void StopShowWindowAnimation()
        {
            try
            {
                if (this.m_ShowStoryBoard != null)
                    this.m_ShowStoryBoard.Stop(this.m_UIAnimationObject);
            }
            catch (Exception)
            {
                ;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace the callback dispatch.
        /// </summary>
        protected virtual void ShowWindowAnimation_Completed(object sender, EventArgs e)
        {
            if (this.m_ShowWindowAnimationCompletedDelegate != null)
                this.m_ShowWindowAnimationCompletedDelegate();
        }

        /// <summary>
        /// hide window with animation
        /// </summary>
        public void HideWindowAnimation()
        {
            // Mirror of ShowWindowAnimation with From and To swapped and its own storyboard.
            if (this.m_HideStoryBoard ==null)
                m_HideStoryBoard = new Storyboard();


            var duration = new Duration(TimeSpan.FromSeconds(m_StoryboardTime));

            var widthAnimation = new DoubleAnimation();
            var heightAnimation = new DoubleAnimation();
            var opacityAnimation = new DoubleAnimation();


            // Shrinks from the Init size to zero; for example, 400x300 goes to 0x0 while opacity
            // goes 1 to 0.
            widthAnimation.To = 0;
            widthAnimation.From = this.m_szWnd.Width;
            heightAnimation.To = 0;
            heightAnimation.From = this.m_szWnd.Height;
            opacityAnimation.To = 0;
            opacityAnimation.From = 1;


            widthAnimation.Duration = duration;
            heightAnimation.Duration = duration;
            opacityAnimation.Duration = duration;
            m_HideStoryBoard.Duration = duration;

            opacityAnimation.Completed += HideWindowAnimation_Completed;

            if (m_HideStoryBoard.Children.Count > 0)
                m_HideStoryBoard.Children.Clear();
            m_HideStoryBoard.Children.Add(widthAnimation);
            m_HideStoryBoard.Children.Add(heightAnimation);
            m_HideStoryBoard.Children.Add(opacityAnimation);

            Storyboard.SetTargetName(widthAnimation, this.m_UIAnimationObject.Name);
            Storyboard.SetTargetName(heightAnimation, this.m_UIAnimationObject.Name);
            Storyboard.SetTargetName(opacityAnimation, this.m_UIAnimationObject.Name);

            Storyboard.SetTargetProperty(widthAnimation, new PropertyPath("Width"));
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath("Height"));
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
            
            // Controllable like the show storyboard, and targets resolve from the element as
            // there.
            m_HideStoryBoard.Begin(this.m_UIAnimationObject, true);
        }

        protected virtual void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            // Collapsed removes the element from layout, not just from view.
            this.m_UIAnimationObject.Visibility = Visibility.Collapsed;
        }

        protected virtual void HideWindowAnimation_Completed(object sender, EventArgs e)
        {
            // Fires once the hide opacity animation completes; the owner can close or hide its
            // window here.
            if (this.m_HideWindowAnimationCompletedDelegate != null)
                m_HideWindowAnimationCompletedDelegate();
        }

#endregion //APIs

    }

    #endregion //NEAnimation
}
