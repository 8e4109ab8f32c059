/*
 * Checks the local side of FManager against a data folder made fresh for each test. The
 * constructor points the cached application-data path at a new temp tree, puts new static data
 * sources in place and loads the catalogues, so each test starts with nothing catalogued. Tests
 * import folders, create curated albums, lock albums or fill the basket. They then save and call
 * InitXmlDocument again to act as a restart, and assert on both the XML answers and the lists the
 * views bind to. The watcher test drives a separate thread that pumps a Dispatcher, and polls
 * because the watcher's changes arrive asynchronously.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Xunit;

namespace Phoebe.Tests
{
    /// <summary>
    /// The local side of FManager: the folder catalogue, chose albums, locked albums, the basket
    /// and the folder watcher, through the operations the program calls. The data folder is a
    /// temp folder (PhoebeGlobalUtil caches it on first use; the cache is filled with ours).
    /// </summary>
    [Collection("AppDataFolder")]
    public class FManagerLocalTests : IDisposable
    {
        /// <summary>
        /// Named with a new Guid in "N" form (32 hex digits, no dashes), so no two test instances
        /// share a tree; Dispose deletes the whole tree.
        /// </summary>
        private readonly string m_sRoot;
        /// <summary>
        /// Sibling of the data folder under m_sRoot; the picture folders and loose pictures the
        /// tests create live here, apart from the catalogue files.
        /// </summary>
        private readonly string m_sPhotos;

        public FManagerLocalTests()
        {
            m_sRoot = Path.Combine(Path.GetTempPath(), "fmlocal_" + Guid.NewGuid().ToString("N"));
            string data = Path.Combine(m_sRoot, "data");
            m_sPhotos = Path.Combine(m_sRoot, "photos");
            Directory.CreateDirectory(data);
            Directory.CreateDirectory(m_sPhotos);
            // Writes the private static cache by reflection so later data-path lookups return this
            // temp folder; it runs before the sources are replaced and InitXmlDocument loads
            // anything.
            typeof(PhoebeGlobalUtil).GetField("s_AppDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, data);

            // Fresh sources, as the views would hand them over, then the start-up load.
            FileManager.UniqueInstance.LocalParallelDataSource = new LocalFolderDataSource();
            // These lists are statics shared by every test in the process, so each one is replaced
            // to drop what an earlier test left behind.
            FManagerDatas.s_LockedAlbumDataList = new LockedAlbumDataList();
            FManagerDatas.s_lstPhotosShow = new PhotoList();
            FManagerDatas.s_PhotosBasketDataSource = new PhotosBasketCollection();
            // Loads the catalogues from the still-empty data folder; the tests call it again after
            // saving to reload from disk.
            FileManager.UniqueInstance.InitXmlDocument();
        }

        public void Dispose()
        {
            // An empty catalogue ends the watchers before their folders go.
            FManagerDatas.m_LocalFolderXMLManage.LoadLocalFolderXML(Path.Combine(m_sRoot, "none"));
            FileManager.UniqueInstance.s_SystemFileWatch.RefreshWatchFolders();
            try
            {
                // A failed delete is ignored so cleanup cannot fail a test whose asserts passed;
                // the tree then stays in the temp folder.
                Directory.Delete(m_sRoot, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes a real 8 by 6 pixel JPEG at folder\name and returns that full path.
        /// </summary>
        private string MakeJpeg(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            using (Bitmap bmp = new Bitmap(8, 6))
            {
                bmp.SetPixel(1, 1, Color.Red);
                bmp.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        /// <summary>
        /// Makes photos\Trip with a.jpg, b.jpg, c.jpg and notes.txt; imports of it are expected to
        /// count 3, so the text file checks that non-pictures are left out.
        /// </summary>
        private string MakeFolderWithThreeJpegs()
        {
            string folder = Path.Combine(m_sPhotos, "Trip");
            Directory.CreateDirectory(folder);
            MakeJpeg(folder, "a.jpg");
            MakeJpeg(folder, "b.jpg");
            MakeJpeg(folder, "c.jpg");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a picture");
            return folder;
        }

        /// <summary>
        /// Reads the folder's row from the list the views bind to, not from the XML; null means no
        /// row is shown, which is how removed and locked folders are detected.
        /// </summary>
        private static LocalFolderDataInfo ListedFolder(string guid)
        {
            return FManagerDatas.s_LocalDataSource.GetFolderDataInfo(guid);
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms (about 10 s), then checks once more; it returns false
        /// rather than throwing, so the calling Assert reports the failure.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100; i++)
            {
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return condition();
        }

        [Fact]
        public void ImportedFolderIsCataloguedSavedReloadedAndRemoved()
        {
            string folder = MakeFolderWithThreeJpegs();

            // True here means the folder held pictures and was catalogued; the count of 3 is
            // checked in both the XML and the view row.
            Assert.True(LocalFolderDataOperations.StartImportFolder(folder, "", true));
            string guid = LocalFolderDataOperations.GetFolderGuidByFullPath(folder);
            Assert.False(string.IsNullOrEmpty(guid));
            Assert.Equal(3, LocalFolderDataOperations.GetFileCountByFolderGuid(guid));
            Assert.Equal(3, ListedFolder(guid).FilesCountProperty);

            LocalFolderDataOperations.SaveLocalFolderXML();
            // Save then InitXmlDocument acts as a restart: the same guid and the three paths, in
            // a, b, c order, come back from the file.
            FileManager.UniqueInstance.InitXmlDocument();
            Assert.Equal(guid, LocalFolderDataOperations.GetFolderGuidByFullPath(folder));
            string[] files = LocalFolderDataOperations.GetArraysFileNodeAttributes(guid, XmlConstStringDefine.sLocal_FileElement_FullPathAttribute);
            Assert.Equal(new string[] { Path.Combine(folder, "a.jpg"), Path.Combine(folder, "b.jpg"), Path.Combine(folder, "c.jpg") }, files);
            Assert.NotNull(ListedFolder(guid));

            // Removal drops both the catalogue entry and the view row, but the pictures stay on
            // disk.
            LocalFolderDataOperations.RemoveLocalFolder(guid);
            LocalFolderDataOperations.SaveLocalFolderXML();
            FileManager.UniqueInstance.InitXmlDocument();
            Assert.Equal(string.Empty, LocalFolderDataOperations.GetFolderGuidByFullPath(folder));
            Assert.Null(ListedFolder(guid));
            Assert.True(File.Exists(Path.Combine(folder, "a.jpg")));
        }

        [Fact]
        public void ImportOfAFolderWithoutPicturesKeepsNothing()
        {
            string folder = Path.Combine(m_sPhotos, "Empty");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a picture");

            // A folder with no pictures is refused with false and leaves no entry; an unknown path
            // answers string.Empty, not null.
            Assert.False(LocalFolderDataOperations.StartImportFolder(folder, "", true));
            Assert.Equal(string.Empty, LocalFolderDataOperations.GetFolderGuidByFullPath(folder));
        }

        [Fact]
        public void FolderListSelectsTheRowOfAnId()
        {
            // LocalFolderManage.SelectedAlbumItem, list view: the row of the id is selected.
            string folder = MakeFolderWithThreeJpegs();
            LocalFolderDataOperations.StartImportFolder(folder, "", true);
            string guid = LocalFolderDataOperations.GetFolderGuidByFullPath(folder);

            Assert.True(FileManager.UniqueInstance.LocalParallelDataSource.SelectedFolderListBoxItem(guid));
            Assert.True(ListedFolder(guid).IsSelected);
            // A random id not in the catalogue gives false rather than an exception.
            Assert.False(FileManager.UniqueInstance.LocalParallelDataSource.SelectedFolderListBoxItem(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void UnboundFolderIsNotSentToANetAlbum()
        {
            // The description box sends Unknown and NotSyn to the net album only; an unbound
            // folder must answer neither, so its text is kept on the folder.
            string folder = MakeFolderWithThreeJpegs();
            LocalFolderDataOperations.StartImportFolder(folder, "", true);
            string guid = LocalFolderDataOperations.GetFolderGuidByFullPath(folder);
            LocalFolderDataOperations.MaintainLocalFolderSynState(guid);

            long albumID;
            int state = LocalFolderDataOperations.GetFolderToAlbumSynState(guid, out albumID);
            // An album id of 0 means the folder is bound to no net album.
            Assert.Equal(0, albumID);
            Assert.NotEqual(LocalFolderDataOperations.s_FolderToAlbumSynState_Unknown, state);
            Assert.NotEqual(LocalFolderDataOperations.s_FolderToAlbumSynState_NotSyn, state);
        }

        [Fact]
        public void ChoseAlbumIsCreatedFilledListedAndDeleted()
        {
            string photo = MakeJpeg(m_sPhotos, "pick.jpg");

            string guid = ChoseAlbumDataOperations.AddChoseAlbum("Best", "my picks");
            Assert.False(string.IsNullOrEmpty(guid));
            // The name check ignores case, so "best" collides with "Best"; a refused add returns
            // string.Empty.
            Assert.Equal(string.Empty, ChoseAlbumDataOperations.AddChoseAlbum("best", ""));

            // 1 for a new file, 0 for a path the album already holds, so a picture is kept once.
            Assert.Equal(1, ChoseAlbumDataOperations.AddChoseFileNode(guid, photo, true));
            Assert.Equal(0, ChoseAlbumDataOperations.AddChoseFileNode(guid, photo, true));
            Assert.Equal(new string[] { photo }, ChoseAlbumDataOperations.GetChoseFileNodeAttributeArray(guid, XmlConstStringDefine.sChose_FileElement_FullPathAttribute));
            ChoseAlbumDataInfo info = FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(guid);
            Assert.Equal("Best", info.ChoseAlbumNameProperty);
            Assert.Equal(1, info.FilesCountProperty);

            // Showing fills the shared s_lstPhotosShow with this album's photos and marks its
            // type, which the next asserts read.
            ChoseAlbumDataOperations.ShowChoseAlbum(guid);
            Assert.Equal(AlbumType.ChoseAlbum, FManagerDatas.s_lstPhotosShow.AlbumType);
            Assert.Equal(photo, FManagerDatas.s_lstPhotosShow.DataSource[0].PhotoProperty.FilePath);

            ChoseAlbumDataOperations.ChoseAlbumXMLSave();
            FileManager.UniqueInstance.InitXmlDocument();
            Assert.Equal(1, ChoseAlbumDataOperations.GetFileCountByChoseGuid(guid));

            // Because this album is the one shown, deleting its file also empties the shown list.
            ChoseAlbumDataOperations.DelChoseFileNode(guid, photo);
            Assert.Equal(0, ChoseAlbumDataOperations.GetFileCountByChoseGuid(guid));
            Assert.Equal(0, FManagerDatas.s_lstPhotosShow.Count);

            // Deleting the album drops its row but not the picture file.
            ChoseAlbumDataOperations.DelChoseAlbum(guid);
            Assert.Null(FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(guid));
            Assert.True(File.Exists(photo));
        }

        [Fact]
        public void ChoseAlbumRenameRefusesANameInUse()
        {
            string first = ChoseAlbumDataOperations.AddChoseAlbum("One", "");
            string second = ChoseAlbumDataOperations.AddChoseAlbum("Two", "");

            // 0 refuses a name already in use, case ignored ("ONE" against "One"), and 1 accepts a
            // rename; the other album keeps its name.
            Assert.Equal(0, ChoseAlbumDataOperations.ModifyChoseAlbumName(second, "ONE"));
            Assert.Equal(1, ChoseAlbumDataOperations.ModifyChoseAlbumName(second, "Three"));
            Assert.Equal("Three", ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(second, XmlConstStringDefine.sChose_AlbumElement_NameAttribute));
            Assert.Equal("One", FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(first).ChoseAlbumNameProperty);
        }

        // The program keeps the typed password encrypted with itself as key and compares strings.
        private static string Encrypt(string password)
        {
            using (SHA1 sha = SHA1.Create())
            {
                // SHA-1 over the UTF-8 bytes of the password written twice, as Base64; the result
                // differs with case, so "Secret" and "secret" do not match.
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password + password)));
            }
        }

        /// <summary>
        /// Unlocks everything only when the typed password's value equals the stored one; on a
        /// mismatch every lock stays.
        /// </summary>
        private static bool TryUnlock(string typed)
        {
            if (Encrypt(typed) != LockAlbumOperations.GetAlbumPassword())
            {
                return false;
            }
            LockAlbumOperations.UnlockAllAlbum();
            return true;
        }

        [Fact]
        public void LockedFolderOpensOnlyWithTheRightPassword()
        {
            string folder = MakeFolderWithThreeJpegs();
            LocalFolderDataOperations.StartImportFolder(folder, "", false);
            string guid = LocalFolderDataOperations.GetFolderGuidByFullPath(folder);

            LockAlbumOperations.SetAlbumPassword(Encrypt("secret"));
            LockAlbumOperations.LockAlbum(guid, AlbumType.Local);
            Assert.Null(ListedFolder(guid));
            Assert.Equal(guid, FManagerDatas.s_LockedAlbumDataList.Data[0].ID);
            // Locking hides the folder's row and adds it to the locked list, and adding a file to
            // a locked folder returns -3.
            Assert.Equal(-3, LocalFolderDataOperations.AddFileToLocal(guid, MakeJpeg(folder, "d.jpg"), true));

            // Locks and the password outlive a restart.
            LocalFolderDataOperations.SaveLocalFolderXML();
            FileManager.UniqueInstance.InitXmlDocument();
            // The lock is kept as "1" on the folder node, and the locked list is rebuilt from it
            // on reload with exactly one entry.
            Assert.Equal("1", LocalFolderDataOperations.GetFolderNodeAttribute(guid, XmlConstStringDefine.sLocal_FolderElement_IslockedAttribute));
            Assert.Single(FManagerDatas.s_LockedAlbumDataList.Data);

            Assert.False(TryUnlock("Secret"));
            Assert.Null(ListedFolder(guid));
            Assert.Single(FManagerDatas.s_LockedAlbumDataList.Data);

            Assert.True(TryUnlock("secret"));
            Assert.NotNull(ListedFolder(guid));
            // A match shows the folder's row again and empties the locked list.
            Assert.Empty(FManagerDatas.s_LockedAlbumDataList.Data);
        }

        [Fact]
        public void LockedAlbumsJoinTheLockedListInTheOrderLocked()
        {
            // The curated list's item style hides a row marked locked.
            string guid = ChoseAlbumDataOperations.AddChoseAlbum("Picks", "");
            LockAlbumOperations.LockAlbum(guid, AlbumType.ChoseAlbum);
            Assert.True(FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(guid).IsLocked);
            // The curated album is the first locked, so it is entry 0.
            Assert.Equal(AlbumType.ChoseAlbum, FManagerDatas.s_LockedAlbumDataList.Data[0].AlbumType);

            // A folder locked next joins at the end, the row the lock handlers select.
            string folder = MakeFolderWithThreeJpegs();
            LocalFolderDataOperations.StartImportFolder(folder, "", false);
            string folderGuid = LocalFolderDataOperations.GetFolderGuidByFullPath(folder);
            LockAlbumOperations.LockAlbum(folderGuid, AlbumType.Local);
            Assert.Equal(folderGuid, FManagerDatas.s_LockedAlbumDataList.Data[1].ID);

            // Unlocking entry 0 clears the album's IsLocked flag and moves the folder up to index
            // 0.
            LockAlbumOperations.UnlockAlbum(FManagerDatas.s_LockedAlbumDataList.Data[0]);
            Assert.False(FileManager.UniqueInstance.ChoseAlbumDataSource.FindeChoseAlbumDataInfo(guid).IsLocked);
            Assert.Equal(folderGuid, FManagerDatas.s_LockedAlbumDataList.Data[0].ID);
        }

        [Fact]
        public void BasketKeepsEachPhotoOnce()
        {
            PhotosBasketCollection basket = FManagerDatas.s_PhotosBasketDataSource;
            string a = MakeJpeg(m_sPhotos, "a.jpg");
            string b = MakeJpeg(m_sPhotos, "b.jpg");
            string c = MakeJpeg(m_sPhotos, "c.jpg");
            // A new basket starts collapsed.
            Assert.Equal(PhotosBasketStates.Collapsed, basket.ExpandState);

            basket.AddPhotoToBasket(new BasketPhoto(new Photo(a, AlbumType.Local)));
            basket.AddPhotoToBasket(new BasketPhoto(new Photo(b, AlbumType.Local)));
            basket.AddPhotoToBasket(new BasketPhoto(new Photo(c, AlbumType.Local)));
            // A second BasketPhoto for a.jpg, though a new object, leaves the count at 3: the
            // basket matches by photo, not by wrapper.
            basket.AddPhotoToBasket(new BasketPhoto(new Photo(a, AlbumType.Local)));
            Assert.Equal(3, basket.PhotosData.Count);

            RightShowPhoto shownB = new RightShowPhoto(b, 0, AlbumType.Local);
            // A RightShowPhoto made only from b's path reports it is in the basket.
            Assert.True(shownB.HasInBasket);
            basket.RemovePhotoAsOther(shownB.PhotoProperty);
            Assert.Equal(2, basket.PhotosData.Count);
            Assert.False(basket.ContainPhoto(shownB.PhotoProperty));
            // ContainPhoto answers null for a null photo and false for a photo it does not hold.
            Assert.Null(basket.ContainPhoto(null));
            Assert.Equal(2, basket.GetPrintAddPhotos().Count);

            basket.CleanPhotos();
            Assert.Empty(basket.PhotosData);
        }

        [Fact]
        public void WatcherCataloguesAPictureAddedToAWatchedFolder()
        {
            string folder = MakeFolderWithThreeJpegs();
            LocalFolderDataOperations.StartImportFolder(folder, "", true);
            string guid = LocalFolderDataOperations.GetFolderGuidByFullPath(folder);
            // The shown list belongs to a thread that pumps, as the UI thread does.
            ManualResetEvent ready = new ManualResetEvent(false);
            // Waiting on ready makes sure s_lstPhotosShow is replaced on the pumping thread before
            // its AlbumType and ID are set here. IsBackground lets the test process end while
            // Dispatcher.Run still loops.
            Thread ui = new Thread(delegate()
            {
                FManagerDatas.s_lstPhotosShow = new PhotoList();
                ready.Set();
                Dispatcher.Run();
            });
            ui.IsBackground = true;
            ui.Start();
            ready.WaitOne();
            // Marks the shown list as this folder, so the watcher adds the new picture to it as
            // well as to the catalogue.
            FManagerDatas.s_lstPhotosShow.AlbumType = AlbumType.Local;
            FManagerDatas.s_lstPhotosShow.ID = guid;

            string added = MakeJpeg(folder, "new.jpg");
            // The watcher catalogues the new file on its own thread, so the count is polled until
            // it goes from 3 to 4.
            Assert.True(WaitFor(delegate { return LocalFolderDataOperations.GetFileCountByFolderGuid(guid) == 4; }));
            Assert.Equal(added, LocalFolderDataOperations.GetFileNodeAttribute(guid, added, XmlConstStringDefine.sLocal_FileElement_FullPathAttribute));
            Assert.True(WaitFor(delegate { return FManagerDatas.s_lstPhotosShow.GetPhotoByFilePath(added) != null; }));

            File.Delete(Path.Combine(folder, "a.jpg"));
            // Deleting a.jpg is picked up the same way, bringing the count back to 3.
            Assert.True(WaitFor(delegate { return LocalFolderDataOperations.GetFileCountByFolderGuid(guid) == 3; }));

            // While suspended, changes are not taken for outside ones.
            FileManager.UniqueInstance.s_SystemFileWatch.SuspendFileWatcher();
            MakeJpeg(folder, "moved.jpg");
            // The 1.5 s pause gives a change time to arrive while suspended; after resuming,
            // moved.jpg is still not catalogued and the count stays 3.
            Thread.Sleep(1500);
            FileManager.UniqueInstance.s_SystemFileWatch.ResumeFileWatcher();
            Assert.Equal(3, LocalFolderDataOperations.GetFileCountByFolderGuid(guid));
        }
    }
}
