namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    // Enums and delegates the global options, images and the transport share.
    // The option enums are stored in config.xml as their int values.

    public delegate void GlobalDelegateWithNoArgs();
    public delegate void GlobalDelegateWithPostArgs(DelegateBasePostArgs args);

    public enum InitLoadValues
    {
        FirstInit = 0,
        NotFirstInit = 1
    }

    public enum AutoStartValues
    {
        NotAutoStart = 0,
        AutoStart = 1
    }

    public enum ProxyTypes
    {
        NONE = 0,
        Automatic = 1,
        HTTP = 2,
        SOCK4 = 3,
        SOCK5 = 4
    }

    public enum CloseWindowModes
    {
        Mini = 0,
        Exit = 1
    }

    public enum SkipWelcome
    {
        NoSkip = 0,
        Skip = 1
    }

    public enum FileWatchModes
    {
        ASKADD = 0,
        TIP = 1,
        BACKGROUND = 2
    }

    public enum LocalShowTypes
    {
        Parallel = 0,
        Tree = 1
    }

    /// <summary>
    /// An album's access: the ints the server and NetAlbum.xml keep (0 public, 1 password, 2 private).
    /// Group is any other read access; Unknow is an album whose access isn't known.
    /// </summary>
    public enum AuthType
    {
        Unknow = -1,
        Public = 0,
        Password = 1,
        Private = 2,
        Group = 3
    }

    /// <summary>
    /// COMMON uploads a compressed copy, PRINT a copy fit for printing, ORIGINAL the file itself.
    /// </summary>
    public enum UploadPhotoType
    {
        UPLOAD_NONE = 0,
        COMMON = 1,
        PRINT = 2,
        AnonymityPrintPhoto = 3,
        ORIGINAL = 8
    }

    public enum AlbumType
    {
        NONE = 0,
        Local,
        ChoseAlbum,
        NetAlbum,
        PRINTPROJECT,
        Recycle,
        LockAlbum,
        FriendAndShareAlbum,
        PaipaiALbum,
        Root,
        AnnualRingAlbum,
        TOPPINNED,
        NetDownLoadTmp,
        EXIF,
        MAIL,
        DESKTOP,
        EXPLORER,
        SearchResult,
        TEMPALBUM,
        NOTEALBUM,
        ALL,
        AlbumBrowser,
        VelronexAlbumBrowser,
        PrintProjectAlbumBrowser,
        ShareAlbumBrowser
    }

    public enum WATERMARKTYPE
    {
        WORD = 0,
        PIC_WATERMARK = 1
    }

    /// <summary>
    /// The encoding of a cached thumbnail, kept as an Int32 in the thumbnail file's trailer.
    /// </summary>
    public enum CODE_FORMAT
    {
        CODE_FORMAT_ORIGINAL = 0,
        CODE_FORMAT_JPEG = 1,
        CODE_FORMAT_PNG = 2
    }

    /// <summary>
    /// What a transfer or an image step ended with.
    /// Error_None asks a transfer to be tried again; RET_OK is success.
    /// </summary>
    public enum ErrorCode
    {
        Error_None = 0,
        RET_OK,
        Error_NetWorkDisconnect,
        Error_CancelTrying,
        ECH_BUSSINESS,
        NetWorkDisable,
        IOError,
        Error_DiskFullSpace,
        Err_DataProcessError,
        NotFound,
        ImageFormatError,
        FileSizeTooLarge,
        FileSizeTooSmall,
        AccessDenied,
        IncompleteData,
        Error_ImageCodecInfoNotFound,
        JsUrlOverdue,
        PROT_CODE_GET_JSON_NOJSON,
        Err_Exception,
        Err_UploadFilePhotoLocked,
        Err_UploadFilePhotoCountLimit
    }
}

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// The icon a message box shows; Normal keeps the box's own.
    /// </summary>
    public enum MsgBoxWindowType
    {
        Information = 0,
        Warning = 1,
        Error = 2,
        Normal = 3
    }

    /// <summary>
    /// Which of a message box's buttons closed it, counted from the left.
    /// </summary>
    public enum MsgBoxWindowResults
    {
        None = 0,
        RESULT_BUTTON_ONE = 1,
        RESULT_BUTTON_TWO = 2,
        RESULT_BUTTON_THREE = 3
    }

    public enum MsgBoxWindowFocusBtnIndex
    {
        FB_BUTTON_ONE = 1,
        FB_BUTTON_TWO = 2,
        FB_BUTTON_THREE = 3
    }
}

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// A print size. The first five follow the type numbers of PrintParam.xml (0 six inch ... 4 ten inch).
    /// </summary>
    public enum PhotoSize
    {
        Type_None = -1,
        Type_SixInch = 0,
        Type_FullSixInch = 1,
        Type_SevenInch = 2,
        Type_EightInch = 3,
        Type_TenInch = 4,
        Ruly_20x20 = 5,
        BlankPaper = 6
    }

    /// <summary>
    /// A PaiPai subject (picture class); the int is the class type the server and the subject list keep.
    /// </summary>
    public enum PicType
    {
        Scenery = 0,
        People = 1,
        Travel = 2,
        Food = 3,
        Pet = 4,
        Life = 5
    }
}

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// The usage events the statistics report; each value is the index of its name in
    /// Analysis.operationMessage, so the numbers must follow that array.
    /// </summary>
    public enum PostMessageType
    {
        START = 0,
        LOGIN = 1,
        StartPrint = 2,
        SwitchPages = 5,
        UserUpload = 6,
        Download = 7,
        UploadCount = 8,
        DownloadAmount = 9,
        Syn = 12,
        主界面_选中平行化浏览 = 13,
        主界面_选中树形化浏览 = 14,
        OpenPhotosBasket = 15,
        pagehome = 16,
        HOME_REGISTER = 17,
        HOME_FINDPASSWORD = 18,
        PointDeleteContainsPixelNotEnoughWindowShow = 19,
        TOOLBARCLICK_ADDALL2BASKET = 20,
        LockAlbum = 21,
        EDIT_PRINTPROJECT = 23,
        PROJECT_CHECKSTATUS = 24,
        FRIEND_CLICKNETALBUM_RIGHTMENU = 25
    }
}
