using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media.Animation;



using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;




namespace Com.Zenvalor.Phoebe.Communication
{
    public class NetAlbumDownloadHelper : NetAlbumDownloadHelperBase
    {
        #region variable

        private volatile static NetAlbumDownloadHelper instance = null;
        private NetAlbumDownloadHelper()
        {
           
        }
        private static object syncRoot = new Object();

        public static NetAlbumDownloadHelper UniqueInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new NetAlbumDownloadHelper();
                    }
                }
                return instance;
            }
        }

        private void InitDownloadJobMonitor()
        {
           Analysis.UniqueInstance.PostUserMessage(PostMessageType.Download);

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                    DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    TranJobsMonitor.UniqueInstanceDown.Owner = Application.Current.MainWindow;
                    if (TranJobsMonitor.UniqueInstanceDown.ScaleTimes!= 1)
                    {
                        TranJobsMonitor.UniqueInstanceDown.ScaleTimes = 1;
                    }
                    if(TranJobsMonitor.UniqueInstanceDown.Visibility != Visibility.Visible)
                    {
                        MonitorAnimationManager.UniqueInstance.ShowTranJobsWindows(TranJobsMonitor.UniqueInstanceDown);
                    }
                    else if(TranJobsMonitor.UniqueInstanceDown.Opacity <1)
                    {
                        TranJobsMonitor.UniqueInstanceDown.TabControl_JobList.SelectedIndex = 0;
                        MonitorAnimationManager.UniqueInstance.ShowTranJobsWindows(TranJobsMonitor.UniqueInstanceDown);
                    }
                    else 
                    {
                        if (TranJobsMonitor.UniqueInstanceDown.Left < 0 || TranJobsMonitor.UniqueInstanceDown.Top < 0)
                        {
                            PhoebeGlobalUtil.AdjustWindowStartUpLocation(TranJobsMonitor.UniqueInstanceDown);
                        }

                        TranJobsMonitor.UniqueInstanceDown.TabControl_JobList.SelectedIndex = 0;
                    }

                    TranJobsMonitor.UniqueInstanceDown.TranJobIsCompleted = false;
                    TranJobsMonitor.UniqueInstanceDown.NetDisconnectErrorProperty = false;
                    DownloadErrorProcess.IsNewTranJobsError = false;
                }));
            }
        }
        private void InitDownloadTranJonManage(int targetCount)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new ThreadStart(() =>
                {
                    if (IsDownloadJobsCancelled)
                    {
                        RecoverDownloadManagerDefaultSet();
                        IsDownloadJobsCancelled = false;
                    }
                    else if (TranJobsManager.UniqueInstanceDown.NumberTotal == TranJobsManager.UniqueInstanceDown.NumberCompleted + TranJobsManager.UniqueInstanceDown.NumberFailed)
                    {
                        RecoverDownloadManagerDefaultSet();
                    }


                    TranJobsManager.UniqueInstanceDown.IsAddMonitorJobProperty = true;
                    TranJobsManager.UniqueInstanceDown.NumberTotal = TranJobsManager.UniqueInstanceDown.NumberTotal + targetCount;
                    TranJobsManager.UniqueInstanceDown.IsAddMonitorJobProperty = false;

                    TranJobsManager.UniqueInstanceDown.FlowSpeed = 0;
                    TranJobsManager.UniqueInstanceDown.MaxCurrentProgress = (double)(TranJobsManager.UniqueInstanceDown.NumberCompleted + TranJobsManager.UniqueInstanceDown.NumberFailed) / TranJobsManager.UniqueInstanceDown.NumberTotal;
                    TranJobsManager.UniqueInstanceDown.ProcessTranJobCompleted();

                    ShowMiniControl(TranType.Download);
                    MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.Visibility = Visibility.Hidden;
                    MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.TranJobIsFinished = false;
                    TranJobsManager.UniqueInstanceDown.BeginSpeedTime();
                }));
            }
        }
        private void InitDownloadSingleTranJonManage()
        {
            if (IsDownloadJobsCancelled)
            {
                IsDownloadJobsCancelled = false;
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Send, new ThreadStart(() =>
                    {
                        if (TranJobsManager.UniqueInstanceDown.NumberFailed == 0
                            && TranJobsManager.UniqueInstanceDown.NumberTotal == 
                            TranJobsManager.UniqueInstanceDown.NumberCompleted + TranJobsManager.UniqueInstanceDown.NumberFailed)
                        {
                            TranJobsManager.UniqueInstanceDown.NumberTotal = 0;
                            TranJobsManager.UniqueInstanceDown.NumberCompleted = 0;
                            TranJobsManager.UniqueInstanceDown.NumberFailed = 0;

                        }

                        TranJobsManager.UniqueInstanceDown.IsAddMonitorJobProperty = true;
                        TranJobsManager.UniqueInstanceDown.NumberTotal += 1;
                        TranJobsManager.UniqueInstanceDown.IsAddMonitorJobProperty = false;
                        ShowMiniControl(TranType.Download);


                        MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.Visibility = Visibility.Hidden;

                        TranJobsManager.UniqueInstanceDown.BeginSpeedTime();
                    }));
            }


        }

        private void RecoverDownloadManagerDefaultSet()
        {
            TranJobsManager.UniqueInstanceDown.TranJobs_UnCompleted.Clear();
            TranJobsManager.UniqueInstanceDown.TranJobs_Completed.Clear();
            TranJobsManager.UniqueInstanceDown.NumberTotal = 0;
            TranJobsManager.UniqueInstanceDown.NumberFailed = 0;
            TranJobsManager.UniqueInstanceDown.NumberCompleted = 0;
            TranJobsManager.UniqueInstanceDown.MaxCurrentProgress = 0;
            TranJobsManager.UniqueInstanceDown.TotalProgressPercent = 0;
        }

        private PrepareDownloadMonitorDataList PrepareDownloadMonitorData(Guid currentTranJobGuid, List<string> urlList, List<long> photoIDList, long albumID, string targetPath, OperationType operationType, string infoTag)
        {
            PrepareDownloadMonitorDataList dataList = new PrepareDownloadMonitorDataList(currentTranJobGuid);
            string photoPath = "", URL = "";

            IsStopAllDownloadTranJob = false;

            NetAlbumObject albumNode = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumNodeByAlbumID(albumID);
            if (albumNode == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("albumNode is null in PrepareDownloadMonitorData " + albumID.ToString(), true);
                return dataList;
            }
            NetPhotoObject photoNode = null;

            for (int i = 0; i < urlList.Count; i++)
            {
                URL = urlList[i];
                Guid downPhotoGuid = Guid.NewGuid();

                if (string.IsNullOrEmpty(URL))
                {
                    PhoebeGlobalTrace.WriteMsgLog("Download URL empty", true);
                }
                else if (albumNode.SortPhotoIDListAttribute.Count > 0)
                {
                    photoNode = albumNode.GetNetPhotoObject(photoIDList[i]);
                    if (photoNode == null)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("Not Back Can not found PhotoNode albumID: " + albumID.ToString() + " PhotoID: " + photoIDList[i].ToString(), true);
                        continue;
                    }
                    string photoDes = photoNode.NetPhotoBaseDataAttribute.photoDescription;
                    photoPath = NetAlbumDownloadHelperBase.BuildDownloadPhotoPath(URL, photoDes, downPhotoGuid, targetPath);

                }
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Send, new ThreadStart(() =>
                    {
                        if (IsStopAllDownloadTranJob)
                        {
                            return;
                        }

                        TranJobsManager.UniqueInstanceDown.TranJobs_UnCompleted.Add(
                            new DownloadTranJob(true, downPhotoGuid, albumID,
                            targetPath, photoPath, URL, infoTag, operationType, photoIDList[i], false));
                    }));
                }

                PrepareDownloadMonitorData data = new PrepareDownloadMonitorData(downPhotoGuid, photoPath, URL, photoIDList[i]);
                dataList.prepareDownloadDataList.Insert(0, data);

            }

           
            FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();

            return dataList;
        }
        private void PrepareDownloadRequestData(PrepareDownloadMonitorDataList dataList, long albumID, string targetPath, OperationType operationType, string infoTag)
        {
            PrepareDownloadMonitorData data = null;
            for (int i = dataList.prepareDownloadDataList.Count - 1; i >= 0; i--)
            {
                data = dataList.prepareDownloadDataList[i];
                PostSingleDownloadPhotoRequest(data.gTaskGuid, data.sURL, operationType, albumID, data.lPhotoID, targetPath, data.sFilePath, infoTag, null, null);
            }
        }
        public void PostSingleDownloadPhotoRequest(Guid guid, string URL, OperationType operationType, long albumID, long photoID, string folderPath, string sPhotoPath, string tag,NetCallBackDelegate_Response addPhotoDelegate,NetCallBackDelegate_Error addPhotoErrorDelegate)
        {
            RequestData requestData = new RequestData(guid);
            requestData.httpHead.HTTPHost = URL;
            Callback callbackfunc = new Callback();
            callbackfunc.m_sTag = "url";
            
            callbackfunc.AddErrorDelegate(DownloadPhotosErrCallback);
            callbackfunc.AddResponseDelegate(DownloadPhotosResponseCallback);

            callbackfunc.AddRevDelegate(DownloadPhotosRcvCallback);

             if (addPhotoDelegate != null)
            {
                callbackfunc.AddResponseDelegate(addPhotoDelegate);
            }
            if (addPhotoErrorDelegate != null)
            {
                callbackfunc.AddErrorDelegate(addPhotoErrorDelegate);
            }

            requestData.CallbackFunc = callbackfunc;
            requestData.ResponseFile = sPhotoPath;
            requestData.ResponseUsingFile = true;
            requestData.TransportType = TransType.Download;

            DownloadRequestToResponseData reqest2response = new DownloadRequestToResponseData(guid, operationType, albumID, photoID, sPhotoPath, tag);
            requestData.DataRequestToResponse = (BaseDataRequestToResponse)reqest2response;

            ThreadsManager.ThreadsManager.Download(requestData);
        }
        public void DownloadPhotosRcvCallback(Guid GID, long RcvLenth, long TotalLenth, string sTag)
        {
            int index = -1;
            TranJob currentTranJob = TranJobsManager.UniqueInstanceDown.GetTranJobByGuid(GID, out index);
            if (currentTranJob == null)
            {
                return;
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    if ((double)RcvLenth / TotalLenth * 100 < 100 && currentTranJob.Progress < 100)
                    {
                        currentTranJob.Progress = (double)RcvLenth / TotalLenth * 100;
                    }
                    else if ((double)RcvLenth / TotalLenth * 100 >= 100)
                    {
                        Analysis.UniqueInstance.DownloadAmount += 1;
                    }
                    TranJobsManager.UniqueInstanceDown.SetRevDataToCacuSpeed(GID, RcvLenth, TotalLenth, index);
                }));
            }
        }
        public void DownloadPhotosResponseCallback(Guid GID, ResponseData responseData, string sTag)
        {
            if (sTag == "all")
            {
                DownloadAllPhotosSuccessInAlbum(GID, responseData.DataRequestToResponse, responseData.ResponseDataFile);
            }
            else
            {
                DownloadPhotoSuccessByURL(GID, responseData.DataRequestToResponse, responseData.ResponseDataFile);
            }
        }
        private void DownloadAllPhotosSuccessInAlbum(Guid photoGuid, BaseDataRequestToResponse baseDataRequestToResponse, string sDownloadPhotoPath)
        {
            DownloadProcessTranJobUI(photoGuid, sDownloadPhotoPath);

            ProcessDownloadPhotoSuccessInAlbum(photoGuid,baseDataRequestToResponse,sDownloadPhotoPath);

            DownloadProcessUI();
            FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(photoGuid.ToString());
        }
        private void ProcessDownloadPhotoSuccessInAlbum(Guid photoGuid, BaseDataRequestToResponse baseDataRequestToResponse, string sDownloadPhotoPath)
        {
            DownloadRequestToResponseData data = baseDataRequestToResponse as DownloadRequestToResponseData;
            if (data == null)
            {
                return;
            }
            SuperficialWindowController.UniqueInstance.m_DownloadArgs = new DownloadSuperficailWindowEventArgs(new Guid(data.m_sTag));

            switch (data.m_OperationType)
            {
                case OperationType.OFImage:
                    ProcessDownloadOF(photoGuid, data, sDownloadPhotoPath);
                    break;
                case OperationType.ShowRightNotExist:
                    break;
                case OperationType.NetAlbumSynToLocal:
                    ProcessNetAlbumSynToLocalFolder(photoGuid, data, sDownloadPhotoPath);
                    SaveSynXMLByCount(TranType.Download);
                    break;
                case OperationType.SAVEDIRECTORY2CHOSE:
                case OperationType.Download_Syn_ToChoseAlbum:
                    ProcessDownloadToChoseAlbum(data, sDownloadPhotoPath);
                    SaveSynXMLByCount(TranType.Download);
                    break;
            }
        }
        private void ProcessDownloadOF(Guid photoGuid, DownloadRequestToResponseData data, string sDownLoadPhotoPath)
        {
            NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute( data.m_lPhotoID, XmlConstStringDefine.sNet_PhotoElement_OFCACHEAttribute, sDownLoadPhotoPath);
            LocalFolderDataOperations.AddFileToLocal( data.m_sTag, data.m_lPhotoID, sDownLoadPhotoPath, SyncStatesEnum.SYNC_STATE_SYNCED);
            NetAlbumDownloadHelperBase.DownloadToLocalAddPhotoToRight(data.m_lAlbumID, data.m_sTag, sDownLoadPhotoPath, (int)SyncStatesEnum.SYNC_STATE_SYNCED, data.m_lPhotoID);

        }
        private void ProcessNetAlbumSynToLocalFolder(Guid photoGuid, DownloadRequestToResponseData data, string sDownLoadPhotoPath)
        {
            NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(data.m_lPhotoID, XmlConstStringDefine.sNet_PhotoElement_OFCACHEAttribute, sDownLoadPhotoPath);
            // downloaded: synced on both sides
            NetAlbumDataOperations.ModifyPhotoSynState(data.m_lPhotoID, SyncStatesEnum.SYNC_STATE_SYNCED);
            LocalFolderDataOperations.AddFileToLocal(data.m_sTag, data.m_lPhotoID, sDownLoadPhotoPath, SyncStatesEnum.SYNC_STATE_SYNCED);

            //更新右侧的单张图片的同步状态
            if ((int)FManagerDatas.s_lstPhotosShow.AlbumType == (int)AlbumType.NetAlbum &&
                FManagerDatas.s_lstPhotosShow.ID == data.m_lAlbumID.ToString())
            {
                RightShowPhoto photoNode = FManagerDatas.s_lstPhotosShow.GetPhotoByPhotoID(data.m_lPhotoID.ToString());
                if (photoNode != null)
                {
                    if (Application.Current != null)
                    {
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Send, new ThreadStart(() =>
                            {
                                photoNode.SynStateProperty = (int)SyncStatesEnum.Synchronizating;
                            }));
                    }
                }
            }

            if (NetAlbumDataOperations.GetAlbumPhotoCount(data.m_lAlbumID) == LocalFolderDataOperations.GetFileCountByFolderGuid(data.m_sTag))
            {
                LocalFolderDataOperations.ModifyFolderNodeAttribute(data.m_sTag, XmlConstStringDefine.sLocal_FolderElement_DescAttribute,
                    NetAlbumDataOperations.GetNetAlbumNodeAttribute(data.m_lAlbumID,XmlConstStringDefine.sNet_AlbumElement_DescAttribute));
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Send, new ThreadStart(() =>
                        {
                            NetAlbumDataOperations.ModifyAlbumSynState(data.m_lAlbumID, SyncStatesEnum.Synchronizating);
                            LocalFolderDataOperations.ModifyFolderNoderSynInfo(data.m_sTag, data.m_lAlbumID, SyncStatesEnum.Synchronizating, true);
                        }));
                } 
            }

            NetAlbumDownloadHelperBase.DownloadToLocalAddPhotoToRight(data.m_lAlbumID, data.m_sTag, sDownLoadPhotoPath, (int)SyncStatesEnum.Synchronizating, data.m_lPhotoID);
        }
        /// <summary>
        /// The downloaded file joins the curated album (m_sTag is its guid). On a sync from its bound
        /// album the file keeps the net photo's id and both are synced.
        /// </summary>
        private void ProcessDownloadToChoseAlbum(DownloadRequestToResponseData data, string sDownLoadPhotoPath)
        {
            NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(data.m_lPhotoID, XmlConstStringDefine.sNet_PhotoElement_OFCACHEAttribute, sDownLoadPhotoPath);
            ChoseAlbumDataOperations.AddChoseFileNode(data.m_sTag, sDownLoadPhotoPath, true);
            if (data.m_OperationType == OperationType.Download_Syn_ToChoseAlbum)
            {
                NetAlbumDataOperations.ModifyPhotoSynState(data.m_lPhotoID, SyncStatesEnum.SYNC_STATE_SYNCED);
                ChoseAlbumDataOperations.ModifyChoseFileSynInfo(data.m_sTag, sDownLoadPhotoPath, data.m_lPhotoID, SyncStatesEnum.SYNC_STATE_SYNCED, true);
                NetAlbumDataOperations.MaintainNetAlbumSynState(data.m_lAlbumID);
                SynCommonUtil.UpdateSynCheck(data.m_sTag, AlbumType.ChoseAlbum);
            }
            else
            {
                ChoseAlbumDataOperations.MaintainChoseAlbumSynState(data.m_sTag);
                ChoseAlbumDataOperations.ChoseAlbumXMLSave();
            }
        }
        #endregion
        public void DownLoadPhotoFromAlbum(long albumID, string targetPath, OperationType operationType, string infoTag)
        {
            InitDownloadJobMonitor();

            if (albumID > 0)
            {
                ArrayList photoIDList = NetAlbumDataOperations.GetPhotoNodeAttributesByAlbumID(albumID, XmlConstStringDefine.sNet_PhotoElement_PhotoIDAttribute);
                if (photoIDList == null || photoIDList.Count == 0)
                {
                    return;
                }

                List<string> URLList = new List<string>();
                List<long> photoIDInList = new List<long>();
                for (int i = 0; i < photoIDList.Count; i++)
                {
                    long photoID = PhoebeGlobalUtil.StringToLong(photoIDList[i].ToString());
                    if (photoID != 0)
                    {
                       string url = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, XmlConstStringDefine.sNet_PhotoElement_OFURLAttribute);
                        if (!string.IsNullOrEmpty(url))
                        {
                            URLList.Add(url);
                            photoIDInList.Add(photoID);
                        }
                    }
                }
                if (URLList.Count > 0)
                {
                    InitDownloadTranJonManage(URLList.Count);
                    Guid currentTranJobGuid = Guid.NewGuid();
                    PrepareDownloadMonitorDataList dataList = PrepareDownloadMonitorData(currentTranJobGuid, URLList, photoIDInList, albumID, targetPath, operationType, infoTag);
                    PrepareDownloadRequestData(dataList, albumID, targetPath,operationType, infoTag);
                }
                URLList.Clear();
                photoIDInList.Clear();
            }
        }
        public void DownSinglePhotoFromAlbum(string URL, OperationType operationType, long albumID, long photoID, string folderPath, bool isShowTranJobMonitor, string tag)
        {
            DownSinglePhotoFromAlbum(URL, operationType, albumID, photoID, folderPath, isShowTranJobMonitor, tag, null, null);
        }

        public void DownSinglePhotoFromAlbum(string URL, OperationType operationType, long albumID, long photoID, string folderPath, bool isShowTranJobMonitor, string tag,NetCallBackDelegate_Response addPhotoDelegate,NetCallBackDelegate_Error addPhotoErrorDelegate)
        {
            if (string.IsNullOrEmpty(URL))
            {
               PhoebeGlobalTrace.WriteMsgLog("Download URL Empty", true);
                return;
            }
       
            Guid downPhotoGuid = Guid.NewGuid();
            string photoDes = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(albumID, photoID, XmlConstStringDefine.sNet_PhotoElement_DescAttribute);
            string photoPath = NetAlbumDownloadHelperBase.BuildDownloadPhotoPath(URL, photoDes, downPhotoGuid, folderPath);

            InitDownloadJobMonitor();

            InitDownloadSingleTranJonManage();

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,DispatcherPriority.Send, new ThreadStart(() =>
                {
                    TranJobsManager.UniqueInstanceDown.TranJobs_UnCompleted.Add(
                        new DownloadTranJob(true, downPhotoGuid, albumID, folderPath,
                        photoPath, URL, tag, operationType, photoID, false));
                }));
            }

            PostSingleDownloadPhotoRequest(downPhotoGuid, URL, operationType, albumID, photoID, folderPath, photoPath, tag, addPhotoDelegate,addPhotoErrorDelegate);
        }
        public void DownLoadPhotoFromAlbum(List<string> URLList, OperationType operationType, long albumID, List<long> photoIDList, string folderPath, string tag)
        {
            if (!NetAlbumDownloadHelperBase.DownloadTagetPath(folderPath))
            {
                return;
            }
            InitDownloadJobMonitor();
            InitDownloadTranJonManage(URLList.Count);

            if (URLList.Count > 0)
            {
                Guid currentTranJobGuid = Guid.NewGuid();
                PrepareDownloadMonitorDataList dataList = PrepareDownloadMonitorData(currentTranJobGuid, URLList, photoIDList, albumID, folderPath,operationType, tag);
                PrepareDownloadRequestData(dataList, albumID, folderPath,operationType, tag);
            }
        }
        private void DownloadPhotoSuccessByURL(Guid photoGuid, BaseDataRequestToResponse baseDataRequestToResponse, string sDownloadPhotoPath)
        {
            string folderPath = Path.GetDirectoryName(sDownloadPhotoPath);
            string folderGuid = LocalFolderDataOperations.GetFolderGuidByFullPath(folderPath);
            if (!string.IsNullOrEmpty(folderGuid))
            {
                SuperficialWindowController.UniqueInstance.m_DownloadArgs = new DownloadSuperficailWindowEventArgs(new Guid(folderGuid));
            }

            DownloadProcessTranJobUI(photoGuid, sDownloadPhotoPath);

            ProcessDownloadPhotoSuccessByURL(photoGuid, baseDataRequestToResponse, sDownloadPhotoPath);

            DownloadProcessUI();
            FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(photoGuid.ToString());
        }
        private bool ProcessDownloadPhotoSuccessByURL(Guid photoGuid, BaseDataRequestToResponse baseDataRequestToResponse, string sDownloadPhotoPath)
        {
            bool isSuccess = true;
            DownloadRequestToResponseData data = baseDataRequestToResponse as DownloadRequestToResponseData;
            if (data == null)
            {
                return false;
            }
            switch (data.m_OperationType)
            {
                case OperationType.RightDownLoadToLocalFolder:
                    DownRightDownLoadToLocalFolder(data, sDownloadPhotoPath);
                    break;
                case OperationType.OFImage:
                    ProcessDownloadOF(photoGuid, data, sDownloadPhotoPath);
                    break;
                case OperationType.NetAlbumSynToLocal:
                    ProcessNetAlbumSynToLocalFolder(photoGuid, data, sDownloadPhotoPath);
                    SaveSynXMLByCount(TranType.Download);
                    break;
                case OperationType.SAVEDIRECTORY2CHOSE:
                case OperationType.Download_Syn_ToChoseAlbum:
                    ProcessDownloadToChoseAlbum(data, sDownloadPhotoPath);
                    SaveSynXMLByCount(TranType.Download);
                    break;
                default:
                    break;
            }

            return isSuccess;
        }
        private void DownRightDownLoadToLocalFolder(DownloadRequestToResponseData data, string sDownloadPhotoPath)
        {
           NetAlbumDownloadHelperBase.DownloadToLocalAddPhotoToRight(data.m_lAlbumID, data.m_sTag, sDownloadPhotoPath, (int)SyncStatesEnum.SYNC_STATE_SYNCED, data.m_lPhotoID);
           NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute( data.m_lPhotoID, XmlConstStringDefine.sNet_PhotoElement_OFCACHEAttribute,sDownloadPhotoPath);
           LocalFolderDataOperations.AddFileToLocal( data.m_sTag, sDownloadPhotoPath,false);
         
        }
        public void RightDownloadPhoto(List<long> photoIDList, long albumID, string targetPath)
        {
            List<string> URLList = null;
            NetAlbumDataOperations.GetOFURLListByPhotoIDList(albumID, photoIDList, out URLList);
            if (URLList != null && URLList.Count > 0)
            {
                Guid folderGuid = Guid.Empty;
                try
                {
                    folderGuid = new Guid(LocalFolderDataOperations.AddLocalFolder(targetPath, "", true, albumID, SyncStatesEnum.SYNC_STATE_SYNCED));
                }
                catch (Exception)
                {
                    return;
                }

                UniqueInstance.DownLoadPhotoFromAlbum(URLList, OperationType.RightDownLoadToLocalFolder, albumID, photoIDList, targetPath, folderGuid.ToString());
                CommunicationAccessPhoebe.m_SelectedFolderItemDelegate(folderGuid);
            }
            photoIDList.Clear();
            if (URLList != null)
            {
                URLList.Clear();
            }
        }
        public static string GetDownloadDialogSelectedPath()
        {
            try
            {
                FolderDialog folderDialog = new FolderDialog();
                folderDialog.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(folderDialog);
                folderDialog.SelectedImagePath = OptionsManager.Download_DefaultPath;
                folderDialog.Discription = (string)(PhoebeGlobalUtil.GetStringByID("SID_Download_FolderDialog_Caption"));
                folderDialog.ExpandToPath();
                folderDialog.ShowWindowAnimation();
                bool userClickOk = (bool)folderDialog.ShowDialog();
                if (userClickOk)
                {
                    folderDialog.SelectedImagePath = PhoebeGlobalUtil.GetExtractDirPath(folderDialog.SelectedImagePath);
                    OptionsManager.Download_DefaultPath = folderDialog.SelectedImagePath;
                    return folderDialog.SelectedImagePath;
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception exc)
            {
                PhoebeGlobalTrace.WriteMsgLog(exc.Message, true);
                return string.Empty;
            }
        }
        #region

        public void DownloadProcessUI()
        {
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        if (TranJobsManager.UniqueInstanceDown.NumberTotal
                            == TranJobsManager.UniqueInstanceDown.NumberCompleted + TranJobsManager.UniqueInstanceDown.NumberFailed)
                        {
                            ProcessDownloadSuccessUI();
                        }
                        else
                        {
                            TranJobsMonitor.UniqueInstanceDown.TranJobIsCompleted = false;
                            MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.TranJobIsFinished = false;

                        }
                    }));
            }
        }

        private void ProcessDownloadSuccessUI()
        {
            AlbumsSynHelper.RemoveAll();
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        TranJobsMonitor.UniqueInstanceDown.TranJobIsCompleted = true;
                        MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.TranJobIsFinished = true;
                        if (!IsDownloadJobsCancelled)
                        {
                            string audioPath = string.Empty;
                            if (TranJobsManager.UniqueInstanceDown.NumberFailed == 0)
                            {
                                audioPath = PhoebeGlobalUtil.GetAppPath() + "\\media\\" + PhoebeGlobalUtil.GetStringByID("SID_Audio_TranSuccess");
                            }
                            else
                            {
                                audioPath = PhoebeGlobalUtil.GetAppPath() + "\\media\\" + PhoebeGlobalUtil.GetStringByID("SID_Audio_TranFailed");
                            }
                            PhoebeGlobalUtil.PlayMusicTip(audioPath);
                        }
                        if (Application.Current.MainWindow.WindowState == System.Windows.WindowState.Minimized ||
                            PhoebeGlobalValue.IsMainWindowHide == true)
                        {
                            if (TranJobsManager.UniqueInstanceDown.NumberFailed == 0)
                            {
                                SuperficialWindowController.UniqueInstance.
                                    DownloadSuccessShowSupWin(new DoLinkDelegateHander(DownloadSuperficialWindowDelegate));
                            }
                            else
                            {
                                SuperficialWindowController.UniqueInstance.
                                    DownloadFailedShowSupWin(TranJobsManager.UniqueInstanceDown.NumberFailed, 
                                    new DoLinkDelegateHander(DownloadSuperficialWindowDelegate));
                            }
                        }
                        if (TranJobsMonitor.UniqueInstanceDown.CheckBox_IsAutoClose.IsChecked == true)
                        {
                            if (TranJobsMonitor.UniqueInstanceDown.IsVisible && TranJobsManager.UniqueInstanceDown.NumberFailed == 0)
                            {
                                MonitorAnimationManager.UniqueInstance.HideTranJobsWindows(TranJobsMonitor.UniqueInstanceDown,TranMonitorAnimationOperation.CompletedOperation);
                                if (Analysis.UniqueInstance.DownloadAmount != 0)
                                {
                                    Analysis.UniqueInstance.PostUserMessage(PostMessageType.DownloadAmount, Analysis.UniqueInstance.DownloadAmount.ToString());
                                    Analysis.UniqueInstance.DownloadAmount = 0;
                                }
                            }
                            if(MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl != null &&
                                MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.Visibility == Visibility.Visible &&
                                TranJobsManager.UniqueInstanceDown.NumberFailed == 0)
                            {
                                MonitorAnimationManager.UniqueInstance.m_DownloadMiniControl.Visibility = System.Windows.Visibility.Hidden;
                            }


                        }

                    }));
            }
            TranJobsManager.UniqueInstanceDown.ProcessTranJobCompleted();

            FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
            LocalFolderDataOperations.SaveLocalFolderXML();
        }

        public void DownloadProcessTranJobUI(Guid photoGuid, string sDownloadPhotoPath)
        {
            TranJob currentTranJob = TranJobsManager.UniqueInstanceDown.GetTranJobByGuid(photoGuid);
            if (currentTranJob == null)
            {
                return;
            }

            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Send, new ThreadStart(() =>
                {
                    currentTranJob.Progress = 100;
                    currentTranJob.IsSuccessProperty = true;
                    TranJobsManager.UniqueInstanceDown.MoveTranJob(currentTranJob, true);
                    TranJobsManager.UniqueInstanceDown.NumberCompleted += 1;

                }));
            }

            try
            {
                PhoebeGlobalThumbNailManager.SaveThumbnailData(sDownloadPhotoPath, FileManager.s_DecoderHeight, true, true, true); ;
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher,
                        DispatcherPriority.Send , new ThreadStart(() =>
                        {
                            Size imageSize;

                            string thumbnailPath = PhoebeGlobalThumbNailManager.GetThumbnailCachePath(sDownloadPhotoPath);
                            if (string.IsNullOrEmpty(thumbnailPath))
                            {
                                thumbnailPath = PhoebeGlobalThumbNailManager.SaveThumbnailData(sDownloadPhotoPath, FileManager.s_DecoderHeight, true, true, true);
                            }
                            currentTranJob.Thumbnail = PhoebeGlobalImage.GetThumbnailFromDataFile(thumbnailPath, out imageSize);

                            if (currentTranJob.Thumbnail != null)
                            {
                                currentTranJob.Thumbnail.Freeze();
                            }

                        }));
                }
           
             }
            catch (Exception)
            {
               #if DEBUG
                PhoebeGlobalTrace.WriteMsgLog("Thumbnail Create Failed!!!!!!!!!!!!!!"+sDownloadPhotoPath, true);
        #endif
            }
                   }

        #endregion
        public static bool IsStopAllDownloadTranJob = false;
        public static bool IsDownloadJobsCancelled = false;
    }

}
