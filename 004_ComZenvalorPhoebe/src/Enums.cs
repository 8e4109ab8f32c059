/*
 * Holds only enums used across the photo application. They cover right-click menu entries for
 * photos, local folders, net albums, backup albums and the tray basket, along with startup source,
 * options pages, wizard steps, exit handling with running transfers, paste conflicts, updater
 * window states, thread suspend and resume, and export results. Several menu enums set explicit
 * values that skip numbers, so their integers do not simply run 0, 1, 2 onward. Member order
 * therefore carries meaning: inserting or moving a member changes the value of every later member
 * that has no explicit value.
 */
namespace Com.Zenvalor.Phoebe
{
    public enum IconFlag
    {
        ComputerFlag = 0,
        DiskFlag = 1,
        FolderFlag = 2,
        PictureFlag = 3,
        DeskFlag = 4,
    }
    /// <summary>
    /// 启动Phoebe的方式（通过其他进程启动、开机自动启动、用户通过双击图标启动）
    /// </summary>
    public enum ShowMainWindowEnum
    {
        BYOTHERPROCESS,
        BYAUTOSTART,
        BYICONCLICK
    }

    /// <summary>
    /// 照片右键菜单中的操作项
    /// </summary>
    public enum PhotoListMenuItems
    {
        /// <summary>
        /// Separators are members too, so they take values: ViewPhoto is 6, PrintPhoto 7,
        /// Separator1 8 and EditPhoto 9, and the last member, CopyUrl, is 32.
        /// </summary>
        ShowBigPhoto,
        DownloadPhoto,
        SynPhotoToLocal,
        SynPhotoToChose,
        UploadPhoto,
        SynPhotoToNet,
        ViewPhoto,
        PrintPhoto,
        Separator1,
        EditPhoto,
        CopyToNetAlbum,
        MoveToNetAlbum,
        CopyToChoseAlbum,
        MoveToChoseAlbum,
        AddToChoseAlbum,
        ClockwiseRotation,
        CounterclockwiseRotation,
        Separator2,
        DoShear,
        DoCopy,
        DoPaste,
        DelFromNetAlbum,
        DelFromChoseAlbum,
        SetAsNetAlbumCover,
        DelFromDisk,
        Separator3,
        SetAsBackground,
        Separator4,
        OpenWithProg,
        OpenWithExplorer,
        Separator5,
        CheckinBrowser,
        CopyUrl
    }
    /// <summary>
    /// 本地相册右键菜单中的操作项
    /// </summary>
    public enum LocalFolderContextMenuItems
    {
        SynToNet,
        /// <summary>
        /// Setting LockAlbum to 2 leaves 1 unused and pushes the rest up: Remove is 3, Delete 4,
        /// OpenInExplorer 5, ViewSynNetAlbumSeparator 6 and ViewSynNetAlbum 7, the same 6 and 7
        /// that LocalFolderMenus gives its separator and ViewSynNetAlbum.
        /// </summary>
        LockAlbum = 2,
        Remove,
        Delete,
        OpenInExplorer,
        ViewSynNetAlbumSeparator,
        ViewSynNetAlbum
    }
    /// <summary>
    /// 我的相册右键菜单中的操作项
    /// </summary>
    public enum NetAlbumContextMenuItems
    {
        SynToLocal,
        SynToChose,
        RefreshAlbum,
        /// <summary>
        /// Create = 4 leaves 3 unused after RefreshAlbum (2), so Modify is 5, Delete 7 and CopyUrl
        /// 12.
        /// </summary>
        Create = 4,
        Modify,
        ChangePrivacy,
        Delete,
        Seperator1,
        OpenDisk,
        Seperator2,
        CheckinBrowser,
        CopyUrl
    }
    /// <summary>
    /// 我的备份本右键菜单中的操作项
    /// </summary>
    public enum ChoseAlbumMenuItems
    {
        Update,
        SynToNet,
        /// <summary>
        /// NewAlbum = 3 skips 2, and ViewNetAlbum = 8 skips 7 after ModifyName (6).
        /// </summary>
        NewAlbum = 3,
        Lock,
        Delete,
        ModifyName,
        ViewNetAlbum = 8
    }
    /// <summary>
    /// 托盘菜单的右键菜单中的操作项
    /// </summary>
    public enum BasketMenuItems
    {
        Remove,
        Clear
    }
    public enum ContentIndex
    {
        CONTENTSCROLLVIEWER,
        HEADERSTATCKPANEL
    }
    /// <summary>
    /// 表示打开options窗口的时候要切换到的页
    /// </summary>
    public enum OPTIONS
    {
        OPTIONS_GENERAL,
        OPTIONS_PROXY,
        OPTIONS_UPDOWN,
        OPTIONS_FILEWATCH,
        OPTIONS_LOCK
    }
    public enum ShowImageTitleInfoEnum
    {
        Normal,
        Encrypt,
        DisplayBigPhoto
    }
    /// <summary>
    /// 按钮的显示方式
    /// </summary>
    public enum ButtonMode
    {
        Split,
        Dropdown
    }
    /// <summary>
    /// 首次运行向导当前所处的步骤
    /// </summary>
    public enum CurrentState
    {
        WELCOME,
        SETPHOEBEVIEW,
        IMPORT,
        LOGIN,
        WELCOMEDONE,
        DONE
    }
    /// <summary>
    /// 退出时仍在进行的传输任务
    /// </summary>
    public enum ExitTranJobsState
    {
        UploadAndDownloadTranJob,
        UploadTranJob,
        DownloadTranJob,
        NoTranJob
    }
    /// <summary>
    /// 有传输任务时的退出方式
    /// </summary>
    public enum ExitTranState
    {
        Logout,
        Exit
    }
    /// <summary>
    /// 粘贴文件遇到同名文件时的处理方式
    /// </summary>
    public enum PasteFileEnum
    {
        Replace,
        Save,
        Skip,
        Cancel,
        None
    }
    /// <summary>
    /// 升级窗口的状态
    /// </summary>
    public enum UpdateWindowState
    {
        UPDATING,
        CHECKING,
        LOADTIP,
        LOADING,
        UPDATETIP,
        MUSTUPDATETIP,
        CHECKERRORTIP,
        LOADERRORTIP,
        INFOTIP
    }

    /// <summary>
    /// 导入和扫描线程的暂停与恢复
    /// </summary>
    public enum ThreadOperationType
    {
        Suspend,
        Resume
    }

    /// <summary>
    /// 覆盖在主窗口上的控件（PhotoControlBase.Tag）
    /// </summary>
    public enum MainWindowControlType
    {
        Print,
        Edit,
        Personality
    }

    /// <summary>
    /// Positions in the local folder context menu that the code reaches by index.
    /// </summary>
    public enum LocalFolderMenus
    {
        /// <summary>
        /// These explicit values are menu indexes: 1 is the value LocalFolderContextMenuItems
        /// leaves unused, and 7 matches its ViewSynNetAlbum.
        /// </summary>
        SynchronousNetAlbum = 1,
        Separator102 = 5,
        SeparatorSee = 6,
        ViewSynNetAlbum = 7
    }

    /// <summary>
    /// Explicit values keep SUCCESS at 0 and FAIL at 1 even if the members are reordered.
    /// </summary>
    public enum ExportResultEnum
    {
        SUCCESS = 0,
        FAIL = 1
    }
}
