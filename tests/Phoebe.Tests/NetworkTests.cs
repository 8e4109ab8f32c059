/*
 * Runs ThreadsManager requests end to end against a PhoebeServer on a loopback port: login, album
 * creation and listing, upload, download, the MD5 check with an upload that skips the file body,
 * and a download retried after a dropped connection. NetworkFixture starts the server once for the
 * whole "Network" collection, points NetLinkManager at it and starts the manager thread, so these
 * tests share one user, one server state and one request queue. Each request carries an Outcome
 * callback that records the response, the errors and the last progress report; Wait blocks on it
 * and fails the test on timeout or error. Replies are read with the matching ServerAPILib.Decode
 * method.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Xunit;
using Pools = Com.Zenvalor.Phoebe.ThreadsManager.ThreadsManager;
using StandIn = PhoebeServer.PhoebeServer;

namespace Phoebe.Tests
{
    /// <summary>
    /// The stand-in server on a free loopback port, the NetLink setting pointed at it, and the
    /// ThreadsManager manager thread running as the program starts it.
    /// </summary>
    public class NetworkFixture : IDisposable
    {
        public StandIn Server;
        public string TempDir;

        public NetworkFixture()
        {
            // The GUID makes the folder unique per fixture; the server keeps its files in a
            // "server" subfolder, and the photos made by the tests sit beside it.
            TempDir = Path.Combine(Path.GetTempPath(), "PhoebeNetTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(TempDir);
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so the server can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new StandIn(nPort, Path.Combine(TempDir, "server"));
            // The only account, so every test logs in as alice with this password.
            Server.AddUser("alice", "secret");
            Server.Start();
            // This is a static setting, so it must be set before the first request is queued, and
            // it applies to every test in the collection.
            NetLinkManager.ServerAddress = "http://127.0.0.1:" + nPort + "/";
            Thread manager = new Thread(Pools.ThreadsManage);
            // A background thread does not keep the test process alive once the runs end.
            manager.IsBackground = true;
            manager.Start();
        }

        public void Dispose()
        {
            // xUnit disposes a collection fixture only after every test in the collection has run,
            // so the server stays up for all of them.
            Server.Stop();
        }
    }

    /// <summary>
    /// The classes that talk to the stand-in share one server and one manager thread.
    /// </summary>
    [CollectionDefinition("Network")]
    public class NetworkCollection : ICollectionFixture<NetworkFixture>
    {
    }

    /// <summary>
    /// Membership makes xUnit inject the shared fixture, and it keeps these tests from running in
    /// parallel with the other classes in the collection.
    /// </summary>
    [Collection("Network")]
    public class NetworkTests
    {
        private readonly NetworkFixture m_fixture;

        public NetworkTests(NetworkFixture fixture)
        {
            m_fixture = fixture;
        }

        /// <summary>
        /// What the callbacks of one request saw.
        /// </summary>
        private class Outcome
        {
            /// <summary>
            /// Set once a response arrives or an error other than Error_None is reported; Wait
            /// blocks on it.
            /// </summary>
            public ManualResetEvent Done = new ManualResetEvent(false);
            public ResponseData Response;
            public List<ErrorCode> Errors = new List<ErrorCode>();
            /// <summary>
            /// Set on any error report, including Error_None, which the retry test reads as a
            /// pending retry.
            /// </summary>
            public ManualResetEvent Errored = new ManualResetEvent(false);
            /// <summary>
            /// The four progress fields keep only the last report, because each callback overwrites
            /// them; after a finished transfer the done count equals the total.
            /// </summary>
            public long SentBytes;
            public long SentTotal;
            public long ReceivedBytes;
            public long ReceivedTotal;

            public Callback NewCallback()
            {
                Callback callback = new Callback();
                callback.AddResponseDelegate(delegate (Guid g, ResponseData r, string t) { Response = r; Done.Set(); });
                callback.AddErrorDelegate(delegate (Guid g, ErrorCode e, RequestData r, string t)
                {
                    // The list is locked because the callback adds to it while the test thread may
                    // read it.
                    lock (Errors)
                    {
                        Errors.Add(e);
                    }
                    Errored.Set();
                    // Error_None does not end the request, so Done keeps waiting for a later
                    // response.
                    if (e != ErrorCode.Error_None)
                    {
                        Done.Set();
                    }
                });
                callback.AddSendDelegate(delegate (Guid g, long d, long n, string t) { SentBytes = d; SentTotal = n; });
                callback.AddRevDelegate(delegate (Guid g, long d, long n, string t) { ReceivedBytes = d; ReceivedTotal = n; });
                return callback;
            }
        }

        /// <summary>
        /// Gives the lower-case hex MD5 of the string's UTF-8 bytes: BitConverter yields
        /// "AB-CD-...", which becomes "abcd...". The login sends the password in this form.
        /// </summary>
        private static string Md5Hex(string s)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLowerInvariant();
            }
        }

        private static ResponseData Wait(Outcome outcome)
        {
            // Each request gets thirty seconds; on timeout the test fails with "no callback".
            Assert.True(outcome.Done.WaitOne(30000), "no callback");
            // Done also fires on an error, so a null Response means failure, and the message lists
            // the error codes.
            Assert.True(outcome.Response != null, "error " + string.Join(",", outcome.Errors));
            return outcome.Response;
        }

        /// <summary>
        /// Each test logs in again and uses the returned token for all of its later calls.
        /// </summary>
        private string Login()
        {
            Outcome outcome = new Outcome();
            Pools.OtherAPI(ServerAPILib.EncodeLogin(Guid.NewGuid(), outcome.NewCallback(), "alice", Md5Hex("secret")));
            return ServerAPILib.DecodeLogin(Wait(outcome)).Token;
        }

        private long AddAlbum(string sName, string sToken)
        {
            Outcome outcome = new Outcome();
            Pools.OtherAPI(ServerAPILib.EncodeAddAlubum(Guid.NewGuid(), outcome.NewCallback(), sName, "", AuthType.Public, "", "alice", sToken));
            AddAlbumResult result = ServerAPILib.DecodeAddAlbum(Wait(outcome));
            // The server must report status 999 for the album to count as created.
            Assert.Equal(999, (int)result.Status);
            return result.Id;
        }

        private UploadPhotosResult UploadPhoto(string sFile, long nAlbum, string sToken, Outcome outcome)
        {
            RequestData request = new RequestData(Guid.NewGuid(), sFile, outcome.NewCallback());
            request.aid = nAlbum;
            request.username = "alice";
            request.token = sToken;
            // With SendOf true the file contents are sent; the MD5 test sets it to false and sends
            // only OfMd5.
            request.SendOf = true;
            Pools.QuickCommonUpload(request);
            return ServerAPILib.DecodeUploadPhoto(Wait(outcome));
        }

        private string MakePhoto(Color color)
        {
            // The random name keeps photos from different tests apart in the shared folder.
            string sFile = Path.Combine(m_fixture.TempDir, Guid.NewGuid().ToString("N") + ".jpg");
            using (Bitmap bmp = new Bitmap(64, 48))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(color);
                }
                bmp.Save(sFile, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            return sFile;
        }

        [Fact]
        public void Albums_CreatedTwo_ListedWithTheirNames()
        {
            string sToken = Login();
            AddAlbum("Holiday", sToken);
            AddAlbum("Family", sToken);

            Outcome indexOutcome = new Outcome();
            Pools.OtherAPI(ServerAPILib.EncodeGetAlbumIndexUrl(Guid.NewGuid(), indexOutcome.NewCallback(), "alice", sToken));
            GetAlbumIndexUrlResult index = ServerAPILib.DecodeGetAlbumIndexUrl(Wait(indexOutcome));
            Assert.Equal(999, (int)index.Status);

            // The index file is fetched by a plain GET, as the album list helper does.
            Outcome listOutcome = new Outcome();
            RequestData listRequest = new RequestData(Guid.NewGuid(), listOutcome.NewCallback());
            listRequest.httpHead.HTTPHost = index.AlbumIndexUrl;
            Pools.OtherAPI(listRequest);
            // The list is decoded with the SeqType reported together with the index URL.
            GetAlbumsListResult list = ServerAPILib.DecodeGetAlbumsList(Wait(listOutcome), index.SeqType);
            Assert.Equal(StatusCode.Ok, list.decodeJsStatus);
            List<string> names = new List<string>();
            foreach (AlbumInfo info in list.AlbumInfos)
            {
                names.Add(info.Name);
            }
            // Contains is used instead of an exact list because the shared server also holds the
            // albums other tests create for alice.
            Assert.Contains("Holiday", names);
            Assert.Contains("Family", names);
        }

        [Fact]
        public void UploadThenDownload_SameBytes_ProgressReported()
        {
            string sToken = Login();
            long nAlbum = AddAlbum("Uploads", sToken);
            string sPhoto = MakePhoto(Color.CornflowerBlue);

            Outcome upOutcome = new Outcome();
            UploadPhotosResult uploaded = UploadPhoto(sPhoto, nAlbum, sToken, upOutcome);
            Assert.Equal(999, (int)uploaded.Status);
            // 64 is the width MakePhoto gives every bitmap.
            Assert.Equal(64, uploaded.Ow);
            // The upload total is larger than the file, and the last report equals it, so the
            // progress callback saw the whole upload.
            Assert.True(upOutcome.SentTotal > new FileInfo(sPhoto).Length);
            Assert.Equal(upOutcome.SentTotal, upOutcome.SentBytes);
            Assert.False(uploaded.Ourl.StartsWith("http://"));

            Outcome downOutcome = new Outcome();
            RequestData download = new RequestData(Guid.NewGuid(), downOutcome.NewCallback());
            download.httpHead.HTTPHost = uploaded.Ourl;
            // The body is written to ResponseFile, and the response gives the written file in
            // ResponseDataFile.
            download.ResponseUsingFile = true;
            download.ResponseFile = Path.Combine(m_fixture.TempDir, "down", "photo.jpg");
            download.TransportType = TransType.Download;
            Pools.Download(download);
            ResponseData response = Wait(downOutcome);
            Assert.Equal(File.ReadAllBytes(sPhoto), File.ReadAllBytes(response.ResponseDataFile));
            // The download total is exactly the file's length.
            Assert.Equal(new FileInfo(sPhoto).Length, downOutcome.ReceivedTotal);
            Assert.Equal(downOutcome.ReceivedTotal, downOutcome.ReceivedBytes);
        }

        [Fact]
        public void KnownMd5_ListedByCheck_QuickUploadSendsOnlyTheMd5()
        {
            string sToken = Login();
            long nAlbum = AddAlbum("Dedup", sToken);
            string sPhoto = MakePhoto(Color.SeaGreen);
            Outcome firstOutcome = new Outcome();
            UploadPhotosResult first = UploadPhoto(sPhoto, nAlbum, sToken, firstOutcome);
            string sMd5;
            using (MD5 md5 = MD5.Create())
            {
                // This hash is taken over the file's bytes, not over a string as in Md5Hex.
                sMd5 = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(sPhoto))).Replace("-", "").ToLowerInvariant();
            }

            Outcome checkOutcome = new Outcome();
            RequestData check = ServerAPILib.EncodeCheckMd5Exsit(Guid.NewGuid(), checkOutcome.NewCallback(), new List<string> { sMd5, Md5Hex("unknown") });
            // Set before Post so the request goes out as the MD5 batch check.
            check.TransportType = TransType.UPLOAD_BAT_MD5_SEND;
            Pools.Post(check);
            // Only the uploaded file's MD5 comes back; the hash of "unknown" is left out.
            Assert.Equal(new List<string> { sMd5 }, ServerAPILib.DecodeMd5List(Wait(checkOutcome)));

            Outcome quickOutcome = new Outcome();
            RequestData quick = new RequestData(Guid.NewGuid(), sPhoto, quickOutcome.NewCallback());
            quick.aid = nAlbum;
            quick.username = "alice";
            quick.token = sToken;
            // With SendOf false and OfMd5 set, the server is asked to reuse the file it already
            // holds under that hash.
            quick.SendOf = false;
            quick.OfMd5 = sMd5;
            Pools.QuickCommonUpload(quick);
            UploadPhotosResult second = ServerAPILib.DecodeUploadPhoto(Wait(quickOutcome));
            Assert.Equal(999, (int)second.Status);
            // The photo gets a new entry but points to the same stored file, so both uploads share
            // one URL.
            Assert.NotEqual(first.Id, second.Id);
            Assert.Equal(first.Ourl, second.Ourl);
            // The file itself was not sent the second time.
            Assert.True(quickOutcome.SentTotal + new FileInfo(sPhoto).Length / 2 < firstOutcome.SentTotal);
        }

        [Fact]
        public void DroppedDownload_ReportedForRetry_RequeuedAndCompleted()
        {
            string sToken = Login();
            long nAlbum = AddAlbum("Retry", sToken);
            string sPhoto = MakePhoto(Color.OrangeRed);
            UploadPhotosResult uploaded = UploadPhoto(sPhoto, nAlbum, sToken, new Outcome());
            m_fixture.Server.DropConnections(new Uri("http://" + uploaded.Ourl).AbsolutePath, 1);

            Outcome outcome = new Outcome();
            RequestData download = new RequestData(Guid.NewGuid(), outcome.NewCallback());
            download.httpHead.HTTPHost = uploaded.Ourl;
            download.ResponseUsingFile = true;
            download.ResponseFile = Path.Combine(m_fixture.TempDir, "retry", "photo.jpg");
            download.TransportType = TransType.Download;
            Pools.Download(download);

            // ThreadsManager tells the caller a retry is pending (Error_None), then waits up to 30 s;
            // the "retry now" button wakes it, as here.
            Assert.True(outcome.Errored.WaitOne(30000), "no retry report");
            // Sets the wake event every 200 ms until the request ends, so the test does not sit
            // out the 30 s pause.
            while (!outcome.Done.WaitOne(200))
            {
                NetControlCallback.m_clThreadSleep.Set();
            }
            // There is exactly one error report, the pending-retry notice, and no real error.
            Assert.Equal(new List<ErrorCode> { ErrorCode.Error_None }, outcome.Errors);
            Assert.Equal(File.ReadAllBytes(sPhoto), File.ReadAllBytes(Wait(outcome).ResponseDataFile));
        }
    }
}
