using System.Windows.Controls;
using System.Windows;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public enum ContentIndex
    {
        CONTENTSCROLLVIEWER = 0,
        HEADERSTATCKPANEL = 1
    }

    /// <summary>
    /// NEListView的泛型管理类的委托
    /// </summary>
    /// <param name="args">上传进度管理类的对象</param>
    public delegate void NEListViewManagerDelegate(PhoebeGlobal.DelegateBasePostArgs args);

    public delegate void DoLinkDelegateHander(RoutedEventArgs e);

    /// <summary>
    /// 是否为默认专辑
    /// </summary>
    public enum SeletecdAlbumType
    {
        NotSeletecd = 0,    //专辑未被选中,请先选中专辑
        NoAlbunm=1,         //选择的不是默认专辑
        AlbumSuccess = 2,   //默认专辑选择成功
    }

    /// <summary>
    /// 设置托盘右键菜单每一项，对应的第几项
    /// </summary>
    public enum TranMenuItems
    {
        /// <summary>
        /// The values are item positions in the tray menu. The gaps (1, 4, 7) are its separators,
        /// so the numbers must change whenever the menu's item order does.
        /// </summary>
        OpenMainWindow = 0,
        Login = 2,
        Options = 3,
        CheckUpdate = 5,
        About = 6,
        Exit = 8,
    }

    /// <summary>
    /// 从page跳转到Dialog的类型
    /// </summary>
    public enum SuperficialWindowShowType
    {
        UPLOAD = 0,
        DOWNLOAD = 1,
        UPDATE = 2,
        FILEWATCH = 3,
        DiskNotEnough = 4
    }

    /// <summary>
    /// 设置superficialWindow上更新进度的成功和失败图标，对应PhoebeGlobalUI.dll的相应位置
    /// </summary>
    public enum SuperficialWindowImageFlag
    {
        /// <summary>
        /// The values are positions of the icons in the resource set and must match that order.
        /// </summary>
        SuccessFlag = 0,		     //成功
        FailedFlag = 1,               //失败
        InfoFlag = 2                //警告
    }

    /// <summary>
    /// SuperficialWindow可以使用PostMessage函数跳转到PhoebeGlobal.exe来执行的事件枚举
    /// </summary>
    public enum SuperficialWindowAccessPhoebeEnum
    {
        none = 0,
        BringMainWindowTop
    }

    public delegate void AccessPhoebeDelegate(SuperficialWindowAccessPhoebeEnum accessPhoebeEnum);

    /// <summary>
    /// DiskFull关闭复盖窗口的委托
    /// </summary>
    public delegate void DiskFullHideDelegate();

    public delegate void UpdateHideCompletedDelegate(bool bDialogRes);

    public enum AddTextWaterMarkEnum
    {
        TextWaterMark = 0,   //添加文本水印
        None = 1,            //不添加
    }

    public enum ErrorTipPositions 
    {
        Right = 0,
        Top = 1,
        CenterBottom = 2,   //目标下方居中
        BottomRight = 3,    //目标右下方
        LeftMiddle = 4,     //目标左侧居中
    }

    public enum ToolTipEnum       //提示信息的类型，相册名称，相册简介等
    {
        AlbumName = 0,
        AlbumDesc = 1,
    }

    /// <summary>
    /// MyAlbum is 0, and TheirAlbum takes 1 implicitly.
    /// </summary>
    public enum SelectedTabItemEnum //选中的TabItem的类型，我的相册，Ta的相册等
    {
        MyAlbum = 0,
        TheirAlbum,
    }

}
