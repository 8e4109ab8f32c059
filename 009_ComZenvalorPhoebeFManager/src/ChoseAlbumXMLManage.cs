/*
 * Reads and edits the chose-album catalogue: a root of Album elements, each holding File elements.
 * An Album has a generated guid, a name, a description, a net album id, a sync state and a locked
 * flag. A File has a path, a photo id and a sync state. LoadChoseAlbumXML must run first; until
 * then m_XmlDoc is null and most methods return empty, null, false or -1. Each method holds the
 * shared document lock for its whole body, and edits stay in memory until SaveChoseAlbumXMLFile
 * writes them.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Owner of the chose-album catalogue (ChoseAlbum.xml under the data folder): one Album
    /// element per curated album, holding File elements that point at files anywhere. Every
    /// access takes the document lock.
    /// </summary>
    public class ChoseAlbumXMLManage : CatalogueXMLManage
    {
        /// <summary>
        /// Lookups match elements by these exact names, compared case-sensitively.
        /// </summary>
        public const string sRootElement = "ChoseAlbums";
        public const string sAlbumElement = "Album";
        public const string sFileName = "ChoseAlbum.xml";

        public void LoadChoseAlbumXML(string dataPath)
        {
            // Replaces the in-memory document, so edits not yet saved are dropped.
            Load(dataPath, sFileName, sRootElement);
        }

        public void SaveChoseAlbumXMLFile()
        {
            // No other method here writes to disk, so every edit needs this call to persist.
            Save();
        }

        /// <summary>
        /// Guids come in document order, locked albums included; ChoseAlbumDataSource orders its
        /// rows by this list.
        /// </summary>
        public List<string> GetAllAlbumGuids()
        {
            List<string> guids = new List<string>();
            lock (m_Lock)
            {
                if (m_XmlDoc == null)
                {
                    return guids;
                }
                foreach (XmlNode node in m_XmlDoc.DocumentElement.ChildNodes)
                {
                    // Only Album children are read; any other child of the root is skipped.
                    if (node.Name == sAlbumElement)
                    {
                        guids.Add(XmlHelper.GetAttributeValue(node, XmlConstStringDefine.sChose_AlbumElement_GuidAttribute));
                    }
                }
            }
            return guids;
        }

        public string AddAlbum(string name, string desc)
        {
            lock (m_Lock)
            {
                if (m_XmlDoc == null)
                {
                    return string.Empty;
                }
                // The fresh guid is the album's key, and FindAlbum compares it ignoring case.
                // Names are not checked for uniqueness, so GetAlbumGuidByName returns only the
                // first of duplicates.
                string guid = Guid.NewGuid().ToString();
                XmlElement album = m_XmlDoc.CreateElement(sAlbumElement);
                album.SetAttribute(XmlConstStringDefine.sChose_AlbumElement_GuidAttribute, guid);
                album.SetAttribute(XmlConstStringDefine.sChose_AlbumElement_NameAttribute, name);
                album.SetAttribute(XmlConstStringDefine.sChose_AlbumElement_DescAttribute, desc == null ? string.Empty : desc);
                // A new album starts with net id 0, not-synced state and "0" for locked;
                // ChoseAlbumDataInfo treats only "1" as locked.
                album.SetAttribute(XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute, "0");
                album.SetAttribute(XmlConstStringDefine.sChose_AlbumElement_SynStateAttribute, ((int)SyncStatesEnum.NotSync).ToString());
                album.SetAttribute(XmlConstStringDefine.sChose_AlbumElement_IslockedAttribute, "0");
                // Appended last, so its guid is the last one GetAllAlbumGuids returns.
                m_XmlDoc.DocumentElement.AppendChild(album);
                return guid;
            }
        }

        public bool RemoveAlbum(string albumGuid)
        {
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(albumGuid);
                if (album == null)
                {
                    return false;
                }
                // Removing the Album element removes all its File children with it. An unknown
                // guid, or no document, gives false.
                album.ParentNode.RemoveChild(album);
                return true;
            }
        }

        /// <summary>
        /// Guid of the album with that name (any case), empty when none has it.
        /// </summary>
        public string GetAlbumGuidByName(string name)
        {
            lock (m_Lock)
            {
                if (m_XmlDoc == null)
                {
                    return string.Empty;
                }
                // The first Album in document order whose name matches ignoring case wins. For
                // example, "Trip" finds an album named "TRIP".
                foreach (XmlNode node in m_XmlDoc.DocumentElement.ChildNodes)
                {
                    if (node.Name == sAlbumElement
                        && string.Equals(XmlHelper.GetAttributeValue(node, XmlConstStringDefine.sChose_AlbumElement_NameAttribute), name, StringComparison.OrdinalIgnoreCase))
                    {
                        return XmlHelper.GetAttributeValue(node, XmlConstStringDefine.sChose_AlbumElement_GuidAttribute);
                    }
                }
            }
            return string.Empty;
        }

        public string GetAlbumAttribute(string albumGuid, string attribute)
        {
            lock (m_Lock)
            {
                // An unknown guid makes FindAlbum return null, and XmlHelper.GetAttributeValue
                // then decides the result.
                return XmlHelper.GetAttributeValue(FindAlbum(albumGuid), attribute);
            }
        }

        public bool SetAlbumAttribute(string albumGuid, string attribute, string value)
        {
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(albumGuid);
                if (album == null)
                {
                    return false;
                }
                // A null value is stored as an empty string, so a later read cannot tell the two
                // apart.
                album.SetAttribute(attribute, value == null ? string.Empty : value);
                return true;
            }
        }

        /// <summary>
        /// 1 added, 0 already in the album, -1 no such album.
        /// </summary>
        public int AddFile(string albumGuid, string filePath, long photoID, SyncStatesEnum synState)
        {
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(albumGuid);
                if (album == null)
                {
                    return -1;
                }
                // A path already present, in any case, returns 0 and leaves that entry's photo id
                // and sync state as they were. For example, adding "C:\A.jpg" when "c:\a.jpg" is
                // there returns 0.
                if (FindFile(album, filePath) != null)
                {
                    return 0;
                }
                XmlElement file = m_XmlDoc.CreateElement(sFileElement);
                file.SetAttribute(XmlConstStringDefine.sChose_FileElement_FullPathAttribute, filePath);
                file.SetAttribute(XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute, photoID.ToString());
                // The sync state is stored as the enum's integer value, and the photo id as a
                // decimal string.
                file.SetAttribute(XmlConstStringDefine.sChose_FileElement_SynStateAttribute, ((int)synState).ToString());
                album.AppendChild(file);
                return 1;
            }
        }

        public bool RemoveFile(string albumGuid, string filePath)
        {
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(albumGuid);
                // FindFile returns null for a null album, so an unknown album and an absent file
                // both give false.
                XmlElement file = FindFile(album, filePath);
                if (file == null)
                {
                    return false;
                }
                album.RemoveChild(file);
                return true;
            }
        }

        public string[] GetFileAttributes(string albumGuid, string attribute)
        {
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(albumGuid);
                if (album == null)
                {
                    // Null is returned for an unknown album, but an empty array for an album
                    // without files; ChoseAlbumDataInfo counts null as 0 files.
                    return null;
                }
                List<string> values = new List<string>();
                foreach (XmlNode node in album.ChildNodes)
                {
                    if (node.Name == sFileElement)
                    {
                        // One value per File element, in element order, even when that file lacks
                        // the attribute.
                        values.Add(XmlHelper.GetAttributeValue(node, attribute));
                    }
                }
                return values.ToArray();
            }
        }

        /// <summary>
        /// attribute of the first file with that path, in any album.
        /// </summary>
        public string GetFileAttributeByPath(string filePath, string attribute)
        {
            lock (m_Lock)
            {
                if (m_XmlDoc == null)
                {
                    return string.Empty;
                }
                foreach (XmlNode node in m_XmlDoc.DocumentElement.ChildNodes)
                {
                    // Non-Album children are skipped, and albums are searched in document order. A
                    // file that sits in several albums is answered from the first one.
                    XmlElement file = node.Name == sAlbumElement ? FindFile(node as XmlElement, filePath) : null;
                    if (file != null)
                    {
                        // XmlElement.GetAttribute returns an empty string when the attribute is
                        // absent.
                        return file.GetAttribute(attribute);
                    }
                }
            }
            return string.Empty;
        }

        public bool SetFileAttribute(string albumGuid, string filePath, string attribute, string value)
        {
            lock (m_Lock)
            {
                // An unknown album or an unknown path both lead to a null file, and the method
                // returns false.
                XmlElement file = FindFile(FindAlbum(albumGuid), filePath);
                if (file == null)
                {
                    return false;
                }
                file.SetAttribute(attribute, value);
                return true;
            }
        }

        /// <summary>
        /// Callers must already hold m_Lock, as every caller here does. A null or empty guid
        /// returns null without scanning.
        /// </summary>
        private XmlElement FindAlbum(string albumGuid)
        {
            if (m_XmlDoc == null || string.IsNullOrEmpty(albumGuid))
            {
                return null;
            }
            foreach (XmlNode node in m_XmlDoc.DocumentElement.ChildNodes)
            {
                if (node.Name == sAlbumElement
                    && string.Equals(XmlHelper.GetAttributeValue(node, XmlConstStringDefine.sChose_AlbumElement_GuidAttribute), albumGuid, StringComparison.OrdinalIgnoreCase))
                {
                    return (XmlElement)node;
                }
            }
            return null;
        }
    }
}
