/*
 * Keeps the catalogue of imported local folders as one XML document in which Folder elements nest
 * to mirror the folder tree. Each Folder holds its File elements ahead of its sub Folder elements.
 * Public methods take m_Lock and reach folders through FindFolder, which searches the whole tree
 * by guid, so a nested folder is addressed without knowing its parent. Edits stay in memory until
 * SaveLocalFolderXMLFile writes them. Before a document is loaded, most queries return null, an
 * empty string, an empty list or false.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Owner of the local-folder catalogue (LocalFolder.xml under the data folder). Root
    /// children are the imported root folders; a Folder element holds its File elements and its
    /// sub Folder elements. Every access takes the document lock, since the import, scan,
    /// transfer and UI threads all come here.
    /// </summary>
    public class LocalFolderXMLManage : CatalogueXMLManage
    {
        /// <summary>
        /// Passed to Load as the root element name.
        /// </summary>
        public const string sRootElement = "LocalFolders";
        public const string sFolderElement = "Folder";
        public const string sFileName = "LocalFolder.xml";

        /// <summary>
        /// Most methods treat a null m_XmlDoc as an empty catalogue, so calls made before this one
        /// find nothing.
        /// </summary>
        public void LoadLocalFolderXML(string dataPath)
        {
            Load(dataPath, sFileName, sRootElement);
        }

        public void SaveLocalFolderXMLFile()
        {
            Save();
        }

        public string GetXmlVersion()
        {
            return GetRootAttribute(XmlConstStringDefine.sVersionAttribute);
        }

        public void SetXmlVersion(string version)
        {
            SetRootAttribute(XmlConstStringDefine.sVersionAttribute, version);
        }

        #region folders

        /// <summary>
        /// Guids of the root folders.
        /// </summary>
        public string[] GetRootDirs()
        {
            // The lock covers the walk over the root's children, so a concurrent AddFolderNode or
            // RemoveFolderNode cannot change the list part-way through.
            lock (m_Lock)
            {
                if (m_XmlDoc == null)
                {
                    return null;
                }
                // Only direct children of the root count; nested folders are reached through
                // GetSubDirs.
                return ChildFolderGuids(m_XmlDoc.DocumentElement);
            }
        }

        /// <summary>
        /// Guids of the direct sub folders of a folder; null when the folder is unknown.
        /// </summary>
        public string[] GetSubDirs(string folderGuid)
        {
            lock (m_Lock)
            {
                XmlElement folder = FindFolder(folderGuid);
                // An unknown or empty guid gives null, while a known folder without sub folders
                // gives an empty array, so callers can tell the two apart.
                if (folder == null)
                {
                    return null;
                }
                return ChildFolderGuids(folder);
            }
        }

        /// <summary>
        /// Guids of every folder, parents before their children.
        /// </summary>
        public List<string> GetAllFolderGuids()
        {
            List<string> guids = new List<string>();
            lock (m_Lock)
            {
                if (m_XmlDoc == null)
                {
                    return guids;
                }
                // GetElementsByTagName walks descendants in document order, so a parent's guid
                // always comes before its sub folders' guids. A folder without a guid attribute
                // adds an empty string.
                foreach (XmlElement folder in m_XmlDoc.DocumentElement.GetElementsByTagName(sFolderElement))
                {
                    guids.Add(folder.GetAttribute(XmlConstStringDefine.sLocal_FolderElement_GuidAttribute));
                }
            }
            return guids;
        }

        public string GetFolderNodeAttributeValueByGuid(string folderGuid, string attribute)
        {
            lock (m_Lock)
            {
                // FindFolder may return null here, and then XmlHelper.GetAttributeValue decides
                // the result for an unknown folder.
                return XmlHelper.GetAttributeValue(FindFolder(folderGuid), attribute);
            }
        }

        public bool SetFolderNodeAttributeValueByGuid(string folderGuid, string attribute, string value)
        {
            lock (m_Lock)
            {
                XmlElement folder = FindFolder(folderGuid);
                if (folder == null)
                {
                    return false;
                }
                // The change is made in memory only; the caller saves.
                XmlHelper.SetAttributeValue(folder, attribute, value);
                return true;
            }
        }

        public bool GetIsSurveilByGuid(string folderGuid)
        {
            // Only the exact string "1", which is what AddFolderNode writes for isSurveil, counts
            // as surveilled.
            return GetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_IsSurveilAttribute) == "1";
        }

        /// <summary>
        /// Folder paths compare without case and without a trailing separator.
        /// </summary>
        public string GetFolderGuidByFullPath(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return string.Empty;
            }
            // Both sides are normalized, so "D:\Pics\" and "d:\pics" match under
            // OrdinalIgnoreCase.
            string wanted = NormalizeFolderPath(fullPath);
            lock (m_Lock)
            {
                if (m_XmlDoc == null)
                {
                    return string.Empty;
                }
                // This is a linear scan over every folder in tree order; if two folders share a
                // path, the first one wins.
                foreach (XmlElement folder in m_XmlDoc.DocumentElement.GetElementsByTagName(sFolderElement))
                {
                    string path = folder.GetAttribute(XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
                    if (string.Equals(NormalizeFolderPath(path), wanted, StringComparison.OrdinalIgnoreCase))
                    {
                        return folder.GetAttribute(XmlConstStringDefine.sLocal_FolderElement_GuidAttribute);
                    }
                }
            }
            // An empty string, not null, signals no match, the same as for an empty path or no
            // document.
            return string.Empty;
        }

        /// <summary>
        /// Adds a folder under parentGuid (empty: as a root) and returns its new guid.
        /// </summary>
        public string AddFolderNode(string parentGuid, string fullPath, string desc, bool isSurveil, long albumID, SyncStatesEnum synState)
        {
            lock (m_Lock)
            {
                if (m_XmlDoc == null)
                {
                    return string.Empty;
                }
                // An empty parentGuid attaches the folder to the document root, which makes it a
                // root folder. A non-empty but unknown guid returns empty without adding anything.
                XmlElement parent = string.IsNullOrEmpty(parentGuid) ? m_XmlDoc.DocumentElement : FindFolder(parentGuid);
                if (parent == null)
                {
                    return string.Empty;
                }
                // Each call makes a fresh guid, so adding the same path twice yields two folders.
                string guid = Guid.NewGuid().ToString();
                XmlElement folder = m_XmlDoc.CreateElement(sFolderElement);
                folder.SetAttribute(XmlConstStringDefine.sLocal_FolderElement_GuidAttribute, guid);
                // The path is stored normalized so that GetFolderGuidByFullPath's comparison
                // matches it.
                folder.SetAttribute(XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute, NormalizeFolderPath(fullPath));
                folder.SetAttribute(XmlConstStringDefine.sLocal_FolderElement_DescAttribute, desc == null ? string.Empty : desc);
                folder.SetAttribute(XmlConstStringDefine.sLocal_FolderElement_AlbumIDAttribute, albumID.ToString());
                // The sync state is stored as its integer value; an enum member with value 2
                // becomes "2".
                folder.SetAttribute(XmlConstStringDefine.sLocal_FolderElement_SynStateAttribute, ((int)synState).ToString());
                folder.SetAttribute(XmlConstStringDefine.sLocal_FolderElement_IsSurveilAttribute, isSurveil ? "1" : "0");
                // New folders start unlocked; LockAlbumOperations changes this flag.
                folder.SetAttribute(XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute, "0");
                // AppendChild places the folder after all the parent's existing files and folders.
                parent.AppendChild(folder);
                return guid;
            }
        }

        /// <summary>
        /// Removes a folder. With bRecursive its sub folders go too; without, they move up to the
        /// folder's parent. Returns the guids removed.
        /// </summary>
        public List<string> RemoveFolderNode(string folderGuid, bool bRecursive)
        {
            List<string> removed = new List<string>();
            lock (m_Lock)
            {
                XmlElement folder = FindFolder(folderGuid);
                if (folder == null)
                {
                    return removed;
                }
                // Captured before removal; for a root folder this is the document element.
                XmlNode parent = folder.ParentNode;
                if (bRecursive)
                {
                    // GetElementsByTagName on the folder covers every descendant at any depth, but
                    // not the folder itself. These descendants, listed in tree order, leave with
                    // the folder when it is removed below.
                    foreach (XmlElement sub in folder.GetElementsByTagName(sFolderElement))
                    {
                        removed.Add(sub.GetAttribute(XmlConstStringDefine.sLocal_FolderElement_GuidAttribute));
                    }
                }
                else
                {
                    // Direct sub folders are gathered into a list first, because moving nodes out
                    // of the live ChildNodes list while enumerating it would skip entries.
                    List<XmlElement> subs = new List<XmlElement>();
                    foreach (XmlNode child in folder.ChildNodes)
                    {
                        if (child is XmlElement && child.Name == sFolderElement)
                        {
                            subs.Add((XmlElement)child);
                        }
                    }
                    foreach (XmlElement sub in subs)
                    {
                        // Each sub folder lands just before the folder being removed, so the sub
                        // folders keep their relative order and take its place. The folder's own
                        // File elements are not moved and are removed with it.
                        parent.InsertBefore(sub, folder);
                    }
                }
                // Inserting at 0 puts the removed folder first. Removing A with children B and C
                // returns [A, B, C] when recursive and [A] when not.
                removed.Insert(0, folderGuid);
                parent.RemoveChild(folder);
            }
            return removed;
        }

        #endregion

        #region files

        /// <summary>
        /// 1 added, 0 already listed, -1 no such folder.
        /// </summary>
        public int AddFileNode(string folderGuid, string filePath, long photoID, SyncStatesEnum synState)
        {
            lock (m_Lock)
            {
                XmlElement folder = FindFolder(folderGuid);
                if (folder == null)
                {
                    return -1;
                }
                // The duplicate check runs FindFile on filePath within this folder only, so the
                // same path may still appear in another folder.
                if (FindFile(folder, filePath) != null)
                {
                    return 0;
                }
                XmlElement file = m_XmlDoc.CreateElement(sFileElement);
                file.SetAttribute(XmlConstStringDefine.sLocal_FileElement_FullPathAttribute, filePath);
                file.SetAttribute(XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute, photoID.ToString());
                file.SetAttribute(XmlConstStringDefine.sLocal_FileElement_SynStateAttribute, ((int)synState).ToString());
                // The file goes before the first sub Folder so that files stay ahead of sub
                // folders. With no sub folder, firstFolder stays null and InsertBefore with a null
                // reference appends at the end.
                XmlNode firstFolder = null;
                foreach (XmlNode child in folder.ChildNodes)
                {
                    if (child.Name == sFolderElement)
                    {
                        firstFolder = child;
                        break;
                    }
                }
                folder.InsertBefore(file, firstFolder);
                return 1;
            }
        }

        public bool RemoveFileNode(string folderGuid, string filePath)
        {
            lock (m_Lock)
            {
                XmlElement folder = FindFolder(folderGuid);
                XmlElement file = FindFile(folder, filePath);
                if (file == null)
                {
                    return false;
                }
                // Nothing is saved here; the caller decides when to write the catalogue.
                folder.RemoveChild(file);
                return true;
            }
        }

        public int GetFileCount(string folderGuid)
        {
            lock (m_Lock)
            {
                XmlElement folder = FindFolder(folderGuid);
                if (folder == null)
                {
                    return 0;
                }
                int count = 0;
                // Only direct File children count, so files of sub folders are excluded. An
                // unknown folder gives 0, the same as an empty one.
                foreach (XmlNode child in folder.ChildNodes)
                {
                    if (child.Name == sFileElement)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// One attribute of every file of a folder, in catalogue order; null for an unknown folder.
        /// </summary>
        public string[] GetArraysFileAttributeValuesByFolderGuid(string folderGuid, string attribute)
        {
            lock (m_Lock)
            {
                XmlElement folder = FindFolder(folderGuid);
                if (folder == null)
                {
                    return null;
                }
                List<string> values = new List<string>();
                // Values follow child order, which is insertion order because AddFileNode places
                // each file after the existing files.
                foreach (XmlNode child in folder.ChildNodes)
                {
                    if (child.Name == sFileElement)
                    {
                        values.Add(XmlHelper.GetAttributeValue(child, attribute));
                    }
                }
                return values.ToArray();
            }
        }

        public string GetFileAttribute(string folderGuid, string filePath, string attribute)
        {
            lock (m_Lock)
            {
                return XmlHelper.GetAttributeValue(FindFile(FindFolder(folderGuid), filePath), attribute);
            }
        }

        /// <summary>
        /// Value of keyAttribute's match: the first file of the folder whose keyAttribute is
        /// keyValue gives its attribute.
        /// </summary>
        public string GetFileAttributeByKey(string folderGuid, string keyAttribute, string keyValue, string attribute)
        {
            lock (m_Lock)
            {
                XmlElement folder = FindFolder(folderGuid);
                if (folder == null)
                {
                    return string.Empty;
                }
                foreach (XmlNode child in folder.ChildNodes)
                {
                    // This comparison is ordinal and case-sensitive, unlike the folder guid and
                    // path lookups. An unknown folder or no match gives an empty string.
                    if (child.Name == sFileElement && XmlHelper.GetAttributeValue(child, keyAttribute) == keyValue)
                    {
                        return XmlHelper.GetAttributeValue(child, attribute);
                    }
                }
                return string.Empty;
            }
        }

        public bool SetFileAttribute(string folderGuid, string filePath, string attribute, string value)
        {
            lock (m_Lock)
            {
                XmlElement file = FindFile(FindFolder(folderGuid), filePath);
                if (file == null)
                {
                    return false;
                }
                // The attribute is set in memory; false only when FindFile finds no such file.
                file.SetAttribute(attribute, value);
                return true;
            }
        }

        /// <summary>
        /// Sets one attribute on every file of the folder.
        /// </summary>
        public void SetAllFileAttribute(string folderGuid, string attribute, string value)
        {
            lock (m_Lock)
            {
                XmlElement folder = FindFolder(folderGuid);
                if (folder == null)
                {
                    return;
                }
                // Only this folder's direct files change; files in its sub folders are left as
                // they are.
                foreach (XmlNode child in folder.ChildNodes)
                {
                    if (child.Name == sFileElement)
                    {
                        ((XmlElement)child).SetAttribute(attribute, value);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Strips trailing '\' and '/' for both storage and comparison. "C:\Photos\\" becomes
        /// "C:\Photos". "C:\" trims to "C:", which ends in ':', so the original "C:\" is returned.
        /// A path made only of separators, such as "\", is also returned unchanged.
        /// </summary>
        public static string NormalizeFolderPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            string trimmed = path.TrimEnd('\\', '/');
            // A drive root keeps its separator.
            if (trimmed.Length == 0 || trimmed.EndsWith(":"))
            {
                return path;
            }
            return trimmed;
        }

        /// <summary>
        /// The caller holds m_Lock. This returns direct children only, in document order.
        /// </summary>
        private string[] ChildFolderGuids(XmlElement parent)
        {
            List<string> guids = new List<string>();
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.Name == sFolderElement)
                {
                    guids.Add(XmlHelper.GetAttributeValue(child, XmlConstStringDefine.sLocal_FolderElement_GuidAttribute));
                }
            }
            return guids.ToArray();
        }

        /// <summary>
        /// The caller must hold m_Lock. It searches the whole tree rather than just the root
        /// folders, compares guids ignoring case, and returns the first match in tree order.
        /// </summary>
        private XmlElement FindFolder(string folderGuid)
        {
            if (m_XmlDoc == null || string.IsNullOrEmpty(folderGuid))
            {
                return null;
            }
            foreach (XmlElement folder in m_XmlDoc.DocumentElement.GetElementsByTagName(sFolderElement))
            {
                if (string.Equals(folder.GetAttribute(XmlConstStringDefine.sLocal_FolderElement_GuidAttribute), folderGuid, StringComparison.OrdinalIgnoreCase))
                {
                    return folder;
                }
            }
            return null;
        }
    }
}
