/*
 * Keeps the chose-album catalogue, the album list on screen and the shown photo list in step. Each
 * public method changes or reads the shared ChoseAlbumXMLManage reached through Xml, then
 * refreshes the matching ChoseAlbumDataInfo in FileManager's ChoseAlbumDataSource, or rebuilds the
 * whole source when albums are added or removed. When the album is the one shown in
 * FManagerDatas.s_lstPhotosShow, photos are also added to or taken out of that list. Sync state is
 * kept as attributes: a net album id and state on the album, and a photo id and state on each
 * file. The upload, change and delete lists are worked out from these, and ChoseAlbumXMLSave
 * writes the catalogue, which the sync setters call only when bSave is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Operations on the chose-album catalogue: curated albums made of files chosen from
    /// anywhere, optionally bound to a net album.
    /// </summary>
    public static partial class ChoseAlbumDataOperations
    {
        /// <summary>
        /// Every operation goes through this one shared catalogue instance, so all callers see the
        /// same document.
        /// </summary>
        private static ChoseAlbumXMLManage Xml
        {
            get { return FManagerDatas.m_ChoseAlbumXMLManage; }
        }

        /// <summary>
        /// Makes a new album and returns its guid; empty when the name is taken.
        /// </summary>
        public static string AddChoseAlbum(string name, string desc)
        {
            // An empty name is refused, and a name is taken when GetAlbumGuidByName finds an owner
            // for it.
            if (string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(Xml.GetAlbumGuidByName(name)))
            {
                return string.Empty;
            }
            string guid = Xml.AddAlbum(name, desc);
            // The data source is rebuilt first, because the info for the new guid is looked up in
            // it on the next line.
            RefreshDataSource();
            ChoseAlbumDataInfo info = FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(guid);
            if (info != null)
            {
                // IsNew stays set until LockChoseAlbum clears it.
                info.IsNew = true;
            }
            return guid;
        }

        /// <summary>
        /// Removes an album from the catalogue; its files stay where they are.
        /// </summary>
        public static void DelChoseAlbum(string albumGuid)
        {
            // When RemoveAlbum reports false, nothing else is touched.
            if (!Xml.RemoveAlbum(albumGuid))
            {
                return;
            }
            PhotoList shown = FManagerDatas.s_lstPhotosShow;
            // An album that is being shown leaves the photo list empty rather than showing photos
            // of a removed album.
            if (IsShown(shown, albumGuid))
            {
                shown.RemoveAll(new CleanPhotosShowArgs(false));
            }
            // RemoveLockedData takes a list, so the single guid is wrapped in one.
            List<string> removed = new List<string>();
            removed.Add(albumGuid);
            LockAlbumOperations.RemoveLockedData(removed);
            RefreshDataSource();
        }

        /// <summary>
        /// Adds a file to the album: 1 added, 0 already in it, -1 no such album. With
        /// bShowIfShown the file joins the photo list when the album is the one shown.
        /// </summary>
        public static int AddChoseFileNode(string albumGuid, string filePath, bool bShowIfShown)
        {
            // The node starts with 0 and NotSync, the same values ModifyChoseAlbumNodeSyn writes
            // to files when an album is unbound. Any result other than 1 is passed through
            // unchanged.
            int ret = Xml.AddFile(albumGuid, filePath, 0, SyncStatesEnum.NotSync);
            if (ret != 1)
            {
                return ret;
            }
            RefreshInfo(albumGuid);
            PhotoList shown = FManagerDatas.s_lstPhotosShow;
            // The path check keeps a file from appearing twice in the shown list.
            if (bShowIfShown && IsShown(shown, albumGuid) && shown.GetPhotoByFilePath(filePath) == null)
            {
                shown.AddPhoto(new RightShowPhoto(filePath, (int)SyncStatesEnum.NotSync, AlbumType.ChoseAlbum));
            }
            return 1;
        }

        /// <summary>
        /// Takes a file out of the album (the file itself stays).
        /// </summary>
        public static void DelChoseFileNode(string albumGuid, string filePath)
        {
            // False means the file was not in the album, so neither the info nor the shown list
            // changes.
            if (!Xml.RemoveFile(albumGuid, filePath))
            {
                return;
            }
            RefreshInfo(albumGuid);
            PhotoList shown = FManagerDatas.s_lstPhotosShow;
            if (IsShown(shown, albumGuid))
            {
                shown.DeletePhotoByFullPath(filePath);
            }
        }

        public static string GetChoseAlbumNodeAttribute(string albumGuid, string attribute)
        {
            return Xml.GetAlbumAttribute(albumGuid, attribute);
        }

        public static void ModifyChoseAlbumNodeAttribute(string albumGuid, string attribute, string value)
        {
            // The list entry is refreshed only when the attribute was actually set.
            if (Xml.SetAlbumAttribute(albumGuid, attribute, value))
            {
                RefreshInfo(albumGuid);
            }
        }

        /// <summary>
        /// attribute of the file with that path (first album that holds it).
        /// </summary>
        public static string GetChoseFileNodeAttribute(string filePath, string attribute)
        {
            return Xml.GetFileAttributeByPath(filePath, attribute);
        }

        public static string[] GetChoseFileNodeAttributeArray(string albumGuid, string attribute)
        {
            return Xml.GetFileAttributes(albumGuid, attribute);
        }

        public static int GetFileCountByChoseGuid(string albumGuid)
        {
            // The count is the number of FullPath values, and a null array counts as 0.
            string[] files = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_FullPathAttribute);
            return files == null ? 0 : files.Length;
        }

        /// <summary>
        /// Renames an album: 0 when another album has the name, 1 when done.
        /// </summary>
        public static int ModifyChoseAlbumName(string albumGuid, string name)
        {
            // Renaming to the album's own current name passes, because the owner guid matches
            // albumGuid (compared ignoring case) and the method returns 1.
            string owner = Xml.GetAlbumGuidByName(name);
            if (!string.IsNullOrEmpty(owner) && !string.Equals(owner, albumGuid, StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }
            Xml.SetAlbumAttribute(albumGuid, XmlConstStringDefine.sChose_AlbumElement_NameAttribute, name);
            RefreshInfo(albumGuid);
            return 1;
        }

        /// <summary>
        /// Ends editing of the album's name in the list.
        /// </summary>
        public static void LockChoseAlbum(string albumGuid)
        {
            // Clears both flags, so an album made by AddChoseAlbum stops being marked new here.
            ChoseAlbumDataInfo info = FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(albumGuid);
            if (info != null)
            {
                info.Editable = false;
                info.IsNew = false;
            }
        }

        /// <summary>
        /// Starts editing of the album's name in the list.
        /// </summary>
        public static void EditChoseAlbum(string albumGuid)
        {
            ChoseAlbumDataInfo info = FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(albumGuid);
            if (info != null)
            {
                info.Editable = true;
            }
        }

        /// <summary>
        /// Fills the photo list with the album's files that still exist.
        /// </summary>
        public static void ShowChoseAlbum(string albumGuid)
        {
            PhotoList shown = FManagerDatas.s_lstPhotosShow;
            if (shown == null)
            {
                return;
            }
            // The list is cleared, then tagged with the album type and guid, so that IsShown
            // matches this album from now on.
            shown.RemoveAll(new CleanPhotosShowArgs(false));
            shown.AlbumType = AlbumType.ChoseAlbum;
            shown.ID = albumGuid;
            string[] paths = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_FullPathAttribute);
            string[] photoIDs = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute);
            string[] states = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_SynStateAttribute);
            // The loop reads photoIDs[i] and states[i] at the same index as paths[i], so the three
            // arrays are taken to list the album's files in one order.
            for (int i = 0; paths != null && i < paths.Length; i++)
            {
                // Files missing on disk are not shown but stay in the catalogue.
                if (System.IO.File.Exists(paths[i]))
                {
                    shown.AddPhoto(new RightShowPhoto(paths[i], (int)LocalFolderDataOperations.ParseSynState(states[i]),
                        AlbumType.ChoseAlbum, PhoebeGlobalUtil.StringToLong(photoIDs[i])));
                }
            }
        }

        /// <summary>
        /// Binds the album to albumID with a state; bSave writes the catalogue.
        /// </summary>
        public static void ModifyChoseAlbumNodeSyn(string albumGuid, long albumID, SyncStatesEnum synState, bool bSave)
        {
            // Both values are stored as text, and the state as its number.
            Xml.SetAlbumAttribute(albumGuid, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute, albumID.ToString());
            Xml.SetAlbumAttribute(albumGuid, XmlConstStringDefine.sChose_AlbumElement_SynStateAttribute, ((int)synState).ToString());
            // An album id of 0 or less unbinds the album. Every file goes back to photo id "0" and
            // NotSync, so GetAddFileListChoseSynToNet lists all of them again.
            if (albumID <= 0)
            {
                string[] paths = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_FullPathAttribute);
                for (int i = 0; paths != null && i < paths.Length; i++)
                {
                    Xml.SetFileAttribute(albumGuid, paths[i], XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute, "0");
                    Xml.SetFileAttribute(albumGuid, paths[i], XmlConstStringDefine.sChose_FileElement_SynStateAttribute, ((int)SyncStatesEnum.NotSync).ToString());
                }
            }
            RefreshInfo(albumGuid);
            if (bSave)
            {
                // Without bSave the changes stay in memory until ChoseAlbumXMLSave is called.
                ChoseAlbumXMLSave();
            }
        }

        /// <summary>
        /// Writes the net photo id and state of an uploaded file back to its node and updates the
        /// album's state; bSave writes the catalogue.
        /// </summary>
        public static void ModifyChoseFileSynInfo(string albumGuid, string filePath, long photoID, SyncStatesEnum synState, bool bSave)
        {
            // The photo id is written first. If that fails, the state, the album state and the
            // list are left alone.
            if (!Xml.SetFileAttribute(albumGuid, filePath, XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute, photoID.ToString()))
            {
                return;
            }
            Xml.SetFileAttribute(albumGuid, filePath, XmlConstStringDefine.sChose_FileElement_SynStateAttribute, ((int)synState).ToString());
            // The album state is recomputed after each file update, so it follows the files it is
            // made from.
            MaintainChoseAlbumSynState(albumGuid);
            RefreshInfo(albumGuid);
            if (bSave)
            {
                ChoseAlbumXMLSave();
            }
        }

        /// <summary>
        /// A bound album is synced when every file has a net photo and a synced state.
        /// </summary>
        public static void MaintainChoseAlbumSynState(string albumGuid)
        {
            long albumID = PhoebeGlobalUtil.StringToLong(Xml.GetAlbumAttribute(albumGuid, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute));
            SyncStatesEnum state = SyncStatesEnum.SYNC_STATE_SYNCED;
            // The state starts as synced and drops to NotSync at the first file that fails. A
            // bound album with no files therefore counts as synced.
            if (albumID <= 0)
            {
                state = SyncStatesEnum.NotSync;
            }
            else
            {
                string[] photoIDs = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute);
                string[] states = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_SynStateAttribute);
                for (int i = 0; photoIDs != null && i < photoIDs.Length; i++)
                {
                    SyncStatesEnum fileState = LocalFolderDataOperations.ParseSynState(states[i]);
                    // Example: album id 42 with files (7, synced) and (8, SYN_FILE_LOCAL) stays
                    // synced. If a third file has photo id 0, the album becomes NotSync.
                    if (PhoebeGlobalUtil.StringToLong(photoIDs[i]) <= 0
                        || (fileState != SyncStatesEnum.SYNC_STATE_SYNCED && fileState != SyncStatesEnum.SYN_FILE_LOCAL))
                    {
                        state = SyncStatesEnum.NotSync;
                        break;
                    }
                }
            }
            // This writes only the attribute. Refreshing the list entry and saving are left to the
            // caller, as ModifyChoseFileSynInfo does.
            Xml.SetAlbumAttribute(albumGuid, XmlConstStringDefine.sChose_AlbumElement_SynStateAttribute, ((int)state).ToString());
        }

        /// <summary>
        /// Files of the album not yet uploaded to the bound album.
        /// </summary>
        public static ArrayList GetAddFileListChoseSynToNet(string albumGuid)
        {
            // The ArrayList holds path strings, one for each file whose photo id is 0 or less.
            ArrayList files = new ArrayList();
            string[] paths = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_FullPathAttribute);
            string[] photoIDs = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute);
            for (int i = 0; paths != null && i < paths.Length; i++)
            {
                if (PhoebeGlobalUtil.StringToLong(photoIDs[i]) <= 0)
                {
                    files.Add(paths[i]);
                }
            }
            return files;
        }

        /// <summary>
        /// Uploaded files changed since, with their photo ids added to photoIDList.
        /// </summary>
        public static List<string> GetModifyFileListChoseSynToNet(string albumGuid, ref List<long> photoIDList)
        {
            // The ids are appended to the caller's list, and a null list is replaced with a new
            // one.
            if (photoIDList == null)
            {
                photoIDList = new List<long>();
            }
            List<string> files = new List<string>();
            string[] paths = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_FullPathAttribute);
            string[] photoIDs = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute);
            string[] states = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_SynStateAttribute);
            for (int i = 0; paths != null && i < paths.Length; i++)
            {
                long photoID = PhoebeGlobalUtil.StringToLong(photoIDs[i]);
                SyncStatesEnum state = LocalFolderDataOperations.ParseSynState(states[i]);
                // A file counts as changed when it has a net photo but its state is neither synced
                // nor SYN_FILE_LOCAL. Its path and id go into the two lists at the same position.
                if (photoID > 0 && state != SyncStatesEnum.SYNC_STATE_SYNCED && state != SyncStatesEnum.SYN_FILE_LOCAL)
                {
                    files.Add(paths[i]);
                    photoIDList.Add(photoID);
                }
            }
            return files;
        }

        /// <summary>
        /// Files of the album uploaded to albumID whose net photo is no longer in it. Empty while
        /// the album's photos are not known.
        /// </summary>
        public static List<string> GetDeleteChoseFileList(string albumGuid, long albumID)
        {
            List<string> files = new List<string>();
            List<long> albumPhotoIDs = null;
            // GetAlbumPhotoIDs fills the list through ref. A null list means the album's photos
            // are unknown, so nothing is reported deleted.
            LocalFolderDataOperations.GetAlbumPhotoIDs(albumID, ref albumPhotoIDs);
            if (albumPhotoIDs == null)
            {
                return files;
            }
            string[] paths = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_FullPathAttribute);
            string[] photoIDs = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute);
            for (int i = 0; paths != null && i < paths.Length; i++)
            {
                long photoID = PhoebeGlobalUtil.StringToLong(photoIDs[i]);
                // Example: the net album holds 7 and 9, and the files have ids 7, 8 and 0. Only
                // the file with 8 is listed, since 0 means it was never uploaded.
                if (photoID > 0 && !albumPhotoIDs.Contains(photoID))
                {
                    files.Add(paths[i]);
                }
            }
            return files;
        }

        /// <summary>
        /// Photo ids of albumID that no file of the album holds any more. Empty while the
        /// album's photos are not known.
        /// </summary>
        public static ArrayList GetDelFileListChoseSynToNet(string albumGuid, long albumID)
        {
            ArrayList deleted = new ArrayList();
            List<long> albumPhotoIDs = null;
            LocalFolderDataOperations.GetAlbumPhotoIDs(albumID, ref albumPhotoIDs);
            string[] photoIDs = Xml.GetFileAttributes(albumGuid, XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute);
            // This is the reverse of GetDeleteChoseFileList: it gives net ids that have no file,
            // not files that have no net photo.
            if (albumPhotoIDs == null || photoIDs == null)
            {
                return deleted;
            }
            // The file ids are parsed once, so each net id is checked against numbers, not text.
            List<long> choseIDs = new List<long>();
            foreach (string id in photoIDs)
            {
                choseIDs.Add(PhoebeGlobalUtil.StringToLong(id));
            }
            foreach (long photoID in albumPhotoIDs)
            {
                if (!choseIDs.Contains(photoID))
                {
                    // Example: the net album holds 7 and 9, and the files have ids 7 and 8. The
                    // ArrayList gets 9, stored as a boxed long.
                    deleted.Add(photoID);
                }
            }
            return deleted;
        }

        public static void ChoseAlbumXMLSave()
        {
            Xml.SaveChoseAlbumXMLFile();
        }

        public static void RefreshDataSource()
        {
            // This rebuilds the album list from the catalogue, which is needed after albums are
            // added or removed.
            FileManager.UniqueInstance.ChoseAlbumDataSource.RefreshFromCatalogue();
        }

        private static void RefreshInfo(string albumGuid)
        {
            // Only the one album's entry is refreshed. An unknown guid is ignored.
            ChoseAlbumDataInfo info = FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(albumGuid);
            if (info != null)
            {
                info.Refresh();
            }
        }

        private static bool IsShown(PhotoList shown, string albumGuid)
        {
            // The album type must be ChoseAlbum as well, so a shown list of another type with the
            // same ID text does not match. The guid is compared ignoring case.
            return shown != null && shown.AlbumType == AlbumType.ChoseAlbum
                && string.Equals(shown.ID, albumGuid, StringComparison.OrdinalIgnoreCase);
        }
    }
}
