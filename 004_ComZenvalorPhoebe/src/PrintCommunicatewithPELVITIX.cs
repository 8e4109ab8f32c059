/*
 * Keeps the table of print products and their parameters, and helps with the ordering service's
 * responses. The only instance is reached through UniqueInstance. Its constructor loads the table
 * from a cached XML file, or from the embedded default string if there is no file. It publishes
 * the list to FManagerDatas.sg_PhotoPrintParamItemList. AskPrintParam asks the communication layer
 * for fresh parameters. The response is gunzipped if needed, written over the cache file, and then
 * reread and republished through the same loader. Other members map photo sizes, paper types and
 * order status codes to list indexes, product types, descriptions and project states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Web;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    class PrintCommunicatewithPELVITIX
    {
        //易现片发送XML串Tag
        public static string m_sAnonySendXMLTag = "AnonySendXmlString";
        public static string m_sLoggedSendXMLTag = "LoggedSendXmlString";

        //易现片轮询采购订单状态
        private static DispatcherTimer m_tGetPurchaseStateTime = new DispatcherTimer();

        //易现片相关URL以及NTES_SESS 
        //管理URL
        public static string sm_sQueryURL = "http://photoprint.example/query.do?action=query&sc=YOUR_QUERY_SIGNATURE";
        /// <summary>
        /// Composite format templates: {0}, {1} and {2} are filled by the caller. The first takes a
        /// session token and the second an anonymous marker.
        /// </summary>
        public static string sm_sOrderListURLbyUser = "http://photoprint.example/my/order/{0}/?u={1}&NTES_SESS={2}&from=phoebe";
        public static string sm_sOrderListURLbyAnnoy = "http://photoprint.example/my/order/{0}/?u={1}&annoy={2}&from=phoebe";
        public static string sm_sAnonyTempName = "yxpuser";
        public static string sm_stokenTag = "NTES_SESS";
        public static string sm_sStatisticTag = "&from=phoebe";

        /// <summary>
        /// The same path is the write target in AskPrintParam_Response and the read source in
        /// GetPhotoPrintParam, so the cache survives restarts.
        /// </summary>
        private static string sm_XmlFilePath = PhoebeGlobalUtil.GetAppDataPath() + @"\PrintParam.xml";
        //缺省的价格设置的XML信息
        private static string sm_XmlDefault = "<?xml version=\"1.0\" encoding=\"utf-8\"?><list>"
               + "<product type=\"0\" dpi=\"200\" priceFuji=\"0.45\" priceKodak=\"0.60\" width=\"1200\" height=\"800\" sizePercent=\"0.8\" cropPercent=\"0.025\" cmWidth=\"15.2\" cmHeight=\"10.2\" desc=\"6寸\"/>"
               + "<product type=\"1\" dpi=\"200\" priceFuji=\"0.55\" priceKodak=\"0.70\" width=\"1200\" height=\"900\" sizePercent=\"0.8\" cropPercent=\"0.025\" cmWidth=\"15.2\" cmHeight=\"11.4\" desc=\"全景6寸\"/>"
               + "<product type=\"2\" dpi=\"200\" priceFuji=\"0.89\" priceKodak=\"1.00\" width=\"1400\" height=\"1000\" sizePercent=\"0.8\" cropPercent=\"0.025\" cmWidth=\"17.8\" cmHeight=\"12.7\" desc=\"7寸\"/>"
               + "<product type=\"3\" dpi=\"200\" priceFuji=\"1.69\" priceKodak=\"2.00\" width=\"1600\" height=\"1200\" sizePercent=\"0.8\" cropPercent=\"0.025\" cmWidth=\"20.3\" cmHeight=\"15.2\" desc=\"8寸\"/>"
               + "<product type=\"4\" dpi=\"200\" priceFuji=\"3.89\" priceKodak=\"5.00\" width=\"2000\" height=\"1600\" sizePercent=\"0.8\" cropPercent=\"0.025\" cmWidth=\"25.4\" cmHeight=\"20.3\" desc=\"10寸\"/>"
               + "</list>";

        //记录取到的服务器端的打印参数信息
        private List<PhotoPrintParamItem> m_photoPrintParamList = new List<PhotoPrintParamItem>();

        /// <summary>
        /// Holder class whose static initializer builds the single instance. The outer constructor
        /// is private, so UniqueInstance is the only way to obtain it.
        /// </summary>
        private class PrintCommunicatewithPELVITIXCreate
        {
            static internal readonly PrintCommunicatewithPELVITIX uniqueInstance = new PrintCommunicatewithPELVITIX();
        }
        /// <summary>
        /// The list starts from the cache file if present, otherwise from sm_XmlDefault.
        /// </summary>
        private PrintCommunicatewithPELVITIX()
        {
            // Publishes the table globally at construction; AskPrintParam_Response publishes each reload.
            FManagerDatas.sg_PhotoPrintParamItemList = GetPhotoPrintParam(true);
        }

        public static PrintCommunicatewithPELVITIX UniqueInstance
        {
            get
            {
                return PrintCommunicatewithPELVITIXCreate.uniqueInstance;
            }
        }

        /// <summary>
        /// Builds the product list from XML into m_photoPrintParamList and returns that field. A
        /// new list instance is created on each call, so a list published earlier is not changed in
        /// place. With bReadfromFile false it always uses the embedded default table.
        /// </summary>
        private List<PhotoPrintParamItem> GetPhotoPrintParam(bool bReadfromFile)
        {
            XmlDocument doc = null;
            m_photoPrintParamList = new List<PhotoPrintParamItem>();
            try
            {
                doc = new XmlDocument();
                // Clearing the resolver keeps XmlDocument from fetching external resources such as
                // DTDs referenced by the loaded file.
                doc.XmlResolver = null;
                if (bReadfromFile)
                {
                    if(!File.Exists(sm_XmlFilePath))
                    {
                        doc.LoadXml(sm_XmlDefault);
                    }
                    else
                    {
                        // When the cache file exists but cannot be loaded, the method calls itself
                        // with false, which rebuilds the field from the embedded defaults.
                        if (!XmlHelper.LoadXmlDocument(doc, sm_XmlFilePath))
                        {
                            GetPhotoPrintParam(false);
                        }
                    }
                }
                else
                {
                    doc.LoadXml(sm_XmlDefault);
                }

                XmlNodeList XmlNodeLists = XmlHelper.GetNodeList(doc.DocumentElement, "product");
                if (XmlNodeLists != null)
                {
                    foreach (XmlNode node in XmlNodeLists)
                    {
                        PhotoPrintParamItem PPitem = new PhotoPrintParamItem();
                        // Each attribute is converted without a default value. A missing or
                        // non-numeric attribute throws from Convert and lands in the catch below.
                        PPitem.Type = Convert.ToInt32(XmlHelper.GetAttributeValue(node, "type"));
                        PPitem.PriceFuji = Convert.ToDouble(XmlHelper.GetAttributeValue(node, "priceFuji"));
                        PPitem.PriceKodak = Convert.ToDouble(XmlHelper.GetAttributeValue(node, "priceKodak"));
                        PPitem.PixelWidth = Convert.ToDouble(XmlHelper.GetAttributeValue(node, "width"));
                        PPitem.PixelHeight = Convert.ToDouble(XmlHelper.GetAttributeValue(node, "height"));
                        PPitem.SizePercent = Convert.ToDouble(XmlHelper.GetAttributeValue(node, "sizePercent"));
                        PPitem.CropPercent = Convert.ToDouble(XmlHelper.GetAttributeValue(node, "cropPercent"));
                        PPitem.CmWidth = Convert.ToDouble(XmlHelper.GetAttributeValue(node, "cmWidth"));
                        PPitem.CmHeight = Convert.ToDouble(XmlHelper.GetAttributeValue(node, "cmHeight"));
                        PPitem.Desc = Convert.ToString(XmlHelper.GetAttributeValue(node, "desc"));
                        // The photo size enum value is derived from the numeric type, so the type
                        // attribute drives both lookup and sizing.
                        PPitem.PrintParamPhotoSize = FCommonUtil.GetPhotoSizebyDesc(PPitem.Type);
                        m_photoPrintParamList.Add(PPitem);
                    }
                }
            }
            catch (System.SystemException)
            {
                // Any SystemException while loading or parsing falls back to the embedded default
                // table. This includes a single bad product entry, which discards the entries
                // already read.
                GetPhotoPrintParam(false);
            }
            return m_photoPrintParamList;
        }

        /// <summary>
        /// 获取打印参数
        /// </summary>
        public void AskPrintParam()
        {
            // The response and error handlers run as callbacks from PELVITIXCommunication, so the
            // table reload happens when the reply arrives, not here.
            PELVITIXCommunication.UniqueInstance.AskPrintParam(AskPrintParam_Response, AskPrintParam_DealError);
        }

        private void AskPrintParam_DealError(Guid GID, ErrorCode errCode, RequestData requestData, string tag)
        {
        }

        //获取打印参数成功
        private void AskPrintParam_Response(Guid GID, ResponseData responseData, string tag)
        {
            FileStream maskStream = null;
            try
            {
                // Returns null only when decompression throws, and the error is already logged.
                // The early return then skips both the file write and the reload.
                byte[] bResponseDataArray = DecompressByteArray(responseData);

                if (bResponseDataArray == null)
                {
                    return;
                }

                // FileMode.Create truncates any existing cache, so the file holds only the newest
                // response bytes.
                maskStream = new FileStream(sm_XmlFilePath, FileMode.Create, FileAccess.Write);
                maskStream.Write(bResponseDataArray, 0, bResponseDataArray.Length);
            }
            catch (System.Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog(e.Message, true);
            }
            finally
            {
                if(maskStream != null)
                {
                    maskStream.Close();
                }
            }

            // Runs even when writing failed, so the reload then reads whatever the cache file
            // holds, or the defaults if it is missing or unreadable.
            FManagerDatas.sg_PhotoPrintParamItemList = GetPhotoPrintParam(true);
        }

        /// <summary>
        /// 根据后缀名得到正确的昵称
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        public string GetRightName(string sName)
        {
            // Suffixes are tested in order and the first match wins. Some branches remove the
            // whole domain, others only its last label, and two append a short marker. A name
            // matching none is returned unchanged.
            string sRightName = sName;

            if (sName.EndsWith("@163.com"))
            {
                sRightName = sName.Substring(0, sName.Length - "@163.com".Length);
            }
            else if (sName.EndsWith("@126.com"))
            {
                sRightName = sName.Substring(0, sName.Length - ".com".Length);
            }
            else if (sName.EndsWith("@yeah.net"))
            {
                sRightName = sName.Substring(0, sName.Length - ".net".Length);
            }
            else if (sName.EndsWith("@popo.163.com"))
            {
                sRightName = sName.Substring(0, sName.Length - "@popo.163.com".Length) + ".popo";
            }
            else if (sName.EndsWith("@vip.163.com"))
            {
                sRightName = sName.Substring(0, sName.Length - "@vip.163.com".Length) + ".vip";
            }
            return sRightName;
        }

        /// <summary>
        /// Reads in chunks of at most 100 bytes into consecutive positions of buffer until Read
        /// returns 0. It returns the total byte count.
        /// </summary>
        private int ReadAllBytesFromStream(Stream stream, byte[] buffer)
        {
            int nOffset = 0;
            int nTotal = 0;
            while (true)
            {
                int nBytesRead = stream.Read(buffer, nOffset, 100);
                if (nBytesRead == 0)
                {
                    break;
                }

                nOffset += nBytesRead;
                nTotal += nBytesRead;
            }

            return nTotal;
        }

        /// <summary>
        /// 解压缩Response
        /// </summary>
        /// <param name="ResponseData">欲解压缩的Response对象</param>
        public byte[] DecompressByteArray(ResponseData responseData)
        {
            MemoryStream ms = null;
            GZipStream outSteam = null;

            byte[] Result = null;

            try
            {
                // Only a gzip Content-Encoding is decompressed. Any other value returns the raw
                // response array itself, not a copy.
                if (responseData.httpHead.ContentEncoding == "gzip")
                {
                    ms = new MemoryStream(responseData.ResponseDataArray);
                    outSteam = new GZipStream(ms, CompressionMode.Decompress);

                    // The decompressed bytes go into a 100 KB scratch buffer first. Only the
                    // counted bytes are then copied into the exact-size Result.
                    byte[] memory = new byte[102400];
                    int nResBytesRead = ReadAllBytesFromStream(outSteam, memory);

                    Result = new byte[nResBytesRead];

                    Array.Copy(memory, Result, nResBytesRead);

                    return Result;
                }
                else
                {
                    return responseData.ResponseDataArray;
                }
            }
            catch (System.Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog(e.Message, true);
                // Callers treat null as "nothing to use", as AskPrintParam_Response does.
                return null;
            }
            finally
            {
                if (outSteam != null)
                {
                    outSteam.Close();
                }

                if (ms != null)
                {
                    ms.Close();
                }
            }
        }

        /// <summary>
        /// 轮询采集订单信息过程中出错——取消打印工程
        /// </summary>
        /// <param name="projectId"></param>
        private void GetPurchaseURLerrorDisp(string projectId, PrintProjectPurchaseURLerrorType errorType, PrintProjectExecuteStates state)
        {
            string sDes = string.Empty;

            if (errorType == PrintProjectPurchaseURLerrorType.GetPurchaseURLError)
            {
                // Both branches record the same state passed in. Only the message text shown to
                // the user differs between the two error types.
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(projectId, state);
                
                sDes = PhoebeGlobalUtil.GetStringByID("SID_PrintProjectCanceled_GetPurchaseError");
            }
            else
            {
                PrintProjectOperationManager.UniqueInstance.UpdatePrintProjectExcuteState(projectId, state);
                
                sDes = PhoebeGlobalUtil.GetStringByID("SID_PrintTransError_GetPurchaseError");
            }

            // The message box is created through the application dispatcher so it runs on the UI
            // thread. When there is no running Application, the state is still updated but nothing
            // is shown.
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    MsgBoxWindow wnd = new MsgBoxWindow("", "", sDes, "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                    wnd.Owner = Application.Current.MainWindow;

                    wnd.SetMsgBoxIcon(MsgBoxWindowType.Warning);
                    wnd.ShowMsgBox(true);
                }));
            }
        }

        /// <summary>
        /// 根据尺寸获得该图片在打印参数列表里的位置
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public int GetListIndexbyPhotoSize(PhotoSize size)
        {
            // The index is the enum's numeric value. This matches the list only while products are
            // stored in type order starting at 0, as in the default table's types 0 to 4.
            return (int)size;
        }

        /// <summary>
        /// 根据照片尺寸和纸张类型获取相应的产品类型 目前只有两个值
        /// </summary>
        /// <param name="size"></param>
        /// <param name="papertype"></param>
        /// <returns></returns>
        public  int GetProductTypebyPaperType(PhotoSize size, PaperType papertype)
        {
            // The first paper type uses the size value itself, the second adds 10, and any other
            // paper type yields 0. For example, size value 2 with the second type gives 12.
            if(PaperType.Type_Fuji == papertype)
            {
                return (int)size;
            }
            else if(PaperType.Type_Kodak == papertype)
            {
                return (int)size + 10;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 根据尺寸获得该图片的说明
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public string GetRulyDesbyPhotoSize(PhotoSize photosize)
        {
            string result = null;
            // Scans the whole current list, so a duplicate type resolves to the last matching
            // entry. It returns null when no entry has that type.
            foreach (PhotoPrintParamItem item in m_photoPrintParamList)
            {
                if ((int)photosize == item.Type)
                {
                    result = item.Desc;
                }
            }
            return result;
        }

        /// <summary>
        /// 由GetPurchaseURL的返回值得到PrintProjectExecuteStates的属性——订单状态
        /// </summary>
        /// <param name="sRes"></param>
        /// <returns></returns>
        private static PrintProjectExecuteStates GetProjectStatebyResponse(string sRes)
        {
            PrintProjectExecuteStates s_PrintProjectState = PrintProjectExecuteStates.NoExcute;

            // Several status codes share a state: 1, 2, 3 and 6 all mean OrderCompletePurchase,
            // and 4 and 15 both give Delete. For example, "7" yields OrderPrinting. An empty
            // string or any unlisted code yields Error.
            switch (sRes)
            { 
                case "-1": // 已取消
                    s_PrintProjectState = PrintProjectExecuteStates.OrderCanceled;
                    break;
                case "0":// 订单没有支付
                    s_PrintProjectState = PrintProjectExecuteStates.NoExcute;
                    break;
                case "1": // 在线支付
                    s_PrintProjectState = PrintProjectExecuteStates.OrderCompletePurchase;
                    break;
                case "2": // 银联支付
                    s_PrintProjectState = PrintProjectExecuteStates.OrderCompletePurchase;
                    break;
                case "3": // 柜台支付
                    s_PrintProjectState = PrintProjectExecuteStates.OrderCompletePurchase;
                    break;
                case "4": // 订单生成待上传
                    s_PrintProjectState = PrintProjectExecuteStates.Delete;
                    break;
                case "5": // 订单审核中
                    s_PrintProjectState = PrintProjectExecuteStates.OrderTransFiniWaitPrint;
                    break;
                case "6": // 订单已审核
                    s_PrintProjectState = PrintProjectExecuteStates.OrderCompletePurchase;
                    break;
                case "7": // 订单打印中
                    s_PrintProjectState = PrintProjectExecuteStates.OrderPrinting;
                    break;
                case "8": // 订单已发货
                    s_PrintProjectState = PrintProjectExecuteStates.OrderShipped;
                    break;
                case "15": // 已删除
                    s_PrintProjectState = PrintProjectExecuteStates.Delete;
                    break;
                case "17": // 订单预下载
                    s_PrintProjectState = PrintProjectExecuteStates.OrderWaitPuchase;
                    break;
                default:
                    s_PrintProjectState = PrintProjectExecuteStates.Error;
                    break;
            }

            return s_PrintProjectState;
        }
    }
}
