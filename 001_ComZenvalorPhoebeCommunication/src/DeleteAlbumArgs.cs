/*
 * Request payload for deleting an album: the album ID, its sync state, a tag, and whether to also
 * delete the matched folder.
 */
using System;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class DeleteAlbumArgs : BaseDataRequestToResponse
    {
        public SyncStatesEnum m_SynState;
        /// <summary>
        /// Despite the b prefix this is a string, so callers compare text values here, not a bool.
        /// </summary>
        public string m_bIsDeleteSynFolder;    // 删除以后 是否删除匹配的文件夹 
        public long m_lAlbumID;
        public string m_sTag;

        public DeleteAlbumArgs(Guid guid, SyncStatesEnum synState, string bIsDeleteSynFolder, long albumID, string sTag)
            : base(guid)
        {
            m_SynState = synState;
            m_bIsDeleteSynFolder = bIsDeleteSynFolder;
            m_lAlbumID = albumID;
            m_sTag = sTag;
        }
    }
}
