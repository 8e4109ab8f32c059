/*
 * Checks the XML stores under the data folder that PhoebeGlobalTests.UseTempDataFolders gives each
 * test instance: the per-user net album cache, print projects, friends and photo subjects. Most
 * tests write through the operations classes, then drop the loaded document with
 * SetXmlDocumentNull, or build a new manager or call Init again, and reload, so what is asserted
 * is what came back from disk. The net album document is held in the static
 * FManagerDatas.m_NetAlbumXMLManage, so Dispose drops it before deleting the folder. Sync tests
 * also load the local catalogue, because what counts as a new net photo depends on the bound
 * folder or curated album.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Xunit;

namespace Phoebe.Tests
{
    // Tests that point the program's data folder at a temp folder share one collection, so
    // they never run at the same time.
    [Collection("AppDataFolder")]
    public class FManagerNetTests : IDisposable
    {
        /// <summary>
        /// The temp data root; UserDir builds per-user paths under it and Dispose deletes it.
        /// </summary>
        private string m_sDataPath;

        public FManagerNetTests()
        {
            m_sDataPath = PhoebeGlobalTests.UseTempDataFolders();
            // The main window hands its online album list over at start, as here.
            FileManager.UniqueInstance.NetAlbumDataSource = new NetAlbumDataCollection();
        }

        public void Dispose()
        {
            // Clears the static net album document so the next test does not start with this
            // test's albums; only an IOException while deleting is ignored.
            FManagerDatas.m_NetAlbumXMLManage.SetXmlDocumentNull();
            try
            {
                Directory.Delete(m_sDataPath, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Gives Users\&lt;user&gt; under the data root, the folder where that user's NetAlbum.xml
        /// is checked.
        /// </summary>
        private string UserDir(string user)
        {
            return Path.Combine(Path.Combine(m_sDataPath, "Users"), user);
        }

        [Fact]
        public void NetAlbumCache_AlbumsAndPhotosComeBackAfterReload()
        {
            // Loading for alice, with no file there yet, also sets where SaveNetAlbumXML writes:
            // Users\alice\NetAlbum.xml is checked below.
            NetAlbumDataOperations.LoadXMLToInitNetAlbumDataSource("alice");
            Assert.True(NetAlbumDataOperations.AddNetAlbumNode(11, "Trip", "summer", (int)AuthType.Public, 0, "", 1000, 2000, 1));
            Assert.True(NetAlbumDataOperations.AddNetAlbumNode(22, "Home", "", (int)AuthType.Private, 0, "", 3000, 4000, 1));
            NetAlbumDataOperations.AddPhoto(11, 501, SyncStatesEnum.SYNC_STATE_SYNCED, "beach", "o1", "m1", "s1", "", "", "", 800, 600, "t1", "q1", 5000);
            NetAlbumDataOperations.AddPhoto(11, 502, SyncStatesEnum.NotSync, "sea", "o2", "m2", "s2", "", "", "", 1024, 768, "t2", "q2", 6000);
            NetAlbumDataOperations.ModifyNetAlbumPhotoNodeAttribute(502, XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute, @"C:\cache\502.jpg");
            // Recounts album 11 from its photo nodes, giving the count of 2 checked after the
            // reload.
            NetAlbumDataOperations.ModifyAlbumPhotoCount(11);
            NetAlbumObjectManager manager = FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumObjectManager();
            // Placing album 22 and photo 502 at index 0 makes the reload order 22 then 11, and 502
            // then 501, not the order they were added.
            manager.InsertSortAlbumID(22, 0);
            manager.GetNetAlbumObject(11).InsertSortPhotoID(502, 0);
            NetAlbumDataOperations.SaveNetAlbumXML();
            // Dropping the document here makes the next load read the saved file.
            FManagerDatas.m_NetAlbumXMLManage.SetXmlDocumentNull();

            Assert.True(File.Exists(Path.Combine(UserDir("alice"), "NetAlbum.xml")));
            NetAlbumDataOperations.LoadXMLToInitNetAlbumDataSource("alice");

            NetAlbumDataCollection albums = FManagerDatas.s_NetAlbumDataSource;
            Assert.Equal(2, albums.DataSource.Count);
            Assert.Equal(22, albums.DataSource[0].NetAlbumIDProperty);
            Assert.Equal("Trip", albums.DataSource[1].NetAlbumNameProperty);
            Assert.Equal(2, albums.DataSource[1].PhotosCountProperty);
            Assert.Equal((int)AuthType.Private, NetAlbumDataOperations.GetAlbumAuth(22));
            Assert.Equal(11, NetAlbumDataOperations.GetAlbumIDByPhotoID(502));
            Assert.Equal(@"C:\cache\502.jpg", NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(502, XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute));
            // Attributes come back as strings, so width 800 reads as "800".
            Assert.Equal("800", NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(11, 501, XmlConstStringDefine.sNet_PhotoElement_OPWidthAttribute));
            Assert.Equal(new List<long> { 502, 501 }, FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumNodeByAlbumID(11).SortPhotoIDListAttribute);
            // A file saved by this code carries version "1".
            Assert.Equal("1", NetAlbumDataOperations.GetXmlVersion());
        }

        [Fact]
        public void NetAlbumList_FollowsCreateRenameAndDelete()
        {
            NetAlbumDataOperations.LoadXMLToInitNetAlbumDataSource("dave");
            // One reference to the bound list, kept so the asserts show later edits change that
            // same list in place.
            IList<NetAlbumDataInfo> rows = FileManager.UniqueInstance.NetAlbumDataSource.DataSource;

            // As the created-album and album-index callbacks write them: at the end, and at a place.
            Assert.True(NetAlbumDataOperations.AddNetAlbumNode(31, "Trip", "", (int)AuthType.Public, 0, "", 1, 0, 1));
            // Album 32 comes first and album 31 second, so the sorted add comes before the album
            // added at the end.
            Assert.True(NetAlbumDataOperations.AddSortNetAlbumNode(32, "Home", "", (int)AuthType.Public, 0, "", 0, 2, 0, 1));
            Assert.Equal(2, rows.Count);
            Assert.Equal(32, rows[0].NetAlbumIDProperty);
            NetAlbumDataInfo trip = rows[1];
            Assert.Equal("Trip", trip.NetAlbumNameProperty);

            NetAlbumDataOperations.ModifyAlbumNodeProperty(31, "Summer", "sea", (int)AuthType.Private);
            // The edit changes the existing row object (Assert.Same), so anything bound to that
            // row sees the new name and auth.
            Assert.Same(trip, rows[1]);
            Assert.Equal("Summer", trip.NetAlbumNameProperty);
            Assert.Equal((int)AuthType.Private, trip.AuthrityProperty);

            // After album 32 is deleted, only the Trip row is left.
            NetAlbumDataOperations.DeleteAlbumNode(32);
            Assert.Equal(new List<NetAlbumDataInfo> { trip }, rows);
        }

        [Fact]
        public void NetAlbumCache_OldVersionFileIsUpgradedAndKeepsItsAlbums()
        {
            string dir = UserDir("bob");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "NetAlbum.xml");
            // Old layout: a root with no version, holding one album with one photo.
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><NetAlbum><album id=\"7\" name=\"Old\"><photo id=\"70\" desc=\"kept\" /></album></NetAlbum>");

            // The steps of 004's XmlUpdateProgressMananger: check, then write version 1.
            NetAlbumDataOperations.SetNetAlbumXMLSavePath(dir);
            FManagerDatas.m_NetAlbumXMLManage.LoadNetAlbum(path);
            // A version below 1 is what the upgrade check looks for, and the old album can be read
            // before any upgrade.
            Assert.True(PhoebeGlobalUtil.StringToDouble(NetAlbumDataOperations.GetXmlVersion()) < 1);
            Assert.Equal(1, FManagerDatas.m_NetAlbumXMLManage.RootNode.ChildNodes.Count);
            FManagerDatas.m_NetAlbumXMLManage.SetXmlDocumentNull();
            FManagerDatas.m_NetAlbumXMLManage.LoadNetAlbum(path);
            // The reload that follows shows that SetXmlVersion wrote "1" to the file, and that the
            // album name and photo description survived the upgrade.
            FManagerDatas.m_NetAlbumXMLManage.SetXmlVersion("1");
            FManagerDatas.m_NetAlbumXMLManage.SetXmlDocumentNull();

            FManagerDatas.m_NetAlbumXMLManage.LoadNetAlbum(path);
            Assert.Equal("1", NetAlbumDataOperations.GetXmlVersion());
            Assert.Equal("Old", NetAlbumDataOperations.GetNetAlbumNodeAttribute(7, XmlConstStringDefine.sNet_AlbumElement_NameAttribute));
            Assert.Equal("kept", NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(70, XmlConstStringDefine.sNet_PhotoElement_DescAttribute));
        }

        [Fact]
        public void NetAlbumSync_BindingFollowsTheAlbum()
        {
            NetAlbumDataOperations.LoadXMLToInitNetAlbumDataSource("carol");
            // Binds album 5 to the folder id "folder-guid"; album 6 is added with no binding.
            NetAlbumDataOperations.AddNetAlbumNodeSyn(5, "Synced", "", 0, "folder-guid", SyncStatesEnum.Synchronizating, 1, 1, 1);
            NetAlbumDataOperations.AddNetAlbumNode(6, "Free", "", 0, 0, "", 1, 1, 1);
            NetAlbumDataOperations.AddPhoto(5, 51, SyncStatesEnum.SYNC_STATE_SYNCED, "", "", "", "", "", "", "", 1, 1, "", "", 1);
            NetAlbumDataOperations.AddPhoto(5, 52, SyncStatesEnum.NotSync, "", "", "", "", "", "", "", 1, 1, "", "", 1);

            string folderGuid;
            string choseGuid;
            // LOCAL comes with the bound folder's guid; the unbound album 6 gives NONE.
            Assert.Equal(NetSynTo.LOCAL, NetAlbumDataOperations.NetAlbumSynToWhichAlbum(5, out folderGuid, out choseGuid));
            Assert.Equal("folder-guid", folderGuid);
            Assert.Equal(NetSynTo.NONE, NetAlbumDataOperations.NetAlbumSynToWhichAlbum(6));

            // Moving photo 52 puts it in album 6 and takes it off album 5's sort list, leaving
            // only 51.
            NetAlbumDataOperations.MovePhoto(5, 6, new List<long> { 52 });
            Assert.Equal(6, NetAlbumDataOperations.GetAlbumIDByPhotoID(52));
            Assert.Equal(new List<long> { 51 }, FManagerDatas.m_NetAlbumXMLManage.GetNetAlbumNodeByAlbumID(5).SortPhotoIDListAttribute);
        }

        [Fact]
        public void NetAlbumSync_APhotoIsNewUntilAFileOfTheBoundFolderOrAlbumHoldsItsId()
        {
            // The local catalogue as the start loads it, and a folder and a chose album bound to
            // net albums as the syncs bind them.
            FileManager.UniqueInstance.LocalParallelDataSource = new LocalFolderDataSource();
            FileManager.UniqueInstance.InitXmlDocument();
            NetAlbumDataOperations.LoadXMLToInitNetAlbumDataSource("erin");
            string folder = Path.Combine(m_sDataPath, "Home");
            // The local folder is made bound to net album 8, matching the binding set on the net
            // side next.
            string folderGuid = LocalFolderDataOperations.AddLocalFolder(folder, "", false, 8, SyncStatesEnum.NotSync);
            NetAlbumDataOperations.AddNetAlbumNodeSyn(8, "Home", "", 0, folderGuid, SyncStatesEnum.Synchronizating, 1, 1, 1);
            LocalFolderDataOperations.AddFileToLocal(folderGuid, 81, Path.Combine(folder, "a.jpg"), SyncStatesEnum.SYNC_STATE_SYNCED);
            NetAlbumDataOperations.AddPhoto(8, 81, SyncStatesEnum.SYN_FILE_LOCAL, "a", "", "", "", "", "", "", 1, 1, "", "", 1);
            // Put on the album elsewhere: the album list refresh records it as synced.
            NetAlbumDataOperations.AddPhoto(8, 82, SyncStatesEnum.SYNC_STATE_SYNCED, "b", "", "", "", "", "", "", 1, 1, "", "", 1);

            // Only 82 is new: 81 is held by a file of the bound folder, whatever the state on the
            // net photo says.
            Assert.Equal(new List<long> { 82 }, NetAlbumDataOperations.GetNetAlbumNewPhotos(8));

            // The download's file is listed by the folder watcher before its completion.
            string b = Path.Combine(folder, "b.jpg");
            // The file is first listed with no id, then given id 82. Once the folder node's
            // PhotoID reads "82", no photo of album 8 is new.
            LocalFolderDataOperations.AddFileToLocal(folderGuid, b, true);
            LocalFolderDataOperations.AddFileToLocal(folderGuid, 82, b, SyncStatesEnum.SYNC_STATE_SYNCED);
            Assert.Equal("82", LocalFolderDataOperations.GetFileNodeAttribute(folderGuid, b, XmlConstStringDefine.sLocal_FileElement_PhotoIDAttribute));
            Assert.Empty(NetAlbumDataOperations.GetNetAlbumNewPhotos(8));

            string choseGuid = ChoseAlbumDataOperations.AddChoseAlbum("Picks", "");
            string c = Path.Combine(folder, "c.jpg");
            ChoseAlbumDataOperations.AddChoseFileNode(choseGuid, c, false);
            ChoseAlbumDataOperations.ModifyChoseFileSynInfo(choseGuid, c, 91, SyncStatesEnum.SYNC_STATE_SYNCED, false);
            NetAlbumDataOperations.AddNetAlbumNode(9, "Picks", "", 0, 0, "", 1, 1, 1);
            // The same rule holds when the binding is a curated album set through SynChoseGuid: 91
            // is held by c.jpg's sync info even though the net photo says NotSync, so only 92 is
            // new.
            NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(9, XmlConstStringDefine.sNet_AlbumElement_SynChoseGuidAttribute, choseGuid);
            NetAlbumDataOperations.AddPhoto(9, 91, SyncStatesEnum.NotSync, "c", "", "", "", "", "", "", 1, 1, "", "", 1);
            NetAlbumDataOperations.AddPhoto(9, 92, SyncStatesEnum.SYNC_STATE_SYNCED, "d", "", "", "", "", "", "", 1, 1, "", "", 1);
            Assert.Equal(new List<long> { 92 }, NetAlbumDataOperations.GetNetAlbumNewPhotos(9));
        }

        [Fact]
        public void PrintProject_PhotosSizesCountsAndStateSurviveReload()
        {
            // Price table the project reads: six-inch at 0.5 with a 1200 by 800 page, eight-inch
            // at 2.
            PhotoPrintParamItem six = new PhotoPrintParamItem();
            six.Type = 0;
            six.PrintParamPhotoSize = PhotoSize.Type_SixInch;
            six.PriceFuji = 0.5;
            six.PixelWidth = 1200;
            six.PixelHeight = 800;
            PhotoPrintParamItem eight = new PhotoPrintParamItem();
            eight.Type = 3;
            eight.PrintParamPhotoSize = PhotoSize.Type_EightInch;
            eight.PriceFuji = 2;
            FManagerDatas.sg_PhotoPrintParamItemList = new List<PhotoPrintParamItem> { six, eight };

            PrintProjectOperationManager store = new PrintProjectOperationManager();
            // a.jpg added twice at six-inch becomes one product with count 2; b.jpg at eight-inch
            // is a second product.
            store.AddPrintPhoto("prj-1", @"C:\pics\a.jpg", 0, AlbumType.Local, 3000, 2000, PhotoSize.Type_SixInch, "alice");
            store.AddPrintPhoto("prj-1", @"C:\pics\a.jpg", 0, AlbumType.Local, 3000, 2000, PhotoSize.Type_SixInch, "alice");
            store.AddPrintPhoto("prj-1", @"C:\pics\b.jpg", 0, AlbumType.Local, 3000, 2000, PhotoSize.Type_EightInch, "alice");
            store.UpdatePrintProjectName("prj-1", "Holiday");
            store.UpdatePrintProjectExcuteState("prj-1", PrintProjectExecuteStates.UploadZenvalorAddress);

            // A new manager reads the project back, which shows each add and update was written
            // with no separate save step.
            PrintProjectOperationManager reloaded = new PrintProjectOperationManager();
            PrintProjectXML project = reloaded.GetProjectByID("prj-1");
            Assert.NotNull(project);
            Assert.Equal("Holiday", project.Name);
            Assert.Equal("alice", project.NetUserName);
            Assert.Equal(PrintProjectExecuteStates.UploadZenvalorAddress, reloaded.GetUpdateState("prj-1"));
            Assert.Equal(((int)PrintProjectExecuteStates.UploadZenvalorAddress).ToString(), project.ExcuteState);
            // Totals: 2 products and 3 prints, priced 2 x 0.5 + 1 x 2 = 3.0.
            Assert.Equal(2, project.TotalProductCount);
            Assert.Equal(3, project.TotalPrintCount);
            Assert.Equal(3.0, project.TotalPrice, 2);
            Assert.Equal(2, project.Carts.Length);
            PrintPhotoProduct sixProduct = project.Carts[0].m_printphotoproducts[0];
            Assert.Equal((int)PhotoSize.Type_SixInch, project.Carts[0].size);
            Assert.Equal(2, sixProduct.count);
            // Page width comes from the size's price entry (1200); image width comes from the
            // photo (3000).
            Assert.Equal(1200, sixProduct.info.pages.pageinfo.Width);
            Assert.Equal(3000, sixProduct.info.pages.pageinfo.image.Pixwidth);
            // the left pane hands its own list over at start, as MainWindow.InitDataSouceAndXMLManage does
            reloaded.printprojectDS = new PrintProjectDataSource();
            Assert.Single(reloaded.printprojectDS.ProjectsData);
            Assert.Equal(PrintProjectExecuteStates.UploadZenvalorAddress, reloaded.printprojectDS.ProjectsData[0].State);

            // After the delete, a fresh manager no longer finds the project.
            reloaded.DeletePrintProject("prj-1");
            Assert.Null(new PrintProjectOperationManager().GetProjectByID("prj-1"));
        }

        [Fact]
        public void Friends_AddedFriendAndTheirAlbumsAreKept()
        {
            MyFriendDataOperaion friends = MyFriendDataOperaion.UniqueInstance;
            friends.Init("alice");
            Assert.True(friends.AddFriend("alice", "bob"));
            FriendAlbumData album = new FriendAlbumData();
            album.m_lAlbumID = 300;
            album.m_sAlbumName = "Bob's trip";
            album.PhotoCount = 2;
            friends.AddFriendAlbum("bob", album);
            FriendPhotoData p1 = new FriendPhotoData();
            p1.m_lPhotoID = 31;
            p1.m_sMFURL = "m31";
            p1.m_sPhotoDesc = "first";
            FriendPhotoData p2 = new FriendPhotoData();
            p2.m_lPhotoID = 32;
            friends.AddFriendPhoto("bob", 300, new List<FriendPhotoData> { p1, p2 });
            // The cache path is the friend's cache folder plus the photo id and ".jpg".
            string cache = friends.GetFriendCachesPath("alice", "bob") + "31.jpg";
            friends.ModifyFriendPhotoAttribute("bob", 300, 31, XmlConstStringDefine.sFriAlbum_PhotoElement_MFCACHEAttribute, cache);

            // The photo list is fetched again: the cache of a photo still there is kept.
            friends.AddFriendPhoto("bob", 300, new List<FriendPhotoData> { p1 });

            // Init reloads alice's friends from disk: bob reads false, and a name that is no
            // friend reads null.
            friends.Init("alice");
            Assert.Equal(false, FManagerDatas.s_MyFriendDataSource.GetFriendLoginLoadedStatus("bob"));
            Assert.Null(FManagerDatas.s_MyFriendDataSource.GetFriendLoginLoadedStatus("nobody"));
            friends.InitFriendAlbum("bob", "alice");
            Assert.Equal(new List<long> { 300 }, friends.GetExistAlbumIDList("bob"));
            List<FriendPhotoShowRightData> shown = friends.GetFriendAlbumShowData("bob", 300);
            // Only p1 is left after the second fetch, and it still has its cache path and
            // description.
            Assert.Single(shown);
            Assert.Equal(31, shown[0].m_PhotoID);
            Assert.Equal(cache, shown[0].m_sMFCache);
            Assert.Equal("first", friends.GetFriendPhotoAttribute("bob", 300, 31, XmlConstStringDefine.sFriAlbum_PhotoElement_DescAttribute));

            // The removal is saved, so bob reads null after Init.
            friends.RemoveFriend("bob");
            friends.Init("alice");
            Assert.Null(FManagerDatas.s_MyFriendDataSource.GetFriendLoginLoadedStatus("bob"));
        }

        [Fact]
        public void PaiPai_SubscribedSubjectIsListedAfterRestart()
        {
            PaipaiSubjectDataOperations subjects = new PaipaiSubjectDataOperations();
            subjects.Init();
            // Follows only Travel; a new instance below reads it back from disk.
            subjects.UpdatePaiPaiSubjectState(PicType.Travel, true);

            PaipaiSubjectDataOperations restarted = new PaipaiSubjectDataOperations();
            restarted.Init();
            int followed = 0;
            foreach (PaipaiSubjectInfo info in restarted.SubjectsDataSource.SubjectsCollection)
            {
                if (info.IsChoosed)
                {
                    followed++;
                    Assert.Equal("Travel", info.SubjectName);
                }
            }
            Assert.Equal(1, followed);
            Assert.Equal((int)PicType.Travel, restarted.paipaiSubjectXMLManage.GetClassTypeByName("Travel"));
            // An unknown subject name gives -1.
            Assert.Equal(-1, restarted.paipaiSubjectXMLManage.GetClassTypeByName("No such subject"));
        }
    }
}
