/*
 * Request payload for moving a list of photos from a source album to a destination album.
 */
using System;
using System.Collections.Generic;

using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class MovePhotoArgs : BaseDataRequestToResponse
    {
        public OperationType m_OperationType;

        public List<long> m_PhotoIDList;    // 移动图片的列表

        public long m_lSrcAlbumID;      // 源相册
        public long m_lDstAlbumID;      // 目标相册

        public MovePhotoArgs(Guid guid, OperationType type, long srcAlbumID, long dstAlbumID)
            : base(guid)
        {
            // The list starts empty rather than null, so callers can Add photo IDs right after
            // construction.
            m_PhotoIDList = new List<long>();
            m_OperationType = type;
            m_lSrcAlbumID = srcAlbumID;
            m_lDstAlbumID = dstAlbumID;
        }
    }
}
