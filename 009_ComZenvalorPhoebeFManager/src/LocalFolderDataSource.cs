/*
 * Turns the local-folder catalogue in FManagerDatas.m_LocalFolderXMLManage into bindable objects:
 * LocalFolderDataInfo rows for the flat list kept by LocalFolderDataSource, a LocalTreeViewData
 * tree of root and sub folders, and an ImportFolderProgress status object. Rows and nodes read
 * their attributes by folder GUID, so the catalogue must be loaded before they are built or
 * refreshed. Each RefreshFromCatalogue reads the catalogue on the calling thread, then hands the
 * collection edits to OwnerThread.Run with the Dispatcher captured when the list or node was
 * constructed. Locked folders are left out of both the list and the tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// One catalogued local folder as a row of the folder list.
    /// </summary>
    public class LocalFolderDataInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// The catalogue key of this row; every attribute Refresh reads is looked up by it, and it
        /// never changes after construction.
        /// </summary>
        private string m_sGuid;
        private string m_sFullPath = string.Empty;
        private int m_iFilesCount = 0;
        /// <summary>
        /// Stays NotSync (2) until Refresh runs, and Refresh falls back to it when the attribute is
        /// empty.
        /// </summary>
        private int m_iSynState = (int)SyncStatesEnum.NotSync;
        private long m_lAlbumID = 0;
        private bool m_bIsLocked = false;
        private bool m_bIsSelected = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public LocalFolderDataInfo(string folderGuid)
        {
            m_sGuid = folderGuid;
            // Reads the catalogue at once, so a row built for a GUID the catalogue lacks gets
            // whatever the lookups return for it; no handler can be attached yet, so this change
            // event reaches nobody.
            Refresh();
        }

        public string GuidFolderData
        {
            get { return m_sGuid; }
        }

        public string FolderFullPath
        {
            get { return m_sFullPath; }
        }

        /// <summary>
        /// The folder's own name, shown in the list.
        /// </summary>
        public string FolderShortPathProperty
        {
            get { return PhoebeGlobalUtil.GetFolderName(m_sFullPath); }
        }

        public int FilesCountProperty
        {
            get { return m_iFilesCount; }
        }

        public int SynStateProperty
        {
            get { return m_iSynState; }
        }

        /// <summary>
        /// True while the folder is bound to no net album.
        /// </summary>
        public bool IsNotSyn
        {
            // Depends only on the album ID, not on the sync state: an ID of 0 or below means
            // unbound.
            get { return m_lAlbumID <= 0; }
        }

        public bool IsLocked
        {
            get { return m_bIsLocked; }
        }

        /// <summary>
        /// The row's selection in the list (bound to its ListBoxItem).
        /// </summary>
        public bool IsSelected
        {
            get { return m_bIsSelected; }
            set
            {
                // The setter raises IsSelected even when the value is unchanged.
                m_bIsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Reads the row again from the catalogue.
        /// </summary>
        public void Refresh()
        {
            LocalFolderXMLManage xml = FManagerDatas.m_LocalFolderXMLManage;
            m_sFullPath = xml.GetFolderNodeAttributeValueByGuid(m_sGuid, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
            m_lAlbumID = PhoebeGlobalUtil.StringToLong(xml.GetFolderNodeAttributeValueByGuid(m_sGuid, XmlConstStringDefine.sLocal_FolderElement_AlbumIDAttribute));
            string synState = xml.GetFolderNodeAttributeValueByGuid(m_sGuid, XmlConstStringDefine.sLocal_FolderElement_SynStateAttribute);
            // An empty attribute gives NotSync; otherwise the stored number is used as is, so "0"
            // gives SYNC_STATE_SYNCED and "3" SYNC_STATE_SYNCING_LOCAL_TO_NET.
            m_iSynState = string.IsNullOrEmpty(synState) ? (int)SyncStatesEnum.NotSync : (int)PhoebeGlobalUtil.StringToLong(synState);
            // Only the exact string "1" marks a lock; a missing attribute or any other value reads
            // as unlocked.
            m_bIsLocked = xml.GetFolderNodeAttributeValueByGuid(m_sGuid, XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute) == "1";
            m_iFilesCount = xml.GetFileCount(m_sGuid);
            // An empty property name tells WPF bindings that every property of the row may have
            // changed, so one event covers all the fields set above.
            OnPropertyChanged(string.Empty);
        }

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler to a local first keeps a subscriber removed between the null
            // test and the call from causing a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// The folder list on the left (DataContext of the folder ListBox): every unlocked folder
    /// that is a root or holds files, in catalogue order. m_LocalFolderDataCollectionChanged is
    /// called after each change.
    /// </summary>
    public class LocalFolderDataSource
    {
        private ObservableCollection<LocalFolderDataInfo> m_Collection = new ObservableCollection<LocalFolderDataInfo>();
        /// <summary>
        /// The Dispatcher of the thread that built the list, which Dispatcher.CurrentDispatcher
        /// creates if that thread had none; RefreshFromCatalogue passes it to OwnerThread.Run.
        /// </summary>
        private Dispatcher m_Dispatcher;

        /// <summary>
        /// Invoked at the end of each RefreshFromCatalogue, whether or not any row changed.
        /// </summary>
        public GlobalDelegateWithNoArgs m_LocalFolderDataCollectionChanged = null;

        public LocalFolderDataSource()
        {
            m_Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public ObservableCollection<LocalFolderDataInfo> LocalFolderDataCollection
        {
            get { return m_Collection; }
        }

        public LocalFolderDataInfo GetFolderDataInfo(string folderGuid)
        {
            // A null or empty GUID returns null without scanning.
            if (string.IsNullOrEmpty(folderGuid))
            {
                return null;
            }
            foreach (LocalFolderDataInfo info in m_Collection.ToArrayCopy())
            {
                // GUIDs match ignoring case, so "ABC" finds a row stored as "abc".
                if (string.Equals(info.GuidFolderData, folderGuid, StringComparison.OrdinalIgnoreCase))
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects the row of folderGuid in the list; false when there is no such row.
        /// </summary>
        public bool SelectedFolderListBoxItem(string folderGuid)
        {
            LocalFolderDataInfo info = GetFolderDataInfo(folderGuid);
            if (info == null)
            {
                return false;
            }
            // Only the found row is set; other rows keep their IsSelected values here.
            info.IsSelected = true;
            return true;
        }

        /// <summary>
        /// Brings the rows in line with the catalogue: rows are added, refreshed or dropped, so
        /// existing row objects (and their selection) survive.
        /// </summary>
        public void RefreshFromCatalogue()
        {
            LocalFolderXMLManage xml = FManagerDatas.m_LocalFolderXMLManage;
            // wanted holds the GUIDs to show, in catalogue order; it is built on the calling
            // thread and only read inside the dispatcher job.
            List<string> wanted = new List<string>();
            List<string> roots = new List<string>();
            string[] rootDirs = xml.GetRootDirs();
            if (rootDirs != null)
            {
                roots.AddRange(rootDirs);
            }
            foreach (string guid in xml.GetAllFolderGuids())
            {
                bool bLocked = xml.GetFolderNodeAttributeValueByGuid(guid, XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute) == "1";
                // A root folder is kept even with no files, while a sub folder needs at least one
                // file; a locked folder is dropped either way.
                if (!bLocked && (roots.Contains(guid) || xml.GetFileCount(guid) > 0))
                {
                    wanted.Add(guid);
                }
            }
            OwnerThread.Run(m_Dispatcher, delegate
            {
                // Walking backwards keeps the indexes of rows not yet visited valid as rows are
                // removed.
                for (int i = m_Collection.Count - 1; i >= 0; i--)
                {
                    if (!wanted.Contains(m_Collection[i].GuidFolderData))
                    {
                        m_Collection.RemoveAt(i);
                    }
                }
                // After the removals only wanted rows remain, so placing wanted[i] at index i in
                // turn yields catalogue order: rows [B, A] with wanted [A, C, B] become [A, B]
                // after moving A to 0, then [A, C, B] after inserting C at 1, and B is already at
                // 2.
                for (int i = 0; i < wanted.Count; i++)
                {
                    LocalFolderDataInfo info = GetFolderDataInfo(wanted[i]);
                    if (info == null)
                    {
                        info = new LocalFolderDataInfo(wanted[i]);
                        // Math.Min keeps the insertion index within the list should it be shorter
                        // than i.
                        m_Collection.Insert(Math.Min(i, m_Collection.Count), info);
                    }
                    else
                    {
                        info.Refresh();
                        int index = m_Collection.IndexOf(info);
                        // The bound check keeps Move from getting a target past the end.
                        if (index != i && i < m_Collection.Count)
                        {
                            m_Collection.Move(index, i);
                        }
                    }
                }
            });
            // Taken into a local and called on the calling thread once OwnerThread.Run has been
            // called.
            GlobalDelegateWithNoArgs changed = m_LocalFolderDataCollectionChanged;
            if (changed != null)
            {
                changed();
            }
        }
    }

    /// <summary>
    /// A node of the local folder tree; the tree's DataContext is a node without a folder whose
    /// Children are the root folders.
    /// </summary>
    public class LocalTreeViewData : INotifyPropertyChanged
    {
        /// <summary>
        /// The node last chosen in the tree.
        /// </summary>
        public static LocalTreeViewData s_SelectedItem = null;

        private string m_sFolderGuid = string.Empty;
        private string m_sFolderPath = string.Empty;
        private bool m_bIsSelected = false;
        private bool m_bIsChoosed = false;
        private bool m_bIsExpanded = false;
        private bool m_bIsLocked = false;
        private bool m_bIsSurveil = false;
        private long m_lAlbumID = 0;
        private int m_iSynState = (int)SyncStatesEnum.NotSync;
        private ObservableCollection<LocalTreeViewData> m_Children = new ObservableCollection<LocalTreeViewData>();
        private Dispatcher m_Dispatcher;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Builds the invisible root: with no GUID, ReadNode is not called and RefreshFromCatalogue
        /// fills Children from the root folders.
        /// </summary>
        public LocalTreeViewData()
        {
            m_Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public LocalTreeViewData(string folderGuid)
            : this()
        {
            m_sFolderGuid = folderGuid;
            // Reads the node's own attributes; its Children stay empty until RefreshFromCatalogue
            // runs on it.
            ReadNode();
        }

        public ObservableCollection<LocalTreeViewData> Children
        {
            get { return m_Children; }
        }

        public string FolderGuid
        {
            get { return m_sFolderGuid; }
        }

        public string FolderPath
        {
            get { return m_sFolderPath; }
        }

        public string FolderName
        {
            get { return PhoebeGlobalUtil.GetFolderName(m_sFolderPath); }
        }

        public bool IsSelected
        {
            get { return m_bIsSelected; }
            set
            {
                m_bIsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsChoosed
        {
            get { return m_bIsChoosed; }
            set
            {
                m_bIsChoosed = value;
                OnPropertyChanged("IsChoosed");
            }
        }

        public bool IsExpanded
        {
            get { return m_bIsExpanded; }
            set
            {
                m_bIsExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsLocked
        {
            get { return m_bIsLocked; }
        }

        public bool IsSurveil
        {
            get { return m_bIsSurveil; }
        }

        public bool IsNotSyn
        {
            get { return m_lAlbumID <= 0; }
        }

        public int SynState
        {
            get { return m_iSynState; }
        }

        /// <summary>
        /// Finds the node of folderGuid below this one, sets its IsSelected to bSelect and opens
        /// its parents; false when there is no such node.
        /// </summary>
        public bool SelectSubItemsByGuid(string folderGuid, bool bSelect)
        {
            // Searches depth first and stops at the first match. On the way back each ancestor
            // below this node gets IsExpanded true, even when bSelect is false; s_SelectedItem,
            // shared by all trees, changes only on a select, so deselecting leaves it pointing at
            // the old node.
            foreach (LocalTreeViewData child in m_Children.ToArrayCopy())
            {
                if (string.Equals(child.FolderGuid, folderGuid, StringComparison.OrdinalIgnoreCase))
                {
                    child.IsSelected = bSelect;
                    if (bSelect)
                    {
                        s_SelectedItem = child;
                    }
                    return true;
                }
                if (child.SelectSubItemsByGuid(folderGuid, bSelect))
                {
                    child.IsExpanded = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the children from the catalogue (root node: the root folders). Locked folders
        /// and their sub folders are left out.
        /// </summary>
        public void RefreshFromCatalogue()
        {
            LocalFolderXMLManage xml = FManagerDatas.m_LocalFolderXMLManage;
            // The root node has no GUID and so no attributes of its own to read.
            if (!string.IsNullOrEmpty(m_sFolderGuid))
            {
                ReadNode();
            }
            string[] guids = string.IsNullOrEmpty(m_sFolderGuid) ? xml.GetRootDirs() : xml.GetSubDirs(m_sFolderGuid);
            List<LocalTreeViewData> nodes = new List<LocalTreeViewData>();
            if (guids != null)
            {
                foreach (string guid in guids)
                {
                    // Skipping a locked folder also skips its whole subtree, since only kept nodes
                    // are refreshed recursively.
                    if (xml.GetFolderNodeAttributeValueByGuid(guid, XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute) == "1")
                    {
                        continue;
                    }
                    // Reusing the existing child object keeps its IsExpanded and IsSelected state
                    // across refreshes; a new node has already read its attributes in its
                    // constructor and reads them again below.
                    LocalTreeViewData node = FindChild(guid);
                    if (node == null)
                    {
                        node = new LocalTreeViewData(guid);
                    }
                    // Each child refreshes its own subtree, with its own OwnerThread.Run call,
                    // before this node's Children are replaced.
                    node.RefreshFromCatalogue();
                    nodes.Add(node);
                }
            }
            OwnerThread.Run(m_Dispatcher, delegate
            {
                // Children are cleared and refilled in full on every refresh, so the view sees a
                // reset followed by one add per node even when nothing changed.
                m_Children.Clear();
                foreach (LocalTreeViewData node in nodes)
                {
                    m_Children.Add(node);
                }
            });
        }

        private LocalTreeViewData FindChild(string folderGuid)
        {
            foreach (LocalTreeViewData child in m_Children.ToArrayCopy())
            {
                // Unlike GetFolderDataInfo, this compares GUIDs exactly, case included.
                if (child.FolderGuid == folderGuid)
                {
                    return child;
                }
            }
            return null;
        }

        private void ReadNode()
        {
            LocalFolderXMLManage xml = FManagerDatas.m_LocalFolderXMLManage;
            m_sFolderPath = xml.GetFolderNodeAttributeValueByGuid(m_sFolderGuid, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
            m_bIsLocked = xml.GetFolderNodeAttributeValueByGuid(m_sFolderGuid, XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute) == "1";
            m_bIsSurveil = xml.GetIsSurveilByGuid(m_sFolderGuid);
            m_lAlbumID = PhoebeGlobalUtil.StringToLong(xml.GetFolderNodeAttributeValueByGuid(m_sFolderGuid, XmlConstStringDefine.sLocal_FolderElement_AlbumIDAttribute));
            string synState = xml.GetFolderNodeAttributeValueByGuid(m_sFolderGuid, XmlConstStringDefine.sLocal_FolderElement_SynStateAttribute);
            // Same rule as LocalFolderDataInfo.Refresh: an empty sync-state attribute gives
            // NotSync.
            m_iSynState = string.IsNullOrEmpty(synState) ? (int)SyncStatesEnum.NotSync : (int)PhoebeGlobalUtil.StringToLong(synState);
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
    /// What the folder import is doing now, for the progress control.
    /// </summary>
    public class ImportFolderProgress : INotifyPropertyChanged
    {
        private ImportFileOpTypeEnum m_ImportOp = ImportFileOpTypeEnum.ImportFile_SEARCH;
        private string m_sFolder = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public ImportFileOpTypeEnum ImportOp
        {
            get { return m_ImportOp; }
            // Raises ImportOp even when the value is unchanged.
            set
            {
                m_ImportOp = value;
                OnPropertyChanged("ImportOp");
            }
        }

        /// <summary>
        /// The folder being searched or removed.
        /// </summary>
        public string ImprotFolderProperty
        {
            get { return m_sFolder; }
            set
            {
                m_sFolder = value;
                // The name passed must match the property name ImprotFolderProperty exactly, or
                // bindings to it get no update.
                OnPropertyChanged("ImprotFolderProperty");
            }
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
}
