using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Com.Zenvalor.Phoebe;
using Com.Zenvalor.Phoebe.Common;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Xunit;

namespace Phoebe.Tests
{
    /// <summary>
    /// Phoebe.exe's (004) own non-UI classes at start: the file list left for -UploadByStartPhoebe
    /// and the recovery of the transfers saved by the last run.
    /// </summary>
    [Collection("AppDataFolder")]
    public class PhoebeAppStartTests : IDisposable
    {
        private string m_sDataPath;

        public PhoebeAppStartTests()
        {
            m_sDataPath = PhoebeGlobalTests.UseTempDataFolders();
        }

        public void Dispose()
        {
            AccountInfo.SetIsLoginIn(false);
            AccountInfo.m_sFullusername = null;
            GlobalTranDataManager.UniqueInstance.RemoveAll();
            try
            {
                Directory.Delete(m_sDataPath, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void UploadByStartPhoebe_FileListReadOnceUpToTheFirstBlankLine()
        {
            // The list as the launching program leaves it in the temp folder: Unicode, one path a line.
            string list = Path.Combine(Path.GetTempPath(), "StartPhoebe.UploadFileList.tmp");
            File.WriteAllText(list, "C:\\pics\\a.jpg\r\nC:\\pics\\b.png\r\n\r\nC:\\pics\\c.jpg\r\n", Encoding.Unicode);

            List<string> files = UploadFileHelper.ReadFileList();
            Assert.Equal(new string[] { "C:\\pics\\a.jpg", "C:\\pics\\b.png" }, files);
            Assert.False(File.Exists(list));
            Assert.Null(UploadFileHelper.ReadFileList());
        }

        /// <summary>
        /// What RecoverTranJob does at start after login: Init finds the user's saved jobs, then
        /// StartTranJob (whose prompts are WPF) reads them back and prepares each upload under its
        /// operation. The jobs are saved as the upload helper saves them (InitTranData,
        /// CheckUploadsPhotosData, AddRecoverTranJob); uploads whose file is gone and print uploads
        /// are left out.
        /// </summary>
        [Fact]
        public void Recovery_UploadsSavedByTheProgram_RebuiltWithTheirTypeAndQuality()
        {
            RecoverTranJobDataManager store = FileManager.UniqueInstance.m_RecoverTranJobDataManager;
            AccountInfo.m_sFullusername = "bob";
            AccountInfo.SetIsLoginIn(true);

            // An empty job file: nothing to recover.
            store.LoadTranJobDocumentObject("bob");
            store.DeleteAllTranJob();
            store.SaveTranJobXML();
            Assert.False(new RecoverTranJob().Init());

            string photo = Path.Combine(m_sDataPath, "a.jpg");
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
            Guid folderGuid = Guid.NewGuid();
            AddWaterMarkArgs mark = new AddWaterMarkArgs(true);
            mark.m_WaterMarkParam.WatermarkType = WATERMARKTYPE.WORD;
            mark.m_WaterMarkParam.WordOrPicPath = "bob";
            UploadTranDataInfo synced = SaveUpload(OperationType.AddLocalFileSynToNetAlbum, UploadPhotoType.PRINT, photo, folderGuid, mark);
            UploadTranDataInfo gone = SaveUpload(OperationType.AddLocalFileSynToNetAlbum, UploadPhotoType.PRINT, Path.Combine(m_sDataPath, "gone.jpg"), folderGuid, null);
            UploadTranDataInfo print = SaveUpload(OperationType.PrintPhoto, UploadPhotoType.ORIGINAL, photo, Guid.Empty, null);
            // A download, saved as DownloadTranJob saves it (its class can't load under Mono).
            store.AddDownloadTranJobElement(Guid.NewGuid().ToString(), 22, m_sDataPath, photo, (int)OperationType.RightDownLoadToLocalFolder, "http://photo.example/p.jpg", 901, "tag");
            store.SaveTranJobXML();
            GlobalTranDataManager.UniqueInstance.RemoveAll();

            RecoverTranJob recover = new RecoverTranJob();
            Assert.True(recover.Init());

            store.InitNETranJob("bob");
            MethodInfo prepare = typeof(RecoverTranJob).GetMethod("PrepareRecoverUploadJob", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (NERecorverUploadTranJobData data in store.GetRecorverUploadTranJobData())
            {
                prepare.Invoke(recover, new object[] { data });
            }

            OperationTranDataManager op = GlobalTranDataManager.UniqueInstance.Find(synced.OperationGuidProperty);
            Assert.Equal(OperationType.AddLocalFileSynToNetAlbum, op.OperationTypeProperty);
            Assert.Null(GlobalTranDataManager.UniqueInstance.Find(gone.OperationGuidProperty));
            Assert.Null(GlobalTranDataManager.UniqueInstance.Find(print.OperationGuidProperty));
            UploadTranDataInfo info = (UploadTranDataInfo)op.Find(synced.GuidProperty);
            Assert.Equal(UploadPhotoType.PRINT, info.UploadPhotoTypeProperty);
            Assert.Equal(photo, info.FilePathProperty);
            Assert.Equal(41, info.AlbumIDProperty);
            Assert.Equal(folderGuid, info.FolderGuidProperty);
            Assert.True(info.m_AddWaterMarkParam.m_IsAddWaterMark);
            Assert.Equal("bob", info.m_AddWaterMarkParam.m_WaterMarkParam.WordOrPicPath);
            NERecorverDownloadTranJobData download = Assert.Single(store.GetRecorverDownloadTranJobData());
            Assert.Equal(901, download.PhotoID);
            Assert.Equal("http://photo.example/p.jpg", download.URL);
        }

        private static UploadTranDataInfo SaveUpload(OperationType opType, UploadPhotoType uploadType, string file, Guid folderGuid, AddWaterMarkArgs mark)
        {
            OperationTranDataManager op = new OperationTranDataManager(Guid.NewGuid(), uploadType);
            op.OperationTypeProperty = opType;
            UploadTranDataInfo info = new UploadTranDataInfo(Guid.NewGuid(), file, UploadOperationType.NormalUpload);
            info.UploadPhotoTypeProperty = uploadType;
            info.m_AddWaterMarkParam = mark;
            op.Add(info);
            GlobalTranDataManager.UniqueInstance.Add(op);
            op.SetUploadTranDataInfo(41, folderGuid);
            info.AddRecoverTranJob();
            return info;
        }
    }

    /// <summary>
    /// The print price table as Phoebe.exe asks for it at start (PrintCommunicatewithPELVITIX,
    /// internal to 004): the stand-in's gzip reply is unpacked, kept in PrintParam.xml and published.
    /// </summary>
    [Collection("Network")]
    public class PhoebeAppPrintTests
    {
        private readonly NetworkFixture m_fixture;

        public PhoebeAppPrintTests(NetworkFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void Print_PriceTableFromTheGzipReply_KeptAndPublished()
        {
            PhoebeGlobalTests.UseTempDataFolders();
            Type type = typeof(RecoverTranJob).Assembly.GetType("Com.Zenvalor.Phoebe.PrintCommunicatewithPELVITIX");
            object print = type.GetProperty("UniqueInstance").GetValue(null, null);
            string cache = (string)type.GetField("sm_XmlFilePath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            File.Delete(cache);
            List<PhotoPrintParamItem> before = FManagerDatas.sg_PhotoPrintParamItemList;

            type.GetMethod("AskPrintParam").Invoke(print, null);
            DateTime end = DateTime.Now.AddSeconds(30);
            while (FManagerDatas.sg_PhotoPrintParamItemList == before && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }

            List<PhotoPrintParamItem> table = FManagerDatas.sg_PhotoPrintParamItemList;
            Assert.NotSame(before, table);
            Assert.Equal(5, table.Count);
            // The built-in table has 0.45 here; 0.60 is the server's.
            Assert.Equal(0.60, table[0].PriceFuji);
            Assert.Equal(PhotoSize.Type_SixInch, table[0].PrintParamPhotoSize);
            Assert.Contains("priceFuji=\"0.60\"", File.ReadAllText(cache));
        }
    }
}
