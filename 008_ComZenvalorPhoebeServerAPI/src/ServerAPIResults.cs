/*
 * Holds the results that the server API fills in from its replies. There are two item types, for
 * albums and for photos, and one result class per call. Each result pairs a status with the values
 * that call returns. Most results carry a ServerAPIStatus. The two list results read from index
 * files carry a StatusCode, and the two picture-group index results carry an ErrorCode. The
 * classes have no constructors or checks, so every field starts at its default (null, 0 or false)
 * until something sets it. The only exceptions are the two PictureItems lists, which start empty.
 */
using System;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.ServerAPI
{
    // What the Decode* members read out of a reply. Times are ms since 1970 (UTC).

    public class AlbumInfo
    {
        public long Id;
        public string Name;
        public string Desc;
        public int Au;
        public int Count;
        public string Curl;
        public string Purl;
        public long T;
        public long Ut;
        public int St;
    }

    public class PhotoInfo
    {
        public long Id;
        public string Desc;
        public string Ourl;
        public string Murl;
        public string Surl;
        public string Turl;
        public string Qurl;
        public string Exif;
        public int Ow;
        public int Oh;
        public long T;
    }

    public class LoginResult
    {
        public ServerAPIStatus Status;
        public string Token;
    }

    public class GetSpaceUseInfoResult
    {
        public ServerAPIStatus Status;
        public long TotalSpace;
        public long UsedSpace;
        public long RemainingSpace;
        public bool NewUser;
        public bool ExceedUser;
    }

    public class GetAlbumIndexUrlResult
    {
        public ServerAPIStatus Status;
        public string AlbumIndexUrl;
        /// <summary>
        /// AlbumSeqType is a different enum from PhotoSeqType, so an album index's order can't be
        /// compared directly with a photo order.
        /// </summary>
        public AlbumSeqType SeqType;
    }

    public class GetAlbumsListResult
    {
        /// <summary>
        /// Uses StatusCode, not ServerAPIStatus: Ok (999) means the index was read and JsError (0)
        /// means it was not. AlbumInfos is never created here, so it stays null until it is
        /// assigned.
        /// </summary>
        public StatusCode decodeJsStatus;
        public AlbumInfo[] AlbumInfos;
        public string Sort;
    }

    public class GetPhotosListResult
    {
        /// <summary>
        /// Works like GetAlbumsListResult: StatusCode Ok or JsError, and PhotoInfos is null until
        /// it is assigned.
        /// </summary>
        public StatusCode decodeJsStatus;
        public PhotoInfo[] PhotoInfos;
        public string Sort;
    }

    public class GetPrivateAlbumPhotoIndexResult
    {
        public ServerAPIStatus Status;
        public string PhotoJs;
    }

    public class AddAlbumResult
    {
        public ServerAPIStatus Status;
        public long Id;
    }

    public class DeleteAlbumResult
    {
        public ServerAPIStatus Status;
    }

    public class ModifyAlbumPropertiesResult
    {
        public ServerAPIStatus Status;
    }

    public class DeletePhotosResult
    {
        public ServerAPIStatus Status;
    }

    public class MovePhotosResult
    {
        public ServerAPIStatus Status;
        /// <summary>
        /// Unlike the long Id fields elsewhere, the albums in this result are given as strings.
        /// </summary>
        public string SrcAlbum;
        public string DesAlbum;
    }

    public class CopyPhotosResult
    {
        public ServerAPIStatus Status;
        public string DesAlbum;
        public string PhotoJsURL;
    }

    /// <summary>
    /// The URLs come without "http://".
    /// </summary>
    public class UploadPhotosResult
    {
        public ServerAPIStatus Status;
        public long Id;
        public string Ourl;
        public string Murl;
        public string Surl;
        public string Turl;
        public string SquareUrl;
        public int Ow;
        public int Oh;
    }

    /// <summary>
    /// Has only three of the URL fields of UploadPhotosResult, and no Id, Ow or Oh.
    /// </summary>
    public class AnonymousUploadPhotosResult
    {
        public ServerAPIStatus Status;
        public string Ourl;
        public string Murl;
        public string Turl;
    }

    public class PicGroupItem
    {
        public long PictureGroupId;
        public string Title;
        public long CreatTime;
        public bool Liked;
        public bool Recommended;
        public int CommentCount;
        public int PictrueGroupSize;
        public string Location2;
        public string Location3;
        public bool Selected;
        public string Pic75Url;
        public string Pic240Url;
        public string Pic480Url;
        public string FolderName;
        public string FolderLink;
        public string NickName;
        public string UserName;
        public string UserNameWithSuffix;
        public long UserID;
        public string CameraBrand;
        public string CameraModel;
    }

    /// <summary>
    /// A picture that belongs to a group; PictureGroupId ties it to the PicGroupItem with the same
    /// value.
    /// </summary>
    public class PicItem
    {
        public long PictureGroupItemId;
        public long PictureGroupId;
        public string Pic75Url;
        public string Pic240Url;
        public string Pic480Url;
        public string CameraBrand;
        public string CameraModel;
    }

    public class GetPPAppmtTypePicGroupIndexResult
    {
        /// <summary>
        /// Uses ErrorCode, not ServerAPIStatus, the same type the image encoder reports through.
        /// </summary>
        public ErrorCode Status;
        /// <summary>
        /// Starts as an empty list rather than null, so items can be added at once and the list can
        /// be enumerated without a null check.
        /// </summary>
        public List<PicGroupItem> PictureItems = new List<PicGroupItem>();
    }

    public class GetPPAppmtTypePicIndexResult
    {
        public ErrorCode Status;
        public List<PicItem> PictureItems = new List<PicItem>();
    }
}
