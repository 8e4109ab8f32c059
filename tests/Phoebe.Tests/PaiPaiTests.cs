using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Xunit;
using Pools = Com.Zenvalor.Phoebe.ThreadsManager.ThreadsManager;

namespace Phoebe.Tests
{
    /// <summary>
    /// The PaiPai subject calls as 001's PaiPaiShareAlbumTran makes them: through ThreadsManager.OtherAPI.
    /// </summary>
    [Collection("Network")]
    public class PaiPaiTests
    {
        private readonly NetworkFixture m_fixture;
        private readonly string m_sToken;

        public PaiPaiTests(NetworkFixture fixture)
        {
            m_fixture = fixture;
            LoginResult login = ServerAPILib.DecodeLogin(Call(ServerAPILib.EncodeLogin(Guid.NewGuid(), null, "alice", Md5Hex(Encoding.UTF8.GetBytes("secret")))));
            m_sToken = login.Token;
        }

        private static string Md5Hex(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// Queues the request on the pool named (OtherAPI unless given) and waits for its reply.
        /// </summary>
        private static ResponseData Call(RequestData request, Action<RequestData> queue = null)
        {
            ResponseData response = null;
            ErrorCode error = ErrorCode.Error_None;
            ManualResetEvent done = new ManualResetEvent(false);
            Callback callback = new Callback();
            callback.AddResponseDelegate(delegate (Guid g, ResponseData r, string t) { response = r; done.Set(); });
            callback.AddErrorDelegate(delegate (Guid g, ErrorCode e, RequestData r, string t)
            {
                if (e != ErrorCode.Error_None)
                {
                    error = e;
                    done.Set();
                }
            });
            request.CallbackFunc = callback;
            if (queue == null)
            {
                Pools.OtherAPI(request);
            }
            else
            {
                queue(request);
            }
            Assert.True(done.WaitOne(30000), "no callback");
            Assert.True(response != null, "error " + error);
            return response;
        }

        private long AddAlbum(string sName, AuthType authType)
        {
            AddAlbumResult result = ServerAPILib.DecodeAddAlbum(Call(ServerAPILib.EncodeAddAlubum(Guid.NewGuid(), null, sName, "", authType, "", "alice", m_sToken)));
            Assert.Equal(999, (int)result.Status);
            return result.Id;
        }

        private UploadPhotosResult AddPhoto(long nAlbum, Color color)
        {
            string sFile = Path.Combine(m_fixture.TempDir, Guid.NewGuid().ToString("N") + ".jpg");
            using (Bitmap bmp = new Bitmap(40, 30))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(color);
                }
                bmp.Save(sFile, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            RequestData request = new RequestData(Guid.NewGuid(), sFile, null);
            request.aid = nAlbum;
            request.username = "alice";
            request.token = m_sToken;
            request.SendOf = true;
            UploadPhotosResult result = ServerAPILib.DecodeUploadPhoto(Call(request, Pools.QuickCommonUpload));
            Assert.Equal(999, (int)result.Status);
            return result;
        }

        private static GetPPAppmtTypePicGroupIndexResult GroupIndex(int nPage, int nPerPage)
        {
            RequestData request = ServerAPILib.EncodeGetPPAppmtTypePicGroupIndex(Guid.NewGuid(), null,
                new List<PicType> { PicType.Scenery, PicType.Travel }, nPage, nPerPage);
            request.ResponseUsingFile = false;
            return ServerAPILib.DecodeGetPPAppmtTypePicGroupIndex(Call(request));
        }

        private static GetPPAppmtTypePicIndexResult PicIndex(long nGroup)
        {
            RequestData request = ServerAPILib.EncodeGetPPAppmtTypePicIndex(Guid.NewGuid(), null, nGroup);
            request.ResponseUsingFile = false;
            return ServerAPILib.DecodeGetPPAppmtTypePicIndex(Call(request));
        }

        [Fact]
        public void GroupIndex_ListsPublicAlbumsOnly_PicIndexListsTheGroupsPhotos()
        {
            long nPublic = AddAlbum("Beach", AuthType.Public);
            UploadPhotosResult photo = AddPhoto(nPublic, Color.SkyBlue);
            long nPrivate = AddAlbum("Diary", AuthType.Private);
            AddPhoto(nPrivate, Color.Maroon);

            GetPPAppmtTypePicGroupIndexResult groups = GroupIndex(1, 100);
            Assert.Equal(ErrorCode.RET_OK, groups.Status);
            PicGroupItem beach = groups.PictureItems.Find(delegate (PicGroupItem g) { return g.PictureGroupId == nPublic; });
            Assert.NotNull(beach);
            Assert.DoesNotContain(groups.PictureItems, delegate (PicGroupItem g) { return g.PictureGroupId == nPrivate; });
            Assert.Equal("Beach", beach.Title);
            Assert.Equal(1, beach.PictrueGroupSize);
            Assert.Equal("alice", beach.UserName);
            Assert.Equal(photo.Turl, beach.Pic75Url);
            Assert.Equal(photo.Surl, beach.Pic240Url);
            Assert.Equal(photo.Murl, beach.Pic480Url);

            GetPPAppmtTypePicIndexResult pics = PicIndex(nPublic);
            Assert.Equal(ErrorCode.RET_OK, pics.Status);
            Assert.Single(pics.PictureItems);
            Assert.Equal(photo.Id, pics.PictureItems[0].PictureGroupItemId);
            Assert.Equal(nPublic, pics.PictureItems[0].PictureGroupId);
            Assert.Equal(photo.Turl, pics.PictureItems[0].Pic75Url);
            Assert.Equal(photo.Surl, pics.PictureItems[0].Pic240Url);
            Assert.Equal(photo.Murl, pics.PictureItems[0].Pic480Url);

            // A private album is no group of the community.
            GetPPAppmtTypePicIndexResult hidden = PicIndex(nPrivate);
            Assert.NotEqual(ErrorCode.RET_OK, hidden.Status);
            Assert.Empty(hidden.PictureItems);
        }

        [Fact]
        public void GroupIndex_SecondPage_HoldsTheNextGroup()
        {
            long nOlder = AddAlbum("Hills", AuthType.Public);
            long nNewer = AddAlbum("Lake", AuthType.Public);

            // Newest first, one group a page.
            GetPPAppmtTypePicGroupIndexResult first = GroupIndex(1, 1);
            GetPPAppmtTypePicGroupIndexResult second = GroupIndex(2, 1);
            Assert.Equal(ErrorCode.RET_OK, second.Status);
            Assert.Equal(nNewer, Assert.Single(first.PictureItems).PictureGroupId);
            Assert.Equal(nOlder, Assert.Single(second.PictureItems).PictureGroupId);
        }
    }
}
