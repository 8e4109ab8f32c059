/*
 * Wraps a loaded NetAlbum.xml so albums and photos can be read and edited as objects. The manager
 * takes the root element and builds one album object for each "album" child, keyed by album ID.
 * Each album object builds one photo object for each "photo" child, keyed by photo ID. Every
 * property reads or writes an attribute of its XML element directly, so the DOM is the only store
 * for those values. The album and photo orders are different: they are parsed from "sort"
 * attributes into in-memory lists, and are written back only when WriteSort is called. New photos
 * are created on a shared loose document and are imported into the album's document when they are
 * added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Reads and writes the attributes of one node of NetAlbum.xml. The node is the stored data,
    /// so what is set here is what SaveNetAlbumXML writes.
    /// </summary>
    public class NetNodeData
    {
        /// <summary>
        /// The element whose attributes back every property. When it is null, reads return
        /// string.Empty and writes do nothing.
        /// </summary>
        protected XmlElement m_Element;

        internal NetNodeData(XmlElement element)
        {
            m_Element = element;
        }

        /// <summary>
        /// AddNetPhotoObject sets this to the imported copy of a loose element. Later property
        /// writes then reach the node that is actually in the album's document.
        /// </summary>
        internal XmlElement Element
        {
            get
            {
                return m_Element;
            }
            set
            {
                m_Element = value;
            }
        }

        public string GetAttribute(string name)
        {
            // A missing attribute and a null element both give string.Empty, so callers cannot
            // tell an absent attribute from an empty one.
            if (m_Element == null || !m_Element.HasAttribute(name))
            {
                return string.Empty;
            }
            return m_Element.GetAttribute(name);
        }

        public void SetAttribute(string name, string value)
        {
            if (m_Element != null)
            {
                // A null value is stored as an empty string. After a set on a non-null element,
                // the attribute is always present.
                m_Element.SetAttribute(name, value == null ? string.Empty : value);
            }
        }

        /// <summary>
        /// The numeric getters pass the raw attribute text to the PhoebeGlobalUtil conversion. An
        /// absent attribute is passed as string.Empty.
        /// </summary>
        protected long GetLong(string name)
        {
            return PhoebeGlobalUtil.StringToLong(GetAttribute(name));
        }

        protected int GetInt(string name)
        {
            return PhoebeGlobalUtil.StringToInt(GetAttribute(name));
        }

        protected double GetDouble(string name)
        {
            return PhoebeGlobalUtil.StringToDouble(GetAttribute(name));
        }

        /// <summary>
        /// Every numeric setter in the derived classes comes through here as a double. The
        /// invariant culture keeps "." as the decimal separator on any machine locale, so 1.5 is
        /// written as "1.5", and an integer such as 12345 is written as "12345".
        /// </summary>
        protected void SetNumber(string name, double value)
        {
            SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Attributes of one album of NetAlbum.xml.
    /// </summary>
    public class NetAlbumBaseData : NetNodeData
    {
        internal const string sAuthAttribute = "auth";
        internal const string sCountAttribute = "count";
        internal const string sCoverURLAttribute = "coverURL";
        internal const string sCreateTimeAttribute = "createTime";
        internal const string sUpdateTimeAttribute = "updateTime";
        internal const string sLastUploadTimeAttribute = "lastUploadTime";
        internal const string sSeqTypeAttribute = "seqType";
        internal const string sSynStateAttribute = "synState";
        /// <summary>
        /// These names are used as written, not taken from XmlConstStringDefine. The "sort" name is
        /// also used on the root element, for the album order.
        /// </summary>
        internal const string sSortAttribute = "sort";

        internal NetAlbumBaseData(XmlElement element)
            : base(element)
        {
        }

        /// <summary>
        /// The manager keys the album by this value as it was read at load or at creation. Setting
        /// it later does not move the dictionary entry.
        /// </summary>
        public long albumID
        {
            get { return GetLong(XmlConstStringDefine.sNet_AlbumElement_AlbumIDAttribute); }
            set { SetNumber(XmlConstStringDefine.sNet_AlbumElement_AlbumIDAttribute, value); }
        }

        public string albumName
        {
            get { return GetAttribute(XmlConstStringDefine.sNet_AlbumElement_NameAttribute); }
            set { SetAttribute(XmlConstStringDefine.sNet_AlbumElement_NameAttribute, value); }
        }

        public string albumDescription
        {
            get { return GetAttribute(XmlConstStringDefine.sNet_AlbumElement_DescAttribute); }
            set { SetAttribute(XmlConstStringDefine.sNet_AlbumElement_DescAttribute, value); }
        }

        /// <summary>
        /// Stored as integer text through SetNumber and read back through StringToInt.
        /// </summary>
        public int auth
        {
            get { return GetInt(sAuthAttribute); }
            set { SetNumber(sAuthAttribute, value); }
        }

        public long photoCount
        {
            get { return GetLong(sCountAttribute); }
            set { SetNumber(sCountAttribute, value); }
        }

        public long createTime
        {
            get { return GetLong(sCreateTimeAttribute); }
            set { SetNumber(sCreateTimeAttribute, value); }
        }

        public long lastUploadTime
        {
            get { return GetLong(sLastUploadTimeAttribute); }
            set { SetNumber(sLastUploadTimeAttribute, value); }
        }

        public int photoSeqType
        {
            get { return GetInt(sSeqTypeAttribute); }
            set { SetNumber(sSeqTypeAttribute, value); }
        }

        public int synState
        {
            get { return GetInt(sSynStateAttribute); }
            set { SetNumber(sSynStateAttribute, value); }
        }
    }

    /// <summary>
    /// Attributes of one photo of NetAlbum.xml.
    /// </summary>
    public class NetPhotoBaseData : NetNodeData
    {
        /// <summary>
        /// The same attribute name as the album's synState, declared separately for photo nodes.
        /// </summary>
        internal const string sSynStateAttribute = "synState";
        internal const string sTFURLAttribute = "tfurl";
        internal const string sQFURLAttribute = "qfurl";
        internal const string sTimeAttribute = "time";

        internal NetPhotoBaseData(XmlElement element)
            : base(element)
        {
        }

        /// <summary>
        /// AddNetPhotoObject reads this when the photo is added and uses it as the dictionary key
        /// and order ID. Set it before adding the photo.
        /// </summary>
        public long photoID
        {
            get { return GetLong(XmlConstStringDefine.sNet_PhotoElement_PhotoIDAttribute); }
            set { SetNumber(XmlConstStringDefine.sNet_PhotoElement_PhotoIDAttribute, value); }
        }

        public int synState
        {
            get { return GetInt(sSynStateAttribute); }
            set { SetNumber(sSynStateAttribute, value); }
        }

        public string photoDescription
        {
            get { return GetAttribute(XmlConstStringDefine.sNet_PhotoElement_DescAttribute); }
            set { SetAttribute(XmlConstStringDefine.sNet_PhotoElement_DescAttribute, value); }
        }

        public string photoOFURL
        {
            get { return GetAttribute(XmlConstStringDefine.sNet_PhotoElement_OFURLAttribute); }
            set { SetAttribute(XmlConstStringDefine.sNet_PhotoElement_OFURLAttribute, value); }
        }

        public string photoMFURL
        {
            get { return GetAttribute(XmlConstStringDefine.sNet_PhotoElement_MFURLAttribute); }
            set { SetAttribute(XmlConstStringDefine.sNet_PhotoElement_MFURLAttribute, value); }
        }

        public string photoSFURL
        {
            get { return GetAttribute(XmlConstStringDefine.sNet_PhotoElement_SFURLAttribute); }
            set { SetAttribute(XmlConstStringDefine.sNet_PhotoElement_SFURLAttribute, value); }
        }

        public string photoTFURL
        {
            get { return GetAttribute(sTFURLAttribute); }
            set { SetAttribute(sTFURLAttribute, value); }
        }

        public string photoQFURL
        {
            get { return GetAttribute(sQFURLAttribute); }
            set { SetAttribute(sQFURLAttribute, value); }
        }

        public string photoOFCache
        {
            get { return GetAttribute(XmlConstStringDefine.sNet_PhotoElement_OFCACHEAttribute); }
            set { SetAttribute(XmlConstStringDefine.sNet_PhotoElement_OFCACHEAttribute, value); }
        }

        public string photoMFCache
        {
            get { return GetAttribute(XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute); }
            set { SetAttribute(XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute, value); }
        }

        public string photoSFCache
        {
            get { return GetAttribute(XmlConstStringDefine.sNet_PhotoElement_SFCACHEAttribute); }
            set { SetAttribute(XmlConstStringDefine.sNet_PhotoElement_SFCACHEAttribute, value); }
        }

        /// <summary>
        /// The width and height are stored as doubles, written in invariant-culture text.
        /// </summary>
        public double orginPhotoWidth
        {
            get { return GetDouble(XmlConstStringDefine.sNet_PhotoElement_OPWidthAttribute); }
            set { SetNumber(XmlConstStringDefine.sNet_PhotoElement_OPWidthAttribute, value); }
        }

        public double orginPhotoHeight
        {
            get { return GetDouble(XmlConstStringDefine.sNet_PhotoElement_OPHeightAttribute); }
            set { SetNumber(XmlConstStringDefine.sNet_PhotoElement_OPHeightAttribute, value); }
        }

        /// <summary>
        /// Stored under the attribute "time", not under a name containing "upload".
        /// </summary>
        public long uploadTime
        {
            get { return GetLong(sTimeAttribute); }
            set { SetNumber(sTimeAttribute, value); }
        }
    }

    /// <summary>
    /// One photo node. A new object is built on a loose node and joins the document when its
    /// album takes it.
    /// </summary>
    public class NetPhotoObject
    {
        internal const string sElementName = "photo";
        /// <summary>
        /// A static document shared by every instance. It only creates elements; nothing is ever
        /// appended to it. The lock serializes CreateElement calls from different threads, because
        /// XmlDocument instance members are not thread-safe.
        /// </summary>
        private static XmlDocument s_LooseDocument = new XmlDocument();
        private NetPhotoBaseData m_BaseData;

        public NetPhotoObject()
        {
            lock (s_LooseDocument)
            {
                // The new element has no attributes, so every property reads as empty until it is
                // set.
                m_BaseData = new NetPhotoBaseData(s_LooseDocument.CreateElement(sElementName));
            }
        }

        /// <summary>
        /// Used when loading: the element is already a child of an album element in the document.
        /// </summary>
        internal NetPhotoObject(XmlElement element)
        {
            m_BaseData = new NetPhotoBaseData(element);
        }

        public NetPhotoBaseData NetPhotoBaseDataAttribute
        {
            get
            {
                return m_BaseData;
            }
        }
    }

    /// <summary>
    /// One album node with its photos. SortPhotoIDListAttribute is the order the photos are shown in.
    /// </summary>
    public class NetAlbumObject
    {
        internal const string sElementName = "album";
        private NetAlbumBaseData m_BaseData;
        private Dictionary<long, NetPhotoObject> m_Photos = new Dictionary<long, NetPhotoObject>();
        private List<long> m_SortPhotoIDList = new List<long>();

        /// <summary>
        /// Loading first indexes the photo children by ID and then builds the order. Sort IDs come
        /// first, without repeats, and are kept even when no photo has them. Photos missing from
        /// the sort attribute follow in dictionary order. For example, with sort "3;1;3;9" and
        /// photos 1, 2 and 3, the order is [3,1,9,2].
        /// </summary>
        internal NetAlbumObject(XmlElement element)
        {
            m_BaseData = new NetAlbumBaseData(element);
            List<long> sort = NetAlbumObjectManager.ParseSort(element.GetAttribute(NetAlbumBaseData.sSortAttribute));
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement photoElement = node as XmlElement;
                // Text nodes, comments and elements with any other name are skipped.
                if (photoElement == null || photoElement.Name != NetPhotoObject.sElementName)
                {
                    continue;
                }
                NetPhotoObject photo = new NetPhotoObject(photoElement);
                // When two photo elements share an ID, the later one replaces the earlier one in
                // the dictionary. The earlier element stays in the XML.
                m_Photos[photo.NetPhotoBaseDataAttribute.photoID] = photo;
            }
            foreach (long id in sort)
            {
                if (!m_SortPhotoIDList.Contains(id))
                {
                    m_SortPhotoIDList.Add(id);
                }
            }
            foreach (long id in m_Photos.Keys)
            {
                if (!m_SortPhotoIDList.Contains(id))
                {
                    m_SortPhotoIDList.Add(id);
                }
            }
        }

        public NetAlbumBaseData NetAlbumDataAttribute
        {
            get
            {
                return m_BaseData;
            }
        }

        /// <summary>
        /// Returns the live list, so callers' edits change what WriteSort writes.
        /// </summary>
        public List<long> SortPhotoIDListAttribute
        {
            get
            {
                return m_SortPhotoIDList;
            }
        }

        internal XmlElement Element
        {
            get
            {
                return m_BaseData.Element;
            }
        }

        /// <summary>
        /// A values view with no defined order. The display order comes from
        /// SortPhotoIDListAttribute.
        /// </summary>
        internal ICollection<NetPhotoObject> Photos
        {
            get
            {
                return m_Photos.Values;
            }
        }

        /// <summary>
        /// Adds the photo, or puts it in place of the photo with the same ID. A new ID goes to
        /// the end of the photo order.
        /// </summary>
        public void AddNetPhotoObject(NetPhotoObject photo)
        {
            if (photo == null)
            {
                return;
            }
            XmlElement element = photo.NetPhotoBaseDataAttribute.Element;
            XmlDocument doc = Element.OwnerDocument;
            // A photo made by the public constructor belongs to the loose document. ImportNode
            // makes a deep copy owned by this document. The photo object is then pointed at the
            // copy, and the loose element is left behind.
            if (element.OwnerDocument != doc)
            {
                element = (XmlElement)doc.ImportNode(element, true);
                photo.NetPhotoBaseDataAttribute.Element = element;
            }
            long photoID = photo.NetPhotoBaseDataAttribute.photoID;
            NetPhotoObject old;
            // Replacement happens only when a different object holds this ID and its element is
            // still under this album. The new element then takes the old element's place among the
            // children. Otherwise the element is appended, unless it is already a child, as when
            // the same object is added again.
            if (m_Photos.TryGetValue(photoID, out old) && old != photo && old.NetPhotoBaseDataAttribute.Element.ParentNode == Element)
            {
                Element.ReplaceChild(element, old.NetPhotoBaseDataAttribute.Element);
            }
            else if (element.ParentNode != Element)
            {
                Element.AppendChild(element);
            }
            m_Photos[photoID] = photo;
            // A new ID goes to the end of the order. An existing ID keeps its place.
            AddSortPhotoID(photoID);
        }

        public NetPhotoObject GetNetPhotoObject(long photoID)
        {
            NetPhotoObject photo;
            if (m_Photos.TryGetValue(photoID, out photo))
            {
                return photo;
            }
            return null;
        }

        public void RemoveNetPhotoObject(long photoID)
        {
            NetPhotoObject photo;
            if (m_Photos.TryGetValue(photoID, out photo))
            {
                XmlElement element = photo.NetPhotoBaseDataAttribute.Element;
                // The element is detached only if it is still a child of this album. The
                // dictionary entry is removed either way.
                if (element.ParentNode == Element)
                {
                    Element.RemoveChild(element);
                }
                m_Photos.Remove(photoID);
            }
            // This runs even when no photo has the ID, so it also drops IDs kept from the sort
            // attribute.
            m_SortPhotoIDList.Remove(photoID);
        }

        public void RemoveAllPhoto()
        {
            // Only photo elements still under this album are detached. Other children of the album
            // element are left in place.
            foreach (NetPhotoObject photo in m_Photos.Values)
            {
                XmlElement element = photo.NetPhotoBaseDataAttribute.Element;
                if (element.ParentNode == Element)
                {
                    Element.RemoveChild(element);
                }
            }
            m_Photos.Clear();
            m_SortPhotoIDList.Clear();
        }

        public void AddSortPhotoID(long photoID)
        {
            // A repeated ID is ignored, so an existing ID keeps its current position.
            if (!m_SortPhotoIDList.Contains(photoID))
            {
                m_SortPhotoIDList.Add(photoID);
            }
        }

        /// <summary>
        /// Moves (or puts) the ID to the given place of the photo order.
        /// </summary>
        public void InsertSortPhotoID(long photoID, int index)
        {
            // The ID is removed first, so the index counts positions in the list without it. For
            // [5,6,7], moving 5 to index 2 gives [6,7] and then [6,7,5]. An index of -3 becomes 0,
            // and an index past the count becomes the end.
            m_SortPhotoIDList.Remove(photoID);
            if (index < 0)
            {
                index = 0;
            }
            if (index > m_SortPhotoIDList.Count)
            {
                index = m_SortPhotoIDList.Count;
            }
            m_SortPhotoIDList.Insert(index, photoID);
        }

        internal void WriteSort()
        {
            // Until this runs, the album's "sort" attribute still holds the order as it was
            // loaded.
            Element.SetAttribute(NetAlbumBaseData.sSortAttribute, NetAlbumObjectManager.JoinSort(m_SortPhotoIDList));
        }
    }

    /// <summary>
    /// The albums of the loaded NetAlbum.xml. SortAlbumIDListAttribute is the order of the album list.
    /// </summary>
    public class NetAlbumObjectManager
    {
        private XmlElement m_Root;
        private Dictionary<long, NetAlbumObject> m_Albums = new Dictionary<long, NetAlbumObject>();
        private List<long> m_SortAlbumIDList = new List<long>();

        internal NetAlbumObjectManager(XmlElement root)
        {
            m_Root = root;
            // With a null root the manager stays empty: CreateNetAlbumObject returns null and
            // WriteSort does nothing.
            if (root == null)
            {
                return;
            }
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement albumElement = node as XmlElement;
                if (albumElement == null || albumElement.Name != NetAlbumObject.sElementName)
                {
                    continue;
                }
                NetAlbumObject album = new NetAlbumObject(albumElement);
                // When two album elements share an ID, the later one wins in the dictionary. The
                // earlier element stays in the XML.
                m_Albums[album.NetAlbumDataAttribute.albumID] = album;
            }
            foreach (long id in ParseSort(root.GetAttribute(NetAlbumBaseData.sSortAttribute)))
            {
                // Unlike the photo order, root sort IDs with no matching album are dropped, and so
                // are repeats.
                if (m_Albums.ContainsKey(id) && !m_SortAlbumIDList.Contains(id))
                {
                    m_SortAlbumIDList.Add(id);
                }
            }
            // Albums missing from the root sort attribute are appended in dictionary order.
            foreach (long id in m_Albums.Keys)
            {
                if (!m_SortAlbumIDList.Contains(id))
                {
                    m_SortAlbumIDList.Add(id);
                }
            }
        }

        /// <summary>
        /// The live list: edits here are what WriteSort writes to the root.
        /// </summary>
        public List<long> SortAlbumIDListAttribute
        {
            get
            {
                return m_SortAlbumIDList;
            }
        }

        public NetAlbumObject GetNetAlbumObject(long albumID)
        {
            NetAlbumObject album;
            if (m_Albums.TryGetValue(albumID, out album))
            {
                return album;
            }
            return null;
        }

        /// <summary>
        /// Creates the album node; position below 0 puts it at the end of the album order.
        /// Returns the album already there when the ID exists.
        /// </summary>
        internal NetAlbumObject CreateNetAlbumObject(long albumID, int position)
        {
            // An existing ID returns the existing album without changing its position. A null root
            // gives null.
            NetAlbumObject album = GetNetAlbumObject(albumID);
            if (album != null || m_Root == null)
            {
                return album;
            }
            XmlElement element = m_Root.OwnerDocument.CreateElement(NetAlbumObject.sElementName);
            // The new element gets only the ID attribute. Every other property reads as empty
            // until it is set.
            element.SetAttribute(XmlConstStringDefine.sNet_AlbumElement_AlbumIDAttribute, albumID.ToString());
            // The element always goes last among the root's children. The position argument only
            // affects the order list.
            m_Root.AppendChild(element);
            album = new NetAlbumObject(element);
            m_Albums[albumID] = album;
            if (position < 0)
            {
                // The Remove keeps one entry if the ID was already placed by InsertSortAlbumID
                // before the album existed.
                m_SortAlbumIDList.Remove(albumID);
                m_SortAlbumIDList.Add(albumID);
            }
            else
            {
                // InsertSortAlbumID clamps the position. With three other IDs in the list,
                // position 100 puts the album at index 3.
                InsertSortAlbumID(albumID, position);
            }
            return album;
        }

        public void RemoveNetAlbumObject(long albumID)
        {
            NetAlbumObject album;
            if (m_Albums.TryGetValue(albumID, out album))
            {
                // The XML node is detached only while it is still under the root. The order entry
                // is removed even for an unknown ID.
                if (album.Element.ParentNode == m_Root)
                {
                    m_Root.RemoveChild(album.Element);
                }
                m_Albums.Remove(albumID);
            }
            m_SortAlbumIDList.Remove(albumID);
        }

        internal void RemoveAll()
        {
            // The keys are copied because RemoveNetAlbumObject changes the dictionary. Enumerating
            // it directly while it changes would throw InvalidOperationException.
            foreach (long id in new List<long>(m_Albums.Keys))
            {
                RemoveNetAlbumObject(id);
            }
            // This also clears order IDs that had no album.
            m_SortAlbumIDList.Clear();
        }

        public void InsertSortAlbumID(long albumID, int index)
        {
            m_SortAlbumIDList.Remove(albumID);
            if (index < 0)
            {
                index = 0;
            }
            if (index > m_SortAlbumIDList.Count)
            {
                index = m_SortAlbumIDList.Count;
            }
            m_SortAlbumIDList.Insert(index, albumID);
        }

        /// <summary>
        /// Place of the photo in its album's photo order, -1 when either is unknown.
        /// </summary>
        public int GetPhotoIndex(long albumID, long photoID)
        {
            NetAlbumObject album = GetNetAlbumObject(albumID);
            if (album == null)
            {
                return -1;
            }
            // The index comes from the order list, so an ID kept from the sort attribute with no
            // photo still gets a place. An ID not in the list gives -1.
            return album.SortPhotoIDListAttribute.IndexOf(photoID);
        }

        /// <summary>
        /// A linear search over every album. It returns the first match in dictionary order and
        /// sets owner to null when nothing matches.
        /// </summary>
        internal NetPhotoObject FindPhoto(long photoID, out NetAlbumObject owner)
        {
            foreach (NetAlbumObject album in m_Albums.Values)
            {
                NetPhotoObject photo = album.GetNetPhotoObject(photoID);
                if (photo != null)
                {
                    owner = album;
                    return photo;
                }
            }
            owner = null;
            return null;
        }

        /// <summary>
        /// Order changes live only in the lists, so this must run before the document is written
        /// out for them to persist. It writes the root order and then each album's order.
        /// </summary>
        internal void WriteSort()
        {
            if (m_Root == null)
            {
                return;
            }
            m_Root.SetAttribute(NetAlbumBaseData.sSortAttribute, JoinSort(m_SortAlbumIDList));
            foreach (NetAlbumObject album in m_Albums.Values)
            {
                album.WriteSort();
            }
        }

        /// <summary>
        /// Splits on ';' and drops empty parts, so "12;;7;" yields the parts "12" and "7". Each
        /// part is converted by StringToLong, and a result of 0 is not added.
        /// </summary>
        internal static List<long> ParseSort(string sort)
        {
            List<long> ids = new List<long>();
            if (string.IsNullOrEmpty(sort))
            {
                return ids;
            }
            foreach (string part in sort.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long id = PhoebeGlobalUtil.StringToLong(part);
                if (id != 0)
                {
                    ids.Add(id);
                }
            }
            return ids;
        }

        /// <summary>
        /// Joins with ';' and no trailing separator, so [3,1,9] becomes "3;1;9" and an empty list
        /// becomes an empty string. ParseSort reads this format back.
        /// </summary>
        internal static string JoinSort(List<long> ids)
        {
            string[] parts = new string[ids.Count];
            for (int i = 0; i < ids.Count; i++)
            {
                parts[i] = ids[i].ToString();
            }
            return string.Join(";", parts);
        }
    }

    /// <summary>
    /// Cache paths of one net photo (original, middle, small).
    /// </summary>
    public class PhotoPathObject
    {
        /// <summary>
        /// PhotoID starts at 0 and the three paths start as empty strings until they are assigned.
        /// </summary>
        public long PhotoID;
        public string OFPath = string.Empty;
        public string MFPath = string.Empty;
        public string SFPath = string.Empty;
    }

    /// <summary>
    /// What NetAlbumDataOperations.AddPhoto did.
    /// </summary>
    public class AddPhotoResult
    {
        // True when the album had no photo with that ID yet.
        public bool m_bIsNewPhoto;
        // False when the album is not in NetAlbum.xml.
        public bool m_bSucceed;
    }
}
