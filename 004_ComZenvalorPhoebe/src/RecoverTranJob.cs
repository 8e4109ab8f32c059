/*
 * Restores transfer jobs that an earlier session left unfinished for the logged-in account. Init
 * checks that the account's TranJob.xml exists under the application data Users folder. It then
 * has the shared recover-job data manager load the jobs and reports whether any were read.
 * StartTranJob checks saved downloads against album existence and saved uploads against local
 * files, then asks the user through message boxes whether to resume, and either clears the saved
 * jobs or restarts them. Downloads are started one by one through the download helper. Uploads are
 * first grouped into operation managers in the global transfer registry and then launched together
 * by StartUploadJob.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Has no instance state; the only shared state is the static guard below and the singletons
    /// reached through FileManager and GlobalTranDataManager.
    /// </summary>
    public class RecoverTranJob
    {
        public RecoverTranJob()
        {

        }

        /// <summary>
        /// Static, so once any instance has entered StartTranJob, every later call in the process
        /// returns at once, even when the first call found nothing to resume.
        /// </summary>
        public static bool m_IsRecoverTran = false;

        /// <summary>
        /// Returns true only when a user is logged in, the per-user folder and its TranJob.xml
        /// exist, and loading that user's document leaves at least one job in the manager; any
        /// missing piece yields false before anything is loaded.
        /// </summary>
        public bool Init()
        {
            // The path is built in stages, each passed back through GetExtractDirPath before the
            // next segment is appended: the Users folder, then the account's folder, then the file
            // name.
            string dir = PhoebeGlobalUtil.GetAppDataPath();
            dir = PhoebeGlobalUtil.GetExtractDirPath(dir);
            dir = PhoebeGlobalUtil.GetExtractDirPath(dir + "Users");
            // A missing Users folder means no account has saved jobs, so the login check is not
            // reached.
            if (false == Directory.Exists(dir))
            {
                return false;
            }
            if (AccountInfo.IsLoginIn())
            {
                dir = PhoebeGlobalUtil.GetExtractDirPath(dir + AccountInfo.m_sFullusername);
                if (false == Directory.Exists(dir))
                {
                    return false;
                }
                // Only the file's existence is checked here; the load below is keyed by the
                // account name rather than by this path.
                dir += @"TranJob.xml";
                if (false == File.Exists(dir))
                {
                    return false;
                }
                //recover tran job from the file
                FileManager.UniqueInstance.m_RecoverTranJobDataManager.LoadTranJobDocumentObject(AccountInfo.m_sFullusername);
                // A file that exists but holds no jobs still reports false, so the caller has
                // nothing to resume.
                if (FileManager.UniqueInstance.m_RecoverTranJobDataManager.GetTranJobCount() > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Meant to follow a true result from Init; it reloads the jobs for userName, works out
        /// which ones can still run, shows one confirmation prompt for the whole set, and then
        /// either starts what remains or clears everything when the user declines or nothing is
        /// valid.
        /// </summary>
        public void StartTranJob(string userName)
        {
            if (m_IsRecoverTran)
            {
                return;
            }
            // The guard is set before the empty check, so a run that finds no jobs still blocks
            // any later attempt.
            m_IsRecoverTran = true;
            FileManager.UniqueInstance.m_RecoverTranJobDataManager.InitNETranJob(userName);
            List<NERecorverDownloadTranJobData> downData = FileManager.UniqueInstance.m_RecoverTranJobDataManager.GetRecorverDownloadTranJobData();
            List<NERecorverUploadTranJobData> uploadData = FileManager.UniqueInstance.m_RecoverTranJobDataManager.GetRecorverUploadTranJobData();
            if (downData.Count == 0 && uploadData.Count == 0)
            {
                return;
            }
            // Counts are per job, not per album: three saved downloads from one deleted album add
            // three to downAlbumInvalidCount.
            int downAlbumInvalidCount = 0;
            int downPhotoInvalidCount = 0;
            int uploadInvalidCount = 0;
            // Caches album IDs already found missing, so IsAlbumExist is asked at most once per
            // missing album; the same list later decides which downloads are skipped.
            List<long> downIvalidAlbumIds = new List<long>();       
            if (downData.Count > 0)
            {
                foreach (NERecorverDownloadTranJobData recorverData in downData)
                {
                    if (downIvalidAlbumIds.Contains(recorverData.AlbumID))
                    {
                        downAlbumInvalidCount++;
                    }
                    else if (false == NetAlbumDataOperations.IsAlbumExist(recorverData.AlbumID))
                    {
                        downIvalidAlbumIds.Add(recorverData.AlbumID);
                        downAlbumInvalidCount++;
                    }
                }
            }
            if (uploadData.Count > 0)
            {
                foreach (NERecorverUploadTranJobData recorverData in uploadData)
                {
                    // An upload is invalid when its source file is gone from disk;
                    // PrepareRecoverUploadJob repeats this test and skips such jobs.
                    if (false == File.Exists(recorverData.FilePath))
                    {
                        uploadInvalidCount ++;
                    }
                }
            }

            // Three branches choose the prompt: both kinds present, only downloads, or only
            // uploads. In each, all-invalid gives an OK-only notice followed by clearing, while
            // any valid job gives an OK/Cancel prompt where Cancel clears.
            if (downData.Count > 0 && uploadData.Count > 0)
            {
                if ((uploadInvalidCount == uploadData.Count) && downAlbumInvalidCount == downData.Count)
                {
                    //个人空间中，所有下载和上传的照片都已经不存在，给出提示后直接清闪存
                    MsgBoxWindow dlg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_AllNotExistDescript"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    dlg.ShowMsgBox(true);
                    // Jobs are removed from the manager first and SaveTranJobXML is called
                    // afterwards, the same pair used on every clearing path below.
                    FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteAllTranJob();
                    FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
                    return;
                }
                else
                {
                    //  个人空间中有上传或下载任务
                    MsgBoxWindow dlg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_Descript"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    // A false result from ShowMsgBox is treated as Cancel; any other result
                    // resumes, including when some of the jobs are invalid.
                    if (dlg.ShowMsgBox(true) == false)
                    {
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteAllTranJob();
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
                        return;
                    }
                }
            }
            else if (downData.Count > 0)
            {
                // With downloads only, the prompt depends on how many jobs point at vanished
                // albums: all of them, none, or some.
                if (downAlbumInvalidCount == downData.Count)
                {
                    MsgBoxWindow dlg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_DownloadAllNotExistDescript"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    dlg.ShowMsgBox(true);
                    FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteAllTranJob();
                    FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
                    return;
                }
                else if (downAlbumInvalidCount == 0)
                {
                    MsgBoxWindow dlg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_Descript"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    if (dlg.ShowMsgBox(true) == false)
                    {
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteAllTranJob();
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
                        return;
                    }
                }
                else
                {
                    // The partly invalid case adds a second line of text to the prompt; after OK
                    // the invalid jobs are skipped rather than started.
                    MsgBoxWindow dlg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_DownloadDescript"), PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_DownloadDeleteDescript"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    if (dlg.ShowMsgBox(true) == false)
                    {
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteAllTranJob();
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
                        return;
                    }
                }
            }
            else
            {
                // The upload-only branch mirrors the download-only one, counting missing source
                // files instead of missing albums.
                if (uploadInvalidCount == uploadData.Count)
                {
                    MsgBoxWindow dlg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_UploadAllNotExistDescript"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    dlg.ShowMsgBox(true);
                    FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteAllTranJob();
                    FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
                    return;
                }
                else if (uploadInvalidCount == 0)
                {
                    MsgBoxWindow dlg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_Descript"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    if (dlg.ShowMsgBox(true) == false)
                    {
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteAllTranJob();
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
                        return;
                    }
                }
                else
                {
                    MsgBoxWindow dlg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_UploadDescript"), PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_UploadDeleteDescript"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"),PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    if (dlg.ShowMsgBox(true) == false)
                    {
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteAllTranJob();
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
                        return;
                    }
                }
            }


            // Reached only after the user pressed OK, since every path with an all-invalid set or
            // a Cancel has already returned.
            if (downData.Count > 0)
            {
                foreach (var downloadData in downData)
                {
                    // Downloads whose album was found missing are neither started nor deleted in
                    // this loop.
                    if (!downIvalidAlbumIds.Contains(downloadData.AlbumID))
                    {
                        if (!IsExistDownLoadFile(downloadData))
                        {
                            // A declined or failed folder rebuild stops the whole loop, so the
                            // remaining downloads, valid ones included, are not started and keep
                            // their saved entries.
                            break;
                        }
                        StartDownloadJob(downloadData);
                        // The saved entry is removed only after the download has been handed to
                        // the helper.
                        FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(downloadData.TranJobGuid);
                    }
                }
            }
            if (uploadData.Count > 0)
            {
                foreach (var uploadInfo in uploadData)
                {
                    // Every upload goes through PrepareRecoverUploadJob and is then deleted, so
                    // jobs whose file is missing or whose type is not accepted are dropped as
                    // well.
                    PrepareRecoverUploadJob(uploadInfo);
                    FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(uploadInfo.TranJobGuid);
                }
                // StartUploadJob walks every manager in the global registry, so it runs once,
                // after all recovered uploads have been grouped, and only when at least one
                // manager exists.
                if (GlobalTranDataManager.UniqueInstance.OperationTranDataDic.Count > 0)
                {
                    StartUploadJob();
                }
            }
            downData.Clear();
            uploadData.Clear();
            downIvalidAlbumIds.Clear();
        }

        /// <summary>
        /// Turns one saved upload into an UploadTranDataInfo and adds it to the operation manager
        /// for its OperationGuid, so saved jobs that share an operation are regrouped under one
        /// manager; jobs whose source file is gone are skipped.
        /// </summary>
        private void PrepareRecoverUploadJob(NERecorverUploadTranJobData data)
        {
            if (!File.Exists(data.FilePath))
            {
                return;
            }
            // An existing manager keeps its own type; the saved OperationType of later jobs with
            // the same GUID is not consulted.
            OperationTranDataManager opDataManager = GlobalTranDataManager.UniqueInstance.Find(data.OperationGuid);
            if (opDataManager == null)
            {
                opDataManager = new OperationTranDataManager(data.OperationGuid);
                // Only a new manager gets its type from the saved integer, the OperationType the
                // upload was started with. Print, download and any unknown value leave before Add,
                // so such a job is never registered or queued.
                switch ((OperationType)data.OperationType)
                {
                    case OperationType.LocalFileUpdateByNewAlbum:
                    case OperationType.LocalFileUpdateBySelectAlbum:
                    case OperationType.SynNotBindLocalByNewAlbum:
                    case OperationType.AddLocalFileSynToNetAlbum:
                    case OperationType.RightDragFromOutAddFile:
                    case OperationType.BasketUploadPhoto:
                    case OperationType.NEWPHOTOFORSYNCHRONIZATIONFROMCHOSE:
                    case OperationType.ModifyLocalFileSynToNetAlbum:
                    case OperationType.MODIFYPHOTOFORSYNCHRONIZATIONFROMCHOSE:
                        opDataManager.OperationTypeProperty = (OperationType)data.OperationType;
                        break;
                    default:
                        return;
                }
                GlobalTranDataManager.UniqueInstance.Add(opDataManager);
            }

            // The job GUID is parsed from its saved string with new Guid, which throws
            // FormatException for text that is not in a GUID format.
            UploadTranDataInfo info = new UploadTranDataInfo(new Guid(data.TranJobGuid), data.FilePath, UploadOperationType.NormalUpload);                   
            // The quality the upload was started with; a job saved without one is sent as COMMON.
            if (data.UploadType == (int)PhoebeGlobal.UploadPhotoType.UPLOAD_NONE)
            {
                info.UploadPhotoTypeProperty = PhoebeGlobal.UploadPhotoType.COMMON;
            }
            else
            {
                info.UploadPhotoTypeProperty = (PhoebeGlobal.UploadPhotoType)data.UploadType;
            }
            info.AlbumIDProperty = data.AlbumID;
            info.FolderGuidProperty = data.FolderGuid;
            info.PhotoIDProperty = data.PhotoID;
            info.WidthProperty = data.iWidth;
            info.HeightProperty = data.iHeight;
            // A watermark is attached only when the type is zero or more and a path or text was
            // saved; 0 maps to WORD, 1 to PIC_WATERMARK, and any other non-negative value, for
            // example 2, falls back to WORD.
            if (data.m_iWaterMarkType >= 0 && false == string.IsNullOrEmpty(data.m_sAddWaterMark))
            {
                Communication.AddWaterMarkArgs waterMarkParam = new AddWaterMarkArgs(true);
                waterMarkParam.m_IsAddWaterMark = true;
                if (data.m_iWaterMarkType == 0)
                {
                    waterMarkParam.m_WaterMarkParam.WatermarkType = PhoebeGlobal.WATERMARKTYPE.WORD;
                }
                else if (data.m_iWaterMarkType == 1)
                {
                    waterMarkParam.m_WaterMarkParam.WatermarkType = PhoebeGlobal.WATERMARKTYPE.PIC_WATERMARK;
                }
                else
                {
                    waterMarkParam.m_WaterMarkParam.WatermarkType = PhoebeGlobal.WATERMARKTYPE.WORD;
                }
                // The saved string is used as the word or picture value for whichever watermark
                // type was chosen above.
                waterMarkParam.m_WaterMarkParam.WordOrPicPath = data.m_sAddWaterMark;
                info.m_AddWaterMarkParam = waterMarkParam;
            }
            opDataManager.Add(info);            
        }

        /// <summary>
        /// Prepares a download's target folder. When the folder is missing the user is asked to
        /// rebuild it, and false is returned if they decline or creation throws. Otherwise leftover
        /// files from the same job are removed and true is returned.
        /// </summary>
        public bool IsExistDownLoadFile(NERecorverDownloadTranJobData data)
        {
            if (!Directory.Exists(data.TargetPath))
            {
                MsgBoxWindow dlg = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_DirNotExisted"), PhoebeGlobalUtil.GetStringByID("SID_StartUp_LastTranJobRevert_RebuildDirConfirm"), "", "", PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                dlg.Owner = Application.Current.MainWindow;
                dlg.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                if (dlg.ShowMsgBox(true) == false)
                {
                    return false;
                }
                else
                {
                    try
                    {
                        Directory.CreateDirectory(data.TargetPath);
                    }
                    catch(Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("Create directory error in StartDownloadJob" + ex.Message.ToString(), true);
                        return false;
                    }
                }
            }
            //delete files
            DirectoryInfo dir = new DirectoryInfo(data.TargetPath);
            // Only files directly in the folder are checked. A file is deleted when its name
            // before the last dot equals TranJobGuid. With GUID text g, g.jpg and g.tmp are
            // deleted, while g.part.tmp (stem g.part) and a file named g with no dot stay. Names
            // starting with a dot give index 0 and are skipped. The comparison is case-sensitive.
            FileInfo[] allFiles = dir.GetFiles();
            string firstname = "";
            foreach (FileInfo file in allFiles)
            {
                int index = file.Name.LastIndexOf(".");
                if (index > 0)
                {
                    firstname = file.Name.Substring(0, index);
                    if (firstname == data.TranJobGuid)
                    {
                        try
                        {
                            File.Delete(file.FullName);
                        }
                        catch (System.Exception)
                        {
                            // A file that cannot be deleted is left in place, and the method still
                            // returns true.
                            ;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Hands one saved download to the download helper, converting the stored integer back to
        /// the Communication OperationType and passing the saved URL, album and photo IDs, target
        /// folder and tag.
        /// </summary>
        public void StartDownloadJob(NERecorverDownloadTranJobData data)
        {
            NetAlbumDownloadHelper.UniqueInstance.DownSinglePhotoFromAlbum(data.URL, 
                (Com.Zenvalor.Phoebe.Communication.OperationType)data.OperationType,
                data.AlbumID, data.PhotoID, data.TargetPath, true, data.Tag);
        }

        /// <summary>
        /// Launches every operation manager in the global registry whose type is one of the upload
        /// types, not only the managers built by this class.
        /// </summary>
        public void StartUploadJob()
        {
            // The registry's shared lock is held for the whole loop, so other code taking the same
            // lock cannot change the dictionary while it is being enumerated.
            lock(GlobalTranDataManager.OperationTranDataObject)
            {
                foreach(OperationTranDataManager tranDataManager in GlobalTranDataManager.UniqueInstance.OperationTranDataDic.Values)
                {
                    // Changed photos of a bound folder or curated album go through the modify-sync
                    // path, the other recovered uploads through the album upload path, and any other
                    // type is left untouched.
                    switch(tranDataManager.OperationTypeProperty)
                    {
                        case OperationType.LocalFileUpdateByNewAlbum:
                        case OperationType.LocalFileUpdateBySelectAlbum:
                        case OperationType.SynNotBindLocalByNewAlbum:
                        case OperationType.AddLocalFileSynToNetAlbum:
                        case OperationType.RightDragFromOutAddFile:
                        case OperationType.BasketUploadPhoto:
                        case OperationType.NEWPHOTOFORSYNCHRONIZATIONFROMCHOSE:
                            NetAlbumUploadHelper.UniqueInstance.ExecuteUploadPhotosToAlbum(tranDataManager);
                            break;
                        case OperationType.ModifyLocalFileSynToNetAlbum:
                        case OperationType.MODIFYPHOTOFORSYNCHRONIZATIONFROMCHOSE:
                            NetAlbumUploadHelper.UniqueInstance.ExecuteUploadModifySynPhotosToAlbum(tranDataManager);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
