/*
 * Carries the data for downloading one PaiPai photo by URL, and for reporting how that download
 * ended. The request object travels with the network request as its DataRequestToResponse. The
 * download callbacks in PaiPaiShareAlbumTran read its photo ID, album ID, theme name and operation
 * type back from it. They copy these into a response or error object, with the operation type
 * converted to an int.
 */
using System;






using Com.Zenvalor.Phoebe.ServerAPI;

using Com.Zenvalor.Phoebe.NetLink;

using Com.Zenvalor.Phoebe.PhoebeGlobal;



namespace Com.Zenvalor.Phoebe.Communication
{
    public class DownloadPaiPaiPhotoArgs : BaseDataRequestToResponse
    {
        /// <summary>

        /// 拍拍照片URL

        /// </summary>

        public string m_sURL;



        /// <summary>

        /// 拍拍照片ID

        /// </summary>

        public long photoID;



        /// <summary>

        /// 拍拍专辑ID

        /// </summary>

        public long groupID;



        /// <summary>

        /// 拍拍主题名

        /// </summary>

        public string themeName;



        /// <summary>

        /// 操作类型(右键菜单操作)

        /// </summary>

        public OperationType m_PaiPaiOperationType;



        /// <summary>

        /// 下载目标文件夹

        /// </summary>

        public string m_sTargetFolderPath;



        /// <summary>
        /// The guid goes to the base class, and PaiPaiShareAlbumTran reads it back as args.m_Guid
        /// to use as the request guid and to build the local file path.
        /// </summary>
        public DownloadPaiPaiPhotoArgs(Guid guid)

            : base(guid)

        {

        }

    }



    /// <summary>

    /// 下载Response参数

    /// </summary>

    public class DownloadPaiPaiPhotoResponseArgs : PhoebeGlobal.DelegateBasePostArgs

    {

        public long photoID;

        public long groupID;

        public string themeName;   

        public string sPhotoPath;

        public int OperationType;

    }



    /// <summary>

    /// 下载Error参数

    /// </summary>

    public class DownloadPaiPaiPhotoErrorArgs : PhoebeGlobal.DelegateBasePostArgs

    {

        public long photoID;

        public long groupID;

        public string themeName;

        public string sPhotoPath;

        public int OperationType;



        /// <summary>

        /// 错误码

        /// </summary>

        public ErrorCode errorCode;

    }
}
