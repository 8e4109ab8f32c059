namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// The net-side data sources FileManager holds; the views hand them over at start.
    /// </summary>
    public partial class FileManager
    {
        public RecoverTranJobDataManager m_RecoverTranJobDataManager = new RecoverTranJobDataManager();

        // The PaiPai subject list is the one PaipaiSubjectDataOperations fills.
        public PaipaiSubjectsAreaDataSource PaipaiSubjectsDataSource
        {
            get
            {
                return PaipaiSubjectDataOperations.UniqueInstance.SubjectsDataSource;
            }
            set
            {
                PaipaiSubjectDataOperations.UniqueInstance.SubjectsDataSource = value;
            }
        }

        // The friends list is one object, shared with FManagerDatas.s_MyFriendDataSource.
        public MyFriendsDataSource FriendDataSource
        {
            get
            {
                return FManagerDatas.s_MyFriendDataSource;
            }
            set
            {
                // A list handed over after a log-in (a silent one at auto-start) takes its friends.
                MyFriendsDataSource old = FManagerDatas.s_MyFriendDataSource;
                FManagerDatas.s_MyFriendDataSource = value;
                if (old != null && value != null && old != value)
                {
                    foreach (MyFriendData friend in old.FriendsCollection.ToArrayCopy())
                    {
                        value.FriendsCollection.Add(friend);
                    }
                }
            }
        }

        // The online album list is one object, shared with FManagerDatas.s_NetAlbumDataSource.
        public NetAlbumDataCollection NetAlbumDataSource
        {
            get
            {
                return FManagerDatas.s_NetAlbumDataSource;
            }
            set
            {
                // A list handed over after a log-in (a silent one at auto-start) takes its albums.
                NetAlbumDataCollection old = FManagerDatas.s_NetAlbumDataSource;
                FManagerDatas.s_NetAlbumDataSource = value;
                if (old != null && value != null && old != value)
                {
                    value.MyAccountName = old.MyAccountName;
                    foreach (NetAlbumDataInfo info in old.DataSource.ToArrayCopy())
                    {
                        value.PutNetAlbumDataInfo(info, -1);
                    }
                }
            }
        }
    }
}
