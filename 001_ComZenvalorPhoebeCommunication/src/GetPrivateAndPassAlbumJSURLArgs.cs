/*
 * Request payload holding only an album ID, plus the request Guid passed to the base class.
 */
using System;
using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class GetPrivateAndPassAlbumJSURLArgs : BaseDataRequestToResponse
    {
        public long m_lAlbumID;

        public GetPrivateAndPassAlbumJSURLArgs(Guid guid, long albumID)
            : base(guid)
        {
            m_lAlbumID = albumID;
        }
    }
}
