/*
 * Runs the friend-share, public-group and print calls of the communication layer against the
 * fixture's HTTP server. Each test first creates, through ServerAPILib requests, the accounts,
 * albums and photos it reads. Reply<T> turns a callback pair into a blocking wait: success stores
 * Value, failure stores Error, and Wait asserts that a reply came within 30 seconds with no error.
 * Call attaches such a Reply to a request through a Callback and hands the request to a thread
 * pool's queue method. A second class calls the download helper's private completion step on the
 * curated and net album XML stores, kept in a temporary data folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Xunit;
using Pools = Com.Zenvalor.Phoebe.ThreadsManager.ThreadsManager;

namespace Phoebe.Tests
{
    /// <summary>
    /// The sharing and print jobs of 001 against the stand-in. The albums and photos they read are
    /// put on the stand-in beforehand through ServerAPI.
    /// </summary>
    [Collection("Network")]
    public class TransferTests
    {
        /// <summary>
        /// Used for two things only: its Server is where new accounts are added, and its TempDir is
        /// where the JPEGs to upload are written.
        /// </summary>
        private readonly NetworkFixture m_fixture;

        /// <summary>
        /// xUnit supplies the fixture for the Network collection. The class keeps it only to reach
        /// the server and the temp folder.
        /// </summary>
        public TransferTests(NetworkFixture fixture)
        {
            m_fixture = fixture;
        }

        /// <summary>
        /// Waits for one reply through a 001 callback pair.
        /// </summary>
        private class Reply<T>
        {
            public T Value;
            public object Error;
            /// <summary>
            /// Either Set or Fail signals this event. If no reply ever arrives, Wait fails with the
            /// "no reply" assertion after its timeout instead of blocking forever.
            /// </summary>
            public ManualResetEvent Done = new ManualResetEvent(false);

            /// <summary>
            /// Value is written before the event is signalled, so Wait, which reads Value after
            /// WaitOne returns, sees the value.
            /// </summary>
            public void Set(T value)
            {
                Value = value;
                Done.Set();
            }

            /// <summary>
            /// Error is typed object so it can hold an ErrorCode or any argument the transfer
            /// classes' error callbacks pass. It signals the same event, so Wait returns on either
            /// path.
            /// </summary>
            public void Fail(object error)
            {
                Error = error;
                Done.Set();
            }

            /// <summary>
            /// A null Value with no Error passes. The private-album check further down depends on
            /// this.
            /// </summary>
            public T Wait()
            {
                Assert.True(Done.WaitOne(30000), "no reply");
                Assert.True(Error == null, "error " + Error);
                return Value;
            }
        }

        /// <summary>
        /// Sends one ServerAPILib request and waits for its result. The queue argument is a pool's
        /// queue method, such as Pools.OtherAPI. The call ends through the response delegate or
        /// through an error delegate carrying a real code.
        /// </summary>
        private static ResponseData Call(RequestData request, Action<RequestData> queue)
        {
            Reply<ResponseData> reply = new Reply<ResponseData>();
            Callback callback = new Callback();
            callback.AddResponseDelegate(delegate (Guid g, ResponseData r, string t) { reply.Set(r); });
            callback.AddErrorDelegate(delegate (Guid g, ErrorCode e, RequestData r, string t)
            {
                // An error callback reporting Error_None is ignored and does not end the wait.
                // Only a response or a real error code finishes it.
                if (e != ErrorCode.Error_None)
                {
                    reply.Fail(e);
                }
            });
            // The callback is attached before the request is queued, so the reply has somewhere to
            // go.
            request.CallbackFunc = callback;
            queue(request);
            return reply.Wait();
        }

        /// <summary>
        /// A new account on the stand-in holding one album with one photo; returns the album id.
        /// </summary>
        private long NewUserWithAlbum(string sUser, string sAlbum, AuthType authType, out UploadPhotosResult photo)
        {
            // Every account gets the same fixed password. The login sends the value
            // LoginAssistant.GetRightPwd derives from the user name and that password. The
            // returned token is reused for the album call and the upload call.
            m_fixture.Server.AddUser(sUser, "pw");
            string sToken = ServerAPILib.DecodeLogin(Call(ServerAPILib.EncodeLogin(Guid.NewGuid(), null, sUser, LoginAssistant.GetRightPwd(sUser, "pw")), Pools.OtherAPI)).Token;
            // The AuthType given here decides whether the album appears in the friend and group
            // listings checked later.
            AddAlbumResult album = ServerAPILib.DecodeAddAlbum(Call(ServerAPILib.EncodeAddAlubum(Guid.NewGuid(), null, sAlbum, "", authType, "", sUser, sToken), Pools.OtherAPI));
            // The album must report status 999 before its Id is used for the upload.
            Assert.Equal(999, (int)album.Status);
            string sFile = Path.Combine(m_fixture.TempDir, Guid.NewGuid().ToString("N") + ".jpg");
            using (Bitmap bmp = new Bitmap(40, 30))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // The fill colour comes from the album name's hash, taken by Color.FromArgb as
                    // a packed ARGB value, alpha included. Albums with different names therefore
                    // get differently coloured photos.
                    g.Clear(Color.FromArgb(sAlbum.GetHashCode()));
                }
                bmp.Save(sFile, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            // The upload is a RequestData built on the local file path, with the album, user and
            // token filled in. It goes to the QuickCommonUpload pool.
            RequestData upload = new RequestData(Guid.NewGuid(), sFile, null);
            upload.aid = album.Id;
            upload.username = sUser;
            upload.token = sToken;
            upload.SendOf = true;
            // The decoded upload result is returned through photo, so tests can compare its Id and
            // URLs with what the listings report later.
            photo = ServerAPILib.DecodeUploadPhoto(Call(upload, Pools.QuickCommonUpload));
            Assert.Equal(999, (int)photo.Status);
            return album.Id;
        }

        [Fact]
        public void Friend_PublicAlbumAndItsPhotosListed()
        {
            string sFriend = "bob" + Guid.NewGuid().ToString("N").Substring(0, 6);
            UploadPhotosResult photo;
            long nAlbum = NewUserWithAlbum(sFriend, "Bob's trip", AuthType.Public, out photo);
            UploadPhotosResult hiddenPhoto;
            // A second user with a public album of its own. Because it exists, the single-album
            // assertion below also shows that the friend listing excludes other users' albums.
            NewUserWithAlbum(sFriend + "x", "other", AuthType.Public, out hiddenPhoto);
            MyFriendsShareAlbumTran tran = MyFriendsShareAlbumTran.UniqueInstance;

            // Added under the mail name the dialog takes; the server knows the short name.
            Reply<AddFriendIndexResponseArgs> added = new Reply<AddFriendIndexResponseArgs>();
            // Fail is passed as a method group, so the argument of AddFriend's error callback is
            // stored directly as Error.
            tran.AddFriend(sFriend + "@mail-a.example", delegate (DelegateBasePostArgs a) { added.Set(a as AddFriendIndexResponseArgs); }, added.Fail);
            AddFriendIndexResponseArgs index = added.Wait();
            Assert.True(index.m_IsSuccess);
            // The reply echoes the account name exactly as given, mail suffix included. The index
            // lookups below use the short name.
            Assert.Equal(sFriend + "@mail-a.example", index.m_sAccountName);

            Reply<GetFriendAlbumIndexResponseArgs> albums = new Reply<GetFriendAlbumIndexResponseArgs>();
            // The album index URL comes from the AddFriend reply, so the three calls have to run
            // in this order.
            tran.GetAlbumIndex(index.m_GetIndexResult.AlbumIndexUrl, sFriend, delegate (DelegateBasePostArgs a) { albums.Set(a as GetFriendAlbumIndexResponseArgs); }, albums.Fail);
            GetFriendAlbumIndexResponseArgs list = albums.Wait();
            Assert.True(list.m_IsSuccess);
            // Only the friend's own album is listed, not the other user's public album.
            AlbumInfo album = Assert.Single(list.m_AlbumsListResult.AlbumInfos);
            Assert.Equal(nAlbum, album.Id);
            Assert.Equal("Bob's trip", album.Name);

            Reply<GetFriendPhotoIndexResponseArgs> photos = new Reply<GetFriendPhotoIndexResponseArgs>();
            // The photo listing is reached through the Purl of the album returned by the previous
            // listing.
            tran.GetPhotoIndex(album.Purl, sFriend, album.Id, delegate (DelegateBasePostArgs a) { photos.Set(a as GetFriendPhotoIndexResponseArgs); }, photos.Fail);
            GetFriendPhotoIndexResponseArgs photoList = photos.Wait();
            Assert.True(photoList.m_IsSuccess);
            Assert.Equal(nAlbum, photoList.m_AlbumID);
            PhotoInfo listed = Assert.Single(photoList.m_PhotoListResult.PhotoInfos);
            // The listed photo's Id and original URL must match the result NewUserWithAlbum got
            // from the upload.
            Assert.Equal(photo.Id, listed.Id);
            Assert.Equal(photo.Ourl, listed.Ourl);
        }

        [Fact]
        public void Friend_UnknownAccount_RefusedWithoutAnIndex()
        {
            Reply<AddFriendIndexResponseArgs> added = new Reply<AddFriendIndexResponseArgs>();
            // The random name has no account. The reply still arrives through the success
            // delegate, with m_IsSuccess false, so Wait does not fail.
            MyFriendsShareAlbumTran.UniqueInstance.AddFriend("nobody" + Guid.NewGuid().ToString("N"), delegate (DelegateBasePostArgs a) { added.Set(a as AddFriendIndexResponseArgs); }, added.Fail);
            Assert.False(added.Wait().m_IsSuccess);
        }

        [Fact]
        public void PaiPai_SubjectGroupsArePublicAlbums_GroupPhotosFetched()
        {
            string sUser = "pp" + Guid.NewGuid().ToString("N").Substring(0, 6);
            UploadPhotosResult photo;
            long nPublic = NewUserWithAlbum(sUser, "Beach", AuthType.Public, out photo);
            UploadPhotosResult privatePhoto;
            // The private album belongs to a separate user, so it cannot take the public album's
            // place in the group listing.
            long nPrivate = NewUserWithAlbum(sUser + "p", "Diary", AuthType.Private, out privatePhoto);
            PaiPaiShareAlbumTran tran = PaiPaiShareAlbumTran.UniqueInstance;

            // Newest first: the public album just made heads the first page.
            Reply<List<PhotoGroupData>> groups = new Reply<List<PhotoGroupData>>();
            // The two arguments of 1 ask for a single group on the first page, so only the most
            // recently created public album can be that entry.
            tran.GetPhotoGroupIndex(new List<PicType> { PicType.Travel, PicType.Scenery }, 1, 1, groups.Set, delegate (ErrorCode e) { groups.Fail(e); });
            PhotoGroupData group = Assert.Single(groups.Wait());
            Assert.Equal(nPublic, group.m_PhotoGroupID);
            Assert.Equal("Beach", group.m_PhotoGroupTitle);
            // m_ThemeType holds the PicType number as text. Here it is Travel's value.
            Assert.Equal(((int)PicType.Travel).ToString(), group.m_ThemeType);
            Assert.Equal(1, group.m_PhotoGroupCount);
            Assert.Equal(sUser, group.m_sUserFullName);
            // The group's cover URLs are the T and M URLs of the only photo uploaded to the album.
            Assert.Equal(photo.Turl, group.m_sCoverTFURL);
            Assert.Equal(photo.Murl, group.m_sCoverMFURL);

            Reply<List<PaiPaiPhotoData>> pics = new Reply<List<PaiPaiPhotoData>>();
            tran.GetPhotoIndex(nPublic, pics.Set, delegate (ErrorCode e) { pics.Fail(e); });
            PaiPaiPhotoData pic = Assert.Single(pics.Wait());
            Assert.Equal(photo.Id, pic.m_lPhotoID);
            Assert.Equal(photo.Surl, pic.m_sPhotoSFURL);

            // A private album is no group: the caller gets null, as for an empty page.
            Reply<List<PaiPaiPhotoData>> hidden = new Reply<List<PaiPaiPhotoData>>();
            // A private album answers through the success delegate with a null list, so Wait
            // passes and returns null.
            tran.GetPhotoIndex(nPrivate, hidden.Set, delegate (ErrorCode e) { hidden.Fail(e); });
            Assert.Null(hidden.Wait());
        }

        [Fact]
        public void Print_PriceTableFetchedAndUnpacked()
        {
            Reply<ResponseData> reply = new Reply<ResponseData>();
            PELVITIXCommunication.UniqueInstance.AskPrintParam(delegate (Guid g, ResponseData r, string t) { reply.Set(r); },
                delegate (Guid g, ErrorCode e, RequestData r, string t) { reply.Fail(e); });
            // The reply body is compressed. DecompressByteArray unpacks it into the UTF-8 XML
            // parsed below.
            byte[] table = PELVITIXCommunication.UniqueInstance.DecompressByteArray(reply.Wait());

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Encoding.UTF8.GetString(table));
            XmlNodeList products = doc.SelectNodes("/list/product");
            // Five product elements sit under list. The first has type 0 and a Fuji price written
            // with two decimals.
            Assert.Equal(5, products.Count);
            Assert.Equal("0", products[0].Attributes["type"].Value);
            Assert.Equal("0.60", products[0].Attributes["priceFuji"].Value);
        }

        [Fact]
        public void Print_ProjectSentByTheUser_GetsAnId_AStaleTokenIsRefused()
        {
            LoginDoneArgs login = CommunicationTests.Login("alice@mail-a.example", "secret");
            Assert.Equal(ServerAPIStatus.SUCCESS, login.m_status);
            PELVITIXCommunicationParam param = new PELVITIXCommunicationParam();
            param.sUserName = "alice@mail-a.example";
            param.sToken = login.m_sToken;
            param.sSendInfo = "<PrintProjectXML><Name>Holiday</Name></PrintProjectXML>";

            // With a valid token, the decompressed body is a key=value line whose value starts
            // with P.
            Assert.StartsWith("pphoto=P", SendProject(param));

            // The same request with a token the server does not know. The answer is the body "0",
            // delivered through the success path rather than the error delegate.
            param.sToken = "stale";
            Assert.Equal("0", SendProject(param));
        }

        /// <summary>
        /// Sends param through SendProjectXMLInfobyUser and returns the decompressed body as text.
        /// An error callback makes the Wait fail.
        /// </summary>
        private static string SendProject(PELVITIXCommunicationParam param)
        {
            Reply<ResponseData> reply = new Reply<ResponseData>();
            PELVITIXCommunication.UniqueInstance.SendProjectXMLInfobyUser(delegate (Guid g, ResponseData r, string t) { reply.Set(r); },
                delegate (Guid g, ErrorCode e, RequestData r, string t) { reply.Fail(e); }, param);
            return Encoding.UTF8.GetString(PELVITIXCommunication.UniqueInstance.DecompressByteArray(reply.Wait()));
        }
    }

    /// <summary>
    /// A finished download of a net → curated album sync, as the download helper's completion
    /// (ProcessDownloadPhotoSuccessByURL) handles it; the transfer itself can't run here (WPF).
    /// </summary>
    [Collection("AppDataFolder")]
    public class ChoseAlbumDownloadTests : IDisposable
    {
        private string m_sDataPath;

        public ChoseAlbumDownloadTests()
        {
            // Points the data folders at a temp folder, then loads the curated-album XML from it
            // and the net-album store for a test user. The completion step below reads both
            // stores.
            m_sDataPath = PhoebeGlobalTests.UseTempDataFolders();
            FManagerDatas.m_ChoseAlbumXMLManage.LoadChoseAlbumXML(m_sDataPath);
            NetAlbumDataOperations.LoadXMLToInitNetAlbumDataSource("dora");
        }

        public void Dispose()
        {
            // The net-album XML document lives in static state. Clearing it makes the next test in
            // the collection load its own.
            FManagerDatas.m_NetAlbumXMLManage.SetXmlDocumentNull();
            try
            {
                Directory.Delete(m_sDataPath, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void SyncDownload_JoinsTheCuratedAlbum_WithTheNetPhotoId_AndBothAreSynced()
        {
            // AddChoseAlbum returns the new curated album's guid. That guid links the two stores
            // and is passed in every request below.
            string chose = ChoseAlbumDataOperations.AddChoseAlbum("Picks", "");
            NetAlbumDataOperations.AddNetAlbumNode(7, "Trip", "", 0, 0, "", 1, 1, 1);
            // The link is recorded on both sides: net album 7 names the curated guid, and the
            // curated album names net album 7 with state NotSync.
            NetAlbumDataOperations.ModifyNetAlbumNodeAttribute(7, XmlConstStringDefine.sNet_AlbumElement_SynChoseGuidAttribute, chose);
            ChoseAlbumDataOperations.ModifyChoseAlbumNodeSyn(chose, 7, SyncStatesEnum.NotSync, false);
            // Photo 71 has to exist in net album 7 for the sync download of 71 to be matched
            // against it.
            NetAlbumDataOperations.AddPhoto(7, 71, SyncStatesEnum.NotSync, "", "", "", "", "", "", "", 1, 1, "", "", 1);
            string synced = Path.Combine(m_sDataPath, "71.jpg");
            string dropped = Path.Combine(m_sDataPath, "72.jpg");

            // The completion handler is private, so it is reached by reflection and invoked on the
            // helper's shared instance.
            MethodInfo done = typeof(NetAlbumDownloadHelper).GetMethod("ProcessDownloadPhotoSuccessByURL", BindingFlags.NonPublic | BindingFlags.Instance);
            // A sync-type completion for album 7 and photo 71, downloaded to the synced path
            // inside the curated album. The last argument repeats that local file path.
            done.Invoke(NetAlbumDownloadHelper.UniqueInstance, new object[] { Guid.NewGuid(),
                new DownloadRequestToResponseData(Guid.NewGuid(), OperationType.Download_Syn_ToChoseAlbum, 7, 71, synced, chose), synced });

            // The curated album now holds exactly one file, at the downloaded path, and that file
            // keeps net photo id 71.
            Assert.Equal(new string[] { synced }, ChoseAlbumDataOperations.GetChoseFileNodeAttributeArray(chose, XmlConstStringDefine.sChose_FileElement_FullPathAttribute));
            Assert.Equal("71", ChoseAlbumDataOperations.GetChoseFileNodeAttribute(synced, XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute));
            // The curated album is marked synced, while net album 7 is still reported as
            // Synchronizating.
            Assert.Equal(((int)SyncStatesEnum.SYNC_STATE_SYNCED).ToString(), ChoseAlbumDataOperations.GetChoseAlbumNodeAttribute(chose, XmlConstStringDefine.sChose_AlbumElement_SynStateAttribute));
            Assert.Equal((int)SyncStatesEnum.Synchronizating, NetAlbumDataOperations.GetAlbumSynState(7));

            // A photo dragged onto the album joins it as a new file, its net id not kept.
            done.Invoke(NetAlbumDownloadHelper.UniqueInstance, new object[] { Guid.NewGuid(),
                new DownloadRequestToResponseData(Guid.NewGuid(), OperationType.SAVEDIRECTORY2CHOSE, 7, 71, dropped, chose), dropped });
            // A SAVEDIRECTORY2CHOSE completion adds a second file, even though it names the same
            // album 7 and photo 71.
            Assert.Equal(2, ChoseAlbumDataOperations.GetFileCountByChoseGuid(chose));
            // That dropped file is stored with photo id 0.
            Assert.Equal("0", ChoseAlbumDataOperations.GetChoseFileNodeAttribute(dropped, XmlConstStringDefine.sChose_FileElement_PhotoIDAttribute));
        }
    }
}
