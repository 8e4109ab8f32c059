/*
 * Data carriers for upload and download tasks. Each task type derives from TaskDataBase, whose
 * guid identifies the task, and adds its own payload. That payload is a file list for normal
 * uploads, basket photos with watermark settings, or a list of per-file entries. Each entry
 * records a path, a task guid, a photo ID, and either an image size or a source URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class TaskDataBase
    {
        protected Guid m_guid;
        public Guid GuidProperty
        {
            get
            {
                return m_guid;
            }
            set
            {
                m_guid = value;
            }
        }
        public TaskDataBase(Guid guid)
        {
            m_guid = guid;
        }
    }

    public class NormalUploadPhotoData : TaskDataBase
    {
        public string[] m_FileList;
        public int m_iUpdateType;
        /// <summary>
        /// The array reference is stored as given, not copied, so later changes the caller makes to
        /// its elements show here.
        /// </summary>
        public NormalUploadPhotoData(Guid guid, string[] fileList, int updateType)
            : base(guid)
        {
            m_FileList = fileList;
            m_iUpdateType = updateType;
        }
    }

    public class UploadBasketPhotoData : TaskDataBase
    {
        private ArrayList m_BasketPhotoList;
        private long m_lAlbumID;
        private int m_UploadType;
        private bool m_isFromBakset;
        private AddWaterMarkArgs m_WaterMarkParam;
        /// <summary>
        /// AlbumID and UploadPhotoTypeProperty are not set here and stay 0 until assigned through
        /// their properties.
        /// </summary>
        public UploadBasketPhotoData(Guid guid, ArrayList photoList, bool isFromBasket, AddWaterMarkArgs args)
            : base(guid)
        {
            m_BasketPhotoList = photoList;
            m_isFromBakset = isFromBasket;
            m_WaterMarkParam = args;
        }

        public ArrayList BasketPhotoList { get { return m_BasketPhotoList; } }
        public long AlbumID { get { return m_lAlbumID; } set { m_lAlbumID = value; } }
        public int UploadPhotoTypeProperty { get { return m_UploadType; } set { m_UploadType = value; } }
        public bool IsFromBasketProperty { get { return m_isFromBakset; } set { m_isFromBakset = value; } }
        public AddWaterMarkArgs AddWaterMarkProperty { get { return m_WaterMarkParam; } set { m_WaterMarkParam = value; } }
    }

    public class PrepareUploadMonitorDataList : TaskDataBase
    {
        public List<PrepareUploadMonitorData> prepareUploadDataList;
        /// <summary>
        /// The list starts empty, so entries can be added right after construction without a null
        /// check.
        /// </summary>
        public PrepareUploadMonitorDataList(Guid guid)
            : base(guid)
        {
            prepareUploadDataList = new List<PrepareUploadMonitorData>();
        }
    }

    public class PrepareUploadMonitorData
    {
        public string sFilePath;
        public Guid gTaskGuid;
        public long lPhotoID;
        public int iWidth;
        public int iHeight;
        /// <summary>
        /// gTaskGuid is stored per entry, apart from the GuidProperty of the owning list object.
        /// </summary>
        public PrepareUploadMonitorData(string sPath, Guid guid, long photoID, int width, int height)
        {
            sFilePath = sPath;
            gTaskGuid = guid;
            lPhotoID = photoID;
            iWidth = width;
            iHeight = height;
        }
    }


    public class PrepareDownloadMonitorDataList : TaskDataBase
    {
        public List<PrepareDownloadMonitorData> prepareDownloadDataList;
        public PrepareDownloadMonitorDataList(Guid guid)
            : base(guid)
        {
            prepareDownloadDataList = new List<PrepareDownloadMonitorData>();
        }
    }

    public class PrepareDownloadMonitorData
    {
        public string sFilePath;
        public Guid gTaskGuid;
        public string sURL;
        public long lPhotoID;
        /// <summary>
        /// Argument order differs from PrepareUploadMonitorData: the guid comes first here. Path
        /// and URL are both strings, so swapping them still compiles.
        /// </summary>
        public PrepareDownloadMonitorData(Guid guid, string sPath, string sUrl, long photoID)
        {
            sFilePath = sPath;
            sURL = sUrl;
            gTaskGuid = guid;
            lPhotoID = photoID;
        }
    }
}
