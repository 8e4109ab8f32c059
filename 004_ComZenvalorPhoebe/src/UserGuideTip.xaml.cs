/*
 * Shows one-off guide tooltips next to a target control, each using a named style from a freshly
 * created UserGuideTip's resources and its own placement offsets. Every entry point returns
 * quietly when the target is null or hidden, and swallows any exception raised while building the
 * tip. A click on the tip closes it, and StaysOpen false lets WPF close it on clicks elsewhere.
 * The basket variant also hooks the main window's message loop: while the hook is active, mouse
 * moves are marked handled, and the first button press closes the tip held in s_ActivateToolTip
 * and removes the hook.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;

using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// UserGuideTip.xaml 的交互逻辑
    /// </summary>
    public partial class UserGuideTip : UserControl
    {
        /// <summary>
        /// Win32 mouse message ids matched by PopupFilterMessage.
        /// </summary>
        private const int WM_MOUSEMOVE      = 0x0200;
        private const int WM_LBUTTONDOWN    = 0x0201;
        private const int WM_RBUTTONDOWN    = 0x0204;
        private const int WM_MBUTTONDOWN    = 0x0207;
        /// <summary>
        /// Only the latest basket tip; each basket call overwrites it.
        /// </summary>
        private static ToolTip s_ActivateToolTip = null;

        public UserGuideTip()
        {
            this.InitializeComponent();
        }


        public static void ShowUserGuideTip_LocalFolder(FrameworkElement targetUIControl)
        {
            if (targetUIControl == null)
                return;

            if (!targetUIControl.IsVisible)
                return;
                
            try
            {
                // This instance serves only as a source of resources. A missing style key yields a
                // null Style through the as cast.
                UserGuideTip localGuideTip = new UserGuideTip();
                ToolTip toolTip = new ToolTip();
                toolTip.Style = localGuideTip.Resources["UserGuideTipStyle_LocalFolder"] as Style;
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                // Offsets shift the tip relative to the placement edge, in device-independent
                // units.
                toolTip.HorizontalOffset = -15;
                toolTip.VerticalOffset = -8;
                toolTip.PlacementTarget = targetUIControl;
                toolTip.MouseDown += new MouseButtonEventHandler(tip_MouseDown);
                toolTip.StaysOpen = false;
                toolTip.IsOpen = true;
            }
            catch (System.Exception)
            {
                ;
            }
        }

        public static void ShowUserGuideTip_Basket(FrameworkElement targetUIControl)
        {
            if (targetUIControl == null)
                return;

            if (!targetUIControl.IsVisible)
                return;
                
            try
            {
                // If the main window has no HwndSource, hsrc is null. AddHook then throws, the
                // catch swallows it, and no tip is shown.
                HwndSource hsrc = PresentationSource.FromVisual((System.Windows.Media.Visual)Com.Zenvalor.Phoebe.GlobalManager.g_MainWindow) as HwndSource;
                hsrc.AddHook(new HwndSourceHook(PopupFilterMessage));

                UserGuideTip localGuideTip = new UserGuideTip();
                ToolTip toolTip = new ToolTip();
                toolTip.Style = localGuideTip.Resources["UserGuideTipStyle_Basket"] as Style;
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                toolTip.HorizontalOffset = -5;
                toolTip.VerticalOffset = 13;
                toolTip.PlacementTarget = targetUIControl;
                toolTip.MouseDown += new MouseButtonEventHandler(tip_MouseDown);

                // Stored so the message hook can close this tip later.
                s_ActivateToolTip = toolTip;

                toolTip.StaysOpen = false;
                toolTip.IsOpen = true;
            }
            catch (System.Exception)
            {
                ;
            }
        }

        /// <summary>
        /// Window message hook active while a basket tip may be showing. Any message not listed
        /// falls through and returns zero, left unhandled.
        /// </summary>
        private static IntPtr PopupFilterMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_MOUSEMOVE:
                    {
                        // Marking mouse moves handled stops WPF from processing them while the
                        // hook is installed.
                        handled = true;

                        break;
                    }
                case WM_LBUTTONDOWN:
                case WM_RBUTTONDOWN:
                case WM_MBUTTONDOWN:
                    {
                        if (s_ActivateToolTip != null)
                        {
                            s_ActivateToolTip.IsOpen = false;
                        }

                        HwndSource hsrc = HwndSource.FromHwnd(hwnd);
                        // A new delegate for the same static method compares equal to the one
                        // added, so this removes the installed hook. The hook is therefore
                        // one-shot.
                        hsrc.RemoveHook(new HwndSourceHook(PopupFilterMessage));

                        // The button press that dismisses the tip is consumed, not passed on to
                        // the window.
                        handled = true;

                        break;
                    }
            }

            return IntPtr.Zero;
        }

        public static void ShowUserGuideTip_Print(FrameworkElement targetUIControl)
        {
            if (targetUIControl == null)
                return;

            if (!targetUIControl.IsVisible)
                return;

            try
            {
                UserGuideTip localGuideTip = new UserGuideTip();
                ToolTip toolTip = new ToolTip();
                toolTip.Style = localGuideTip.Resources["UserGuideTipStyle_Print"] as Style;
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                // A large negative offset moves the tip well to the left of the target.
                toolTip.HorizontalOffset = -300;
                toolTip.VerticalOffset = 10;
                toolTip.PlacementTarget = targetUIControl;
                toolTip.MouseDown += new MouseButtonEventHandler(tip_MouseDown);
                toolTip.StaysOpen = false;
                toolTip.IsOpen = true;
            }
            catch (System.Exception)
            {
                ;
            }
        }

        /// <summary>
        /// The sender is the ToolTip the handler was attached to, so only the clicked tip closes.
        /// </summary>
        static void tip_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as ToolTip).IsOpen = false;
        }
    }
}
