/*
 * Keeps track of transfer operations and of the items inside each one. GlobalTranDataManager is a
 * lazily created singleton that holds one OperationTranDataManager per operation guid. Each
 * OperationTranDataManager holds its TranDataInfo items by item guid, plus a total upload length,
 * an operation type, a print success counter and batches of MD5 values grouped in BatMD5Manager
 * objects. When an item is added it is stamped with its operation's guid, which links the item
 * back to the manager that owns it.
 */
using System;

using System.Collections.Generic;





using Com.Zenvalor.Phoebe.PhoebeGlobal;



namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// A process-wide registry of transfer operations keyed by operation guid. Add, Find, Remove
    /// and RemoveAll take OperationTranDataObject.
    /// </summary>
    public class GlobalTranDataManager
    {

        /// <summary>
        /// This lock object is public and static, so code outside this class can take the same lock
        /// around direct use of OperationTranDataDic.
        /// </summary>
        public static object OperationTranDataObject = new object();

        public Dictionary<Guid, OperationTranDataManager> OperationTranDataDic;



        private static volatile GlobalTranDataManager instance = null;

        private static object syncRoot = new Object();



        private GlobalTranDataManager()
        {

            OperationTranDataDic = new Dictionary<Guid, OperationTranDataManager>();

        }



        /// <summary>
        /// Double-checked locking: the volatile field plus the second null check inside the lock
        /// mean only one instance is created, even when several threads read this property at the
        /// same time.
        /// </summary>
        public static GlobalTranDataManager UniqueInstance
        {

            get
            {

                if (instance == null)
                {

                    lock (syncRoot)
                    {

                        if (instance == null)

                            instance = new GlobalTranDataManager();

                    }

                }

                return instance;

            }

        }



        public void Add(OperationTranDataManager OpTranDataManager)
        {

            lock (OperationTranDataObject)
            {

                // Find takes the same lock again, which does not block because a C# lock is
                // re-entrant on the same thread. An operation whose guid is already registered is
                // ignored, so the first one added is kept.
                if (Find(OpTranDataManager.GuidProperty) == null)
                {

                    OperationTranDataDic.Add(OpTranDataManager.GuidProperty, OpTranDataManager);

                }

            }

        }



        /// <summary>
        /// Returns null when no operation with that guid is registered; the lookup runs under the
        /// shared lock.
        /// </summary>
        public OperationTranDataManager Find(Guid guid)
        {

            OperationTranDataManager tran = null;

            lock (OperationTranDataObject)
            {
                OperationTranDataDic.TryGetValue(guid, out tran);
            }

            return tran;

        }



        public void Remove(Guid guid)
        {

            // An empty guid is never a key, because OperationTranDataManager replaces an empty
            // guid with a new one, so such a request is skipped.
            if (guid == Guid.Empty)
            {

                return;

            }

            if (Find(guid) != null)
            {

                lock (OperationTranDataObject)
                {

                    OperationTranDataDic.Remove(guid);

                }

            }

        }



        public void RemoveAll()
        {

            lock (OperationTranDataObject)
            {

                OperationTranDataDic.Clear();

            }

        }



    }



    public class OperationTranDataManager
    {
        Dictionary<Guid, BatMD5Manager> m_MD5Dic = new Dictionary<Guid, BatMD5Manager>();

        private int m_PrintTaskSuccessCount;

        public int PrintTaskSuccessCount
        {
            get { return m_PrintTaskSuccessCount; }
            set { m_PrintTaskSuccessCount = value; }
        }

        private bool m_IsNodifyPrint;

        public bool NotifyPrint
        {
            get { return m_IsNodifyPrint; }

            set { m_IsNodifyPrint = value; }
        }

        /// <summary>

        /// 属性：记录传输文件的总长度

        /// </summary>

        private double m_UploadFileTotalLength;



        public double UploadFileTotalLengthProperty
        {

            get
            {

                return m_UploadFileTotalLength;

            }

            set
            {

                m_UploadFileTotalLength = value;

            }

        }



        /// <summary>

        /// 属性：整体操作Guid

        /// </summary>

        private Guid m_Guid;



        public Guid GuidProperty
        {

            get
            {

                return m_Guid;

            }

        }



        /// <summary>

        /// 操作属性：当前操作类型

        /// </summary>

        private OperationType m_OperationType;



        public OperationType OperationTypeProperty
        {

            get
            {

                return m_OperationType;

            }

            set
            {

                m_OperationType = value;

            }

        }



        /// <summary>

        /// 操作属性：记录传输中数据

        /// </summary>

        private Dictionary<Guid, TranDataInfo> m_TranDataInfoDic;



        public Dictionary<Guid, TranDataInfo> TranDataInfoDicProperty
        {

            get
            {

                return m_TranDataInfoDic;

            }

        }

        //操作属性：记录专辑上传类型

        private UploadPhotoType m_UploadPhotoType;

        public UploadPhotoType UploadPhotoTypeProperty
        {

            get
            {

                return m_UploadPhotoType;

            }

        }


        /// <summary>
        /// Sets the upload type after the guid constructor has run; the one-argument constructor
        /// leaves it at the enum's default value.
        /// </summary>
        public OperationTranDataManager(Guid guid, UploadPhotoType uploadPhotoType)
            : this(guid)
        {
            m_UploadPhotoType = uploadPhotoType;
        }

        public OperationTranDataManager(Guid guid)
        {

            // An empty guid is replaced by a new one, so GuidProperty is never Guid.Empty and can
            // always serve as a dictionary key.
            if (guid == Guid.Empty)
            {

                guid = Guid.NewGuid();


            }



            m_TranDataInfoDic = new Dictionary<Guid, TranDataInfo>();

            m_Guid = guid;

        }



        public int TranDataCount
        {

            get
            {

                return m_TranDataInfoDic.Count;

            }

        }



        public void Add(TranDataInfo data)
        {

            // An item without a guid gets one here, which changes the caller's object as well as
            // deciding its key.
            if (data.GuidProperty == Guid.Empty)
            {

                data.GuidProperty = Guid.NewGuid();

            }



            // A duplicate guid is ignored. Only newly added items get their OperationGuidProperty
            // set to this operation's guid, so a duplicate keeps whatever link it had before.
            if (Find(data.GuidProperty) == null)
            {

                data.OperationGuidProperty = m_Guid;

                m_TranDataInfoDic.Add(data.GuidProperty, data);

            }

        }



        /// <summary>
        /// An empty guid, or one that is not present, leaves the dictionary unchanged.
        /// </summary>
        public void Remove(Guid guid)
        {

            if (guid == Guid.Empty)
            {

                return;

            }

            if (Find(guid) != null)
            {

                m_TranDataInfoDic.Remove(guid);

            }

        }



        /// <summary>
        /// Returns null for an unknown guid instead of throwing.
        /// </summary>
        public TranDataInfo Find(Guid guid)
        {

            TranDataInfo data = null;

            m_TranDataInfoDic.TryGetValue(guid, out data);

            return data;

        }



        public void RemoveAll()
        {

            m_TranDataInfoDic.Clear();

        }



        /// <summary>

        /// 设置传输参数

        /// </summary>

        /// <param name="albumID">相册ID</param>

        /// <param name="folderGuid">目录ID</param>

        public void SetUploadTranDataInfo(long albumID, Guid folderGuid)
        {

            if (m_TranDataInfoDic == null)
            {

                return;

            }



            if (m_TranDataInfoDic.Count == 0)
            {

                return;

            }



            Dictionary<Guid, TranDataInfo>.ValueCollection valueCollection

                = m_TranDataInfoDic.Values;



            // Only UploadTranDataInfo items get the album ID and folder guid; other TranDataInfo
            // kinds in the same operation are left as they are. Nothing happens when the operation
            // holds no items.
            foreach (TranDataInfo data in valueCollection)
            {

                if (data is UploadTranDataInfo)
                {

                    (data as UploadTranDataInfo).AlbumIDProperty = albumID;

                    (data as UploadTranDataInfo).FolderGuidProperty = folderGuid;

                }

            }

        }



        public int MD5DicCount
        {
            get
            {
                return m_MD5Dic.Count;
            }
        }

        public void AddBatMD5Manager(BatMD5Manager batMD5Manager)
        {
            // A batch whose guid is already registered is ignored, so the first one added is kept.
            if (m_MD5Dic.ContainsKey(batMD5Manager.BatMD5ManagerGuid))
            {
                return;
            }

            m_MD5Dic.Add(batMD5Manager.BatMD5ManagerGuid, batMD5Manager);
        }

        /// <summary>
        /// Returns null when no batch with that guid has been added.
        /// </summary>
        public BatMD5Manager FindBatMD5Manager(Guid guid)
        {
            BatMD5Manager batMD5Manager = null;

            m_MD5Dic.TryGetValue(guid, out batMD5Manager);

            return batMD5Manager;
        }

        public void RemoveAllBatMD5Manager()
        {
            m_MD5Dic.Clear();
        }
    }

    /// <summary>
    /// Pairs a transfer item's guid with its MD5 string.
    /// </summary>
    public class MD5Object
    {
        public Guid TranDataGuid;

        public string TranDataMD5;

        public MD5Object(Guid guid, string sMD5)
        {
            TranDataGuid = guid;
            TranDataMD5 = sMD5;
        }
    }

    /// <summary>
    /// Groups MD5 entries under one batch guid. Add appends to the list without checking for
    /// duplicates, so the same item can appear more than once.
    /// </summary>
    public class BatMD5Manager
    {
        public Guid BatMD5ManagerGuid;
        
        public List<MD5Object> m_BatMD5ObjectList;

        public BatMD5Manager(Guid guid)
        {
            m_BatMD5ObjectList = new List<MD5Object>();
            BatMD5ManagerGuid = guid;
        }

        public int BatMD5Count
        {
            get { return m_BatMD5ObjectList.Count; }
        }

        public void Add(MD5Object md5Object)
        {
             m_BatMD5ObjectList.Add(md5Object);
        }

    }
}
