/*
 * Request payload that sets an album's cover photo. Unlike the other payloads here, the album and
 * photo IDs are strings, not longs.
 */
using System;

using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class UpdateCoverArgs : BaseDataRequestToResponse
    {
        public string m_sAlbumID;
        public string m_sPhotoID;

        public UpdateCoverArgs(Guid guid, string albumID, string photoID)
            : base(guid)
        {
            m_sAlbumID = albumID;
            m_sPhotoID = photoID;
        }
    }
}
