/*
 * Keeps one user's album XML document, its file path and an object manager built over the
 * document's root, and replaces them together under one lock. LoadNetAlbum reads or creates the
 * document and rebuilds the manager on its root. Lookups go through that manager to album and
 * photo objects and return either the objects or their XML elements. The photo setters change
 * objects in memory only, so a later Save has to run WriteSort and write the file. After
 * SetXmlDocumentNull, Save does nothing.
 */
using System;
using System.IO;
using System.Xml;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Owns the loaded NetAlbum.xml of one user and its album/photo objects. The document is the
    /// stored data; the objects read and write its nodes. Every access from NetAlbumDataOperations
    /// holds SyncRoot, since transfer threads save while the UI reads.
    /// </summary>
    public class NetAlbumXMLManage
    {
        internal const string sRootElementName = "NetAlbum";
        internal const string sVersionAttribute = "version";
        // The version a new file is written with; older files are upgraded by the caller.
        internal const string sCurrentVersion = "1";

        /// <summary>
        /// Every locked member here holds this lock, and SyncRoot exposes it to callers. Monitor
        /// locks are re-entrant, so SetXmlVersion can call Save while it already holds the lock.
        /// </summary>
        private object m_Lock = new object();
        private XmlDocument m_XmlDocument = null;
        private string m_sFilePath = string.Empty;
        /// <summary>
        /// Starts as a manager over no root, so GetNetAlbumObjectManager and the lookups have an
        /// object to call before any file is loaded.
        /// </summary>
        private NetAlbumObjectManager m_ObjectManager = new NetAlbumObjectManager(null);

        internal object SyncRoot
        {
            get
            {
                return m_Lock;
            }
        }

        internal bool IsLoaded
        {
            get
            {
                return m_XmlDocument != null;
            }
        }

        public XmlNode RootNode
        {
            get
            {
                lock (m_Lock)
                {
                    if (m_XmlDocument == null)
                    {
                        return null;
                    }
                    return m_XmlDocument.DocumentElement;
                }
            }
        }

        /// <summary>
        /// Loads the file; a missing or unreadable file starts an empty document of the current version.
        /// </summary>
        public void LoadNetAlbum(string path)
        {
            lock (m_Lock)
            {
                // The path is stored so that Save writes back to the same file. It survives
                // SetXmlDocumentNull, but Save returns early while no document is loaded.
                m_sFilePath = path;
                XmlDocument doc = XmlHelper.LoadOrCreateXmlDocument(path, sRootElementName, sVersionAttribute, sCurrentVersion);
                m_XmlDocument = doc;
                // A new manager replaces the old one, so album and photo objects obtained before a
                // reload belong to the previous document.
                m_ObjectManager = new NetAlbumObjectManager(doc.DocumentElement);
            }
        }

        public void SetXmlDocumentNull()
        {
            lock (m_Lock)
            {
                m_XmlDocument = null;
                m_ObjectManager = new NetAlbumObjectManager(null);
            }
        }

        /// <summary>
        /// The version of the loaded file; a file written before versions were kept reads "0".
        /// </summary>
        internal string GetXmlVersion()
        {
            lock (m_Lock)
            {
                if (m_XmlDocument == null || m_XmlDocument.DocumentElement == null)
                {
                    return "0";
                }
                string version = m_XmlDocument.DocumentElement.GetAttribute(sVersionAttribute);
                // Example: a root with version="1" returns "1". A root without the attribute, or
                // with version="", returns "0", and so does an unloaded document.
                return string.IsNullOrEmpty(version) ? "0" : version;
            }
        }

        /// <summary>
        /// Writes the version into the loaded file and saves it.
        /// </summary>
        public void SetXmlVersion(string version)
        {
            lock (m_Lock)
            {
                if (m_XmlDocument == null || m_XmlDocument.DocumentElement == null)
                {
                    return;
                }
                m_XmlDocument.DocumentElement.SetAttribute(sVersionAttribute, version);
                Save();
            }
        }

        internal void Save()
        {
            lock (m_Lock)
            {
                // Covers the state before LoadNetAlbum and after SetXmlDocumentNull, and also a
                // load with an empty path.
                if (m_XmlDocument == null || string.IsNullOrEmpty(m_sFilePath))
                {
                    return;
                }
                // WriteSort runs under the same lock and before the write, so whatever it does to
                // the document is in the saved file.
                m_ObjectManager.WriteSort();
                // For "C:\Data\NetAlbum.xml" this gives "C:\Data", which is created if it is
                // missing. A bare file name gives an empty string, and no directory is created.
                string dir = Path.GetDirectoryName(m_sFilePath);
                if (!string.IsNullOrEmpty(dir))
                {
                    PhoebeGlobalUtil.CreateDirectory(dir);
                }
                PhoebeGlobalUtil.SaveXml_s(m_XmlDocument, m_sFilePath);
            }
        }

        /// <summary>
        /// Returned without the lock. A later LoadNetAlbum or SetXmlDocumentNull replaces the
        /// field, and a caller that kept this reference still holds the old manager.
        /// </summary>
        public NetAlbumObjectManager GetNetAlbumObjectManager()
        {
            return m_ObjectManager;
        }

        public NetAlbumObject GetNetAlbumNodeByAlbumID(long albumID)
        {
            lock (m_Lock)
            {
                return m_ObjectManager.GetNetAlbumObject(albumID);
            }
        }

        public NetPhotoObject GetPhotoNodeByAlbumIDAndPhotoID(long albumID, long photoID)
        {
            lock (m_Lock)
            {
                NetAlbumObject album = m_ObjectManager.GetNetAlbumObject(albumID);
                if (album == null)
                {
                    return null;
                }
                return album.GetNetPhotoObject(photoID);
            }
        }

        public XmlNode GetPhotoNodeByAlbumIDAndPhotoID(string albumID, string photoID)
        {
            // Converts both IDs with StringToLong and reuses the long overload, which takes the
            // lock; the element is read after that lock is released.
            NetPhotoObject photo = GetPhotoNodeByAlbumIDAndPhotoID(PhoebeGlobalUtil.StringToLong(albumID), PhoebeGlobalUtil.StringToLong(photoID));
            if (photo == null)
            {
                return null;
            }
            return photo.NetPhotoBaseDataAttribute.Element;
        }

        public XmlNode GetPhotoNodeByPhotoID(string photoID)
        {
            lock (m_Lock)
            {
                NetAlbumObject owner;
                NetPhotoObject photo = m_ObjectManager.FindPhoto(PhoebeGlobalUtil.StringToLong(photoID), out owner);
                if (photo == null)
                {
                    return null;
                }
                return photo.NetPhotoBaseDataAttribute.Element;
            }
        }

        /// <summary>
        /// Fills a photo object with everything the server and the caches know of it.
        /// </summary>
        public void SetPhotoAttribute(NetPhotoObject photo, long photoID, SyncStatesEnum synState, string desc,
            string OURL, string MURL, string SURL, string OFCache, string MFCache, string SFCache,
            double width, double height, string TURL, string QURL, long uploadTime)
        {
            if (photo == null)
            {
                return;
            }
            // Unlike ModifyPhotoAttributes, this writes the ID, the sync state (as its int) and
            // all three cache paths exactly as given, so an empty cache path here replaces the
            // stored one.
            NetPhotoBaseData data = photo.NetPhotoBaseDataAttribute;
            data.photoID = photoID;
            data.synState = (int)synState;
            data.photoOFCache = OFCache;
            data.photoMFCache = MFCache;
            data.photoSFCache = SFCache;
            // The caches are passed as null so that ModifyPhotoAttributes keeps the values just
            // set and writes only the description, URLs, size and upload time.
            ModifyPhotoAttributes(photo, desc, OURL, MURL, SURL, null, null, null, width, height, TURL, QURL, uploadTime);
        }

        /// <summary>
        /// Refreshes a photo from the server's data. Empty cache paths leave the caches already
        /// downloaded in place.
        /// </summary>
        public void ModifyPhotoAttributes(NetPhotoObject photo, string desc, string OURL, string MURL, string SURL,
            string OFCache, string MFCache, string SFCache, double width, double height, string TURL, string QURL, long uploadTime)
        {
            if (photo == null)
            {
                return;
            }
            // Takes no lock and does not save; the new values reach disk only through a later
            // Save.
            NetPhotoBaseData data = photo.NetPhotoBaseDataAttribute;
            data.photoDescription = desc;
            data.photoOFURL = OURL;
            data.photoMFURL = MURL;
            data.photoSFURL = SURL;
            // Example: an OFCache of "" or null keeps the stored original-size cache path, and
            // "D:\cache\1.jpg" replaces it. Every field set outside these three checks is
            // overwritten, even with empty values.
            if (!string.IsNullOrEmpty(OFCache))
            {
                data.photoOFCache = OFCache;
            }
            if (!string.IsNullOrEmpty(MFCache))
            {
                data.photoMFCache = MFCache;
            }
            if (!string.IsNullOrEmpty(SFCache))
            {
                data.photoSFCache = SFCache;
            }
            data.orginPhotoWidth = width;
            data.orginPhotoHeight = height;
            data.photoTFURL = TURL;
            data.photoQFURL = QURL;
            data.uploadTime = uploadTime;
        }
    }
}
