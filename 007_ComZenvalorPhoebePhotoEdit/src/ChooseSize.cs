/*
 * Event-argument types for print actions: one carries a print project, one a photo path with a
 * delete-or-terminate choice, and one a chosen photo size. The two routed variants pass their
 * RoutedEvent to the base class, which decides how the event travels. The click variant makes its
 * own PrintProjectXML instead of keeping the caller's reference.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PrintProjectClickEventArgs : EventArgs
    {
        private PrintProjectXML m_printProject = null;
        public PrintProjectClickEventArgs(PrintProjectXML printProject)
        {
            // A null project leaves PrintProject null rather than creating an empty project.
            if (printProject == null)
            {
                m_printProject = null;
                return;
            }
            // A new instance is filled through Copy, so the args never hold the caller's object
            // itself.
            m_printProject = new PrintProjectXML();
            m_printProject.Copy(printProject);
        }

        public PrintProjectXML PrintProject
        {
            get { return m_printProject; }
            set { m_printProject = value; }
        }
    }

    public class DelPrintPhotoArgs : RoutedEventArgs
    {
        private string m_Path;
        private DeletePhotoOrTerminateTask m_DeleorTermi;             

        public string FullPath
        {
            get { return m_Path; }
            set { m_Path = value; }
        }

        public DeletePhotoOrTerminateTask DeleorTermi
        {
            get { return m_DeleorTermi; }
            set { m_DeleorTermi = value; }
        }

        /// <summary>
        /// Both values are stored as given, with no check for a null or empty path.
        /// </summary>
        public DelPrintPhotoArgs(RoutedEvent routedEvent, DeletePhotoOrTerminateTask opreType, string photopath)
            : base(routedEvent)
        {
            m_DeleorTermi = opreType;
            m_Path = photopath;
        }
    }

    public class SizeEventArgs : RoutedEventArgs
    {
        private PhotoSize m_WhichSize;
        public PhotoSize WhichSize
        {
            get { return m_WhichSize; }
            set { m_WhichSize = value; } 
        }

        public SizeEventArgs(RoutedEvent routedEvent, PhotoSize photosize)
            : base(routedEvent)
        {
            m_WhichSize = photosize;
        }
    }
}
