/*
 * After an album is created or receives uploads, moves that one album within the shared album list
 * so the list keeps the current order without a full re-sort. The static m_AlbumSeqType selects
 * the order. Each Sort method finds the album and its current index, takes the list of the sort
 * key's values for all albums, computes a target index with an insert-position search, and calls
 * MoveAlbum from the old index to the new one.
 */
using System;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using Microsoft.JScript;
using Com.Zenvalor.Phoebe.ServerAPI;
using System.Windows.Controls;
namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 相册排列算法
    /// </summary>
    public class SortNetAlbumHelper
    {
        /// <summary>
        /// Shared by every caller. It starts as upload time ascending and decides which key both
        /// entry points sort by.
        /// </summary>
        public static AlbumSeqType m_AlbumSeqType = AlbumSeqType.LastestUploadTimeAsc;
        /// <summary>
        /// 对上传的相册按当前排序方式进行移动
        /// 由于不能排序上传，因此对上传相册列表根据排序方式进行移动
        /// </summary>
        /// <param name="albumID"></param>
        public static void UploadSortNetAlbum(Int64 albumID)
        {
            // Name and creation-time orders are not listed, so an upload never moves the album
            // under them.
            if (m_AlbumSeqType == AlbumSeqType.NumberAsc)
            {
                SortAlbumCount(albumID, true);
            }
            else if (m_AlbumSeqType == AlbumSeqType.NumberDesc)
            {
                SortAlbumCount(albumID, false);
            }
            else if (m_AlbumSeqType == AlbumSeqType.LastestUploadTimeAsc)
            {
                SortAlbumUploadTime(albumID, true);
            }
            else if (m_AlbumSeqType == AlbumSeqType.LastestUploadTimeDesc)
            {
                SortAlbumUploadTime(albumID, false);
            }
        }

        /// <summary>
        /// 对创建的相册按照当前的排序方式移动
        /// </summary>
        /// <param name="albumID"></param>
        public static void CreateAlbumSort(Int64 albumID)
        {
            // Each listed order has its own branch; any other value leaves the list as it is.
            switch (m_AlbumSeqType)
            {
                case AlbumSeqType.LastestUploadTimeAsc:
                    SortAlbumUploadTime(albumID, true);
                    break;
                case AlbumSeqType.LastestUploadTimeDesc:
                    SortAlbumUploadTime(albumID, false);
                    break;
                case AlbumSeqType.NameAsc:
                    SortAlbumName(albumID, true);
                    break;
                case AlbumSeqType.NameDesc:
                    SortAlbumName(albumID, false);
                    break;
                case AlbumSeqType.NumberAsc:
                    SortAlbumCount(albumID, true);
                    break;
                case AlbumSeqType.NumberDesc:
                    SortAlbumCount(albumID, false);
                    break;
                case AlbumSeqType.TimeAsc:
                    SortAlbumTime(albumID, true);
                    break;
                case AlbumSeqType.TimeDesc:
                    SortAlbumTime(albumID, false);
                    break;
                default:
                    break;
            }
        }

        private static void SortAlbumName(Int64 albumID, bool IsAsc)
        {
            int insertIndex = -1;
            // insertIndex receives the album's current position. An unknown id gives null and ends
            // the method with no move.
            NetAlbumDataInfo currentAlbumInfo = FManagerDatas.s_NetAlbumDataSource.FindNetAlbumDataInfo(albumID, out insertIndex);

            if (currentAlbumInfo == null)
            {
                return;
            }
            List<string> compareValueList = FManagerDatas.s_NetAlbumDataSource.GetAlbumNameList();
            // The name order uses ServerAPILib.InsertId to find the destination instead of a
            // search from this class.
            int destIndex = ServerAPILib.InsertId(compareValueList, currentAlbumInfo.NetAlbumNameProperty, IsAsc);
            FManagerDatas.s_NetAlbumDataSource.MoveAlbum(insertIndex, destIndex);
            return;
        }

        private static void SortAlbumCount(Int64 albumID, bool IsAsc)
        {
            int insertIndex = -1;
            NetAlbumDataInfo currentAlbumInfo = FManagerDatas.s_NetAlbumDataSource.FindNetAlbumDataInfo(albumID, out insertIndex);
            if (currentAlbumInfo == null)
            {
                return;
            }
            List<Int64> compareValueList = FManagerDatas.s_NetAlbumDataSource.GetAlbumCountList();
            // Count and upload-time orders use FindAlbumEqualIndex, which treats equal values
            // specially; creation time uses FindAlbumIndex.
            int destIndex = FindAlbumEqualIndex(compareValueList, currentAlbumInfo.PhotosCountProperty, IsAsc);
            FManagerDatas.s_NetAlbumDataSource.MoveAlbum(insertIndex, destIndex);
        }

        private static void SortAlbumTime(Int64 albumID, bool IsAsc)
        {
            int insertIndex = -1;
            NetAlbumDataInfo currentAlbumInfo = FManagerDatas.s_NetAlbumDataSource.FindNetAlbumDataInfo(albumID, out insertIndex);

            if (currentAlbumInfo == null)
            {
                return;
            }
            List<Int64> compareValueList = FManagerDatas.s_NetAlbumDataSource.GetAlbumTimeList();
            int destIndex = FindAlbumIndex(compareValueList, currentAlbumInfo.CreateTime, IsAsc);

            FManagerDatas.s_NetAlbumDataSource.MoveAlbum(insertIndex, destIndex);
        }

        private static void SortAlbumUploadTime(Int64 albumID, bool IsAsc)
        {
            int insertIndex = -1;
            NetAlbumDataInfo currentAlbumInfo = FManagerDatas.s_NetAlbumDataSource.FindNetAlbumDataInfo(albumID, out insertIndex);

            if (currentAlbumInfo == null)
            {
                return;
            }
            List<Int64> compareValueList = FManagerDatas.s_NetAlbumDataSource.GetAlbumLastUploadTimeList();
            int destIndex = FindAlbumEqualIndex(compareValueList, currentAlbumInfo.LastUploadTime, IsAsc);
            FManagerDatas.s_NetAlbumDataSource.MoveAlbum(insertIndex, destIndex);
        }

        /// <summary>
        /// Ascending order stops at the first element greater than or equal to insertValue,
        /// descending at the first less than or equal, and the result is Count if none qualifies.
        /// For example, [1, 4, 9] ascending with 5 gives 2, [9, 4, 1] descending with 5 gives 1,
        /// and an empty list gives 0.
        /// </summary>
        public static int FindAlbumIndex(List<Int64> compareValueList, Int64 insertValue, bool ascOrDesc)
        {
            int insertIndex = 0;
            if (ascOrDesc)
            {
                for (insertIndex = 0; insertIndex < compareValueList.Count; insertIndex++)
                {
                    if (compareValueList[insertIndex] >= insertValue)
                    {
                        break;
                    }
                }

            }
            else
            {
                for (insertIndex = 0; insertIndex < compareValueList.Count; insertIndex++)
                {
                    if (compareValueList[insertIndex] <= insertValue)
                    {
                        break;
                    }
                }
            }

            return insertIndex;
        }

        /// <summary>
        /// Ascending order stops at the first element greater than insertValue, descending at the
        /// first smaller one; if any element seen equals insertValue, the result is reduced by one.
        /// For example, ascending [1, 4, 4, 9] with 4 stops at 3 and returns 2, and with 5 returns
        /// 3. Descending [9, 4, 1] with 4 stops at 2 and returns 1.
        /// </summary>
        public static int FindAlbumEqualIndex(List<Int64> compareValueList, Int64 insertValue, bool ascOrDesc)
        {
            int insertIndex = 0;
            bool isEqual = false;
            if (ascOrDesc)
            {
                for (insertIndex = 0; insertIndex < compareValueList.Count; insertIndex++)
                {
                    if (compareValueList[insertIndex] == insertValue)
                    {
                        isEqual = true;
                    }
                    else if (compareValueList[insertIndex] > insertValue)
                    {
                        break;
                    }
                }
                if (isEqual == true)
                {
                    // In a sorted list, stepping back one lands on the last entry equal to
                    // insertValue.
                    insertIndex--;
                }

            }
            else
            {
                for (insertIndex = 0; insertIndex < compareValueList.Count; insertIndex++)
                {
                    if (compareValueList[insertIndex] == insertValue)
                    {
                        isEqual = true;
                    }
                    if (compareValueList[insertIndex] < insertValue)
                    {
                        break;
                    }
                }
                if (isEqual == true)
                {
                    insertIndex--;
                }
            }

            return insertIndex;
        }


        /// <summary>
        /// Ascending order stops at the first entry whose localeCompare with insertValue is not -1,
        /// descending at the first entry where it is not 1. With no stop, the result is Count, and
        /// an empty list gives 0.
        /// </summary>
        public static int FindAlbumIndex(List<string> compareValueList, string insertValue, bool ascOrDesc)
        {
            int insertIndex = 0;
            if (ascOrDesc)
            {
                for (insertIndex = 0; insertIndex < compareValueList.Count; insertIndex++)
                {
                    if (StringPrototype.localeCompare(compareValueList[insertIndex], insertValue) != -1)
                    {
                        break;
                    }
                }

            }
            else
            {
                for (insertIndex = 0; insertIndex < compareValueList.Count; insertIndex++)
                {
                    if (StringPrototype.localeCompare(compareValueList[insertIndex], insertValue) != 1)
                    {
                        break;
                    }
                }
            }
            return insertIndex;
        }



    }
}
