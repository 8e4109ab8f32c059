using System;

namespace Com.Zenvalor.Phoebe.ServerAPI
{
    /// <summary>
    /// The status of a server reply. 999 is success; 400-510 are the errors every call may give;
    /// 460, 412, 420, 422, 503 and 401401 are login codes the login dialog tests as numbers.
    /// </summary>
    public enum ServerAPIStatus
    {
        SUCCESS = 999,

        ServerError = 400,
        UserMigrated = 401,
        SuccessButNoNeeded = 402,
        UserForbidden = 403,
        BadRequest = 404,
        InternetError = 500,
        SessionError = 506,
        FullError = 507,
        RedirectError = 508,
        NoSuchUploadIDError = 509,
        AlbumNameError = 510,
        PWDValueNameError = 511,
        NeededPWDValueNameError = 512,
        PWDCodeNameError = 513,
        NeededPWDCodeNameError = 514,
        MissPassword = 515,

        STATUS_URS_SERVER_INTERNAL_ERROR = 601,
        STATUS_SERVER_BUSY = 602,

        // Upload quota and rights: all uploads stop.
        PhotoCountDayLimitExceeded = 701,
        PhotoSizeDayLimitExceeded = 702,
        PhotoCountMonthLimitExceeded = 703,
        PhotoSizeMonthLimitExceeded = 704,
        UploadAuthorizeError = 705,
        HeadPortraitFileSizeError = 706,
        ExternalsError = 707,
        PictureContainKeyword = 708,
        TotalSpaceLimitExceeded = 709,
        NewUserSizeMonthLimitExceeded = 710,
        UploadForbidden = 711,

        // One transfer fails.
        FileTooLarge = 801,
        ServerUploadFileError = 802,
        VerifyUploadMD5Failed = 803,
        CopyFileError_Down = 804,
        MoveFileError = 805,
        FileMergeError = 806,
        DatabaseError = 807,
        ExternalsError_Down = 808,
        UploadSpaceNotEnough = 809,
        UnknownError = 810,
        CreateFileError = 811,
        FileReadError = 812,
        FileAlreadyExist_Up = 813,
        UploadModelError = 814,
        ParametersError = 815,
        PictureKeywordError = 816,
        PhotoLocked = 817,

        // Account-wide: uploads and downloads stop.
        Conflict = 901,
        Forbidden = 902,
        NotFound = 903,
        ServerInternalError = 904,
        InvalidToken = 905,

        Upload_FailedToRequest = 951,
        Upload_AlbumNotExist_LogNetPhotoService = 952,
        WebError_AlbumIDNotFound = 953
    }

    /// <summary>
    /// The result of reading an album or photo index file.
    /// </summary>
    public enum StatusCode
    {
        JsError = 0,
        Ok = 999
    }

    public enum EditType
    {
        EDIT_NAME = 0,
        EDIT_DESC = 1,
        EDIT_AUTH = 2,
        EDIT_ALL = 3
    }

    /// <summary>
    /// An album's photo order, as the album keeps it (St).
    /// </summary>
    public enum PhotoSeqType
    {
        BY_UPLOAD_TIME = 0,
        TakenTime = 1,
        CUSTOM_MOVE = 2,
        Desc = 3,
        CUSTOM_LARGE = 4,
        FriendPhoto = 100
    }

    /// <summary>
    /// A size the image encoder writes; 0 keeps the source's size in that direction.
    /// </summary>
    public struct EncodeSize
    {
        public int width;
        public int height;
    }
}
