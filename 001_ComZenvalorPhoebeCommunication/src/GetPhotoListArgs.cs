/*
 * Request payload for one album's photo list, together with the OperationType it was issued for;
 * the constructor sets both once.
 */
using System;
using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class GetPhotoListArgs : BaseDataRequestToResponse
    {
        public long m_lAlbumID;
        public OperationType m_OperationType;
        public GetPhotoListArgs(Guid guid, long albumID, OperationType optype)
            : base(guid)
        {
            m_lAlbumID = albumID;
            m_OperationType = optype;
        }
    }
}
