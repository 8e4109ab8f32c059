/*
 * Carries a request to copy photos from one album to another, tagged with the request Guid that is
 * passed to the base class.
 */
using System;
using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class CopyPhotoArgs : BaseDataRequestToResponse
    {
        public OperationType m_OperationType;
        public long m_lSrcAlbumID;      // 源相册
        public long m_lDstAlbumID;      // 目标相册

        /// <summary>
        /// The constructor leaves this unset, so it stays null until the caller assigns it.
        /// </summary>
        public string m_sOperationEnd;  // 一些标志， 若为doNotCallClearDownloadingAndUpload则不调用ClearDownloadingAndUploadWhenCopyOrMove
                                        // 为错误保留占位符

        public CopyPhotoArgs(Guid guid, OperationType type, long srcAlbumID, long dstAlbumID)
            : base(guid)
        {
            m_OperationType = type;
            m_lSrcAlbumID = srcAlbumID;
            m_lDstAlbumID = dstAlbumID;
        }

    }
}
