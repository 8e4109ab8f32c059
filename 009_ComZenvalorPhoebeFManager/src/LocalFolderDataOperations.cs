/*
 * Keeps the local-folder catalogue held by FManagerDatas.m_LocalFolderXMLManage and mirrors each
 * change into the shared data sources: the folder list, the folder tree, the locked list and, when
 * the folder is the one shown, FManagerDatas.s_lstPhotosShow. An import walks a folder (and
 * optionally its sub folders), adding folder and file nodes, then refreshes the sources and
 * rebuilds the watch list once at the end; StopImportFolder ends it early through a shared flag.
 * Removal reads what it needs from the catalogue before dropping the nodes, and deletes files with
 * the folder watcher paused. The sync part keeps each folder's bound album id and state and each
 * file's net photo id and state as text attributes, and derives upload, change and delete lists by
 * comparing them with the album's photo ids from the partial GetNetAlbumPhotoIDs. Most methods
 * change the catalogue in memory only; SaveLocalFolderXML, or a bSave argument, writes it out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Operations on the local-folder catalogue: import, folders, files and their sync binding to
    /// a net album. Each change is mirrored in the folder list, the folder tree and, when the
    /// folder is the one shown, in the photo list on the right.
    /// </summary>
    public static partial class LocalFolderDataOperations
    {
        /// <summary>
        /// Returned by GetFolderToAlbumSynState when the guid is not in the catalogue; callers
        /// compare the result with it before reading the out album id, as
        /// MaintainLocalFolderSynState does.
        /// </summary>
        public static int s_FolderToAlbumSynState_Unknown = -1;
        public static int s_FolderToAlbumSynState_NotSyn = -2;

        /// <summary>
        /// Guid of the folder the import is working on; empty between imports.
        /// </summary>
        public static string sCurrentImportGuid = string.Empty;

        /// <summary>
        /// Set by StopImportFolder and read by ImportDir between files and between sub folders;
        /// volatile so an import on another thread, like the one ImportSingleDirBackground starts,
        /// sees the write.
        /// </summary>
        private static volatile bool s_bStopImport = false;

        /// <summary>
        /// Every operation here reads and writes this one shared catalogue object, so changes made
        /// here are seen by all other users of FManagerDatas.
        /// </summary>
        private static LocalFolderXMLManage Xml
        {
            get { return FManagerDatas.m_LocalFolderXMLManage; }
        }

        #region import

        /// <summary>
        /// Imports a folder (with bRecursive its sub folders too) into the catalogue. true when
        /// pictures were catalogued, false when none were, null on an error (the exception is
        /// left in PhoebeGlobalImage.LastException).
        /// </summary>
        public static bool? StartImportFolder(string folderPath, string desc, bool bRecursive)
        {
            // Cleared at each start, so a stop affects only the import running when it was
            // requested.
            s_bStopImport = false;
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                // A missing or empty path counts as nothing catalogued, so the caller gets false
                // rather than the null kept for errors.
                return false;
            }
            try
            {
                // Normalised so the path has the form the catalogue stores and looks up by.
                string path = LocalFolderXMLManage.NormalizeFolderPath(folderPath);
                string parentGuid = string.Empty;
                // The new folder nests under its parent only when the parent is already
                // catalogued; otherwise parentGuid stays empty and it is added without a parent.
                DirectoryInfo parent = Directory.GetParent(path);
                if (parent != null)
                {
                    parentGuid = Xml.GetFolderGuidByFullPath(parent.FullName);
                }
                // All catalogue changes are made first; the data sources and the watch list are
                // then rebuilt once for the whole walk, not once per folder.
                int imported = ImportDir(path, parentGuid, desc, bRecursive);
                RefreshDataSources();
                FileManager.UniqueInstance.s_SystemFileWatch.RefreshWatchFolders();
                // The count includes files AddFileNode accepted with 0, so re-importing a folder
                // whose 3 pictures are already catalogued still returns true; only a walk with no
                // picture accepted, or stopped before the first one, returns false.
                return imported > 0;
            }
            catch (Exception ex)
            {
                // Kept for the caller, which only sees null.
                PhoebeGlobalImage.LastException = ex;
                PhoebeGlobalTrace.WriteMsgLog("[StartImportFolder]: " + ex.Message, true);
                return null;
            }
            finally
            {
                // Runs on success and on error, so the guid never outlives the import that set it.
                sCurrentImportGuid = string.Empty;
            }
        }

        public static void StopImportFolder()
        {
            // Only raises the flag; the running import stops at its next check, keeps what it
            // catalogued so far, and StartImportFolder still refreshes the sources.
            s_bStopImport = true;
        }

        /// <summary>
        /// Imports one folder, without its sub folders, on a background thread and saves.
        /// </summary>
        public static void ImportSingleDirBackground(DirectoryInfo dir)
        {
            // A null folder starts no thread.
            if (dir == null)
            {
                return;
            }
            // The import runs off the caller's thread; the catalogue is saved only on true, so a
            // false or null result leaves the file as it was.
            Thread thread = new Thread(new ThreadStart(delegate
            {
                if (StartImportFolder(dir.FullName, string.Empty, false) == true)
                {
                    SaveLocalFolderXML();
                }
            }));
            // A background thread does not keep the process alive when the application exits
            // mid-import.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Catalogues one folder and, when bRecursive, its sub folders depth first; returns the
        /// number of accepted pictures in the whole subtree.
        /// </summary>
        private static int ImportDir(string path, string parentGuid, string desc, bool bRecursive)
        {
            // Checked before touching the catalogue, so a stopped import adds no empty folder
            // node.
            if (s_bStopImport)
            {
                return 0;
            }
            bool bNewFolder = false;
            // An already catalogued folder is reused; only a folder created here may be taken out
            // again at the end.
            string guid = Xml.GetFolderGuidByFullPath(path);
            if (string.IsNullOrEmpty(guid))
            {
                guid = Xml.AddFolderNode(parentGuid, path, desc, true, 0, SyncStatesEnum.NotSync);
                bNewFolder = true;
            }
            // Published so other code can tell which folder the import is on; StartImportFolder
            // clears it.
            sCurrentImportGuid = guid;
            // The progress view is optional; with none handed over the import just runs without
            // reporting.
            ImportFolderProgress progress = FManagerDatas.s_ImportFolderProgress;
            if (progress != null)
            {
                progress.ImportOp = ImportFileOpTypeEnum.ImportFile_SEARCH;
                progress.ImprotFolderProperty = path;
            }

            int imported = 0;
            string[] files = Directory.GetFiles(path);
            // Sorted case-insensitively so files are catalogued in the same order whatever order
            // the file system lists them in.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                if (s_bStopImport)
                {
                    break;
                }
                // Files IsFileImport rejects are skipped; a negative result from AddFileNode is
                // not counted.
                if (FCommonUtil.IsFileImport(new FileInfo(file)) && Xml.AddFileNode(guid, file, 0, SyncStatesEnum.NotSync) >= 0)
                {
                    imported++;
                }
            }
            if (bRecursive)
            {
                // Sub folders are walked in sorted order too, with this folder's guid as parent
                // and an empty description; IsFolderFilt folders are skipped entirely.
                string[] dirs = Directory.GetDirectories(path);
                Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
                foreach (string dir in dirs)
                {
                    if (s_bStopImport)
                    {
                        break;
                    }
                    if (!FCommonUtil.IsFolderFilt(dir))
                    {
                        imported += ImportDir(dir, guid, string.Empty, true);
                    }
                }
            }
            // A new folder that ends up with no picture, here or below, is not kept.
            if (bNewFolder && Xml.GetFileCount(guid) == 0)
            {
                // A new folder with no files of its own is kept when a sub folder survived under
                // it; e.g. an empty folder whose child holds 2 pictures stays as the child's
                // parent.
                string[] subs = Xml.GetSubDirs(guid);
                if (subs == null || subs.Length == 0)
                {
                    // Removed with its sub folders, which by this point hold no pictures either.
                    Xml.RemoveFolderNode(guid, true);
                }
            }
            return imported;
        }

        #endregion

        #region folders

        /// <summary>
        /// Catalogues a folder (under its parent when the parent is catalogued) and returns its
        /// guid; a folder already listed keeps its guid and takes the new binding.
        /// </summary>
        public static string AddLocalFolder(string folderPath, string desc, bool isSurveil, long albumID, SyncStatesEnum synState)
        {
            // Normalised so an existing entry is found whatever form the caller passed.
            string path = LocalFolderXMLManage.NormalizeFolderPath(folderPath);
            string guid = Xml.GetFolderGuidByFullPath(path);
            if (string.IsNullOrEmpty(guid))
            {
                string parentGuid = string.Empty;
                DirectoryInfo parent = Directory.GetParent(path);
                if (parent != null)
                {
                    parentGuid = Xml.GetFolderGuidByFullPath(parent.FullName);
                }
                guid = Xml.AddFolderNode(parentGuid, path, desc, isSurveil, albumID, synState);
            }
            else
            {
                // For a listed folder only the album id and state are rewritten; desc and
                // isSurveil are left as they were.
                Xml.SetFolderNodeAttributeValueByGuid(guid, XmlConstStringDefine.sLocal_FolderElement_AlbumIDAttribute, albumID.ToString());
                Xml.SetFolderNodeAttributeValueByGuid(guid, XmlConstStringDefine.sLocal_FolderElement_SynStateAttribute, ((int)synState).ToString());
            }
            RefreshDataSources();
            // The watch list is rebuilt because a newly added folder may be one to watch.
            FileManager.UniqueInstance.s_SystemFileWatch.RefreshWatchFolders();
            return guid;
        }

        public static void RemoveLocalFolder(string folderGuid)
        {
            // Shorthand: drops the folder with its sub folders, deletes no file and calls nothing
            // back.
            RemoveLocalFolder(folderGuid, true, false, false, null);
        }

        /// <summary>
        /// Takes a folder out of the catalogue (bRecursive: with its sub folders, else they move
        /// up a level). With bDeleteFiles its catalogued files are deleted, to the recycle bin when
        /// bRecycleBin. callBack gets the folder's path afterwards.
        /// </summary>
        public static void RemoveLocalFolder(string folderGuid, bool bRecursive, bool bDeleteFiles, bool bRecycleBin, DeleteFolderCallBack callBack)
        {
            // Read before the node is removed, since after that the path is no longer in the
            // catalogue.
            string folderPath = Xml.GetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
            List<string> files = new List<string>();
            // The file list is gathered while the nodes still exist; once RemoveFolderNode runs
            // their paths are gone.
            if (bDeleteFiles)
            {
                List<string> guids = new List<string>();
                guids.Add(folderGuid);
                if (bRecursive)
                {
                    // Sub folders of every depth are added, so their files are deleted too.
                    CollectSubFolders(folderGuid, guids);
                }
                foreach (string guid in guids)
                {
                    string[] paths = Xml.GetArraysFileAttributeValuesByFolderGuid(guid, XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);
                    if (paths != null)
                    {
                        files.AddRange(paths);
                    }
                }
            }

            // The guids actually removed; an empty list means the folder was not catalogued, and
            // then no file is deleted and the callback is not called.
            List<string> removed = Xml.RemoveFolderNode(folderGuid, bRecursive);
            if (removed.Count == 0)
            {
                return;
            }

            SystemFilesWatch watch = FileManager.UniqueInstance.s_SystemFileWatch;
            // The watcher is paused so the deletions below are not picked up as changes to
            // imported folders; the finally resumes it even when a deletion throws.
            watch.SuspendFileWatcher();
            try
            {
                foreach (string file in files)
                {
                    DeleteFile(file, bRecycleBin);
                }
                // The folder itself goes only when bDeleteFiles emptied it completely; sub folder
                // directories and any non-catalogued file keep it on disk.
                if (bDeleteFiles && !string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath)
                    && Directory.GetFileSystemEntries(folderPath).Length == 0)
                {
                    Directory.Delete(folderPath);
                }
            }
            catch (Exception ex)
            {
                // A failed deletion is logged and not passed on; the catalogue entries are already
                // gone, so the cleanup below still runs.
                PhoebeGlobalTrace.WriteMsgLog("[RemoveLocalFolder]: " + ex.Message, true);
            }
            finally
            {
                watch.ResumeFileWatcher();
            }

            PhotoList shown = FManagerDatas.s_lstPhotosShow;
            // The right pane is cleared when it shows any of the removed folders, whether as a
            // local or a locked album.
            if (shown != null && (shown.AlbumType == AlbumType.Local || shown.AlbumType == AlbumType.LockAlbum) && removed.Contains(shown.ID))
            {
                shown.RemoveAll(new CleanPhotosShowArgs(false));
            }
            // Locked entries for every removed guid are dropped, so the locked list does not point
            // to missing folders.
            LockAlbumOperations.RemoveLockedData(removed);
            RefreshDataSources();
            watch.RefreshWatchFolders();
            if (callBack != null)
            {
                // Called with the path read at the start, even when deleting files failed.
                callBack(folderPath);
            }
        }

        public static string GetFolderGuidByFullPath(string folderPath)
        {
            return Xml.GetFolderGuidByFullPath(folderPath);
        }

        public static string GetFolderNodeAttribute(string folderGuid, string attribute)
        {
            return Xml.GetFolderNodeAttributeValueByGuid(folderGuid, attribute);
        }

        public static void ModifyFolderNodeAttribute(string folderGuid, string attribute, string value)
        {
            // The folder's row is refreshed only when the setter reports the write; an unknown
            // guid changes nothing.
            if (Xml.SetFolderNodeAttributeValueByGuid(folderGuid, attribute, value))
            {
                RefreshFolderInfo(folderGuid);
            }
        }

        public static string GetXmlVersion()
        {
            return Xml.GetXmlVersion();
        }

        public static void SaveLocalFolderXML()
        {
            Xml.SaveLocalFolderXMLFile();
        }

        #endregion

        #region files

        /// <summary>
        /// Catalogues a file of a folder: 1 added, 0 already there, -1 no such folder, -3 the
        /// folder is locked (hidden). With bShowIfShown the file joins the photo list when its
        /// folder is the one shown.
        /// </summary>
        public static int AddFileToLocal(string folderGuid, string filePath, bool bShowIfShown)
        {
            // A file added by hand: no net photo id yet and not synced.
            return AddFile(folderGuid, 0, filePath, SyncStatesEnum.NotSync, bShowIfShown);
        }

        /// <summary>
        /// Catalogues a downloaded file with its net photo id and sync state.
        /// </summary>
        public static int AddFileToLocal(string folderGuid, long photoID, string filePath, SyncStatesEnum synState)
        {
            // A download is always shown when its folder is the one on the right.
            return AddFile(folderGuid, photoID, filePath, synState, true);
        }

        private static int AddFile(string folderGuid, long photoID, string filePath, SyncStatesEnum synState, bool bShowIfShown)
        {
            // An empty guid attribute is taken as "no such folder".
            if (string.IsNullOrEmpty(Xml.GetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_GuidAttribute)))
            {
                return -1;
            }
            // "1" marks a locked folder; nothing is added to it.
            if (Xml.GetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute) == "1")
            {
                return -3;
            }
            int ret = Xml.AddFileNode(folderGuid, filePath, photoID, synState);
            // The file was already listed, so AddFileNode returned 0; the net id and state are
            // recorded without saving, and the caller still gets 0.
            if (ret == 0 && photoID > 0)
            {
                // A download's completion after the folder watcher listed the file.
                MofidyLocalFileSynInfo(folderGuid, filePath, photoID, synState, false, bShowIfShown);
            }
            // 0 and negative results from AddFileNode pass through unchanged, with no refresh.
            if (ret != 1)
            {
                return ret;
            }
            // The first file turns an empty folder into one with files, so all the sources are
            // rebuilt; later files only refresh the folder's own row.
            if (Xml.GetFileCount(folderGuid) == 1)
            {
                RefreshDataSources();
            }
            else
            {
                RefreshFolderInfo(folderGuid);
            }
            PhotoList shown = FManagerDatas.s_lstPhotosShow;
            // The path check keeps a photo already in the pane from being added twice.
            if (bShowIfShown && IsShown(shown, folderGuid) && shown.GetPhotoByFilePath(filePath) == null)
            {
                shown.AddPhoto(new RightShowPhoto(filePath, (int)synState, AlbumType.Local, photoID));
            }
            return 1;
        }

        /// <summary>
        /// Takes a file out of a folder's catalogue (the file itself stays).
        /// </summary>
        public static void DelFileFromLocal(string folderGuid, string filePath)
        {
            // false means the file was not catalogued in that folder, so there is nothing to
            // refresh.
            if (!Xml.RemoveFileNode(folderGuid, filePath))
            {
                return;
            }
            // Removing the last file empties the folder, so the whole sources are rebuilt rather
            // than one row.
            if (Xml.GetFileCount(folderGuid) == 0)
            {
                RefreshDataSources();
            }
            else
            {
                RefreshFolderInfo(folderGuid);
            }
            PhotoList shown = FManagerDatas.s_lstPhotosShow;
            if (IsShown(shown, folderGuid))
            {
                shown.DeletePhotoByFullPath(filePath);
            }
        }

        public static int GetFileCountByFolderGuid(string folderGuid)
        {
            return Xml.GetFileCount(folderGuid);
        }

        public static string[] GetArraysFileNodeAttributes(string folderGuid, string attribute)
        {
            return Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, attribute);
        }

        public static string GetFileNodeAttribute(string folderGuid, string filePath, string attribute)
        {
            return Xml.GetFileAttribute(folderGuid, filePath, attribute);
        }

        /// <summary>
        /// attribute of the folder's file whose keyAttribute equals keyValue.
        /// </summary>
        public static string GetFileNodeAttribute(string folderGuid, string keyAttribute, string keyValue, string attribute)
        {
            return Xml.GetFileAttributeByKey(folderGuid, keyAttribute, keyValue, attribute);
        }

        /// <summary>
        /// The folder's files with their sync states; null for an unknown folder.
        /// </summary>
        public static List<PhotoInfoNode> GetPhotoInfos(string folderGuid)
        {
            // Read as two parallel arrays, index i of each belonging to the same file; an unknown
            // folder or a length mismatch gives null.
            string[] paths = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);
            string[] states = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_SynStateAttribute);
            if (paths == null || states == null || paths.Length != states.Length)
            {
                return null;
            }
            List<PhotoInfoNode> infos = new List<PhotoInfoNode>();
            for (int i = 0; i < paths.Length; i++)
            {
                // A file with no state attribute counts as NotSync, per ParseSynState.
                infos.Add(new PhotoInfoNode(paths[i], ParseSynState(states[i])));
            }
            return infos;
        }

        #endregion

        #region sync binding

        /// <summary>
        /// The folder's sync state (a SyncStatesEnum int) and bound album (0 when it is bound to
        /// none); s_FolderToAlbumSynState_Unknown for an unknown folder.
        /// </summary>
        public static int GetFolderToAlbumSynState(string folderGuid, out long albumID)
        {
            // Set first so the out value is 0 even for an unknown folder.
            albumID = 0;
            if (string.IsNullOrEmpty(Xml.GetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_GuidAttribute)))
            {
                return s_FolderToAlbumSynState_Unknown;
            }
            albumID = PhoebeGlobalUtil.StringToLong(Xml.GetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_AlbumIDAttribute));
            return (int)ParseSynState(Xml.GetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_SynStateAttribute));
        }

        /// <summary>
        /// Binds the folder to albumID with the given state; bSave writes the catalogue.
        /// </summary>
        public static void ModifyFolderNoderSynInfo(string folderGuid, long albumID, SyncStatesEnum synState, bool bSave)
        {
            // Written without checking the folder exists; RefreshFolderInfo then updates the row,
            // or does nothing when the folder is not in the list.
            Xml.SetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_AlbumIDAttribute, albumID.ToString());
            Xml.SetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_SynStateAttribute, ((int)synState).ToString());
            RefreshFolderInfo(folderGuid);
            if (bSave)
            {
                SaveLocalFolderXML();
            }
        }

        /// <summary>
        /// As above, and the files whose photo ids are in photoIDList (comma separated) take the
        /// state too.
        /// </summary>
        public static void ModifyFolderNoderSynInfo(string folderGuid, long albumID, string photoIDList, string filePathList, SyncStatesEnum synState, bool bSave)
        {
            // Ids may be split by commas, semicolons or bars and are trimmed below; a null list
            // means no file changes state, and only the folder is rebound. For example "12, 15"
            // selects the files whose stored photo id is "12" or "15".
            string[] ids = (photoIDList == null ? string.Empty : photoIDList).Split(new char[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries);
            string[] paths = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);
            string[] photoIDs = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute);
            if (paths != null && photoIDs != null)
            {
                List<string> wanted = new List<string>();
                foreach (string id in ids)
                {
                    wanted.Add(id.Trim());
                }
                for (int i = 0; i < paths.Length && i < photoIDs.Length; i++)
                {
                    // Compared as text against the stored attribute, so "012" in the list would
                    // not match a stored "12".
                    if (wanted.Contains(photoIDs[i]))
                    {
                        Xml.SetFileAttribute(folderGuid, paths[i], XmlConstStringDefine.sLocal_FileElement_SynStateAttribute, ((int)synState).ToString());
                    }
                }
            }
            // The folder binding, the row refresh and the save are left to the shorter overload.
            ModifyFolderNoderSynInfo(folderGuid, albumID, synState, bSave);
        }

        /// <summary>
        /// Records a file's net photo id and state. bSave writes the catalogue; bShowIfShown
        /// updates the shown photo's sync icon.
        /// </summary>
        public static void MofidyLocalFileSynInfo(string folderGuid, string filePath, long photoID, SyncStatesEnum synState, bool bSave, bool bShowIfShown)
        {
            // The id write failing means the file is not catalogued in that folder, so the state
            // is not written either.
            if (!Xml.SetFileAttribute(folderGuid, filePath, XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute, photoID.ToString()))
            {
                return;
            }
            Xml.SetFileAttribute(folderGuid, filePath, XmlConstStringDefine.sLocal_FileElement_SynStateAttribute, ((int)synState).ToString());
            if (bShowIfShown && IsShown(FManagerDatas.s_lstPhotosShow, folderGuid))
            {
                RightShowPhoto photo = FManagerDatas.s_lstPhotosShow.GetPhotoByFilePath(filePath);
                if (photo != null)
                {
                    // The shown photo object is changed in place, so the pane's sync icon follows
                    // without rebuilding the list.
                    photo.PhotoProperty.PhotoIDProperty = photoID;
                    photo.SynStateProperty = (int)synState;
                }
            }
            if (bSave)
            {
                SaveLocalFolderXML();
            }
        }

        /// <summary>
        /// Sets the folder and every one of its files to synState.
        /// </summary>
        public static void ModifyFolderAndAllFileSyn(string folderGuid, bool bSave, int synState)
        {
            // The state goes in as the raw number the caller passed, on the folder and on every
            // file.
            Xml.SetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_SynStateAttribute, synState.ToString());
            Xml.SetAllFileAttribute(folderGuid, XmlConstStringDefine.sLocal_FileElement_SynStateAttribute, synState.ToString());
            RefreshFolderInfo(folderGuid);
            if (bSave)
            {
                SaveLocalFolderXML();
            }
        }

        /// <summary>
        /// Works out the folder's state from its files: a bound folder is synced when every file
        /// has a net photo and a synced state, else not synced.
        /// </summary>
        public static void MaintainLocalFolderSynState(string folderGuid)
        {
            long albumID;
            int state = GetFolderToAlbumSynState(folderGuid, out albumID);
            if (state == s_FolderToAlbumSynState_Unknown)
            {
                return;
            }
            // Starts from synced and drops to NotSync at the first file that fails; a bound folder
            // with no files therefore counts as synced.
            SyncStatesEnum newState = SyncStatesEnum.SYNC_STATE_SYNCED;
            if (albumID <= 0)
            {
                // A folder bound to no album is never synced, whatever its files say.
                newState = SyncStatesEnum.NotSync;
            }
            else
            {
                List<PhotoInfoNode> infos = GetPhotoInfos(folderGuid);
                string[] photoIDs = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute);
                for (int i = 0; infos != null && i < infos.Count; i++)
                {
                    // SYN_FILE_LOCAL counts as synced as well; e.g. files with ids 7 and 9, one
                    // SYNCED and one SYN_FILE_LOCAL, leave the folder synced.
                    bool bSynced = infos[i].SyncState == SyncStatesEnum.SYNC_STATE_SYNCED || infos[i].SyncState == SyncStatesEnum.SYN_FILE_LOCAL;
                    if (!bSynced || PhoebeGlobalUtil.StringToLong(photoIDs[i]) <= 0)
                    {
                        newState = SyncStatesEnum.NotSync;
                        break;
                    }
                }
            }
            Xml.SetFolderNodeAttributeValueByGuid(folderGuid, XmlConstStringDefine.sLocal_FolderElement_SynStateAttribute, ((int)newState).ToString());
            RefreshFolderInfo(folderGuid);
        }

        /// <summary>
        /// Files never uploaded to the bound album (no net photo id).
        /// </summary>
        public static List<string> GetNewAddFileList(string folderGuid)
        {
            List<string> files = new List<string>();
            string[] paths = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);
            string[] photoIDs = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute);
            for (int i = 0; paths != null && photoIDs != null && i < paths.Length; i++)
            {
                // A file with id 0 or below has never been uploaded, so it belongs in the upload
                // list.
                if (PhoebeGlobalUtil.StringToLong(photoIDs[i]) <= 0)
                {
                    files.Add(paths[i]);
                }
            }
            return files;
        }

        /// <summary>
        /// Uploaded files changed since (a net photo id, but not in a synced state), with their
        /// photo ids in the same order.
        /// </summary>
        public static List<string> GetModifyFileList(string folderGuid, out List<long> photoIDList)
        {
            photoIDList = new List<long>();
            List<string> files = new List<string>();
            string[] paths = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);
            string[] photoIDs = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute);
            string[] states = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_SynStateAttribute);
            for (int i = 0; paths != null && photoIDs != null && states != null && i < paths.Length; i++)
            {
                long photoID = PhoebeGlobalUtil.StringToLong(photoIDs[i]);
                SyncStatesEnum state = ParseSynState(states[i]);
                // For example a file with id 42 and state NotSync is listed with 42 at the same
                // index of photoIDList; id 0, or a synced state, is skipped.
                if (photoID > 0 && state != SyncStatesEnum.SYNC_STATE_SYNCED && state != SyncStatesEnum.SYN_FILE_LOCAL)
                {
                    files.Add(paths[i]);
                    photoIDList.Add(photoID);
                }
            }
            return files;
        }

        /// <summary>
        /// Files of the folder uploaded to albumID whose net photo is no longer in the album.
        /// Empty while the album's photos are not known.
        /// </summary>
        public static List<string> GetDelLocalFileList(string folderGuid, long albumID)
        {
            List<string> files = new List<string>();
            List<long> albumPhotoIDs = null;
            // With no implementation of the partial method the call is dropped and the list stays
            // null, which gives the empty result.
            GetNetAlbumPhotoIDs(albumID, ref albumPhotoIDs);
            if (albumPhotoIDs == null)
            {
                return files;
            }
            string[] paths = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);
            string[] photoIDs = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute);
            for (int i = 0; paths != null && photoIDs != null && i < paths.Length; i++)
            {
                long photoID = PhoebeGlobalUtil.StringToLong(photoIDs[i]);
                // Only uploaded files count; e.g. local ids 5 and 8 against album ids 5 and 6 list
                // the file with id 8.
                if (photoID > 0 && !albumPhotoIDs.Contains(photoID))
                {
                    files.Add(paths[i]);
                }
            }
            return files;
        }

        /// <summary>
        /// Photo ids of albumID that no file of the folder holds any more (deleted locally).
        /// Empty while the album's photos are not known.
        /// </summary>
        public static System.Collections.ArrayList GetDelFileList(string folderGuid, long albumID)
        {
            System.Collections.ArrayList deleted = new System.Collections.ArrayList();
            List<long> albumPhotoIDs = null;
            GetNetAlbumPhotoIDs(albumID, ref albumPhotoIDs);
            // Both sides must be known; with either missing nothing is reported as deleted.
            string[] photoIDs = Xml.GetArraysFileAttributeValuesByFolderGuid(folderGuid, XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute);
            if (albumPhotoIDs == null || photoIDs == null)
            {
                return deleted;
            }
            // The folder's ids include 0 for never-uploaded files, which never matches an album
            // photo.
            List<long> localIDs = new List<long>();
            foreach (string id in photoIDs)
            {
                localIDs.Add(PhoebeGlobalUtil.StringToLong(id));
            }
            foreach (long photoID in albumPhotoIDs)
            {
                // An album photo no local file points to was deleted locally; e.g. album ids 5 and
                // 6 against local ids 5 and 0 give 6.
                if (!localIDs.Contains(photoID))
                {
                    deleted.Add(photoID);
                }
            }
            return deleted;
        }

        /// <summary>
        /// The photo ids of a net album; left null while the net-album catalogue doesn't know it.
        /// </summary>
        static partial void GetNetAlbumPhotoIDs(long albumID, ref List<long> photoIDs);

        /// <summary>
        /// Lets other classes of this assembly reach the partial method, which is private to this
        /// class.
        /// </summary>
        internal static void GetAlbumPhotoIDs(long albumID, ref List<long> photoIDs)
        {
            GetNetAlbumPhotoIDs(albumID, ref photoIDs);
        }

        #endregion

        /// <summary>
        /// Brings the folder list, the folder tree and the locked list in line with the catalogue.
        /// </summary>
        public static void RefreshDataSources()
        {
            // The list is shared through FManagerDatas and the tree through FileManager; either
            // may not have been handed over yet and is then skipped.
            LocalFolderDataSource list = FManagerDatas.s_LocalDataSource;
            if (list != null)
            {
                list.RefreshFromCatalogue();
            }
            LocalTreeViewData tree = FileManager.UniqueInstance.LocalTreeViewDataSource;
            if (tree != null)
            {
                tree.RefreshFromCatalogue();
            }
        }

        /// <summary>
        /// Missing states read as NotSync; anything else is read as a number and cast to the enum
        /// as it stands.
        /// </summary>
        internal static SyncStatesEnum ParseSynState(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return SyncStatesEnum.NotSync;
            }
            return (SyncStatesEnum)(int)PhoebeGlobalUtil.StringToLong(value);
        }

        /// <summary>
        /// A missing file is skipped quietly; otherwise it goes to the recycle bin or is deleted
        /// outright.
        /// </summary>
        internal static void DeleteFile(string filePath, bool bRecycleBin)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            if (bRecycleBin)
            {
                PhoebeGlobalUtil.SendToRecycleBin(filePath);
            }
            else
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Refreshes only the one folder's row; a folder not in the list changes nothing.
        /// </summary>
        private static void RefreshFolderInfo(string folderGuid)
        {
            LocalFolderDataSource list = FManagerDatas.s_LocalDataSource;
            LocalFolderDataInfo info = list == null ? null : list.GetFolderDataInfo(folderGuid);
            if (info != null)
            {
                info.Refresh();
            }
        }

        /// <summary>
        /// Only a local album view matches, with the guid compared case-insensitively; a locked
        /// album view is never treated as shown here.
        /// </summary>
        private static bool IsShown(PhotoList shown, string folderGuid)
        {
            return shown != null && shown.AlbumType == AlbumType.Local
                && string.Equals(shown.ID, folderGuid, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Depth first: each sub folder is added before its own sub folders, so all descendants end
        /// up in guids.
        /// </summary>
        private static void CollectSubFolders(string folderGuid, List<string> guids)
        {
            string[] subs = Xml.GetSubDirs(folderGuid);
            if (subs == null)
            {
                return;
            }
            foreach (string sub in subs)
            {
                guids.Add(sub);
                CollectSubFolders(sub, guids);
            }
        }
    }
}
