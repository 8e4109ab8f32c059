/*
 * Declares two enums and no logic: one names the groups of other users' content, such as weekly
 * picks and followed photographers; the other names first- and second-level sections of friend
 * albums and PaiPai subjects.
 */
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe
{
    public enum TheirsGroupType
    {
        WEEKLYRECOMMEND,//一周推荐
        HOTPHOTOGRAPHER,//人气摄影师
        SUBSCRIBEPAIPAI,//订阅的泡泡
        NOTICEPHOTOGRAPHER,//关注的摄影师
        NOTICEFRIENDS//关注的好友
    }

    /// <summary>
    /// 相片用的类型枚举
    /// </summary>
    public enum NEItemSectionTypeEnum
    {
        FriendAlbumFirstClass,//好友相册1
        FriendAlbumSecondClass,//好友相册二级
        PaiPaiSubjectFirstClass,//泡泡专辑1
        PaiPaiSubjectSecondClass//泡泡专辑二级
    }
}
