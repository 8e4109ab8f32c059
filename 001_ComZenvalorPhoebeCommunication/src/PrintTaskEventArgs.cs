/*
 * Event arguments that carry one PrintTask, set in the constructor and replaceable later through
 * the Task property.
 */
using System;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class PrintTaskEventArgs : EventArgs
    {
        public PrintTaskEventArgs(PrintTask task)
        {
            m_Task = task;
        }

        private PrintTask m_Task;

        public PrintTask Task
        {
            get { return m_Task; }
            set { m_Task = value; }
        }
    }
}
