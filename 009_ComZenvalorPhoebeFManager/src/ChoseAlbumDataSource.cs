using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// One curated album as a row of the chose-album list.
    /// </summary>
    public class ChoseAlbumDataInfo : INotifyPropertyChanged
    {
        private string m_sGuid;
        private string m_sName = string.Empty;
        private int m_iFilesCount = 0;
        private bool m_bIsLocked = false;
        private bool m_bIsNew = false;
        private bool m_bEditable = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public ChoseAlbumDataInfo(string albumGuid)
        {
            m_sGuid = albumGuid;
            Refresh();
        }

        public string ChoseAlbumGuid
        {
            get { return m_sGuid; }
        }

        public string ChoseAlbumNameProperty
        {
            get { return m_sName; }
            set
            {
                m_sName = value;
                OnPropertyChanged("ChoseAlbumNameProperty");
            }
        }

        public int FilesCountProperty
        {
            get { return m_iFilesCount; }
        }

        public bool IsLocked
        {
            get { return m_bIsLocked; }
        }

        /// <summary>
        /// Set on a just-made album, whose name is edited first.
        /// </summary>
        public bool IsNew
        {
            get { return m_bIsNew; }
            set
            {
                m_bIsNew = value;
                OnPropertyChanged("IsNew");
            }
        }

        /// <summary>
        /// True while the name is being edited in the list.
        /// </summary>
        public bool Editable
        {
            get { return m_bEditable; }
            set
            {
                m_bEditable = value;
                OnPropertyChanged("Editable");
            }
        }

        public void Refresh()
        {
            ChoseAlbumXMLManage xml = FManagerDatas.m_ChoseAlbumXMLManage;
            m_sName = xml.GetAlbumAttribute(m_sGuid, XmlConstStringDefine.sChose_AlbumElement_NameAttribute);
            m_bIsLocked = xml.GetAlbumAttribute(m_sGuid, XmlConstStringDefine.sChose_AlbumElement_IslockedAttribute) == "1";
            string[] files = xml.GetFileAttributes(m_sGuid, XmlConstStringDefine.sChose_FileElement_FullPathAttribute);
            m_iFilesCount = files == null ? 0 : files.Length;
            OnPropertyChanged(string.Empty);
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// The curated albums of the chose-album list, in catalogue order; locked ones included
    /// (callers skip them by IsLocked, the list's item style hides them).
    /// </summary>
    public class ChoseAlbumDataSource : ObservableCollection<ChoseAlbumDataInfo>
    {
        private Dispatcher m_Dispatcher;

        /// <summary>
        /// Made with the catalogues on the start-up thread, but bound by the window: its rows
        /// belong to the UI thread.
        /// </summary>
        public ChoseAlbumDataSource()
        {
            m_Dispatcher = OwnerThread.UIDispatcher();
        }

        public ChoseAlbumDataInfo FindeChoseAlbumDataInfo(string albumGuid)
        {
            if (string.IsNullOrEmpty(albumGuid))
            {
                return null;
            }
            foreach (ChoseAlbumDataInfo info in this.ToArrayCopy())
            {
                if (string.Equals(info.ChoseAlbumGuid, albumGuid, StringComparison.OrdinalIgnoreCase))
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Brings the rows in line with the catalogue, keeping existing row objects.
        /// </summary>
        public void RefreshFromCatalogue()
        {
            System.Collections.Generic.List<string> guids = FManagerDatas.m_ChoseAlbumXMLManage.GetAllAlbumGuids();
            // Not waited for: at start the UI thread waits for the thread that loads the catalogues
            OwnerThread.Post(m_Dispatcher, delegate
            {
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (!guids.Contains(this[i].ChoseAlbumGuid))
                    {
                        RemoveAt(i);
                    }
                }
                for (int i = 0; i < guids.Count; i++)
                {
                    ChoseAlbumDataInfo info = FindeChoseAlbumDataInfo(guids[i]);
                    if (info == null)
                    {
                        Insert(Math.Min(i, Count), new ChoseAlbumDataInfo(guids[i]));
                    }
                    else
                    {
                        info.Refresh();
                    }
                }
            });
        }
    }
}
