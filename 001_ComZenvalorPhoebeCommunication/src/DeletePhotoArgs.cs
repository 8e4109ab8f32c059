/*
 * Request payload for deleting photos from one album, keyed by the request Guid.
 */
using System;
using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class DeletePhotoArgs : BaseDataRequestToResponse
    {
        public long m_lAlbumID;
        /// <summary>
        /// Holds all photo IDs as one string despite the l prefix; the constructor stores it
        /// without parsing.
        /// </summary>
        public string m_lPhotoIDList;
        public OperationType m_OperationType;
        public string m_sTag;

        public DeletePhotoArgs(Guid guid, long albumID, OperationType opType, string deletePhotoIDList, string tag)
            : base(guid)
        {
            m_lAlbumID = albumID;
            m_OperationType = opType;
            m_lPhotoIDList = deletePhotoIDList;
            m_sTag = tag;
        }
    }
}
