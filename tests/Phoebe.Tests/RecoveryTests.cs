using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Xunit;

namespace Phoebe.Tests
{
    // An upload is saved for recovery as the upload helper does it (UploadTranDataInfo.AddRecoverTranJob,
    // 001) and read back at the next start as RecoverTranJob (004) does, by the store's OperationType int.
    // The download side (DownloadTranJob) and the completion (UploadProcessTranJobUI) hold WPF types and
    // can't load under Mono; their store calls are covered by FManagerNetTests.
    [Collection("AppDataFolder")]
    public class RecoveryTests : IDisposable
    {
        private string m_sDataPath;

        public RecoveryTests()
        {
            m_sDataPath = Path.Combine(Path.GetTempPath(), "recover_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_sDataPath);
            typeof(PhoebeGlobalUtil).GetField("s_AppDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, m_sDataPath);
        }

        public void Dispose()
        {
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
        public void Upload_SavedWhenStarted_ReadBackAtNextStart_GoneWhenDone()
        {
            RecoverTranJobDataManager store = FileManager.UniqueInstance.m_RecoverTranJobDataManager;
            store.LoadTranJobDocumentObject("bob");
            store.DeleteAllTranJob();

            Guid opGuid = Guid.NewGuid();
            Guid choseGuid = Guid.NewGuid();
            OperationTranDataManager op = new OperationTranDataManager(opGuid);
            op.OperationTypeProperty = OperationType.NEWPHOTOFORSYNCHRONIZATIONFROMCHOSE;
            GlobalTranDataManager.UniqueInstance.Add(op);

            UploadTranDataInfo info = new UploadTranDataInfo(Guid.NewGuid(), @"C:\pics\c.jpg", UploadOperationType.NormalUpload);
            info.OperationGuidProperty = opGuid;
            info.AlbumIDProperty = 33;
            info.FolderGuidProperty = choseGuid;
            info.WidthProperty = 640;
            info.HeightProperty = 480;
            info.AddRecoverTranJob();
            store.SaveTranJobXML();

            RecoverTranJobDataManager restarted = new RecoverTranJobDataManager();
            restarted.InitNETranJob("bob");
            List<NERecorverUploadTranJobData> uploads = restarted.GetRecorverUploadTranJobData();
            Assert.Single(uploads);
            Assert.Equal(info.GuidProperty.ToString(), uploads[0].TranJobGuid);
            Assert.Equal(opGuid, uploads[0].OperationGuid);
            Assert.Equal((int)OperationType.NEWPHOTOFORSYNCHRONIZATIONFROMCHOSE, uploads[0].OperationType);
            Assert.Equal(33, uploads[0].AlbumID);
            Assert.Equal(choseGuid, uploads[0].FolderGuid);
            Assert.Equal(-1, uploads[0].m_iWaterMarkType);

            // An upload whose operation is gone (finished and cleared) is not saved again.
            GlobalTranDataManager.UniqueInstance.Remove(opGuid);
            new UploadTranDataInfo(Guid.NewGuid(), @"C:\pics\d.jpg", UploadOperationType.NormalUpload).AddRecoverTranJob();
            store.DeleteTranJob(info.GuidProperty.ToString());
            store.SaveTranJobXML();
            RecoverTranJobDataManager third = new RecoverTranJobDataManager();
            third.LoadTranJobDocumentObject("bob");
            Assert.Equal(0, third.GetTranJobCount());
        }
    }
}
