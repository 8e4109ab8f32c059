/*
 * Brings local-folder and per-user net album XML data up to version 1 on a background thread and
 * reports progress through events. PrepareCheckXmlVersion must run first: it reads the current
 * versions, sets the work flags, records each outdated NetAlbum.xml path with its old version, and
 * adds those albums' root child counts into Total. Start then runs CheckXmlVersion through a
 * BackgroundWorker, and completion logs any error and raises Complete. The net album XML manager
 * in FManagerDatas holds one loaded document at a time, so each album is loaded, updated and
 * stamped before the next one. Total is set through GlobalManager.g_XmlUpdateProgressMananger
 * rather than through this.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Com.Zenvalor.Phoebe.FManager;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Windows;

namespace Com.Zenvalor.Phoebe
{
    public class XmlUpdateProgressMananger : IProgressOperation
    {
        #region Public Property

        private int _total;
        /// <summary>
        /// Each assignment raises ProgressTotalChanged, including every += made while scanning
        /// albums.
        /// </summary>
        public int Total
        {
            get
            {
                return _total;
            }
            private set
            {
                _total = value;
                OnProgressTotalChanged(EventArgs.Empty);
            }
        }
        private int _current;
        /// <summary>
        /// Each assignment, including Current++, raises ProgressChanged synchronously on the thread
        /// doing the assignment, which can be the worker thread.
        /// </summary>
        public int Current
        {
            get
            {
                return _current;
            }
            set
            {
                _current = value;
                OnProgressChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region Interface

        // constructor
        public XmlUpdateProgressMananger()
        {
            this._total = 0;
            this._current = 0;
        }

        // do specific operations
        public void Start()
        {
            // create thread and its work
            BackgroundWorker worker = new BackgroundWorker();
            // DoWork runs on a thread-pool thread. RunWorkerCompleted runs on the synchronization
            // context captured by RunWorkerAsync, which is the UI thread when Start is called from
            // it.
            worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);

            // run thread
            worker.RunWorkerAsync();
        }

        // operations for thread

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            CheckXmlVersion();
        }

        public void CancelAsync()
        {
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in CheckXmlVersion arrives here as e.Error. It is logged, and
            // Complete is still raised, so listeners learn the run ended either way.
            if (e.Error != null)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][XmlUpdate]: " + e.Error.Message, true);
            }
            OnComplete(EventArgs.Empty);
        }

        protected virtual void OnComplete(EventArgs e)
        {
            if (this.Complete != null)
            {
                this.Complete(this, e);
            }
        }

        // events
        protected virtual void OnProgressChanged(EventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
            }
        }

        protected virtual void OnProgressTotalChanged(EventArgs e)
        {
            if (ProgressTotalChanged != null)
            {
                ProgressTotalChanged(this, e);
            }
        }

        public event EventHandler ProgressChanged;

        public event EventHandler ProgressTotalChanged;

        public event EventHandler Complete;

        #endregion

        /// <summary>
        /// Set by PrepareCheckXmlVersion and read by CheckXmlVersion to decide which kinds of data
        /// to update.
        /// </summary>
        private bool m_bCheckLocalFolderXmlData = false;
        private bool m_bCheckNetAlbumXmlData = false;
        //  key: file path, value: album version
        public Dictionary<string, double> m_NetAlbumDirectoryString = new Dictionary<string, double>();
        /// <summary>
        /// Version read during preparation and later passed as the old version of the local-folder
        /// update.
        /// </summary>
        double dLocalFolderXmlVersion = 0;
        IAlbumVersionUpdate m_AlbumVersionUpdate = null;

        public bool PrepareCheckXmlVersion()
        {
            bool ret = false;
            dLocalFolderXmlVersion = PhoebeGlobalUtil.StringToDouble(LocalFolderDataOperations.GetXmlVersion());
            // get the sum
            GlobalManager.g_XmlUpdateProgressMananger.Total = 0;
            // Any version below 1 counts as outdated, e.g. 0.5 sets the local flag and makes the
            // method return true.
            if (dLocalFolderXmlVersion < 1) // version should update
            {
                m_bCheckLocalFolderXmlData = true;
                ret = true;
            }

            // clear data
            m_NetAlbumDirectoryString.Clear();

            // Each subdirectory of the app-data Users folder is treated as one user's folder
            // holding a NetAlbum.xml.
            string strNetAlbumXMLDirPath = PhoebeGlobalUtil.GetStandardDirPath(PhoebeGlobalUtil.GetAppDataPath()) + "\\Users";
            if (Directory.Exists(strNetAlbumXMLDirPath))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(strNetAlbumXMLDirPath);

                DirectoryInfo[] curDirArray = dirInfo.GetDirectories();
                if (curDirArray.Length > 0)
                {
                    string strNetAlbumXMLPath = "";
                    foreach (DirectoryInfo curDir in curDirArray)
                    {
                        // Points net album operations at this user's folder and loads its XML
                        // before its version is read, so each version comes from the matching
                        // album.
                        NetAlbumDataOperations.SetNetAlbumXMLSavePath(curDir.FullName);
                        strNetAlbumXMLPath = curDir.FullName + "\\NetAlbum.xml";
                        FManagerDatas.m_NetAlbumXMLManage.LoadNetAlbum(strNetAlbumXMLPath);
                        double dCurfVersion = PhoebeGlobalUtil.StringToDouble(NetAlbumDataOperations.GetXmlVersion());
                        if (dCurfVersion < 1) // version lower
                        {
                            // Total grows by the root child count of each outdated album, e.g.
                            // albums with 3 and 5 children give Total 8.
                            GlobalManager.g_XmlUpdateProgressMananger.Total += FManagerDatas.m_NetAlbumXMLManage.RootNode.ChildNodes.Count;
                            // Keys are unique because each subdirectory contributes only one path,
                            // and the map is cleared at the start of each preparation.
                            m_NetAlbumDirectoryString.Add(strNetAlbumXMLPath, dCurfVersion);
                            m_bCheckNetAlbumXmlData = true;
                            ret = true;
                        }
                    }
                }
            }

            // Releases the shared loaded document so the last scanned album does not stay loaded.
            FManagerDatas.m_NetAlbumXMLManage.SetXmlDocumentNull();
            return ret;
        }

        /// <summary>
        /// Acts only on the flags and paths left by PrepareCheckXmlVersion. With nothing flagged it
        /// returns without touching any XML.
        /// </summary>
        public void CheckXmlVersion()
        {
            // update local folder xml
            if (m_bCheckLocalFolderXmlData)
            {
                m_AlbumVersionUpdate = new LocalFolderVersionUpdate();
                m_AlbumVersionUpdate.UpdateAlbumXml(dLocalFolderXmlVersion, 1);
                // set
                m_AlbumVersionUpdate.SetAlbumVerion(1);
            }

            // update net album xml
            if (m_bCheckNetAlbumXmlData)
            {
                m_AlbumVersionUpdate = new NetAlbumVersionUpdate();
                foreach (KeyValuePair<string, double> kvp in m_NetAlbumDirectoryString)
                {
                    // Reloads each recorded album into the shared manager, because SetAlbumVerion
                    // writes to whichever document is loaded there.
                    FManagerDatas.m_NetAlbumXMLManage.LoadNetAlbum(kvp.Key);
                    m_AlbumVersionUpdate.UpdateAlbumXml(kvp.Value, 1);
                    // set
                    m_AlbumVersionUpdate.SetAlbumVerion(1);
                }
                FManagerDatas.m_NetAlbumXMLManage.SetXmlDocumentNull();
            }
        }
    }



    /// <summary>
    /// Net album variant: stamps the new version into the net album document currently loaded in
    /// FManagerDatas.
    /// </summary>
    public class NetAlbumVersionUpdate : IAlbumVersionUpdate
    {
        public NetAlbumVersionUpdate()
        {
        }

        public void UpdateAlbumXml(double oldVerion, double newVersion)
        {
        }

        public void SetAlbumVerion(double newVersion)
        {
            FManagerDatas.m_NetAlbumXMLManage.SetXmlVersion(newVersion.ToString());
        }
    }

    /// <summary>
    /// Advances Current once per unit of Total with a 500 ms pause each time, e.g. Total 8 gives 8
    /// ProgressChanged events over about 4 seconds.
    /// </summary>
    public class ChoseAlbumVersionUpdate : IAlbumVersionUpdate
    {
        public ChoseAlbumVersionUpdate()
        {
        }

        public void UpdateAlbumXml(double oldVerion, double newVersion)
        {
            for (int i = 0; i < GlobalManager.g_XmlUpdateProgressMananger.Total; ++i)
            {
                GlobalManager.g_XmlUpdateProgressMananger.Current++;
                System.Threading.Thread.Sleep(500);
            }
        }

        public void SetAlbumVerion(double newVersion)
        {
        }
    }

    /// <summary>
    /// Local-folder variant: stamps the new version into the local folder XML manager's document.
    /// </summary>
    public class LocalFolderVersionUpdate : IAlbumVersionUpdate
    {
        public LocalFolderVersionUpdate()
        {
        }

        public void UpdateAlbumXml(double oldVerion, double newVersion)
        {
        }

        public void SetAlbumVerion(double newVersion)
        {
            FManagerDatas.m_LocalFolderXMLManage.SetXmlVersion(newVersion.ToString());
        }
    }
}
