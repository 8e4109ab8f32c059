/*
 * Places newly uploaded photos in their album's order, both in the shown list and in the order
 * sent to the server. One shared instance is used: SortSingleUploadPhoto puts each photo into the
 * visible list on the UI dispatcher at once, while SortSingleUploadhotoID collects photo IDs per
 * album by sequence index. SendSortPhotoIDList later merges the collected IDs into each album's
 * sort list, sends the new order or asks for the album URL depending on the album's sort type,
 * then empties the collection, so the per-photo calls must come before it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.ThreadsManager;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class SortUploadPhotoHelper
    {
        /// <summary>
        /// volatile makes the reference written under the lock visible to threads that read it in
        /// the first, unlocked check.
        /// </summary>
        private static volatile SortUploadPhotoHelper instance = null;
        private static object syncRoot = new Object();
        /// <summary>
        /// Filled by SortSingleUploadhotoID, read by SortPhotoIDs and emptied at the end of
        /// SendSortPhotoIDList.
        /// </summary>
        private Dictionary<Int64, AlbumSortPhoto> albumIDDic; // key:albumID value:AlbumSort

        private SortUploadPhotoHelper()
        {
            albumIDDic = new Dictionary<Int64, AlbumSortPhoto>();
        }

        public static SortUploadPhotoHelper UniqueInstance //SortUploadPhotoHelper单键
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two racing first callers from each creating one.
                if (instance == null)
                {
                    Monitor.Enter(syncRoot);
                    try
                    {
                        if (instance == null)
                        {
                            instance = new SortUploadPhotoHelper();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 对照片进行排序与添加
        /// </summary>
        /// <param name="albumID">相册ID</param>
        /// <param name="photoID">照片ID</param>
        /// <param name="photoPath">照片路径</param>
        /// <param name="photoIndex">照片序列号</param>
        public void SortSingleUploadPhoto(Int64 albumID, Int64 photoID, string photoPath, int syn, int photoIndex)//syn照片同步
        {
            // An album missing from the net album data falls back to appending, as does any sort
            // type not named below.
            NetAlbumObject albumObj = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumObjectManager().GetNetAlbumObject(albumID);
            if (albumObj == null)
            {
                AddPhotoToLast(albumID, photoID, photoPath, syn);//添加到相册后尾
                return;
            }
            // Only BY_UPLOAD_TIME puts the photo at the front; every other type, TakenTime, Desc
            // and CUSTOM_LARGE included, appends it.
            PhotoSeqType seqType = (PhotoSeqType)albumObj.NetAlbumDataAttribute.photoSeqType; //获取相册的排序方式

            if (seqType == PhotoSeqType.TakenTime) //按日期排 尾插
            {
                AddPhotoToLast(albumID, photoID, photoPath, syn);//添加到相册后尾
                return;
            }
            else if (seqType == PhotoSeqType.BY_UPLOAD_TIME) //按照上传时间排 头插
            {
                AddPhotoToFirst(albumID, photoID, photoPath, syn);//添加到相册前
                return;
            }
            else if (seqType == PhotoSeqType.Desc)
            {
                AddPhotoToLast(albumID, photoID, photoPath, syn);//添加到相册后尾
                return;
            }
            else if (seqType == PhotoSeqType.CUSTOM_LARGE) //自定义大图排序
            {
                AddPhotoToLast(albumID, photoID, photoPath, syn);//添加到相册后尾
                return;
            }
            else
            {
                AddPhotoToLast(albumID, photoID, photoPath, syn);//添加到相册后尾
                return;
            }
        }

        private void AddPhotoToLast(Int64 albumID, Int64 photoID, string photoPath, int syn)//尾插
        {
            // Without a running WPF Application there is no dispatcher, and the photo is not shown
            // at all.
            if (Application.Current != null)
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;
                // The list is changed on the UI dispatcher at Send, the highest priority; the
                // album check runs inside the delegate, so it compares against the net album shown
                // when the delegate runs, and photos for any other album are left out of the
                // display.
                PhoebeGlobalUtil.Invoke_s(dispatcher, DispatcherPriority.Send, (ThreadStart)delegate
                {
                    if (albumID == PhoebeGlobalValue.g_NetAlbumID)
                    {
                        RightShowPhoto rightPhoto = new RightShowPhoto(photoPath, syn, AlbumType.NetAlbum, photoID);
                        FManagerDatas.s_lstPhotosShow.AddPhoto(rightPhoto);
                    }
                });
            }
        }

        private void AddPhotoToFirst(Int64 albumID, Int64 photoID, string photoPath, int syn)//头插
        {
            if (Application.Current != null)
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;
                 PhoebeGlobalUtil.Invoke_s(dispatcher, DispatcherPriority.Send, (ThreadStart)delegate
                 {
                     if (albumID == PhoebeGlobalValue.g_NetAlbumID)
                     {
                         RightShowPhoto rightPhoto = new RightShowPhoto(photoPath, syn, AlbumType.NetAlbum, photoID);
                         // Index 0 places the photo ahead of every photo already shown.
                         FManagerDatas.s_lstPhotosShow.InsertPhoto(rightPhoto, 0);
                     }
                 });
            }
        }

        /// <summary>
        /// 对照片ID按序列号进行排序
        /// </summary>
        /// <param name="photoID">照片ID</param>
        /// <param name="photoIndex">照片序列号</param>
        public void SortSingleUploadhotoID(Int64 albumID, Int64 photoID, int photoIndex)
        {
            AlbumSortPhoto albumSortPhoto = null;
            // The first call for an album creates its collector, so the album is in the dictionary
            // even if none of its photos has a sequence number.
            if (!albumIDDic.ContainsKey(albumID))
            {
                albumSortPhoto = new AlbumSortPhoto();
                albumIDDic.Add(albumID, albumSortPhoto);
            }
            else
            {
                albumSortPhoto = albumIDDic[albumID];
            }
            // Photos whose index equals g_NotPhotoSeq are not queued and take no part in the order
            // sent later.
            if (photoIndex != PhoebeGlobalValue.g_NotPhotoSeq)
            {
                albumSortPhoto.Add(photoID, photoIndex); //塞照片ID到照片ID序列
            }
        }

        public void SortPhotoIDs()
        {
            NetAlbumObject albumObj = null;
            AlbumSortPhoto albumSortPhoto = null;
            List<Int64> photoIDList = null;
            // Albums no longer found in the net album data are skipped here, and their collected
            // IDs are dropped when SendSortPhotoIDList clears the dictionary.
            foreach (Int64 albumID in albumIDDic.Keys)
            {
                albumSortPhoto = albumIDDic[albumID];
                photoIDList = albumSortPhoto.GetPhotoList();
                albumObj = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumObjectManager().GetNetAlbumObject(albumID);
                if (albumObj != null)
                {
                    AddPhotoIDListToNetAlbumObj(photoIDList, albumObj);
                }
            }
        }

        private void AddPhotoIDListToNetAlbumObj(List<Int64> photoIDList, NetAlbumObject albumObj)
        {
            PhotoSeqType seqType = (PhotoSeqType)albumObj.NetAlbumDataAttribute.photoSeqType;
            // Walking the list from its end and inserting each at 0 keeps ascending index order at
            // the front: for collected [A, B, C], inserting C, then B, then A yields A, B, C ahead
            // of the existing IDs.
            if (seqType == PhotoSeqType.BY_UPLOAD_TIME || seqType == PhotoSeqType.CUSTOM_MOVE)//按照上传时间排 ||自定义排序 头插
            {
                for (int i = photoIDList.Count - 1; i >= 0; i--)
                {
                    albumObj.InsertSortPhotoID(photoIDList[i], 0);
                }
            }
            else if (seqType == PhotoSeqType.TakenTime || seqType == PhotoSeqType.Desc
                || seqType == PhotoSeqType.CUSTOM_LARGE)//按日期排 ||按照自定义时间排 || 按照自定义大图排序 尾插
            {
                // These types add the IDs in ascending index order after the existing ones; any
                // other sort type leaves the album's list unchanged.
                foreach (Int64 photoID in photoIDList)
                {
                    albumObj.AddSortPhotoID(photoID);
                }
            }
        }

        public void SendSortPhotoIDList()
        {
            // Merging first means each request below carries the album's full sort list, the old
            // IDs plus the new ones.
            SortPhotoIDs();
            NetAlbumObject albumObj = null;
            PhotoSeqType seqType = PhotoSeqType.CUSTOM_MOVE;
            foreach (Int64 albumID in albumIDDic.Keys)
            {
                albumObj = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumObjectManager().GetNetAlbumObject(albumID);
                if (albumObj != null)
                {
                    seqType = (PhotoSeqType)albumObj.NetAlbumDataAttribute.photoSeqType;
                    if ((seqType == PhotoSeqType.CUSTOM_MOVE) || (seqType == PhotoSeqType.BY_UPLOAD_TIME))
                    {

                        Callback callback = new Callback();
                        callback.AddErrorDelegate(ModifyPhotoSeqErrorCallBack);
                        callback.AddResponseDelegate(ModifyPhotoSeqResponseCallback);
                        Guid guid = Guid.NewGuid();
                        // The whole SortPhotoIDListAttribute is sent, not only the new IDs, with
                        // the AccountInfo username and token.
                        RequestData requestData = ServerAPILib.EncodeModifyPhotosSeq(guid, callback, albumID,
                                                                                 seqType, albumObj.SortPhotoIDListAttribute,AccountInfo.username,AccountInfo.token);
                        // If encoding fails the method returns at once: later albums get no
                        // request and the dictionary is not cleared, so their IDs stay for the
                        // next call.
                        if (requestData == null)
                        {
                            return;
                        }
                        requestData.ResponseUsingFile = false;
                        ThreadsManager.ThreadsManager.OtherAPI(requestData);
                    }
                    else
                    {
                        //可能为 照片按日期排序或按自定义日期排 调url获取
                        NetAlbumNormalHelper.UniqueInstance.GetPrivateAndPassAlbumJSURL(albumID);
                    }
                }
            }
            // Reached only if no encode returned null; it resets collection for the next batch of
            // uploads.
            albumIDDic.Clear();
        }

        /// <summary>
        /// 上传照片序列发送出错回调
        /// </summary>
        private void ModifyPhotoSeqErrorCallBack(Guid GID, ErrorCode errCode, RequestData requestData, string stag)
        {
            // Errors are only logged; the locally merged sort list is kept as it is.
            PhoebeGlobalTrace.WriteMsgLog("ModifyPhotoSeqErrorCallBack  errorcode  is " + ((ErrorCode)errCode).ToString(), true);
        }

        /// <summary>
        /// 上传照片序列成功回调
        /// </summary>
        private void ModifyPhotoSeqResponseCallback(Guid GID, ResponseData responseData, string stag)
        {
            // A reply that decodes to anything but SUCCESS is logged and otherwise ignored.
            ServerAPIStatus status = ServerAPILib.DecodeModifyPhotosSeq(responseData);
            if (status != ServerAPIStatus.SUCCESS)
            {
                PhoebeGlobalTrace.WriteMsgLog("ModifyPhotoSeqResponseCallback decode error status is " + ((ServerAPIStatus)status).ToString(), true);
            }
        }
    }

    public class AlbumSortPhoto
    {
        /// <summary>
        /// SortedList keeps its keys ascending, so the IDs come back in index order whatever order
        /// they were added in.
        /// </summary>
        private SortedList<int, Int64> m_PhotoIndexList;

        public AlbumSortPhoto()
        {
            m_PhotoIndexList = new SortedList<int, long>();
        }

        public void Add(Int64 photoID, int index)//按序列号 增加照片 序列号有序
        {
            // The first photo added for an index wins: Add(10, 3), Add(20, 1), Add(30, 3) leaves
            // 1→20 and 3→10, and GetPhotoList returns [20, 10].
            if (m_PhotoIndexList.ContainsKey(index))
            {
                return;
            }
            m_PhotoIndexList.Add(index, photoID);
        }

        public List<Int64> GetPhotoList()
        {
            List<Int64> photoList = new List<Int64>();
            foreach (var value in m_PhotoIndexList.Values)
            {
                photoList.Add(value);
            }
            return photoList;
        }
    }
}
