/*
 * Keeps a per-user XML record of unfinished downloads and uploads so they can be resumed, and
 * reads that record back. LoadTranJobDocumentObject or InitNETranJob must run first; until then
 * m_XmlDocument is null, the add and delete methods do nothing, and GetTranJobCount returns 0. The
 * add methods write a download or upload element under the TranJob root, keyed by its guid
 * attribute. The delete methods remove elements, and nothing reaches disk until SaveTranJobXML
 * runs. InitNETranJob also turns every element into the two data lists that the GetRecorver
 * methods hand out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// One unfinished download read back from TranJob.xml. OperationType is the int of the
    /// transfer's OperationType.
    /// </summary>
    public class NERecorverDownloadTranJobData
    {
        /// <summary>
        /// Read back exactly as stored; GetAttribute gives an empty string for a missing attribute,
        /// so absent text fields stay empty.
        /// </summary>
        public string TranJobGuid = string.Empty;
        public long AlbumID;
        public string TargetPath = string.Empty;
        public string PhotoPath = string.Empty;
        public int OperationType;
        public string URL = string.Empty;
        public long PhotoID;
        public string Tag = string.Empty;
    }

    /// <summary>
    /// One unfinished upload read back from TranJob.xml. m_iWaterMarkType is -1 when no
    /// watermark is added.
    /// </summary>
    public class NERecorverUploadTranJobData
    {
        public string TranJobGuid = string.Empty;
        public Guid OperationGuid = Guid.Empty;
        public string FilePath = string.Empty;
        public int OperationType;
        public long AlbumID;
        public int UploadType;
        public long PhotoID;
        public Guid FolderGuid = Guid.Empty;
        public int iWidth;
        public int iHeight;
        /// <summary>
        /// ReadUpload also stores -1 when the waterMarkType attribute is absent, so older records
        /// without it read as having no watermark.
        /// </summary>
        public int m_iWaterMarkType = -1;
        public string m_sAddWaterMark = string.Empty;
    }

    /// <summary>
    /// The store of unfinished transfers, Users\&lt;user&gt;\TranJob.xml, read at the next start to
    /// resume them. Jobs are added when queued and deleted when done; SaveTranJobXML writes the file.
    /// </summary>
    public class RecoverTranJobDataManager
    {
        public const string sTranJobFileName = "TranJob.xml";
        private const string sRootElement = "TranJob";
        private const string sDownloadElement = "download";
        private const string sUploadElement = "upload";
        private const string sGuidAttribute = "guid";
        private const string sOperationGuidAttribute = "opGuid";
        private const string sAlbumIDAttribute = "albumID";
        private const string sTargetPathAttribute = "targetPath";
        private const string sPhotoPathAttribute = "photoPath";
        private const string sFilePathAttribute = "filePath";
        private const string sOperationTypeAttribute = "opType";
        private const string sURLAttribute = "url";
        private const string sPhotoIDAttribute = "photoID";
        private const string sTagAttribute = "tag";
        private const string sUploadTypeAttribute = "uploadType";
        private const string sFolderGuidAttribute = "folderGuid";
        private const string sWidthAttribute = "width";
        private const string sHeightAttribute = "height";
        private const string sWaterMarkTypeAttribute = "waterMarkType";
        private const string sWaterMarkAttribute = "waterMark";

        /// <summary>
        /// Guards m_XmlDocument and m_sFilePath. The GetRecorver methods read their lists without
        /// taking it.
        /// </summary>
        private object m_Lock = new object();
        private XmlDocument m_XmlDocument = null;
        private string m_sFilePath = string.Empty;
        private List<NERecorverDownloadTranJobData> m_DownloadData = new List<NERecorverDownloadTranJobData>();
        private List<NERecorverUploadTranJobData> m_UploadData = new List<NERecorverUploadTranJobData>();

        public static string GetTranJobFilePath(string userName)
        {
            return PhoebeGlobalUtil.GetExtractDirPath(PhoebeGlobalUtil.GetAppDataPath()) + "Users\\" + userName + "\\" + sTranJobFileName;
        }

        /// <summary>
        /// Loads the user's TranJob.xml; a missing or broken file starts an empty job list.
        /// </summary>
        public void LoadTranJobDocumentObject(string userName)
        {
            lock (m_Lock)
            {
                m_sFilePath = GetTranJobFilePath(userName);
                m_XmlDocument = XmlHelper.LoadOrCreateXmlDocument(m_sFilePath, sRootElement);
            }
        }

        /// <summary>
        /// Loads the user's file and reads its jobs for GetRecorver...TranJobData.
        /// </summary>
        public void InitNETranJob(string userName)
        {
            lock (m_Lock)
            {
                // Taking m_Lock again inside LoadTranJobDocumentObject is allowed because C# lock
                // is re-entrant for the same thread.
                LoadTranJobDocumentObject(userName);
                // New lists replace the old ones rather than clearing them, so a list fetched
                // before this call keeps its earlier contents.
                m_DownloadData = new List<NERecorverDownloadTranJobData>();
                m_UploadData = new List<NERecorverUploadTranJobData>();
                // Only direct children of the root are read, in file order. Comments, whitespace
                // and elements with other names are skipped.
                foreach (XmlNode node in m_XmlDocument.DocumentElement.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element == null)
                    {
                        continue;
                    }
                    if (element.Name == sDownloadElement)
                    {
                        m_DownloadData.Add(ReadDownload(element));
                    }
                    else if (element.Name == sUploadElement)
                    {
                        m_UploadData.Add(ReadUpload(element));
                    }
                }
            }
        }

        private static NERecorverDownloadTranJobData ReadDownload(XmlElement element)
        {
            NERecorverDownloadTranJobData data = new NERecorverDownloadTranJobData();
            // Numeric attributes go through the StringToLong and StringToInt helpers. Text
            // attributes are copied raw.
            data.TranJobGuid = element.GetAttribute(sGuidAttribute);
            data.AlbumID = PhoebeGlobalUtil.StringToLong(element.GetAttribute(sAlbumIDAttribute));
            data.TargetPath = element.GetAttribute(sTargetPathAttribute);
            data.PhotoPath = element.GetAttribute(sPhotoPathAttribute);
            data.OperationType = PhoebeGlobalUtil.StringToInt(element.GetAttribute(sOperationTypeAttribute));
            data.URL = element.GetAttribute(sURLAttribute);
            data.PhotoID = PhoebeGlobalUtil.StringToLong(element.GetAttribute(sPhotoIDAttribute));
            data.Tag = element.GetAttribute(sTagAttribute);
            return data;
        }

        private static NERecorverUploadTranJobData ReadUpload(XmlElement element)
        {
            NERecorverUploadTranJobData data = new NERecorverUploadTranJobData();
            data.TranJobGuid = element.GetAttribute(sGuidAttribute);
            data.OperationGuid = ParseGuid(element.GetAttribute(sOperationGuidAttribute));
            data.FilePath = element.GetAttribute(sFilePathAttribute);
            data.OperationType = PhoebeGlobalUtil.StringToInt(element.GetAttribute(sOperationTypeAttribute));
            data.AlbumID = PhoebeGlobalUtil.StringToLong(element.GetAttribute(sAlbumIDAttribute));
            data.UploadType = PhoebeGlobalUtil.StringToInt(element.GetAttribute(sUploadTypeAttribute));
            data.PhotoID = PhoebeGlobalUtil.StringToLong(element.GetAttribute(sPhotoIDAttribute));
            data.FolderGuid = ParseGuid(element.GetAttribute(sFolderGuidAttribute));
            data.iWidth = PhoebeGlobalUtil.StringToInt(element.GetAttribute(sWidthAttribute));
            data.iHeight = PhoebeGlobalUtil.StringToInt(element.GetAttribute(sHeightAttribute));
            // HasAttribute separates a missing attribute, which gives -1, from a present one,
            // which is parsed even if its text is empty.
            data.m_iWaterMarkType = element.HasAttribute(sWaterMarkTypeAttribute) ? PhoebeGlobalUtil.StringToInt(element.GetAttribute(sWaterMarkTypeAttribute)) : -1;
            data.m_sAddWaterMark = element.GetAttribute(sWaterMarkAttribute);
            return data;
        }

        private static Guid ParseGuid(string text)
        {
            try
            {
                // Checking for empty text first avoids handing null or "" to the Guid constructor.
                // Text such as "abc" throws FormatException, which is caught, so any unparsable
                // guid also reads as Guid.Empty.
                return string.IsNullOrEmpty(text) ? Guid.Empty : new Guid(text);
            }
            catch (FormatException)
            {
                return Guid.Empty;
            }
        }

        public List<NERecorverDownloadTranJobData> GetRecorverDownloadTranJobData()
        {
            // Returns the stored list itself, not a copy. Later adds or deletes to the XML do not
            // change it.
            return m_DownloadData;
        }

        public List<NERecorverUploadTranJobData> GetRecorverUploadTranJobData()
        {
            return m_UploadData;
        }

        /// <summary>
        /// Counts the current document rather than the lists read at start. Jobs added or deleted
        /// since loading are counted even before they are saved.
        /// </summary>
        public int GetTranJobCount()
        {
            lock (m_Lock)
            {
                if (m_XmlDocument == null)
                {
                    return 0;
                }
                int count = 0;
                foreach (XmlNode node in m_XmlDocument.DocumentElement.ChildNodes)
                {
                    // Every element child of the root is counted, whatever its name.
                    if (node is XmlElement)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Callers must hold m_Lock and have already checked that m_XmlDocument is not null.
        /// </summary>
        private XmlElement NewJobElement(string name, string tranJobGuid)
        {
            // A job queued again replaces its earlier record.
            RemoveJob(tranJobGuid);
            XmlElement element = m_XmlDocument.CreateElement(name);
            element.SetAttribute(sGuidAttribute, tranJobGuid);
            // The element is appended last, so a re-queued job moves to the end of the file and is
            // read back after the others.
            m_XmlDocument.DocumentElement.AppendChild(element);
            return element;
        }

        public void AddDownloadTranJobElement(string tranJobGuid, long albumID, string targetPath, string photoPath, int operationType, string URL, long photoID, string tag)
        {
            lock (m_Lock)
            {
                if (m_XmlDocument == null)
                {
                    return;
                }
                // Attribute names match those ReadDownload reads, so a saved job round-trips into
                // NERecorverDownloadTranJobData.
                XmlElement element = NewJobElement(sDownloadElement, tranJobGuid);
                element.SetAttribute(sAlbumIDAttribute, albumID.ToString());
                element.SetAttribute(sTargetPathAttribute, targetPath);
                element.SetAttribute(sPhotoPathAttribute, photoPath);
                element.SetAttribute(sOperationTypeAttribute, operationType.ToString());
                element.SetAttribute(sURLAttribute, URL);
                element.SetAttribute(sPhotoIDAttribute, photoID.ToString());
                element.SetAttribute(sTagAttribute, tag);
            }
        }

        /// <summary>
        /// operationGuid and folderGuid are stored as the text given. ReadUpload later parses them
        /// with ParseGuid, so malformed text comes back as Guid.Empty.
        /// </summary>
        public void AddUploadTranJobElement(string tranJobGuid, string operationGuid, string filePath, int operationType, long albumID, int uploadType,
            long photoID, string folderGuid, int width, int height, int waterMarkType, string waterMark)
        {
            lock (m_Lock)
            {
                if (m_XmlDocument == null)
                {
                    return;
                }
                XmlElement element = NewJobElement(sUploadElement, tranJobGuid);
                element.SetAttribute(sOperationGuidAttribute, operationGuid);
                element.SetAttribute(sFilePathAttribute, filePath);
                element.SetAttribute(sOperationTypeAttribute, operationType.ToString());
                element.SetAttribute(sAlbumIDAttribute, albumID.ToString());
                element.SetAttribute(sUploadTypeAttribute, uploadType.ToString());
                element.SetAttribute(sPhotoIDAttribute, photoID.ToString());
                element.SetAttribute(sFolderGuidAttribute, folderGuid);
                element.SetAttribute(sWidthAttribute, width.ToString());
                element.SetAttribute(sHeightAttribute, height.ToString());
                // The watermark type is always written, so a record created here never takes the
                // missing-attribute path in ReadUpload; a -1 passed in is stored and read back as
                // -1.
                element.SetAttribute(sWaterMarkTypeAttribute, waterMarkType.ToString());
                element.SetAttribute(sWaterMarkAttribute, waterMark);
            }
        }

        private void RemoveJob(string tranJobGuid)
        {
            // Matches are gathered first and removed afterwards, so the ChildNodes list being
            // walked is not changed during the walk.
            List<XmlNode> found = new List<XmlNode>();
            foreach (XmlNode node in m_XmlDocument.DocumentElement.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                // Every element with an equal guid is removed, clearing duplicates too. An empty
                // tranJobGuid also matches elements that have no guid attribute.
                if (element != null && element.GetAttribute(sGuidAttribute) == tranJobGuid)
                {
                    found.Add(element);
                }
            }
            foreach (XmlNode node in found)
            {
                m_XmlDocument.DocumentElement.RemoveChild(node);
            }
        }

        /// <summary>
        /// Changes only the document. The record on disk keeps the job until SaveTranJobXML runs.
        /// </summary>
        public void DeleteTranJob(string tranJobGuid)
        {
            lock (m_Lock)
            {
                if (m_XmlDocument != null)
                {
                    RemoveJob(tranJobGuid);
                }
            }
        }

        public void DeleteAllTranJob()
        {
            lock (m_Lock)
            {
                if (m_XmlDocument != null)
                {
                    // XmlElement.RemoveAll drops the root's attributes as well as all its
                    // children, leaving an empty TranJob element.
                    m_XmlDocument.DocumentElement.RemoveAll();
                }
            }
        }

        public void SaveTranJobXML()
        {
            lock (m_Lock)
            {
                // An empty path means no user file was loaded, so there is nowhere to write.
                if (m_XmlDocument == null || string.IsNullOrEmpty(m_sFilePath))
                {
                    return;
                }
                // The Users\<user> folder is created first because the file may be the first thing
                // saved for that user.
                PhoebeGlobalUtil.CreateDirectory(Path.GetDirectoryName(m_sFilePath));
                PhoebeGlobalUtil.SaveXml_s(m_XmlDocument, m_sFilePath);
            }
        }
    }
}
