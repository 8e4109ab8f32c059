/*
 * Tells which kind of album edit a ModifyAlbumArgs request carries.
 */
namespace Com.Zenvalor.Phoebe.Communication
{
    public enum ModifyAlbumDescEnum
    {
        NoramlModify,   // 普通的修改
        SynModify,      // 修改同步相册的属性  
        OpSynModify     // 修改同步相册的封面
    }
}
