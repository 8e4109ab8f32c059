/*
 * Static facade over the NetAlbum.xml document held in FManagerDatas.m_NetAlbumXMLManage.
 * LoadXMLToInitNetAlbumDataSource first points the save path at the user's folder, then loads the
 * file and rebuilds the shared NetAlbumDataCollection in album order, so it has to run before the
 * other operations. Every read and write of the document takes Manage.SyncRoot. Album-level writes
 * then call RefreshDataInfo after the lock is released, which inserts, updates, moves or drops the
 * matching list row. Photo-level writes change only the document. Changes are persisted through
 * SaveNetAlbumXML, which calls Manage.Save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Operations on the logged-in user's NetAlbum.xml (Users\&lt;user&gt;\NetAlbum.xml): albums,
    /// photos, sync bindings and the file version. All of them go through the document loaded
    /// in FManagerDatas.m_NetAlbumXMLManage, under its lock.
    /// </summary>
    public static class NetAlbumDataOperations
    {
        public const string sNetAlbumXMLFileName = "NetAlbum.xml";
        /// <summary>
        /// Empty until SetNetAlbumXMLSavePath runs; until then GetNetAlbumXMLFilePath yields only
        /// the bare file name.
        /// </summary>
        private static string s_sNetAlbumXMLSavePath = string.Empty;

        private static NetAlbumXMLManage Manage
        {
            get
            {
                return FManagerDatas.m_NetAlbumXMLManage;
            }
        }

        /// <summary>
        /// The user's folder, with or without a trailing backslash.
        /// </summary>
        public static void SetNetAlbumXMLSavePath(string dirPath)
        {
            s_sNetAlbumXMLSavePath = PhoebeGlobalUtil.GetExtractDirPath(dirPath);
        }

        public static string GetNetAlbumXMLFilePath()
        {
            // Plain concatenation with no separator added, so the path stored by
            // SetNetAlbumXMLSavePath has to end where the file name can follow directly.
            return s_sNetAlbumXMLSavePath + sNetAlbumXMLFileName;
        }

        /// <summary>
        /// Loads the user's NetAlbum.xml and fills the online album list in album order.
        /// </summary>
        public static void LoadXMLToInitNetAlbumDataSource(string userName)
        {
            // The user's folder under the application data path; the same value becomes the save
            // path, so a later SaveNetAlbumXML writes back into this user's folder.
            string dir = PhoebeGlobalUtil.GetExtractDirPath(PhoebeGlobalUtil.GetAppDataPath()) + "Users\\" + userName;
            SetNetAlbumXMLSavePath(dir);
            Manage.LoadNetAlbum(GetNetAlbumXMLFilePath());

            // Created on first use and reused afterwards, so views bound to
            // FManagerDatas.s_NetAlbumDataSource keep the same instance across account switches.
            if (FManagerDatas.s_NetAlbumDataSource == null)
            {
                FManagerDatas.s_NetAlbumDataSource = new NetAlbumDataCollection();
            }
            NetAlbumDataCollection collection = FManagerDatas.s_NetAlbumDataSource;
            collection.MyAccountName = userName;
            // The rows are rebuilt from scratch, so no row from an earlier account survives a
            // reload.
            collection.DataSource.Clear();
            lock (Manage.SyncRoot)
            {
                NetAlbumObjectManager manager = Manage.GetNetAlbumObjectManager();
                // Walks the album order list rather than the album objects, so the rows come out
                // in album order; an ID with no object behind it is skipped.
                foreach (long albumID in manager.SortAlbumIDListAttribute)
                {
                    NetAlbumObject album = manager.GetNetAlbumObject(albumID);
                    if (album != null)
                    {
                        collection.DataSource.Add(FillDataInfo(new NetAlbumDataInfo(), album));
                    }
                }
            }
        }

        /// <summary>
        /// Copies the album node's fields onto the row. Each assignment raises PropertyChanged, so
        /// refilling a listed row updates its view in place.
        /// </summary>
        private static NetAlbumDataInfo FillDataInfo(NetAlbumDataInfo info, NetAlbumObject album)
        {
            NetAlbumBaseData data = album.NetAlbumDataAttribute;
            info.NetAlbumIDProperty = data.albumID;
            info.NetAlbumNameProperty = data.albumName;
            info.NetAlbumDescProperty = data.albumDescription;
            info.PhotosCountProperty = data.photoCount;
            info.AuthrityProperty = data.auth;
            info.SynStateProperty = data.synState;
            info.CreateTime = data.createTime;
            info.LastUploadTime = data.lastUploadTime;
            // True only when both the local-folder and chose-album binding attributes are empty;
            // either one being set marks the album as bound.
            info.IsNotSyn = string.IsNullOrEmpty(data.GetAttribute(XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute))
                && string.IsNullOrEmpty(data.GetAttribute(XmlConstStringDefine.sNet_AlbumElement_SynChoseGuidAttribute));
            return info;
        }

        /// <summary>
        /// Brings the album's row of the online album list in line with its node: listed at
        /// position (at the end for -1), refreshed, or dropped when the node is gone. Called
        /// outside the lock, as the list is changed on the thread that owns it.
        /// </summary>
        private static void RefreshDataInfo(long albumID, int position)
        {
            // Cases, traced: node present and not listed puts a new row (appended for -1);
            // present, listed and position -1 only refills the existing row; present, listed and
            // position 2 refills it and moves it to index 2; node gone but listed removes the row;
            // gone and not listed does nothing. Returns early when no collection exists yet.
            NetAlbumDataCollection collection = FManagerDatas.s_NetAlbumDataSource;
            if (collection == null)
            {
                return;
            }
            NetAlbumDataInfo row = collection.FindNetAlbumDataInfo(albumID);
            bool bListed = row != null;
            NetAlbumObject album;
            lock (Manage.SyncRoot)
            {
                album = GetAlbum(albumID);
                if (album != null)
                {
                    // The row is filled while the lock is held so all its fields come from one
                    // consistent state of the node; a listed row is reused so its existing
                    // bindings see the changes.
                    row = FillDataInfo(bListed ? row : new NetAlbumDataInfo(), album);
                }
            }
            if (album == null && bListed)
            {
                collection.DeleteNetAlbumDataInfo(albumID);
            }
            else if (album != null && (!bListed || position >= 0))
            {
                collection.PutNetAlbumDataInfo(row, position);
            }
        }

        public static void SaveNetAlbumXML()
        {
            Manage.Save();
        }

        public static string GetXmlVersion()
        {
            return Manage.GetXmlVersion();
        }

        internal static NetAlbumObject GetAlbum(long albumID)
        {
            return Manage.GetNetAlbumObjectManager().GetNetAlbumObject(albumID);
        }

        #region album nodes

        /// <summary>
        /// Cover URL and update time are stored as raw attributes, with updateTime written as its
        /// decimal string; the other fields go through the typed members of NetAlbumBaseData.
        /// </summary>
        private static void SetAlbumData(NetAlbumObject album, string name, string desc, int auth, long photoCount, string coverURL, long createTime, long updateTime, int seqType)
        {
            NetAlbumBaseData data = album.NetAlbumDataAttribute;
            data.albumName = name;
            data.albumDescription = desc;
            data.auth = auth;
            data.photoCount = photoCount;
            data.SetAttribute(NetAlbumBaseData.sCoverURLAttribute, coverURL);
            data.createTime = createTime;
            data.SetAttribute(NetAlbumBaseData.sUpdateTimeAttribute, updateTime.ToString());
            data.photoSeqType = seqType;
        }

        /// <summary>
        /// Adds the album at the end of the album order, or refreshes it when it is there already.
        /// False when no NetAlbum.xml is loaded.
        /// </summary>
        public static bool AddNetAlbumNode(long albumID, string name, string desc, int auth, int photoCount, string coverURL, long createTime, long updateTime, int seqType)
        {
            // Passes position -1, so the new row goes to the end of the list and an existing row
            // keeps its place.
            return AddSortNetAlbumNode(albumID, name, desc, auth, photoCount, coverURL, -1, createTime, updateTime, seqType);
        }

        /// <summary>
        /// Same as AddNetAlbumNode, with the album put at position of the album order.
        /// </summary>
        public static bool AddSortNetAlbumNode(long albumID, string name, string desc, int auth, int photoCount, string coverURL, int position, long createTime, long updateTime, int seqType)
        {
            lock (Manage.SyncRoot)
            {
                // Without a loaded document nothing is created and false is returned before any
                // list change.
                if (!Manage.IsLoaded)
                {
                    return false;
                }
                NetAlbumObjectManager manager = Manage.GetNetAlbumObjectManager();
                NetAlbumObject album = manager.CreateNetAlbumObject(albumID, position);
                if (album == null)
                {
                    return false;
                }
                SetAlbumData(album, name, desc, auth, photoCount, coverURL, createTime, updateTime, seqType);
                // Only a non-negative position is inserted into the album order here; for -1, no
                // InsertSortAlbumID call is made by this method.
                if (position >= 0)
                {
                    manager.InsertSortAlbumID(albumID, position);
                }
            }
            // Runs after the lock is released, and also when the album already existed, so its row
            // is refreshed and, for position >= 0, moved.
            RefreshDataInfo(albumID, position);
            return true;
        }

        /// <summary>
        /// An album created from a local folder: bound to that folder with the given sync state.
        /// </summary>
        public static void AddNetAlbumNodeSyn(long albumID, string name, string desc, int auth, string folderGuid, SyncStatesEnum synState, long createTime, long updateTime, int seqType)
        {
            // Created with a photo count of 0 and no cover URL; when the add fails, the binding is
            // not written either.
            if (!AddNetAlbumNode(albumID, name, desc, auth, 0, string.Empty, createTime, updateTime, seqType))
            {
                return;
            }
            lock (Manage.SyncRoot)
            {
                NetAlbumBaseData data = GetAlbum(albumID).NetAlbumDataAttribute;
                data.SetAttribute(XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute, folderGuid);
                data.synState = (int)synState;
            }
            // A second refresh, because the first one ran before the binding existed; this one
            // updates IsNotSyn and SynStateProperty on the row.
            RefreshDataInfo(albumID, -1);
        }

        public static void DeleteAlbumNode(long albumID)
        {
            lock (Manage.SyncRoot)
            {
                Manage.GetNetAlbumObjectManager().RemoveNetAlbumObject(albumID);
            }
            // The node is gone by now, so the refresh finds no album and removes its listed row.
            RefreshDataInfo(albumID, -1);
        }

        public static void DeleteAllAlbum()
        {
            lock (Manage.SyncRoot)
            {
                Manage.GetNetAlbumObjectManager().RemoveAll();
            }
            // The whole list is cleared in one call instead of refreshing each album, since no
            // node is left to refresh from.
            if (FManagerDatas.s_NetAlbumDataSource != null)
            {
                FManagerDatas.s_NetAlbumDataSource.ClearNetAlbumDataInfo();
            }
        }

        public static bool IsAlbumExist(long albumID)
        {
            lock (Manage.SyncRoot)
            {
                return GetAlbum(albumID) != null;
            }
        }

        public static int GetAlbumCount()
        {
            lock (Manage.SyncRoot)
            {
                // Counts the album order list, not the album objects.
                return Manage.GetNetAlbumObjectManager().SortAlbumIDListAttribute.Count;
            }
        }

        public static string GetNetAlbumNodeAttribute(long albumID, string attributeName)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album == null)
                {
                    // A missing album reads as an empty string, the same as an album without the
                    // attribute.
                    return string.Empty;
                }
                return album.NetAlbumDataAttribute.GetAttribute(attributeName);
            }
        }

        public static void ModifyNetAlbumNodeAttribute(long albumID, string attributeName, string value)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album != null)
                {
                    album.NetAlbumDataAttribute.SetAttribute(attributeName, value);
                }
            }
            // Position -1 updates a listed row in place without moving it; a node that was not
            // listed gets appended.
            RefreshDataInfo(albumID, -1);
        }

        public static void ModifyAlbumNodeProperty(long albumID, string name, string desc, int auth)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album != null)
                {
                    album.NetAlbumDataAttribute.albumName = name;
                    album.NetAlbumDataAttribute.albumDescription = desc;
                    album.NetAlbumDataAttribute.auth = auth;
                }
            }
            RefreshDataInfo(albumID, -1);
        }

        public static int GetAlbumAuth(long albumID)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                // An unknown album reports AuthType.Unknow rather than failing.
                return album == null ? (int)AuthType.Unknow : album.NetAlbumDataAttribute.auth;
            }
        }

        public static void ModifyAlbumAuth(long albumID, int auth)
        {
            // Goes through the raw attribute setter, so the auth is stored as its decimal string
            // and the row is refreshed afterwards.
            ModifyNetAlbumNodeAttribute(albumID, NetAlbumBaseData.sAuthAttribute, auth.ToString());
        }

        public static long GetAlbumPhotoCount(long albumID)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                return album == null ? 0 : album.NetAlbumDataAttribute.photoCount;
            }
        }

        /// <summary>
        /// Sets the album's photo count to the photos it holds.
        /// </summary>
        public static void ModifyAlbumPhotoCount(long albumID)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album != null)
                {
                    // Recomputes the count from the photo objects held under the album,
                    // overwriting whatever count was stored before.
                    album.NetAlbumDataAttribute.photoCount = album.Photos.Count;
                }
            }
            RefreshDataInfo(albumID, -1);
        }

        public static void ModifyAlbumLastUploadTime(long albumID, long time)
        {
            ModifyNetAlbumNodeAttribute(albumID, NetAlbumBaseData.sLastUploadTimeAttribute, time.ToString());
        }

        #endregion

        #region photo nodes

        /// <summary>
        /// Adds an uploaded photo to the album, or refreshes it when the album has it already.
        /// </summary>
        public static AddPhotoResult AddPhoto(long albumID, long photoID, SyncStatesEnum synState, string desc,
            string OURL, string MURL, string SURL, string OFCache, string MFCache, string SFCache,
            double width, double height, string TURL, string QURL, long uploadTime)
        {
            AddPhotoResult result = new AddPhotoResult();
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album == null)
                {
                    // With no such album, the result is returned exactly as constructed, since
                    // neither of its fields is set on this path.
                    return result;
                }
                NetPhotoObject photo = album.GetNetPhotoObject(photoID);
                // Records whether the photo was absent before this call; an existing photo object
                // is reused and its attributes are overwritten.
                result.m_bIsNewPhoto = photo == null;
                if (photo == null)
                {
                    photo = new NetPhotoObject();
                }
                Manage.SetPhotoAttribute(photo, photoID, synState, desc, OURL, MURL, SURL, OFCache, MFCache, SFCache, width, height, TURL, QURL, uploadTime);
                album.AddNetPhotoObject(photo);
                result.m_bSucceed = true;
            }
            return result;
        }

        public static void DelPhoto(long albumID, long photoID)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album != null)
                {
                    // A missing album is ignored silently; the list row and photo count are left
                    // as they are.
                    album.RemoveNetPhotoObject(photoID);
                }
            }
        }

        /// <summary>
        /// Moves the photos' nodes from one album to the other, to the end of its photo order.
        /// </summary>
        public static void MovePhoto(long fromAlbumID, long toAlbumID, List<long> photoIDs)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject from = GetAlbum(fromAlbumID);
                NetAlbumObject to = GetAlbum(toAlbumID);
                if (from == null || to == null || photoIDs == null)
                {
                    return;
                }
                // Photos are handled in the order given, and an ID that the source album lacks is
                // skipped. No photo count and no list row is updated for either album.
                foreach (long photoID in photoIDs)
                {
                    NetPhotoObject photo = from.GetNetPhotoObject(photoID);
                    if (photo == null)
                    {
                        continue;
                    }
                    from.RemoveNetPhotoObject(photoID);
                    to.AddNetPhotoObject(photo);
                }
            }
        }

        public static bool IsPhotoExist(long photoID)
        {
            NetAlbumObject owner;
            lock (Manage.SyncRoot)
            {
                // FindPhoto searches across all albums; only the photo matters here, not which
                // album owns it.
                return Manage.GetNetAlbumObjectManager().FindPhoto(photoID, out owner) != null;
            }
        }

        public static long GetAlbumIDByPhotoID(long photoID)
        {
            NetAlbumObject owner;
            lock (Manage.SyncRoot)
            {
                Manage.GetNetAlbumObjectManager().FindPhoto(photoID, out owner);
                // 0 means the photo was found in no album.
                return owner == null ? 0 : owner.NetAlbumDataAttribute.albumID;
            }
        }

        public static long GetAlbumIDFromPhotoID(long photoID)
        {
            return GetAlbumIDByPhotoID(photoID);
        }

        public static string GetNetAlbumPhotoNodeAttribute(long photoID, string attributeName)
        {
            NetAlbumObject owner;
            lock (Manage.SyncRoot)
            {
                NetPhotoObject photo = Manage.GetNetAlbumObjectManager().FindPhoto(photoID, out owner);
                return photo == null ? string.Empty : photo.NetPhotoBaseDataAttribute.GetAttribute(attributeName);
            }
        }

        public static string GetNetAlbumPhotoNodeAttribute(long albumID, long photoID, string attributeName)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                NetPhotoObject photo = album == null ? null : album.GetNetPhotoObject(photoID);
                // Unlike the overload above, this one looks only inside the given album; a photo
                // that sits in another album reads as empty.
                return photo == null ? string.Empty : photo.NetPhotoBaseDataAttribute.GetAttribute(attributeName);
            }
        }

        public static void ModifyNetAlbumPhotoNodeAttribute(long photoID, string attributeName, string value)
        {
            NetAlbumObject owner;
            lock (Manage.SyncRoot)
            {
                NetPhotoObject photo = Manage.GetNetAlbumObjectManager().FindPhoto(photoID, out owner);
                if (photo != null)
                {
                    photo.NetPhotoBaseDataAttribute.SetAttribute(attributeName, value);
                }
            }
        }

        /// <summary>
        /// The attribute of every photo of the album, in photo order.
        /// </summary>
        public static ArrayList GetPhotoNodeAttributesByAlbumID(long albumID, string attributeName)
        {
            ArrayList values = new ArrayList();
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album == null)
                {
                    return values;
                }
                // Follows the photo order list; an ID with no object behind it is skipped, so the
                // result can be shorter than that list.
                foreach (long photoID in album.SortPhotoIDListAttribute)
                {
                    NetPhotoObject photo = album.GetNetPhotoObject(photoID);
                    if (photo != null)
                    {
                        values.Add(photo.NetPhotoBaseDataAttribute.GetAttribute(attributeName));
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// The photo of the album whose original, middle or small cache is the file; 0 if none.
        /// </summary>
        public static long GetAlbumPhotoIDByFilePath(long albumID, string filePath)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album == null || string.IsNullOrEmpty(filePath))
                {
                    return 0;
                }
                foreach (NetPhotoObject photo in album.Photos)
                {
                    NetPhotoBaseData data = photo.NetPhotoBaseDataAttribute;
                    // The comparison ignores case, and the first photo in Photos order whose
                    // original, middle or small cache matches wins.
                    if (string.Equals(data.photoOFCache, filePath, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(data.photoMFCache, filePath, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(data.photoSFCache, filePath, StringComparison.OrdinalIgnoreCase))
                    {
                        return data.photoID;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// The best cached file of the photo: original, then middle, then small.
        /// </summary>
        public static string GetPhotoPath(long photoID)
        {
            NetAlbumObject owner;
            lock (Manage.SyncRoot)
            {
                NetPhotoObject photo = Manage.GetNetAlbumObjectManager().FindPhoto(photoID, out owner);
                if (photo == null)
                {
                    return string.Empty;
                }
                return GetCachePath(photo.NetPhotoBaseDataAttribute, true);
            }
        }

        /// <summary>
        /// The first non-empty path that exists on disk wins. For example, with bOriginalFirst set,
        /// a missing original and a present middle file, the middle path is returned; when none
        /// exists, the result is empty.
        /// </summary>
        private static string GetCachePath(NetPhotoBaseData data, bool bOriginalFirst)
        {
            string[] paths = bOriginalFirst
                ? new string[] { data.photoOFCache, data.photoMFCache, data.photoSFCache }
                : new string[] { data.photoMFCache, data.photoSFCache, data.photoOFCache };
            foreach (string path in paths)
            {
                // The disk check runs while callers hold SyncRoot, so every lookup here touches
                // the file system inside the lock.
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    return path;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The cached file to show for each photo of the album, in photo order (middle, then small,
        /// then original). missingPhotoIDs gets the photos with no cached file, photoIDs and syns
        /// the ID and sync state of each returned path.
        /// </summary>
        public static ArrayList GetPhotoLocalPath(long albumID, out ArrayList missingPhotoIDs, out ArrayList photoIDs, out ArrayList syns)
        {
            // An unknown album returns null with all three out lists empty, while an album without
            // usable photos returns an empty list. Callers have to tell these two cases apart.
            ArrayList paths = new ArrayList();
            missingPhotoIDs = new ArrayList();
            photoIDs = new ArrayList();
            syns = new ArrayList();
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album == null)
                {
                    return null;
                }
                foreach (long photoID in album.SortPhotoIDListAttribute)
                {
                    NetPhotoObject photo = album.GetNetPhotoObject(photoID);
                    if (photo == null)
                    {
                        continue;
                    }
                    // Passing false prefers the middle cache, then the small one, then the
                    // original, for display.
                    string path = GetCachePath(photo.NetPhotoBaseDataAttribute, false);
                    if (string.IsNullOrEmpty(path))
                    {
                        missingPhotoIDs.Add(photoID);
                        continue;
                    }
                    paths.Add(path);
                    photoIDs.Add(photoID);
                    // photoIDs and syns are added together with paths, so index i of all three
                    // lists describes the same photo; the sync state goes in as a string.
                    syns.Add(photo.NetPhotoBaseDataAttribute.synState.ToString());
                }
            }
            return paths;
        }

        public static List<PhotoPathObject> GetAllPhotoPathInfo(long albumID)
        {
            List<PhotoPathObject> list = new List<PhotoPathObject>();
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album == null)
                {
                    return list;
                }
                foreach (long photoID in album.SortPhotoIDListAttribute)
                {
                    NetPhotoObject photo = album.GetNetPhotoObject(photoID);
                    if (photo == null)
                    {
                        continue;
                    }
                    PhotoPathObject item = new PhotoPathObject();
                    item.PhotoID = photoID;
                    // The stored cache paths are copied as they are, with no existence check,
                    // unlike GetPhotoPath.
                    item.OFPath = photo.NetPhotoBaseDataAttribute.photoOFCache;
                    item.MFPath = photo.NetPhotoBaseDataAttribute.photoMFCache;
                    item.SFPath = photo.NetPhotoBaseDataAttribute.photoSFCache;
                    list.Add(item);
                }
            }
            return list;
        }

        public static void GetOFURLListByPhotoIDList(long albumID, List<long> photoIDs, out List<string> URLs)
        {
            URLs = new List<string>();
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album == null || photoIDs == null)
                {
                    return;
                }
                // IDs not in the album are skipped, so URLs can be shorter than photoIDs, and
                // their indexes then no longer line up.
                foreach (long photoID in photoIDs)
                {
                    NetPhotoObject photo = album.GetNetPhotoObject(photoID);
                    if (photo != null)
                    {
                        URLs.Add(photo.NetPhotoBaseDataAttribute.photoOFURL);
                    }
                }
            }
        }

        /// <summary>
        /// Photos of the album that no file of its bound folder (or, bound to a chose album only,
        /// of that album) holds by photo id.
        /// </summary>
        public static List<long> GetNetAlbumNewPhotos(long albumID)
        {
            string folderGuid;
            string choseGuid;
            // Only an album bound solely to a chose album uses the chose-album list; LOCAL,
            // sBothLocalFirst and NONE all go to the local-folder list with whatever folder GUID
            // was read.
            ArrayList ids = NetAlbumSynToWhichAlbum(albumID, out folderGuid, out choseGuid) == NetSynTo.CHOOSED
                ? ChoseAlbumDataOperations.GetDelFileListChoseSynToNet(choseGuid, albumID)
                : LocalFolderDataOperations.GetDelFileList(folderGuid, albumID);
            // ArrayList.ToArray(typeof(long)) throws InvalidCastException unless every element is
            // a boxed long.
            return new List<long>((long[])ids.ToArray(typeof(long)));
        }

        /// <summary>
        /// The photo's upload time as yyyy-MM-dd (local time); empty when unknown.
        /// </summary>
        public static string GetPhotoUploadDate(long albumID, long photoID)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                NetPhotoObject photo = album == null ? null : album.GetNetPhotoObject(photoID);
                // A missing album, a missing photo, or an upload time of zero or less all give an
                // empty string.
                if (photo == null || photo.NetPhotoBaseDataAttribute.uploadTime <= 0)
                {
                    return string.Empty;
                }
                return PhoebeGlobalUtil.GetTimeFromLongToString(photo.NetPhotoBaseDataAttribute.uploadTime);
            }
        }

        #endregion

        #region sync

        /// <summary>
        /// What the album is bound to. localFolderGuid and choseAlbumGuid get the bound folder
        /// and chose album (empty when not bound).
        /// </summary>
        public static NetSynTo NetAlbumSynToWhichAlbum(long albumID, out string localFolderGuid, out string choseAlbumGuid)
        {
            lock (Manage.SyncRoot)
            {
                // Both out values are set before the lookup, so they are defined as empty even
                // when the album is missing.
                localFolderGuid = string.Empty;
                choseAlbumGuid = string.Empty;
                NetAlbumObject album = GetAlbum(albumID);
                if (album == null)
                {
                    return NetSynTo.NONE;
                }
                localFolderGuid = album.NetAlbumDataAttribute.GetAttribute(XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute);
                choseAlbumGuid = album.NetAlbumDataAttribute.GetAttribute(XmlConstStringDefine.sNet_AlbumElement_SynChoseGuidAttribute);
                bool bLocal = !string.IsNullOrEmpty(localFolderGuid);
                bool bChose = !string.IsNullOrEmpty(choseAlbumGuid);
                // When both bindings are set, the result is sBothLocalFirst; otherwise whichever
                // one is set decides, and with neither the result is NONE.
                if (bLocal && bChose)
                {
                    return NetSynTo.sBothLocalFirst;
                }
                if (bLocal)
                {
                    return NetSynTo.LOCAL;
                }
                if (bChose)
                {
                    return NetSynTo.CHOOSED;
                }
                return NetSynTo.NONE;
            }
        }

        public static NetSynTo NetAlbumSynToWhichAlbum(long albumID, out string localFolderGuid, out SyncStatesEnum synState)
        {
            string choseAlbumGuid;
            NetSynTo to = NetAlbumSynToWhichAlbum(albumID, out localFolderGuid, out choseAlbumGuid);
            // The sync state is read under a separate lock acquisition after the binding; a
            // missing album gives NotSync.
            synState = (SyncStatesEnum)GetAlbumSynState(albumID);
            return to;
        }

        public static NetSynTo NetAlbumSynToWhichAlbum(long albumID)
        {
            string localFolderGuid;
            string choseAlbumGuid;
            return NetAlbumSynToWhichAlbum(albumID, out localFolderGuid, out choseAlbumGuid);
        }

        public static int GetAlbumSynState(long albumID)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                return album == null ? (int)SyncStatesEnum.NotSync : album.NetAlbumDataAttribute.synState;
            }
        }

        public static void ModifyAlbumSynState(long albumID, SyncStatesEnum synState)
        {
            lock (Manage.SyncRoot)
            {
                NetAlbumObject album = GetAlbum(albumID);
                if (album != null)
                {
                    album.NetAlbumDataAttribute.synState = (int)synState;
                }
            }
            // Refreshes the row in place so SynStateProperty follows the node.
            RefreshDataInfo(albumID, -1);
        }

        public static void ModifyPhotoSynState(long photoID, SyncStatesEnum synState)
        {
            // Stored as the enum's integer value in string form on the photo node; no list row is
            // touched.
            ModifyNetAlbumPhotoNodeAttribute(photoID, NetPhotoBaseData.sSynStateAttribute, ((int)synState).ToString());
        }

        public static int GetPhotoNodeSynByPhotoID(long photoID)
        {
            return PhoebeGlobalUtil.StringToInt(GetNetAlbumPhotoNodeAttribute(photoID, NetPhotoBaseData.sSynStateAttribute));
        }

        /// <summary>
        /// A bound album is marked Synchronizating (1), the state the several-album sync reads as
        /// bound; an album bound to nothing keeps its state.
        /// </summary>
        public static void MaintainNetAlbumSynState(long albumID)
        {
            // Two separate lock acquisitions: one to read the binding and one to write the state.
            // ModifyAlbumSynState also refreshes the album's row.
            if (NetAlbumSynToWhichAlbum(albumID) != NetSynTo.NONE)
            {
                ModifyAlbumSynState(albumID, SyncStatesEnum.Synchronizating);
            }
        }

        #endregion
    }
}
