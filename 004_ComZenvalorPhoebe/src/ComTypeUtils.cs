/*
 * Gathers shared data types with no logic. They are a folder import node carrying import,
 * recursion and delete flags; a struct laid out like the Windows volume-change notification; two
 * parameterless animation-completed callbacks; interfaces for album data version upgrades and for
 * cancellable operations that report progress; and enums for window state, scrolling, right-pane
 * content and import source.
 */
using System;


namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// 导入操作节点
    /// </summary>
    public struct FolderOperationNode
    {
        public String FolderPath;

        public Boolean IsImported;

        public Boolean IsRecursive;

        public Boolean IsDelete;
    }

    /// <summary>
    /// 卷设备变化通知的数据结构
    /// </summary>
    public struct DEV_BROADCAST_VOLUME
    {
        /// <summary>
        /// The fields keep this order and int size so the struct's default sequential layout lines
        /// up with the Windows volume broadcast data when it is marshalled.
        /// </summary>
        public int dbcv_size;

        public int dbcv_devicetype;

        public int dbcv_reserved;

        /// <summary>
        /// Bit n stands for drive letter 'A'+n: a mask of 4 (bit 2) names drive C, and 0x14 names
        /// drives C and E.
        /// </summary>
        public int dbcv_unitmask;
    }

    public delegate void HideWindowAnimationCompletedDelegate();

    public delegate void ShowWindowAnimationCompletedDelegate();

    /// <summary>
    /// 相册数据版本升级
    /// </summary>
    public interface IAlbumVersionUpdate
    {
        void UpdateAlbumXml(double oldVerion, double newVersion);

        void SetAlbumVerion(double newVersion);
    }

    /// <summary>
    /// 带进度的操作
    /// </summary>
    public interface IProgressOperation
    {
        /// <summary>
        /// A caller can derive progress as Current*100/Total, so 30 of 120 gives 25; check for a
        /// Total of 0 first, since integer division by zero throws.
        /// </summary>
        int Total { get; }

        int Current { get; }

        void Start();

        void CancelAsync();

        event EventHandler ProgressChanged;

        event EventHandler ProgressTotalChanged;

        event EventHandler Complete;
    }

    public enum MainWindowState
    {
        Lock = 0,
        Normal = 1,
        NoLockFile = 2,
    }

    public enum ScrollTypes{
        None,
        Normal,
        MouseWheel,
    }

    /// <summary>
    /// 界面右边窗口要显示的内容类型
    /// </summary>
    public enum MainWindowRightShowTypeEnum
    {
        NONE,//不显示
        LOCALALBUM,//显示本地相册
        NETALBUM,//显示网络相册
        LOCKALBUM,//锁定相册
        PRINTALBUM,//洗照片相册
        SHOWBIGPIC,//显示大图
        LOCKALBUMPSWVERI,//锁定相册输入密码确认场景
        SHOWBIGPICERROR,//显示大图错误提示
    }

    public enum ImportFileType
    {
        BYSCANADD = 0,              //文件扫描
        BYUSERADD = 1,              //用户操作
    }
}
