/*
 * Turns failures reported for net album operations into log entries and, for most of them, an
 * error box shown on the WPF dispatcher thread using text looked up by string ID. Failures that
 * carry a ServerAPIStatus first go through ProcessGlobalErrorStatus. If that gives specific text,
 * a server-headed box shows it; if not, a generic server error box is shown. Failures that carry
 * an ErrorCode show a network error box, except for the sync and big-photo delete cases. A failed
 * album creation also stops the upload thread for its operation and marks its unfinished upload
 * jobs as failed. Each dispatcher call here first checks Application.Current and does nothing when
 * it is null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;


namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// Holds no state: every handler is static and the constructor does nothing, so handlers can be
    /// called from any callback thread.
    /// </summary>
    public class NetAlbumErrorManage
    {
        public NetAlbumErrorManage()
        { }
   

        //1.
        public static void GetUserSpaceError(string errorinfo)
        {
            PhoebeGlobalTrace.WriteMsgLog(errorinfo, true);

            // Without a WPF Application there is no dispatcher to marshal to, so only the log
            // entry is kept.
            if (Application.Current == null) return;

            // The ready flag is cleared through the dispatcher, so the change happens on the UI
            // thread and not on the thread that reported the error.
            ThreadStart dm = delegate { NetAlbumSpaceShowDataSource.UniqueInstance.IsReady = false;};
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, dm);          
        }


        //2.
       public static void GetAlbumIndexError(string errorinfo) 
        {
            // Index failures are only logged; no box is shown.
            PhoebeGlobalTrace.WriteMsgLog(errorinfo, true);
        }
       //3.
       public static void GetAlbumListError(long albumID, string errorInfo)
        {
            // List failures are only logged, whatever the album.
            PhoebeGlobalTrace.WriteMsgLog(errorInfo, true);
        }

       //4.
        public static void CreateNewAlbumErrorByServer(Guid GID, ServerAPIStatus status, NewAlbumArgs args, string sCallBackTag)
        {
            PhoebeGlobalTrace.WriteMsgLog("CreateNewAlbum status " + status.ToString(), true);
            // Upload cleanup runs before any box is built, so pending upload jobs are marked
            // failed whichever message is shown.
            ProcessUploadPhotoByCreateAlbumError(GID, args, sCallBackTag);

            // When the status maps to text, that text is shown with an empty head. Otherwise the
            // server error head is shown with an empty third text. Example: UserForbidden shows
            // the forbidden text; SuccessButNoNeeded maps to "", so the second call runs.
            string errorInfo = ProcessGlobalErrorStatus(GID, status);
            // The tip is the upload prefix for the tag followed by the create-album error text.
            // For "FolderSynToNet" the prefix is the sync upload text; for an unknown tag it is
            // empty.
            string sTip = UploadPhotoErrorTipByCreateAlbum(sCallBackTag) + PhoebeGlobalUtil.GetStringByID("SID_CreateNewAlbum_ErrorInfo");
            if (!(string.IsNullOrEmpty(errorInfo)))
            {
                ShowCreateAlbumMsgBox(string.Empty, sTip, errorInfo);
                return;
            }
            ShowCreateAlbumMsgBox(PhoebeGlobalUtil.GetStringByID("SID_ServerErrorHead_Tip"), sTip, errorInfo);
        }

        //5
        public static void CreateNewAlbumErrorByTrans(Guid GID, ErrorCode errCode, NewAlbumArgs args, string sCallBackTag)
        {
            PhoebeGlobalTrace.WriteMsgLog("CreateNewAlbum errorcode " + errCode.ToString(), true);
            // The same cleanup as the server path runs before the fixed network error box.
            ProcessUploadPhotoByCreateAlbumError(GID, args, sCallBackTag);
            string sNormalError = PhoebeGlobalUtil.GetStringByID("SID_NetErrorInfo_Tip");
            string sTip = UploadPhotoErrorTipByCreateAlbum(sCallBackTag) + PhoebeGlobalUtil.GetStringByID("SID_CreateNewAlbum_ErrorInfo");
            ShowCreateAlbumMsgBox(PhoebeGlobalUtil.GetStringByID("SID_NetErrorHead_Tip"), sTip, sNormalError);
        }
        /// <summary>
        /// Maps the callback tag to a prefix. Null, empty or unmatched tags give "".
        /// "BasketUpload", "NormalUpload" and the print upload tag all share the normal upload
        /// text.
        /// </summary>
        private static string UploadPhotoErrorTipByCreateAlbum(string sCallBackTag)
        {
            if (string.IsNullOrEmpty(sCallBackTag)) return string.Empty;

            if (sCallBackTag == "FolderSynToNet")
            {
                return PhoebeGlobalUtil.GetStringByID("SID_CreateNewAlbum_SynUploadPhoto");
            }

            if (sCallBackTag == "BasketUpload" || sCallBackTag == "NormalUpload")
            {
                return PhoebeGlobalUtil.GetStringByID("SID_CreateNewAlbum_NormalUploadPhoto");
            }

            if (sCallBackTag == PhoebeGlobalValue.g_sPrintUploadPhoto)
            {
                return PhoebeGlobalUtil.GetStringByID("SID_CreateNewAlbum_NormalUploadPhoto");
            }
            return string.Empty;
        }

        //特别注意线程安全
        private static void ProcessUploadPhotoByCreateAlbumError(Guid GID, NewAlbumArgs args, string sCallBackTag)
        {
            // Only the tags checked below give an operation GUID. For them, args must not be null
            // and m_sOpGuid must be a GUID string, since new Guid throws on malformed input and
            // nothing catches it here.
            Guid guidNow = Guid.Empty;
            if (args.m_sCallBackTag == "FolderSynToNet")
            {
                guidNow = new Guid(args.m_sOpGuid);
            }

            if (args.m_sCallBackTag == "BasketUpload" ||
                sCallBackTag == "NormalUpload")
            {
                guidNow = new Guid(args.m_sOpGuid);
            }

            // Any other tag leaves the GUID empty, and nothing is cleaned up.
            if (guidNow == Guid.Empty) return;
          
            // Find returns null when the operation is no longer tracked, and in that case no jobs
            // are touched.
            OperationTranDataManager opTranDatamanager = GlobalTranDataManager.UniqueInstance.Find(guidNow);
            if (opTranDatamanager != null)
            {
                ProcessTranMonitorByCreateAlbumError(opTranDatamanager);
            }
        }

        /// <summary>
        /// Walks the operation's transfer entries with a manual enumerator, so that a change to the
        /// dictionary during the walk, which makes MoveNext throw, can be caught instead of
        /// escaping.
        /// </summary>
        private static void ProcessTranMonitorByCreateAlbumError(OperationTranDataManager opTranDatamanager)
        {
            // An operation with no transfer data returns here, before the upload thread is
            // stopped.
            if (opTranDatamanager.TranDataCount <= 0) return;
            Dictionary<Guid, TranDataInfo>.ValueCollection ie = (opTranDatamanager.TranDataInfoDicProperty).Values;
            IEnumerator<TranDataInfo> iem = ie.GetEnumerator();
            bool j = false;
            try
            {
                // If the first step already fails, the method returns without stopping the thread
                // or refreshing the upload UI.
                j = iem.MoveNext();
            }
            catch (Exception) { return; }
            // The upload thread is stopped and the album sync entries removed before the jobs are
            // marked, so these run even when the collection turns out empty.
            UploadPhotoThreadManager.StopThead(true, opTranDatamanager.GuidProperty);
            AlbumsSynHelper.RemoveAll();
            while (j)
            {
                TranDataInfo tranData = iem.Current;
                if (tranData is UploadTranDataInfo)
                {
                    // Only upload entries whose job is still in the uncompleted list are marked;
                    // completed or missing jobs are skipped.
                    UploadTranJob upTranJob = TranJobsManager.UniqueInstanceUp.GetTranJobByGuidInUnCompleted(tranData.GuidProperty) as UploadTranJob;
                    if (upTranJob != null && Application.Current != null)
                    {
                        // The job fields and the failed counter change on the UI thread; each
                        // matched job adds one to NumberFailed.
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate
                        {
                            upTranJob.IsSuccessProperty = false;
                            upTranJob.StatusString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadError");
                            upTranJob.StatusStringColor = TranJob.ColorBrush_Status_Fail;
                            TranJobsManager.UniqueInstanceUp.NumberFailed++;
                        });
                    }
                }
                try
                {
                    j = iem.MoveNext();
                }
                catch (Exception)
                {
                    // A failed step ends the walk early, but the UI refresh below still runs.
                    break;
                }
            }
            // Runs after the loop ends, whether it finished or broke early.
            NetAlbumUploadHelper.UniqueInstance.UploadProcessUI();
        }
        /// <summary>
        /// Callers pass the built tip as the second argument and the mapped error text as the
        /// third. Unlike ShowErrorMsgBox, this box is placed with AdjustWindowStartUpLocation.
        /// </summary>
        private static void ShowCreateAlbumMsgBox(string sErrorHead, string sNormalError, string sTipError)
        {
            if (Application.Current == null) return;
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate
            {
                MsgBoxWindow tipWindow = new MsgBoxWindow(sErrorHead, sNormalError, sTipError, "", "",
                                                            PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                tipWindow.Owner = Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(tipWindow);
                tipWindow.SetMsgBoxIcon(MsgBoxWindowType.Error);
                tipWindow.ShowMsgBox(true);
            });
        }

        //6.
        public static void DeleteAlbumErrorByServer(Guid GID, ServerAPIStatus status, DeleteAlbumArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Delete Album " + status.ToString(), true);

            // Mapped text goes into the two-argument overload; an empty result falls through to
            // the generic server box.
            string errorInfo = ProcessGlobalErrorStatus(GID, status);
            if (!(string.IsNullOrEmpty(errorInfo)))
            {
                ShowErrorMsgBox("SID_DeleteAlbum_ErrorInfo",errorInfo);
                return;
            }
            

            ShowErrorMsgBox("SID_ServerErrorHead_Tip", "SID_DeleteAlbum_ErrorInfo", "SID_ServerErrorInfo_Tip");
        }

       //7.
		public static void DeleteAlbumErrorByTrans(Guid GID, ErrorCode errCode, DeleteAlbumArgs args)
        {
             // This log call uses the four-argument overload and does not include errCode.
             PhoebeGlobalTrace.WriteMsgLog("DeleteAlbum", "Delete Album", " Trans error", true);
             ShowErrorMsgBox("SID_NetErrorHead_Tip", "SID_DeleteAlbum_ErrorInfo","SID_NetErrorInfo_Tip");
        }

        //8.
        public static void ModifyAlbumPropertyErrorByTrans(Guid GID, ErrorCode errCode, ModifyAlbumArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Modify Album Property " + errCode.ToString(), true);
            ShowErrorMsgBox("SID_NetErrorHead_Tip", "SID_ModifyAlbumProperty_ErrorInfo", "SID_NetErrorInfo_Tip");
        }

        //9.
        public static void ModifyAlbumDescErrorByTrans(Guid GID, ErrorCode errCode, ModifyAlbumArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Modify Album Description " + errCode.ToString(), true);

            // Transport failures of the OpSynModify kind are only logged, with no box.
            if (args.m_ModifyAlbumDescEnum == ModifyAlbumDescEnum.OpSynModify) return;

            ShowErrorMsgBox("SID_NetErrorHead_Tip", "SID_ModifyAlbumDesc_ErrorInfo", "SID_NetErrorInfo_Tip");
        }

       //10.
        public static void ModifyAlbumAuthErrorByTrans(Guid GID, ErrorCode errCode, ModifyAlbumArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Modify Album authority " + errCode.ToString(), true);
            ShowErrorMsgBox("SID_NetErrorHead_Tip", "SID_ModifyAlbumAuth_ErrorInfo", "SID_NetErrorInfo_Tip");
        }

        //11.
        public static void ModifyAlbumNameErrorByTrans(Guid GID, ErrorCode errCode, ModifyAlbumArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Modify Album Name " + errCode.ToString(), true);
            
            ShowErrorMsgBox("SID_NetErrorHead_Tip", "SID_ModifyAlbumName_ErrorInfo", "SID_NetErrorInfo_Tip");
        }

       //12
        public static void ModifyAlbumPropertyErrorByServer(Guid GID, ServerAPIStatus status, ModifyAlbumArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Modify Album Property " + status.ToString(), true);

            string errorInfo = ProcessGlobalErrorStatus(GID, status);
            if (!(string.IsNullOrEmpty(errorInfo)))
            {
                ShowErrorMsgBox("SID_ModifyAlbumProperty_ErrorInfo", errorInfo);
                return;
            }

            ShowErrorMsgBox("SID_ServerErrorHead_Tip", "SID_ModifyAlbumProperty_ErrorInfo", "SID_ServerErrorInfo_Tip");
        }

        //13.
        public static void ModifyAlbumDescErrorByServer(Guid GID, ServerAPIStatus status, ModifyAlbumArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Modify Album desc " + status.ToString(), true);

            // Server failures of the SynModify kind return before any status mapping, so they are
            // only logged.
            if (args.m_ModifyAlbumDescEnum == ModifyAlbumDescEnum.SynModify) return;

            string errorInfo = ProcessGlobalErrorStatus(GID, status);

            if (!(string.IsNullOrEmpty(errorInfo)))
            {
                ShowErrorMsgBox("SID_ModifyAlbumDesc_ErrorInfo", errorInfo);
                // The description error delegate runs only on the mapped-text path, right after
                // the box is queued. It is called on the current thread, not through the
                // dispatcher.
                CommunicationAccessPhoebe.m_ModifyDescErrorDelegate();
                return;
            }
            
            ShowErrorMsgBox("SID_ServerErrorHead_Tip", "SID_ModifyAlbumDesc_ErrorInfo", "SID_ServerErrorInfo_Tip");
        }

        //14.
        public static void ModifyAlbumAuthErrorByServer(Guid GID, ServerAPIStatus status, ModifyAlbumArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Modify Album Auth " + status.ToString(), true);

            string errorInfo = ProcessGlobalErrorStatus(GID, status);
            if (!(string.IsNullOrEmpty(errorInfo)))
            {
                ShowErrorMsgBox("SID_ModifyAlbumAuth_ErrorInfo", errorInfo);
                return;
            }
            
            ShowErrorMsgBox("SID_ServerErrorHead_Tip", "SID_ModifyAlbumAuth_ErrorInfo", "SID_ServerErrorInfo_Tip");
        }

        //15.
        public static void MovePhotoErrorByTrans(Guid GID, ErrorCode errCode, MovePhotoArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Move Photo " + errCode.ToString(), true);

            ShowErrorMsgBox("SID_NetErrorHead_Tip", "SID_MovePhoto_ErrorInfo","SID_NetErrorInfo_Tip");
        }

        //16.
        public static void MovePhotoErrorByServer(Guid GID, ServerAPIStatus status, MovePhotoArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Move Photo " + status.ToString(), true);
            string errorInfo = ProcessGlobalErrorStatus(GID, status);
            if (!(string.IsNullOrEmpty(errorInfo)))
            {
                ShowErrorMsgBox("SID_MovePhoto_ErrorInfo", errorInfo);
                return;
            }
            ShowErrorMsgBox("SID_ServerErrorHead_Tip","SID_MovePhoto_ErrorInfo", "SID_ServerErrorInfo_Tip");
        }

       //17.
        public static void CopyPhotoErrorByTrans(Guid GID, ErrorCode errCode, CopyPhotoArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Copy Photo " + errCode.ToString(), true);

            ShowErrorMsgBox("SID_NetErrorHead_Tip", "SID_CopyPhoto_ErrorInfo","SID_NetErrorInfo_Tip");
        }

       //18.
        public static void CopyPhotoErrorByServer(Guid GID, ServerAPIStatus status, CopyPhotoArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Copy photo " + status.ToString(), true);
            string errorInfo = ProcessGlobalErrorStatus(GID, status);
            if (!(string.IsNullOrEmpty(errorInfo)))
            {
                ShowErrorMsgBox("SID_CopyPhoto_ErrorInfo",errorInfo);
                return;
            }
            ShowErrorMsgBox("SID_ServerErrorHead_Tip","SID_CopyPhoto_ErrorInfo", "SID_ServerErrorInfo_Tip");
        }

        //19.
        public static void DeletePhotoErrorByTrans(Guid GID, ErrorCode errCode, DeletePhotoArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("delete Photo " + errCode.ToString(), true);
            // Deletes started from the big photo view report back through a delegate, with no
            // message box. The ID list must not be empty, since its last character is read.
            if (args.m_OperationType == OperationType.DeleteNetAlbumPhotoFromShowBigPhoto)
            {
                string s1 = args.m_lPhotoIDList;
                // Only one trailing ';' is removed. Example: "12345;" becomes "12345", which is
                // parsed to 12345 and passed with the flag true.
                if (s1[s1.Length - 1] == ';')
                {
                    s1 = s1.Substring(0, s1.Length - 1);
                }
                CommunicationAccessPhoebe.m_ProcessShowBigDeletePhotoDelegate(new DelegateShowBigDeleteNetAlbumArgs(PhoebeGlobalUtil.StringToLong(s1), true));
                return;
            }

            ShowErrorMsgBox("SID_NetErrorHead_Tip", "SID_DeletePhoto_ErrorInfo","SID_NetErrorInfo_Tip");
        }

        //20.
        public static void DeletePhotoErrorByServer(Guid GID, ServerAPIStatus status, DeletePhotoArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("delete photo " + status.ToString(), true);

            // This check comes before status mapping, so a big-view delete never shows a box,
            // whatever the status.
            if (args.m_OperationType == OperationType.DeleteNetAlbumPhotoFromShowBigPhoto)
            {
                string s1 = args.m_lPhotoIDList;
                if (s1[s1.Length - 1] == ';')
                {
                    s1 = s1.Substring(0, s1.Length - 1);
                }
                CommunicationAccessPhoebe.m_ProcessShowBigDeletePhotoDelegate(new DelegateShowBigDeleteNetAlbumArgs(PhoebeGlobalUtil.StringToLong(s1), true));
                return;
            }

            string errorInfo = ProcessGlobalErrorStatus(GID, status);
            if (!(string.IsNullOrEmpty(errorInfo)))
            {
                ShowErrorMsgBox("SID_DeletePhoto_ErrorInfo", errorInfo);
                return;
            }
            ShowErrorMsgBox("SID_ServerErrorHead_Tip","SID_DeletePhoto_ErrorInfo", "SID_ServerErrorInfo_Tip");
        }

        //21.
        public static void UpdateCoverErrorByTrans(Guid photoGuid, ErrorCode errcode, UpdateCoverArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Set Album Cover " + errcode.ToString(), true);
            // Cover failures use their own head text instead of the network error head.
            ShowErrorMsgBox("SID_UpdateAlbumCover_HeadErrorTip", "SID_UpdateAlbumCover_ErrorInfo", "SID_NetErrorInfo_Tip");
        }

       //22.
        public static void UpdateCoverErrorByServer(Guid GID, ServerAPIStatus status, UpdateCoverArgs args)
        {
            PhoebeGlobalTrace.WriteMsgLog("Set Album Cover " + status.ToString(), true);

            string errorInfo = ProcessGlobalErrorStatus(GID, status);
            if (!(string.IsNullOrEmpty(errorInfo)))
            {
                ShowErrorMsgBox("SID_UpdateAlbumCover_ErrorInfo",errorInfo);   
                return;
            }
            ShowErrorMsgBox("SID_ServerErrorHead_Tip","SID_UpdateAlbumCover_ErrorInfo", "SID_ServerErrorInfo_Tip");
        }

        #region 公用代码
       //提示后台相应错误
       public static string ProcessGlobalErrorStatus(Guid GID, ServerAPIStatus status)
        {
            string errorInfo = "";
            switch (status)
            {
                case ServerAPIStatus.ServerError://400
                    errorInfo = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
                    break;
                case ServerAPIStatus.SuccessButNoNeeded://402
                    break;
                case ServerAPIStatus.UserMigrated://401
                    errorInfo = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_UserMigratedError");
                    break;
                case ServerAPIStatus.UserForbidden://403
                    errorInfo = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_UserForbiddenError");
                    break;
                case ServerAPIStatus.BadRequest://404
                    errorInfo = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
                    break;
                case ServerAPIStatus.InternetError://500
                    errorInfo = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
                    break;
                case ServerAPIStatus.SessionError://506
                    errorInfo = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_TokenError");
                    break;
                case ServerAPIStatus.FullError://507
                    errorInfo = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
                    break;
                case ServerAPIStatus.RedirectError://508
                    errorInfo = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
                    break;
                case ServerAPIStatus.NoSuchUploadIDError://509
                    errorInfo = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
                    break;
                case ServerAPIStatus.AlbumNameError://510
                    errorInfo = PhoebeGlobalUtil.GetStringByID("SID_NewAlbum_NameFailed");
                    break;
                case ServerAPIStatus.PWDValueNameError:
                    break;
                case ServerAPIStatus.NeededPWDValueNameError:
                    break;
                case ServerAPIStatus.PWDCodeNameError:
                    break;
                case ServerAPIStatus.NeededPWDCodeNameError:
                    break;
                case ServerAPIStatus.MissPassword:
                    break;
                default:
                    break;
            }
            return errorInfo;
        }

        /// <summary>
        /// Each non-empty ID is looked up on the calling thread before dispatch; a null or empty ID
        /// leaves its part as "". The box is then built on the UI thread, owned by the main window.
        /// </summary>
        private static void ShowErrorMsgBox(string errorHeadID, string errorInfoID, string errorTipID)
        {
            string errorHead = "";
            string errorInfo = "";
            string errorTip = "";
            if (!(string.IsNullOrEmpty(errorHeadID)))
            {
                errorHead = PhoebeGlobalUtil.GetStringByID(errorHeadID);
            }

            if (!(string.IsNullOrEmpty(errorInfoID)))
            {
                errorInfo = PhoebeGlobalUtil.GetStringByID(errorInfoID);
            }

            if (!(string.IsNullOrEmpty(errorTipID)))
            {
                errorTip = PhoebeGlobalUtil.GetStringByID(errorTipID);
            }

            if (Application.Current == null) return;
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate
            {
                var errorWin = new MsgBoxWindow(errorHead,errorInfo,errorTip, "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                errorWin.Owner = Application.Current.MainWindow;
                errorWin.SetMsgBoxIcon(MsgBoxWindowType.Error);
                errorWin.ShowMsgBox(true);
            });
        }

        /// <summary>
        /// Unlike the three-argument overload, the second argument is already resolved text, not an
        /// ID, so it is shown as given. The head is always the server error head.
        /// </summary>
        private static void ShowErrorMsgBox(string errorInfoID, string errorTipContent)
        {
            string errorHead = PhoebeGlobalUtil.GetStringByID("SID_ServerErrorHead_Tip");
            string errorInfo = "";
            if (!(string.IsNullOrEmpty(errorInfoID)))
            {
                errorInfo = PhoebeGlobalUtil.GetStringByID(errorInfoID);
            }

            if (Application.Current == null) return;
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, delegate
            {
                var errorWin = new MsgBoxWindow(errorHead, errorInfo, errorTipContent, "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                errorWin.Owner = Application.Current.MainWindow;
                errorWin.SetMsgBoxIcon(MsgBoxWindowType.Error);
                errorWin.ShowMsgBox(true);
            });
        }
        #endregion

    }
}
