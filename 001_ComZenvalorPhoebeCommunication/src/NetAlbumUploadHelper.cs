/*
 * Uploads local photos, basket photos and bound-folder or curated-album contents into net albums,
 * and records each uploaded photo in the local album data. Each entry point builds an
 * OperationTranDataManager under a new Guid and registers it in GlobalTranDataManager; later steps
 * and server callbacks find it again by that Guid. When a new album is needed, CreateAlbum carries
 * the Guid inside NewAlbumArgs, and the album-created callback resumes the upload. A monitor
 * thread fills the transfer list with thumbnail jobs, while the request path either posts each
 * photo directly or, for print uploads, first asks the server in batches which MD5s it already
 * holds. Success callbacks copy the file into the album cache, write the photo into the album XML
 * and refresh the right-hand view.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.IO;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Collections;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.ThreadsManager;
using System.Drawing;


namespace Com.Zenvalor.Phoebe.Communication
{
	/// <summary>
	/// Singleton reached through UniqueInstance. IsStopAllUploadTranJob is a static of
	/// NetAlbumUploadPhotoBaseHelper, so one stop flag is shared by every upload operation this
	/// class starts.
	/// </summary>
	public class NetAlbumUploadHelper : NetAlbumUploadPhotoBaseHelper
	{
		#region 成员变量

		/// <summary>
		/// Photo cap per album. IsUploadPhotoExceedAlbum rejects when existing plus new photos is
		/// above it, so an album holding 990 can take 10 more (1000) but not 11 (1001).
		/// IsFileCountToBigByCreateAlbum applies the same cap to the file count alone.
		/// </summary>
		public const int m_iMaxPhoto = 1000;


		//Md5的数量
		private const int m_iMD5SendCount = 10;
		//Md5允许上传总文件的长度
		private const long m_iMD5FileLength = 15 * 1024 * 1024;

		/// <summary>
		/// Hard per-file limit of 15,728,640 bytes checked in IsUploadFileLengthRight; only a file
		/// strictly larger is refused, so one of exactly this size still uploads.
		/// </summary>
		public const long m_MaxUploadFileLength = 15L * 1024 * 1024;

		/// <summary>
		/// Estimated upload size per format, counted instead of the real file length when a COMMON
		/// upload's image is wider or taller than 750 pixels (see GetUploadFileLength). JPEG counts
		/// 358,400 bytes.
		/// </summary>
		private const long m_lJPGCompressFileLength = 350L * 1024;
		/// <summary>
		/// PNG estimate, 563,200 bytes.
		/// </summary>
		private const long m_lPNGCompressFileLength = 550L * 1024;
		/// <summary>
		/// GIF estimate, 102,400 bytes.
		/// </summary>
		private const long m_lGIFCompressFileLength = 100L * 1024;

		private static object lockMD5Object = new object();

		/// <summary>
		/// Set by CreateAlbum only when a non-null delegate is passed, and never reset, so a later
		/// call with null keeps the earlier one. Both print delegates run only for callbacks tagged
		/// g_sPrintUploadPhoto.
		/// </summary>
		private GlobalDelegateWithPostArgs m_PrintCreateAlbumResponseDelegate = null;
		private GlobalDelegateWithPostArgs m_PrintCreateAlbumErrorDelegate = null;

        /// <summary>
        /// Holds the settings dialog from IsShowUploadPhotoSetWindow until the caller has read its
        /// choices. Callers set it back to null afterwards; a non-null value is shown again instead
        /// of a new dialog being built.
        /// </summary>
        public UploadPhotoSetWindow updatephotoSetWindow;
	
		#endregion

		#region  单实体模式

		/// <summary>
		/// 使用单一实体对象模式构建NetAlbumUpload中的一些操作
		/// </summary>
		/// <seealso cref="UniqueInstance"/>

		private NetAlbumUploadHelper()
		{
		}

		/// <summary>
		/// Volatile so a thread taking the unlocked fast path below sees the instance only after
		/// its constructor has finished.
		/// </summary>
		private static volatile NetAlbumUploadHelper instance = null;
		private static object syncRoot = new object();

		public static NetAlbumUploadHelper UniqueInstance
		{
			get
			{
				// Fast path: once the instance exists, no lock is taken.
				if ( instance == null )
				{
					lock( syncRoot )
					{
						// Second check inside the lock: two threads that both passed the first
						// check would otherwise each build an instance.
						if ( instance == null )
						{
							instance = new NetAlbumUploadHelper();
						}
					}
				}
				return instance;
			}
		}

		#endregion

		#region 菜单上传图片

		/// <summary>
		/// Returns false for a null or empty list, more than 1000 files, a cancelled or already
		/// open dialog, or failed preparation of a new-album upload. True only means the upload or
		/// album creation was dispatched, not that any photo arrived.
		/// </summary>
		public bool UpLoadPhotoToAlbum( string sAlbumName ,string[] fileList )
		{
			if( null == fileList || 0 == fileList.Length )
				return false;

			if( IsFileCountToBigByCreateAlbum( fileList.Length ) )
				return false;

            string sWaterMarkExampleFilePath =string.Empty;

            //获取gif以外第一个水印样图文件
            for(int i=0;i<fileList.Length;i++)
            {
                string extendName = Path.GetExtension( fileList[i] ).ToLower();
                if(extendName!=".gif")
                {
                    sWaterMarkExampleFilePath = fileList[i];
                    break;
                }
            }

            if (IsShowUploadPhotoSetWindow(sAlbumName, sWaterMarkExampleFilePath))
            {

                // Only a text watermark is built, using the dialog's string; without the dialog
                // option the args go on as constructed.
                AddWaterMarkArgs args = new AddWaterMarkArgs();

                if (updatephotoSetWindow.m_IsAddWaterMark)
                {
                    args.m_IsAddWaterMark = true;
                    args.m_WaterMarkParam.WatermarkType = WATERMARKTYPE.WORD;
                    args.m_WaterMarkParam.WordOrPicPath = updatephotoSetWindow.m_sAddWaterMarkStr;
                }

                // New album: the transfer data is prepared and the monitor thread started before
                // the album exists. The operation Guid rides as the "NormalUpload" tag, so
                // AlbumAddResponseCallbackByUploadPhoto can find the same manager and finish the
                // upload once the album ID is known.
                if (updatephotoSetWindow.IsCreateNewAlbumProperty)
                {
                    string sPassword = "";
                    // Only auth type 1 keeps a password; CreateAlbum also blanks it for every
                    // other type.
                    if (1 == updatephotoSetWindow.NewNetAlbumAuthProperty)
                    {
                        sPassword = updatephotoSetWindow.PasswordProperty;
                    }

                    Guid operationGuid = Guid.NewGuid();

                    // Here 0 means COMMON and any other value PRINT, unlike the int overload of
                    // ExecuteUploadPhotosToAlbum, where 2 and above map to ORIGINAL.
                    if (updatephotoSetWindow.UpdateTypeProperty == 0)
                    {
                        if (!InitTranData(operationGuid, fileList, OperationType.None, UploadPhotoType.COMMON, 0, 0, args, false))
                            return false;
                    }
                    else
                    {
                        if (!InitTranData(operationGuid, fileList, OperationType.None, UploadPhotoType.PRINT, 0, 0, args, false))
                            return false;
                    }

                    // Job monitor and manager are set up before the monitor thread starts, the
                    // same order every entry point in this class uses.
                    InitUploadJobMonitor();
                    InitUploadJobManage();


                    // InitTranData registers the manager rather than returning it, so it is looked
                    // up again by the Guid.
                    OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(operationGuid);
                    if (null == opTranDataManager)
                        return false;

                    OtherThreadPrepareMonitor(opTranDataManager );

                    CreateAlbum(updatephotoSetWindow.NewNetAlbumNameProperty, updatephotoSetWindow.NewNetAlbumDescProperty,
                       updatephotoSetWindow.NewNetAlbumAuthProperty, sPassword, "NormalUpload", operationGuid.ToString(), null, null);

                }
                else
                {
                    // Existing album: the overload creates its own operation Guid and runs the
                    // album capacity check against the selected album.
                    if (updatephotoSetWindow.UpdateTypeProperty == 0)
                    {
                        ExecuteUploadPhotosToAlbum(fileList, updatephotoSetWindow.SelectedAlbumIDProperty, OperationType.LocalFileUpdateBySelectAlbum, UploadPhotoType.COMMON, Guid.Empty, args, false);
                    }
                    else
                    {
                        ExecuteUploadPhotosToAlbum(fileList, updatephotoSetWindow.SelectedAlbumIDProperty, OperationType.LocalFileUpdateBySelectAlbum, UploadPhotoType.PRINT, Guid.Empty, args, false);
                    }
                }

                // Cleared so the next upload builds a fresh dialog; otherwise
                // IsShowUploadPhotoSetWindow would show this instance again.
                updatephotoSetWindow = null;

                return true;
            }
            else
                return false;
		}

        public bool IsShowUploadPhotoSetWindow(string sAlbumName,string sWaterMarkExampleFilePath)
        {
            // A new dialog gets a fresh Guid that NESingleManager uses to refuse a second copy
            // while this one is open.
            if(updatephotoSetWindow == null)
            {
                updatephotoSetWindow = new UploadPhotoSetWindow(sAlbumName, AccountInfo.m_sFullusername,sWaterMarkExampleFilePath);
                updatephotoSetWindow.GuidFlagProperty = Guid.NewGuid();
            }

            // Already registered, so the dialog is open: returns false without touching the field.
            if(NESingleManager.UniqueInstance.FindWindowGuid(updatephotoSetWindow.GuidFlagProperty))
                return false;

            NESingleManager.UniqueInstance.AddWindowGuid(updatephotoSetWindow.GuidFlagProperty);

            // Owned by the main window and shown modally, so this must run on the UI thread.
            updatephotoSetWindow.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(updatephotoSetWindow);
            updatephotoSetWindow.ShowWindowAnimation();
            updatephotoSetWindow.Activate();
  
            bool IsOK = false;
            try
            {
                // An exception from ShowDialog, or a null result that makes .Value throw, is
                // swallowed and treated as cancel.
                IsOK = updatephotoSetWindow.ShowDialog().Value;
            }
            catch(Exception)
            {
            }
            // The Guid is unregistered either way. On OK the dialog stays in the field for the
            // caller to read; on cancel it is dropped.
            if(IsOK)
            {
                NESingleManager.UniqueInstance.DeleteWindowGuid(updatephotoSetWindow.GuidFlagProperty);
                return true;
            }
            else
            {
                NESingleManager.UniqueInstance.DeleteWindowGuid(updatephotoSetWindow.GuidFlagProperty);
                updatephotoSetWindow = null;
                return false;
            }
            
        }

		/// <summary>
		/// Sends an add-album request; the answer arrives in AlbumAddResponseCallbackByUploadPhoto
		/// or AlbumAddErrorCallBackByUploadPhoto. sCallBackTag picks the follow-up and shapes tag:
		/// "NormalUpload" and "BasketUpload" pass an operation Guid, while "FolderSynToNet" and
		/// "ChoseSynToNet" pass "boundGuid;opGuid". Any other tag leaves the operation Guid unset.
		/// </summary>
		public void CreateAlbum( string sAlbumName ,string sDescription , int iAuth , string sPassword , string sCallBackTag , string tag , GlobalDelegateWithPostArgs albumAddResponseDelegate ,
			GlobalDelegateWithPostArgs albumAddErrorDelegate  )
		{
			// The request Guid returned to the callbacks as GID.
			Guid GId = Guid.NewGuid();

			if( 1 != iAuth )
				sPassword = "";

			Callback callBack = new Callback();

			callBack.m_sTag = sCallBackTag;
			callBack.AddResponseDelegate (AlbumAddResponseCallbackByUploadPhoto);
			callBack.AddErrorDelegate( AlbumAddErrorCallBackByUploadPhoto );

			if( null != albumAddResponseDelegate )
				m_PrintCreateAlbumResponseDelegate = albumAddResponseDelegate;
			if( null != albumAddErrorDelegate )
				m_PrintCreateAlbumErrorDelegate = albumAddErrorDelegate;

			RequestData requestData = ServerAPILib.EncodeAddAlubum(GId, callBack, sAlbumName, sDescription, (AuthType)iAuth, sPassword, AccountInfo.username, AccountInfo.token);
			// If encoding fails, nothing is sent and neither callback ever runs.
			if( null == requestData )
				return;

			// The album reply is read from memory, not from a response file.
			requestData.ResponseUsingFile = false;

			// These args come back on the response as DataRequestToResponse and are the only link
			// from the reply to the waiting upload.
			NewAlbumArgs argsResult = new NewAlbumArgs(GId, sAlbumName, sDescription, iAuth);

			if (sCallBackTag == "NormalUpload")
			{
				argsResult.m_sOpGuid = tag;
			}
			else if (sCallBackTag == "FolderSynToNet" || sCallBackTag == "ChoseSynToNet")
			{
				string[] separator = new string[1] { ";" };
				// Splits on ';': "F;O" gives temp[0] = "F" (bound folder or curated album) and
				// temp[1] = "O" (operation). A tag without ';' would make temp[1] throw;
				// CreateAlbumToUpload always joins the two parts with ';'.
				string[] temp = tag.Split(separator[0].ToCharArray(), System.StringSplitOptions.None);
				argsResult.m_sOpGuid = temp[1];
				argsResult.m_sFolderGuid = temp[0];
			}
			else if (sCallBackTag == "BasketUpload")
			{
				argsResult.m_sOpGuid = tag;
			}

			requestData.DataRequestToResponse = argsResult;
			ThreadsManager.ThreadsManager.OtherAPI(requestData);
		}


		#endregion

		#region 创建相册返回
		/// <summary>
		/// Album creation failed at transport level: NetAlbumErrorManage reports it, and print
		/// callers are also told through their error delegate.
		/// </summary>
		private void AlbumAddErrorCallBackByUploadPhoto(Guid GID, ErrorCode errCode, RequestData requestData ,string stag )
		{
			NewAlbumArgs argsResult = requestData.DataRequestToResponse as NewAlbumArgs;
			// Without NewAlbumArgs the waiting operation cannot be identified, so only a log line
			// is written.
			if( null == argsResult )
			{
				PhoebeGlobalTrace.WriteMsgLog( "AlbumAddErrorCallBackByUploadPhoto args is not NewAlbumArgs " + errCode.ToString() , true );
				return;
			}

            NetAlbumErrorManage.CreateNewAlbumErrorByTrans(GID, errCode, argsResult, stag);

			if( stag == PhoebeGlobalValue.g_sPrintUploadPhoto )
			{
				if( null != m_PrintCreateAlbumErrorDelegate )
				{
                    m_PrintCreateAlbumErrorDelegate(new DeleagtePrintCreateAlbumErrorArgs(argsResult, errCode));
				}
			}
		}

		/// <summary>
		/// On success the tag routes the new album ID: folder sync, curated-album sync, a normal
		/// upload, a basket upload, or the print caller's delegate. Every success also scrolls the
		/// album view. On a server-side failure the error manager reports it and print callers get
		/// ID 0 with false.
		/// </summary>
		public void AlbumAddResponseCallbackByUploadPhoto(Guid GID, ResponseData responseData, string stag)
		{
			AddAlbumResult result = ServerAPILib.DecodeAddAlbum( responseData );
			
			NewAlbumArgs argsResult = responseData.DataRequestToResponse as NewAlbumArgs;

			if( null == argsResult )
			{
				PhoebeGlobalTrace.WriteMsgLog( "AlbumAddResponseCallbackByUploadPhoto args is not NewAlbumArgs " + result.Status.ToString() , true );
				return;
			}
			if( result.Status == ServerAPIStatus.SUCCESS )
			{
				if( stag == "FolderSynToNet" )
					SynAddPhotoToAlbumByNewAlbum( result.Id , argsResult , GID );
				else if( stag == "ChoseSynToNet" )
					SynAddChosePhotoToAlbumByNewAlbum( result.Id , argsResult );
				else if (stag == "NormalUpload")
				{
					// The album node is added locally before resuming, because the resumed upload
					// reads the album's photo count and, once indexing is done, checks that the
					// album exists locally.
					NetAlbumDataOperations.AddNetAlbumNode(result.Id, argsResult.m_sAlbumName, argsResult.m_sDesc, argsResult.m_Auth, 0, string.Empty, PhoebeGlobalUtil.GetTimeToLong(), PhoebeGlobalUtil.GetTimeToLong(), 1);

					// Parses the operation Guid that UpLoadPhotoToAlbum passed as the tag; the
					// Guid overload then stamps the album on its prepared files and starts
					// sending.
					Guid tag = new Guid(argsResult.m_sOpGuid);
					ExecuteUploadPhotosToAlbum(tag, result.Id, Guid.Empty, OperationType.LocalFileUpdateByNewAlbum);
				}
				else if( stag == "BasketUpload")
				{
                    NetAlbumDataOperations.AddNetAlbumNode(result.Id, argsResult.m_sAlbumName, argsResult.m_sDesc, argsResult.m_Auth, 0, string.Empty, PhoebeGlobalUtil.GetTimeToLong(), PhoebeGlobalUtil.GetTimeToLong(), 1);

                    Guid operationGuid = new Guid(argsResult.m_sOpGuid);
                    // Task data stored by UploadBasketToAlbum under this Guid holds the basket
                    // photos, type and watermark; it is removed whether or not it was found.
                    UploadBasketPhotoData taskData = TaskDataManager.UniqueInstance.FindTaskData(operationGuid) as UploadBasketPhotoData;
                    if( null != taskData )
                    {
                       UploadBasketPhotoToAlbum(taskData.BasketPhotoList, result.Id, taskData.UploadPhotoTypeProperty, taskData.IsFromBasketProperty, taskData.AddWaterMarkProperty);
                    }
                    TaskDataManager.UniqueInstance.RemoveTaskData(operationGuid);

				}
				else if( stag == PhoebeGlobalValue.g_sPrintUploadPhoto )
				{
					if( null != m_PrintCreateAlbumResponseDelegate )
                        m_PrintCreateAlbumResponseDelegate(new DeleagtePrintCreateAlbumResponseArgs(argsResult, result.Id, true));
				}

				// BeginInvoke queues the scroll on the UI thread without blocking this callback
				// thread.
				if (null != Application.Current)
				{
					Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
					{
						if( null != CommunicationAccessPhoebe.m_SetScrollViewByCreateAlbumDelegate )
			                CommunicationAccessPhoebe.m_SetScrollViewByCreateAlbumDelegate();
					});
				}
			}
			else
			{
				NetAlbumErrorManage.CreateNewAlbumErrorByServer(GID, result.Status, argsResult, stag );

				if( stag == PhoebeGlobalValue.g_sPrintUploadPhoto )
				{
					if( null != m_PrintCreateAlbumResponseDelegate )
                        m_PrintCreateAlbumResponseDelegate(new DeleagtePrintCreateAlbumResponseArgs(argsResult, 0, false));
				}
			}
		}
		#endregion


		#region 磁盘空间检查

		/// <summary>
		/// Returns true when upload may proceed: the length fits, or the user accepts the
		/// out-of-space dialog. It returns false when the dialog is declined or no Application
		/// exists. Example: 20 MB against 10 MB free shows the dialog; equal values pass without
		/// one.
		/// </summary>
		public bool IsExceedFreeSpace(double dFileLength, double dFreeSpace)
		{
            bool result = false;
			if (dFileLength > dFreeSpace)
			{
				if (null != Application.Current)
				{
                    Dispatcher dispatcher = Application.Current.Dispatcher;
                    PhoebeGlobalUtil.Invoke_s(dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        OutOfSpaceMsgWin msgWin = new OutOfSpaceMsgWin(dFreeSpace);
                        msgWin.Owner = Application.Current.MainWindow;
                        if (msgWin.ShowDialog() ==  true)
                        {
                            result = true;
                        }
                        else
                            result = false;
                    });

				}
			}
			else
				result = true;

            return result;
		}
		#endregion

		#region 上传前的准备工作

		#region 外部接口实现
		/// <summary>
		/// Maps an int type: 0 COMMON, 1 PRINT, anything else ORIGINAL. Always calls with isBat
		/// false, so the space check runs when the space data is ready.
		/// </summary>
		public void ExecuteUploadPhotosToAlbum(string[] fileList, long albumID, OperationType OpType, int uploadPhotoType, Guid folderGuid, AddWaterMarkArgs args)
		{
			if (uploadPhotoType == 0)
			{
				ExecuteUploadPhotosToAlbum(fileList, albumID, OpType, UploadPhotoType.COMMON, folderGuid, args, false);
			}
			else if (uploadPhotoType == 1)
			{
				ExecuteUploadPhotosToAlbum(fileList, albumID, OpType, UploadPhotoType.PRINT, folderGuid, args, false);
			}
			else
			{
				ExecuteUploadPhotosToAlbum(fileList, albumID, OpType, UploadPhotoType.ORIGINAL, folderGuid, args, false);
			}
		}

		/// <summary>
		/// Order matters: InitTranData registers the manager; the capacity check counts only files
		/// that exist; CheckUploadsPhotosData writes the album and folder into each file before
		/// PrepareUploadRequestData reads them into requests. The monitor thread starts only after
		/// every check passes.
		/// </summary>
		public void ExecuteUploadPhotosToAlbum(string[] fileList, long albumID, OperationType OpType, UploadPhotoType uploadPhotoType, 
            Guid folderGuid, AddWaterMarkArgs args,bool isBat)
		{
			Guid opGuid = Guid.NewGuid();
			if (!InitTranData(opGuid , fileList, OpType, uploadPhotoType ,0,0 , args , isBat) )
				return;

            OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(opGuid);
            if (null == opTranDataManager)
                return;

            if (IsUploadPhotoExceedAlbum(albumID, opTranDataManager.TranDataCount))
                return;

			InitUploadJobMonitor();
			InitUploadJobManage();

			if (!CheckUploadsPhotosData(opGuid, albumID, folderGuid, OpType))
                return;
			
			OtherThreadPrepareMonitor(opTranDataManager );

			PrepareUploadRequestData(opGuid);
		}

        /// <summary>
        /// For an already built manager: no capacity, space or album checks, so its files must
        /// already carry their album IDs.
        /// </summary>
        public void ExecuteUploadPhotosToAlbum(OperationTranDataManager opTranDataManager)
        {
            InitUploadJobMonitor();
            InitUploadJobManage();

            OtherThreadPrepareMonitor(opTranDataManager);

            PrepareUploadRequestData(opTranDataManager.GuidProperty);
        }


		/// <summary>
		/// Resumes an operation prepared before its album was created. The caller has already
		/// started the monitor thread, so it is not started again.
		/// </summary>
		public void ExecuteUploadPhotosToAlbum(Guid opGuid, long albumID, Guid folderGuid, OperationType OpType)
		{
			OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(opGuid);
			if (null == opTranDataManager)
				return;

			if (IsUploadPhotoExceedAlbum(albumID, opTranDataManager.TranDataCount))
				return;
			if (!CheckUploadsPhotosData(opGuid, albumID, folderGuid, OpType))
				return;
			
			PrepareUploadRequestData(opGuid);
		}

		/// <summary>
		/// Print path: builds the manager from the caller's list rather than from InitTranData.
		/// Each early exit reports failure through m_UploadPrintTaskCompletedDelegate with the
		/// operation Guid. Unlike the common path, the space check sums real file lengths.
		/// </summary>
		public void ExecuteUploadPhotosToAlbum(Guid opGuid , List<PrintUploadFileParam> m_PrepareToUploadPhotoList, long albumID, OperationType opType, 
            UploadPhotoType uploadPhotoType, PrintUploadPhotoCallBack PrintUploadFinished)
		{
			if (Guid.Empty == opGuid)
			{
                CommunicationAccessPhoebe.m_UploadPrintTaskCompletedDelegate(new UploadPrintTaskDoneArgs(opGuid.ToString(), false));
				return;
			}

			if (IsUploadPhotoExceedAlbum(albumID, m_PrepareToUploadPhotoList.Count))
			{
                CommunicationAccessPhoebe.m_UploadPrintTaskCompletedDelegate(new UploadPrintTaskDoneArgs(opGuid.ToString(), false));
				return;
			}

			OperationTranDataManager opTranDataManager = new OperationTranDataManager(opGuid, uploadPhotoType);
			opTranDataManager.OperationTypeProperty = opType;

			// Walks backwards, but each file keeps its list index i as PhotoSeqIndexProperty, so
			// the album order follows the caller's list.
			for (int i = m_PrepareToUploadPhotoList.Count - 1; i >= 0; i--)
			{
				if (System.IO.File.Exists(m_PrepareToUploadPhotoList[i].sFilePath))
				{
					FileInfo fileInfo;
					try
					{
						fileInfo = new FileInfo(m_PrepareToUploadPhotoList[i].sFilePath);
                        if (fileInfo != null)
                        {
                            opTranDataManager.UploadFileTotalLengthProperty += fileInfo.Length;
                        }
					}
					catch (Exception)
					{
						// A file whose FileInfo cannot be read is left out of the operation and
						// out of the total length.
						continue;
					}

					Guid tranId = Guid.NewGuid();
					UploadTranDataInfo info = new UploadTranDataInfo(tranId, m_PrepareToUploadPhotoList[i].sFilePath, UploadOperationType.PrintUpload);
                    info.PhotoSeqIndexProperty = i;
                    info.UploadPhotoTypeProperty = uploadPhotoType;
                    info.WidthProperty = m_PrepareToUploadPhotoList[i].iWidth;
                    info.HeightProperty = m_PrepareToUploadPhotoList[i].iHeight;
					info.PrintUploadPhotoCallBackProperty = PrintUploadFinished;
					opTranDataManager.Add(info);
				}
			}

			// IsExeedUploadPhotoLength returns true when the upload may proceed, so false here
			// stops the task.
			if (!IsExeedUploadPhotoLength(opTranDataManager.UploadFileTotalLengthProperty))
			{
                CommunicationAccessPhoebe.m_UploadPrintTaskCompletedDelegate(new UploadPrintTaskDoneArgs(opGuid.ToString(), false));
				return;
			}

			InitUploadJobMonitor();
			InitUploadJobManage();

			// Registered only when at least one file exists; otherwise the caller is told of
			// failure and a warning is shown.
			if (opTranDataManager.TranDataCount > 0)
			{
				GlobalTranDataManager.UniqueInstance.Add(opTranDataManager);
				if (!CheckUploadsPhotosData(opGuid, albumID, Guid.Empty, opType))
					return;

				OtherThreadPrepareMonitor(opTranDataManager);

				PrepareUploadRequestData(opGuid);
			}
			else
			{
                CommunicationAccessPhoebe.m_UploadPrintTaskCompletedDelegate(new UploadPrintTaskDoneArgs(opGuid.ToString(), false));
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
				{
					MsgBoxWindow msgbox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_FileNotExitTip"), PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AllFileNotExit"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
					msgbox.Owner = Application.Current.MainWindow;
					msgbox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
					msgbox.ShowMsgBox(true);
				});
			}
		}

		#endregion

		#region 外部判断
		/// <summary>
		/// Returns true when the upload must stop: it shows a warning and drops the album from
		/// AlbumsSynHelper. Example: 995 photos plus 6 new gives 1001, so true.
		/// </summary>
		public bool IsUploadPhotoExceedAlbum(long albumID, int fileCount)
		{
			long albumPhotoCount = NetAlbumDataOperations.GetAlbumPhotoCount(albumID);
			if (albumPhotoCount + fileCount > m_iMaxPhoto)  //已有照片超过1000
			{
				if (null != Application.Current)
				{
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
					{
						MsgBoxWindow msgbox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoDialog_MaxPhotoHead"), PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoDialog_MaxPhotoInfo"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
						msgbox.Owner = Application.Current.MainWindow;
						msgbox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
						msgbox.ShowMsgBox(true);
					});
				}
				AlbumsSynHelper.Remove(albumID);
				return true;
			}

			return false;
		}
		#endregion

		#region 内部准备工作

		/// <summary>
		/// Runs PrepareUploadMonitorJob on a new thread and registers it with
		/// UploadPhotoThreadManager under the operation Guid. The first argument is true here and
		/// false for the print request thread.
		/// </summary>
		private void OtherThreadPrepareMonitor(OperationTranDataManager opTranDataManager)
		{
			ParameterizedThreadStart printPhotoJob = new ParameterizedThreadStart(PrepareUploadMonitorJob);
			System.Threading.Thread thread = new System.Threading.Thread(printPhotoJob);
			object obj = opTranDataManager;
			thread.Start(obj);

			UploadPhotoThreadManager.AddThread(true, opTranDataManager.GuidProperty, thread);
		}

		//准备显示第一步，上传其他准备工作
		public void PrepareUploadMonitorJob(object opObject)
		{
			// Worker thread. Adds the whole file count to NumberTotal first, then adds one job
			// with a thumbnail per file, and finally corrects the total to the jobs actually
			// added. Example: 5 files where one thumbnail fails gives +5 then +(4 − 5), a net of
			// 4.
			OperationTranDataManager opTranDataManager = (OperationTranDataManager)opObject;
			if (null == opTranDataManager)
				return;

			TranJob currentTranJob = null;
			
			// The stop flag is static, so starting any monitor re-enables posting for all upload
			// operations.
			IsStopAllUploadTranJob = false;

            if (null != Application.Current)
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;
                PhoebeGlobalUtil.Invoke_s(dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
                {
                    TranJobsManager.UniqueInstanceUp.IsAddMonitorJobProperty = true;
                    TranJobsManager.UniqueInstanceUp.NumberTotal += opTranDataManager.TranDataCount;
                    TranJobsManager.UniqueInstanceUp.IsAddMonitorJobProperty = false;
                });
            }

            // The dictionary enumerator throws if the dictionary changes during the walk; that
            // ends the walk early instead of failing the thread.
            Dictionary<Guid , TranDataInfo>.ValueCollection tranDataEnumerator = opTranDataManager.TranDataInfoDicProperty.Values;
            IEnumerator<TranDataInfo> tran = tranDataEnumerator.GetEnumerator();
			bool IsMove = false;
            try
            {
                IsMove = tran.MoveNext();
            }
            catch(Exception)
            {
                return;
            }
			int monitorCount = 0;
            while (IsMove)
            {
				TranDataInfo info = tran.Current;
				if (info is UploadTranDataInfo)
				{
					// Uses the cached thumbnail when one exists, otherwise builds it. A file whose
					// thumbnail cannot be loaded gets no job and is not counted.
					string sCacheFile = PhoebeGlobalThumbNailManager.IsThumbnailCacheFileExists(info.FilePathProperty);
					if (string.IsNullOrEmpty(sCacheFile))
					{
						sCacheFile = PhoebeGlobalThumbNailManager.SaveThumbnailData(info.FilePathProperty, FileManager.s_DecoderHeight, true, true, true);
					}

					System.Windows.Size size;
					BitmapSource bitmapSource = PhoebeGlobalImage.GetThumbnailFromDataFile(sCacheFile, out size);
					if (null != bitmapSource)
					{
						// Frozen so the bitmap made on this thread can be used by the UI thread.
						bitmapSource.Freeze();

						if (null != Application.Current)
						{
							PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
							{
								// After a stop, later files get no job.
								if (!IsStopAllUploadTranJob)
								{
									currentTranJob = new UploadTranJob(info as UploadTranDataInfo);
									if (currentTranJob != null)
									{
										currentTranJob.Thumbnail = bitmapSource;
										TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Add(currentTranJob);
										// A Guid reported by FindLostGuid is shown at 100 and
										// moved straight to the completed list.
										if (FindLostGuid(info.GuidProperty))
										{
											currentTranJob.Progress = 100;
											TranJobsManager.UniqueInstanceUp.MoveTranJob(currentTranJob, true);
											TranJobsManager.UniqueInstanceUp.NumberCompleted++;
										}
										monitorCount++;
										//添加错误信息
										ProcessErrorTranJob(info as UploadTranDataInfo, currentTranJob as UploadTranJob);
									}
								}
							});
						}
					}
				}

                try
                {
                    IsMove = tran.MoveNext();
                }
                catch(Exception)
                {
                    break;
                }
			}

			//改变TNText UI
            if (null != Application.Current)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate() 
				{
                    TranJobsManager.UniqueInstanceUp.IsAddMonitorJobProperty = true;
                    TranJobsManager.UniqueInstanceUp.NumberTotal += monitorCount - opTranDataManager.TranDataCount;
                    TranJobsManager.UniqueInstanceUp.IsAddMonitorJobProperty = false;
				});
			}

			//后续处理：清除错误记录
			UploadTraningErrorHelper.RemoveAll();
			UploadProcessUI();
		}

		/// <summary>
		/// Checks in order: oversize flag, then errors recorded in UploadTraningErrorHelper
		/// (format, retry, upload error), then the local file's existence and extension. The first
		/// failing check sets the job's error and returns. Retry does not return, so a retried file
		/// still gets the file checks.
		/// </summary>
		private void ProcessErrorTranJob(UploadTranDataInfo info, UploadTranJob currentTranJob)
		{
			if (info.IsBigFileLengthProperty)
			{
				SetCurrentTranJobErrorInfo(currentTranJob, "SID_UploadPhotoError_Caption_SizeTooLarge", "SID_UploadPhotoError_SizeTooLarge");
				return;
			}
			else
			{
				//特殊处理
				if (UploadTraningErrorHelper.UploadTraingErrorDic.Count > 0)
				{
					IsUploadTraningErrorEnum value = UploadTraningErrorHelper.Find(currentTranJob.GuidProperty);

					if (value == IsUploadTraningErrorEnum.FileForamt)
					{
						SetCurrentTranJobErrorInfo(currentTranJob, "SID_UploadPhotoError_Caption_FormatError", "SID_UploadPhotoError_FormatError");
						return;
					}
					else if (value == IsUploadTraningErrorEnum.Retry)
					{
						currentTranJob.Progress = 1;
						currentTranJob.StatusString = PhoebeGlobalUtil.GetStringByID("SID_PhotoError_ReTry");
						currentTranJob.StatusStringColor = TranJob.ColorBrush_Status_Traning;

						// With more than three pending jobs, the job just added at the end is
						// moved to index 0, so a retried job appears first.
						if (TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Count > 3)
						{
							lock( TranJobsManager.UnCompletedTranJob )
							{
								TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Move(TranJobsManager.UniqueInstanceUp.TranJobs_UnCompleted.Count - 1, 0);
							}
						}
					}
					else if (value == IsUploadTraningErrorEnum.UploadError)
					{
						SetCurrentTranJobErrorInfo(currentTranJob, "SID_UploadPhotoError_Caption_NoramlError", "SID_UploadPhotoError_Caption_NoramlError");
						return;
					}
				}
			}

			//文件夹检查
			FileInfo fi;
			try
			{
				// A missing file, or any exception while reading it, is shown as file-not-found.
				if (!File.Exists(currentTranJob.FilePathProperty))
				{
					SetCurrentTranJobErrorInfo(currentTranJob, "SID_PhotoError_Caption_FileNotExist", "SID_PrintTransError_LocalFileNotFound");
					return;
				}

				fi = new FileInfo(currentTranJob.FilePathProperty);
				if (!PhoebeGlobalUtil.UploadFileExtensionName(fi.Extension))
				{
					SetCurrentTranJobErrorInfo(currentTranJob, "SID_UploadPhotoError_Caption_FormatError", "SID_UploadPhotoError_FormatError");
					return;
				}
			}
			catch (Exception)
			{
				SetCurrentTranJobErrorInfo(currentTranJob, "SID_PhotoError_Caption_FileNotExist", "SID_PrintTransError_LocalFileNotFound");
			}
		}

        /*
        * 功能：初始化需要上传的照片数组，用于后续的上传工作
        * 参数：fileList 上传照片的绝对路径
        * 参数：addWaterMarkArgs 给上传的图片添加水印的设置
        */
        public bool InitTranData(Guid opGuid , string[] fileList, OperationType opType, UploadPhotoType uploadPhotoType, int width , int height , AddWaterMarkArgs addWaterMarkArgs,bool IsBat)
        {
            // Files are walked backwards; missing ones are counted and skipped, and each kept file
            // has its estimated size added and keeps its list index. It returns false only when no
            // file exists, which also covers an empty list (0 missing equals length 0). Otherwise
            // the manager is registered, after a space check when one applies.
            OperationTranDataManager parent = new OperationTranDataManager(opGuid, uploadPhotoType);
            parent.OperationTypeProperty = opType;

            int iNotFileCount = 0;

            for (int i = fileList.Length - 1; i >= 0; i--)
            {
                if (!File.Exists(fileList[i]))
                {
                    iNotFileCount++;
                    continue;
                }

                GetUploadFileLengthByFormat(fileList[i], parent, uploadPhotoType);

                Guid tranId = Guid.NewGuid();
                UploadTranDataInfo info = new UploadTranDataInfo(tranId, fileList[i], UploadOperationType.NormalUpload);
                info.PhotoSeqIndexProperty = i;
                info.UploadPhotoTypeProperty = uploadPhotoType;
                info.WidthProperty = width;
                info.HeightProperty = height;
                info.m_AddWaterMarkParam = addWaterMarkArgs;
                parent.Add(info);
            }

            if (iNotFileCount == fileList.Length)
            {
                if (null != Application.Current)
                {
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
                    {
                        MsgBoxWindow msgbox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_FileNotExitTip"), PhoebeGlobalUtil.GetStringByID("SID_UploadPhoto_AllFileNotExit"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                        msgbox.Owner = Application.Current.MainWindow;
                        msgbox.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                        msgbox.ShowMsgBox(true);
                    });
                }
                return false;
            }

            // The space check runs only for non-batch uploads and only once the space data is
            // ready; otherwise the manager is registered unchecked.
            if (!IsBat)
            {
                if (NetAlbumSpaceShowDataSource.UniqueInstance.IsReady)
                {
                    if (!IsExeedUploadPhotoLength(parent.UploadFileTotalLengthProperty))
                        return false;

                    GlobalTranDataManager.UniqueInstance.Add(parent);
                    return true;
                }
                else
                {
                    GlobalTranDataManager.UniqueInstance.Add(parent);
                    return true;
                }
            }

            GlobalTranDataManager.UniqueInstance.Add(parent);
            return true;
        }

        /// <summary>
        /// Only .jpg, .jpeg, .jpe, .jfif, .gif and .png add to the operation's total; other
        /// extensions and any exception add nothing.
        /// </summary>
        private void GetUploadFileLengthByFormat(string filePath, OperationTranDataManager opTranDataManager, UploadPhotoType uploadPhotoType)
        {
            try
            {
                FileInfo fInfo = new FileInfo(filePath);
                string extendName = fInfo.Extension;
                if (extendName.ToLower() == ".jpg" || extendName.ToLower() == ".jpeg" || extendName.ToLower() == ".jpe" || extendName.ToLower() == ".jfif")
                {
                    GetUploadFileLength(fInfo, filePath, uploadPhotoType, opTranDataManager, m_lJPGCompressFileLength);
                }
                else if (extendName.ToLower() == ".gif")
                {
                    GetUploadFileLength(fInfo, filePath, uploadPhotoType, opTranDataManager, m_lGIFCompressFileLength);
                }
                else if (extendName.ToLower() == ".png")
                {
                    GetUploadFileLength(fInfo, filePath, uploadPhotoType, opTranDataManager, m_lPNGCompressFileLength);
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// COMMON uploads over 750 pixels on either side count the format estimate; smaller images
        /// and all other upload types count the real length. Example: a 4000×3000 JPEG of 6 MB
        /// counts 358,400 bytes; a 600×400 PNG of 200 KB counts 200 KB.
        /// </summary>
        private void GetUploadFileLength(FileInfo file, string filePath, UploadPhotoType uploadPhotoType, OperationTranDataManager opTranDataManager, long lCompressFileLength)
        {
            if (null != file)
            {
                if (uploadPhotoType == UploadPhotoType.COMMON)
                {
                    System.Drawing.Size imgSize = CommunicationUtil.GetSize(filePath);
                    if (imgSize.Width > 750 || imgSize.Height > 750)
                    {
                        opTranDataManager.UploadFileTotalLengthProperty += lCompressFileLength;
                    }
                    else
                    {
                        opTranDataManager.UploadFileTotalLengthProperty += file.Length;
                    }
                }
                else
                {
                    opTranDataManager.UploadFileTotalLengthProperty += file.Length;
                }
            }
        }

        /// <summary>
        /// Returns true when the upload may proceed. With monthly space above zero the decision
        /// goes to IsExceedFreeSpace; with none left an error window is shown and false returned.
        /// </summary>
        public bool IsExeedUploadPhotoLength(double dFileLength)
        {
            if (NetAlbumSpaceShowDataSource.UniqueInstance.GetMonthFreeSpace() > 0)
            {
                if (!IsExceedFreeSpace(dFileLength, NetAlbumSpaceShowDataSource.UniqueInstance.GetMonthFreeSpace()))
                    return false;

                return true;
            }
            else
            {
                ProcessErrorString.ShowContainerErrorMessageWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), true);
                return false;
            }
        }

        /// <summary>
        /// The album's existence is checked only once the album index has finished loading, which
        /// is read on the UI thread. It then sets the operation type, writes the album and folder
        /// into every file, and points the upload window at the album.
        /// </summary>
        public bool CheckUploadsPhotosData(Guid opGuid , long albumID, Guid folderGuid, OperationType opType)
		{ 
			bool IsIndexCompleted = false;
			if (null != Application.Current)
			{
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
				{
					IsIndexCompleted = FileManager.UniqueInstance.NetAlbumDataSource.IsIndexCompleted;
				});
			}

			if (IsIndexCompleted && !IsAlbumExist(albumID, true))
				return false;

			OperationTranDataManager opManager = GlobalTranDataManager.UniqueInstance.Find(opGuid);
			if (null == opManager)
				return false;

			opManager.OperationTypeProperty = opType;

            opManager.SetUploadTranDataInfo(albumID, folderGuid);

            SuperficialWindowController.UniqueInstance.m_UploadArgs = new UploadSuperficailWindowEventArgs(albumID);

			return true;
		}

		#endregion

		#region 上传工作

        /*
        * 功能：开始上传工作
        * 参数：operationGuid 上传操作的Guid
        */
        public void PrepareUploadRequestData(Guid operationGuid)
        {
            // PRINT operations go to a worker thread that checks MD5s first. Every other type
            // posts each well-formed file at once on the calling thread, as a full send with no
            // MD5.
            OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(operationGuid);
            if (null == opTranDataManager)
                return;

            if (opTranDataManager.UploadPhotoTypeProperty == UploadPhotoType.PRINT)
            {
                OtherThreadPostRequest(opTranDataManager);
            }
            else
            {
                Dictionary<Guid , TranDataInfo>.ValueCollection tranDataEnumerator = opTranDataManager.TranDataInfoDicProperty.Values;
                IEnumerator<TranDataInfo> tran = tranDataEnumerator.GetEnumerator();
				bool IsMove = false;
                try
                {
                    IsMove = tran.MoveNext();
                }
                catch(Exception)
                {
                    return;
                }

                while(IsMove)
                {
					TranDataInfo info = tran.Current;
					if (info is UploadTranDataInfo)
					{
						if (IsUploadFileFarmatRight(info as UploadTranDataInfo))
						{
							(info as UploadTranDataInfo).AddRecoverTranJob();
							PostSingleUploadPhotoRequest(info as UploadTranDataInfo, string.Empty, true ,false);
						}
					}
                    try
                    {
                        IsMove = tran.MoveNext();
                    }
                    catch(Exception)
                    {
                        break;
                    }
                }
			}
		}

		/// <summary>
		/// Runs PrepareUploadOrginPhotoRequest on its own thread, registered under the operation
		/// Guid.
		/// </summary>
		private void OtherThreadPostRequest(OperationTranDataManager opTranDataManager)
		{
			ParameterizedThreadStart printPhotoJob = new ParameterizedThreadStart(PrepareUploadOrginPhotoRequest);
			System.Threading.Thread thread = new System.Threading.Thread(printPhotoJob);
			object obj = opTranDataManager;
		    thread.Start(obj);

			UploadPhotoThreadManager.AddThread(false, opTranDataManager.GuidProperty, thread);
		}

		private void PrepareUploadOrginPhotoRequest(object opObject)
		{	
			// Skips non-upload entries, bad formats, and missing or oversized files, then adds
			// each remaining file's MD5 to the current batch. A batch is sent at 10 entries or 15
			// MB; the leftover is sent after the loop. Example: 23 small files go out as batches
			// of 10, 10 and 3.
			OperationTranDataManager opTranDataManager = (OperationTranDataManager)opObject;
			if (null == opTranDataManager)
				return;

            Dictionary<Guid , TranDataInfo>.ValueCollection tranDataEnumerator = opTranDataManager.TranDataInfoDicProperty.Values;
            IEnumerator<TranDataInfo> tran = tranDataEnumerator.GetEnumerator();

			UploadTranDataInfo info;
			bool IsMove = false;
            try
            {
                IsMove = tran.MoveNext();
            }
            catch(Exception)
            {
                return;
            }

            Guid md5ManagerGuid = Guid.NewGuid();
			BatMD5Manager md5Manager = new BatMD5Manager(md5ManagerGuid);
            int Recount = 0;
			long lMD5FileAllLength = 0;
			while (IsMove)
			{
				info = tran.Current as UploadTranDataInfo;
				if (null == info)
				{
					try
					{
						IsMove = tran.MoveNext();
					}
					catch (Exception)
					{
						break;
					}
					continue;
				}

				if (!IsUploadFileFarmatRight(info))
				{
					try
					{
						IsMove = tran.MoveNext();
					}
					catch (Exception)
					{
						break;
					}
					continue;
				}

				long FileLength = 0;

				// On failure this also flags an oversized file or reports a missing one;
				// FileLength then counts toward the batch limit.
				if (!IsUploadFileLengthRight(info.FilePathProperty, info , out FileLength))
				{
					try
					{
						IsMove = tran.MoveNext();
					}
					catch (Exception)
					{
						break;
					}
					continue;
				}

				info.AddRecoverTranJob();

				lMD5FileAllLength += FileLength;
				string sMD5 = PhoebeGlobalUtil.GetPhotoMd5(info.FilePathProperty);

				MD5Object md5Object = new MD5Object(info.GuidProperty, sMD5);
				md5Manager.Add(md5Object);
				Recount++;

                if (Recount == m_iMD5SendCount || lMD5FileAllLength >= m_iMD5FileLength)
				{
					// Registered with the operation before posting, because CheckMD5Response and
					// CheckMD5Error find the batch by its Guid.
					opTranDataManager.AddBatMD5Manager(md5Manager);

					BatPostMD5RequestData(opTranDataManager.GuidProperty, md5Manager);

					// A fresh batch with its own Guid, so each request's callback maps to exactly
					// one batch.
					md5Manager = new BatMD5Manager(Guid.NewGuid());

					Recount = 0;
					lMD5FileAllLength = 0;
				}

				try
				{
					IsMove = tran.MoveNext();
				}
				catch (Exception)
				{
					break;
				}
				continue;
			}

			if (md5Manager.BatMD5Count > 0)
			{
				opTranDataManager.AddBatMD5Manager(md5Manager);
				BatPostMD5RequestData(opTranDataManager.GuidProperty, md5Manager);
			}
		}

		/// <summary>
		/// length is set before the size test, so it holds the real size even when false is
		/// returned for a large file. A missing or unreadable file is passed to
		/// ProcessFileNotFound. An oversized file is flagged on the info, and its pending job, if
		/// any, gets the size error on the UI thread.
		/// </summary>
		public bool IsUploadFileLengthRight(string sFilePath , UploadTranDataInfo info , out long length)
		{
			length = 0;
			if (!File.Exists(sFilePath))
			{
				ProcessFileNotFound(info.GuidProperty);
				return false;
			}

			FileInfo fi = null;
			try
			{
				fi = new FileInfo(sFilePath);
			}
			catch (Exception)
			{
				ProcessFileNotFound(info.GuidProperty);
				return false;
			}

			if (null == fi)
			{
				ProcessFileNotFound(info.GuidProperty);
				return false;
			}

			length = fi.Length;

			//确实是超过15M了
			if (fi.Length > m_MaxUploadFileLength)
			{
				info.IsBigFileLengthProperty = true;
				UploadTranJob tranJob = TranJobsManager.UniqueInstanceUp.GetTranJobByGuidInUnCompleted(info.GuidProperty) as UploadTranJob;
				if ((null != tranJob) && (null != Application.Current))
				{
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
					{
						SetCurrentTranJobErrorInfo(tranJob, "SID_UploadPhotoError_Caption_SizeTooLarge", "SID_UploadPhotoError_SizeTooLarge");
						UploadProcessUI();
					});
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// The request is sent under the batch Guid, so the callbacks' GID is that Guid;
		/// CheckMD5Args also carries the operation Guid. MD5s are listed in reverse batch order,
		/// and an empty batch sends nothing.
		/// </summary>
		private void BatPostMD5RequestData(Guid operationGuid, BatMD5Manager batMD5Manager)
		{
			OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(operationGuid);
			if (null == opTranDataManager)
				return;

			Callback checkMD5Callback = new Callback();
			checkMD5Callback.AddErrorDelegate(CheckMD5Error);
			checkMD5Callback.AddResponseDelegate(CheckMD5Response);

			List<string> arrMD5 = new List<string>();
			for (int i = batMD5Manager.m_BatMD5ObjectList.Count - 1; i >= 0; i--)
			{
				arrMD5.Add(batMD5Manager.m_BatMD5ObjectList[i].TranDataMD5);
			}

			if (arrMD5.Count == 0)
				return;

			RequestData rData = ServerAPILib.EncodeCheckMd5Exsit(batMD5Manager.BatMD5ManagerGuid, checkMD5Callback, arrMD5);
			rData.DataRequestToResponse = new CheckMD5Args(batMD5Manager.BatMD5ManagerGuid, operationGuid);
			rData.TransportType = TransType.UPLOAD_BAT_MD5_SEND;

			if (null != rData)
			{
				ThreadsManager.ThreadsManager.Post(rData);
			}
		}

		//批量MD5请求错误回调函数
		private void CheckMD5Error(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
		{
			// A failed MD5 check is handled as if the server held none of the batch, so every file
			// is sent in full.
			CheckMD5Args args = requestData.DataRequestToResponse as CheckMD5Args;
			if (null == args)
			{
				PhoebeGlobalTrace.WriteMsgLog("CheckMD5Error args is not CheckMD5Args " + errCode.ToString(), true);
				return;
			}

			ProcessAllMD5NotExistInServer(GID, args.m_OpGuid);
		}

		/// <summary>
		/// Posts every file of the batch with IsSendOrgin true and its MD5.
		/// </summary>
		private void ProcessAllMD5NotExistInServer(Guid GID, Guid opGuid)
		{
			OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(opGuid);
			if (null == opTranDataManager)
				return;

			BatMD5Manager md5Manager = opTranDataManager.FindBatMD5Manager(GID);
			if (null == md5Manager)
				return;

			UploadTranDataInfo uploadInfo = null;
			for (int i = md5Manager.m_BatMD5ObjectList.Count - 1; i >= 0; i--)
			{
				uploadInfo = opTranDataManager.Find(md5Manager.m_BatMD5ObjectList[i].TranDataGuid) as UploadTranDataInfo;
				if (uploadInfo != null)
				{
					PostSingleUploadPhotoRequest(uploadInfo, md5Manager.m_BatMD5ObjectList[i].TranDataMD5, true , false);
				}
			}
		}

		/// <summary>
		/// A null or empty MD5 list means the server holds none of them, so all are sent in full.
		/// Otherwise each file whose MD5 the server returned is posted with IsSendOrgin false and
		/// the rest with true; files that share an MD5 each match on their own.
		/// </summary>
		private void CheckMD5Response(Guid GID, ResponseData responseData, string stag)
		{
			CheckMD5Args args = responseData.DataRequestToResponse as CheckMD5Args;
			if (null == args)
			{
				PhoebeGlobalTrace.WriteMsgLog("CheckMD5Response args is not CheckMD5Args " , true);
				return;
			}

			OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(args.m_OpGuid);
			if (null == opTranDataManager)
				return;

			BatMD5Manager md5Manager = opTranDataManager.FindBatMD5Manager(GID);
			if (null == md5Manager)
				return;

			List<string> md5s = ServerAPILib.DecodeMd5List(responseData);
			if (null == md5s)
			{
				ProcessAllMD5NotExistInServer(GID, args.m_OpGuid);
				return;
			}

			if (md5s.Count == 0)
			{
				ProcessAllMD5NotExistInServer(GID, args.m_OpGuid);
				return;
			}

			UploadTranDataInfo uploadInfo = null;
			for (int i = md5Manager.m_BatMD5ObjectList.Count - 1; i >= 0; i--)
			{
				uploadInfo = opTranDataManager.Find(md5Manager.m_BatMD5ObjectList[i].TranDataGuid) as UploadTranDataInfo;
				if (uploadInfo != null)
				{
					if (md5s.Contains(md5Manager.m_BatMD5ObjectList[i].TranDataMD5))
					{
						PostSingleUploadPhotoRequest(uploadInfo, md5Manager.m_BatMD5ObjectList[i].TranDataMD5, false, false);
					}
					else
					{
						PostSingleUploadPhotoRequest(uploadInfo, md5Manager.m_BatMD5ObjectList[i].TranDataMD5, true, false);
					}
				}
			}		
		}

		//单张照片发送
		public void PostSingleUploadPhotoRequest(UploadTranDataInfo info, string sMD5 , bool IsSendOrgin  , bool IsRry)
		{
			Callback postPhotoCallback;
			RequestData requestData;
			
            // Once the stop flag is set, no further photo is posted.
            if (NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob)
             return;

            postPhotoCallback = null;
            requestData = null;
            if (null == postPhotoCallback)
            {
                postPhotoCallback = new Callback();
                postPhotoCallback.AddErrorDelegate (PhotoAddErrCallback);
                postPhotoCallback.AddResponseDelegate (PhotoAddResponseCallback);
                postPhotoCallback.AddSendDelegate(AddPhotoProcessMonitor);
            }

			// A new callback per request; the error, response and send delegates are always
			// attached.
			requestData = new RequestData(info.GuidProperty, info.FilePathProperty, postPhotoCallback);
			// A retry always sends the original; otherwise IsSendOrgin decides.
			if (IsRry)
				requestData.SendOf = true;
			else
				requestData.SendOf = IsSendOrgin;

			// The print tag later makes AddPhotoProcess use the print progress update.
			if (info.UploadOperationTypeProperty == UploadOperationType.PrintUpload)
			{
				postPhotoCallback.m_sTag = PhoebeGlobalValue.g_sPrintUploadPhoto;
			}

			requestData.aid = info.AlbumIDProperty;

			requestData.ResponseUsingFile = false;
			requestData.username = AccountInfo.username;
			requestData.token = AccountInfo.token;
			requestData.OfMd5 = sMD5;
			// Without its operation the request is dropped, since the operation type for the
			// callbacks comes from it.
			OperationTranDataManager tranDataManager = GlobalTranDataManager.UniqueInstance.Find(info.OperationGuidProperty);
			if (null == tranDataManager)
				return;

			requestData.DataRequestToResponse = new UploadPhotoArgs(info.GuidProperty, tranDataManager.OperationTypeProperty,
				info.AlbumIDProperty, 0, info.FilePathProperty, info.FolderGuidProperty.ToString(), info.PhotoSeqIndexProperty);

			// A watermark clears the MD5 and forces a full send, overriding the MD5 check result.
			if ((null != info.m_AddWaterMarkParam) && info.m_AddWaterMarkParam.m_IsAddWaterMark)
			{
				requestData.waterMarkParam = info.m_AddWaterMarkParam.m_WaterMarkParam;
				requestData.OfMd5 = string.Empty;
				requestData.SendOf = true;
			}

			// Sent by upload type; ORIGINAL also passes width and height, and any other type sends
			// nothing.
			if (info.UploadPhotoTypeProperty == UploadPhotoType.PRINT)
			{
				ThreadsManager.ThreadsManager.PrintCommonUpload(requestData);
			}
			else if (info.UploadPhotoTypeProperty == UploadPhotoType.ORIGINAL)
			{
				requestData.Width = info.WidthProperty;
				requestData.Height = info.HeightProperty;
				ThreadsManager.ThreadsManager.QuickPrintUpload(requestData);
			}
			else if (info.UploadPhotoTypeProperty == UploadPhotoType.COMMON)
			{
				ThreadsManager.ThreadsManager.QuickCommonUpload(requestData);
			}
		}

		//照片成功后的回调函数
		public void PhotoAddResponseCallback(Guid GID, ResponseData responseData, string stag)
		{
			// Success goes to AddPhotoProcess; a server failure goes to ProcessTranCompletedError
			// with the status.
			UploadPhotosResult result = ServerAPILib.DecodeUploadPhoto(responseData);
			UploadPhotoArgs uploadPhotoArg = responseData.DataRequestToResponse as UploadPhotoArgs;
			if (null == uploadPhotoArg)
			{
				PhoebeGlobalTrace.WriteMsgLog("PhotoAddResponseCallback args is not UploadPhotoArgs " + result.Status.ToString(), true);
				return;
			}

			if (ServerAPIStatus.SUCCESS == result.Status)
			{
				AddPhotoProcess(GID, responseData , result , uploadPhotoArg , stag);
				return;
			}
			else
			{
				m_UploadErrorProcess.ProcessTranCompletedError(GID, uploadPhotoArg, result.Status );
			}
		}

		/// <summary>
		/// Progress is updated first, then the album data and the summary UI. The album's sync
		/// state is maintained once completed plus failed equals the total, e.g. 8 + 2 of 10, which
		/// fires on the last file.
		/// </summary>
		private void AddPhotoProcess(Guid photoGuid, ResponseData responseData, UploadPhotosResult photoUpdateResult , UploadPhotoArgs args ,string sTag)
		{
			//上传成功的进度条调整
			if (sTag == PhoebeGlobalValue.g_sPrintUploadPhoto)
			{
				PrintUploadProcessTranJobUI(photoGuid , photoUpdateResult , args);
			}
			else
			{
				UploadProcessTranJobUI(photoGuid, photoUpdateResult.Id , args.m_albumID);
			}

			UpdatePhotoSuccess(photoGuid , responseData, photoUpdateResult , args);

			UploadProcessUI();

			if (TranJobsManager.UniqueInstanceUp.NumberCompleted + TranJobsManager.UniqueInstanceUp.NumberFailed == TranJobsManager.UniqueInstanceUp.NumberTotal)
			{
				NetAlbumDataOperations.MaintainNetAlbumSynState(args.m_albumID);
			}

		}

		private void UpdatePhotoSuccess(Guid photoGuid , ResponseData responseData, UploadPhotosResult photoUpdateResult, UploadPhotoArgs args)
		{
			// An empty cache path falls back to the original file, so the album data always gets
			// some local path.
			string mfCachePath = GetMFCachePath(photoGuid, args.m_sUploadFilePath , args.m_albumID);
			if (string.IsNullOrEmpty(mfCachePath))
			{
				mfCachePath = args.m_sUploadFilePath;
			}

			// Only the listed operation types update local album data; any other type stops after
			// the cache copy. Sync types also save the sync XML.
			switch (args.m_OperationType)
			{
				case OperationType.LocalFileUpdateByNewAlbum:
					LocalFileUpdateByNewAlbumProcess(args, photoUpdateResult , mfCachePath);
					break;
				case OperationType.LocalFileUpdateBySelectAlbum:
					LocalFileUpdateBySelectAlbumProcess(args, photoUpdateResult, mfCachePath);
					break;
				case OperationType.AddLocalFileSynToNetAlbum:
					AddLocalFileSynToNetAlbumProcess(args, photoUpdateResult, mfCachePath);
					//XML存储
					SaveSynXMLByCount(TranType.Upload);
					break;
				case OperationType.SynNotBindLocalByNewAlbum:
					SynNotBindLocalByNewAlbumProcess(args, photoUpdateResult , mfCachePath);
					//XML存储
					SaveSynXMLByCount(TranType.Upload);
					break;
				case OperationType.RightDragFromOutAddFile:
					RightDragFromOutAddFileProcess(args, photoUpdateResult , mfCachePath);
					break;
				case OperationType.PrintPhoto:
					PrintPhotoUploadProcess(args, photoUpdateResult, mfCachePath);
					break;
                case OperationType.BasketUploadPhoto:
                    BasketUploadPhotoProcess(args, photoUpdateResult, mfCachePath);
                    break;
				case OperationType.DELETEPHOTOFORSYNCHRONIZATIONCHOSE:
				case OperationType.MODIFYPHOTOFORSYNCHRONIZATIONFROMCHOSE:
				case OperationType.NEWPHOTOFORSYNCHRONIZATIONFROMCHOSE:
					//选集同步：照片ID写回选集的文件节点（m_sTag为选集Guid）
					AddPhotoXMLElement(args.m_albumID, photoUpdateResult.Id, SyncStatesEnum.SYN_FILE_LOCAL, Path.GetFileNameWithoutExtension(args.m_sUploadFilePath)
						, photoUpdateResult.Ourl, photoUpdateResult.Murl, photoUpdateResult.Surl, photoUpdateResult.Turl, args.m_sUploadFilePath, mfCachePath
						, string.Empty, photoUpdateResult.Ow, photoUpdateResult.Oh, photoUpdateResult.SquareUrl);
					// m_sTag holds the curated album's Guid for these operations.
					ChoseAlbumDataOperations.ModifyChoseFileSynInfo(args.m_sTag, args.m_sUploadFilePath, photoUpdateResult.Id, SyncStatesEnum.SYN_FILE_LOCAL, true);
					NetAlbumDataOperations.ModifyAlbumPhotoCount(args.m_albumID);
					UpdatePhotoToRight(args.m_albumID, mfCachePath, 1, photoUpdateResult.Id, args.m_iPhotoSeqIndex);
					SaveSynXMLByCount(TranType.Upload);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Copies the uploaded file into the user cache folder under the album's name and returns
		/// the new path, or empty on any failure. A temp file named after gid with sMFString is
		/// used in place of the original when it exists. Name clashes get a counter: if "a.jpg"
		/// exists it tries "a_1.jpg", then "a_2.jpg".
		/// </summary>
		public string GetMFCachePath(Guid gid, string orginPath , long albumID)
		{
			string tempFilePath = PhoebeGlobalUtil.GetAppDataPath() + @"\temp\" + gid + PhoebeGlobalValue.sMFString;
			// ".jpg" stays only if reading the extension throws.
			string extentionName = ".jpg";
			try
			{
				extentionName = Path.GetExtension(orginPath);
			}
			catch (Exception)
			{
				PhoebeGlobalTrace.WriteMsgLog("Get FileExtensionName Failed" + orginPath, true);
			}

			string cachePath = CommunicationUtil.GetUserCacheFolder();

			string sAlbumName = NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_NameAttribute);
			sAlbumName = PhoebeGlobalUtil.ReplaceValidCharacter(sAlbumName);

			cachePath = cachePath + sAlbumName + @"\";
			// Too long a folder path keeps its first MaxFolderPathLength − 1 characters plus a
			// trailing backslash.
			if (PhoebeGlobalUtil.IsExceedMaxFolderPathLength(cachePath))
			{
				cachePath = cachePath.Substring(0, PhoebeGlobalUtil.MaxFolderPathLength - 1) + @"\";
			}
			if (!Directory.Exists(cachePath))
			{
				try
				{
					Directory.CreateDirectory(cachePath);
				}
				catch (Exception)
				{
					PhoebeGlobalTrace.WriteMsgLog("Create Caches FolderError", true);
					return string.Empty;
				}
			}

			int i = 1;
			string fileName = string.Empty;
			try
			{
				fileName = Path.GetFileNameWithoutExtension(orginPath);
			}
			catch (Exception)
			{
				PhoebeGlobalTrace.WriteMsgLog("Get FileName Failed" + orginPath, true);
				return string.Empty;
			}

			string cacheFilePath = cachePath + fileName + extentionName;
			while (File.Exists(cacheFilePath))
			{
				cacheFilePath = cachePath + fileName + "_" + i.ToString() + extentionName;
				i++;
			}

			//特殊情况
			//临时目录中存在原图
			if (File.Exists(tempFilePath))
			{
				//COPY到Cache中
				try
				{
					File.Copy(tempFilePath, cacheFilePath);
				}
				catch (Exception)
				{
					PhoebeGlobalTrace.WriteMsgLog("Copy file to Caches failed Exist MF", true);
					return string.Empty;
				}

				return cacheFilePath;
			}

			//正常情况
			try
			{
				File.Copy(orginPath, cacheFilePath);
			}
			catch (Exception)
			{
				PhoebeGlobalTrace.WriteMsgLog("Copy file to Caches failed from Orgin", true);
				return string.Empty;
			}

			return cacheFilePath;
		}


        /// <summary>
        /// Used for the two local-file, print and basket operation types: the photo is stored as
        /// not synced, the album's count and last upload time are updated, and the view gets it
        /// with syn value 2.
        /// </summary>
        private void NormalUploadPhotoProcess(UploadPhotoArgs args, UploadPhotosResult photoUpdateResult, string sMFCache)
        {
            AddPhotoXMLElement(args.m_albumID
                , photoUpdateResult.Id
                , SyncStatesEnum.UNSYN_FILE_LOCAL
                , Path.GetFileNameWithoutExtension(args.m_sUploadFilePath)
                , photoUpdateResult.Ourl
                , photoUpdateResult.Murl
                , photoUpdateResult.Surl
                , photoUpdateResult.Turl
                , args.m_sUploadFilePath
                , sMFCache
                , string.Empty
                , photoUpdateResult.Ow
                , photoUpdateResult.Oh
                , photoUpdateResult.SquareUrl
                );

            NetAlbumDataOperations.ModifyAlbumPhotoCount(args.m_albumID);

            ProcessSortAlbum(args.m_albumID);

            UpdatePhotoToRight(args.m_albumID, sMFCache, 2, photoUpdateResult.Id, args.m_iPhotoSeqIndex);
        }

        private void LocalFileUpdateByNewAlbumProcess(UploadPhotoArgs args, UploadPhotosResult photoUpdateResult, string sMFCache)
        {
            NormalUploadPhotoProcess(args, photoUpdateResult, sMFCache);
        }

        private void LocalFileUpdateBySelectAlbumProcess(UploadPhotoArgs args, UploadPhotosResult photoUpdateResult, string sMFCache)
        {
            NormalUploadPhotoProcess(args, photoUpdateResult, sMFCache);
        }

        private void PrintPhotoUploadProcess(UploadPhotoArgs args, UploadPhotosResult photoUpdateResult, string sMFCache)
        {
            NormalUploadPhotoProcess(args, photoUpdateResult, sMFCache);
        }

        private void BasketUploadPhotoProcess(UploadPhotoArgs args, UploadPhotosResult photoUpdateResult, string sMFCache)
        {
            NormalUploadPhotoProcess(args, photoUpdateResult, sMFCache);
        }

        /// <summary>
        /// Bound-folder upload: the photo is marked synced on both sides. SetSynInfoLocalToNetAlbum
        /// also updates the count and time, and may mark the whole album synced.
        /// </summary>
        private void AddLocalFileSynToNetAlbumProcess(UploadPhotoArgs args, UploadPhotosResult photoUpdateResult, string sMFCache)
        {
            AddPhotoXMLElement(args.m_albumID
                , photoUpdateResult.Id
                , SyncStatesEnum.SYN_FILE_LOCAL
                , Path.GetFileNameWithoutExtension(args.m_sUploadFilePath)
                , photoUpdateResult.Ourl
                , photoUpdateResult.Murl
                , photoUpdateResult.Surl
                , photoUpdateResult.Turl
                , args.m_sUploadFilePath
                , sMFCache
                , string.Empty
                , photoUpdateResult.Ow
                , photoUpdateResult.Oh
                , photoUpdateResult.SquareUrl
                );

            LocalFolderDataOperations.MofidyLocalFileSynInfo(args.m_sTag, args.m_sUploadFilePath, photoUpdateResult.Id, SyncStatesEnum.SYN_FILE_LOCAL, true, true);

            SetSynInfoLocalToNetAlbum(args.m_albumID, args.m_sTag);

            UpdatePhotoToRight(args.m_albumID, sMFCache, 1, photoUpdateResult.Id, args.m_iPhotoSeqIndex);
        }

        /// <summary>
        /// Same steps as AddLocalFileSynToNetAlbumProcess, for a folder uploaded into a newly
        /// created album.
        /// </summary>
        private void SynNotBindLocalByNewAlbumProcess(UploadPhotoArgs args, UploadPhotosResult photoUpdateResult, string sMFCache)
        {
            AddPhotoXMLElement(args.m_albumID
                , photoUpdateResult.Id
                , SyncStatesEnum.SYN_FILE_LOCAL
                , Path.GetFileNameWithoutExtension(args.m_sUploadFilePath)
                , photoUpdateResult.Ourl
                , photoUpdateResult.Murl
                , photoUpdateResult.Surl
                , photoUpdateResult.Turl
                , args.m_sUploadFilePath
                , sMFCache
                , string.Empty
                , photoUpdateResult.Ow
                , photoUpdateResult.Oh
                , photoUpdateResult.SquareUrl
                );

            LocalFolderDataOperations.MofidyLocalFileSynInfo(args.m_sTag, args.m_sUploadFilePath, photoUpdateResult.Id, SyncStatesEnum.SYN_FILE_LOCAL, true, true);

            SetSynInfoLocalToNetAlbum(args.m_albumID, args.m_sTag);

            UpdatePhotoToRight(args.m_albumID, sMFCache, 1, photoUpdateResult.Id, args.m_iPhotoSeqIndex);
        }

        private void RightDragFromOutAddFileProcess(UploadPhotoArgs args, UploadPhotosResult photoUpdateResult, string sMFCache)
        {
            // A dragged-in file is stored as synchronizing. If the album is bound to a local
            // folder, that folder is marked synchronizing too.
            AddPhotoXMLElement(args.m_albumID
                , photoUpdateResult.Id
                , SyncStatesEnum.Synchronizating
                , Path.GetFileNameWithoutExtension(args.m_sUploadFilePath)
                , photoUpdateResult.Ourl
                , photoUpdateResult.Murl
                , photoUpdateResult.Surl
                , photoUpdateResult.Turl
                , args.m_sUploadFilePath
                , sMFCache
                , string.Empty
                , photoUpdateResult.Ow
                , photoUpdateResult.Oh
                , photoUpdateResult.SquareUrl
                );

            NetAlbumDataOperations.ModifyAlbumPhotoCount(args.m_albumID);

            ProcessSortAlbum(args.m_albumID);

            //修改相册的同步标记，以便进行增删改的后续工作
            string sFolderGuid = NetAlbumDataOperations.GetNetAlbumNodeAttribute(args.m_albumID, XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute);
            if (!string.IsNullOrEmpty(sFolderGuid))
            {
                LocalFolderDataOperations.ModifyFolderNoderSynInfo(sFolderGuid, args.m_albumID, SyncStatesEnum.Synchronizating, true);
            }

            UpdatePhotoToRight(args.m_albumID, sMFCache, 2, photoUpdateResult.Id, args.m_iPhotoSeqIndex);
        }


		//照片上传成功后，对列表信息的一系列更新
        private void ProcessSortAlbum(long albumID)
        {
            // Only the album's last upload time is set to now.
            NetAlbumDataOperations.ModifyAlbumLastUploadTime(albumID, PhoebeGlobalUtil.GetTimeToLong());
        }

		#endregion

        #endregion

		#region 修改相册中的照片

		/// <summary>
		/// 修改相册照片
		/// </summary>
		/// <param name="opTranDataManager">上传操作数据</param>
		public void ExecuteUploadModifySynPhotosToAlbum(OperationTranDataManager opTranDataManager )
		{
			// For a prebuilt manager: starts both the monitor thread and the request thread, with
			// no album or space checks.
			InitUploadJobMonitor();
			InitUploadJobManage();

			OtherThreadPrepareMonitor(opTranDataManager );

			OtherThreadPrepareRequestData(opTranDataManager.GuidProperty);
		}

		/// <summary>
		/// 修改相册照片
		/// </summary>
		/// <param name="fileList">上传照片文件列表</param>
		/// <param name="albumID">相册ID</param>
		/// <param name="photoIDs">修改的照片ID列表</param>
		public void ModifyPhotoSynToNetAlbum(List<string> fileList, long albumID, List<long> photoIDs, OperationType operationType , Guid folderGuid)
		{
			// Returns early for an empty list or a missing album. photoIDs must line up with
			// fileList and be at least as long. The wait cursor covers preparation, which also
			// starts the monitor thread. The request thread then starts and the recover list is
			// saved.
			if (fileList.Count == 0)
				return;

			if (!IsAlbumExist(albumID, true))
				return;

			InitUploadJobMonitor();
			InitUploadJobManage();

			if (null != Application.Current)
			{
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
				{
					SuperficialWindowController.UniqueInstance.m_UploadArgs = new UploadSuperficailWindowEventArgs(albumID);
					Application.Current.MainWindow.Cursor = Cursors.Wait;
				});
			}

			Guid opGuid = Guid.NewGuid();

			bool result = PrepareSynModifyMonitorData(opGuid, fileList, photoIDs, albumID, operationType , UploadPhotoType.PRINT , folderGuid);
			if (null != Application.Current)
			{
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
				{
					Application.Current.MainWindow.Cursor = Cursors.Arrow;
				});
			}

			if (!result)
				return;

			OtherThreadPrepareRequestData(opGuid);

			FileManager.UniqueInstance.m_RecoverTranJobDataManager.SaveTranJobXML();
		}

		private bool PrepareSynModifyMonitorData(Guid opGuid, List<string> fileList, List<long> photoList , 
            long albumID, OperationType opType , UploadPhotoType uploadPhotoType , Guid folderGuid)
		{
			// PhotoSeqIndexProperty is reversed: with 3 files, i = 2 gets 0. Each existing file
			// takes photoList[i] as the photo it replaces. The monitor thread is started here, so
			// callers must not start it again.
			OperationTranDataManager parent = new OperationTranDataManager(opGuid, uploadPhotoType);
			parent.OperationTypeProperty = opType;

			for (int i = fileList.Count - 1; i >= 0; i--)
			{
				if (File.Exists(fileList[i]))
				{
					Guid tranId = Guid.NewGuid();
					UploadTranDataInfo info = new UploadTranDataInfo(tranId, fileList[i], UploadOperationType.NormalUpload);
					info.UploadPhotoTypeProperty = uploadPhotoType;
					info.PhotoSeqIndexProperty = fileList.Count - 1 - i;
					info.AlbumIDProperty = albumID;
					info.PhotoIDProperty = photoList[i];
					info.FolderGuidProperty = folderGuid;
					info.WidthProperty = 0;
					info.HeightProperty = 0;
					parent.Add(info);
				}
			}

			if (parent.TranDataCount == 0)
				return false;

			GlobalTranDataManager.UniqueInstance.Add(parent);
			OtherThreadPrepareMonitor(parent );

			return true;
		}

		public void OtherThreadPrepareRequestData(Guid opGuid)
		{
			ParameterizedThreadStart printPhotoJob = new ParameterizedThreadStart(PrepareSynModifyRequestData);
			System.Threading.Thread thread = new System.Threading.Thread(printPhotoJob);
			// The Guid is boxed for ParameterizedThreadStart and unboxed in
			// PrepareSynModifyRequestData.
			object obj = opGuid;
			thread.Start(obj);

			UploadPhotoThreadManager.AddThread(true, opGuid, thread);
		}

		//发送修改相册照片
		private void PrepareSynModifyRequestData(object opGuidObject)
		{
			// Worker thread. One callback serves every request of the operation. Each request
			// carries the photo ID being replaced and no sequence index. The stop flag is checked
			// at the start and again before each post.
			Guid opGuid = (Guid)opGuidObject;
			if(NetAlbumUploadPhotoBaseHelper.IsStopAllUploadTranJob)
				return;

			OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(opGuid);
			if (null == opTranDataManager)
				return;

			Callback postPhotoCallback = new Callback();
			postPhotoCallback.AddResponseDelegate(SynModifyPhotoProcessResponseCallback);
			postPhotoCallback.AddErrorDelegate(SynModifyPhotoProcessErrCallback);
			postPhotoCallback.AddSendDelegate(AddPhotoProcessMonitor);
		
			Dictionary<Guid , TranDataInfo>.ValueCollection uploadInfoEnumerator = opTranDataManager.TranDataInfoDicProperty.Values;
            IEnumerator<TranDataInfo> uploadInfo = uploadInfoEnumerator.GetEnumerator();
			UploadTranDataInfo info = null;
			bool IsMove = false;
            try
            {
                IsMove = uploadInfo.MoveNext();
            }
            catch(Exception)
            {
                return;
            }

            while (IsMove)
            {
				info = uploadInfo.Current as UploadTranDataInfo;
				if (null == info)
				{
					try
					{
						IsMove = uploadInfo.MoveNext();
					}
					catch (Exception)
					{
						return;
					}
					continue;
				}

				if (!IsUploadFileFarmatRight(info))
				{
					try
					{
						IsMove = uploadInfo.MoveNext();
					}
					catch (Exception)
					{
						return;
					}
					continue;
				}

				info.AddRecoverTranJob();

				RequestData requestData = new RequestData(info.GuidProperty, info.FilePathProperty, postPhotoCallback);

				requestData.aid = info.AlbumIDProperty;
				requestData.pid = info.PhotoIDProperty;

				requestData.ResponseUsingFile = false;
				requestData.username = AccountInfo.username;
				requestData.token = AccountInfo.token;

				requestData.DataRequestToResponse = new UploadPhotoArgs(info.GuidProperty, opTranDataManager.OperationTypeProperty,
					info.AlbumIDProperty, info.PhotoIDProperty, info.FilePathProperty, info.FolderGuidProperty.ToString(), PhoebeGlobalValue.g_NotPhotoSeq);

                if (IsStopAllUploadTranJob)
                {
                    return;
                }

                if (info.UploadPhotoTypeProperty == UploadPhotoType.PRINT)
				{
					ThreadsManager.ThreadsManager.PrintSynchronousUpload(requestData);
				}
				else
				{
					ThreadsManager.ThreadsManager.QuickSynchronousUpload(requestData);
				}

				try
				{
					IsMove = uploadInfo.MoveNext();
				}
				catch (Exception)
				{
					return;
				}
				continue;
			}
		}

		/// <summary>
		/// Success goes to SynModifyPhotoProcessSuccess; a server failure goes to
		/// ProcessTranCompletedError.
		/// </summary>
		public void SynModifyPhotoProcessResponseCallback(Guid GID, ResponseData responseData, string stag)
		{
			UploadPhotosResult result = ServerAPILib.DecodeUploadPhoto(responseData);
			UploadPhotoArgs uploadPhotoArg = responseData.DataRequestToResponse as UploadPhotoArgs;
			if (null == uploadPhotoArg)
			{
				PhoebeGlobalTrace.WriteMsgLog("SynModifyPhotoProcessResponseCallback args is not UploadPhotoArgs " + result.Status.ToString(), true);
				return;
			}

			if (ServerAPIStatus.SUCCESS == result.Status)
			{
				SynModifyPhotoProcessSuccess(GID , result , uploadPhotoArg);
				return;
			}
			else
			{
				m_UploadErrorProcess.ProcessTranCompletedError(GID, uploadPhotoArg, result.Status);
			}
		}

		public void SynModifyPhotoProcessErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
		{
			// Transport errors go to ProcessTraningError, unlike server failures in the response
			// callback.
			UploadPhotoArgs args = requestData.DataRequestToResponse as UploadPhotoArgs;
			if (null == args)
			{
				PhoebeGlobalTrace.WriteMsgLog("SynModifyPhotoProcessErrCallback args is not UploadPhotoArgs " + errCode.ToString(), true);
				return;
			}

			m_UploadErrorProcess.ProcessTraningError(GID, args, errCode);
		}

		private void SynModifyPhotoProcessSuccess(Guid photoGuid , UploadPhotosResult photoUpdateResult , UploadPhotoArgs args)
		{
			// Only bound-folder and curated-album modifications update data here; other types only
			// refresh the UI and save the sync XML. When the server keeps the same photo ID, its
			// original-file cache is updated and it is removed from the shown net album before
			// being added back.
			long photoID = photoUpdateResult.Id;
			string mfCachePath = GetMFCachePath(photoGuid, args.m_sUploadFilePath , args.m_albumID);

			if (string.IsNullOrEmpty(mfCachePath))
			{
				mfCachePath = args.m_sUploadFilePath;
			}

			// A changed photo of a bound folder or of a curated album (m_sTag is its guid).
			bool bLocal = (OperationType.ModifyLocalFileSynToNetAlbum == args.m_OperationType);
			if (bLocal || OperationType.MODIFYPHOTOFORSYNCHRONIZATIONFROMCHOSE == args.m_OperationType)
			{
				if (args.m_sPhotoID == photoID)
				{
					NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(args.m_sPhotoID, XmlConstStringDefine.sNet_PhotoElement_OFCACHEAttribute, args.m_sUploadFilePath);

					if (null != Application.Current)
					{
                        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Send, (ThreadStart)delegate()
						{
							// only the net album's view gets the photo back (UpdatePhotoToRight)
							if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
							{
								FManagerDatas.s_lstPhotosShow.DeletePhotoByPhotoID(args.m_sPhotoID.ToString());
							}
						});
					}

				}

				AddPhotoXMLElement(args.m_albumID
					, photoID
					, SyncStatesEnum.SYN_FILE_LOCAL
					, System.IO.Path.GetFileNameWithoutExtension(args.m_sUploadFilePath)
					, photoUpdateResult.Ourl
					, photoUpdateResult.Murl
					, photoUpdateResult.Surl
					, photoUpdateResult.Turl
					, args.m_sUploadFilePath
					, mfCachePath
					, string.Empty
					, photoUpdateResult.Ow
					, photoUpdateResult.Oh
					, photoUpdateResult.SquareUrl
					);

				NetAlbumDataOperations.ModifyAlbumPhotoCount(args.m_albumID);

				ProcessSortAlbum(args.m_albumID);

				UpdatePhotoToRight( args.m_albumID, mfCachePath, 1, photoUpdateResult.Id, args.m_iPhotoSeqIndex);

				if (bLocal)
				{
					LocalFolderDataOperations.MofidyLocalFileSynInfo(args.m_sTag, args.m_sUploadFilePath, photoID, SyncStatesEnum.SYN_FILE_LOCAL, true, true);
					SetSynInfoLocalToNetAlbum(args.m_albumID, args.m_sTag);
				}
				else
				{
					ChoseAlbumDataOperations.ModifyChoseFileSynInfo(args.m_sTag, args.m_sUploadFilePath, photoID, SyncStatesEnum.SYN_FILE_LOCAL, true);
				}
				UploadProcessTranJobUI(photoGuid, photoUpdateResult.Id , args.m_albumID);
				System.GC.Collect();
			}

			UploadProcessUI();

			//XML存储
			SaveSynXMLByCount( TranType.Upload );
		}
		#endregion

		#region 同步功能的操作

		/// <summary>
		/// 创建不绑定的相册
		/// </summary>
		/// <param name="folderGuid">文件夹guid</param>
		/// <param name="sPassword">密码</param>
		public void UpdatePhotoSynToAlbumByNotBinding(string folderGuid, string sPassword , bool isBat)
		{
			// The album name comes from the folder path: a path of three characters or fewer, like
			// "D:\", gives "D"; "C:\Photos\Trip" gives "Trip". Files are read from the folder node
			// and sent as PRINT with the "FolderSynToNet" tag.
			string folderPath = LocalFolderDataOperations.GetFolderNodeAttribute(folderGuid, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);
			if (string.IsNullOrEmpty(folderPath))
				return;

			string sAlbumName = "";
			if (folderPath.Length <= 3)
			{
				sAlbumName = folderPath.Substring(0, 1);
			}
			else
			{
				int sIndex = folderPath.LastIndexOf('\\');
				sAlbumName = folderPath.Substring(sIndex + 1, folderPath.Length - sIndex - 1);
			}

			string[] fileList = LocalFolderDataOperations.GetArraysFileNodeAttributes(folderGuid, XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);

			if ((null == fileList) || (0 == fileList.Length) )
				return;

			if (IsFileCountToBigByCreateAlbum(fileList.Length))
				return;

			CreateAlbumToUpload(fileList, OperationType.SynNotBindLocalByNewAlbum, UploadPhotoType.PRINT, isBat, sAlbumName,
				LocalFolderDataOperations.GetFolderNodeAttribute(folderGuid, XmlConstStringDefine.sLocal_FolderElement_DescAttribute),
				sPassword, "FolderSynToNet", folderGuid);
		}

		/// <summary>
		/// Prepares the upload of the files, then creates the album they go to; the album-created
		/// response starts the upload.
		/// </summary>
		private void CreateAlbumToUpload(string[] fileList, OperationType operationType, UploadPhotoType uploadPhotoType, bool isBat,
			string sAlbumName, string sDesc, string sPassword, string sTag, string sBoundGuid)
		{
            // The watermark is always null here, and the album's auth type comes from the upload
            // options.
            Guid opGuid = Guid.NewGuid();
            if (!InitTranData(opGuid, fileList, operationType, uploadPhotoType, 0, 0 , null , isBat))
                return;

            InitUploadJobMonitor();
			InitUploadJobManage();

            OperationTranDataManager opTranDataManager = GlobalTranDataManager.UniqueInstance.Find(opGuid);
            if (null == opTranDataManager)
                return;

			OtherThreadPrepareMonitor(opTranDataManager);

            // The tag carries the bound folder's or curated album's guid and the operation guid
            // joined by ";". The album-created response splits it back into those two parts.
            CreateAlbum(sAlbumName, sDesc, (int)OptionsManager.Upload_DefaultAlbumProperty, sPassword, sTag, sBoundGuid + ";" + opGuid.ToString(), null, null);
		}

		/// <summary>
		/// 选集创建不绑定的相册: a new net album named after the curated album, bound to it, gets its photos
		/// </summary>
		/// <param name="choseGuid">选集guid</param>
		/// <param name="sPassword">密码</param>
		public void UpdateChoseSynToAlbumByNotBinding(string choseGuid, string sPassword)
		{
			// Same flow for a curated album; its Guid becomes the bound part of the tag, and isBat
			// is false.
			string sAlbumName = ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(choseGuid, XmlConstStringDefine.sChose_AlbumElement_NameAttribute);
			if (string.IsNullOrEmpty(sAlbumName))
				return;

			string[] fileList = ChoseAlbumDataOperations.GetChoseFileNodeAttributeArray(choseGuid, XmlConstStringDefine.sChose_FileElement_FullPathAttribute);
			if ((null == fileList) || (0 == fileList.Length))
				return;

			if (IsFileCountToBigByCreateAlbum(fileList.Length))
				return;

			CreateAlbumToUpload(fileList, OperationType.NEWPHOTOFORSYNCHRONIZATIONFROMCHOSE, UploadPhotoType.PRINT, false, sAlbumName,
				ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(choseGuid, XmlConstStringDefine.sChose_AlbumElement_DescAttribute),
				sPassword, "ChoseSynToNet", choseGuid);
		}

		//选集照片通过新建相册的同步
		private void SynAddChosePhotoToAlbumByNewAlbum(long albumID, NewAlbumArgs args)
		{
			// m_sFolderGuid holds the curated album's Guid here. Both sides of the binding are
			// written before the upload resumes.
			NetAlbumDataOperations.AddNetAlbumNode(albumID, args.m_sAlbumName, args.m_sDesc, args.m_Auth, 0, string.Empty, PhoebeGlobalUtil.GetTimeToLong(), PhoebeGlobalUtil.GetTimeToLong(), 1);
			ChoseAlbumDataOperations.ModifyChoseAlbumNodeSyn(args.m_sFolderGuid, albumID, SyncStatesEnum.Synchronizating, true);
			// the album's side of the binding, as a sync into an existing album sets it
			NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_SynChoseGuidAttribute, args.m_sFolderGuid);
			NetAlbumNormalHelper.UniqueInstance.ModifyAlbumDesc(albumID, args.m_sDesc, ModifyAlbumDescEnum.OpSynModify);

			ExecuteUploadPhotosToAlbum(new Guid(args.m_sOpGuid), albumID, new Guid(args.m_sFolderGuid), OperationType.NEWPHOTOFORSYNCHRONIZATIONFROMCHOSE);
		}

		//照片通过新建相册的同步
		private void SynAddPhotoToAlbumByNewAlbum(long albumID, NewAlbumArgs args, Guid GID)
		{
			// Adds the album already bound to the folder, marks both sides synchronizing, and
			// registers the pair in AlbumsSynHelper before resuming. IsUploadPhotoExceedAlbum
			// removes that entry if the album would overflow.
			string sFilePath = LocalFolderDataOperations.GetFolderNodeAttribute(args.m_sFolderGuid, XmlConstStringDefine.sLocal_FolderElement_FullPathAttribute);

			NetAlbumDataOperations.AddNetAlbumNodeSyn(albumID, args.m_sAlbumName, args.m_sDesc, args.m_Auth, args.m_sFolderGuid, SyncStatesEnum.Synchronizating, PhoebeGlobalUtil.GetTimeToLong(), PhoebeGlobalUtil.GetTimeToLong() , 1);
			LocalFolderDataOperations.ModifyFolderNoderSynInfo(args.m_sFolderGuid, albumID, SyncStatesEnum.Synchronizating, true);
			SynCommonUtil.UpdateSynCheck(args.m_sFolderGuid, AlbumType.Local);
			NetAlbumNormalHelper.UniqueInstance.ModifyAlbumDesc(albumID, args.m_sDesc, ModifyAlbumDescEnum.OpSynModify);

			AlbumsSynHelper.Add(new AlbumSynInfo(albumID, new Guid(args.m_sFolderGuid)));
            ExecuteUploadPhotosToAlbum(new Guid(args.m_sOpGuid), albumID, new Guid(args.m_sFolderGuid), OperationType.SynNotBindLocalByNewAlbum);
		}

		//是否大于1000张照片
		private bool IsFileCountToBigByCreateAlbum(int fileCount)
		{
			// Unlike IsUploadPhotoExceedAlbum, this ignores photos already in an album: 1001 files
			// is refused, 1000 accepted.
			if (fileCount > m_iMaxPhoto)
			{
				if (null != Application.Current)
				{
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
					{
						MsgBoxWindow msgbox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoDialog_MaxPhotoHeadByCreateAlbum"), PhoebeGlobalUtil.GetStringByID("SID_UploadPhotoDialog_MaxPhotoInfoByCreateAlbum"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
						msgbox.Owner = Application.Current.MainWindow;
						msgbox.SetMsgBoxIcon(MsgBoxWindowType.Information);
						msgbox.ShowMsgBox(true);
					});
				}
				return true;
			}

			return false;
		}

		public bool IsAlbumExist(long albumID, bool IsShowDialog)
		{
			// The album counts as existing when its node in the local album data has an album ID
			// attribute.
			string sAlbumID = NetAlbumDataOperations.GetNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_AlbumIDAttribute);
			if (string.IsNullOrEmpty(sAlbumID))
			{
				if (IsShowDialog)
				{
					ProcessErrorString.ShowErrorMessageWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_UploadError"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_AlbumNotExisted"));
				}
				return false;
			}

			return true;
		}

		//更新同步的相关数据
		public void SetSynInfoLocalToNetAlbum(long albumID, string folderGuid)
		{
			// Both sides are marked synced only when the album's photo count equals the folder's
			// file count, e.g. 12 files and 12 photos; at 11 they stay as they were.
			NetAlbumDataOperations.ModifyAlbumPhotoCount(albumID);

			ProcessSortAlbum(albumID);

			long iFileCount = LocalFolderDataOperations.GetFileCountByFolderGuid(folderGuid);
			long iPhotoCount = NetAlbumDataOperations.GetAlbumPhotoCount(albumID);
			if (iPhotoCount == iFileCount)
			{
				NetAlbumDataOperations.ModifyAlbumSynState(albumID, SyncStatesEnum.SYN_FILE_LOCAL);
				LocalFolderDataOperations.ModifyFolderNoderSynInfo(folderGuid, albumID, SyncStatesEnum.SYN_FILE_LOCAL, true);
			}
		}

		public void UpdatePhotoToRight(long albumID, string photoPath, int syn, long photoID , int photoIndex)
		{
			// The photo is inserted into the view only while a net album is shown; its ID and
			// position are recorded either way.
			if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum )
			{
				SortUploadPhotoHelper.UniqueInstance.SortSingleUploadPhoto(albumID, photoID, photoPath, syn , photoIndex);
			}

			SortUploadPhotoHelper.UniqueInstance.SortSingleUploadhotoID(albumID, photoID , photoIndex);
		}


		#endregion

		#region 添加照片到XML

		public AddPhotoResult AddPhotoXMLElement(long albumID,
			long photoID,
			SyncStatesEnum syn,
			string photoDesc,
			string sOURL,
			string sMURL,
			string sSRUL,
			string sTULR,
			string sOFCache,
			string sMFCache,
			string sSFCache, 
			int iOW,
			int iOH,
			string sQFURL)
		{
			// The arguments are reordered for AddPhoto: the Turl goes after the size, width and
			// height become doubles, and the current time is added.
			AddPhotoResult result = NetAlbumDataOperations.AddPhoto(albumID, photoID, syn, photoDesc, sOURL, sMURL, sSRUL, sOFCache, sMFCache, sSFCache, (double)iOW, (double)iOH, sTULR, sQFURL, PhoebeGlobalUtil.GetTimeToLong());

			return result;
		}

		#endregion

		#region 购物筐上传照片

		public void UploadBasketToAlbum(string albumName, ArrayList photoList , bool isFromBasket)
		{
			string sExamplePhoto = string.Empty;
			// Basket items are cast as BasketPhoto by foreach; other lists are read as
			// RightShowPhoto, with null entries skipped. The preview is the first photo that is
			// neither a net album photo nor a GIF.
			if (isFromBasket)
			{
				BasketPhoto photo;

				foreach (BasketPhoto basketphoto in photoList)
				{
					photo = basketphoto as BasketPhoto;
					if ((photo.PhotoProperty.AlbumTypeProperty != AlbumType.NetAlbum) && (Path.GetExtension(photo.PhotoProperty.FilePath).ToLower() != ".gif"))
					{
						sExamplePhoto = photo.PhotoProperty.FilePath;
						break;
					}
				}
			}
			else
			{
				RightShowPhoto photo;

                for (int i = 0; i < photoList.Count; i++)
                {
                    photo = photoList[i] as RightShowPhoto;
					if ((null != photo) && (photo.PhotoProperty.AlbumTypeProperty != AlbumType.NetAlbum) && (Path.GetExtension(photo.PhotoProperty.FilePath).ToLower() != ".gif"))
					{
						sExamplePhoto = photo.PhotoProperty.FilePath;
						break;
					}
				}
			}

			// The count includes net album photos that will be copied rather than uploaded.
			if (IsFileCountToBigByCreateAlbum(photoList.Count))
				return;

            if (IsShowUploadPhotoSetWindow(albumName, sExamplePhoto))
            {
                AddWaterMarkArgs args = new AddWaterMarkArgs();

                if (updatephotoSetWindow.m_IsAddWaterMark)
                {
                    args.m_IsAddWaterMark = true;
                    args.m_WaterMarkParam.WatermarkType = WATERMARKTYPE.WORD;
                    args.m_WaterMarkParam.WordOrPicPath = updatephotoSetWindow.m_sAddWaterMarkStr;
                }

                // New album: choices are saved as task data under a Guid, and the album-created
                // callback runs UploadBasketPhotoToAlbum with them.
                if (updatephotoSetWindow.IsCreateNewAlbumProperty)
                {
                    Guid tag = Guid.NewGuid();
                    UploadBasketPhotoData taskData = new UploadBasketPhotoData(tag, photoList, isFromBasket, args);
 
                    string sPassword = "";
                    if (1 == updatephotoSetWindow.NewNetAlbumAuthProperty)
                    {
                        sPassword = updatephotoSetWindow.PasswordProperty;
                    }
                    taskData.UploadPhotoTypeProperty = updatephotoSetWindow.UpdateTypeProperty;
                    TaskDataManager.UniqueInstance.AddTaskData(taskData);
                    albumName = updatephotoSetWindow.NewNetAlbumNameProperty;

                    CreateAlbum(albumName, updatephotoSetWindow.NewNetAlbumDescProperty,
                        updatephotoSetWindow.NewNetAlbumAuthProperty, sPassword, "BasketUpload", tag.ToString(), null, null);
                }

                else
                {
                    UploadBasketPhotoToAlbum(photoList, updatephotoSetWindow.SelectedAlbumIDProperty, updatephotoSetWindow.UpdateTypeProperty, isFromBasket, args);
                }

                updatephotoSetWindow = null;
            }
		}

		/// <summary>
		/// Net album photos from other albums are grouped per source album and copied on the
		/// server; those already in the target are skipped. Local files are gathered for upload:
		/// basket order is reversed by inserting at 0, other lists keep their order. The ArrayList
		/// passed in is cleared at the end, so the caller sees it empty.
		/// </summary>
		private void UploadBasketPhotoToAlbum(ArrayList photoList, long albumID, int iUploadPhotoType, bool isFromBasket, AddWaterMarkArgs args)
		{
			List<string> fileList = new List<string>();

			//对于其他相册的图片进行复制
			Dictionary<long, string> upPhotoList = new Dictionary<long, string>();
            long lAlbumid = 0;

			if (isFromBasket)
			{
				foreach (BasketPhoto basketphoto in photoList)
				{
					if (basketphoto.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
					{
                        lAlbumid = NetAlbumDataOperations.GetAlbumIDFromPhotoID(basketphoto.PhotoProperty.PhotoIDProperty);
						if (albumID != lAlbumid)
						{
                            if (upPhotoList.ContainsKey(lAlbumid))
							{
                                // IDs are joined with ';', e.g. photos 11 and 12 from album 5 give
                                // {5: "11;12"}.
                                upPhotoList[lAlbumid] = upPhotoList[lAlbumid] + ";" + basketphoto.PhotoProperty.PhotoIDProperty.ToString();
							}
							else
							{
                                upPhotoList.Add(lAlbumid, basketphoto.PhotoProperty.PhotoIDProperty.ToString());
							}
						}
					}
					else
					{
                        fileList.Insert(0 , basketphoto.PhotoProperty.FilePath);
					}
				}
			}
			else
			{
				foreach (RightShowPhoto rightPhoto in photoList)
				{
					if (rightPhoto.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
					{
                        lAlbumid = NetAlbumDataOperations.GetAlbumIDFromPhotoID(rightPhoto.PhotoProperty.PhotoIDProperty);
						if (albumID != lAlbumid)
						{
							if (upPhotoList.ContainsKey(lAlbumid))
							{
                                upPhotoList[lAlbumid] = upPhotoList[lAlbumid] + ";" + rightPhoto.PhotoProperty.PhotoIDProperty.ToString();
							}
							else
							{
                                upPhotoList.Add(lAlbumid, rightPhoto.PhotoProperty.PhotoIDProperty.ToString());
							}
						}
					}
					else
					{
						fileList.Add(rightPhoto.PhotoProperty.FilePath);
					}
				}
			}

			int iCount = 0;
			if (upPhotoList.Count > 0)
			{
				//上传完成再开始上传
				foreach (KeyValuePair<long, string> item in upPhotoList)
				{
					// Only the last group enumerated is copied with the "end" marker.
					if (iCount == upPhotoList.Count - 1)
					{
                        NetAlbumNormalHelper.UniqueInstance.CopyPhoto(OperationType.BasketUploadPhoto, item.Key, albumID, item.Value, "end");
					}
					else
					{
                        NetAlbumNormalHelper.UniqueInstance.CopyPhoto(OperationType.BasketUploadPhoto, item.Key, albumID, item.Value, String.Empty);
					}
					iCount++;
				}
			}

			//上传
			if (fileList.Count > 0)
			{
				if (null != System.Windows.Application.Current)
				{
                    PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate()
					{
                        
						// The upload goes through the int overload, so the dialog's type value
						// maps 0, 1 and other values to COMMON, PRINT and ORIGINAL.
						ExecuteUploadPhotosToAlbum(fileList.ToArray(), albumID, OperationType.BasketUploadPhoto, iUploadPhotoType, Guid.Empty, args);
					});
				}
			}

			photoList.Clear();
			fileList.Clear();
			upPhotoList.Clear();
		}
		
		#endregion
	}
}
