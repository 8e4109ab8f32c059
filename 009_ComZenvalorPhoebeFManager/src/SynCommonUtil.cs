/*
 * Clears and refreshes the sync binding between an online album and a local folder or chose album.
 * ReleaseSynBindingRelation blanks the guid on the net-album side and the album ID on the bound
 * side. It then marks the album NotSync once nothing is bound to it, refreshes the shown album
 * item and saves the net-album catalogue. UpdateSynCheck walks the shown online albums and
 * refreshes each one bound to a given guid. Both refresh through UpdateNetAlbumInfo, which does
 * nothing while the shown collection is missing or lacks the album.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Helpers of the binding between an online album and a local folder or a chose album.
    /// </summary>
    public static class SynCommonUtil
    {
        /// <summary>
        /// Undoes the binding of the album to the folder or chose album (guid), on both sides.
        /// </summary>
        public static void ReleaseSynBindingRelation(long albumID, string guid, NetSynTo synTo)
        {
            string folderGuid;
            string choseGuid;
            NetAlbumDataOperations.NetAlbumSynToWhichAlbum(albumID, out folderGuid, out choseGuid);
            // The chose side is taken when the caller asks for it or when guid matches the album's
            // chose guid. Every other call clears the folder side, so a guid that matches neither
            // side still blanks synLocalGuid.
            if (synTo == NetSynTo.CHOOSED || (!string.IsNullOrEmpty(guid) && guid == choseGuid))
            {
                NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_SynChoseGuidAttribute, string.Empty);
                // With an empty guid only the net-album side is cleared, because there is no node
                // on the other side to look up.
                if (!string.IsNullOrEmpty(guid))
                {
                    ChoseAlbumDataOperations.ModifyChoseAlbumNodeAttribute(guid, XmlConstStringDefine.sChose_AlbumElement_AlbumIDAttribute, string.Empty);
                }
            }
            else
            {
                NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(albumID, XmlConstStringDefine.sNet_AlbumElement_SynLocalGuidAttribute, string.Empty);
                if (!string.IsNullOrEmpty(guid))
                {
                    LocalFolderDataOperations.ModifyFolderNodeAttribute(guid, XmlConstStringDefine.sLocal_FolderElement_AlbumIDAttribute, string.Empty);
                }
            }
            // Checked after the clear, so an album still bound on its other side keeps its sync
            // state.
            if (NetAlbumDataOperations.NetAlbumSynToWhichAlbum(albumID) == NetSynTo.NONE)
            {
                NetAlbumDataOperations.ModifyAlbumSynState(albumID, SyncStatesEnum.NotSync);
            }
            // The shown item is refreshed before the catalogue is saved.
            UpdateNetAlbumInfo(albumID);
            NetAlbumDataOperations.SaveNetAlbumXML();
        }

        /// <summary>
        /// Refreshes the sync marks of the online albums bound to the folder or chose album (guid).
        /// </summary>
        public static void UpdateSynCheck(string guid, AlbumType albumType)
        {
            NetAlbumDataCollection collection = FManagerDatas.s_NetAlbumDataSource;
            // Without the empty check, an empty guid could match albums whose folder or chose guid
            // is also empty.
            if (collection == null || string.IsNullOrEmpty(guid))
            {
                return;
            }
            foreach (NetAlbumDataInfo info in collection.DataSource)
            {
                string folderGuid;
                string choseGuid;
                NetAlbumDataOperations.NetAlbumSynToWhichAlbum(info.NetAlbumIDProperty, out folderGuid, out choseGuid);
                // A match on either the folder side or the chose side is enough.
                if (folderGuid == guid || choseGuid == guid)
                {
                    UpdateNetAlbumInfo(info.NetAlbumIDProperty);
                }
            }
        }

        private static void UpdateNetAlbumInfo(long albumID)
        {
            NetAlbumDataCollection collection = FManagerDatas.s_NetAlbumDataSource;
            NetAlbumDataInfo info = collection == null ? null : collection.FindNetAlbumDataInfo(albumID);
            if (info == null)
            {
                return;
            }
            // Both values are read back from the catalogue, so the item shows whatever the last
            // modification left there.
            info.IsNotSyn = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(albumID) == NetSynTo.NONE;
            info.SynStateProperty = NetAlbumDataOperations.GetAlbumSynState(albumID);
        }
    }
}
