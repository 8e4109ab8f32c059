/*
 * Tracks which photo-wall album is being synced with which local folder, in one static list shared
 * by every caller. Add registers a pairing. IsSyning or Find query it by album ID or folder guid.
 * Remove or RemoveAll drop pairings when syncing ends.
 */
using System;
using System.Collections.Generic;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class AlbumsSynHelper
    {
        static List<AlbumSynInfo> m_SyningAlbumList = new List<AlbumSynInfo>();

        public static void Add(AlbumSynInfo info)
        {
            // The record is skipped only when both its album ID and its folder guid are already
            // present, possibly in two different records. If either one is new, the record is
            // appended, so the list can hold two entries for one album or one folder.
            if (Find(info.albumID) == null || Find(info.folderGuid) == null)
            {
                m_SyningAlbumList.Add(info);
            }
        }

        // 根据照片墙判断当前是否在同步
        public static bool IsSyning(long albumID)
        {
            if (Find(albumID) != null) 
            { 
                return true; 
            }
            return false;
        }

        // 根据文件夹判断当前是否在同步
        public static bool IsSyning(Guid folderGuid)
        {
            if (Find(folderGuid) != null) 
            { 
                return true; 
            }
            return false;
        }

        // 查找正在同步的记录
        public static AlbumSynInfo Find(long albumID)
        {
            // Searching from the end returns the most recently added match, so among duplicate IDs
            // the newest pairing wins. An empty list returns null.
            for (int i = m_SyningAlbumList.Count - 1; i >= 0; i--)
            {
                if (m_SyningAlbumList[i].albumID == albumID) 
                { 
                    return m_SyningAlbumList[i]; 
                }
            }
            return null;
        }

        // 查找正在同步的记录
        public static AlbumSynInfo Find(Guid folderGuid)
        {
            for (int i = m_SyningAlbumList.Count - 1; i >= 0; i--)
            {
                if (m_SyningAlbumList[i].folderGuid == folderGuid) 
                { 
                    return m_SyningAlbumList[i]; 
                }
            }
            return null;
        }
 
        public static void Remove(long albumID)
        {
            AlbumSynInfo info = Find(albumID);
            if (info != null)
            {
                // Only the record Find returned is removed. An older record with the same key
                // stays and becomes the next match.
                m_SyningAlbumList.Remove(info);
            }
        }

        public static void Remove(Guid folderGuid)
        {
            AlbumSynInfo info = Find(folderGuid);
            if (info != null)
            {
                m_SyningAlbumList.Remove(info);
            }
        }

        public static void RemoveAll()
        {
            m_SyningAlbumList.Clear();
        }
    }

    // 正在同步的照片墙和本地文件夹的对应关系
    public class AlbumSynInfo
    {
        public long albumID;        // 同步照片墙的ID
        public Guid folderGuid;     // 同步文件夹的guid

        public AlbumSynInfo(long aID, Guid guid)
        {
            albumID = aID;
            folderGuid = guid;
        }
    }
}
