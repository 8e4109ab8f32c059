using System;
using System.IO;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Xunit;

namespace Phoebe.Tests
{
    // Points the program's data folder at a temp folder, so it shares the collection of the others that do.
    [Collection("AppDataFolder")]
    public class ShareTests : IDisposable
    {
        private string m_sDataPath;

        public ShareTests()
        {
            m_sDataPath = PhoebeGlobalTests.UseTempDataFolders();
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(m_sDataPath, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void FriendSection_ListsTheAlbumsStoredForTheFriend()
        {
            MyFriendDataOperaion friends = MyFriendDataOperaion.UniqueInstance;
            friends.Init("carol");
            Assert.True(friends.AddFriend("carol", "dave"));
            FriendAlbumData album = new FriendAlbumData();
            album.m_lAlbumID = 41;
            album.m_sAlbumName = "Dave's garden";
            friends.AddFriendAlbum("dave", album);

            MyFriendData dave = FManagerDatas.s_MyFriendDataSource.FindFriend("dave");
            Assert.Single(dave.Albums);
            Assert.Equal(41, dave.Albums[0].m_lAlbumID);
            Assert.Equal("Dave's garden", dave.Albums[0].AlbumName);

            // After a restart the friend's section is filled when it is expanded.
            friends.Init("carol");
            dave = FManagerDatas.s_MyFriendDataSource.FindFriend("dave");
            Assert.Empty(dave.Albums);
            friends.InitFriendAlbum("dave", "carol");
            Assert.Single(dave.Albums);

            // An album the friend no longer shares leaves the section.
            friends.DeleteFriendAlbum("dave", 41);
            Assert.Empty(dave.Albums);
        }
    }
}
