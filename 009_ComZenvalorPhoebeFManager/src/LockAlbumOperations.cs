/*
 * Tracks which albums are hidden behind the album password: local folders from the local-folder
 * catalogue and chose albums from the chose-album catalogue. Locking or unlocking writes an
 * Islocked flag of "1" or "0" into the matching catalogue and saves it. RefreshAll then rebuilds
 * the album data sources, and LockedAlbumDataList reconciles its observable rows with the flags.
 * The catalogues hold the state, and the list is rebuilt from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// One locked (password-hidden) album: a local folder guid or a chose-album guid.
    /// </summary>
    public class LockedAlbumData
    {
        private string m_sID;
        private string m_sName;
        private AlbumType m_AlbumType;

        /// <summary>
        /// Fixed at construction; Name is taken when the row is built and is not updated later.
        /// </summary>
        public LockedAlbumData(string id, string name, AlbumType albumType)
        {
            m_sID = id;
            m_sName = name;
            m_AlbumType = albumType;
        }

        public string ID
        {
            get { return m_sID; }
        }

        public string Name
        {
            get { return m_sName; }
        }

        public AlbumType AlbumType
        {
            get { return m_AlbumType; }
        }
    }

    /// <summary>
    /// The locked albums (DataContext of the locked-album section).
    /// </summary>
    public class LockedAlbumDataList
    {
        private ObservableCollection<LockedAlbumData> m_Data = new ObservableCollection<LockedAlbumData>();
        private Dispatcher m_Dispatcher;

        public LockedAlbumDataList()
        {
            // Captures the creating thread's dispatcher, so the list belongs to the thread that
            // builds it; later collection updates are sent to that dispatcher.
            m_Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public ObservableCollection<LockedAlbumData> Data
        {
            get { return m_Data; }
        }

        /// <summary>
        /// Brings the list in line with the locked flags of both catalogues.
        /// </summary>
        public void RefreshFromCatalogue()
        {
            // Catalogue reads happen on the calling thread; only the collection changes go through
            // the dispatcher.
            List<LockedAlbumData> items = new List<LockedAlbumData>();
            LocalFolderXMLManage localXml = FManagerDatas.m_LocalFolderXMLManage;
            foreach (string guid in localXml.GetAllFolderGuids())
            {
                if (localXml.GetFolderNodeAttributeValueByGuid(guid, XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute) == "1")
                {
                    string path = localXml.GetFolderNodeAttributeValueByGuid(guid, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
                    // Local rows take their display name from the folder's full path, while chose
                    // albums use their stored name. Local folders are listed before chose albums.
                    items.Add(new LockedAlbumData(guid, PhoebeGlobalUtil.GetFolderName(path), AlbumType.Local));
                }
            }
            ChoseAlbumXMLManage choseXml = FManagerDatas.m_ChoseAlbumXMLManage;
            foreach (string guid in choseXml.GetAllAlbumGuids())
            {
                if (choseXml.GetAlbumAttribute(guid, XmlConstStringDefine.sChose_AlbumElement_IslockedAttribute) == "1")
                {
                    items.Add(new LockedAlbumData(guid, choseXml.GetAlbumAttribute(guid, XmlConstStringDefine.sChose_AlbumElement_NameAttribute), AlbumType.ChoseAlbum));
                }
            }
            OwnerThread.Run(m_Dispatcher, delegate
            {
                // Listed rows keep their place and a newly locked album joins at the end, where
                // the lock handlers select it
                List<string> ids = new List<string>();
                foreach (LockedAlbumData item in items)
                {
                    ids.Add(item.ID);
                }
                List<string> listed = new List<string>();
                // Walks backwards so RemoveAt does not shift indices still to be visited. With
                // rows [A, B, C] and locked albums [B, D], C and A are removed, B is kept and D is
                // added, giving [B, D].
                for (int i = m_Data.Count - 1; i >= 0; i--)
                {
                    if (ids.Contains(m_Data[i].ID))
                    {
                        listed.Add(m_Data[i].ID);
                    }
                    else
                    {
                        m_Data.RemoveAt(i);
                    }
                }
                foreach (LockedAlbumData item in items)
                {
                    if (!listed.Contains(item.ID))
                    {
                        // A kept row keeps its old LockedAlbumData object, so a renamed album
                        // shows its old name until it leaves the list and joins it again.
                        m_Data.Add(item);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Locking albums behind the album password. The password is kept, as the caller gives it
    /// (already encrypted), in the local-folder catalogue; an empty one means none is set.
    /// </summary>
    public static class LockAlbumOperations
    {
        public static string GetAlbumPassword()
        {
            return FManagerDatas.m_LocalFolderXMLManage.GetRootAttribute(XmlConstStringDefine.sAlbumPasswordAttribute);
        }

        public static void SetAlbumPassword(string password)
        {
            // The password is saved straight away rather than left for a later save.
            FManagerDatas.m_LocalFolderXMLManage.SetRootAttribute(XmlConstStringDefine.sAlbumPasswordAttribute, password);
            FManagerDatas.m_LocalFolderXMLManage.SaveLocalFolderXMLFile();
        }

        /// <summary>
        /// Hides a local folder or chose album: it leaves its list and joins the locked list.
        /// </summary>
        public static void LockAlbum(string id, AlbumType albumType)
        {
            SetLocked(id, albumType, true);
        }

        public static void UnlockAlbum(LockedAlbumData albumData)
        {
            if (albumData == null)
            {
                return;
            }
            SetLocked(albumData.ID, albumData.AlbumType, false);
        }

        public static void UnlockAllAlbum()
        {
            LockedAlbumDataList list = FManagerDatas.s_LockedAlbumDataList;
            if (list == null)
            {
                return;
            }
            // Flags are cleared one by one, each saving its catalogue, and the views are rebuilt
            // only once at the end rather than after every album.
            foreach (LockedAlbumData item in list.Data.ToArrayCopy())
            {
                SetLockedFlag(item.ID, item.AlbumType, false);
            }
            RefreshAll();
        }

        /// <summary>
        /// Drops entries of removed albums from the locked list.
        /// </summary>
        internal static void RemoveLockedData(List<string> ids)
        {
            LockedAlbumDataList list = FManagerDatas.s_LockedAlbumDataList;
            if (list == null)
            {
                return;
            }
            // One matching id is enough: the whole list is rebuilt from the catalogues and the
            // loop stops.
            foreach (LockedAlbumData item in list.Data.ToArrayCopy())
            {
                if (ids.Contains(item.ID))
                {
                    list.RefreshFromCatalogue();
                    return;
                }
            }
        }

        private static void SetLocked(string id, AlbumType albumType, bool bLocked)
        {
            // Views refresh only when the flag was written, so an unknown id changes nothing.
            if (SetLockedFlag(id, albumType, bLocked))
            {
                RefreshAll();
            }
        }

        private static bool SetLockedFlag(string id, AlbumType albumType, bool bLocked)
        {
            string value = bLocked ? "1" : "0";
            bool bDone;
            // Any type other than ChoseAlbum is treated as a local folder guid.
            if (albumType == AlbumType.ChoseAlbum)
            {
                bDone = FManagerDatas.m_ChoseAlbumXMLManage.SetAlbumAttribute(id, XmlConstStringDefine.sChose_AlbumElement_IslockedAttribute, value);
                if (bDone)
                {
                    FManagerDatas.m_ChoseAlbumXMLManage.SaveChoseAlbumXMLFile();
                }
            }
            else
            {
                bDone = FManagerDatas.m_LocalFolderXMLManage.SetFolderNodeAttributeValueByGuid(id, XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute, value);
                if (bDone)
                {
                    FManagerDatas.m_LocalFolderXMLManage.SaveLocalFolderXMLFile();
                }
            }
            return bDone;
        }

        private static void RefreshAll()
        {
            LocalFolderDataOperations.RefreshDataSources();
            ChoseAlbumDataOperations.RefreshDataSource();
            // The locked list may not exist yet; then only the album data sources refresh.
            if (FManagerDatas.s_LockedAlbumDataList != null)
            {
                FManagerDatas.s_LockedAlbumDataList.RefreshFromCatalogue();
            }
        }
    }
}
