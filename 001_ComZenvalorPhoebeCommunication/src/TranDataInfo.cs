/*
 * Describes one transfer job so it can be recorded for recovery. TranDataInfo holds the task GUID,
 * the GUID of the operation it belongs to and a file path, and UploadTranDataInfo adds the upload
 * details. The upload subclass's AddRecoverTranJob looks up the owning operation through
 * GlobalTranDataManager and writes these values, with watermark data when present, into
 * FileManager's recover-job store; the base version does nothing. OperationGuidProperty must be
 * set before that call, because the constructor leaves it at its default.
 */
using System;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
namespace Com.Zenvalor.Phoebe.Communication
{
    public class TranDataInfo
    {
        // 任务Guid
        private Guid m_Guid;
        //OperationTranDataManager中本Guid的Guid
        private Guid m_OperationGuid;
        //路径
        private string m_sFilePath;
        public Guid GuidProperty
        {
            get { return m_Guid; }
            set { m_Guid = value; }
        }
        public Guid OperationGuidProperty
        {
            get { return m_OperationGuid; }
            set { m_OperationGuid = value; }
        }
        public string FilePathProperty
        {
            get { return m_sFilePath; }
            set { m_sFilePath = value; }
        }
        /// <summary>
        /// The operation GUID is not a constructor argument and stays at its default until
        /// OperationGuidProperty is set.
        /// </summary>
        public TranDataInfo(Guid guid, string filePath)
        {
            m_Guid = guid;
            m_sFilePath = filePath;
        }
        /// <summary>
        /// Does nothing in the base class; UploadTranDataInfo overrides it to write a recovery
        /// record.
        /// </summary>
        public virtual void AddRecoverTranJob()
        {
        }
    }
    public class UploadTranDataInfo : TranDataInfo
    {

        // 相册Id
        private long m_lAlbumID;
        // 上传传输类型
        private UploadPhotoType m_UploadPhotoType;
        // 上传操作类型
        private UploadOperationType m_UploadOperationType;
        // 照片Id
        private long m_lPhotoID;
        //照片宽度，保存时存储
        private int m_iWidth;
        //照片高度，保存时存储
        private int m_iHeight;
        private Guid m_FolderGuid;
        private bool m_IsBigFileLength;
        //回调时参数
        private AnonymityUploadPhotoCallBack m_AnonymityUploadPhotoCallBack;
        //易相印上传回调参数
        private PrintUploadPhotoCallBack m_PrintUploadPhotoCallBack;
        //用来区分匿名上传
        private bool m_IsAnoymityTranJob;
        public long AlbumIDProperty
        {
            get { return m_lAlbumID; }
            set { m_lAlbumID = value; }
        }
        public UploadPhotoType UploadPhotoTypeProperty
        {
            get { return m_UploadPhotoType; }
            set { m_UploadPhotoType = value; }
        }
        public UploadOperationType UploadOperationTypeProperty
        {
            get { return m_UploadOperationType; }
            set { m_UploadOperationType = value; }
        }
        public long PhotoIDProperty
        {
            get { return m_lPhotoID; }
            set { m_lPhotoID = value; }
        }
        public int WidthProperty
        {
            get { return m_iWidth; }
            set { m_iWidth = value; }
        }
        public int HeightProperty
        {
            get { return m_iHeight; }
            set { m_iHeight = value; }
        }
        public Guid FolderGuidProperty
        {
            get { return m_FolderGuid; }
            set { m_FolderGuid = value; }
        }
        public bool IsBigFileLengthProperty
        {
            get { return m_IsBigFileLength; }
            set { m_IsBigFileLength = value; }
        }
        public AnonymityUploadPhotoCallBack AnonymityUploadPhotoCallBackProperty
        {
            get { return m_AnonymityUploadPhotoCallBack; }
            set { m_AnonymityUploadPhotoCallBack = value; }
        }
        public PrintUploadPhotoCallBack PrintUploadPhotoCallBackProperty
        {
            get { return m_PrintUploadPhotoCallBack; }
            set { m_PrintUploadPhotoCallBack = value; }
        }
        public bool IsAnoymityTranJobProperty
        {
            get { return m_IsAnoymityTranJob; }
            set { m_IsAnoymityTranJob = value; }
        }
        /// <summary>
        /// Starts at PhoebeGlobalValue.g_NotPhotoSeq until a sequence index is assigned.
        /// </summary>
        private int m_PhotoSeqIndex = PhoebeGlobalValue.g_NotPhotoSeq;
        public int PhotoSeqIndexProperty
        {
            get { return m_PhotoSeqIndex; }
            set { m_PhotoSeqIndex = value; }
        }
        /// <summary>
        /// Created with false, so it starts non-null. Being public, it can still be replaced or set
        /// to null, and AddRecoverTranJob covers that case.
        /// </summary>
        public AddWaterMarkArgs m_AddWaterMarkParam = new AddWaterMarkArgs(false);
        /// <summary>
        /// Only the operation type is set here. The album id, photo id, width, height and upload
        /// type keep their zero defaults until assigned.
        /// </summary>
        public UploadTranDataInfo(Guid guid, string filePath, UploadOperationType uploadOperationType)
            : base(guid, filePath)
        {
            m_UploadOperationType = uploadOperationType;
        }

        public override void AddRecoverTranJob()
        {
            // If no operation is registered under OperationGuidProperty, nothing is recorded.
            OperationTranDataManager currentOperationInfo = GlobalTranDataManager.UniqueInstance.Find(OperationGuidProperty);
            if (currentOperationInfo == null)
            {
                return;
            }


            // All three branches write the same record except for the last two values. With
            // watermarking on, those are the watermark type as an int and its text or picture
            // path; with watermarking off or no watermark object, they are -1 and an empty string.
            if (m_AddWaterMarkParam != null)
            {
                if (m_AddWaterMarkParam.m_IsAddWaterMark)
                {
                    // Enums are stored as ints and GUIDs as strings. The operation type comes from
                    // the owning operation, not from this job's UploadOperationTypeProperty.
                    FileManager.UniqueInstance.m_RecoverTranJobDataManager.AddUploadTranJobElement(this.GuidProperty.ToString(), this.OperationGuidProperty.ToString(), this.FilePathProperty, (int)currentOperationInfo.OperationTypeProperty,
                       AlbumIDProperty, (int)m_UploadPhotoType, PhotoIDProperty, FolderGuidProperty.ToString(), WidthProperty, HeightProperty, (int)m_AddWaterMarkParam.m_WaterMarkParam.WatermarkType, m_AddWaterMarkParam.m_WaterMarkParam.WordOrPicPath);
                }
                else
                {
                    FileManager.UniqueInstance.m_RecoverTranJobDataManager.AddUploadTranJobElement(this.GuidProperty.ToString(), this.OperationGuidProperty.ToString(), this.FilePathProperty, (int)currentOperationInfo.OperationTypeProperty,
                        AlbumIDProperty, (int)m_UploadPhotoType, PhotoIDProperty, FolderGuidProperty.ToString(), WidthProperty, HeightProperty, -1, String.Empty);
                }
            }
            else
            {
                FileManager.UniqueInstance.m_RecoverTranJobDataManager.AddUploadTranJobElement(this.GuidProperty.ToString(), this.OperationGuidProperty.ToString(), this.FilePathProperty, (int)currentOperationInfo.OperationTypeProperty,
                        AlbumIDProperty, (int)m_UploadPhotoType, PhotoIDProperty, FolderGuidProperty.ToString(), WidthProperty, HeightProperty, -1, String.Empty);
            }
        }
    }
}
