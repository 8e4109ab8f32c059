/*
 * Shows an upgrade operation's progress as a percentage bar and hands control back to the main
 * window when it finishes. The constructor subscribes to the operation's events and Loaded starts
 * the operation. Each progress event posts a bar update to the UI thread. Complete unsubscribes,
 * closes the window with its animation, clears the global reference and calls AfterCheckXmlData.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Shows the progress of the album data upgrade; when it completes, the window closes and the
    /// main window goes on with AfterCheckXmlData.
    /// </summary>
    public partial class XmlVersionUpdateProgressWindow : AnimationWindow
    {
        private IProgressOperation m_Operation;

        public XmlVersionUpdateProgressWindow(IProgressOperation operation)
        {
            InitializeComponent();
            m_Operation = operation;
            m_Operation.ProgressChanged += new EventHandler(Operation_ProgressChanged);
            // A change of Total reuses the progress handler, because the percentage depends on
            // both Current and Total.
            m_Operation.ProgressTotalChanged += new EventHandler(Operation_ProgressChanged);
            m_Operation.Complete += new EventHandler(Operation_Complete);
        }

        private void XmlVersionUpdateProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Starting in Loaded rather than in the constructor means no progress event can arrive
            // before the bar exists.
            m_Operation.Start();
        }

        private void Operation_ProgressChanged(object sender, EventArgs e)
        {
            // BeginInvoke lets the operation raise its events from any thread, since the bar is
            // only touched on the dispatcher's thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
            {
                // With a Total of 0 the bar keeps its value instead of dividing by zero.
                if (m_Operation.Total > 0)
                {
                    // For example, Current 3 and Total 12 give 3.0 / 12 * 100 = 25. Without the
                    // cast to double, integer division would round the result to 0.
                    UpdateProgressBar.Value = (double)m_Operation.Current / m_Operation.Total * 100;
                }
            }));
        }

        private void Operation_Complete(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
            {
                // A new EventHandler for the same method and target equals the one added, so these
                // lines remove the constructor's subscriptions.
                m_Operation.ProgressChanged -= new EventHandler(Operation_ProgressChanged);
                m_Operation.ProgressTotalChanged -= new EventHandler(Operation_ProgressChanged);
                m_Operation.Complete -= new EventHandler(Operation_Complete);
                IsOKButtonProperty = true;
                HideWindowAnimation();
                GlobalManager.g_XmlVersionUpdateProgressWindow = null;
                // The global is cleared first, so AfterCheckXmlData runs with no upgrade window
                // registered.
                GlobalManager.g_MainWindow.AfterCheckXmlData();
            }));
        }
    }
}
