using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Net;
using System.Text;
using System.Threading;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;
using Xunit;

namespace Phoebe.Tests
{
    // 001's PrintTask, queued by the print view's Print button. Its steps run on the task's thread
    // and go to the print service; the tests call the steps that shape what is sent, on a task
    // prepared as PerformTask prepares it (the final project, a copy of the stored one).
    [Collection("AppDataFolder")]
    public class PrintTaskTests : IDisposable
    {
        private string m_sDataPath;

        public PrintTaskTests()
        {
            m_sDataPath = PhoebeGlobalTests.UseTempDataFolders();
            Directory.CreateDirectory(Path.Combine(m_sDataPath, "temp"));
        }

        public void Dispose()
        {
            FManagerDatas.sg_PhotoPrintParamItemList = null;
            try
            {
                Directory.Delete(m_sDataPath, true);
            }
            catch (IOException)
            {
            }
        }

        private static PrintPhotoProduct Product(string path, int count, string url)
        {
            PrintPhotoProduct product = new PrintPhotoProduct();
            product.oriFilaPath = path;
            product.size = (int)PhotoSize.Type_SixInch;
            product.count = count;
            product.info.pages.pageinfo.image.OFURL = url;
            return product;
        }

        private static PrintTask Prepare(PrintProjectXML project)
        {
            PrintUploadArgs args = new PrintUploadArgs("album", PrintUploadDest.QU_DONT_UPLOAD);
            args.UploadOriPhoto = UploadPhotoType.UPLOAD_NONE;
            PrintTask task = new PrintTask(args, project);
            PrintProjectXML final = new PrintProjectXML();
            final.Copy(project);
            typeof(PrintTask).GetField("m_finalPrintProject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(task, final);
            return task;
        }

        [Fact]
        public void Preview_IsThePhotoMergedOntoTheShippedCover()
        {
            // PrintTask.MergePhoto hands these arguments to MergeBitmaps; it is not called here
            // because its paths are joined with backslashes, which Mono's GDI+ does not read.
            string photoPath = Path.Combine(m_sDataPath, "red.jpg");
            using (Bitmap photo = new Bitmap(40, 30, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(photo))
                {
                    g.Clear(Color.Red);
                }
                photo.Save(photoPath, ImageFormat.Jpeg);
            }
            string cover = Path.Combine(Path.Combine(PhoebeGlobalUtil.GetAppPath(), "SysImage"), "PrintCover.jpg");
            string preview = Path.Combine(Path.Combine(m_sDataPath, "temp"), "task.jpg");

            Assert.True(PhoebeGlobalImage.MergeBitmaps(cover, photoPath, preview, 14, 13, 77, 52));
            using (Bitmap merged = new Bitmap(preview))
            {
                // The cover keeps its size and its white border; the photo fills the frame at 14,13.
                Assert.Equal(105, merged.Width);
                Assert.Equal(78, merged.Height);
                Color border = merged.GetPixel(4, 4);
                Color inside = merged.GetPixel(50, 40);
                Assert.True(border.R > 240 && border.G > 240 && border.B > 240);
                Assert.True(inside.R > 200 && inside.G < 60 && inside.B < 60);
            }
        }

        [Fact]
        public void PhotoThatFailedToUpload_LeavesTheProjectAndItsTotals()
        {
            PhotoPrintParamItem six = new PhotoPrintParamItem();
            six.PrintParamPhotoSize = PhotoSize.Type_SixInch;
            six.PriceFuji = 0.8;
            six.PriceKodak = 0.9;
            FManagerDatas.sg_PhotoPrintParamItemList = new List<PhotoPrintParamItem> { six };

            PrintProjectXML project = new PrintProjectXML();
            project.guid = Guid.NewGuid().ToString();
            PrintPhotoCart cart = new PrintPhotoCart();
            cart.size = (int)PhotoSize.Type_SixInch;
            cart.m_printphotoproducts.Add(Product(@"C:\pics\sent.jpg", 2, string.Empty));
            cart.m_printphotoproducts.Add(Product(@"C:\pics\failed.jpg", 3, string.Empty));
            project.Carts = new PrintPhotoCart[] { cart };
            project.UpdateTotals();
            PrintTask task = Prepare(project);
            // the upload reply of the photo that was sent, after the task copied the project
            task.FillImageURLInfo(@"C:\pics\sent.jpg", "photo.example/o/1.jpg", "photo.example/m/1.jpg", "photo.example/s/1.jpg", "photo.example/cs/1.jpg");

            // The photos without an original URL are taken out (DelPrintPhoto, through 009's
            // DeletePhotoinPrintProject) before the project is sent and stored.
            task.CollectPrintInfo();

            Assert.Single(project.Carts[0].m_printphotoproducts);
            Assert.Equal(@"C:\pics\sent.jpg", project.Carts[0].m_printphotoproducts[0].oriFilaPath);
            Assert.Equal(1, project.TotalProductCount);
            Assert.Equal(2, project.TotalPrintCount);
            Assert.Equal(1.6, project.TotalPrice, 2);
        }

        [Fact]
        public void DroppingTheLastPhoto_EndsTheTaskUnsent()
        {
            PrintProjectXML project = new PrintProjectXML();
            project.guid = Guid.NewGuid().ToString();
            PrintPhotoCart cart = new PrintPhotoCart();
            cart.size = (int)PhotoSize.Type_SixInch;
            cart.m_printphotoproducts.Add(Product(@"C:\pics\only.jpg", 2, string.Empty));
            project.Carts = new PrintPhotoCart[] { cart };
            project.UpdateTotals();
            PrintTask task = Prepare(project);
            bool bFinished = false;
            task.PrintTaskFinish += delegate (PrintTaskEventArgs ev) { bFinished = true; };

            // The print monitor's cancel of the photo, through TaskManager.DeleteUploadPhoto.
            task.DeletePhotobyUser(@"C:\pics\only.jpg");

            Assert.True(bFinished);
            Assert.Equal(PrintProjectExecuteStates.NoExcute, task.PrintTaskExcuteState);
        }
    }

    /// <summary>
    /// The purchase-state poll of a sent print project: PrintTask's timer tick, which the task
    /// starts once the purchase page is open, against the stand-in.
    /// </summary>
    [Collection("Network")]
    public class PrintTaskPollTests
    {
        private readonly NetworkFixture m_fixture;

        public PrintTaskPollTests(NetworkFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void PurchaseStatePoll_KeepsAPaidOrderWithItsOrderNumber()
        {
            PhoebeGlobalTests.UseTempDataFolders();
            PrintProjectOperationManager store = PrintProjectOperationManager.UniqueInstance;
            string guid = Guid.NewGuid().ToString();
            store.AddPrintPhoto(guid, @"C:\pics\a.jpg", 0, AlbumType.Local, 3000, 2000, PhotoSize.Type_SixInch, "");

            // An anonymous identity, kept as PrintTask's AnonymouseResquest_Response keeps it.
            ManualResetEvent answered = new ManualResetEvent(false);
            PELVITIXCommunication.UniqueInstance.AnonymityAskToken(
                delegate (Guid g, ResponseData r, string t) { store.SetCookies(ServerAPILib.DecodeGetAnonymousUser(r)); answered.Set(); },
                delegate (Guid g, ErrorCode e, RequestData r, string t) { answered.Set(); });
            Assert.True(answered.WaitOne(10000));

            // The project sent as SendXmlStringbyAnony sends it; its reply names the print-service id.
            string sPphoto = null;
            answered.Reset();
            PELVITIXCommunicationParam commuData = new PELVITIXCommunicationParam();
            commuData.sSendInfo = "<project/>";
            commuData.sToken = store.GetCookies();
            PELVITIXCommunication.UniqueInstance.SendProjectXMLInfobyAnony(
                delegate (Guid g, ResponseData r, string t)
                {
                    string sResponse = Encoding.UTF8.GetString(PELVITIXCommunication.UniqueInstance.DecompressByteArray(r));
                    sPphoto = sResponse.Substring(sResponse.IndexOf("=") + 1);
                    answered.Set();
                },
                delegate (Guid g, ErrorCode e, RequestData r, string t) { answered.Set(); }, commuData);
            Assert.True(answered.WaitOne(10000));
            Assert.False(string.IsNullOrEmpty(sPphoto));

            // The project as SendXmlStringbyAnony_Response leaves it when it opens the purchase page
            // (no browser starts here), and the user pays on that page.
            store.UpdatePrintProjectPphoto(guid, sPphoto);
            store.UpdatePrintProjectIsAnonywithPELVITIX(guid, ((int)AnonyNetUser.YES).ToString());
            store.UpdatePrintProjectExcuteState(guid, PrintProjectExecuteStates.UploadZenvalorAddress);
            new WebClient().DownloadString(NetLinkManager.ServerAddress + "csmypurchase.do?action=view&pphoto=" + sPphoto);
            PrintTask task = new PrintTask(null, store.GetProjectByID(guid));

            typeof(PrintTask).GetMethod("m_tTime_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(task, new object[] { null, EventArgs.Empty });
            DateTime end = DateTime.Now.AddSeconds(10);
            while (store.GetUpdateState(guid) == PrintProjectExecuteStates.UploadZenvalorAddress && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }

            Assert.Equal(PrintProjectExecuteStates.OrderCompletePurchase, store.GetUpdateState(guid));
            Assert.False(string.IsNullOrEmpty(store.GetProjectByID(guid).OrderNumber));
        }
    }
}
