using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// The shared data of the net side: the loaded NetAlbum.xml, the online album list, friends and print sizes.
    /// </summary>
    public static partial class FManagerDatas
    {
        public static NetAlbumXMLManage m_NetAlbumXMLManage = new NetAlbumXMLManage();
        public static NetAlbumDataCollection s_NetAlbumDataSource = null;
        public static FriendsPhotoList s_FriendsPhotoList = new FriendsPhotoList();
        public static MyFriendsDataSource s_MyFriendDataSource = new MyFriendsDataSource();
        // PaiPai photo groups of the subject last opened
        public static List<PhotoGroupData> s_PaiPaiPhotoGroupList = new List<PhotoGroupData>();
        // PaiPai covers of those groups, or the pictures of one of them, as the right pane shows them
        public static ObservableCollection<TheirRightShowPhoto> s_PaiPaiPhotoList = new ObservableCollection<TheirRightShowPhoto>();
        public static List<PhotoPrintParamItem> sg_PhotoPrintParamItemList = null;
    }
}
