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
        MODIFY_UP_SPECIAL_TYPE = 4,
        DragOutFileToMainWnd = 5,
        FILEUPLOADTOALBUMFROMCHOSE = 6,
        FromLocalFolder = 7,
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
        PaipaiALbum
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
