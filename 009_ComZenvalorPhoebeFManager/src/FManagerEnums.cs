using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Sync state of a folder, album or photo against the bound net album, kept as an int in the
    /// catalogues. 0 is a synced photo, 2 one that was never uploaded (callers test these ints).
    /// </summary>
    public enum SyncStatesEnum
    {
        SYNC_STATE_SYNCED = 0,
        Synchronizating = 1,
        NotSync = 2,
        SYNC_STATE_SYNCING_LOCAL_TO_NET = 3,
        SYNC_STATE_SYNCING_NET_TO_LOCAL = 4,
        CancelBind = 5,
        GREATER = 6,
        SYN_FILE_LOCAL = 7,
        UNSYN_FILE_LOCAL = 8
    }

    /// <summary>
    /// Per-photo sync flag shown by the photo converters.
    /// </summary>
    public enum SyncState
    {
        SYNCED = 0,
        NOTSYNC = 2
    }

    /// <summary>
    /// Layout of the photo basket.
    /// </summary>
    public enum PhotosBasketStates
    {
        Collapsed = 0,
        Expanded,
        PhotoBasketState,
        PhotosBasketOperateButton_Cannot
    }

    /// <summary>
    /// Print mode of the basket.
    /// </summary>
    public enum PhotosBasketPrintStates
    {
        NONE = 0,
        PREVIEW,
        Printing
    }

    /// <summary>
    /// What the folder import progress is showing.
    /// </summary>
    public enum ImportFileOpTypeEnum
    {
        ImportFile_SEARCH = 0,
        DelFilePath
    }

    /// <summary>
    /// How a print photo was cropped.
    /// </summary>
    public enum CropType
    {
        AUTOCROPPED = 0,
        ZOOMCROPPED,
        BLANKSPACECROPPED
    }

    /// <summary>
    /// Called by the silent thumbnail loader when its queue runs dry.
    /// </summary>
    public delegate void PhotoIdleCallBack();

    /// <summary>
    /// Called with the path of a folder that was removed from the catalogue.
    /// </summary>
    public delegate void DeleteFolderCallBack(string folderPath);
}
