/*
 * Setting the attached HookMessages property to true on a Window subscribes to SourceInitialized,
 * and that handler adds a hook to the window's HwndSource. The hook consumes the five custom
 * message numbers: it calls the matching static delegate or event if one is set, marks the message
 * handled and returns zero. Every other message goes to MainWindowProc, whose result and handled
 * flag are passed back to WPF. All the handlers are static, so one set serves the whole process
 * whichever window carries the property.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Com.Zenvalor.Phoebe.CustomWnd
{
    /// <summary>
    /// Receives the main window's Windows messages (set on the window in XAML with
    /// WindowChrome.HookMessages="True") and hands the program's own messages on:
    /// 11001 show the window, 11002 upload the files StartPhoebe listed, 11003 record a download
    /// made by PhoebeView, 11005 read the arguments of a second launch, 11006 disk full (wParam is
    /// the flag). Every message is passed to MainWindowProc as well.
    /// </summary>
    public static class WindowChrome
    {
        public const int WM_SHOWPHOEBE = 11001;
        public const int WM_UPLOADFILE = 11002;
        public const int WM_SAVEDOWNLOADFILEINFO = 11003;
        public const int WM_PHOEBEARGS = 11005;
        public const int WM_DISKFULLSPACE = 11006;

        public delegate void MessageDelegate();
        public delegate void DiskFullSpaceMessageDelegate(int flag);
        public delegate IntPtr WindowProcDelegate(int msg, IntPtr wParam, IntPtr lParam, out bool handled);

        /// <summary>
        /// UploadFileDelegate and PhoebeDelegate are events that take several handlers with +=. The
        /// other handlers are plain fields, so the last assignment replaces any earlier one.
        /// </summary>
        public static MessageDelegate m_ShowPhoebeDelegate = null;
        public static event MessageDelegate UploadFileDelegate;
        public static event MessageDelegate PhoebeDelegate;
        public static MessageDelegate SaveDownloadFileInfoDelegate = null;
        public static DiskFullSpaceMessageDelegate DiskFullSpaceDelegate = null;
        public static WindowProcDelegate MainWindowProc = null;

        public static readonly DependencyProperty HookMessagesProperty = DependencyProperty.RegisterAttached(
            "HookMessages", typeof(bool), typeof(WindowChrome), new PropertyMetadata(false, OnHookMessagesChanged));

        public static bool GetHookMessages(DependencyObject obj)
        {
            return (bool)obj.GetValue(HookMessagesProperty);
        }

        public static void SetHookMessages(DependencyObject obj, bool value)
        {
            obj.SetValue(HookMessagesProperty, value);
        }

        private static void OnHookMessagesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Window window = d as Window;
            // Only a Window getting the value true is hooked, and any other element ignores the
            // property.
            if (window == null || !(bool)e.NewValue)
            {
                return;
            }
            // A hook needs the window handle, which exists only from SourceInitialized on; the
            // handler therefore waits for that event instead of hooking here.
            window.SourceInitialized += new EventHandler(Window_SourceInitialized);
        }

        private static void Window_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource source = PresentationSource.FromVisual(sender as Window) as HwndSource;
            if (source != null)
            {
                source.AddHook(new HwndSourceHook(WndProc));
            }
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Each custom case sets handled even when nobody is subscribed, so these numbers never
            // reach MainWindowProc or the default window procedure.
            switch (msg)
            {
                case WM_SHOWPHOEBE:
                    if (m_ShowPhoebeDelegate != null)
                    {
                        m_ShowPhoebeDelegate();
                    }
                    handled = true;
                    return IntPtr.Zero;
                case WM_UPLOADFILE:
                    if (UploadFileDelegate != null)
                    {
                        UploadFileDelegate();
                    }
                    handled = true;
                    return IntPtr.Zero;
                case WM_SAVEDOWNLOADFILEINFO:
                    if (SaveDownloadFileInfoDelegate != null)
                    {
                        SaveDownloadFileInfoDelegate();
                    }
                    handled = true;
                    return IntPtr.Zero;
                case WM_PHOEBEARGS:
                    if (PhoebeDelegate != null)
                    {
                        PhoebeDelegate();
                    }
                    handled = true;
                    return IntPtr.Zero;
                case WM_DISKFULLSPACE:
                    if (DiskFullSpaceDelegate != null)
                    {
                        // wParam carries the flag; on a 64-bit process ToInt32 throws
                        // OverflowException if the value does not fit in 32 bits.
                        DiskFullSpaceDelegate(wParam.ToInt32());
                    }
                    handled = true;
                    return IntPtr.Zero;
                default:
                    break;
            }
            // With no MainWindowProc, zero is returned and handled is left as WPF passed it in.
            if (MainWindowProc != null)
            {
                bool bHandled;
                IntPtr ret = MainWindowProc(msg, wParam, lParam, out bHandled);
                handled = bHandled;
                return ret;
            }
            return IntPtr.Zero;
        }
    }
}
