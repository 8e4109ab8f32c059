/*
 * Turns transfer failures into localized messages and job state for upload and download jobs,
 * covering both local error codes and server status values. For one job, it sets the TranJob's
 * tooltip, status text and colour and updates the failure counters. For server statuses that
 * affect a whole account, it cancels pending work, marks every uncompleted job as failed and shows
 * a single error dialog. Callers report one job through ProcessTraningError,
 * ProcessTransCompletedError or ProcessWebException. Batch handling is guarded by
 * UploadErrorProcess.IsNewTranJobsError, which acts as a one-shot latch: cancellation, marking and
 * the dialog run once while it stays set. UI work goes through the WPF dispatcher.
 */
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;


namespace Com.Zenvalor.Phoebe.Communication
{
  /// <summary>
  /// All members are static, so the window reference and the cancel flag below are shared by every
  /// caller in the process.
  /// </summary>
  public class ProcessErrorString
  {
    /// <summary>
    /// Holds the most recently created error dialog. Later calls reuse its GUID, so repeated errors
    /// register under one GUID in NESingleManager and no second dialog opens while that one is
    /// registered or shown.
    /// </summary>
    public static SigletonWindow errorMesWindow;
    /// <summary>
    /// Set to true whenever a batch error cancels jobs. ProcessCancelTranJob reads it, and while it
    /// is true that method leaves jobs in their manager lists so they stay visible as failed.
    /// Nothing in this class sets it back to false.
    /// </summary>
    public static bool IsGlobalErrorCancelTraningJob;

    /// <summary>
    /// Picks the short caption for a job's status column, first by error code and then by
    /// direction. For example, NotFound gives the file-not-exist caption for Upload but the general
    /// download-error caption for Download. An unlisted code with a type that is neither Upload nor
    /// Download returns an empty string.
    /// </summary>
    public static string GetErrorCaption(ErrorCode code, TranType type)
    {
      switch (code)
      {
        case ErrorCode.FileSizeTooLarge:
          return PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_Caption_SizeTooLarge");
        case ErrorCode.FileSizeTooSmall:
          return PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_Caption_SizeTooSmall");
        case ErrorCode.IOError:
          return PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_Caption_DiskIOError");
        case ErrorCode.ImageFormatError:
          return PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_Caption_FormatError");
        case ErrorCode.Err_DataProcessError:
          if (type == TranType.Upload)
            return PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_Caption_NoramlError");
          else
            return PhoebeGlobalUtil.GetStringByID("SID_DownloadPhotoError_Caption_NoramlError");
        case ErrorCode.NotFound:
          if (type == TranType.Upload)
            return PhoebeGlobalUtil.GetStringByID("SID_PhotoError_Caption_FileNotExist");
          else
            return PhoebeGlobalUtil.GetStringByID("SID_DownloadPhotoError_Caption_NoramlError");
        default:
          if (type == TranType.Upload)
            return PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_Caption_NoramlError");
          if (type == TranType.Download)
            return PhoebeGlobalUtil.GetStringByID("SID_DownloadPhotoError_Caption_NoramlError");
          else
            return string.Empty;
      }
    }

    /// <summary>
    /// Maps a local error code to tooltip text. An empty result means there is no specific message,
    /// and callers then substitute a generic caption. Every branch here assigns Completed to
    /// IsRetry. AccessDenied, IncompleteData, NotFound on a download and any unlisted code all
    /// return an empty string.
    /// </summary>
    public static string ProcessErrorCode(ErrorCode code, TranType tranType, out TranJobStatus IsRetry)
    {
      // Starts empty so that cases which set no message return an empty string rather than null.
      string empty = string.Empty;
      switch (code)
      {
        case ErrorCode.AccessDenied:
          IsRetry = TranJobStatus.Completed;
          break;
        case ErrorCode.IOError:
          IsRetry = TranJobStatus.Completed;
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_FileUsedError");
          break;
        case ErrorCode.Error_DiskFullSpace:
          IsRetry = TranJobStatus.Completed;
          empty = PhoebeGlobalUtil.GetStringByID("SID_DiskSpace_TranDiskSpaceNotEnough");
          break;
        case ErrorCode.IncompleteData:
          IsRetry = TranJobStatus.Completed;
          break;
        case ErrorCode.ImageFormatError:
          IsRetry = TranJobStatus.Completed;
          empty = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_FormatError");
          break;
        case ErrorCode.FileSizeTooLarge:
          IsRetry = TranJobStatus.Completed;
          empty = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_SizeTooLarge");
          break;
        case ErrorCode.FileSizeTooSmall:
          IsRetry = TranJobStatus.Completed;
          empty = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_SizeTooSmall");
          break;
        case ErrorCode.Err_DataProcessError:
          IsRetry = TranJobStatus.Completed;
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          break;
        // A missing file only gets a specific message for uploads, where the file in question is
        // the local source. Downloads fall through with an empty string.
        case ErrorCode.NotFound:
          IsRetry = TranJobStatus.Completed;
          if (tranType == TranType.Upload)
          {
            empty = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_LocalFileNotFound");
            break;
          }
          else
            break;
        default:
          IsRetry = TranJobStatus.Completed;
          break;
      }
      return empty;
    }

    /// <summary>
    /// Maps a server status to a message and reports through bIsBatch whether the status was
    /// handled for all jobs at once. Quota, authorization, keyword and external errors cancel only
    /// uploads. BadRequest, Conflict, Forbidden, NotFound, ServerInternalError and InvalidToken
    /// cancel uploads and downloads. The remaining listed statuses are per file and set bIsBatch to
    /// false. Unlisted statuses return an empty string with bIsBatch false.
    /// </summary>
    public static string ProcessErrorStatus(ServerAPIStatus status, TranType tranType, out bool bIsBatch)
    {
      bIsBatch = false;
      string empty = string.Empty;
      switch (status)
      {
        case ServerAPIStatus.PhotoCountDayLimitExceeded:
          empty = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_PhotoCountDayLimitExceeded");
          ProcessErrorString.ProcessAllUploadTranJobCompeltedError(empty);
          bIsBatch = true;
          break;
        case ServerAPIStatus.PhotoSizeDayLimitExceeded:
          empty = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_PhotoSizeDayLimitExceeded");
          ProcessErrorString.ProcessAllUploadTranJobCompeltedError(empty);
          bIsBatch = true;
          break;
        case ServerAPIStatus.PhotoCountMonthLimitExceeded:
          empty = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_PhotoCountMonthLimitExceeded");
          ProcessErrorString.ProcessAllUploadTranJobCompeltedError(empty);
          bIsBatch = true;
          break;
        case ServerAPIStatus.PhotoSizeMonthLimitExceeded:
          empty = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_PhotoSizeMonthLimitExceeded");
          ProcessErrorString.ProcessAllUploadTranJobCompeltedError(empty);
          bIsBatch = true;
          break;
        case ServerAPIStatus.UploadAuthorizeError:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_UploadAuthorizeError");
          ProcessErrorString.ProcessAllUploadTranJobCompeltedError(empty);
          bIsBatch = true;
          break;
        case ServerAPIStatus.HeadPortraitFileSizeError:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ErrorheadPortraitFileSizeError");
          ProcessErrorString.ProcessAllUploadTranJobCompeltedError(empty);
          bIsBatch = true;
          break;
        // The empty message is passed on as is. ProcessSingleTranJobUI therefore gives each job
        // the unknown-error tooltip, and the dialog's normal text is empty.
        case ServerAPIStatus.ExternalsError:
          ProcessErrorString.ProcessAllUploadTranJobCompeltedError(empty);
          bIsBatch = true;
          break;
        case ServerAPIStatus.PictureContainKeyword:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_KeywordErrorInPhoto");
          ProcessErrorString.ProcessAllUploadTranJobCompeltedError(empty);
          bIsBatch = true;
          break;
        // This case repeats the batch steps inline rather than calling the helper, so that it can
        // show the container dialog with sizeLimited set to true. If the latch is already set, it
        // returns the account-forbidden text at once and does not cancel or show anything again;
        // bIsBatch is already true, so the caller still skips the job.
        case ServerAPIStatus.TotalSpaceLimitExceeded:
          UploadErrorProcess.IsAllTranJobGlobalError = true;
          bIsBatch = true;
          if (UploadErrorProcess.IsNewTranJobsError)
            return PhoebeGlobalUtil.GetStringByID("SID_TranJobError_UploadPhotoErrorAccountForbidden");
          UploadErrorProcess.IsNewTranJobsError = true;
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_UploadPhotoErrorTotalSpaceLimitExceeded");
          ProcessErrorString.IsGlobalErrorCancelTraningJob = true;
          NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob = true;
          ProcessErrorString.ProcessCancelAllUploadTranJob();
          ProcessErrorString.ProcessAllTranJobUI(TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted, empty, TranType.Upload);
          ProcessErrorString.ShowContainerErrorMessageWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), true);
          bIsBatch = true;
          break;
        // Follows the same latch pattern as the space-limit case. The difference is the dialog:
        // ShowErrorMessageWindow uses the limit message as bold text and a separate tip string as
        // normal text.
        case ServerAPIStatus.NewUserSizeMonthLimitExceeded:
          UploadErrorProcess.IsAllTranJobGlobalError = true;
          bIsBatch = true;
          if (UploadErrorProcess.IsNewTranJobsError)
            return PhoebeGlobalUtil.GetStringByID("SID_TranJobError_UploadPhotoErrorAccountForbidden");
          UploadErrorProcess.IsNewTranJobsError = true;
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_UploadPhotoErrorNewUserSizeMonthLimitExceeded");
          ProcessErrorString.IsGlobalErrorCancelTraningJob = true;
          NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob = true;
          ProcessErrorString.ProcessCancelAllUploadTranJob();
          ProcessErrorString.ProcessAllTranJobUI(TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted, empty, TranType.Upload);
          ProcessErrorString.ShowErrorMessageWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), empty, PhoebeGlobalUtil.GetStringByID("SID_TranJobError_UploadPhotoErrorNewUserSizeMonthLimitExceededTip"));
          bIsBatch = true;
          break;
        // Follows the same latch pattern, but shows the container dialog with sizeLimited set to
        // false. The stop flag is raised before the message is looked up.
        case ServerAPIStatus.UploadForbidden:
          UploadErrorProcess.IsAllTranJobGlobalError = true;
          bIsBatch = true;
          if (UploadErrorProcess.IsNewTranJobsError)
            return PhoebeGlobalUtil.GetStringByID("SID_TranJobError_UploadPhotoErrorAccountForbidden");
          UploadErrorProcess.IsNewTranJobsError = true;
          NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob = true;
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_UploadPhotoErrorAccountForbidden");
          ProcessErrorString.IsGlobalErrorCancelTraningJob = true;
          ProcessErrorString.ProcessCancelAllUploadTranJob();
          ProcessErrorString.ProcessAllTranJobUI(TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted, empty, TranType.Upload);
          ProcessErrorString.ShowContainerErrorMessageWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), false);
          break;
        case ServerAPIStatus.FileTooLarge:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_SingleFileTooLong");
          bIsBatch = false;
          break;
        case ServerAPIStatus.ServerUploadFileError:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          bIsBatch = false;
          break;
        // These statuses leave the message empty, so ProcessTransCompletedError falls back to the
        // generic caption for the job's direction.
        case ServerAPIStatus.VerifyUploadMD5Failed:
        case ServerAPIStatus.CopyFileError_Down:
        case ServerAPIStatus.MoveFileError:
        case ServerAPIStatus.FileMergeError:
        case ServerAPIStatus.DatabaseError:
        case ServerAPIStatus.ExternalsError_Down:
          bIsBatch = false;
          break;
        case ServerAPIStatus.UploadSpaceNotEnough:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          bIsBatch = false;
          break;
        case ServerAPIStatus.UnknownError:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          bIsBatch = false;
          break;
        case ServerAPIStatus.CreateFileError:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          bIsBatch = false;
          break;
        case ServerAPIStatus.FileReadError:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          bIsBatch = false;
          break;
        // From here to InvalidToken, each status affects both directions and goes through
        // ProcessGolbalTranJobCompeletedError, which cancels uploads and downloads together.
        case ServerAPIStatus.BadRequest:
          bIsBatch = true;
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          ProcessErrorString.ProcessGolbalTranJobCompeletedError(empty);
          break;
        case ServerAPIStatus.Conflict:
          bIsBatch = true;
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_UserMigratedError");
          ProcessErrorString.ProcessGolbalTranJobCompeletedError(empty);
          break;
        case ServerAPIStatus.Forbidden:
          bIsBatch = true;
          empty = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_UserForbiddenError");
          ProcessErrorString.ProcessGolbalTranJobCompeletedError(empty);
          break;
        case ServerAPIStatus.NotFound:
          bIsBatch = true;
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          ProcessErrorString.ProcessGolbalTranJobCompeletedError(empty);
          break;
        case ServerAPIStatus.ServerInternalError:
          bIsBatch = true;
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          ProcessErrorString.ProcessGolbalTranJobCompeletedError(empty);
          break;
        case ServerAPIStatus.InvalidToken:
          bIsBatch = true;
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_TokenError");
          ProcessErrorString.ProcessGolbalTranJobCompeletedError(empty);
          break;
        case ServerAPIStatus.FileAlreadyExist_Up:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          bIsBatch = false;
          break;
        case ServerAPIStatus.UploadModelError:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          bIsBatch = false;
          break;
        case ServerAPIStatus.ParametersError:
          empty = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
          bIsBatch = false;
          break;
        case ServerAPIStatus.PictureKeywordError:
          empty = PhoebeGlobalUtil.GetStringByID("SID_PhotoTran_PhotoKeywordError");
          bIsBatch = false;
          break;
      }
      return empty;
    }

    /// <summary>
    /// Handles a local error code for one job. The tooltip takes the specific message, or the
    /// generic caption for the direction when that message is empty. With Completed, the job is
    /// marked failed, its caption comes from GetErrorCaption, the matching manager's NumberFailed
    /// goes up by one and its recovery entry is deleted. For example, IOError on an upload gives
    /// the file-in-use tooltip and the disk IO caption, and increments
    /// UniqueInstanceUp.NumberFailed. The job's properties are set on the calling thread, not
    /// through the dispatcher.
    /// </summary>
    public static void ProcessTraningError(TranJob currentTranJob, ErrorCode errorCode, TranType type)
    {
      TranJobStatus IsRetry = TranJobStatus.Completed;
      string error_string = ProcessErrorString.ProcessErrorCode(errorCode, type, out IsRetry);
      if (!string.IsNullOrEmpty(error_string))
        currentTranJob.ErrorToolTipProperty = error_string;
      else if (type == TranType.Download)
        currentTranJob.ErrorToolTipProperty = PhoebeGlobalUtil.GetStringByID("SID_DownloadPhotoError_Caption_NoramlError");
      else
        currentTranJob.ErrorToolTipProperty = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_Caption_NoramlError");
      switch (IsRetry)
      {
        case TranJobStatus.Completed:
          currentTranJob.IsSuccessProperty = false;
          currentTranJob.IsGlobalErrorProperty = true;
          currentTranJob.StatusString = ProcessErrorString.GetErrorCaption(errorCode, type);
          currentTranJob.StatusStringColor = TranJob.ColorBrush_Status_Fail;
          if (type == TranType.Upload)
            ++TranJobsManager.UniqueInstanceUp.NumberFailed;
          else
            ++TranJobsManager.UniqueInstanceDown.NumberFailed;
          // Drops the job's entry from the recovery data, keyed by the string form of its GUID.
          FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(currentTranJob.GuidProperty.ToString());
          break;
        default:
          currentTranJob.IsRetryProperty = true;
          currentTranJob.StatusString = PhoebeGlobalUtil.GetStringByID("SID_PhotoError_ReTry");
          currentTranJob.StatusStringColor = TranJob.ColorBrush_Status_Traning;
          break;
      }
    }

    /// <summary>
    /// Marks one job for retry after a web exception. The change runs on the UI thread at Send
    /// priority, and the null check on the job happens inside the delegate. Counters and recovery
    /// data are left untouched. Nothing happens when there is no current Application.
    /// </summary>
    public static void ProcessWebException(TranJob currentTranJob, TranType type)
    {
      if (Application.Current != null)
        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Send, (ThreadStart) (() =>
        {
          if (currentTranJob == null)
            return;
          currentTranJob.IsRetryProperty = true;
          currentTranJob.StatusString = PhoebeGlobalUtil.GetStringByID("SID_PhotoError_ReTry");
          currentTranJob.StatusStringColor = TranJob.ColorBrush_Status_Traning;
        }));
    }

    /// <summary>
    /// Handles a server status for one job. ProcessErrorStatus runs first and may already have
    /// cancelled and marked every job. Only per-file statuses reach the code that sets the tooltip,
    /// marks the job failed, increments the direction's failure count and deletes its recovery
    /// entry.
    /// </summary>
    public static void ProcessTransCompletedError(TranJob currentTranJob, ServerAPIStatus status, TranType type)
    {
      bool bIsBatch = false;
      string error_string = ProcessErrorStatus(status, type, out bIsBatch);
      // For batch statuses, the job was already marked along with the uncompleted list, or was
      // suppressed by the latch on a repeat. Counting it here as well would add it to NumberFailed
      // a second time.
      if (bIsBatch)
        return;
      if (!string.IsNullOrEmpty(error_string))
        currentTranJob.ErrorToolTipProperty = error_string;
      else if (type == TranType.Download)
        currentTranJob.ErrorToolTipProperty = PhoebeGlobalUtil.GetStringByID("SID_DownloadPhotoError_Caption_NoramlError");
      else
        currentTranJob.ErrorToolTipProperty = PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoError_Caption_NoramlError");
      currentTranJob.IsGlobalErrorProperty = true;
      currentTranJob.StatusString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadError");
      currentTranJob.StatusStringColor = TranJob.ColorBrush_Status_Fail;
      if (type == TranType.Upload)
        ++TranJobsManager.UniqueInstanceUp.NumberFailed;
      else
        ++TranJobsManager.UniqueInstanceDown.NumberFailed;
      FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(currentTranJob.GuidProperty.ToString());
    }

    /// <summary>
    /// Shared batch path for upload-only account errors. IsAllTranJobGlobalError is set on every
    /// call, repeats included, but the latch lets the remaining steps run only once. The cancel
    /// flag is set before cancelling; the order after that is stop the upload threads and tasks,
    /// mark all uncompleted uploads, then show the dialog.
    /// </summary>
    private static void ProcessAllUploadTranJobCompeltedError(string errorInfo)
    {
      UploadErrorProcess.IsAllTranJobGlobalError = true;
      if (UploadErrorProcess.IsNewTranJobsError)
        return;
      UploadErrorProcess.IsNewTranJobsError = true;
      ProcessErrorString.IsGlobalErrorCancelTraningJob = true;
      NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob = true;
      ProcessErrorString.ProcessCancelAllUploadTranJob();
      ProcessErrorString.ProcessAllTranJobUI(TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted, errorInfo, TranType.Upload);
      // ShowErrorMessageWindow ends in ShowDialog inside a synchronous Dispatcher.Invoke, so this
      // call returns only after the dialog closes.
      ProcessErrorString.ShowErrorMessageWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), errorInfo);
    }

    /// <summary>
    /// Batch path for errors that affect both directions. It uses the same latch, but cancels
    /// uploads and downloads, marks both uncompleted lists and shows the global transfer-error
    /// dialog. Unlike the upload-only path, it does not set IsAllTranJobGlobalError.
    /// </summary>
    private static void ProcessGolbalTranJobCompeletedError(string errorInfo)
    {
      if (UploadErrorProcess.IsNewTranJobsError)
        return;
      UploadErrorProcess.IsNewTranJobsError = true;
      ProcessErrorString.ProcessCancelAllTranJob();
      NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob = true;
      ProcessErrorString.IsGlobalErrorCancelTraningJob = true;
      ProcessErrorString.ProcessAllTranJobUI(TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted, errorInfo, TranType.Upload);
      ProcessErrorString.ProcessAllTranJobUI(TranJobsManager.UniqueInstanceDown.TranJobs_UnCompleted, errorInfo, TranType.Download);
      ProcessErrorString.ShowErrorMessageWindow(PhoebeGlobalUtil.GetStringByID("SID_TranJobError_GlobalTranError"), PhoebeGlobalUtil.GetStringByID("SID_TranJobError_GlobalTranError"), errorInfo);
    }

    /// <summary>
    /// Deletes one job's recovery entry on the UI thread. The job is removed from its manager only
    /// when no batch cancel is in effect, so jobs failed by a batch error remain listed.
    /// </summary>
    private static void ProcessCancelTranJob(TranJob currentTranJob, TranType type)
    {
      if (Application.Current != null)
        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Send, (ThreadStart) (() =>
        {
          FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteTranJob(currentTranJob.GuidProperty.ToString());
          if (ProcessErrorString.IsGlobalErrorCancelTraningJob)
            return;
          if (type == TranType.Upload)
            TranJobsManager.UniqueInstanceUp.RemoveJob(currentTranJob);
          else
            TranJobsManager.UniqueInstanceDown.RemoveJob(currentTranJob);
        }));
    }

    private static void ProcessCancelAllTranJob()
    {
      ProcessErrorString.ProcessCancelAllUploadTranJob();
      ProcessErrorString.ProcessCancelAllDownloadTranJob();
    }

    /// <summary>
    /// Stops the upload worker threads first, then clears recovery data and cancels the queued
    /// upload tasks.
    /// </summary>
    private static void ProcessCancelAllUploadTranJob()
    {
      UploadPhotoThreadManager.StopAllThread();
      ProcessErrorString.CancelAllTranJob(true);
    }

    private static void ProcessCancelAllDownloadTranJob()
    {
      ProcessErrorString.CancelAllTranJob(false);
    }

    /// <summary>
    /// Deletes all recovery entries whichever direction is passed. The bool then selects which
    /// direction's tasks ThreadsManager cancels, using the TransType enum rather than TranType.
    /// </summary>
    private static void CancelAllTranJob(bool IsUploadJob)
    {
      FileManager.UniqueInstance.m_RecoverTranJobDataManager.DeleteAllTranJob();
      if (IsUploadJob)
        ThreadsManager.ThreadsManager.CancleAllTasks(TransType.Upload);
      else
        ThreadsManager.ThreadsManager.CancleAllTasks(TransType.Download);
    }

    /// <summary>
    /// Shows the plain error dialog. The first call creates a window with a new GUID. Later calls
    /// return early if that GUID is still registered in NESingleManager or IsShowProperty is true;
    /// otherwise they build a new window under the same GUID. Returns without showing anything when
    /// there is no current Application.
    /// </summary>
    public static void ShowErrorMessageWindow(string sTitle, string sBoldText, string sNormalText)
    {
      if (ProcessErrorString.errorMesWindow == null)
      {
        if (Application.Current == null)
          return;
        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate) (ThreadStart) (() =>
        {
          ProcessErrorString.errorMesWindow = new SigletonWindow(Guid.NewGuid(), sTitle, sBoldText, sNormalText, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"));
          ProcessErrorString.ShowErrorMsgWindow();
        }));
      }
      else
      {
        // A registered GUID or a set IsShowProperty means this dialog is treated as open. The new
        // message is then dropped rather than stacked as a second dialog.
        if (NESingleManager.UniqueInstance.FindWindowGuid(ProcessErrorString.errorMesWindow.GuidFlagProperty) || ProcessErrorString.errorMesWindow.IsShowProperty || Application.Current == null)
          return;
        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate) (ThreadStart) (() =>
        {
          ProcessErrorString.errorMesWindow = new SigletonWindow(ProcessErrorString.errorMesWindow.GuidFlagProperty, sTitle, sBoldText, sNormalText, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"));
          ProcessErrorString.ShowErrorMsgWindow();
        }));
      }
    }

    /// <summary>
    /// Applies the same one-dialog rule as ShowErrorMessageWindow, but does every check inside the
    /// dispatcher delegate. It uses the constructor that takes sizeLimited and has no separate
    /// normal text.
    /// </summary>
    public static void ShowContainerErrorMessageWindow(string sTitle, string sBoldText, bool sizeLimited)
    {
      if (Application.Current != null)
        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate) (ThreadStart) (() =>
        {
          if (ProcessErrorString.errorMesWindow == null)
          {
            ProcessErrorString.errorMesWindow = new SigletonWindow(Guid.NewGuid(), sTitle, sBoldText, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), sizeLimited);
            ProcessErrorString.errorMesWindow.SetMsgBoxIcon(MsgBoxWindowType.Error);
            ProcessErrorString.ShowErrorMsgWindow();
          }
          else
          {
            if (NESingleManager.UniqueInstance.FindWindowGuid(ProcessErrorString.errorMesWindow.GuidFlagProperty) || ProcessErrorString.errorMesWindow.IsShowProperty)
              return;
            ProcessErrorString.errorMesWindow = new SigletonWindow(ProcessErrorString.errorMesWindow.GuidFlagProperty, sTitle, sBoldText, PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), sizeLimited);
            ProcessErrorString.ShowErrorMsgWindow();
          }
        }));
    }

    /// <summary>
    /// Must run on the UI thread with errorMesWindow already assigned. The GUID is registered
    /// before the dialog opens, so checks made while it is showing find it. Any exception thrown by
    /// ShowDialog is caught and discarded.
    /// </summary>
    private static void ShowErrorMsgWindow()
    {
      NESingleManager.UniqueInstance.AddWindowGuid(ProcessErrorString.errorMesWindow.GuidFlagProperty);
      ProcessErrorString.errorMesWindow.Owner = Application.Current.MainWindow;
      ProcessErrorString.errorMesWindow.SetMsgBoxIcon(MsgBoxWindowType.Error);
      PhoebeGlobalUtil.AdjustWindowStartUpLocation((Window) ProcessErrorString.errorMesWindow);
      ProcessErrorString.errorMesWindow.Visibility = Visibility.Visible;
      ProcessErrorString.errorMesWindow.IsShowProperty = true;
      ProcessErrorString.errorMesWindow.Activate();
      try
      {
        ProcessErrorString.errorMesWindow.ShowDialog();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Marks every job in the given list as a failed global error, using the direction's error
    /// caption and errorInfo as its tooltip. NumberFailed is then assigned the list's count rather
    /// than incremented; with 5 uncompleted uploads it becomes 5 whatever it was before. The
    /// monitor is flagged completed and MonthFreeSpace is reset to 0.
    /// </summary>
    private static void ProcessAllTranJobUI(ObservableCollection<TranJob> cancelTranJobList, string errorInfo, TranType type)
    {
      if (Application.Current != null)
        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate) (ThreadStart) (() =>
        {
          for (int index = cancelTranJobList.Count - 1; index >= 0; --index)
          {
            cancelTranJobList[index].IsGlobalErrorProperty = true;
            cancelTranJobList[index].IsSuccessProperty = false;
            if (type == TranType.Upload)
              ProcessErrorString.ProcessSingleTranJobUI(cancelTranJobList[index], PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_UploadError"), errorInfo);
            else
              ProcessErrorString.ProcessSingleTranJobUI(cancelTranJobList[index], PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_DownloadError"), errorInfo);
          }
          if (type == TranType.Upload)
          {
            TranJobsManager.UniqueInstanceUp.NumberFailed = cancelTranJobList.Count;
            if (TranJobsMonitor.UniqueInstanceUp != null)
              TranJobsMonitor.UniqueInstanceUp.TranJobIsCompleted = true;
          }
          else
          {
            TranJobsManager.UniqueInstanceDown.NumberFailed = cancelTranJobList.Count;
            if (TranJobsMonitor.UniqueInstanceDown != null)
              TranJobsMonitor.UniqueInstanceDown.TranJobIsCompleted = true;
          }
          NetAlbumSpaceShowDataSource.UniqueInstance.MonthFreeSpace = 0.0;
        }));
    }

    /// <summary>
    /// Sets a job's status text and fail colour on the UI thread. An empty or null tooltip is
    /// replaced with the unknown-error string, so a failed job always shows some reason.
    /// </summary>
    public static void ProcessSingleTranJobUI(TranJob currentJob, string sStatusString, string sErrorToolTip)
    {
      if (Application.Current != null)
        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate) (ThreadStart) (() =>
        {
          currentJob.StatusString = sStatusString;
          currentJob.StatusStringColor = TranJob.ColorBrush_Status_Fail;
          if (!string.IsNullOrEmpty(sErrorToolTip))
            currentJob.ErrorToolTipProperty = sErrorToolTip;
          else
            currentJob.ErrorToolTipProperty = PhoebeGlobalUtil.GetStringByID("SID_PhotoError_UnknowError");
        }));
    }

    /// <summary>
    /// Refreshes the transfer UI through the matching helper. Any type other than Download takes
    /// the upload path.
    /// </summary>
    public static void ProcessCompletedMonitorUI(TranType type)
    {
      if (type == TranType.Download)
        NetAlbumDownloadHelper.UniqueInstance.DownloadProcessUI();
      else
        NetAlbumUploadHelper.UniqueInstance.UploadProcessUI();
    }
  }
}
