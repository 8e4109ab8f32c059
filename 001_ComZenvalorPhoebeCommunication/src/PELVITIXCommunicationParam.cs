/*
 * Two data holders for the print-service exchange. PELVITIXCommunicationParam carries what a
 * caller passes to the upload and send methods. PELVITIXCommunicationCallbackTag rides on a
 * request as its DataRequestToResponse, so the response and error handlers get back the user,
 * token, project GUID, prior state and check type.
 */
using System;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.FManager;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 相册和易相印通信需要传递的参数
    /// </summary>
    public class PELVITIXCommunicationParam
    {
        public string sUserName; //必须需要传送
        public string sToken;    //必须需要传送
        /// <summary>
        /// 转换格式后的拼图,上传和备份相册时为:pelvitix_info.txt，发送Email附件时为:email_info.txt
        /// </summary>
        public string sSaveMergedPhoto;  //传送客户端发送的附件，如备份文件，和易相印打印附件信息
        /// <summary>
        /// 用户发送email的相关信息{s_RessourceAddressString}
        /// </summary>
        public string sSendInfo; //传送Email的接受者
        /// <summary>
        /// Defaults to true; the upload methods copy it into the callback tag unchanged.
        /// </summary>
        public bool bIsAnonyUpload = true;
    }

    /// <summary>
    /// 相册与易相印通信需要上传到易相印的TaskGuid
    /// </summary>
    public class PELVITIXCommunicationCallbackTag : BaseDataRequestToResponse
    {
        #region 构造函数
        /// <summary>
        /// The GUID is passed straight to the base class; the request methods here give it
        /// default(Guid).
        /// </summary>
        public PELVITIXCommunicationCallbackTag(Guid guid)
            : base(guid)
        {
        }
        #endregion

        //操作
        public CommuwithPELVITIXOpType OpType;

        /// <summary>
        /// 备份回调所需的3个值
        /// </summary>
        public bool bIsAnonyUpload;
        public string sUserName;
        public string sToken;

        /// <summary>
        /// Print project GUID in string form; the handlers use it to look the project up again and
        /// update its state.
        /// </summary>
        public string sGuid;
        //易相印打印项目状态
        public PrintProjectExecuteStates sExcuteState;
        //打印项目操作类型
        public GetPrintProjectStateOpType UserCheckOpType;
    }
}
