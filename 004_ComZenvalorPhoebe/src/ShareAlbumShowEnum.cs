/*
 * Declares which shared album kind is shown, a friend album or a PaiPai subject; nothing else
 * lives here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using Com.Zenvalor.Phoebe.ThreadsManager;
using System.Web;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.Communication;
namespace Com.Zenvalor.Phoebe
{
    public enum ShareAlbumShowEnum
    {
        FriendAlbum,//好友相册
        PaiPaiSubject//泡泡专辑
    }
}
