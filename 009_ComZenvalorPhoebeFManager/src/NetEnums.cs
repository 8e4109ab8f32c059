namespace Com.Zenvalor.Phoebe.FManager
{
    // Enums of the net side: album loading and syncing, print projects and papers.
    // Sync states are kept in NetAlbum.xml as their int values.

    /// <summary>
    /// Load state of the online album list and of the album shown on the right.
    /// </summary>
    public enum LoadNetAlbumStateEnum
    {
        LoadNetAlbum_Init = 0,
        BeginLoadNetAlbum,
        DOWNLOADING,
        CompletedLoadNetAlbum,
        LoadFailed,
        NETALBUM,
        PARTLYFAIL,
        DISKFULLSPACE,
        LOADENDTIP
    }

    /// <summary>
    /// What an online album is bound to. CHOOSED: a chose (curated) album.
    /// sBothLocalFirst: bound to a local folder and a chose album, the folder first.
    /// </summary>
    public enum NetSynTo
    {
        NONE = 0,
        LOCAL,
        CHOOSED,
        sBothLocalFirst
    }

    public enum NetSynChose
    {
        NotSyn = 0,
        LocalFolder,
        NetAlbum
    }

    /// <summary>
    /// Execution and order state of a print project, kept in the project as the int string.
    /// PELVITIXCommunication.GetPrintProjectState sends a project in state 3 again and asks the
    /// server only from 4 on, so the sent project (UploadZenvalorAddress) is 4 and the states it
    /// passes through before are below.
    /// </summary>
    public enum PrintProjectExecuteStates
    {
        NoExcute = 0,
        UploadPrintPhoto = 1,
        SendXMLinfoAndPreviewToZenvalor = 3,
        UploadZenvalorAddress = 4,
        OrderWaitPuchase = 5,
        OrderCompletePurchase = 6,
        OrderTransFiniWaitPrint = 7,
        OrderPrinting = 8,
        OrderPrintFini = 9,
        OrderShipped = 10,
        Error = 11,
        OrderCanceled = 12,
        OrderNotExist = 13,
        Delete = 14
    }

    /// <summary>
    /// Why a print project's state is asked for.
    /// </summary>
    public enum GetPrintProjectStateOpType
    {
        Not_Change = 0,
        AutoGetState,
        GETUPLOADSTATE,
        ShowPrintProjectByState,
        AddPhotosToProject,
        CheckUploadProcess,
        Refresh,
        LocalOnly,
        NoCache,
        Replace,
        ShowSpot,
        SilentCheck
    }

    public enum PrintUploadDest
    {
        QU_DONT_UPLOAD = 0,
        QU_NEWALBUM,
        QU_EXISTALBUM
    }

    public enum ShowSizeWindowType
    {
        RightclickWindowType = 0,
        DragWindowType,
        AddPhotosToProject,
        PhotoEdittoPrint
    }

    /// <summary>
    /// Photo paper brand.
    /// </summary>
    public enum PaperType
    {
        Type_Fuji = 0,
        Type_Kodak = 1
    }

    /// <summary>
    /// Paper finish.
    /// </summary>
    public enum PaperMeterial
    {
        GUANGMIAN = 0,
        RONGMIAN,
        HANYUAN,
        YESHENG
    }

    /// <summary>
    /// Print size codes of PrintParam.xml (PhotoPrintParamItem.Type), int constants for switch labels.
    /// </summary>
    public static class _PaperScale
    {
        public const int _PS_6_INCH = 0;
        public const int _PS_FULL_6_INCH = 1;
        public const int _PS_7_INCH = 2;
        public const int _PS_8_INCH = 3;
        public const int _PS_10_INCH = 4;
    }
}
