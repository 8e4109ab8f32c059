/*
 * Request payload for creating an album from a name, a description and an auth type.
 */
using System;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.ServerAPI;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class NewAlbumArgs : BaseDataRequestToResponse
    {
        public string m_sAlbumName;
        public string m_sDesc;
        public int m_Auth;
        /// <summary>
        /// The constructor does not set this field or the two Guid strings below, so they stay null
        /// unless assigned.
        /// </summary>
        public string m_sCallBackTag;
        public string m_sOpGuid;
        public string m_sFolderGuid;

        public NewAlbumArgs(Guid guid, string sAlbumName, string sDesc, int authType)
            : base(guid)
        {
            m_sAlbumName = sAlbumName;
            m_sDesc = sDesc;
            m_Auth = authType;
        }
    }
}
