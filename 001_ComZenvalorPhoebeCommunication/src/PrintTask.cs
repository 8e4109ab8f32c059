/*
 * Runs one print project through its upload and purchase stages and persists each stage, so a
 * later run can resume where it stopped. PerformTask reads the project's stored execute state. A
 * stored purchase URL reopens the browser and resumes polling. A pending send rebuilds and uploads
 * the preview. Any other state collects the source photos and uploads them anonymously, into a new
 * album or into an existing one. Upload callbacks write URLs and ids into both the kept project
 * and its working copy and shrink the pending-path list; CheckIfFinishandDoSend, reached through
 * PrintTaskDone or DeletePhotobyUser, then prunes unuploaded products, merges and uploads a
 * preview, sends the serialized copy as XML and opens the returned purchase page. A dispatcher
 * timer then polls the purchase state, and every error path ends in a dialog that finishes the
 * task and stores NoExcute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Threading;
using System.Runtime.InteropServices;


using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.Net.Sockets;
using Com.Zenvalor.Phoebe.FManager;
using System.Web;
using ErrorCode = Com.Zenvalor.Phoebe.PhoebeGlobal.ErrorCode;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// Two projects are held side by side. m_printphotolist mirrors what
    /// PrintProjectOperationManager persists. m_finalPrintProject is the copy that gets resized,
    /// pruned and serialized for sending. Most fill and delete helpers touch both so they stay in
    /// step.
    /// </summary>
    public class PrintTask : Task
    {   
        //初始数据
        private PrintProjectXML m_printphotolist = null;
        //处理过的数据
        private PrintProjectXML m_finalPrintProject = null;

        //要合成的预览图片地址
        private string m_SaveMergedPhoto = string.Empty;
        //要合成的预览图片对应的原图片地址
        private string m_SaveMergedPhotoOriPath = string.Empty;


        //合成预览图及上传印象派返回的异步请求区分标识
        private long m_lAnonycount = 0;
        
        /// <summary>
        /// Supplies the upload destination, the album fields and UploadPhotoType. UploadPhotoType
        /// decides both the resize in AddUploadFile and how DelPrintPhoto brings the kept project
        /// in line with the copy.
        /// </summary>
        private PrintUploadArgs m_printSetupWinData = null;

        /// <summary>
        /// Set when the task ends by finishing, aborting or showing an error dialog. The upload
        /// callbacks and CheckIfFinishandDoSend return at once when it is true, so late replies
        /// start no further work.
        /// </summary>
        private bool bIsFinished = false;
        /// <summary>
        /// Raised by OnFinished with this task as argument. OnFinished calls it directly, so a
        /// handler must be attached before the task can reach any finish path.
        /// </summary>
        public PrintTaskFinishDelegate PrintTaskFinish = null;
       
        /// <summary>
        /// In this class only SendXmlStringbyUser_Response sets it, from the callback tag before
        /// URL encoding. Each poll in m_tTime_Tick passes it as it is to GetPrintProjectState.
        /// </summary>
        public string m_sToken = null;

        private bool bHasbeenDeleted = false;

        /// <summary>
        /// Set by PrintTaskDone. When true, CheckIfFinishandDoSend goes ahead even while paths
        /// remain in m_UploadPhotoPathList, and CollectPrintInfo then drops the products that never
        /// got a URL.
        /// </summary>
        public bool bIsDonebyOutside = false;

        // 本地匿名用户未登录印象派，和登录印象派访问的网址
        private string m_GotoUrlbyUser = "http://photoprint.example/csmypurchase.do?action=view&u={0}&h={1}&pphoto={2}&NTES_SESS={3}&from=phoebe";
        /// <summary>
        /// Format slots: the user template above takes the user name in {0} and {1}, the pphoto id
        /// in {2} and the URL-encoded token in {3}; this anonymous template takes the pphoto id in
        /// {0} and the encoded cookie token in {1}.
        /// </summary>
        private string m_GotoUrlbyAnony = "http://photoprint.example/csmypurchase.do?action=view&pphoto={0}&anony={1}&from=phoebe";

        //当印象派立体网格打印工程文件的访问地址用网址写的时候需要在印象派发布的网址前加上这个前缀
        private string m_HttpHead = @"http://";

        //上传印象派使用的变量
        private object m_fileListlockStack = new object();
        /// <summary>
        /// A DispatcherTimer ticks on the dispatcher of the thread that created it, here the thread
        /// constructing the task. StartIEtoPurchase starts it, and m_tTime_Tick either keeps it
        /// running for another poll or stops it.
        /// </summary>
        public DispatcherTimer m_tGetPurchaseStateTime = new DispatcherTimer();

        //查看用户购买状态的时间间隔为3分钟,设定的总时间为1小时
        private int m_tTimeSpan = 180;
        /// <summary>
        /// Counts down by m_tTimeSpan on each tick. With 3600 and 180, ticks 1 to 20 poll (the
        /// twentieth leaves exactly 0, which still passes the &gt;= 0 test), and tick 21 drops it
        /// to -180 and stops the timer: up to 20 polls over about an hour.
        /// </summary>
        private int m_tTotalTimeSpan = 3600;

        /// <summary>
        /// 构造函数，需要传入上传目的信息和打印工程数据
        /// </summary>
        /// <param name="PrintSetupWinData">PrintUploadArgs类的实例</param>
        /// <param name="PrintProject">PrintProjectXML类的实例</param>
        public PrintTask(PrintUploadArgs PrintSetupWinData, PrintProjectXML PrintProject)
        {
            m_printSetupWinData = PrintSetupWinData;
            m_printphotolist = PrintProject;

            // The tick handler is attached once, here, so each later start of the timer reuses
            // this single handler.
            m_tGetPurchaseStateTime.Tick += new EventHandler(m_tTime_Tick);
            m_tGetPurchaseStateTime.Interval = TimeSpan.FromSeconds(m_tTimeSpan);
            // taskName becomes the project's guid text. Later code turns it back into a Guid for
            // upload calls, uses it as the temp preview file name and looks the project up by it
            // while polling. A null project leaves taskName unset here, and PerformTask then stops
            // at once.
            if (PrintProject != null)
            {
                taskName = PrintProject.guid.ToString();
            }
        }

        //打印工程执行状态
        private PrintProjectExecuteStates m_excuteState = PrintProjectExecuteStates.NoExcute;

        /// <summary>
        /// 返回打印工程的执行状态属性
        /// </summary>
        public PrintProjectExecuteStates PrintTaskExcuteState
        {
            get
            {
                // Holds the stage in memory. Besides the state changes in this class, m_tTime_Tick
                // reloads it from the persisted state on each tick.
                return m_excuteState;
            }
        }

        /// <summary>
        /// 返回或设置PrintUploadArgs类的实例
        /// </summary>
        public PrintUploadArgs PrintSetupWinData
        {
            get
            {
                return m_printSetupWinData;
            }
            set
            {
                m_printSetupWinData = value;
            }
        }

        /// <summary>
        /// invoke the handle after All work threads are execute complete
        /// </summary>
        protected override void OnFinished()
        {
            // In this class it is called when the purchase poll ends, when nothing is left to
            // print and after an error dialog; Abort does not call it.
            PrintTaskFinish(new PrintTaskEventArgs(this));
        }

        /// <summary>
        /// 主要的执行任务手续
        /// </summary>
        /// <param name="staskname">保存了该任务的名称</param>
        protected override void PerformTask(Object staskname)
        {
            try
            {
                // Without a project nothing runs, and OnFinished is not raised from here.
                if (m_printphotolist == null)
                {
                    return;
                }

                // The copy is made before any branch, so the send paths serialize a separate
                // object from the one being persisted and updated.
                m_finalPrintProject = new PrintProjectXML();
                m_finalPrintProject.Copy(m_printphotolist);

                //当执行状态为上传印象派地址的时候
                if (m_printphotolist.ExcuteState == ((int)PrintProjectExecuteStates.UploadZenvalorAddress).ToString())
                {
                    // A stored purchase URL means the XML was already accepted, so the task
                    // reopens that URL and resumes polling instead of uploading again.
                    m_excuteState = PrintProjectExecuteStates.UploadZenvalorAddress;
                    StartIEtoPurchase(m_printphotolist.URL);
                }//当执行状态为上传XML信息和预览图片的时候
                else if (m_printphotolist.ExcuteState == ((int)PrintProjectExecuteStates.SendXMLinfoAndPreviewToZenvalor).ToString())
                {
                    m_excuteState = PrintProjectExecuteStates.SendXMLinfoAndPreviewToZenvalor;
                    // Resuming a pending send skips photo upload and pruning; the copy is merged
                    // and sent as it was persisted. The anonymous branch passes the stored cookies
                    // as they are, without asking for a new token when none are stored.
                    if (AccountInfo.IsLoginIn())
                    {
                        UploadPreviewPhoto(false, AccountInfo.m_sFullusername, AccountInfo.token);
                    }
                    else
                    {
                        UploadPreviewPhoto(true, PELVITIXCommunication.UniqueInstance.m_sAnonyTempName, PrintProjectOperationManager.UniqueInstance.GetCookies());
                    }

                }//当执行状态为空闲，这个状态表示上传打印图片
                else
                {
                    // Any other stored state, NoExcute included, starts from photo upload.
                    m_excuteState = PrintProjectExecuteStates.UploadPrintPhoto;
                    // Fills the two upload lists from m_finalPrintProject, skipping EXIF products
                    // and paths already listed.
                    AddUploadFile(m_printSetupWinData.UploadOriPhoto);
                    // When no photo needs uploading, the task goes straight to the preview and XML
                    // step, as a logged-in or anonymous user.
                    if (m_UploadPhotoPathList.Count > 0)
                    {
                        // Each branch only starts the uploads. Their callbacks shrink
                        // m_UploadPhotoPathList, and the move to the preview step waits for
                        // PrintTaskDone or DeletePhotobyUser to call CheckIfFinishandDoSend. A
                        // destination not matched here starts nothing.
                        if (m_printSetupWinData.printUploadDest == PrintUploadDest.QU_DONT_UPLOAD)
                        {
                            // With QU_DONT_UPLOAD no album is chosen, so the photos go through the
                            // anonymous upload helper, whose callback gets no server ids.
                            AnonymityUploadPhotoHelper.UniqueInstance.AnonymityUploadPhoto(new System.Guid(taskName),
                                m_PrepareToUploadPhotoList,
                                OperationType.PrintPhoto,
                                PhoebeGlobalValue.g_sAnonyPrintUploadPhoto,
                                new AnonymityUploadPhotoCallBack(AnonymityUploadFinished));

                        }
                        else if (PrintUploadDest.QU_NEWALBUM == m_printSetupWinData.printUploadDest)
                        {
                            // The album is created first. AddAlbumFinished starts the uploads into
                            // the new album's id, and AddAlbumError aborts the task.
                            NetAlbumUploadHelper.UniqueInstance.CreateAlbum(
                                m_printSetupWinData.AlbumName,
                                m_printSetupWinData.NewAlbumDesc,
                                m_printSetupWinData.NewAlbumAuth,
                                m_printSetupWinData.Password,
                                PhoebeGlobalValue.g_sPrintUploadPhoto,
                                ((int)m_printSetupWinData.UploadOriPhoto).ToString(),
                                new GlobalDelegateWithPostArgs(AddAlbumFinished),
                                new GlobalDelegateWithPostArgs(AddAlbumError));
                        }
                        else if (PrintUploadDest.QU_EXISTALBUM == m_printSetupWinData.printUploadDest)
                        {
                            // Uploads straight into the chosen album's id; results come back
                            // through PrintUploadFinished, which stores server ids.
                            NetAlbumUploadHelper.UniqueInstance.ExecuteUploadPhotosToAlbum(new System.Guid(taskName),
                                m_PrepareToUploadPhotoList,
                                m_printSetupWinData.AlbumID,
                                OperationType.LocalFileUpdateBySelectAlbum,
                                m_printSetupWinData.UploadOriPhoto,
                                new PrintUploadPhotoCallBack(PrintUploadFinished));
                        }
                    }
                    else
                    {
                        if (AccountInfo.IsLoginIn())
                        {
                            UploadPreviewPhoto(false, AccountInfo.m_sFullusername, AccountInfo.token);
                        }
                        else
                        {
                            UploadPreviewPhotobyAnony();
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// 创建相册错误后的处理函数
        /// </summary>
        /// <param name="args"></param>
        private void AddAlbumError(DelegateBasePostArgs args)
        {
            // Abort stores NoExcute and ends the worker thread, but it does not raise
            // PrintTaskFinish.
            Abort();
        }

        /// <summary>
        /// 发送匿名请求获取token(此时cookies)
        /// </summary>
        /// <summary>
        /// With no stored cookies, an anonymous token is requested first. Its success callback
        /// saves the cookies and then uploads the preview.
        /// </summary>
        private void UploadPreviewPhotobyAnony()
        {
            // The cookies are read from PrintProjectOperationManager, which
            // AnonymouseResquest_Response also writes to, so once cookies are stored a later
            // anonymous send skips the token request.
            string sCookies = PrintProjectOperationManager.UniqueInstance.GetCookies();
            if (string.IsNullOrEmpty(sCookies))
            {
                AnonymityAskToken();
            }
            else
            {
                UploadPreviewPhoto(true, PELVITIXCommunication.UniqueInstance.m_sAnonyTempName, sCookies);
            }
        }

        /// <summary>
        /// The reply arrives in AnonymouseResquest_Response, which stores the cookies and uploads
        /// the preview. A failure shows the GetCookiesError dialog, and that dialog ends the task.
        /// </summary>
        private void AnonymityAskToken()
        {
            PELVITIXCommunication.UniqueInstance.AnonymityAskToken(new NetCallBackDelegate_Response(AnonymouseResquest_Response),
                                                              new NetCallBackDelegate_Error(Anonymouse_DealError));
        }

        /// <summary>
        /// 发送匿名用户的XML信息
        /// </summary>
        /// <param name="sendData"></param>
        private void SendXmlStringbyAnony(string sendData, string username, string sCookies)
        {
            // The anonymous name passes through LoginAssistant.GetRightName before sending, while
            // SendXmlStringbyUser sends its user name unchanged.
            string sProcessedName = LoginAssistant.GetRightName(username);
            PELVITIXCommunicationParam commuData = new PELVITIXCommunicationParam();
            commuData.sSendInfo = sendData;
            commuData.sToken = sCookies;
            commuData.bIsAnonyUpload = true;
            commuData.sUserName = sProcessedName;
            // The cookies travel in sToken. The success callback reads its token back from the
            // reply's callback tag to build the purchase URL.
            PELVITIXCommunication.UniqueInstance.SendProjectXMLInfobyAnony(new NetCallBackDelegate_Response(SendXmlStringbyAnony_Response),
                                                                     new NetCallBackDelegate_Error(SendXmlString_DealError), commuData);
        }

        /// <summary>
        /// 发送登陆用户的XML信息
        /// </summary>
        /// <param name="sendData"></param>
        private void SendXmlStringbyUser(string sendData, string username, string token)
        {
            PELVITIXCommunicationParam commuData = new PELVITIXCommunicationParam();
            commuData.sSendInfo = sendData;
            commuData.sToken = token;
            commuData.bIsAnonyUpload = false;
            commuData.sUserName = username;
            PELVITIXCommunication.UniqueInstance.SendProjectXMLInfobyUser(new NetCallBackDelegate_Response(SendXmlStringbyUser_Response),
                                                                     new NetCallBackDelegate_Error(SendXmlString_DealError), commuData);
        }

        /// <summary>
        /// 判断用户是否合法允许向印象派发送XML信息
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        private bool IsLegalUsertoSendXMLinfo(string username)
        {
            return true;
        }

        /// <summary>
        /// 通过从印象派返回的Token向印象派更新预览图片
        /// </summary>
        /// <param name="bIsAnony">用于区分是匿名访问还是用户访问</param>
        /// <param name="username">印象派用户名或匿名用户名</param>
        /// <param name="token">token</param>
        private void UploadPreviewPhoto(bool bIsAnony, string username, string token)
        {
            // The merge runs on every attempt, retries from the error dialog included. A false
            // result shows the XML-send error with Err_Exception, and that dialog finishes the
            // task.
            if (!MergePhoto())
            {
                ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendXMLinfoError, ErrorCode.Err_Exception);
                return;
            }
            
            PELVITIXCommunicationParam commuData = new PELVITIXCommunicationParam();
            commuData.sSaveMergedPhoto = m_SaveMergedPhoto;
            commuData.sToken = token;
            commuData.sUserName = username;

            // The split only picks the server call and its callbacks. Both sides write the choice
            // into m_printphotolist.isAnonyCommuniwithPELVITIX before sending.
            if (bIsAnony)
            {
                commuData.bIsAnonyUpload = true;
                UploadPreviewPhotobyAnony(commuData);
            }
            else
            {
                commuData.bIsAnonyUpload = false;
                UploadPreviewPhotobyUser(commuData);
            }
        }

        /// <summary>
        /// 匿名用户上传预览图片
        /// </summary>
        /// <param name="commuData"></param>
        private void UploadPreviewPhotobyAnony(PELVITIXCommunicationParam commuData)
        {
            // The flag changes only in memory here; it is persisted after the XML reply succeeds.
            m_printphotolist.isAnonyCommuniwithPELVITIX = ((int)AnonyNetUser.YES).ToString();

            PELVITIXCommunication.UniqueInstance.UploadPreviewPhotobyAnony(new NetCallBackDelegate_Response(UploadPreviewPhotobyAnony_Response),
                                                                      new NetCallBackDelegate_Error(UploadPreviewPhotobyAnony_DealError), commuData);
        }

        /// <summary>
        /// 用户上传预览图片
        /// </summary>
        /// <param name="commuData"></param>
        private void UploadPreviewPhotobyUser(PELVITIXCommunicationParam commuData)
        {
            m_printphotolist.isAnonyCommuniwithPELVITIX = ((int)AnonyNetUser.NO).ToString();
            // The name recorded is the current login, whatever name the project held before.
            m_printphotolist.NetUserName = AccountInfo.m_sFullusername;

            PELVITIXCommunication.UniqueInstance.UploadPreviewPhotobyUser(new NetCallBackDelegate_Response(UploadPreviewPhotobyUser_Response),
                                                                     new NetCallBackDelegate_Error(UploadPreviewPhotobyUser_DealError), commuData);
        }
        
        /// <summary>
        /// 用指定的IE浏览器打开网址
        /// </summary>
        /// <param name="sURL">网址</param>
        private void StartIEtoPurchase(string sURL)
        {
            // The browser path is built from the Program Files folder, not looked up. If
            // Process.Start throws, the OpenIEError dialog ends the task and the poll never
            // starts.
            string sExePath  = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
            sExePath += @"\Internet Explorer\IEXPLORE.EXE";

            try
            {
                System.Diagnostics.Process.Start(sExePath, sURL);
            }
            catch (Exception )
            {
                ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.OpenIEError, ErrorCode.Err_Exception);
                return;
            }
            
            // Polling starts only after the browser launched, and the first check comes one full
            // interval, 180 seconds, later.
            m_tGetPurchaseStateTime.Start();
        }

        /// <summary>
        /// 查看用户购买状态的定时器
        /// </summary>
        /// <param name="myObject"></param>
        /// <param name="myEventArgs"></param>
        private void m_tTime_Tick(object myObject, EventArgs myEventArgs)
        {


            // The project is fetched again by taskName on each tick, so the poll sees state
            // changes persisted by other code.
            PrintProjectXML printProject =  PrintProjectOperationManager.UniqueInstance.GetProjectByID(taskName);
            if (null == printProject)
            {
                PhoebeGlobalTrace.WriteMsgLog("function m_tTime_Tick  printProject is null", true);
            }
            else
            {
                try
                {
                    // The stored state is a number in text form; casting it back keeps
                    // PrintTaskExcuteState in step with what is persisted.
                    int  iGetPrintExeState = Convert.ToInt16(printProject.ExcuteState);
                    m_excuteState = (Com.Zenvalor.Phoebe.FManager.PrintProjectExecuteStates)iGetPrintExeState;

                    // The budget is charged before the check, so the tick that takes it below zero
                    // is the one that stops.
                    m_tTotalTimeSpan -= m_tTimeSpan;
                    // Polling goes on only while the persisted state is still
                    // UploadZenvalorAddress and budget remains. Any other state, a parse failure,
                    // or a missing project falls through, stops the timer and finishes the task.
                    if (printProject.ExcuteState.Equals(((int)PrintProjectExecuteStates.UploadZenvalorAddress).ToString()) && m_tTotalTimeSpan >= 0)
                    {
                        // No callback is passed here, so this method learns the result only
                        // through the persisted state it reads on a later tick.
                        PELVITIXCommunication.UniqueInstance.GetPrintProjectState(printProject,m_sToken, GetPrintProjectStateOpType.AutoGetState);
                        m_tGetPurchaseStateTime.Start();
                        return ;
                    }
                    
                }
                catch (Exception )
                {
                }
            }

           
            // Reached when the project is missing, the state has moved on, the parse failed or the
            // budget is used up: the timer stops, the task is marked finished and OnFinished runs.
            m_tGetPurchaseStateTime.Stop();
            bIsFinished = true;
            OnFinished();
        }

        /// <summary>
        /// 清空内存的打印工程数据
        /// </summary>
        private void ClearData()
        {
            m_printphotolist.ClearItem();
        }

        /// <summary>
        /// 主任务执行完后检查任务是否完成以及处理上传预览图片和XML信息
        /// </summary>
        private void CheckIfFinishandDoSend()
        {
            // RemovePhotofromUploadList takes the same lock, so the count read here cannot
            // interleave with removals made by upload callbacks.
            lock (m_fileListlockStack) 
            {
                if (bIsFinished)
                    return;

                // Goes ahead once every queued path was removed, by an upload callback or a
                // delete, or when PrintTaskDone forced it; otherwise it returns and waits for the
                // next call.
                if (m_UploadPhotoPathList.Count == 0 || bIsDonebyOutside)
                {
                    // The kept project, now carrying the uploaded URLs and ids, is persisted
                    // before the copy is pruned.
                    PrintProjectOperationManager.UniqueInstance.UpdateAllinfo(m_printphotolist);
                    // Drops from the copy each product whose original-image URL is still empty, so
                    // the count tested next reflects only products that can be sent.
                    CollectPrintInfo();
                    if (m_finalPrintProject.TotalPrintCount > 0)
                    {
                        // The SendXMLinfoAndPreviewToZenvalor state is persisted before sending,
                        // so a restart resumes at the send. Anonymous sends go through
                        // UploadPreviewPhotobyAnony, which asks for cookies first when none are
                        // stored; logged-in sends use the account token directly.
                        if (!AccountInfo.IsLoginIn())
                        {
                            //更新并持久化打印工程的执行状态
                            m_excuteState = PrintProjectExecuteStates.SendXMLinfoAndPreviewToZenvalor;
                            PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(m_printphotolist.guid, (PrintProjectExecuteStates)m_excuteState);
                            UploadPreviewPhotobyAnony();
                        }
                        else
                        {
                            if (!IsLegalUsertoSendXMLinfo(m_printphotolist.NetUserName))
                            {
                                return;
                            }
                            m_printphotolist.NetUserName = AccountInfo.m_sFullusername;
                            //更新并持久化打印工程的执行状态
                            m_excuteState = PrintProjectExecuteStates.SendXMLinfoAndPreviewToZenvalor;
                            PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(m_printphotolist.guid, (PrintProjectExecuteStates)m_excuteState);
                            UploadPreviewPhoto(false, AccountInfo.m_sFullusername, AccountInfo.token);

                        }
                    }
                    else
                    {
                        // Nothing left to print: the state returns to NoExcute, is persisted, and
                        // the task finishes without contacting the server.
                        m_excuteState = PrintProjectExecuteStates.NoExcute;
                        PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(m_printphotolist.guid, PrintProjectExecuteStates.NoExcute);
                        bIsFinished = true;
                        OnFinished();
                    }
                }
            }

        }

        /// <summary>
        /// 终止任务。
        /// </summary>
        public override void Abort()
        {
            //将打印工程执行状态设置为空闲状态，表示这个任务可选
            PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(m_printphotolist.guid, PrintProjectExecuteStates.NoExcute);
            // Unlike the error path, this does not raise OnFinished; only the flag and the stored
            // state change.
            m_excuteState = PrintProjectExecuteStates.NoExcute;
            bIsFinished = true;

            // m_thread is inherited from the Task base class. Join waits at most 100 ms, so Abort
            // can return before that thread has ended.
            if (m_thread != null)
            {
                m_thread.Abort();
                m_thread.Join(100);
            }
        }

        /// <summary>
        /// 印象派发布任务完成
        /// </summary>
        public void PrintTaskDone()
        {
            // Lets the caller end the wait for uploads early; paths still pending are then treated
            // as not uploaded and their products are pruned.
            bIsDonebyOutside = true;
            CheckIfFinishandDoSend();
        }


        #region 匿名访问相关函数
        /// <summary>
        /// 匿名访问token(cookies)请求成功回调
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="responseData"></param>
        /// <param name="tag"></param>
        private void AnonymouseResquest_Response(System.Guid GID, ResponseData responseData, string tag)
        {
            // The decoded cookies act as the anonymous token. Storing them lets later anonymous
            // sends skip the token request.
            string sCookies = ServerAPILib.DecodeGetAnonymousUser(responseData);

            PrintProjectOperationManager.UniqueInstance.SetCookies(sCookies);

            UploadPreviewPhoto(true, PELVITIXCommunication.UniqueInstance.m_sAnonyTempName, sCookies);
        }

        /// <summary>
        /// 匿名访问token(cookies)请求失败回调
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="errCode"></param>
        /// <param name="requestData"></param>
        /// <param name="tag"></param>
        private void Anonymouse_DealError(System.Guid GID, ErrorCode errCode, RequestData requestData, string tag)
        {
            ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.GetCookiesError, errCode);
        }

        /// <summary>
        /// 匿名上传预览图片失败回调
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="errCode"></param>
        /// <param name="requestData"></param>
        /// <param name="tag"></param>
        private void UploadPreviewPhotobyAnony_DealError(System.Guid GID, ErrorCode errCode, RequestData requestData, string tag)
        {
            // Shows the preview error with a Retry that merges and uploads the preview again; the
            // dialog also ends the task.
            ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendPreviewError, errCode);
        }

        /// <summary>
        /// 匿名上传预览图片成功回调
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="responseData"></param>
        /// <param name="tag"></param>
        private void UploadPreviewPhotobyAnony_Response(System.Guid GID, ResponseData responseData, string tag)
        {
            // The temp preview is deleted on every reply, even one without a usable URL, and a
            // failed delete is only logged.
            if (File.Exists(m_SaveMergedPhoto))
            {
                try
                {
                    File.Delete(m_SaveMergedPhoto);
                }
                catch (Exception e)
                {
                    PhoebeGlobalTrace.WriteMsgLog(e.Message, true);
                }
            }

            // An empty decode result means the preview did not upload; the dialog then offers a
            // retry.
            string strpreview = ServerAPILib.DecodeUploadSinglePhoto(responseData);
            if (!string.IsNullOrEmpty(strpreview))
            {
                FillPreview(strpreview);
            }
            else
            {
                //对合成的图片没有上传成功
                ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendPreviewError, ErrorCode.Err_Exception);
                return;
            }

            // The XML sent is the pruned copy, which now carries the preview URL that FillPreview
            // also wrote into the kept project. The cookies are read again from storage, not from
            // the request.
            SendXmlStringbyAnony(XMLinfotoString(m_finalPrintProject), PELVITIXCommunication.UniqueInstance.m_sAnonyTempName, PrintProjectOperationManager.UniqueInstance.GetCookies());    

        }

        #endregion

        #region 登录印象派访问相关函数

        /// <summary>
        /// 用户上传预览图片失败回调
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="errCode"></param>
        /// <param name="requestData"></param>
        /// <param name="tag"></param>
        private void UploadPreviewPhotobyUser_DealError(System.Guid GID, ErrorCode errCode, RequestData requestData, string tag)
        {
            ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendPreviewError, errCode);
        }

        /// <summary>
        /// 用户上传预览图片成功回调
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="responseData"></param>
        /// <param name="tag"></param>
        private void UploadPreviewPhotobyUser_Response(System.Guid GID, ResponseData responseData, string tag)
        {
            if (File.Exists(m_SaveMergedPhoto))
            {
                try
                {
                    File.Delete(m_SaveMergedPhoto);
                }
                catch (Exception e)
                {
                    PhoebeGlobalTrace.WriteMsgLog(e.Message, true);
                }
            }

            string strpreview = ServerAPILib.DecodeUploadSinglePhoto(responseData);
            if (!string.IsNullOrEmpty(strpreview))
            {
                FillPreview(strpreview);
            }
            else
            {
                //对合成的图片没有上传成功
                ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendPreviewError, ErrorCode.Err_Exception);
                return;
            }

            // The token is read from AccountInfo when the reply arrives, so the XML goes out with
            // the login token current at that moment.
            string strToken = AccountInfo.token;

            SendXmlStringbyUser(XMLinfotoString(m_finalPrintProject), AccountInfo.m_sFullusername, strToken);
        }

        #endregion

        #region 上传相关函数

        /// <summary>
        /// 匿名访问上传照片成功回调函数
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="anonyUploadPhotoResult"></param>
        /// <param name="args"></param>
        private void AnonymityUploadFinished(System.Guid guid, AnonymousUploadPhotosResult anonyUploadPhotoResult, UploadPhotoArgs args)
        {
            // Replies that arrive after the task finished or was aborted are ignored.
            if (bIsFinished)
                return;

            // A PhotoLocked reply returns before the path is removed, so the path stays pending
            // and holds CheckIfFinishandDoSend back until PrintTaskDone or a delete.
            if (ServerAPIStatus.PhotoLocked == anonyUploadPhotoResult.Status)
            {
                return;
            }

            // Only SUCCESS fills URLs and an id. Any other status still falls through to the
            // removal below, leaving the product without a URL from this reply for
            // CollectPrintInfo to judge.
            if ((int)ServerAPIStatus.SUCCESS == (int)anonyUploadPhotoResult.Status)
            { 
                // This reply has no fourth URL, so CSFURL gets the http prefix alone, and Turl
                // fills SFURL.
                FillImageURLInfo(args.m_sUploadFilePath, 
                                        anonyUploadPhotoResult.Ourl, 
                                        anonyUploadPhotoResult.Murl, 
                                        anonyUploadPhotoResult.Turl,
                                        "");
                FillPhotoID(args.m_sUploadFilePath, m_lAnonycount++);
            }

            if (!string.IsNullOrEmpty(args.m_sUploadFilePath))
            {
                RemovePhotofromUploadList(args.m_sUploadFilePath);
            }
        }

        /// <summary>
        /// 删除一个已经上传过的文件
        /// </summary>
        /// <param name="sfilePath"></param>
        private void RemovePhotofromUploadList(string sfilePath)
        {
            bHasbeenDeleted = true;
            lock (m_fileListlockStack)
            {
                // Remove drops only the first match, which is enough because AddUploadFile lists
                // each path once; a path not in the list is ignored.
                m_UploadPhotoPathList.Remove(sfilePath);
            }
        }

        /// <summary>
        /// 上传照片成功回调函数(该函数为登录印象派使用的函数)
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="uploadPhotoResult"></param>
        /// <param name="args"></param>
        private void PrintUploadFinished(System.Guid GID, UploadPhotosResult uploadPhotoResult, UploadPhotoArgs args)
        {
            // Same flow as the anonymous callback, but with the server's URLs and photo id.
            if (bIsFinished)
                return;

            if (ServerAPIStatus.PhotoLocked == uploadPhotoResult.Status)
            {
                return;
            }

            if ((int)ServerAPIStatus.SUCCESS == (int)uploadPhotoResult.Status)
            { 
                // Here Turl fills SFURL and Surl fills CSFURL; the server's photo id is stored
                // next.
                FillImageURLInfo(args.m_sUploadFilePath, 
                                    uploadPhotoResult.Ourl,
                                    uploadPhotoResult.Murl,
                                    uploadPhotoResult.Turl,
                                    uploadPhotoResult.Surl);
                FillPhotoID(args.m_sUploadFilePath, uploadPhotoResult.Id);
            }

            if (!string.IsNullOrEmpty(args.m_sUploadFilePath))
            {
                RemovePhotofromUploadList(args.m_sUploadFilePath);
            }
        }

        /// <summary>
        /// 当印象派执行的创建相册成功后的回调
        /// </summary>
        /// <param name="args"></param>
        protected void AddAlbumFinished(DelegateBasePostArgs args)
        {
            // Any other argument type makes the cast null, nothing is done, and the task keeps
            // waiting.
            DeleagtePrintCreateAlbumResponseArgs ArgResponse = args as DeleagtePrintCreateAlbumResponseArgs;

            if (ArgResponse != null)
            {
                DeleagtePrintCreateAlbumResponseArgs ArgResponseTemp = ArgResponse as DeleagtePrintCreateAlbumResponseArgs;
                if (ArgResponseTemp.m_IsSuccess)
                {

                    // The new album is added to the local album data with the name, description
                    // and auth from the reply and the current time for both timestamps, before any
                    // upload into it.
                    NetAlbumDataOperations.AddNetAlbumNode(ArgResponseTemp.m_lAlbumID,
                        ArgResponseTemp.m_NewAlbumArgs.m_sAlbumName,
                        ArgResponseTemp.m_NewAlbumArgs.m_sDesc,
                        ArgResponseTemp.m_NewAlbumArgs.m_Auth,
                        0,
                        string.Empty,
                        PhoebeGlobalUtil.GetTimeToLong(),
                        PhoebeGlobalUtil.GetTimeToLong(),
                        1);

                    // Unlike the existing-album branch in PerformTask, these uploads use
                    // OperationType.PrintPhoto; results still come back through
                    // PrintUploadFinished.
                    NetAlbumUploadHelper.UniqueInstance.ExecuteUploadPhotosToAlbum(new System.Guid(taskName),
                        m_PrepareToUploadPhotoList,
                        ArgResponseTemp.m_lAlbumID,
                        OperationType.PrintPhoto,
                        m_printSetupWinData.UploadOriPhoto,
                        new PrintUploadPhotoCallBack(PrintUploadFinished));

                }
                else
                {
                    // Album creation failed: the task is aborted, stores NoExcute and does not
                    // raise OnFinished.
                    Abort();
                }
            }

        }
        /// <summary>
        /// 上传照片失败回调函数
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="errCode"></param>
        /// <param name="requestData"></param>
        /// <param name="args"></param>
        private void UploadPhoto_Err(System.Guid GID, ErrorCode errCode, RequestData requestData, UploadPhotoArgs args)
        {
            if (bIsFinished)
                return;

            switch (errCode)
            {
                case ErrorCode.NetWorkDisable:
                    break;
                case ErrorCode.Err_UploadFilePhotoLocked:
                    {
                        break;
                    }
                case ErrorCode.Err_UploadFilePhotoCountLimit:
                    {
                        break;
                    }
                default:
                    {
                        if (!string.IsNullOrEmpty(args.m_sUploadFilePath))
                        {
                            RemovePhotofromUploadList(args.m_sUploadFilePath);
                        }
                        break;
                    }

            }
        }

        #endregion

        #region 印象派返回函数

        /// <summary>
        /// 上传XML信息失败回调
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="errCode"></param>
        /// <param name="requestData"></param>
        /// <param name="tag"></param>
        private void SendXmlString_DealError(System.Guid GID, ErrorCode errCode, RequestData requestData, string tag)
        {
            // Shows the XML error; its Retry restarts from the preview merge and upload, not from
            // the XML send alone.
            ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendXMLinfoError, errCode);
        }

        /// <summary>
        /// 上传XML信息（匿名用户）成功回调
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="responseData"></param>
        /// <param name="tag"></param>
        private void SendXmlStringbyAnony_Response(System.Guid GID, ResponseData responseData, string tag)
        {
            // A null result, an empty string or the reply "0" all count as a failed send and show
            // the XML error dialog.
            byte[] data = PELVITIXCommunication.UniqueInstance.DecompressByteArray(responseData);
            string sPphoto = string.Empty;

            string sURL = "";               //印象派要求返回的用户访问地址
            if (data == null)
            {
                ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendXMLinfoError, ErrorCode.Err_DataProcessError);
                return;
            }

            string sResponse = System.Text.Encoding.UTF8.GetString(data);

            if (string.IsNullOrEmpty(sResponse) ||  sResponse == "0")
            {
                //所发送的XML信息上传失败，此时提示用户重试或者取消
                ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendXMLinfoError, ErrorCode.Err_DataProcessError);
                return;
            }

            // The pphoto id is the text after the first "=": a reply "id=123" gives "123". A reply
            // without "=" makes IndexOf return -1, so the whole reply is used.
            sPphoto = sResponse.Substring(sResponse.IndexOf("=") + 1);
            
            // Without the tag nothing is set or opened, but the lines below still persist whatever
            // m_excuteState already held.
            PELVITIXCommunicationCallbackTag sendTag = responseData.DataRequestToResponse as PELVITIXCommunicationCallbackTag;
            if (sendTag != null)
            {
                // UrlEncode writes spaces as "+" and a literal "+" as "%2b", so the Replace turns
                // only encoded spaces into "%20": "a b" becomes "a+b" and then "a%20b".
                sendTag.sToken = HttpUtility.UrlEncode(sendTag.sToken);
                sendTag.sToken = sendTag.sToken.Replace("+","%20");
                sURL = string.Format(m_GotoUrlbyAnony, sPphoto, sendTag.sToken);

                //设置打印工程的访问地址
                m_printphotolist.isAnonyCommuniwithPELVITIX = ((int)AnonyNetUser.YES).ToString();
                m_excuteState = PrintProjectExecuteStates.UploadZenvalorAddress;
                m_printphotolist.pphoto = sPphoto;
                // The pphoto id, the anonymous flag and the URL are all persisted so PerformTask
                // can reopen the same URL after a restart.
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectPphoto(m_printphotolist.guid, sPphoto);
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectIsAnonywithPELVITIX(m_printphotolist.guid, m_printphotolist.isAnonyCommuniwithPELVITIX);
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectURL(m_printphotolist.guid, sURL);

                // Opening the page also starts the poll. If the launch fails, the error dialog
                // sets m_excuteState to NoExcute, so the lines below persist NoExcute instead.
                StartIEtoPurchase(sURL);
            }
            //更新并持久化打印工程的执行状态
            m_printphotolist.ExcuteState = ((int)m_excuteState).ToString();
            // The in-memory string and the persisted record both get the same stage.
            PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(m_printphotolist.guid, (PrintProjectExecuteStates)m_excuteState);
        }

        /// <summary>
        /// 上传XML信息（登录印象派）成功回调
        /// </summary>
        /// <param name="GID"></param>
        /// <param name="responseData"></param>
        /// <param name="tag"></param>
        private void SendXmlStringbyUser_Response(System.Guid GID, ResponseData responseData, string tag)
        {
            byte[] data = PELVITIXCommunication.UniqueInstance.DecompressByteArray(responseData);
            string sPphoto = string.Empty;

            string sURL = "";               //印象派要求返回的用户访问地址
            if (data == null)
            {
                ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendXMLinfoError, ErrorCode.Err_DataProcessError);
                return;
            }

            string sResponse = System.Text.Encoding.UTF8.GetString(data);

            if (string.IsNullOrEmpty(sResponse) ||  sResponse == "0")
            {
                //所发送的XML信息上传失败，此时提示用户重试或者取消
                ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendXMLinfoError, ErrorCode.Err_DataProcessError);
                return;
            }

            sPphoto = sResponse.Substring(sResponse.IndexOf("=") + 1);
            
            PELVITIXCommunicationCallbackTag sendTag = responseData.DataRequestToResponse as PELVITIXCommunicationCallbackTag;
            // Same handling as the anonymous reply, but the URL carries the user name and the raw
            // token is kept for polling.
            if (sendTag != null)
            {
                // the purchase-state poll asks with the user's token
                m_sToken = sendTag.sToken;
                sendTag.sToken = HttpUtility.UrlEncode(sendTag.sToken);
                sendTag.sToken = sendTag.sToken.Replace("+", "%20");
                sURL = string.Format(m_GotoUrlbyUser, sendTag.sUserName, sendTag.sUserName, sPphoto, sendTag.sToken);

                //设置打印工程的访问地址
                m_printphotolist.isAnonyCommuniwithPELVITIX = ((int)AnonyNetUser.NO).ToString();
                m_excuteState = PrintProjectExecuteStates.UploadZenvalorAddress;
                m_printphotolist.pphoto = sPphoto;
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectPphoto(m_printphotolist.guid, sPphoto);
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectIsAnonywithPELVITIX(m_printphotolist.guid, m_printphotolist.isAnonyCommuniwithPELVITIX);
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectURL(m_printphotolist.guid, sURL);

                StartIEtoPurchase(sURL);
            }
            //更新并持久化打印工程的执行状态
            m_printphotolist.ExcuteState = ((int)m_excuteState).ToString();
            PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(m_printphotolist.guid, (PrintProjectExecuteStates)m_excuteState);
        }
        #endregion

        #region 错误处理
        /// <summary>
        /// 印象派执行任务遇到错误后显示错误对话框
        /// </summary>
        /// <param name="errorType"></param>
        /// <param name="errCode"></param>
        private void ErrorTipDialogDisplay(CommuwithPELVITIXErrorType errorType, ErrorCode errCode)
        {
            // Builds a title from the error type and a detail from the error code, shows the
            // dialog, and then always finishes the task.
            string sErrorDes = string.Empty;
            string sConcreteDes = string.Empty;

            // An error type not listed returns at once, with no dialog and without finishing the
            // task.
            switch (errorType)
            {
                case CommuwithPELVITIXErrorType.SendPreviewError:
                    {
                        sErrorDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_SendPreviewPhotoError");
                        break;
                    }
                case CommuwithPELVITIXErrorType.SendXMLinfoError:
                    {
                        sErrorDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_SendPrintXMLError");
                        break;
                    }
                case CommuwithPELVITIXErrorType.GetCookiesError:
                    {
                        sErrorDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_GetIdError");
                        break;
                    }
                case CommuwithPELVITIXErrorType.OpenIEError:
                    {
                        sErrorDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_OpenIEError");
                        break;
                    }
                case CommuwithPELVITIXErrorType.XMLinfoTooLarge:
                    {
                        sErrorDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_SendPreviewPhotoError_tooLarge");
                        break;
                    }
                default:
                    return;
            }

            // Codes not listed leave the detail text empty, just as RET_OK does.
            switch (errCode)
            {
                case ErrorCode.RET_OK:
                    {
                        sConcreteDes = "";
                        break;
                    }
                case ErrorCode.IOError:
                    {
                        sConcreteDes = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_FileUsedError");

                        break;
                    }
                case ErrorCode.Error_DiskFullSpace:
                    {
                        sConcreteDes = PhoebeGlobalUtil.GetStringByID("SID_DiskSpace_TranDiskSpaceNotEnough");
                        break;
                    }
                case ErrorCode.NetWorkDisable:
                    {
                        sConcreteDes = PhoebeGlobalUtil.GetStringByID("SID_NetErrorInfo_Tip");
                        break;
                    }
                case ErrorCode.Err_DataProcessError:
                    {
                        sConcreteDes = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
                        break;
                    }
                case ErrorCode.NotFound:
                    {
                        sConcreteDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_LocalFileNotFound");
                        break;
                    }
                default:
                    break;
            }

            // When no WPF application is running no dialog appears, but the task still finishes
            // below.
            if (Application.Current != null)
            {
                // The window is built through the application's dispatcher so it lives on the UI
                // thread whichever thread reports the error.
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, (ThreadStart)delegate
                {
                    // A browser launch failure offers OK only; every other error type offers Retry
                    // and Cancel.
                    if (errorType == CommuwithPELVITIXErrorType.OpenIEError)
                    {
                        MsgBoxWindow wndMsgBox = new MsgBoxWindow("", sErrorDes, sConcreteDes,
                                                "",
                                                "",
                                                PhoebeGlobalUtil.GetStringByID("SID_Public_OK"),
                                                "");

                        wndMsgBox.Owner = Application.Current.MainWindow;
                        wndMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                        wndMsgBox.ShowMsgBox(true);
                    }
                    else
                    {
                        MsgBoxWindow wndMsgBox = new MsgBoxWindow("", sErrorDes, sConcreteDes,
                                        "",
                                        "",
                                        PhoebeGlobalUtil.GetStringByID("SID_Public_Retry"),
                                        PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));

                        wndMsgBox.Owner = Application.Current.MainWindow;
                        wndMsgBox.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                        bool? bRet = wndMsgBox.ShowMsgBox(true);
                        // Retry always restarts at the preview merge and upload, whatever step
                        // failed, and picks user or anonymous by the current login.
                        if (bRet == true)
                        {

                            if (AccountInfo.IsLoginIn())
                            {
                                UploadPreviewPhoto(false, AccountInfo.m_sFullusername, AccountInfo.token);
                            }
                            else
                            {
                                UploadPreviewPhoto(true, PELVITIXCommunication.UniqueInstance.m_sAnonyTempName, PrintProjectOperationManager.UniqueInstance.GetCookies());
                            }
                        }
                    }

                });
            }

            //结束任务
            bIsFinished = true;
            
            //执行状态变为NoExcute
            m_excuteState = PrintProjectExecuteStates.NoExcute;
            // The stored state goes back to NoExcute so the project can be chosen again.
            PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(m_printphotolist.guid, PrintProjectExecuteStates.NoExcute);
            OnFinished();
            
        }
        #endregion

        #region 内部方法

        /// <summary>
        /// 转化XML数据为文件流string
        /// </summary>
        /// <param name="m_finalPrintProject"></param>
        /// <returns></returns>
        public string XMLinfotoString(PrintProjectXML m_finalPrintProject)
        {
            // A StringWriter reports UTF-16, so XmlSerializer writes encoding="utf-16" in the XML
            // declaration; the string is sent as it is.
            string sXMLinfo = null;

            using (StringWriter writer = new StringWriter())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(PrintProjectXML));
                serializer.Serialize(writer, m_finalPrintProject);
                sXMLinfo = writer.ToString();
            }
            return sXMLinfo;
        }


        /// <summary>
        /// 向打印工程中填入照片原图片的URL信息
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="sOurl"></param>
        /// <param name="sMurl"></param>
        /// <param name="sSurl"></param>
        /// <param name="sCSurl"></param>
        public void FillImageURLInfo(string sPath, string sOurl, string sMurl, string sSurl, string sCSurl)
        {
            // The http prefix is put in front of each URL as given, so an empty URL becomes the
            // prefix alone.
            foreach (PrintPhotoProduct photoItem in ProductsOfFile(sPath))
            {
                photoItem.info.pages.pageinfo.image.OFURL = m_HttpHead + sOurl;
                photoItem.info.pages.pageinfo.image.MFURL = m_HttpHead + sMurl;
                photoItem.info.pages.pageinfo.image.SFURL = m_HttpHead + sSurl;
                photoItem.info.pages.pageinfo.image.CSFURL = m_HttpHead + sCSurl;
            }
        }

        /// <summary>
        /// 向打印工程中填入照片id
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="lId"></param>
        public void FillPhotoID(string sPath, long lId)
        {
            // The same id goes into every product using the path, in both projects.
            foreach (PrintPhotoProduct photoItem in ProductsOfFile(sPath))
            {
                photoItem.info.pages.pageinfo.image.photoid = lId;
            }
        }

        /// <summary>
        /// Every product that uses the file (the same source file can appear in several), in the
        /// project kept and in the one sent (a copy made when the task starts).
        /// </summary>
        private IEnumerable<PrintPhotoProduct> ProductsOfFile(string sPath)
        {
            // An iterator: nothing runs until the caller loops over it, and the kept project is
            // visited before the copy.
            foreach (PrintProjectXML project in new PrintProjectXML[] { m_printphotolist, m_finalPrintProject })
            {
                foreach (PrintPhotoCart cartItem in project.Carts)
                {
                    foreach (PrintPhotoProduct photoItem in cartItem.m_printphotoproducts)
                    {
                        // Matching is exact string equality on oriFilaPath; paths that differ only
                        // in case or separators do not match.
                        if (photoItem.oriFilaPath == sPath)
                        {
                            yield return photoItem;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 向打印工程中填入合成的预览图片的URL
        /// </summary>
        /// <param name="sPreview"></param>
        public void FillPreview(string sPreview)
        {
            // the project kept and the one sent both get it
            FillPreview(m_printphotolist, sPreview);
            FillPreview(m_finalPrintProject, sPreview);
        }

        /// <summary>
        /// Only the first product whose path matches MergePhoto's source gets the preview; the
        /// return ends the search across all carts of this project.
        /// </summary>
        private void FillPreview(PrintProjectXML project, string sPreview)
        {
            foreach (PrintPhotoCart cartItem in project.Carts)
            {
                foreach (PrintPhotoProduct photoItem in cartItem.m_printphotoproducts)
                {
                    if (photoItem.oriFilaPath == m_SaveMergedPhotoOriPath)
                    {
                        photoItem.preview = sPreview;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 添加上传文件列表
        /// </summary>
        public void AddUploadFile(UploadPhotoType uploadtype)
        {
            // The queue is built from the copy, so pixel sizes changed here end up in the sent XML
            // while the kept project keeps its originals.
            foreach (PrintPhotoCart cartItem in m_finalPrintProject.Carts)
            {
                // Each cart is walked from its end, so for a path used by several products the
                // first product met this way decides the width and height queued for it.
                for (int count = cartItem.m_printphotoproducts.Count - 1; count >= 0; count--)
                {
                    PrintPhotoProduct photoItem = cartItem.m_printphotoproducts[count] as PrintPhotoProduct;
                
                    //印象派要求传EXIF图片在印象派上不会被打印，所以不要发送EXIF数据
                    if ((AlbumType)photoItem.oriAlbumType == AlbumType.EXIF)
                    {
                        // EXIF products are never queued, so no upload callback gives them a URL.
                        continue;
                    }

                    //PrintPhoto模式下，大图不需要压缩，小图压成大图尺寸，这样对于用户体验比较好，
                    //但是对于扩印结果将是和小图一致，相当于不分模式都压，这样可以最多减小一半的数据量
                    if (uploadtype == UploadPhotoType.COMMON
                        && (photoItem.info.pages.pageinfo.image.Pixwidth > photoItem.info.pages.pageinfo.Width
                        && photoItem.info.pages.pageinfo.image.Pixheight > photoItem.info.pages.pageinfo.Height)
                        )
                    {
                        // Example: a 4000x3000 pixel image on an 1800x1200 page passes both tests,
                        // and its pixel size is replaced by the image's Width and Height,
                        // truncated to int; a 1000x3000 image fails the width test and keeps its
                        // size.
                        photoItem.info.pages.pageinfo.image.Pixwidth = (int)photoItem.info.pages.pageinfo.image.Width;
                        photoItem.info.pages.pageinfo.image.Pixheight = (int)photoItem.info.pages.pageinfo.image.Height;
                    }

                    //生成上传参数
                    PrintUploadFileParam fileParam = new PrintUploadFileParam();

                    fileParam.sFilePath = photoItem.oriFilaPath;
                    fileParam.iWidth = (int)photoItem.info.pages.pageinfo.image.Pixwidth;
                    fileParam.iHeight = (int)photoItem.info.pages.pageinfo.image.Pixheight;

                    // m_UploadPhotoPathList holds the pending paths and is shrunk by callbacks and
                    // deletes; m_PrepareToUploadPhotoList keeps the parameters handed to the
                    // upload helpers.
                    if (!m_UploadPhotoPathList.Contains(photoItem.oriFilaPath))
                    {
                        m_UploadPhotoPathList.Add(photoItem.oriFilaPath);
                        m_PrepareToUploadPhotoList.Add(fileParam);
                    }
                }
            }
        }

        /// <summary>
        /// 处理打印工程，将无效的影集或者底片过滤掉。
        /// </summary>
        public void CollectPrintInfo()
        {
            // Works on the copy only; DelPrintPhoto then brings the kept project in line and
            // removes the path from the pending list.
            foreach (PrintPhotoCart cartItem in m_finalPrintProject.Carts)
            {
                //没有上传成功（没有原图URL）的照片从打印工程中删除
                for (int count = cartItem.m_printphotoproducts.Count - 1; count >= 0; count--)
                {
                    PrintPhotoProduct photoItem = cartItem.m_printphotoproducts[count] as PrintPhotoProduct;

                    // Only an exact empty string counts as missing: a null OFURL does not match,
                    // and that product is kept.
                    if (null != photoItem && string.Empty == photoItem.info.pages.pageinfo.image.OFURL)
                    {
                        DelPrintPhoto(photoItem.oriFilaPath);
                    }
                }
            }
        }

        /// <summary>
        /// 用户自己删除图片后的操作函数
        /// </summary>
        /// <param name="sPath"></param>
        public void DeletePhotobyUser(string sPath)
        {
            // Deleting a pending photo removes its path as well, so when it was the last one the
            // check that follows can start the send.
            DelPrintPhoto(sPath);
            CheckIfFinishandDoSend();
        }

        /// <summary>
        /// 删除一个照片处理
        /// </summary>
        /// <param name="sPath"></param>
        private void DelPrintPhoto(string sPath)
        {
            PrintPhotoProduct photoItem = null;

            try
            {
                // The manager removes the path from the copy; the kept project is then brought in
                // line in one of the two ways below.
                PrintProjectOperationManager.UniqueInstance.DeletePhotoinPrintProject(sPath, m_finalPrintProject);

                // In COMMON mode AddUploadFile may have reduced pixel sizes in the copy, so
                // matching products are removed from the kept project one by one, which keeps its
                // original sizes; in other modes the copy is copied back whole.
                if (m_printSetupWinData.UploadOriPhoto == UploadPhotoType.COMMON)
                {
                    foreach (PrintPhotoCart cartItem in m_printphotolist.Carts)
                    {
                        for (int count = cartItem.m_printphotoproducts.Count - 1; count >= 0; count--)
                        {
                            photoItem = cartItem.m_printphotoproducts[count] as PrintPhotoProduct;

                            if (sPath == photoItem.oriFilaPath)
                            {
                                cartItem.m_printphotoproducts.Remove(photoItem);
                            }
                        }
                    }
                }
                else
                {
                    m_printphotolist.Copy(m_finalPrintProject);
                }
                //删除已经上传的
                RemovePhotofromUploadList(sPath);

                // Totals are taken from the copy as DeletePhotoinPrintProject left them, so both
                // projects report the same counts and price.
                m_printphotolist.TotalProductCount = m_finalPrintProject.TotalProductCount;
                m_printphotolist.TotalPrintCount = m_finalPrintProject.TotalPrintCount;
                m_printphotolist.TotalPrice = m_finalPrintProject.TotalPrice;
            }
            catch (Exception ){}
        }

        /// <summary>
        /// 合并打印图片与底片图像为一张预览图
        /// </summary>
        /// <returns></returns>
        private bool MergePhoto()
        {
            try
            {
                // The file is named after taskName, so each task has its own temp preview path
                // under the app-data folder.
                m_SaveMergedPhoto = PhoebeGlobalUtil.GetAppDataPath() + @"\temp\" + taskName + ".jpg";
                PrintPhotoProduct photoItem = null;
                // Uses the first cart that has products and whose first product has a source path;
                // the other products in that cart are never tried.
                foreach (PrintPhotoCart cartItem in m_finalPrintProject.Carts)
                {
                    if (cartItem.m_printphotoproducts.Count > 0)
                    {
                        photoItem = cartItem.m_printphotoproducts[0] as PrintPhotoProduct;
                        if (photoItem != null && photoItem.oriFilaPath != null && photoItem.oriFilaPath != string.Empty)
                        {
                            m_SaveMergedPhotoOriPath = photoItem.oriFilaPath;
                            // The project's photo is merged onto the cover image from the app's
                            // sysimage folder with fixed placement arguments, and MergeBitmaps'
                            // bool result becomes this method's result.
                            return PhoebeGlobalImage.MergeBitmaps(PhoebeGlobalUtil.GetAppPath() + @"\sysimage\PrintCover.jpg", photoItem.oriFilaPath,
                                                                 m_SaveMergedPhoto, 14, 13, 77, 52);
                        }
                    }
                }

                // No usable product in any cart gives false, which UploadPreviewPhoto reports as
                // an XML-send error.
                return false;
            }
            catch(Exception )
            {
                // Any exception during the merge also gives false, with the same error dialog.
                return false;
            }
        }
        #endregion

        #region 内部数据

        //用上传的文件组织的上传参数
        private List<PrintUploadFileParam> m_PrepareToUploadPhotoList = new List<PrintUploadFileParam>();

        //要上传的文件列表，仅存原始图片的文件路径
        private List<string> m_UploadPhotoPathList = new List<string>();

        #endregion

        /// <summary>
        /// 打印任务定义
        /// </summary>
        public delegate void PrintTaskFinishDelegate(PrintTaskEventArgs ev);

    }
}
