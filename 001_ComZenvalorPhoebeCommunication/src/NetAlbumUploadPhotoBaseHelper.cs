/*
 * Tracks photo uploads to the user's net albums, from starting the monitor window through
 * per-photo progress, success and error handling to the end-of-batch wrap-up. Counters and job
 * lists on TranJobsManager.UniqueInstanceUp are shared by every method here and drive each
 * decision: a batch counts as finished when NumberCompleted plus NumberFailed equals NumberTotal.
 * UI changes are marshalled onto the WPF Dispatcher through PhoebeGlobalUtil.Invoke_s, and each
 * such block is skipped when there is no current Application. Print uploads get extra steps: a
 * success count kept on an OperationTranDataManager, and a completion delegate on
 * CommunicationAccessPhoebe.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.IO;

using System.Drawing;

using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.NetLink;


namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// Base for the upload helpers; the lists, counters and flags it works on are singletons, so
    /// every instance sees the same batch state.
    /// </summary>
    public class NetAlbumUploadPhotoBaseHelper:NetAlbumTranBaseHelpder
    {
        /// <summary>
        /// Cleared to false at the end of the Dispatcher block in InitUploadJobManage.
        /// </summary>
        public static bool    IsStopAllUploadTranJob    =    false;
        /// <summary>
        /// Read by InitUploadJobManage, where true resets all counters and lists, and by
        /// ProcessUploadSuccessUI, where true skips the result sound.
        /// </summary>
        public static bool    IsUploadJobsCancelled     =    false; //判定 是否被取消
        /// <summary>
        /// Receives errors reported through PhotoAddErrCallback.
        /// </summary>
        protected UploadErrorProcess m_UploadErrorProcess    =    new UploadErrorProcess();//上传错误处理
      
        /// <summary>
        /// Guids of success callbacks whose job could not be found in TranJobsManager, kept without
        /// duplicates and cleared once a batch finishes.
        /// </summary>
        public List<Guid>   m_LostList                  =    new List<Guid>();
        
        #region//实现接口


        /// <summary>
        /// Posts an upload usage message and brings the upload monitor window into view for a new
        /// batch, resetting its scale and its completed and error flags.
        /// </summary>
        protected void InitUploadJobMonitor()
        {
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.UserUpload);
            
            
            ////打开监控界面

            
            if (System.Windows.Application.Current != null)
            {
                // The monitor window is a UI object, so it is owned and changed only on the
                // Dispatcher thread.
                PhoebeGlobalUtil.Invoke_s(
                    System.Windows.Application.Current.Dispatcher,
                    System.Windows.Threading.DispatcherPriority.Normal, 
                    () =>
                        {
                            // Makes the main window the monitor's owner before it is shown.
                            TranJobsMonitor.UniqueInstanceUp.Owner = System.Windows.Application.Current.MainWindow;
                            //还原缩放大小，either ready for the mini size, or finnish current mini download source.
                            if (TranJobsMonitor.UniqueInstanceUp.ScaleTimes != 1.0)
                            {
                                TranJobsMonitor.UniqueInstanceUp.ScaleTimes = 1.0;
                            }
                            // A monitor that is not visible is shown through the animation
                            // manager.
                            if (TranJobsMonitor.UniqueInstanceUp.Visibility != Visibility.Visible)//hasn't be hiden, we call it, path through first time called.
                            {
                                MonitorAnimationManager.UniqueInstance.ShowTranJobsWindows(TranJobsMonitor.UniqueInstanceUp);
                            }
                            else
                            {
                                // A visible monitor with opacity below 1.0 is treated as fading
                                // out, so it is shown again and switched to tab 0.
                                if (TranJobsMonitor.UniqueInstanceUp.Opacity < 1.0)//it is waiting for hiding or is hiding now.
                                {
                                    TranJobsMonitor.UniqueInstanceUp.TabControl_JobList.SelectedIndex = 0;
                                    MonitorAnimationManager.UniqueInstance.ShowTranJobsWindows(TranJobsMonitor.UniqueInstanceUp);
                                }
                                else
                                {
                                    //调整窗口的位置
									if (TranJobsMonitor.UniqueInstanceUp.Left < 0.0 || TranJobsMonitor.UniqueInstanceUp.Top < 0.0)//on status of minimized, this little window will move to x = -20000, y=-20000. path through first time called.
                                    {
                                        // A negative Left or Top is taken as the off-screen spot
                                        // the minimized monitor uses, so its position is
                                        // recalculated.
                                        PhoebeGlobalUtil.AdjustWindowStartUpLocation(TranJobsMonitor.UniqueInstanceUp);
                                    }
                                    TranJobsMonitor.UniqueInstanceUp.TabControl_JobList.SelectedIndex = 0;//切换到上传状态的TAB页，it is displaing, in another tab, maybe.
                                }
                            }
                            // These flags are cleared on every call, whichever branch ran above,
                            // so results from an earlier batch do not carry into the new one.
                            TranJobsMonitor.UniqueInstanceUp.TranJobIsCompleted = false;    //任务未完成
                            TranJobsMonitor.UniqueInstanceUp.NetDisconnectErrorProperty = false;
                            UploadErrorProcess.IsNewTranJobsError = false;
								    
                        });
            }
        }
        /// <summary>
        /// Prepares the shared job manager for a new batch at Background priority. Counters are
        /// reset only when the previous batch was cancelled or is fully finished, so jobs added
        /// while a batch is still running join its totals.
        /// </summary>
        protected void InitUploadJobManage()
        {
            if (System.Windows.Application.Current != null)
            {

                PhoebeGlobalUtil.Invoke_s(
                    System.Windows.Application.Current.Dispatcher,
                    System.Windows.Threading.DispatcherPriority.Background, //10为后台进行           
                    () =>
                 {     
                        // Cancellation is handled once: the flag is cleared here and the counters
                        // are reset.
                        if(IsUploadJobsCancelled)
                        {
                             IsUploadJobsCancelled    =   false;
                            RecoverUploadManagerDefaultSet();       
                        }    
                        else if(TranJobsManager.UniqueInstanceUp.NumberFailed > 0)
                        {
                            // With failures present, a reset also needs no print upload left in
                            // the uncompleted list. For example, total 5, completed 3, failed 2
                            // resets only if no PrintUpload job is still pending.
                            if( (!IsPrintTranJobInUnCompletedTranJob())&&(TranJobsManager.UniqueInstanceUp.NumberTotal == (TranJobsManager.UniqueInstanceUp.NumberCompleted + TranJobsManager.UniqueInstanceUp.NumberFailed)))
                            {
                                RecoverUploadManagerDefaultSet();
                            }
                        }
                        else if(TranJobsManager.UniqueInstanceUp.NumberTotal == (TranJobsManager.UniqueInstanceUp.NumberCompleted + TranJobsManager.UniqueInstanceUp.NumberFailed))
                        {
                            RecoverUploadManagerDefaultSet();     
                        }                    
                        // Restarts speed measurement from zero and sets the overall progress
                        // ratio. For example, completed 3, failed 1 and total 10 give 0.4.
                        TranJobsManager.UniqueInstanceUp.FlowSpeed = 0.0;
                        TranJobsManager.UniqueInstanceUp.MaxCurrentProgress = (double)(TranJobsManager.UniqueInstanceUp.NumberCompleted + TranJobsManager.UniqueInstanceUp.NumberFailed) / (double)TranJobsManager.UniqueInstanceUp.NumberTotal;
                        TranJobsManager.UniqueInstanceUp.ProcessTranJobCompleted();
                        // The mini control is shown and then set Hidden at once; its finished flag
                        // is cleared so the new batch is not shown as done.
                        ShowMiniControl(TranType.Upload);
                        MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.Visibility = Visibility.Hidden; 
                        MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.TranJobIsFinished = false;   	    
                        // Starts speed timing only after the counters are settled.
                        TranJobsManager.UniqueInstanceUp.BeginSpeedTime(); 
                        // Lets upload work go on again after an earlier stop request.
                        IsStopAllUploadTranJob = false;
                });
            }
        }
        #endregion


        /// <summary>
        /// Returns true as soon as any uncompleted job is an UploadTranJob whose operation type is
        /// PrintUpload; non-upload jobs are skipped. An empty list gives false.
        /// </summary>
        protected bool IsPrintTranJobInUnCompletedTranJob()
        {
            bool bResult = false;
            UploadTranJob currentTranJob = null;
            for (int i = TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Count - 1; i >= 0; i--)
            {
                currentTranJob = TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted[i] as UploadTranJob;
                if (currentTranJob != null)
                {
                    if (currentTranJob.m_UploadTranDataInfo.UploadOperationTypeProperty == UploadOperationType.PrintUpload)
                    {
                        bResult = true;
                        break;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Empties both job lists and zeroes all counters and progress values. It is called only
        /// from InitUploadJobManage's Dispatcher block, where the state is shared.
        /// </summary>
        protected void RecoverUploadManagerDefaultSet()
        {
            TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Clear();
            TranJobsManager.UniqueInstanceUp.TranJobs_Completed.Clear();
            TranJobsManager.UniqueInstanceUp.NumberTotal = 0;
            TranJobsManager.UniqueInstanceUp.NumberFailed = 0;
            TranJobsManager.UniqueInstanceUp.NumberCompleted = 0;
            TranJobsManager.UniqueInstanceUp.MaxCurrentProgress = 0.0;
            TranJobsManager.UniqueInstanceUp.TotalProgressPercent = 0.0;
        }
        

        /// <summary>
        /// 通知打印模块，图片上传成功
        /// </summary>
        public void PrintUploadProcessTranJobUI(Guid GID, UploadPhotosResult uploadPhotoResult, UploadPhotoArgs args)
        {
            // Success callback for a print upload; a Guid with no matching job is logged and
            // recorded once in m_LostList.
            UploadTranJob currentTranJob = TranJobsManager.UniqueInstanceUp.GetTranJobByGuid(GID) as UploadTranJob;
            if (currentTranJob == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("currentTranJob null", true);
                if (!FindLostGuid(GID))
                {
                    m_LostList.Add(GID);
                }
                return;
            }
            // The shared success handling runs first, so the job is marked complete and carries
            // its new photo and album IDs before the print callback sees it.
            UploadProcessTranJobUI(currentTranJob, uploadPhotoResult.Id, args.m_albumID);

            // The print module's own callback is optional and gets the raw result and arguments.
            if (currentTranJob.m_UploadTranDataInfo.PrintUploadPhotoCallBackProperty != null)
            {
                currentTranJob.m_UploadTranDataInfo.PrintUploadPhotoCallBackProperty(GID, uploadPhotoResult, args);
            }
            // Counts this success toward the print operation and may fire the print-completed
            // delegate.
            ProcessPrintTranJob(currentTranJob);
            
        }

        /// <summary>
        /// Success callback for a normal upload; it finds the job by Guid, or records the Guid as
        /// lost, then uses the overload below.
        /// </summary>
        public void UploadProcessTranJobUI(Guid photoGuid, long photoID, long albumID)
        {
            UploadTranJob currentTranJob = TranJobsManager.UniqueInstanceUp.GetTranJobByGuid(photoGuid) as UploadTranJob;
            if (currentTranJob == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("currentTranJob null", true);
                if (!FindLostGuid(photoGuid))
                {
                    m_LostList.Add(photoGuid);
                }
                return;
            }
            UploadProcessTranJobUI(currentTranJob, photoID, albumID);
        }

        /// <summary>
        /// Marks a job as succeeded, moves it to the completed list, stores the server photo and
        /// album IDs on the job and its data info, and removes its saved recovery record.
        /// </summary>
        public void UploadProcessTranJobUI(UploadTranJob currentTranJob, long photoID, long albumID)
        {
            if (System.Windows.Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(
                    System.Windows.Application.Current.Dispatcher,
                    System.Windows.Threading.DispatcherPriority.Send,//9为发送               
                    () =>
                        {
                            // A finished job always shows 100% whatever the last progress callback
                            // reported.
                            currentTranJob.Progress = 100.0;    //设置进度为100%
                            currentTranJob.IsSuccessProperty = true;
                            // MoveTranJob with true moves the job out of the uncompleted list, and
                            // NumberCompleted counts it, so it now counts toward the
                            // batch-finished test.
                            TranJobsManager.UniqueInstanceUp.MoveTranJob(currentTranJob, true);
                            TranJobsManager.UniqueInstanceUp.NumberCompleted++;
                        });
            }

            // The IDs are copied both onto the job and onto its data info; SetBlogFootPrint reads
            // them from the job.
            currentTranJob.m_UploadTranDataInfo.AlbumIDProperty = albumID;
            currentTranJob.AlbumID = albumID;
            currentTranJob.m_UploadTranDataInfo.PhotoIDProperty = photoID;
            currentTranJob.PhotoIDProperty = photoID;
            // With the upload done, the job's record is deleted from the recovery data so it is
            // not restored later.
            FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(currentTranJob.GuidProperty.ToString());
        }
        /// <summary>
        /// 上传成功UI处理
        /// </summary>
        public void UploadProcessUI()
        {
            // Checks whether the batch is finished after each result, success or failure, and runs
            // the end-of-batch work only once every job is accounted for.
            if (System.Windows.Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(    
                    System.Windows.Application.Current.Dispatcher,
                    System.Windows.Threading.DispatcherPriority.Send, //9为发送
                    () =>
                        {
                            #region//处理UI
                            // Finished means every job is counted as completed or failed. For
                            // example, total 4, completed 3 and failed 1 finish the batch.
                            if (TranJobsManager.UniqueInstanceUp.NumberCompleted
                                + TranJobsManager.UniqueInstanceUp.NumberFailed
                                == TranJobsManager.UniqueInstanceUp.NumberTotal)
                            {
                                ProcessUploadSuccessUI();
                                //更新图片柚空间
                                NetAlbumNormalHelper.UniqueInstance.GetUserSpace();
                                // Lost Guids belong to this batch only, so the list is cleared
                                // when the batch ends.
                                m_LostList.Clear();
                                // A blog footprint is sent only when at least one photo succeeded.
                                if (TranJobsManager.UniqueInstanceUp.NumberCompleted > 0)
                                {
                                    SetBlogFootPrint();
                                }
                                SortUploadPhotoHelper.UniqueInstance.SendSortPhotoIDList();
                            }
                            else
                            {
                                // An unfinished batch keeps both monitor views marked as not
                                // complete.
                                TranJobsMonitor.UniqueInstanceUp.TranJobIsCompleted = false;//上传任务未完
                                MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.TranJobIsFinished = false;
                            }
                            #endregion
                        });
            }
        }



        #region //
        /// <summary>
        ///  发送blog足迹
        /// </summary>
        private void SetBlogFootPrint()
        {
            // Groups completed uploads by album and sends one blog footprint request per album,
            // with album name, access type, and photo URLs, IDs and original sizes.
            Dictionary < long, UploadPhotoBlogFootPrintObject > footPrintDic = new Dictionary<long, UploadPhotoBlogFootPrintObject>();
            long albumid = 0;
            long photoId = 0;
            UploadPhotoBlogFootPrintObject footPrintObj = null;
            // Completed jobs with album ID 0 are skipped.
            for (int i = TranJobsManager.UniqueInstanceUp.TranJobs_Completed.Count - 1; i >= 0; i--)
            {
                    albumid = TranJobsManager.UniqueInstanceUp.TranJobs_Completed[i].AlbumID;
                    photoId = TranJobsManager.UniqueInstanceUp.TranJobs_Completed[i].PhotoIDProperty;
                    if (albumid != 0)
                    {
                        if (footPrintDic.ContainsKey(albumid))
                        {
                            footPrintObj = footPrintDic[albumid];
                            // Photos are added to an album only while it has fewer than 6, so each
                            // album holds at most 6. An album with 8 completed photos sends 6.
                            // Album info is fetched again with each added photo.
                            if (footPrintObj.photoIdList.Count < 6)
                            {
                                GetAlbumFootPrintInfo(footPrintObj, albumid);
                                GetPhotoFootPrintInfo(footPrintObj, albumid, photoId);
                            }
                        }
                        else
                        {
                            // The first photo for an album creates its entry; if the photo node is
                            // not found, the entry is kept with no photos.
                            footPrintObj = new UploadPhotoBlogFootPrintObject();
                            GetAlbumFootPrintInfo(footPrintObj, albumid);
                            GetPhotoFootPrintInfo(footPrintObj, albumid, photoId);
                            footPrintDic.Add(albumid, footPrintObj);
                        }
                    }
            }
            if (footPrintDic.Count > 0)
            {
                RequestData requestUpload;
                foreach (KeyValuePair<long, UploadPhotoBlogFootPrintObject> pair in footPrintDic)
                {
                    // Each request carries the account's username, password and token, and a new
                    // Guid with an empty Callback, then goes to the assistant transfer thread.
                    requestUpload = ServerAPILib.EncodeDisplayUploadInfoOnBlog
                    (Guid.NewGuid(), new Callback(), AccountInfo.username, AccountInfo.password, AccountInfo.token,
                     pair.Key, pair.Value.sAlbumName, pair.Value.authType, pair.Value.smallUrlList, pair.Value.squareUrlList, pair.Value.ofSizeList, pair.Value.photoIdList);
                    ThreadsManager.ThreadsManager.AssistantTrans(requestUpload);
                }
            }
        }

        /// <summary>
        /// Maps the stored album access value to an AuthType (0 is Public, 2 is Private, any other
        /// value is Group) and reads the album name from the net album XML.
        /// </summary>
        private void GetAlbumFootPrintInfo(UploadPhotoBlogFootPrintObject obj, long albumID)
        {
            //get album info
            int readAuth = NetAlbumDataOperations.GetAlbumAuth(albumID);
            if (readAuth == 0)
            {
                obj.authType = AuthType.Public;
            }
            else if (readAuth == 2)
            {
                obj.authType = AuthType.Private;
            }
            else
            {
                obj.authType = AuthType.Group;
            }
            obj.sAlbumName = NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute);

        }
        /// <summary>
        /// Looks up the photo node in the net album XML; when it is found, adds the photo ID, the
        /// small and square image URLs and the original size to the footprint, keeping the four
        /// lists in step.
        /// </summary>
        private void GetPhotoFootPrintInfo(UploadPhotoBlogFootPrintObject obj, long albumID, long photoID)
        {
            NetPhotoObject netPhotoObject =
           FManagerDatas.m_NetAlbumXMLManage.GetPhotoNodeByAlbumIDAndPhotoID(albumID, photoID);
            if (netPhotoObject != null)
            {
                obj.photoIdList.Add(photoID);
                obj.smallUrlList.Add(netPhotoObject.NetPhotoBaseDataAttribute.photoSFURL);
                obj.squareUrlList.Add(netPhotoObject.NetPhotoBaseDataAttribute.photoQFURL);
                // The original width and height are stored as non-integers and are cast to int for
                // System.Drawing.Size.
                System.Drawing.Size size = new System.Drawing.Size();
                size.Width = (int)netPhotoObject.NetPhotoBaseDataAttribute.orginPhotoWidth;
                size.Height = (int)netPhotoObject.NetPhotoBaseDataAttribute.orginPhotoHeight;
                obj.ofSizeList.Add(size);
            }
        }


        /// <summary>
        /// End-of-batch work: resets album sync state, stops upload threads, marks both monitor
        /// views complete, plays a sound, shows a tip or auto-closes, then saves the recovery and
        /// net album XML.
        /// </summary>
        private void ProcessUploadSuccessUI()
        {
            // SynObj guards the XML save counter, which other threads also use.
            lock (SynObj)
            {
                m_iSynSaveXMLCout = 0;
            }
            AlbumsSynHelper.RemoveAll();

            // Global transfer data is dropped only when nothing failed; failures keep it.
            if (TranJobsManager.UniqueInstanceUp.NumberFailed == 0)
            {
                GlobalTranDataManager.UniqueInstance.RemoveAll();
            }

            // Upload threads are stopped before the UI is updated.
            UploadPhotoThreadManager.StopAllThread();

            //加载UI
            {
                if (System.Windows.Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(
                        System.Windows.Application.Current.Dispatcher,
                        System.Windows.Threading.DispatcherPriority.Send, //9为发送
                        () =>
                        {
                            TranJobsMonitor.UniqueInstanceUp.TranJobIsCompleted = true;
                            MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.TranJobIsFinished = true;
                            string strFileName;
                            // A cancelled batch plays no sound; otherwise the success or failure
                            // sound file is chosen from a localized name under the app's media
                            // folder.
                            if (IsUploadJobsCancelled == false)
                            {
                                if (TranJobsManager.UniqueInstanceUp.NumberFailed == 0)
                                {
                                    strFileName = PhoebeGlobalUtil.GetAppPath() + "\\media\\" + PhoebeGlobalUtil.GetStringByID("SID_Audio_TranSuccess");
                                }
                                else
                                {
                                    strFileName = PhoebeGlobalUtil.GetAppPath() + "\\media\\" + PhoebeGlobalUtil.GetStringByID("SID_Audio_TranFailed");
                                }
                                PhoebeGlobalUtil.PlayMusicTip(strFileName);
                            }
                            // The success or failure tip is shown only when the main window is
                            // minimized or hidden; clicking it restores the window through
                            // UploadSuperficialWindowDelegate.
                            if (System.Windows.Application.Current.MainWindow.WindowState == System.Windows.WindowState.Minimized
                                || PhoebeGlobalValue.IsMainWindowHide)//最小化或隐藏时显示 tips
                            {
                                if (TranJobsManager.UniqueInstanceUp.NumberFailed == 0)
                                {
                                    SuperficialWindowController.UniqueInstance.UploadSuccessShowSupWin(UploadSuperficialWindowDelegate);
                                }
                                else
                                {

                                    SuperficialWindowController.UniqueInstance.UploadFailedShowSupWin(TranJobsManager.UniqueInstanceUp.NumberFailed, UploadSuperficialWindowDelegate);
                                }
                            }

                            //自动关闭判定
                            if (TranJobsMonitor.UniqueInstanceUp.CheckBox_IsAutoClose.IsChecked == true)
                            {
                                //关闭皮肤监控窗口	
                                if ((TranJobsMonitor.UniqueInstanceUp.IsVisible)
                                 && (TranJobsManager.UniqueInstanceUp.NumberFailed == 0))
                                {
                                    // The monitor auto-closes only with the checkbox set and no
                                    // failures, so failed jobs stay in view. The usage count is
                                    // posted and reset only in this case.
                                    MonitorAnimationManager.UniqueInstance.HideTranJobsWindows(TranJobsMonitor.UniqueInstanceUp, TranMonitorAnimationOperation.CompletedOperation);
                                    if (Analysis.UniqueInstance.UploadAmount != 0)
                                    {
                                        Analysis.UniqueInstance.PostUserMessage(PostMessageType.UploadCount, Analysis.UniqueInstance.UploadAmount.ToString());
                                        Analysis.UniqueInstance.UploadAmount = 0;
                                    }
                                }

                                //关闭迷你窗口
                                if ((MonitorAnimationManager.UniqueInstance.m_UploadMiniControl != null)
                                 && (MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.Visibility == Visibility.Visible)
                                 && (TranJobsManager.UniqueInstanceUp.NumberFailed == 0))
                                {
                                    MonitorAnimationManager.UniqueInstance.m_UploadMiniControl.Visibility = Visibility.Hidden;
                                }

                            }

                            // The job manager's completion handling runs last, after the flags and
                            // windows are set.
                            TranJobsManager.UniqueInstanceUp.ProcessTranJobCompleted();
                        });
                }

                // Both XML files are saved after the Dispatcher call.
                FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
                NetAlbumDataOperations.SaveNetAlbumXML();
            }
        }



        /// <summary>
        /// Counts one more successful print upload for its operation. When the success count
        /// reaches the operation's TranDataCount, the print module is told the task succeeded. For
        /// example, with TranDataCount 3, the third success sends the notice.
        /// </summary>
        public static void ProcessPrintTranJob(UploadTranJob upTranJob)
        {
            if (upTranJob == null)
            {
                return;
            }
            // Null jobs and normal uploads take no part in print tracking.
            if (upTranJob.m_UploadTranDataInfo.UploadOperationTypeProperty == UploadOperationType.NormalUpload)
            {

                return;
            }
           
            // The operation is found through the job's OperationGuid; if none is found, a log line
            // is written and nothing is counted.
            OperationTranDataManager tranDataMgr = GlobalTranDataManager.UniqueInstance.Find(upTranJob.m_UploadTranDataInfo.OperationGuidProperty);
            if (tranDataMgr == null)
            {
				PhoebeGlobalTrace.WriteMsgLog("Not Found Print OperationTranDataManager", true);
                return;
            }
			tranDataMgr.PrintTaskSuccessCount += 1;
            if (tranDataMgr.PrintTaskSuccessCount == tranDataMgr.TranDataCount)
            {
                CommunicationAccessPhoebe.m_UploadPrintTaskCompletedDelegate(new UploadPrintTaskDoneArgs(tranDataMgr.GuidProperty.ToString(), true));
            }
        }
        /// <summary>
        /// Error callback for a photo upload. Only requests whose DataRequestToResponse is an
        /// UploadPhotoArgs reach the error handler; any other request is logged with its error code
        /// and ignored.
        /// </summary>
        public void PhotoAddErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            UploadPhotoArgs args = requestData.DataRequestToResponse as UploadPhotoArgs;
            if (args == null)
            {
                PhoebeGlobalTrace.WriteMsgLog("PhotoAddErrCallback args is not UploadPhotoArgs " + errCode.ToString(), true);
                return;
            }
            m_UploadErrorProcess.ProcessTraningError(GID, args, errCode);
        }

        /// <summary>
        /// Linear scan of m_LostList that keeps it free of duplicate Guids.
        /// </summary>
        protected bool FindLostGuid(Guid photoGuid)
        {
            for (int i = m_LostList.Count - 1; i >= 0; i--)
            {
                if (m_LostList[i] == photoGuid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Progress callback. The job is looked up on the calling thread, its index is kept for the
        /// speed calculation, and the UI update is marshalled to the Dispatcher. Guids with no
        /// matching job are ignored.
        /// </summary>
        public void AddPhotoProcessMonitor(Guid photoGuid, long TransLenth, long TotalLenth,string stag)
        {
            int index = -1;
            TranJob currentTranJob = TranJobsManager.UniqueInstanceUp.GetTranJobByGuid(photoGuid, out index);
            if (System.Windows.Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(
                    System.Windows.Application.Current.Dispatcher,
                    System.Windows.Threading.DispatcherPriority.Send, //9为发送
                    () =>
                    {
                        if (currentTranJob != null)
                        {
                            // Progress is the byte ratio times 100. For example, 512 of 2048 bytes
                            // gives 25.0. It is set only while below 100 and while the job is not
                            // already at 100, so a job marked finished is never pulled back.
                            if ((((double)TransLenth / (double)TotalLenth) * 100.0) < 100.0
                                && (currentTranJob.Progress < 100.0))
                            {
                                currentTranJob.Progress = ((double)TransLenth / (double)TotalLenth) * 100.0;
                                
                            }
                            else if ((((double)TransLenth / (double)TotalLenth) * 100.0) >= 100.0)
                            {
                                // Once the ratio reaches 100, the usage upload count is bumped
                                // rather than setting progress.
                                Analysis.UniqueInstance.UploadAmount++;
                            }

                            // The speed calculation gets every callback for a found job, even when
                            // progress was not changed.
                            TranJobsManager.UniqueInstanceUp.SetRevDataToCacuSpeed(photoGuid, TransLenth, TotalLenth, index);
                        }
                    });
            }
        }

        /// <summary>
        /// Returns false and marks the job as failed when the file is missing or its FileInfo
        /// cannot be built; otherwise the result depends only on whether the extension is allowed.
        /// </summary>
        public bool IsUploadFileFarmatRight(UploadTranDataInfo info)
        {
            if (!File.Exists(info.FilePathProperty))
            {
                ProcessFileNotFound(info.GuidProperty);
                return false;
            }
            try
            {
                FileInfo fileInfo = new FileInfo(info.FilePathProperty);
                return PhoebeGlobalUtil.UploadFileExtensionName(fileInfo.Extension);
            }
            catch(Exception)
            {
                ProcessFileNotFound(info.GuidProperty);
                return false;
            }
        }

        #endregion
        #region    //私有方法
        /// <summary>
        /// 文件不存在时错误处理
        /// </summary>
        /// <param name="guid"></param>
        protected void ProcessFileNotFound(Guid guid)
        {
            // Only a job still in the uncompleted list is marked as failed; then the
            // batch-finished check runs again, since this failure may be the last result.
            UploadTranJob tranJob = TranJobsManager.UniqueInstanceUp.GetTranJobByGuidInUnCompleted(guid) as UploadTranJob;
            if (tranJob != null && System.Windows.Application.Current != null)
            {
                
                PhoebeGlobalUtil.Invoke_s(
                    System.Windows.Application.Current.Dispatcher,
                    System.Windows.Threading.DispatcherPriority.Send, //9为发送
                    () =>
                    {
                        SetCurrentTranJobErrorInfo(tranJob, "SID_PhotoError_Caption_FileNotExist", "SID_PrintTransError_LocalFileNotFound");
                        UploadProcessUI();
                    });
            }
        }

        /// <summary>
        /// For print uploads, removes the file's entry from the print task manager.
        /// </summary>
        protected void SendErrorMessageToPrint(UploadTranJob currentTranJob)
        {
            if (currentTranJob.IsPrintProperty == (int)UploadOperationType.PrintUpload)
			{
				 TaskManager.UniqueInstance.DeleteUploadPhoto(currentTranJob.FilePathProperty);
            }
        }

        /// <summary>
        /// Marks a job as failed at 100% progress, increments NumberFailed, and sets localized
        /// status and tooltip text from the given string IDs and the fail colour. Each call adds
        /// one to the failed count.
        /// </summary>
        protected void SetCurrentTranJobErrorInfo(UploadTranJob currentTranJob, string sErrorID, string sErrorTip)
        {
            currentTranJob.IsSuccessProperty = false;
            currentTranJob.Progress = 100.0;        //设置进度为100%
            TranJobsManager.UniqueInstanceUp.NumberFailed++;
            currentTranJob.StatusString = PhoebeGlobalUtil.GetStringByID(sErrorID);
            currentTranJob.ErrorToolTipProperty = PhoebeGlobalUtil.GetStringByID(sErrorTip);
            currentTranJob.StatusStringColor = TranJob.ColorBrush_Status_Fail;
        }
        
        /// <summary>
        /// Restores the main window when the tip window is clicked; a null args value does nothing.
        /// </summary>
        protected void UploadSuperficialWindowDelegate(System.Windows.RoutedEventArgs args)
        {
            if (args == null) { return; }
            System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
        }
        #endregion

        /// <summary>
        /// Sends print-completed notices only when the batch has at least one failure.
        /// </summary>
        public static void NotifyPrintTaskCompletedHasError()
        {
            if (TranJobsManager.UniqueInstanceUp.NumberFailed > 0)
            {
                NotifyPrintTaskCompleted(false);
            }
        }
        /// <summary>
        /// Tells the print module about each unfinished print operation found among the uncompleted
        /// print jobs, passing false when IsLogOut is true and true otherwise.
        /// </summary>
        public static void NotifyPrintTaskCompleted(bool IsLogOut)
        {
            UploadTranJob currentTranJob = null;
            for (int i = TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Count - 1; i >= 0; i--)
            {
                currentTranJob = TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted[i] as UploadTranJob;
                if (currentTranJob != null)
                {
                    if (currentTranJob.m_UploadTranDataInfo.UploadOperationTypeProperty == UploadOperationType.PrintUpload)
                    {
                        OperationTranDataManager tranDataMgr = GlobalTranDataManager.UniqueInstance.Find(currentTranJob.m_UploadTranDataInfo.OperationGuidProperty);
                        // A print job whose operation cannot be found ends the whole scan, and any
                        // jobs not yet checked get no notice.
                        if (tranDataMgr == null)
                        {
							PhoebeGlobalTrace.WriteMsgLog("Not Found Print OperationTranDataManager in completed", true);
                            return;
                        }
                        // NotifyPrint is set once a notice is sent, so several jobs sharing one
                        // operation produce a single notice.
                        if (tranDataMgr.NotifyPrint == false)
                        {
                            if (IsLogOut)
                            {
                                CommunicationAccessPhoebe.m_UploadPrintTaskCompletedDelegate(new UploadPrintTaskDoneArgs(tranDataMgr.GuidProperty.ToString(), false));
                                tranDataMgr.NotifyPrint = true;
                            }
                            else
                            {
                                CommunicationAccessPhoebe.m_UploadPrintTaskCompletedDelegate(new UploadPrintTaskDoneArgs(tranDataMgr.GuidProperty.ToString(), true));
                                tranDataMgr.NotifyPrint = true;
                            }
                        }
                    }
                }
            }
        }
    }
}
