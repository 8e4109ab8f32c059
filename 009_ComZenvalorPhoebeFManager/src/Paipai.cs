/*
 * Holds the PaiPai data the client shows: plain records for server photos and groups, a right-pane
 * item, and subject entries that notify bound views when they change. Subjects are stored in an
 * XML file with one element per PicType, carrying its name, type number and a "1"/"0" followed
 * flag. Init on the singleton loads that file, adds any PicType the file lacks as not followed,
 * then clears and refills the bound collection from the document. UpdatePaiPaiSubjectState changes
 * the flag in the document, saves the file, then updates the matching items in the collection.
 * Init must run first, because SetSubscribed and FillSubjects read the document without checking
 * that it is loaded.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// A PaiPai photo as the server lists it; the cache paths stay empty until downloaded.
    /// </summary>
    public class PaiPaiPhotoData
    {
        public long m_lGroupID;
        public long m_lPhotoID;
        public string m_sCanvas = string.Empty;
        public string m_sPhotoTFURL = string.Empty;
        public string m_sPhotoSFURL = string.Empty;
        public string m_sPhotoMFURL = string.Empty;
        public string m_sPhotoTFCache = string.Empty;
        public string m_sPhotoSFCache = string.Empty;
        public string m_sPhotoMFCache = string.Empty;
    }

    /// <summary>
    /// A PaiPai photo group (album) as the server lists it; the cover caches stay empty until downloaded.
    /// </summary>
    public class PhotoGroupData
    {
        public long m_PhotoGroupID;
        public string m_PhotoGroupTitle = string.Empty;
        public string m_ThemeType = string.Empty;
        public long m_PhotoGroupCreateTime;
        public bool m_Liked;
        public bool m_IsRecommended;
        public int m_CommentCount;
        public int m_BrowseCount;
        public int m_PhotoGroupCount;
        public string m_City = string.Empty;
        public bool m_IsSelected;
        public string m_sCoverTFURL = string.Empty;
        public string m_sCoverMFURL = string.Empty;
        public string m_sCoverSFURL = string.Empty;
        public string m_sCoverTFCache = string.Empty;
        public string m_sCoverMFCache = string.Empty;
        public string m_sCoverSFCache = string.Empty;
        public string m_ClassName = string.Empty;
        public string m_ClassURL = string.Empty;
        public string m_sUserNickName = string.Empty;
        public string m_sUserFullName = string.Empty;
        public string m_sUserShortName = string.Empty;
        public string m_sUserID = string.Empty;
        public string m_sCanvas = string.Empty;
        public int m_ConcernCreateUserCount;
    }

    /// <summary>
    /// A PaiPai photo in the right pane, or the cover of a group (PhotoID 0), with the details shown
    /// beside it.
    /// </summary>
    public class TheirRightShowPhoto
    {
        private string m_sFilePath = string.Empty;
        public long GroupID;
        public long PhotoID;
        public string UploadTime = string.Empty;
        public string Camera = string.Empty;
        public string Address = string.Empty;

        // A property, as the view binds the picture to it.
        public string FilePath
        {
            get { return m_sFilePath; }
            set { m_sFilePath = value; }
        }
    }

    /// <summary>
    /// One PaiPai subject and whether the user follows it.
    /// </summary>
    public class PaipaiSubjectInfo : INotifyPropertyChanged
    {
        private string m_sSubjectName = string.Empty;
        private PicType m_SubjectType;
        private bool m_bIsChoosed;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when something has subscribed. The setters below call it on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public string SubjectName
        {
            get { return m_sSubjectName; }
            set { m_sSubjectName = value; OnPropertyChanged("SubjectName"); }
        }

        public PicType SubjectType
        {
            get { return m_SubjectType; }
            set { m_SubjectType = value; OnPropertyChanged("SubjectType"); }
        }

        public bool IsChoosed
        {
            get { return m_bIsChoosed; }
            set { m_bIsChoosed = value; OnPropertyChanged("IsChoosed"); }
        }
    }

    /// <summary>
    /// The PaiPai subjects of the share board, followed or not.
    /// </summary>
    public class PaipaiSubjectsAreaDataSource
    {
        /// <summary>
        /// Created once and afterwards only cleared and refilled, so a view bound to
        /// SubjectsCollection keeps the same collection across FillSubjects calls.
        /// </summary>
        private ObservableCollection<PaipaiSubjectInfo> m_Subjects = new ObservableCollection<PaipaiSubjectInfo>();

        public ObservableCollection<PaipaiSubjectInfo> SubjectsCollection
        {
            get { return m_Subjects; }
        }
    }

    /// <summary>
    /// The subjects file, &lt;AppData&gt;\PaipaiSubject.xml: one node per subject (PicType) with its
    /// name, class type and followed flag.
    /// </summary>
    public class PaipaiSubjectXMLManage
    {
        private const string sRootElement = "PaipaiSubjects";
        private const string sSubjectElement = "subject";
        private const string sNameAttribute = "name";
        private const string sTypeAttribute = "type";
        private const string sSubscribedAttribute = "subscribed";

        /// <summary>
        /// Guards the document. FindSubject takes no lock itself and is called only from members
        /// that already hold this one.
        /// </summary>
        private object m_Lock = new object();
        private XmlDocument m_XmlDocument = null;
        private string m_sFilePath = string.Empty;

        /// <summary>
        /// Loads the file; subjects missing from it are added, not followed.
        /// </summary>
        internal void Load(string path)
        {
            lock (m_Lock)
            {
                // The path is kept for Save. Load itself writes nothing, so subjects it adds reach
                // the file only on the next Save.
                m_sFilePath = path;
                XmlDocument doc = XmlHelper.LoadOrCreateXmlDocument(path, sRootElement);
                m_XmlDocument = doc;
                // Subjects are matched by type number, not by name, so a renamed enum member keeps
                // its followed flag. Example: if an element's type is "2", the PicType whose value
                // is 2 is found and skipped. A PicType with no element gets a new one, appended at
                // the end with subscribed "0".
                foreach (PicType type in Enum.GetValues(typeof(PicType)))
                {
                    if (FindSubject(type) == null)
                    {
                        XmlElement element = doc.CreateElement(sSubjectElement);
                        element.SetAttribute(sNameAttribute, type.ToString());
                        element.SetAttribute(sTypeAttribute, ((int)type).ToString());
                        element.SetAttribute(sSubscribedAttribute, "0");
                        doc.DocumentElement.AppendChild(element);
                    }
                }
            }
        }

        private XmlElement FindSubject(PicType type)
        {
            // Compares the type attribute as text against the decimal form of the value, e.g. "3".
            // The element's own name is not checked, and the first match wins. The caller must
            // hold the lock and have loaded a document.
            string sType = ((int)type).ToString();
            foreach (XmlNode node in m_XmlDocument.DocumentElement.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.GetAttribute(sTypeAttribute) == sType)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// The class type of the subject with that name; -1 for a name that is no subject.
        /// </summary>
        public int GetClassTypeByName(string name)
        {
            // Also returns -1 before Load. The name comparison is exact and case-sensitive, the
            // first matching element wins, and its type attribute is converted with StringToInt.
            lock (m_Lock)
            {
                if (m_XmlDocument == null)
                {
                    return -1;
                }
                foreach (XmlNode node in m_XmlDocument.DocumentElement.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element != null && element.GetAttribute(sNameAttribute) == name)
                    {
                        return PhoebeGlobalUtil.StringToInt(element.GetAttribute(sTypeAttribute));
                    }
                }
                return -1;
            }
        }

        internal void SetSubscribed(PicType type, bool bSubscribed)
        {
            lock (m_Lock)
            {
                // A type with no element is ignored. Otherwise the flag is written as "1" or "0"
                // in memory only, until Save.
                XmlElement element = FindSubject(type);
                if (element != null)
                {
                    element.SetAttribute(sSubscribedAttribute, bSubscribed ? "1" : "0");
                }
            }
        }

        internal void FillSubjects(PaipaiSubjectsAreaDataSource dataSource)
        {
            lock (m_Lock)
            {
                // Cleared first, so a repeated call lists each subject once, in document order.
                // Bound views see the clear and then each add.
                dataSource.SubjectsCollection.Clear();
                foreach (XmlNode node in m_XmlDocument.DocumentElement.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    // Only elements named "subject" become entries, while FindSubject accepts any
                    // child element with a matching type.
                    if (element == null || element.Name != sSubjectElement)
                    {
                        continue;
                    }
                    PaipaiSubjectInfo info = new PaipaiSubjectInfo();
                    info.SubjectName = element.GetAttribute(sNameAttribute);
                    info.SubjectType = (PicType)PhoebeGlobalUtil.StringToInt(element.GetAttribute(sTypeAttribute));
                    // Only the exact text "1" counts as followed. Any other value, or a missing
                    // attribute, reads as not followed.
                    info.IsChoosed = element.GetAttribute(sSubscribedAttribute) == "1";
                    dataSource.SubjectsCollection.Add(info);
                }
            }
        }

        internal void Save()
        {
            lock (m_Lock)
            {
                // Nothing is written until Load has set both a document and a path.
                if (m_XmlDocument != null && !string.IsNullOrEmpty(m_sFilePath))
                {
                    PhoebeGlobalUtil.SaveXml_s(m_XmlDocument, m_sFilePath);
                }
            }
        }
    }

    /// <summary>
    /// The PaiPai subjects the user follows, kept in &lt;AppData&gt;\PaipaiSubject.xml and shown in the
    /// share board's subject list (FileManager.PaipaiSubjectsDataSource).
    /// </summary>
    public class PaipaiSubjectDataOperations
    {
        public const string sPaipaiSubjectFileName = "PaipaiSubject.xml";
        /// <summary>
        /// Created by the static initializer. The internal constructor keeps other assemblies from
        /// making a second instance.
        /// </summary>
        private static PaipaiSubjectDataOperations s_UniqueInstance = new PaipaiSubjectDataOperations();
        public PaipaiSubjectXMLManage paipaiSubjectXMLManage = new PaipaiSubjectXMLManage();
        private PaipaiSubjectsAreaDataSource m_SubjectsDataSource = null;

        internal PaipaiSubjectDataOperations()
        {
        }

        public static PaipaiSubjectDataOperations UniqueInstance
        {
            get { return s_UniqueInstance; }
        }

        internal PaipaiSubjectsAreaDataSource SubjectsDataSource
        {
            get { return m_SubjectsDataSource; }
            set { m_SubjectsDataSource = value; }
        }

        public void Init()
        {
            // Loading adds missing subjects to the document in memory. Init does not save, so
            // those additions reach the file with the next UpdatePaiPaiSubjectState.
            paipaiSubjectXMLManage.Load(PhoebeGlobalUtil.GetExtractDirPath(PhoebeGlobalUtil.GetAppDataPath()) + sPaipaiSubjectFileName);
            // A data source set beforehand through SubjectsDataSource is reused and refilled, so a
            // view already bound to it sees the subjects. Calling Init again reloads the file and
            // refills the same collection.
            if (m_SubjectsDataSource == null)
            {
                m_SubjectsDataSource = new PaipaiSubjectsAreaDataSource();
            }
            paipaiSubjectXMLManage.FillSubjects(m_SubjectsDataSource);
        }

        /// <summary>
        /// Follows or stops following the subject, and saves.
        /// </summary>
        public void UpdatePaiPaiSubjectState(PicType subject, bool bSubscribed)
        {
            // The document is changed and saved before the collection, so the file holds the new
            // flag even when no data source exists yet.
            paipaiSubjectXMLManage.SetSubscribed(subject, bSubscribed);
            paipaiSubjectXMLManage.Save();
            if (m_SubjectsDataSource != null)
            {
                // Every item with that type is updated, not just the first. Setting IsChoosed
                // raises PropertyChanged, so bound views follow the change.
                foreach (PaipaiSubjectInfo info in m_SubjectsDataSource.SubjectsCollection)
                {
                    if (info.SubjectType == subject)
                    {
                        info.IsChoosed = bSubscribed;
                    }
                }
            }
        }
    }
}
