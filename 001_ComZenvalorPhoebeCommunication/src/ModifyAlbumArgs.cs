/*
 * Request payload for album edits. The constructor sets only the Guid, so the caller must fill
 * every field, including the edit kind.
 */
using System;

using Com.Zenvalor.Phoebe.NetLink;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class ModifyAlbumArgs : BaseDataRequestToResponse
    {
        public long m_AlbumID;

        public string m_sAlbumName;
        public string m_sAlbumDesc;
        public int m_iAuth;
        public ModifyAlbumDescEnum m_ModifyAlbumDescEnum;
        public string m_sPassword;
        public long m_lCoverID;        // 0 为不改变 前段保证不能改为0， 未指定封面

        public ModifyAlbumArgs(Guid guid)
            : base(guid)
        {
        }
    }
}
