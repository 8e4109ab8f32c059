/*
 * Gives bodies to three partial methods, each handing off to NetAlbumDataOperations: saving the
 * net-album catalogue, reading an album's sorted photo IDs, and reading one attribute of a net
 * photo.
 */
using System.Collections.Generic;

namespace Com.Zenvalor.Phoebe.FManager
{
    // The local side's hooks into the net-album catalogue.

    public static partial class FCommonUtil
    {
        // The user's net-album catalogue is written with the others.
        static partial void SaveOtherXMLFile()
        {
            NetAlbumDataOperations.SaveNetAlbumXML();
        }
    }

    public static partial class LocalFolderDataOperations
    {
        /// <summary>
        /// When the album is missing, photoIDs stays as the caller passed it; otherwise it becomes
        /// a new list built while SyncRoot is held.
        /// </summary>
        static partial void GetNetAlbumPhotoIDs(long albumID, ref List<long> photoIDs)
        {
            lock (FManagerDatas.m_NetAlbumXMLManage.SyncRoot)
            {
                NetAlbumObject album = NetAlbumDataOperations.GetAlbum(albumID);
                if (album != null)
                {
                    photoIDs = new List<long>(album.SortPhotoIDListAttribute);
                }
            }
        }
    }

    public partial class PhotoCombinObjectManager
    {
        partial void GetNetPhotoAttribute(long photoID, string attribute, ref string value)
        {
            value = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID, attribute);
        }
    }
}
