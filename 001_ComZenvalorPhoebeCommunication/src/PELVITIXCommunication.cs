/*
 * Talks to the photo-print web service: it fetches the print parameter file, gets an anonymous
 * token, uploads a merged preview photo and the print settings either anonymously or as a
 * logged-in user, and then follows an order's state. Each request method wraps response and error
 * delegates in a Callback and a RequestData, lets a ServerAPILib encoder fill the request,
 * attaches a PELVITIXCommunicationCallbackTag with the project GUID, token and state, and queues
 * it on ThreadsManager. Replies come back through that tag; a state reply is mapped, stored and
 * may lead to a purchase check, a queued PrintTask or the order list page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;
using System.Windows;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.Windows.Threading;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class PELVITIXCommunication
    {
        #region 类成员变量
        public string m_sAnonySendXMLTag = "AnonySendXmlString";
        public string m_sLoggedSendXMLTag = "LoggedSendXmlString";

        /// <summary>
        /// Only the text up to and including the last '=' is used: GetPurchasedProjStabyOrderNum
        /// appends the order number there and drops everything after it.
        /// </summary>
        public string m_sQueryURL = "http://photoprint.example/query.do?action=query&sc=335Z/6P";
        /// <summary>
        /// PayOrderedProj fills the first two slots with the corrected user name and the third with
        /// the login token.
        /// </summary>
        public string m_sOrderListURLbyUser = "http://photoprint.example/my/order/{0}/?u={1}&NTES_SESS={2}&from=phoebe";
        /// <summary>
        /// PayOrderedProj fills the first two slots with m_sAnonyTempName and the third with the
        /// stored cookies.
        /// </summary>
        public string m_sOrderListURLbyAnnoy = "http://photoprint.example/my/order/{0}/?u={1}&annoy={2}&from=phoebe";

        public string m_sAnonyTempName = "yxpuser";
        public string m_stokenTag = "NTES_SESS";

        public string m_sStatisticTag = "&from=phoebe";

        /// <summary>
        /// Set as HTTPHost on the GET requests built by AskPrintParam, GetPrintProjectPurchaseState
        /// and GetPrintProjectState.
        /// </summary>
        static private string m_sPelvitixHostPath = "photoprint.example/files/print.xml";

        //xml存储路径
        static private string s_XmlFilePath = PhoebeGlobalUtil.GetAppDataPath() + @"\PrintParam.xml";

        #endregion

        #region 构造和实例

        /// <summary>
        /// Private, so the only instance is the one UniqueInstance creates.
        /// </summary>
        private PELVITIXCommunication()
        {
        }
        private static volatile PELVITIXCommunication instance = null;
        private static object syncRoot = new object();

        public static PELVITIXCommunication UniqueInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // The inner test stops two threads that both passed the outer null check
                        // from each creating an instance.
                        if (instance == null)
                        {
                            instance = new PELVITIXCommunication();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion

        #region 询问打印参数和询问Token
        //请求print.xml文档
        public void AskPrintParam(NetCallBackDelegate_Response NetCallBackResponse, NetCallBackDelegate_Error NetCallBackError)
        {
            //构造下载文件目的
            Guid taskGuid = Guid.NewGuid();
            // The caller's delegates receive the downloaded parameter file or the error. This
            // method only queues the request and returns before any network work happens.
            Callback callbackFunc = new Callback();
            callbackFunc.AddErrorDelegate(NetCallBackError);
            callbackFunc.AddResponseDelegate(NetCallBackResponse);
            RequestData requestData = null;
            try
            {
                //准备请求数据
                requestData = new RequestData(taskGuid, callbackFunc);
                requestData.httpHead.HTTPHost = m_sPelvitixHostPath;
                requestData.httpHead.HTTPMethod = "GET";
                //这种传输方式仅用于获取print.xml
                requestData.TransportType = TransType.DownloadData;
            }
            catch (Exception e)
            {
                requestData.CallbackFunc.ExecuteErrorDelegate(requestData.guid, ErrorCode.NetWorkDisable, requestData);
                return;
            }

            // Any failure in the try above returns early, so requestData is non-null here when the
            // request is handed to the assistant transfer queue.
            if (requestData != null)
            {
                //发布传输进程
                ThreadsManager.ThreadsManager.AssistantTrans(requestData);
             }

        }


        //请求匿名的Token，用于匿名上传预览照片
        public void AnonymityAskToken(NetCallBackDelegate_Response NetCallBackResponse, NetCallBackDelegate_Error NetCallBackError)
        {
            // Unlike AskPrintParam, which creates a new GUID, this request and the later ones are
            // built with default(Guid).
            Guid taskGuid = default(Guid);
            Callback callbackFunc = new Callback();
            callbackFunc.AddErrorDelegate(NetCallBackError);
            callbackFunc.AddResponseDelegate(NetCallBackResponse);
            RequestData requestData = new RequestData(taskGuid, callbackFunc);
            // If the encoder cannot build the anonymous-user request, an error dialog is shown and
            // the caller's error delegate is never called.
            bool bRes = ServerAPILib.EncodeGetAnonymousUser(requestData);
            if (bRes == false)
            {
                ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.GetCookiesError, ErrorCode.NetWorkDisable);
                return;
            }
            // This request is queued through OtherAPI, while the other requests here go through
            // AssistantTrans.
            ThreadsManager.ThreadsManager.OtherAPI(requestData);
        }

        #endregion

        #region 匿名发送预览图片到照片打印网站转换成打印产品

        //匿名发送预览照片给打印网站
        public void UploadPreviewPhotobyAnony(NetCallBackDelegate_Response NetCallBackResponse, NetCallBackDelegate_Error NetCallBackError, PELVITIXCommunicationParam commuData)
        {
            Guid taskGuid = default(Guid);
            Callback callbackFunc = new Callback();
            callbackFunc.AddErrorDelegate(NetCallBackError);
            callbackFunc.AddResponseDelegate(NetCallBackResponse);

            // The request is built with the merged-photo path from commuData and is sent as form
            // data.
            RequestData requestData = new RequestData(taskGuid, commuData.sSaveMergedPhoto, callbackFunc);
            requestData.TransportType = TransType.PostFormData;
            bool bRes = false;
            // The anonymous encoder takes the raw token, while the logged-in variant below takes
            // it wrapped as token="...".
            bRes = ServerAPILib.EncodeAnonymouseUploadSinglePhoto(requestData, commuData.sToken);
            // The tag is created and attached before the encoder result is checked. On failure,
            // the request is dropped after an error dialog and the caller's delegates never fire.
            PELVITIXCommunicationCallbackTag commucallbacktag = new PELVITIXCommunicationCallbackTag(taskGuid);
            commucallbacktag.bIsAnonyUpload = commuData.bIsAnonyUpload;

            requestData.DataRequestToResponse = commucallbacktag;

            if (bRes == false)
            {
                ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendXMLinfoError, ErrorCode.NetWorkDisable);
                return;
            }
            ThreadsManager.ThreadsManager.AssistantTrans(requestData);
        }


        //发送预览图片给打印网站
        public void UploadPreviewPhotobyUser(NetCallBackDelegate_Response NetCallBackResponse, NetCallBackDelegate_Error NetCallBackError, PELVITIXCommunicationParam commuData)
        {
            Guid taskGuid = default(Guid);
            Callback callbackFunc = new Callback();
            callbackFunc.AddErrorDelegate(NetCallBackError);
            callbackFunc.AddResponseDelegate(NetCallBackResponse);
            RequestData requestData = new RequestData(taskGuid, commuData.sSaveMergedPhoto, callbackFunc);
            requestData.TransportType = TransType.PostFormData;
            bool bRes = false;
            // The user name goes through LoginAssistant.GetRightName, and the token is wrapped in
            // quotes; e.g. the token abc becomes the text token="abc".
            bRes = ServerAPILib.EncodeUploadSinglePhoto(requestData, LoginAssistant.GetRightName(commuData.sUserName), "token=\"" + commuData.sToken + "\"");
            PELVITIXCommunicationCallbackTag commucallbacktag = new PELVITIXCommunicationCallbackTag(taskGuid);
            commucallbacktag.bIsAnonyUpload = commuData.bIsAnonyUpload;

            requestData.DataRequestToResponse = commucallbacktag;

            if (bRes == false)
            {
               ErrorTipDialogDisplay(CommuwithPELVITIXErrorType.SendXMLinfoError, ErrorCode.NetWorkDisable);
               return;
            }

            ThreadsManager.ThreadsManager.AssistantTrans(requestData);
        }
        #endregion
        #region 向打印网站发送编辑过的打印数据（图片参数和张数）

        //发送匿名用户打印参数
        public void SendProjectXMLInfobyAnony(NetCallBackDelegate_Response NetCallBackResponse, NetCallBackDelegate_Error NetCallBackError, PELVITIXCommunicationParam commuData)
        {
            Guid taskGuid = default(Guid);
            Callback callbackFunc = new Callback();
            callbackFunc.AddErrorDelegate(NetCallBackError);
            callbackFunc.AddResponseDelegate(NetCallBackResponse);

            RequestData requestData = new RequestData(taskGuid, callbackFunc);  
            bool bRes = false;
            // If the encoder fails, this returns silently with no dialog and no delegate call,
            // unlike the upload methods.
            bRes = ServerAPILib.EncodeAnonymouesSendPrintPhotoInfo(requestData, commuData.sToken, commuData.sSendInfo);

            if (bRes == false)
            {
                return;
            }

            // The transport type is set only after a successful encode, and this transport expects
            // a reply to the posted data.
            requestData.TransportType = TransType.PostDataAndRecv;

            PELVITIXCommunicationCallbackTag commucallbacktag = new PELVITIXCommunicationCallbackTag(taskGuid);
            // The tag keeps the user name exactly as given, not corrected, together with the
            // token.
            commucallbacktag.sUserName = commuData.sUserName;
            commucallbacktag.sToken = commuData.sToken;

            requestData.DataRequestToResponse = commucallbacktag;

            ThreadsManager.ThreadsManager.AssistantTrans(requestData);

        }


        //发送登录用户打印参数
        public void SendProjectXMLInfobyUser(NetCallBackDelegate_Response NetCallBackResponse, NetCallBackDelegate_Error NetCallBackError, PELVITIXCommunicationParam commuData)
        {
            Guid taskGuid = default(Guid);
            Callback callbackFunc = new Callback();
            callbackFunc.AddErrorDelegate(NetCallBackError);
            callbackFunc.AddResponseDelegate(NetCallBackResponse);

            RequestData requestData = new RequestData(taskGuid, callbackFunc);
            bool bRes = false;
            // The name sent here and the one stored in the tag below both come from GetRightName,
            // so the response handler sees the same name the server received.
            bRes = ServerAPILib.EncodeSendPrintPhotoInfo(requestData, LoginAssistant.GetRightName(commuData.sUserName), "token=\"" + commuData.sToken + "\"", commuData.sSendInfo);

            if (bRes == false)
            {
                return;
            }

            requestData.TransportType = TransType.PostDataAndRecv;

            PELVITIXCommunicationCallbackTag commucallbacktag = new PELVITIXCommunicationCallbackTag(taskGuid);
            commucallbacktag.sUserName = LoginAssistant.GetRightName(commuData.sUserName);
            commucallbacktag.sToken = commuData.sToken;

            requestData.DataRequestToResponse = commucallbacktag;

            ThreadsManager.ThreadsManager.AssistantTrans(requestData);
        }
        #endregion
        #region 获取订单支付状态

        //查询打印项目的购买状态
        private void GetPrintProjectPurchaseState(string sProjectId, string sToken)
        {
            // Asks whether the project can be paid for. The result goes to
            // GetPrintProjectPurchaseState_Response or GetPrintProjectPurchaseState_DealError,
            // never back to the caller.
            bool bGetPurchaseInit = false;
            Guid taskGuid = default(Guid);
            Callback callbackFunc = new Callback();
            callbackFunc.AddErrorDelegate(GetPrintProjectPurchaseState_DealError);
            callbackFunc.AddResponseDelegate(GetPrintProjectPurchaseState_Response);

            RequestData requestData = null;
            try
            {
                requestData = new RequestData(taskGuid, callbackFunc);
                requestData.httpHead.HTTPHost = m_sPelvitixHostPath;
                requestData.httpHead.HTTPMethod = "GET";
                // The host and the method are set before the encoder runs; the encoder then builds
                // the anonymous or the user form depending on the project's stored flag.
                requestData.TransportType = TransType.CheckProducts;
            }
            catch (Exception e)
            {
                requestData.CallbackFunc.ExecuteErrorDelegate(requestData.guid, ErrorCode.NetWorkDisable, requestData);
                return;
            }

            if (requestData != null)
            {
                PrintProjectXML printProjectXML = PrintProjectOperationManager.UniqueInstance.GetProjectByID(sProjectId);
                // The anonymous branch runs only when isAnonyCommuniwithPELVITIX equals the
                // decimal text of (int)AnonyNetUser.YES; any other value, including null, takes
                // the logged-in branch.
                if ((((int)AnonyNetUser.YES)).ToString() == printProjectXML.isAnonyCommuniwithPELVITIX)
                {
                    // Anonymous projects send the stored cookies in place of a token, together
                    // with the project's pphoto value.
                    bGetPurchaseInit = ServerAPILib.EncodeAnonymouesCheckProducts(requestData, PrintProjectOperationManager.UniqueInstance.GetCookies(), printProjectXML.pphoto);
                }
                else
                {
                    bGetPurchaseInit = ServerAPILib.EncodeCheckProducts(requestData, LoginAssistant.GetRightName(printProjectXML.NetUserName), "token=\"" + sToken + "\"", printProjectXML.pphoto);
                }

                if (bGetPurchaseInit)
                {
                    int nState = 0;
                    PELVITIXCommunicationCallbackTag commucallback = new PELVITIXCommunicationCallbackTag(taskGuid);
                    commucallback.OpType = CommuwithPELVITIXOpType.GETPURCHASESTATE;
                    commucallback.sGuid = printProjectXML.guid.ToString();
                    commucallback.sToken = sToken;
                    try
                    {
                        // A missing, non-numeric, negative or over-65535 state makes UInt16.Parse
                        // throw; the exception is ignored and nState stays 0. For example, "-1"
                        // leaves 0.
                        nState = UInt16.Parse(printProjectXML.ExcuteState);
                    }
                    catch (Exception e)
                    { }
                    commucallback.sExcuteState = (PrintProjectExecuteStates)nState;

                    requestData.DataRequestToResponse = commucallback;
                    //加入传输队列
                    PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(printProjectXML.guid.ToString(), PrintProjectExecuteStates.OrderWaitPuchase);
                    ThreadsManager.ThreadsManager.AssistantTrans(requestData);
                }
            } 
        }
        #endregion

        #region 查询订单支付状态
        /// <summary>
        /// Polls the order state of a print project. The stored state is compared as an integer: 3
        /// first queues the project through SendPrintProjecttoPELVITIX and then still queries,
        /// other values below 4 return at once, and 4 or more go straight to the query. A null
        /// state converts to 0 and returns. A non-numeric state throws, is ignored, and the query
        /// still runs. The reply goes to GetPrintProjectState_Response, where OpType decides
        /// whether follow-up steps run.
        /// </summary>
        public void GetPrintProjectState(PrintProjectXML printProjectXML, string sToken, GetPrintProjectStateOpType OpType)
        {
            try
            {
                int nExcuteState = Convert.ToInt32(printProjectXML.ExcuteState);
                if (nExcuteState == 3)
                {
                    SendPrintProjecttoPELVITIX(printProjectXML.guid);
                }
                else if (nExcuteState < 4)
                {
                    return;
                }
            }
            catch (Exception e)
            { }

            bool bGetPurchaseInit = false;
            Guid taskGuid = default(Guid);
            Callback callbackFunc = new Callback();
            callbackFunc.AddErrorDelegate(GetPrintProjectState_DealError);
            callbackFunc.AddResponseDelegate(GetPrintProjectState_Response);

            RequestData requestData = null;
            try
            {
                requestData = new RequestData(taskGuid, callbackFunc);
                requestData.httpHead.HTTPHost = m_sPelvitixHostPath;
                requestData.httpHead.HTTPMethod = "GET";
                requestData.TransportType = TransType.GetOrderState;
            }
            catch (Exception e)
            {
                requestData.CallbackFunc.ExecuteErrorDelegate(requestData.guid, ErrorCode.NetWorkDisable, requestData);
                return;
            }

            if (requestData != null)
            {
                // This is the same anonymous-or-user choice as in GetPrintProjectPurchaseState. If
                // the encoder fails, nothing is queued and no handler runs.
                if ((((int)AnonyNetUser.YES)).ToString() == printProjectXML.isAnonyCommuniwithPELVITIX)
                {
                    bGetPurchaseInit = ServerAPILib.EncodeAnonymouesGetOrderStatus(requestData, PrintProjectOperationManager.UniqueInstance.GetCookies(), printProjectXML.pphoto);
                }
                else
                {
                    bGetPurchaseInit = ServerAPILib.EncodeGetOrderStatus(requestData, LoginAssistant.GetRightName(printProjectXML.NetUserName), "token=\"" + sToken + "\"", printProjectXML.pphoto);
                }

                if (bGetPurchaseInit)
                {
                    PELVITIXCommunicationCallbackTag commucallback = new PELVITIXCommunicationCallbackTag(taskGuid);
                    commucallback.OpType = CommuwithPELVITIXOpType.GETPROJSTATE;
                    // UserCheckOpType travels in the tag so the response handler can tell an
                    // automatic poll (AutoGetState) from other checks.
                    commucallback.UserCheckOpType=OpType;
                    commucallback.sGuid = printProjectXML.guid.ToString();
                    commucallback.sToken = sToken;
                    requestData.DataRequestToResponse = commucallback;
                    //加入传输队列
                     ThreadsManager.ThreadsManager.AssistantTrans(requestData);
                }
            }  
        }
        #endregion

        #region 获取已购打印项目状态
        //通过订单号拼装URL，调用系统浏览器打开
        //订单已经支付完成，不需要反馈结果
        public void GetPurchasedProjStabyOrderNum(PrintProjectXML printProjectXML)
        {
            //订单号拼装打印产品详情页的URL
            try
            {
                // Keeps the query URL up to and including its last '=' and appends the order
                // number; e.g. a URL ending in sc=X with order 123 becomes one ending in sc=123.
                printProjectXML.URL = m_sQueryURL.Substring(0, m_sQueryURL.LastIndexOf("=") + 1) + printProjectXML.OrderNumber;

                // The URL is saved to the project before the browser starts, so it stays stored
                // even if the launch fails.
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectURL(printProjectXML.guid.ToString(), printProjectXML.URL);
                // The browser path is built from the Program Files folder. Any failure here, such
                // as a missing executable, is swallowed.
                string sAppPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + @"\Internet Explorer\IEXPLORE.EXE";
                // Quotes inside the URL become %22, and the whole URL is wrapped in quotes, so it
                // reaches the browser as one argument.
                System.Diagnostics.Process.Start(sAppPath, "\"" + printProjectXML.URL.Replace("\"", "%22") + "\"");
            }
            catch (Exception e)
            { }
        }

        /// <summary>
        /// Errors from the state poll are ignored, and the project keeps the state it already had.
        /// </summary>
        private void GetPrintProjectState_DealError(Guid GID, ErrorCode errCode, RequestData requestData, string tag)
        {
        }

        private void GetPrintProjectState_Response(Guid GID, ResponseData responseData, string sTag)
        {
            PELVITIXCommunicationCallbackTag commutag = responseData.DataRequestToResponse as PELVITIXCommunicationCallbackTag;
            // The reply is inflated first. A null result means decompression failed, and the
            // handler ends without changing any state.
            byte[] ResByteArray = DecompressByteArray(responseData);
            if (ResByteArray == null)
            {
                return;
            }
            if (commutag != null)
            {
                //先将返回的字节流转化为字符串 
                string sRes = Encoding.UTF8.GetString(ResByteArray);
                //解析返回值
                string seperator = "###";
                // Split treats the characters of "###" as a set, so each '#' separates and empty
                // pieces are dropped; e.g. "-1###A123" gives "-1" and "A123". An empty reply
                // yields no pieces, and sGet[0] then throws before the try.
                string[] sGet = sRes.Split(seperator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                // The first piece is the server's status code, mapped by
                // GetProjectStatebyResponse; unknown codes become Error.
                PrintProjectExecuteStates projState = GetProjectStatebyResponse(sGet[0]);
                try
                {
                    //待支付的话自动发起该订单的购物付款操作

                    if (projState == PrintProjectExecuteStates.OrderWaitPuchase)
                    {
                        // A waiting-for-payment state stops here. On an automatic poll it asks for
                        // the purchase state; otherwise nothing is recorded.
                        if (commutag.UserCheckOpType == GetPrintProjectStateOpType.AutoGetState)
                        {
                            GetPrintProjectPurchaseState(commutag.sGuid, commutag.sToken);
                        }
                        return;
                    }

                    // The second piece is the order id. A reply holding only a status code throws
                    // here, the exception is swallowed, and the state stays unchanged.
                    string sOrderorderId = sGet[1];

                    #region 更新状态和打印状态
                    if ((int)projState != -1)
                    {
                        // The new state and the order number are stored, and automatic polling for
                        // this project is stopped.
                        PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(commutag.sGuid, projState);
                        PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectOrderNumber(commutag.sGuid, sOrderorderId);
                        //停止自动查询订单状态
                        TaskManager.UniqueInstance.StopGetProjectState(commutag.sGuid);
                    }
                    #endregion

                    // a paid order is kept with its order number first, which also ends the polling
                    if (projState == PrintProjectExecuteStates.OrderCompletePurchase)//已支付的话打开订单列表页面
                    {
                        // Only automatic polls open the order list through PayOrderedProj; other
                        // checks just record the state.
                        if (commutag.UserCheckOpType == GetPrintProjectStateOpType.AutoGetState)
                        {
                            PayOrderedProj(commutag.sGuid, commutag.sToken);
                        }
                    }
                }
                catch (Exception e)
                {
                }

            }
       }

        private void GetPrintProjectPurchaseState_DealError(Guid GID, ErrorCode errCode, RequestData requestData, string tag)
        {
            // On a failed purchase-state request, the state saved in the tag is written back and a
            // connection-timeout message is shown.
            PELVITIXCommunicationCallbackTag tag2 = requestData.DataRequestToResponse as PELVITIXCommunicationCallbackTag;
            if (tag2 != null)
            {
                int exState = (int)tag2.sExcuteState;

                GetPurchaseURLerrorDisp(tag2.sGuid, PrintProjectPurchaseURLerrorType.ConnectTimeOut, (PrintProjectExecuteStates)exState);
            }
        }
        private void GetPrintProjectPurchaseState_Response(Guid GID, ResponseData responseData, string sTag)
        {
            // A null result from decompression ends handling, so the project keeps the
            // waiting-for-payment state set before the request.
            byte[] ResByteArray = DecompressByteArray(responseData);
            if (ResByteArray == null)
            {
                return;
            }
            PELVITIXCommunicationCallbackTag PELVITIXTag = responseData.DataRequestToResponse as PELVITIXCommunicationCallbackTag;
            if (PELVITIXTag != null)
            {
                //先将返回的字节流转化为字符串 
                string sRes = Encoding.UTF8.GetString(ResByteArray);
                int exState = 0;
                try
                {
                    //返回0表示获取失败
                    if (sRes.Equals("0"))
                    {
                        // The project is set to Error, and the dialog uses the canceled-project
                        // message.
                        GetPurchaseURLerrorDisp(PELVITIXTag.sGuid, PrintProjectPurchaseURLerrorType.ScriptDataError, PrintProjectExecuteStates.Error);
                        return;
                    }

                    // Any other reply restores the state recorded when the request was sent; the
                    // reply text is not read further.
                    exState = (int)PELVITIXTag.sExcuteState;
                    PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(PELVITIXTag.sGuid, (PrintProjectExecuteStates)exState);

                    //发起购物车支付操作
                    string url = PrintProjectOperationManager.UniqueInstance.GetPurchaseorDetailURL(PELVITIXTag.sGuid);
                    // If the project has no purchase URL, it is queued for sending to the print
                    // service instead of being paid.
                    if (string.IsNullOrEmpty(url))
                    {
                        SendPrintProjecttoPELVITIX(PELVITIXTag.sGuid);
                        return;
                    }

                    // the task started for the payment polls in place of the one that asked
                    TaskManager.UniqueInstance.StopGetProjectState(PELVITIXTag.sGuid);
                    //发起付款
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        // Payment is queued on the UI dispatcher, so PurchasePrintProject runs on
                        // the application thread after this handler returns. With no current
                        // application, the exception lands in the catch below.
                        PurchasePrintProject(PELVITIXTag.sGuid, PELVITIXTag.sToken);
                    }));
   
                }
                catch (Exception e)
                {
                    // Any exception above shows the purchase-init error and writes exState, which
                    // is still 0 if the failure happened before the tag's state was read.
                    GetPurchaseURLerrorDisp(PELVITIXTag.sGuid, PrintProjectPurchaseURLerrorType.GetPurchaseInitError, (PrintProjectExecuteStates)exState);
                }
            }
        }

        #endregion

        #region 购物付款逻辑
        /// <summary>
        /// 发起对项目的付款
        /// </summary>
        /// <param name="sPrintGuid">打印项目ID</param>
        /// <param name="sToken">登陆用户的token,匿名用户的存根cookies</param>
        public static void PurchasePrintProject(string sPrintGuid,string sToken)
        {
            // Looks the project up by id and queues a PrintTask that carries the login token or
            // the anonymous cookies passed as sToken.
            PrintProjectXML xml = PrintProjectOperationManager.UniqueInstance.GetProjectByID(sPrintGuid);

            //开始打印项目的打开并传输图片
            PrintTask task = new PrintTask(null,xml);
            task.m_sToken = sToken;
            TaskManager.UniqueInstance.EnqueueTask(task);
        }
        /// <summary>
        /// 启动订单已传输至服务器操作
        /// </summary>
        /// <param name="sPrintGuid">打印项目ID</param>
        public static void SendPrintProjecttoPELVITIX(string sPrintGuid)
        {
            // Works like PurchasePrintProject, except that m_sToken is not set on the task.
            PrintProjectXML xml = PrintProjectOperationManager.UniqueInstance.GetProjectByID(sPrintGuid);
            PrintTask task = new PrintTask(null, xml);
            TaskManager.UniqueInstance.EnqueueTask(task);
        }
        #endregion
        #region 已购订单支付状态判断操作

        /// <summary>
        /// Opens the order list page for the project in the browser and returns true whenever it
        /// completes. The stored flag picks the template: the anonymous template gets the fixed
        /// anonymous name and the cookies, the user template gets the corrected name and the token.
        /// An empty flag counts as 0, and a value matching neither enum member leaves the unfilled
        /// anonymous template.
        /// </summary>
        private bool PayOrderedProj(string sProjId, string sToken)
        {

            PrintProjectXML projectXml = PrintProjectOperationManager.UniqueInstance.GetProjectByID(sProjId);

            int bIsAnonyCommuniwithPELVITIX = 0;
            string sOrderListUrl = m_sOrderListURLbyAnnoy;
            if (!string.IsNullOrEmpty(projectXml.isAnonyCommuniwithPELVITIX))
            {
                bIsAnonyCommuniwithPELVITIX = Convert.ToInt16(projectXml.isAnonyCommuniwithPELVITIX);
            }
            if (bIsAnonyCommuniwithPELVITIX == (int)AnonyNetUser.YES)
            {
                sOrderListUrl = String.Format(m_sOrderListURLbyAnnoy, m_sAnonyTempName, m_sAnonyTempName, PrintProjectOperationManager.UniqueInstance.GetCookies());
            }
            //已经登录的话
            else if (bIsAnonyCommuniwithPELVITIX == (int)AnonyNetUser.NO)
            {
                string sRightUserName = LoginAssistant.GetRightName(projectXml.NetUserName);
                sOrderListUrl = String.Format(m_sOrderListURLbyUser, sRightUserName, sRightUserName, sToken);
            }

            string sAppPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + @"\Internet Explorer\IEXPLORE.EXE";
            // Exceptions are not caught here. When this is called from
            // GetPrintProjectState_Response, they end up in that method's catch.
            Process.Start(sAppPath, "\"" + sOrderListUrl.Replace("\"", "%22") + "\"");
            return true;
        }

        #endregion
        #region  网络通讯出错提示对话框实现
        //显示网络通讯错误提示
        private void ErrorTipDialogDisplay(CommuwithPELVITIXErrorType errorType, ErrorCode errCode)
        {
            String sErrorDes = String.Empty;
            string sConcreteDes = string.Empty;
            // Only the listed error types have a message; any other type returns without showing a
            // dialog.
            switch (errorType)
            {
                case CommuwithPELVITIXErrorType.SendPreviewError:
                    sErrorDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_SendPreviewPhotoError");
                    break;
                case CommuwithPELVITIXErrorType.SendXMLinfoError:
                    sErrorDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_SendPrintXMLError");
                    break;
                case CommuwithPELVITIXErrorType.GetCookiesError:
                    sErrorDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_GetIdError");
                    break;
                case CommuwithPELVITIXErrorType.OpenIEError:
                    sErrorDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_OpenIEError");
                    break;
                case CommuwithPELVITIXErrorType.XMLinfoTooLarge:
                    sErrorDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_SendPreviewPhotoError_tooLarge");
                    break;
                default:
                    return;
            }

            // An unlisted error code still shows the dialog, just without a detail line.
            switch (errCode)
            {
                case ErrorCode.RET_OK:
                    sConcreteDes = "";
                    break;
                case ErrorCode.NetWorkDisable:
                    sConcreteDes = PhoebeGlobalUtil.GetStringByID("SID_NetErrorInfo_Tip");
                    break;
                case ErrorCode.IOError:
                    sConcreteDes = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_FileUsedError");
                    break;
                case ErrorCode.Error_DiskFullSpace:
                    sConcreteDes = PhoebeGlobalUtil.GetStringByID("SID_DiskSpace_TranDiskSpaceNotEnough");
                    break;
                case ErrorCode.Err_DataProcessError:
                    sConcreteDes = PhoebeGlobalUtil.GetStringByID("SID_TranJobError_ServerError");
                    break;

                case ErrorCode.NotFound:
                    sConcreteDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_LocalFileNotFound");
                    break;
                default:
                    break;
            }

            // The dialog is shown through the application's dispatcher, so this can be called from
            // a network thread. With no running application, nothing is shown.
            if (System.Windows.Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(System.Windows.Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    // A browser-launch failure gets only an OK button; every other listed error
                    // gets Retry and Cancel buttons.
                    if (errorType == CommuwithPELVITIXErrorType.OpenIEError)
                    {
                        MsgBoxWindow msgbox = new MsgBoxWindow("", sErrorDes, sConcreteDes, "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                        msgbox.Owner = Application.Current.MainWindow;
                        msgbox.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                        msgbox.ShowMsgBox(true);
                    }
                    else
                    {
                        MsgBoxWindow msgbox = new MsgBoxWindow("", sErrorDes, sConcreteDes, "", "",PhoebeGlobalUtil.GetStringByID("SID_Public_Retry"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
                        msgbox.Owner = Application.Current.MainWindow;
                        msgbox.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                        bool? bRes = false;
                        bRes = msgbox.ShowMsgBox(true);
                    }
                }));
            }

        }
        #endregion

        #region  辅助函数

        /// <summary>
        /// 从流中按字节读取
        /// </summary>
        /// <param name="stream">流</param>
        /// <param name="buffer">数据容器</param>
        /// <returns></returns>
        private int ReadAllBytesFromStream(Stream stream, byte[] buffer)
        {
            // Reads until the stream reports 0 bytes and returns the total; offset and n always
            // hold the same value. Each Read asks for 100 bytes at offset, so the buffer must have
            // 100 free bytes past offset at every call, or Read throws ArgumentException.
            int offset = 0;
            int n = 0;
            while (true)
            {
                int read = stream.Read(buffer, offset,100);
                if (read == 0)
                {
                    break;
                }
                offset += read;
                n += read;
            }
            return n;
        }

        /// <summary>
        /// 对Gzip压缩的数据流进行解压
        /// </summary>
        public byte[] DecompressByteArray(ResponseData responseData)
        {
            MemoryStream ms = null;
            GZipStream Decompre = null;
            byte[] decompbuff = null;
            try
            {

                // Only a Content-Encoding of exactly "gzip" is inflated. Any other value returns
                // the same response array object unchanged.
                if (responseData.httpHead.ContentEncoding == "gzip")
                {
                    ms = new MemoryStream(responseData.ResponseDataArray);
                    Decompre = new GZipStream(ms, CompressionMode.Decompress);
                    // The buffer holds 102,400 bytes, and each read asks for 100 more. A body
                    // longer than 102,300 bytes therefore makes the final read throw, and the
                    // method logs the error and returns null.
                    byte[] fs = new byte[1024 * 100]; // 100k
                    int nlen = ReadAllBytesFromStream(Decompre, fs);

                    // Only the nlen bytes actually read are copied into a right-sized array.
                    decompbuff = new byte[nlen];
                    Array.Copy(fs, decompbuff, nlen);
                    return decompbuff;
                }
                else
                {
                    return responseData.ResponseDataArray;
                }
            }
            catch (Exception e)
            {
                // Any failure, including corrupt gzip data, is logged and returned as null, which
                // both response handlers treat as a reply to skip.
                PhoebeGlobalTrace.WriteMsgLog(e.Message, true);
                return null;

            }
            finally
            {
                if (Decompre != null)
                {
                    Decompre.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }
            }
        }

        //购买错误的处理
        private void GetPurchaseURLerrorDisp(string projectId, PrintProjectPurchaseURLerrorType errorType, PrintProjectExecuteStates state)
        {
            String sDes = String.Empty;
            // Both branches store the given state; they differ only in the message.
            // ScriptDataError gets the canceled-project text, and every other type gets the
            // generic purchase error.
            if (errorType == PrintProjectPurchaseURLerrorType.ScriptDataError)
            {
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(projectId, state);
                sDes = PhoebeGlobalUtil.GetStringByID("SID_PrintProjectCanceled_GetPurchaseError");
            }
            else
            {
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(projectId, state);
                sDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_GetPurchaseError");
            }

            // Like ErrorTipDialogDisplay, the dialog is shown through the dispatcher only when an
            // application is running.
            if (System.Windows.Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(System.Windows.Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    MsgBoxWindow msgbox = new MsgBoxWindow("", "", sDes, "", "",PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                    msgbox.Owner = Application.Current.MainWindow;
                    msgbox.SetMsgBoxIcon(MsgBoxWindowType.Normal);
                    msgbox.ShowMsgBox(true);
                }));
            }
        }
        #endregion

        #region 各类型的转换

        //获取列表的索引id
        public int GetListIndexbyPhotoSize(PhotoSize size)
        {
            return (int)size;
        }

        //通过纸张大小和纸张材质进行转换
        public int GetProductTypebyPaperType(PhotoSize size, PaperType papertype)
        {
            // Fuji codes equal the size value and Kodak codes are the size plus 10; e.g. size 3
            // gives 3 for Fuji and 13 for Kodak. Any other paper type yields 0.
            if (papertype == PaperType.Type_Fuji)
            {
                return (int)size;
            }
            else if (PaperType.Type_Kodak == papertype)
            {
                return (int)size+10;
            }
            return 0;
        }

        public PhotoSize GetPhotoSizebyProductType(int encodeType)
        {
            // Reverses GetProductTypebyPaperType and drops the paper type: 13 and 3 both give size
            // 3. The reversal holds only while size values stay below 10.
            if (encodeType >= 10)
            {
                return (PhotoSize)(encodeType - 10);
            }
            return (PhotoSize)encodeType;
        }

        //获取尺寸的规格
        public string GetRulyDesbyPhotoSize(PhotoSize photosize, List<PhotoPrintParamItem> PhotoPrintParamList)
        {
            // Scans the whole list and keeps the Desc of the last matching item; returns null if
            // no item's Type matches.
            string strRuler = null;
            foreach (PhotoPrintParamItem item in PhotoPrintParamList)
                if ((int)photosize == item.Type)
                {
                    strRuler = item.Desc;
                }
            return strRuler;
        }

        #endregion

        #region 从响应状态转化。
        //从响应状态转化。
        private PrintProjectExecuteStates GetProjectStatebyResponse(string sRes)
        {
            // Codes match only as exact text, so an empty string or one with spaces goes to the
            // default and becomes Error. Several codes share a state; e.g. 0, 4, 8 and 15 all map
            // to OrderCompletePurchase, and 1 to 3 all map to OrderTransFiniWaitPrint.
            PrintProjectExecuteStates tempState = PrintProjectExecuteStates.NoExcute;

            switch (sRes)
            {
                case ("-1"):
                    {
                        tempState = PrintProjectExecuteStates.OrderWaitPuchase;
                        break;
                    }
                case ("0"):
                    {
                        tempState = PrintProjectExecuteStates.OrderCompletePurchase;
                        break;
                    }
                case ("1"):
                    {
                        tempState = PrintProjectExecuteStates.OrderTransFiniWaitPrint;
                        break;
                    }
                case ("2"):
                    {
                        tempState = PrintProjectExecuteStates.OrderTransFiniWaitPrint;
                        break;
                    }
                case ("3"):
                    {
                        tempState = PrintProjectExecuteStates.OrderTransFiniWaitPrint;
                        break;
                    }
                case ("4"):
                    {
                        tempState = PrintProjectExecuteStates.OrderCompletePurchase;
                        break;
                    }
                case ("5"):
                    {
                        tempState = PrintProjectExecuteStates.OrderCanceled;
                        break;
                    }
                case ("6"):
                    {
                        tempState = PrintProjectExecuteStates.OrderPrintFini;
                        break;
                    }
                case ("7"):
                    {
                        tempState = PrintProjectExecuteStates.Error;
                        break;
                    }
                case ("8"):
                    {
                        tempState = PrintProjectExecuteStates.OrderCompletePurchase;
                        break;
                    }
                case ("15"):
                    {
                        tempState = PrintProjectExecuteStates.OrderCompletePurchase;
                        break;
                    }
                case ("17"):
                    {
                        tempState = PrintProjectExecuteStates.OrderNotExist;
                        break;
                    }
                default:
                    tempState = PrintProjectExecuteStates.Error;
                    break;
            }
            return tempState;

        }
        #endregion
    }
}
