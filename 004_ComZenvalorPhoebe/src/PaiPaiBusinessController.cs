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
    /// FManagerDatas.s_PaiPaiPhotoGroupList and cache their covers.
    /// </summary>
    public class PaiPaiBusinessController
    {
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
            int nClassType = PaipaiSubjectDataOperations.UniqueInstance.paipaiSubjectXMLManage.GetClassTypeByName(subjectName);
            if (nClassType < 0)
            {
                return;
            }
            List<PicType> picTypeList = new List<PicType>();
            picTypeList.Add((PicType)nClassType);
            PaiPaiShareAlbumTran.UniqueInstance.GetPhotoGroupIndex(picTypeList, pageNumber, numberPerPage,
                new GetPhotoGroupIndex_Response(GetPhotoGroupIndexResponse), new GetPhotoGroupIndex_Error(GetPhotoGroupIndexError));
        }

        private void GetPhotoGroupIndexResponse(List<PhotoGroupData> pList)
        {
            List<PhotoGroupData> groups = pList == null ? new List<PhotoGroupData>() : pList;
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal, delegate
                {
                    GlobalManager.g_MainWindow.ShowRightAlbumType = ShareAlbumShowEnum.PaiPaiSubject;
                });
            }
            lock (FManagerDatas.s_PaiPaiPhotoGroupList)
            {
                FManagerDatas.s_PaiPaiPhotoGroupList.Clear();
                FManagerDatas.s_PaiPaiPhotoGroupList.AddRange(groups);
            }

            // 下载专辑封面
            string sCacheFolder = CommunicationUtil.GetUserCacheFolder();
            foreach (PhotoGroupData group in groups)
            {
                DownloadPaiPaiPhotoArgs args = new DownloadPaiPaiPhotoArgs(Guid.NewGuid());
                args.m_sURL = group.m_sCoverSFURL;
                args.groupID = group.m_PhotoGroupID;
                args.photoID = 0;
                args.themeName = group.m_ThemeType;
                args.m_PaiPaiOperationType = OperationType.PaiPaiAlbumCoverImage;
                args.m_sTargetFolderPath = sCacheFolder;
                PaiPaiShareAlbumTran.UniqueInstance.DownloadPhotoByURL(args,
                    new DownloadPaiPaiPhoto_Response(DownloadCoverResponse), new DownloadPaiPaiPhoto_Error(DownloadCoverError));
            }
        }

        private void GetPhotoGroupIndexError(ErrorCode errCode)
        {
            PhoebeGlobalTrace.WriteMsgLog("PaiPai GetPhotoGroupIndex error " + errCode.ToString(), true);
        }

        private void DownloadCoverResponse(DownloadPaiPaiPhotoResponseArgs arg)
        {
            lock (FManagerDatas.s_PaiPaiPhotoGroupList)
            {
                foreach (PhotoGroupData group in FManagerDatas.s_PaiPaiPhotoGroupList)
                {
                    if (group.m_PhotoGroupID == arg.groupID)
                    {
                        group.m_sCoverSFCache = arg.sPhotoPath;
                    }
                }
            }
        }

        private void DownloadCoverError(DownloadPaiPaiPhotoErrorArgs arg)
        {
            PhoebeGlobalTrace.WriteMsgLog("PaiPai cover download failed " + arg.groupID.ToString(), true);
        }
    }
}
