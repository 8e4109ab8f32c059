/*
 * Declares the two kinds of content the local album view can show, the user's own albums or
 * theirs; the file holds only this enum.
 */
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.FManager;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.ServerAPI;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// 本地相册要显示的内容类型
    /// </summary>
    public enum SelectedTabItemEnum
    {
        MyAlbum,
        TheirAlbum
    }
}
