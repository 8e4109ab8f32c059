using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Bound collections are changed on the thread that made them (the UI thread for the ones
    /// XAML creates). A source made on a thread that has ended, e.g. the start-up thread, is
    /// changed on the application's thread, or in place when there is no application.
    /// </summary>
    internal static class OwnerThread
    {
        public static void Run(Dispatcher dispatcher, Action action)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return;
            }
            if (!dispatcher.Thread.IsAlive || dispatcher.HasShutdownStarted)
            {
                Dispatcher appDispatcher = UIDispatcher();
                if (appDispatcher.CheckAccess() || !appDispatcher.Thread.IsAlive)
                {
                    action();
                    return;
                }
                dispatcher = appDispatcher;
            }
            dispatcher.Invoke(DispatcherPriority.Normal, action);
        }

        /// <summary>
        /// As Run, without waiting for the owner thread (which may itself be waiting for the caller).
        /// </summary>
        public static void Post(Dispatcher dispatcher, Action action)
        {
            if (dispatcher == null || dispatcher.CheckAccess() || !dispatcher.Thread.IsAlive || dispatcher.HasShutdownStarted)
            {
                Run(dispatcher, action);
                return;
            }
            dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        /// <summary>
        /// The program's UI thread, or this thread where there is no WPF application (e.g. under Mono).
        /// </summary>
        public static Dispatcher UIDispatcher()
        {
            Dispatcher appDispatcher = null;
            try
            {
                appDispatcher = GetApplicationDispatcher();
            }
            catch (Exception)
            {
                // No WPF application here (e.g. under Mono).
            }
            return appDispatcher != null ? appDispatcher : Dispatcher.CurrentDispatcher;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher GetApplicationDispatcher()
        {
            System.Windows.Application app = System.Windows.Application.Current;
            return app == null ? null : app.Dispatcher;
        }
    }
}
