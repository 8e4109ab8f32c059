/*
 * Fetches the photo groups of one PaiPai subject, or the pictures of one group, from the server,
 * then downloads each thumbnail into a cache folder and adds it to the right pane as it arrives.
 * Asking for groups ends in GetPhotoGroupIndexResponse, which replaces the shared group list and
 * starts one cover download per group. Asking for a group ends in GetPhotoIndexResponse, which
 * starts one download per picture. Both kinds of download finish in DownloadPhotoResponse, which
 * reads the group list under the same lock and checks m_lShownGroupID before adding the result on
 * the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Singleton that drives the PaiPai subjects: fetch a subject's photo groups, keep them in
    /// FManagerDatas.s_PaiPaiPhotoGroupList and cache their covers; the covers, or the pictures of
    /// one group, are shown on the right through FManagerDatas.s_PaiPaiPhotoList.
    /// </summary>
    public class PaiPaiBusinessController
    {
        // The group whose pictures are shown; 0 while the groups themselves are shown.
        private long m_lShownGroupID = 0;

        /// <summary>
        /// The one instance is created by the runtime's one-time static initialization of this
        /// nested class.
        /// </summary>
        private class PaiPaiBusinessControllerCenter
        {
            private PaiPaiBusinessControllerCenter()
            {
            }
            internal static PaiPaiBusinessController uniqueInstance = new PaiPaiBusinessController();
        }

        private PaiPaiBusinessController()
        {
        }

        public static PaiPaiBusinessController UniqueInstance
        {
            get { return PaiPaiBusinessControllerCenter.uniqueInstance; }
        }

        /// <summary>
        /// 获取拍拍专辑列表: asks the server for one page of the named subject's photo groups
        /// </summary>
        /// <param name="subjectName">subject name as the left list shows it</param>
        /// <param name="pageNumber">页码</param>
        /// <param name="numberPerPage">每页显示的记录数量</param>
        public void GetSubjectPhotoGroupIndex(string subjectName, int pageNumber, int numberPerPage)
        {
            // A negative class type means the name is not in the subject list, so nothing is
            // requested and the pane keeps what it shows.
            int nClassType = PaipaiSubjectDataOperations.UniqueInstance.paipaiSubjectXMLManage.GetClassTypeByName(subjectName);
            if (nClassType < 0)
            {
                return;
            }
            List<PicType> picTypeList = new List<PicType>();
            // The server takes a list of subjects, but only this one is sent; for example, class
            // type 3 becomes PicType.Food.
            picTypeList.Add((PicType)nClassType);
            PaiPaiShareAlbumTran.UniqueInstance.GetPhotoGroupIndex(picTypeList, pageNumber, numberPerPage,
                new GetPhotoGroupIndex_Response(GetPhotoGroupIndexResponse), new GetPhotoGroupIndex_Error(GetPhotoGroupIndexError));
        }

        private void GetPhotoGroupIndexResponse(List<PhotoGroupData> pList)
        {
            // A null answer counts as no groups, so the group and photo lists below are still
            // cleared.
            List<PhotoGroupData> groups = pList == null ? new List<PhotoGroupData>() : pList;
            // Reset when the answer arrives, so that covers finishing from now on pass the check
            // in DownloadPhotoResponse.
            m_lShownGroupID = 0;
            if (Application.Current != null)
            {
                // The pane switch and the photo list clear run on the dispatcher. Without an
                // Application they are skipped, but the group list below is still replaced.
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, delegate
                {
                    GlobalManager.g_MainWindow.ShowRightAlbumType = ShareAlbumShowEnum.PaiPaiSubject;
                    FManagerDatas.s_PaiPaiPhotoList.Clear();
                });
            }
            // This is the lock DownloadPhotoResponse takes, so a download callback never walks a
            // half-replaced list.
            lock (FManagerDatas.s_PaiPaiPhotoGroupList)
            {
                FManagerDatas.s_PaiPaiPhotoGroupList.Clear();
                FManagerDatas.s_PaiPaiPhotoGroupList.AddRange(groups);
            }

            // 下载专辑封面
            string sCacheFolder = GetCacheFolder();
            foreach (PhotoGroupData group in groups)
            {
                DownloadPaiPaiPhotoArgs args = new DownloadPaiPaiPhotoArgs(Guid.NewGuid());
                args.m_sURL = group.m_sCoverSFURL;
                args.groupID = group.m_PhotoGroupID;
                // A photoID of 0 marks the download as a cover rather than a picture.
                args.photoID = 0;
                args.themeName = group.m_ThemeType;
                args.m_PaiPaiOperationType = OperationType.PaiPaiAlbumCoverImage;
                args.m_sTargetFolderPath = sCacheFolder;
                PaiPaiShareAlbumTran.UniqueInstance.DownloadPhotoByURL(args,
                    new DownloadPaiPaiPhoto_Response(DownloadPhotoResponse), new DownloadPaiPaiPhoto_Error(DownloadPhotoError));
            }
        }

        /// <summary>
        /// The user's cache, or the program's temp folder before log-in: the subjects are public.
        /// </summary>
        private static string GetCacheFolder()
        {
            string sFolder = CommunicationUtil.GetUserCacheFolder();
            // When there is no user cache folder, for example before log-in, the files go to the
            // AppData path followed by \temp\.
            return sFolder != null ? sFolder : PhoebeGlobalUtil.GetAppDataPath() + "\\temp\\";
        }

        private void GetPhotoGroupIndexError(ErrorCode errCode)
        {
            // The error is only logged, and the pane keeps what it already showed.
            PhoebeGlobalTrace.WriteMsgLog("PaiPai GetPhotoGroupIndex error " + errCode.ToString(), true);
        }

        /// <summary>
        /// 获取专辑的照片列表: shows the pictures of the group in place of the groups
        /// </summary>
        public void GetGroupPhotoIndex(long groupID)
        {
            // Set before asking, so covers still downloading are no longer added and only this
            // group's pictures are.
            m_lShownGroupID = groupID;
            FManagerDatas.s_PaiPaiPhotoList.Clear();
            PaiPaiShareAlbumTran.UniqueInstance.GetPhotoIndex(groupID,
                new GetPhotoIndex_Response(GetPhotoIndexResponse), new GetPhotoIndex_Error(GetPhotoIndexError));
        }

        private void GetPhotoIndexResponse(List<PaiPaiPhotoData> pList)
        {
            // A null answer starts no downloads, and the pane stays empty from the clear above.
            if (pList == null)
            {
                return;
            }
            // 下载专辑照片
            string sCacheFolder = GetCacheFolder();
            foreach (PaiPaiPhotoData photo in pList)
            {
                DownloadPaiPaiPhotoArgs args = new DownloadPaiPaiPhotoArgs(Guid.NewGuid());
                args.m_sURL = photo.m_sPhotoSFURL;
                args.groupID = photo.m_lGroupID;
                args.photoID = photo.m_lPhotoID;
                args.m_PaiPaiOperationType = OperationType.SFIMage;
                args.m_sTargetFolderPath = sCacheFolder;
                PaiPaiShareAlbumTran.UniqueInstance.DownloadPhotoByURL(args,
                    new DownloadPaiPaiPhoto_Response(DownloadPhotoResponse), new DownloadPaiPaiPhoto_Error(DownloadPhotoError));
            }
        }

        private void GetPhotoIndexError(ErrorCode errCode)
        {
            PhoebeGlobalTrace.WriteMsgLog("PaiPai GetPhotoIndex error " + errCode.ToString(), true);
        }

        /// <summary>
        /// Covers and pictures share one download callback. Each is shown only while the right pane
        /// still shows what it belongs to: the groups for a cover, its group for a picture.
        /// </summary>
        private void DownloadPhotoResponse(DownloadPaiPaiPhotoResponseArgs arg)
        {
            // The download's operation type tells a cover from a picture, since both share this
            // callback.
            bool bCover = arg.OperationType == (int)OperationType.PaiPaiAlbumCoverImage;
            TheirRightShowPhoto shown = null;
            lock (FManagerDatas.s_PaiPaiPhotoGroupList)
            {
                // A result is kept only if its group is still in the current list, which also
                // supplies the time, camera and city. The loop does not stop at a match, so with
                // repeated IDs the last matching group wins.
                foreach (PhotoGroupData group in FManagerDatas.s_PaiPaiPhotoGroupList)
                {
                    if (group.m_PhotoGroupID == arg.groupID)
                    {
                        if (bCover)
                        {
                            // Only covers record their cache path on the group.
                            group.m_sCoverSFCache = arg.sPhotoPath;
                        }
                        shown = new TheirRightShowPhoto();
                        shown.FilePath = arg.sPhotoPath;
                        shown.GroupID = arg.groupID;
                        shown.PhotoID = arg.photoID;
                        shown.UploadTime = PhoebeGlobalUtil.GetTimeFromLongToString(group.m_PhotoGroupCreateTime);
                        shown.Camera = group.m_sCanvas;
                        shown.Address = group.m_City;
                    }
                }
            }
            if (shown != null && Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, delegate
                {
                    // Example: a cover of group 12 is added while m_lShownGroupID is 0. A picture
                    // of group 12 is added while 12 is shown, and dropped once the groups are
                    // shown again.
                    if (m_lShownGroupID == (bCover ? 0 : arg.groupID))
                    {
                        FManagerDatas.s_PaiPaiPhotoList.Add(shown);
                    }
                });
            }
        }

        private void DownloadPhotoError(DownloadPaiPaiPhotoErrorArgs arg)
        {
            // Failures are logged only and never retried, so that thumbnail is simply missing from
            // the pane.
            PhoebeGlobalTrace.WriteMsgLog("PaiPai photo download failed " + arg.groupID.ToString() + " " + arg.photoID.ToString(), true);
        }
    }
}
