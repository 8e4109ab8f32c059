/*
 * Stores the current user's friends, plus each friend's shared albums and photo listings, in XML
 * files under that user's data folder, and mirrors them into FManagerDatas.s_MyFriendDataSource.
 * The singleton holds one friends document and caches one album document per friend, loaded on
 * first use. Every public call runs under one lock and saves each change at once. Init switches
 * the current user and drops the cached album documents; AddFriend and InitFriendAlbum call it for
 * a different user. Album changes end by giving the friend's list entry a fresh album list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// A friend's shared album as the server lists it.
    /// </summary>
    public class FriendAlbumData
    {
        public long m_lAlbumID;
        public string m_sAlbumName = string.Empty;
        public string m_sAlbumDesc = string.Empty;
        public int m_AuthEnum;
        public int PhotoCount;
        public long m_lCreateAlbumTime;
        public long m_lLastUploadPhotoTime;

        /// <summary>
        /// When albums are read back from disk, only m_lAlbumID and m_sAlbumName are filled, so the
        /// other members keep their defaults.
        /// </summary>
        public string AlbumName
        {
            get { return m_sAlbumName; }
        }
    }

    /// <summary>
    /// A photo of a friend's album as the server lists it.
    /// </summary>
    public class FriendPhotoData
    {
        public long m_lPhotoID;
        /// <summary>
        /// AddFriendPhoto writes these in invariant culture, so 1024.5 stays "1024.5" even on a
        /// locale that uses a comma.
        /// </summary>
        public double m_dOPWidth;
        public double m_dOPHeight;
        public string m_sPhotoDesc = string.Empty;
        /// <summary>
        /// All three URLs are stored per photo, but only the MF and SF ones reach the right pane.
        /// </summary>
        public string m_sMFURL = string.Empty;
        public string m_sSFURL = string.Empty;
        public string m_sTFURL = string.Empty;
        public long m_tCreateTime;
        public string m_sExif = string.Empty;
    }

    /// <summary>
    /// A friend's photo as the right pane shows it: URLs and the caches downloaded so far.
    /// </summary>
    public class FriendPhotoShowRightData
    {
        public long m_PhotoID;
        public string m_sMFURL = string.Empty;
        public string m_sSFURL = string.Empty;
        /// <summary>
        /// Empty when the photo element has no cache attribute yet.
        /// </summary>
        public string m_sMFCache = string.Empty;
        public string m_sSFCache = string.Empty;
    }

    /// <summary>
    /// One friend in the friends list; IsLoaded tells whether their albums were fetched this session,
    /// Albums lists the albums stored for them.
    /// </summary>
    public class MyFriendData : INotifyPropertyChanged
    {
        private string m_sFriendName = string.Empty;
        /// <summary>
        /// False for every new entry, including each friend loaded by Init, until
        /// SetFriendLoginLoadedStatus sets it.
        /// </summary>
        private bool m_bIsLoaded = false;
        private List<FriendAlbumData> m_Albums = new List<FriendAlbumData>();

        public event PropertyChangedEventHandler PropertyChanged;

        public string FriendName
        {
            get { return m_sFriendName; }
            // The setters raise PropertyChanged on every assignment, even when the value is
            // unchanged.
            set { m_sFriendName = value; OnPropertyChanged("FriendName"); }
        }

        public bool IsLoaded
        {
            get { return m_bIsLoaded; }
            set { m_bIsLoaded = value; OnPropertyChanged("IsLoaded"); }
        }

        // Set as a whole, so the view may be told from the thread that stored the albums.
        public List<FriendAlbumData> Albums
        {
            get { return m_Albums; }
            // Replacing the list raises the change notification; editing the returned list raises
            // nothing.
            set { m_Albums = value; OnPropertyChanged("Albums"); }
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// The friends list of the share board.
    /// </summary>
    public class MyFriendsDataSource
    {
        /// <summary>
        /// MyFriendDataOperaion.Init clears and refills this collection; entries are matched by
        /// name.
        /// </summary>
        private ObservableCollection<MyFriendData> m_Friends = new ObservableCollection<MyFriendData>();

        public ObservableCollection<MyFriendData> FriendsCollection
        {
            get { return m_Friends; }
        }

        public MyFriendData FindFriend(string friendName)
        {
            // A linear, ordinal, case-sensitive name match; if a name repeats, the first entry
            // wins.
            foreach (MyFriendData friend in m_Friends)
            {
                if (friend.FriendName == friendName)
                {
                    return friend;
                }
            }
            return null;
        }

        /// <summary>
        /// Null when the friend is not in the list, else whether their albums were fetched this session.
        /// </summary>
        public bool? GetFriendLoginLoadedStatus(string friendName)
        {
            // An unknown friend gives null, a listed friend whose albums were not fetched gives
            // false, and a fetched one gives true.
            MyFriendData friend = FindFriend(friendName);
            if (friend == null)
            {
                return null;
            }
            return friend.IsLoaded;
        }

        public void SetFriendLoginLoadedStatus(string friendName, bool bLoaded)
        {
            MyFriendData friend = FindFriend(friendName);
            // Unknown names are ignored.
            if (friend != null)
            {
                friend.IsLoaded = bLoaded;
            }
        }
    }

    /// <summary>
    /// The user's friends and the albums they share, kept per user:
    /// Users\&lt;user&gt;\MyFriends.xml lists the friends, Users\&lt;user&gt;\Friends\&lt;friend&gt;\FriendAlbum.xml
    /// holds a friend's albums and photos, and Caches\ beside it the downloaded photos.
    /// </summary>
    public class MyFriendDataOperaion
    {
        private const string sFriendsFileName = "MyFriends.xml";
        private const string sFriendAlbumFileName = "FriendAlbum.xml";
        private const string sFriendsRoot = "Friends";
        private const string sFriendElement = "friend";
        private const string sNameAttribute = "name";
        private const string sAlbumsRoot = "FriendAlbums";
        private const string sAlbumElement = "album";
        private const string sPhotoElement = "photo";
        private const string sIDAttribute = "id";
        private const string sDescAttribute = "desc";
        private const string sAuthAttribute = "auth";
        private const string sCountAttribute = "count";
        private const string sCreateTimeAttribute = "createTime";
        private const string sLastUploadTimeAttribute = "lastUploadTime";
        private const string sCoverAttribute = "cover";
        private const string sOPWidthAttribute = "opwidth";
        private const string sOPHeightAttribute = "opheight";
        private const string sMFURLAttribute = "mfurl";
        private const string sSFURLAttribute = "sfurl";
        private const string sTFURLAttribute = "tfurl";
        private const string sTimeAttribute = "time";
        private const string sExifAttribute = "exif";

        /// <summary>
        /// Created once with the type; all the state below is guarded by m_Lock.
        /// </summary>
        private static MyFriendDataOperaion s_UniqueInstance = new MyFriendDataOperaion();
        private object m_Lock = new object();
        /// <summary>
        /// The user whose folder holds m_FriendsDocument and every cached album document; album
        /// file paths are built from it.
        /// </summary>
        private string m_sUserName = string.Empty;
        private XmlDocument m_FriendsDocument = null;
        /// <summary>
        /// Keyed by friend name, filled on first use by GetAlbumDocument and emptied whenever the
        /// user changes.
        /// </summary>
        private Dictionary<string, XmlDocument> m_FriendAlbumDocuments = new Dictionary<string, XmlDocument>();

        public static MyFriendDataOperaion UniqueInstance
        {
            get { return s_UniqueInstance; }
        }

        private static string GetUserDirectory(string userName)
        {
            return PhoebeGlobalUtil.GetExtractDirPath(PhoebeGlobalUtil.GetAppDataPath()) + "Users\\" + userName + "\\";
        }

        public string GetFriendDirectory(string userName, string friendName)
        {
            return GetUserDirectory(userName) + "Friends\\" + friendName + "\\";
        }

        public string GetFriendCachesPath(string userName, string friendName)
        {
            string path = GetFriendDirectory(userName, friendName) + "Caches\\";
            // The folder is created on every call so callers can write into the path straight
            // away.
            PhoebeGlobalUtil.CreateDirectory(path);
            return path;
        }

        private static void Save(XmlDocument doc, string path)
        {
            // The target folder is created first, since a friend's folder may not exist before its
            // first save.
            PhoebeGlobalUtil.CreateDirectory(Path.GetDirectoryName(path));
            PhoebeGlobalUtil.SaveXml_s(doc, path);
        }

        /// <summary>
        /// Loads the user's friends into the friends list; their albums are read when first used.
        /// </summary>
        public void Init(string userName)
        {
            lock (m_Lock)
            {
                m_sUserName = userName;
                // Album documents cached for the previous user are dropped, so GetAlbumDocument
                // rereads them from the new user's folder.
                m_FriendAlbumDocuments.Clear();
                m_FriendsDocument = XmlHelper.LoadOrCreateXmlDocument(GetUserDirectory(userName) + sFriendsFileName, sFriendsRoot);
                if (FManagerDatas.s_MyFriendDataSource == null)
                {
                    FManagerDatas.s_MyFriendDataSource = new MyFriendsDataSource();
                }
                // The shared list is emptied and rebuilt, so earlier entries are lost along with
                // their IsLoaded flags and albums.
                FManagerDatas.s_MyFriendDataSource.FriendsCollection.Clear();
                foreach (XmlNode node in m_FriendsDocument.DocumentElement.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    // Only friend elements count. Albums are not read here; ShowFriendAlbums fills
                    // them later.
                    if (element != null && element.Name == sFriendElement)
                    {
                        MyFriendData friend = new MyFriendData();
                        friend.FriendName = element.GetAttribute(sNameAttribute);
                        FManagerDatas.s_MyFriendDataSource.FriendsCollection.Add(friend);
                    }
                }
            }
        }

        private XmlElement FindFriendElement(string friendName)
        {
            // The caller holds m_Lock and m_FriendsDocument must be loaded. Any child element
            // matches by its name attribute, whatever its tag.
            foreach (XmlNode node in m_FriendsDocument.DocumentElement.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.GetAttribute(sNameAttribute) == friendName)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Records the friend of the user. True when the friend is in the user's list afterwards.
        /// </summary>
        public bool AddFriend(string userName, string friendName)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(friendName))
            {
                return false;
            }
            lock (m_Lock)
            {
                // A different userName switches the current user through Init. Monitor locks are
                // re-entrant, so calling Init while holding m_Lock does not block.
                if (m_FriendsDocument == null || m_sUserName != userName)
                {
                    Init(userName);
                }
                // The file is written only for a new friend, so repeating the call leaves the file
                // alone and still returns true.
                if (FindFriendElement(friendName) == null)
                {
                    XmlElement element = m_FriendsDocument.CreateElement(sFriendElement);
                    element.SetAttribute(sNameAttribute, friendName);
                    m_FriendsDocument.DocumentElement.AppendChild(element);
                    Save(m_FriendsDocument, GetUserDirectory(userName) + sFriendsFileName);
                }
                // The entry is also added to the shared list when Init did not already bring it
                // in.
                if (FManagerDatas.s_MyFriendDataSource != null && FManagerDatas.s_MyFriendDataSource.FindFriend(friendName) == null)
                {
                    MyFriendData friend = new MyFriendData();
                    friend.FriendName = friendName;
                    FManagerDatas.s_MyFriendDataSource.FriendsCollection.Add(friend);
                }
                return true;
            }
        }

        public void RemoveFriend(string friendName)
        {
            lock (m_Lock)
            {
                if (m_FriendsDocument == null)
                {
                    return;
                }
                XmlElement element = FindFriendElement(friendName);
                if (element != null)
                {
                    m_FriendsDocument.DocumentElement.RemoveChild(element);
                    // Saved under the current user's path. The friend's album file and caches on
                    // disk are left in place.
                    Save(m_FriendsDocument, GetUserDirectory(m_sUserName) + sFriendsFileName);
                }
                // Dropping the cached album document makes any later use reread it from disk.
                m_FriendAlbumDocuments.Remove(friendName);
                if (FManagerDatas.s_MyFriendDataSource != null)
                {
                    MyFriendData friend = FManagerDatas.s_MyFriendDataSource.FindFriend(friendName);
                    if (friend != null)
                    {
                        FManagerDatas.s_MyFriendDataSource.FriendsCollection.Remove(friend);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the friend's stored albums again from disk.
        /// </summary>
        public void InitFriendAlbum(string friendName, string userName)
        {
            lock (m_Lock)
            {
                // friendName comes before userName here, the reverse of AddFriend's parameter
                // order.
                if (m_sUserName != userName)
                {
                    Init(userName);
                }
                // Removing the cache entry makes GetAlbumDocument reread FriendAlbum.xml before
                // the list entry is filled.
                m_FriendAlbumDocuments.Remove(friendName);
                ShowFriendAlbums(friendName);
            }
        }

        private string GetAlbumFilePath(string friendName)
        {
            return GetFriendDirectory(m_sUserName, friendName) + sFriendAlbumFileName;
        }

        /// <summary>
        /// Puts the friend's stored albums in their entry of the friends list.
        /// </summary>
        private void ShowFriendAlbums(string friendName)
        {
            // When the friend is not in the shared list, this returns before any album document is
            // loaded.
            MyFriendData friend = FManagerDatas.s_MyFriendDataSource == null ? null : FManagerDatas.s_MyFriendDataSource.FindFriend(friendName);
            if (friend == null)
            {
                return;
            }
            List<FriendAlbumData> albums = new List<FriendAlbumData>();
            foreach (XmlNode node in GetAlbumDocument(friendName).DocumentElement.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == sAlbumElement)
                {
                    FriendAlbumData album = new FriendAlbumData();
                    album.m_lAlbumID = PhoebeGlobalUtil.StringToLong(element.GetAttribute(sIDAttribute));
                    album.m_sAlbumName = element.GetAttribute(sNameAttribute);
                    albums.Add(album);
                }
            }
            // Assigned as a new list so that the Albums setter raises PropertyChanged.
            friend.Albums = albums;
        }

        private XmlDocument GetAlbumDocument(string friendName)
        {
            XmlDocument doc;
            if (!m_FriendAlbumDocuments.TryGetValue(friendName, out doc))
            {
                // The path uses m_sUserName at load time; since the cache is cleared on a user
                // switch, each cached document stays with the user it was loaded for.
                doc = XmlHelper.LoadOrCreateXmlDocument(GetAlbumFilePath(friendName), sAlbumsRoot);
                m_FriendAlbumDocuments[friendName] = doc;
            }
            return doc;
        }

        private void SaveAlbumDocument(string friendName)
        {
            Save(GetAlbumDocument(friendName), GetAlbumFilePath(friendName));
        }

        private static XmlElement FindChild(XmlElement parent, string name, long id)
        {
            // IDs compare as decimal strings, so 42 matches id="42" but not id="042".
            string sID = id.ToString();
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == name && element.GetAttribute(sIDAttribute) == sID)
                {
                    return element;
                }
            }
            return null;
        }

        private XmlElement FindAlbum(string friendName, long albumID)
        {
            return FindChild(GetAlbumDocument(friendName).DocumentElement, sAlbumElement, albumID);
        }

        /// <summary>
        /// Adds the album, or refreshes it keeping its photos and cover.
        /// </summary>
        public void AddFriendAlbum(string friendName, FriendAlbumData data)
        {
            if (data == null)
            {
                return;
            }
            lock (m_Lock)
            {
                // Matched by album ID; an unknown ID appends a new album element at the end of the
                // document.
                XmlElement album = FindAlbum(friendName, data.m_lAlbumID);
                if (album == null)
                {
                    XmlDocument doc = GetAlbumDocument(friendName);
                    album = doc.CreateElement(sAlbumElement);
                    album.SetAttribute(sIDAttribute, data.m_lAlbumID.ToString());
                    doc.DocumentElement.AppendChild(album);
                }
                // Only these attributes are overwritten, so existing photo children and the cover
                // attribute stay.
                album.SetAttribute(sNameAttribute, data.m_sAlbumName);
                album.SetAttribute(sDescAttribute, data.m_sAlbumDesc);
                album.SetAttribute(sAuthAttribute, data.m_AuthEnum.ToString());
                album.SetAttribute(sCountAttribute, data.PhotoCount.ToString());
                album.SetAttribute(sCreateTimeAttribute, data.m_lCreateAlbumTime.ToString());
                album.SetAttribute(sLastUploadTimeAttribute, data.m_lLastUploadPhotoTime.ToString());
                // Each call writes the file and rebuilds the friend's album list.
                SaveAlbumDocument(friendName);
                ShowFriendAlbums(friendName);
            }
        }

        /// <summary>
        /// Sets the album's photos to the list, in its order. Caches already downloaded for a
        /// photo still in the list are kept.
        /// </summary>
        public void AddFriendPhoto(string friendName, long albumID, List<FriendPhotoData> photos)
        {
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(friendName, albumID);
                if (album == null || photos == null)
                {
                    return;
                }
                // Old photo elements are keyed by id string; if an id repeats, the last element
                // wins.
                Dictionary<string, XmlElement> old = new Dictionary<string, XmlElement>();
                foreach (XmlNode node in album.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element != null && element.Name == sPhotoElement)
                    {
                        old[element.GetAttribute(sIDAttribute)] = element;
                    }
                }
                // Setting IsEmpty to true removes all the album's children but keeps its own
                // attributes, such as cover. The removed elements can still be read through old.
                album.IsEmpty = true;
                foreach (FriendPhotoData data in photos)
                {
                    XmlElement photo = album.OwnerDocument.CreateElement(sPhotoElement);
                    string sID = data.m_lPhotoID.ToString();
                    photo.SetAttribute(sIDAttribute, sID);
                    photo.SetAttribute(XmlConstStringDefine.sFriAlbum_PhotoElement_DescAttribute, data.m_sPhotoDesc);
                    photo.SetAttribute(sOPWidthAttribute, data.m_dOPWidth.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    photo.SetAttribute(sOPHeightAttribute, data.m_dOPHeight.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    photo.SetAttribute(sMFURLAttribute, data.m_sMFURL);
                    photo.SetAttribute(sSFURLAttribute, data.m_sSFURL);
                    photo.SetAttribute(sTFURLAttribute, data.m_sTFURL);
                    photo.SetAttribute(sTimeAttribute, data.m_tCreateTime.ToString());
                    photo.SetAttribute(sExifAttribute, data.m_sExif);
                    XmlElement oldPhoto;
                    // Cache attributes carry over only for ids present before; new ids start
                    // without caches, and an empty list leaves the album with no photos.
                    if (old.TryGetValue(sID, out oldPhoto))
                    {
                        photo.SetAttribute(XmlConstStringDefine.sFriAlbum_PhotoElement_MFCACHEAttribute, oldPhoto.GetAttribute(XmlConstStringDefine.sFriAlbum_PhotoElement_MFCACHEAttribute));
                        photo.SetAttribute(XmlConstStringDefine.sFriAlbum_PhotoElement_SFCACHEAttribute, oldPhoto.GetAttribute(XmlConstStringDefine.sFriAlbum_PhotoElement_SFCACHEAttribute));
                    }
                    album.AppendChild(photo);
                }
                SaveAlbumDocument(friendName);
            }
        }

        public List<FriendPhotoShowRightData> GetFriendAlbumShowData(string friendName, long albumID)
        {
            List<FriendPhotoShowRightData> list = new List<FriendPhotoShowRightData>();
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(friendName, albumID);
                if (album == null)
                {
                    // An unknown album gives an empty list, not null.
                    return list;
                }
                foreach (XmlNode node in album.ChildNodes)
                {
                    XmlElement photo = node as XmlElement;
                    if (photo == null || photo.Name != sPhotoElement)
                    {
                        continue;
                    }
                    FriendPhotoShowRightData data = new FriendPhotoShowRightData();
                    data.m_PhotoID = PhoebeGlobalUtil.StringToLong(photo.GetAttribute(sIDAttribute));
                    data.m_sMFURL = photo.GetAttribute(sMFURLAttribute);
                    data.m_sSFURL = photo.GetAttribute(sSFURLAttribute);
                    data.m_sMFCache = photo.GetAttribute(XmlConstStringDefine.sFriAlbum_PhotoElement_MFCACHEAttribute);
                    data.m_sSFCache = photo.GetAttribute(XmlConstStringDefine.sFriAlbum_PhotoElement_SFCACHEAttribute);
                    list.Add(data);
                }
            }
            return list;
        }

        public string GetFriendPhotoAttribute(string friendName, long albumID, long photoID, string attributeName)
        {
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(friendName, albumID);
                XmlElement photo = album == null ? null : FindChild(album, sPhotoElement, photoID);
                // Empty for an unknown album or photo, and also for a missing attribute.
                return photo == null ? string.Empty : photo.GetAttribute(attributeName);
            }
        }

        public void ModifyFriendPhotoAttribute(string friendName, long albumID, long photoID, string attributeName, string value)
        {
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(friendName, albumID);
                XmlElement photo = album == null ? null : FindChild(album, sPhotoElement, photoID);
                if (photo != null)
                {
                    // Saved only when the photo exists; an unknown album or photo changes nothing.
                    photo.SetAttribute(attributeName, value);
                    SaveAlbumDocument(friendName);
                }
            }
        }

        public void ModifyFriendAlbumCover(string friendName, long albumID, string coverPath)
        {
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(friendName, albumID);
                if (album != null)
                {
                    album.SetAttribute(sCoverAttribute, coverPath);
                    SaveAlbumDocument(friendName);
                }
            }
        }

        public void DeleteFriendAlbum(string friendName, long albumID)
        {
            lock (m_Lock)
            {
                XmlElement album = FindAlbum(friendName, albumID);
                if (album != null)
                {
                    // Removes the album together with its photos, then saves and refreshes the
                    // friend's album list.
                    album.ParentNode.RemoveChild(album);
                    SaveAlbumDocument(friendName);
                    ShowFriendAlbums(friendName);
                }
            }
        }

        public void RemoveFriendAllAlbum(string friendName)
        {
            lock (m_Lock)
            {
                // RemoveAll on the root drops the root's attributes as well as every album; the
                // emptied document is still saved and shown.
                GetAlbumDocument(friendName).DocumentElement.RemoveAll();
                SaveAlbumDocument(friendName);
                ShowFriendAlbums(friendName);
            }
        }

        public List<long> GetExistAlbumIDList(string friendName)
        {
            List<long> list = new List<long>();
            lock (m_Lock)
            {
                foreach (XmlNode node in GetAlbumDocument(friendName).DocumentElement.ChildNodes)
                {
                    XmlElement album = node as XmlElement;
                    if (album != null && album.Name == sAlbumElement)
                    {
                        // IDs follow file order. Unlike ShowFriendAlbums, this needs no entry in
                        // the friends list.
                        list.Add(PhoebeGlobalUtil.StringToLong(album.GetAttribute(sIDAttribute)));
                    }
                }
            }
            return list;
        }
    }
}
