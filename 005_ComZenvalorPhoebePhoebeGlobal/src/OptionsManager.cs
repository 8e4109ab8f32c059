/*
 * Keeps the application's user settings in static fields and mirrors each one into a single XML
 * document stored as config.xml in the application data folder. LoadOptions must run before any
 * property is read or set, because every setter and ReadOptions work on s_ConfigXmlDoc, which
 * stays null until then. At startup the file is loaded; if loading throws for any reason,
 * InitXmlFile builds a fresh document, fills it with defaults and saves it, and ReadOptions then
 * copies the attributes into the fields. After that, each property setter updates both its field
 * and the matching attribute in memory. Nothing reaches disk until SaveOptions is called.
 */
using System;
using System.Linq;
using System.Xml;
using System.Windows.Forms;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    public static class OptionsManager
    {
        #region s_defaultValue

        //XML文件名
        public static string s_XmlFilePath = PhoebeGlobalUtil.GetAppDataPath() + "\\" + "config.xml";

        /// <summary>
        /// These public defaults are read when ResetOptions runs and whenever ReadOptions finds an
        /// attribute empty or missing. They are writable static fields, so both methods use
        /// whatever value each one holds at that moment.
        /// </summary>
        public static InitLoadValues s_defaultInitLoadValue = InitLoadValues.FirstInit;
        public static string s_defaultThemeName = "default";
        public static AutoStartValues s_defaultAutoStartValue = AutoStartValues.NotAutoStart;

        /// <summary>
        /// Only this one set of proxy defaults exists. The general ProxyOptions group and all three
        /// per-protocol groups (HttpProxy, Sock4Proxy, Sock5Proxy) fall back to these same server,
        /// port, username, password and domain values.
        /// </summary>
        public static ProxyTypes s_defaultProxy_Type = ProxyTypes.NONE;
        public static string s_defaultProxy_ServerAddr = "";
        public static string s_defaultProxy_Port = "";
        public static string s_defaultProxy_Username = "";
        public static string s_defaultProxy_Password = "";
        public static string s_defaultProxy_Domain = "";

        public static AuthType s_defaultUpload_DefaultAlbumProperty = AuthType.Public;
        public static UploadPhotoType s_defaultUpload_DefaultType = UploadPhotoType.COMMON;

        /// <summary>
        /// Both download defaults resolve to the same folder: a "Phoebe" subfolder under the user's
        /// My Pictures folder. They are stored and read back under separate attributes, so changing
        /// one does not change the other.
        /// </summary>
        public static string s_defaultDownload_DefaultPath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "\\" + "Phoebe";
        public static string s_defaultDownload_DefaultPath_Sync = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "\\" + "Phoebe";

        public static LocalShowTypes s_defaultLocalShowType = LocalShowTypes.Parallel;
        public static AlbumType s_defaultDefaultSelectAlbum_AlbumType = AlbumType.Local;
        /// <summary>
        /// Together with the album type and the folder guid below, this sets which album is
        /// selected at startup. The index is the only setting kept as a plain int and not an enum
        /// or string.
        /// </summary>
        public static int s_defaultDefaultSelectAlbum_Index = 0;
        public static string s_defaultDefaultSelectAlbum_FolderGuid = "";

        public static bool s_defaultSynReminds_LocalToNet = true;
        public static bool s_defaultSynReminds_NetToLocal = true;
        public static bool s_defaultSynReminds_LocalToNetModify = true;
        public static bool s_defaultSynReminds_ChoseToNetModify = true;
        public static bool s_defaultSynReminds_NetToLocalModify = true;
        public static bool s_defaultSynReminds_NetToChoseModify = true;

        public static bool s_defaultCloseWindowMode_IsRemind = true;
        public static CloseWindowModes s_defaultCloseWindowMode_Mode = CloseWindowModes.Mini;

        public static bool s_defaultTranMonitorOptions_IsAutoClose_Upload = false;
        public static bool s_defaultTranMonitorOptions_IsAutoClose_Download = false;

        public static SkipWelcome s_defaultSkipWelcome = SkipWelcome.NoSkip;

        public static bool s_defaultFirstSelectPicture = true;
        public static bool s_defaultFirstClickPrintButton = true;

        public static FileWatchModes s_defaultFileWatchModes = FileWatchModes.ASKADD;

        #endregion

        /// <summary>
        /// Holds the in-memory copy of config.xml that every getter helper and setter helper
        /// searches. It is null until LoadOptions or InitXmlFile assigns it.
        /// </summary>
        static XmlDocument s_ConfigXmlDoc = null;

        #region Variables
        /// <summary>
        /// Each of these constants names a child element under the "Phoebe" root. The attribute
        /// names used with them are written inline in ReadOptions and in the property setters, so a
        /// rename must change both places.
        /// </summary>
        private const string s_xmlInitLoad = "InitLoad";
        private const string s_xmlTheme = "Theme";
        private const string s_xmlAutoStart = "AutoStart";

        private const string s_xmlProxyOptions = "ProxyOptions";
        private const string s_xmlHttpProxyOptions = "HttpProxy";
        private const string s_xmlSock4ProxyOptions = "Sock4Proxy";
        private const string s_xmlSock5ProxyOptions = "Sock5Proxy";

        private const string s_xmlUploadOptions = "UploadOptions";

        private const string s_xmlDownloadOptions = "DownloadOptions";

        private const string s_xmlLocalShowType = "LocalShowType";
        private const string s_xmlDefaultSelectAlbum = "DefaultSelectAlbum";

        private const string s_xmlSynReminds = "SynReminds";

        private const string s_xmlCloseWindowMode = "CloseWindowMode";

        private const string s_xmlTranMonitorOptions = "TranMonitorOptions";

        private const string s_xmlRemindConfig = "RemindConfig";
        /// <summary>
        /// These defaults are private constants, not public fields like the others. ReadOptions
        /// does not use them and writes the literal true in their place, so only ResetOptions reads
        /// them.
        /// </summary>
        private const bool s_defaultRemindConfig_CloseBasket = true;
        private const bool s_defaultRemindConfig_CropSizeTip = true;
        private const bool s_defaultRemindConfig_UploadType = true;

        private const string s_xmlSkipWelcome = "SkipWelcome";
        private const string s_xmlFirstAction = "FirstAction";

        /// <summary>
        /// This one constant is used both as the element name and as the attribute name.
        /// InitXmlFile does not create this element; SetXmlAttributeValue adds it under the root
        /// the first time MyFileWatchModes is set.
        /// </summary>
        private const string s_xmlFileWatch = "FileWatchType";

        #region Setting Values

        /// <summary>
        /// These private fields hold the current settings. The getters return them without touching
        /// the XML, so a value only changes through a setter, ResetOptions or ReadOptions.
        /// </summary>
        private static InitLoadValues s_InitLoadValue;
        private static string s_ThemeName;
        private static AutoStartValues s_AutoStartValue;

        private static ProxyTypes s_Proxy_Type;
        private static string s_Proxy_ServerAddr;
        private static string s_Proxy_Port;
        private static string s_Proxy_Username;
        private static string s_Proxy_Password;
        private static string s_Proxy_Domain;

        /// <summary>
        /// Each proxy protocol keeps its own server, port and credential set, apart from the
        /// general Proxy_* values. The general Proxy_Type is the only type selector, and it is
        /// stored separately from these groups.
        /// </summary>
        private static string s_HttpProxy_ServerAddr;
        private static string s_HttpProxy_Port;
        private static string s_HttpProxy_Username;
        private static string s_HttpProxy_Password;
        private static string s_HttpProxy_Domain;

        private static string s_Sock4Proxy_ServerAddr;
        private static string s_Sock4Proxy_Port;
        private static string s_Sock4Proxy_Username;
        private static string s_Sock4Proxy_Password;
        private static string s_Sock4Proxy_Domain;

        private static string s_Sock5Proxy_ServerAddr;
        private static string s_Sock5Proxy_Port;
        private static string s_Sock5Proxy_Username;
        private static string s_Sock5Proxy_Password;
        private static string s_Sock5Proxy_Domain;

        private static AuthType s_Upload_DefaultAlbumProperty;
        private static UploadPhotoType s_Upload_DefaultType;

        private static string s_Download_DefaultPath;
        private static string s_Download_DefaultPath_Sync;

        private static LocalShowTypes s_LocalShowType;
        private static AlbumType s_DefaultSelectAlbum_AlbumType;
        private static int s_DefaultSelectAlbum_Index;
        private static string s_DefaultSelectAlbum_FolderGuid;

        private static bool s_SynReminds_LocalToNet;
        private static bool s_SynReminds_NetToLocal;
        private static bool s_SynReminds_LocalToNetModify;
        private static bool s_SynReminds_NetToLocalModify;
        private static bool s_SynReminds_ChoseToNetModify;
        private static bool s_SynReminds_NetToChoseModify;

        private static bool s_CloseWindowMode_IsRemind;
        private static CloseWindowModes s_CloseWindowMode_Mode;

        private static bool s_TranMonitorOptions_IsAutoClose_Upload;
        private static bool s_TranMonitorOptions_IsAutoClose_Download;

        private static bool s_RemindConfig_CloseBasket;
        private static bool s_RemindConfig_CropSizeTip;
        private static bool s_RemindConfig_UploadType;

        private static SkipWelcome s_SkipWelcome;

        private static bool s_FirstSelectPicture;
        private static bool s_FirstClickPrintButton;

        private static FileWatchModes s_FileWatchModes;

        #endregion

        #endregion

        /// <summary>
        /// Starts the settings: it creates the document, tries to load the file, and falls back to
        /// building a default file. It always ends by copying the attributes into the fields
        /// through ReadOptions.
        /// </summary>
        public static void LoadOptions()
        {
            // A new document is assigned before the load, so a failed load can never leave
            // attributes from an earlier call in place.
            s_ConfigXmlDoc = new XmlDocument();

            try
            {
                // Any exception from Load, such as a missing file, a locked file or malformed XML,
                // leads to the same recovery path below.
                s_ConfigXmlDoc.Load(s_XmlFilePath);
            }
            catch (Exception)
            {
                // This replaces s_ConfigXmlDoc with a freshly built document, sets every setting
                // to its default and writes the file to disk. So an unreadable config.xml is
                // overwritten with defaults.
                InitXmlFile();
            }

            // This runs on both paths. After InitXmlFile it reads back the attributes that
            // ResetOptions just wrote, except FileWatchType, which has no element yet, so
            // MyFileWatchModes becomes s_defaultFileWatchModes.
            ReadOptions();
        }

        /// <summary>
        /// Assigns each default through its public property, not straight to the field. That way
        /// each assignment updates the field and also writes the attribute into s_ConfigXmlDoc,
        /// which therefore must already exist. The changes stay in memory until SaveOptions.
        /// MyFileWatchModes is not assigned here, so it keeps its current value.
        /// </summary>
        public static void ResetOptions()
        {
            InitLoadValue = s_defaultInitLoadValue;
            ThemeName = s_defaultThemeName;
            AutoStartValue = s_defaultAutoStartValue;

            Proxy_Type = s_defaultProxy_Type;
            Proxy_ServerAddr = s_defaultProxy_ServerAddr;
            Proxy_Port = s_defaultProxy_Port;
            Proxy_Username = s_defaultProxy_Username;
            Proxy_Password = s_defaultProxy_Password;
            Proxy_Domain = s_defaultProxy_Domain;

            // The HTTP, Sock4 and Sock5 groups are reset to the same shared proxy defaults as the
            // general group. After a reset, all four groups hold identical values.
            HttpProxy_ServerAddr = s_defaultProxy_ServerAddr;
            HttpProxy_Port = s_defaultProxy_Port;
            HttpProxy_Username = s_defaultProxy_Username;
            HttpProxy_Password = s_defaultProxy_Password;
            HttpProxy_Domain = s_defaultProxy_Domain;

            Sock4Proxy_ServerAddr = s_defaultProxy_ServerAddr;
            Sock4Proxy_Port = s_defaultProxy_Port;
            Sock4Proxy_Username = s_defaultProxy_Username;
            Sock4Proxy_Password = s_defaultProxy_Password;
            Sock4Proxy_Domain = s_defaultProxy_Domain;

            Sock5Proxy_ServerAddr = s_defaultProxy_ServerAddr;
            Sock5Proxy_Port = s_defaultProxy_Port;
            Sock5Proxy_Username = s_defaultProxy_Username;
            Sock5Proxy_Password = s_defaultProxy_Password;
            Sock5Proxy_Domain = s_defaultProxy_Domain;

            Upload_DefaultAlbumProperty = s_defaultUpload_DefaultAlbumProperty;
            // The setter ignores PRINT. So if this default were ever changed to that
            // value, the stored type would stay unchanged.
            Upload_DefaultType = s_defaultUpload_DefaultType;

            Download_DefaultPath = s_defaultDownload_DefaultPath;
            Download_DefaultPath_Sync = s_defaultDownload_DefaultPath_Sync;

            LocalShowType = s_defaultLocalShowType;
            DefaultSelectAlbum_AlbumType = s_defaultDefaultSelectAlbum_AlbumType;
            DefaultSelectAlbum_Index = s_defaultDefaultSelectAlbum_Index;
            DefaultSelectAlbum_FolderGuid = s_defaultDefaultSelectAlbum_FolderGuid;

            SynReminds_LocalToNet = s_defaultSynReminds_LocalToNet;
            SynReminds_NetToLocal = s_defaultSynReminds_NetToLocal;
            SynReminds_LocalToNetModify = s_defaultSynReminds_LocalToNetModify;
            SynReminds_NetToLocalModify = s_defaultSynReminds_NetToLocalModify;
            SynReminds_ChoseToNetModify = s_defaultSynReminds_ChoseToNetModify;
            SynReminds_NetToChoseModify = s_defaultSynReminds_NetToChoseModify;

            CloseWindowMode_IsRemind = s_defaultCloseWindowMode_IsRemind;
            CloseWindowMode_Mode = s_defaultCloseWindowMode_Mode;


            TranMonitorOptions_IsAutoClose_Upload = s_defaultTranMonitorOptions_IsAutoClose_Upload;
            TranMonitorOptions_IsAutoClose_Download = s_defaultTranMonitorOptions_IsAutoClose_Download;

            // These three use the private RemindConfig constants, all true, which match the
            // literal fallback that ReadOptions uses for the same attributes.
            RemindConfig_CloseBasket = s_defaultRemindConfig_CloseBasket;
            RemindConfig_CropSizeTip = s_defaultRemindConfig_CropSizeTip;
            RemindConfig_UploadType = s_defaultRemindConfig_UploadType;

            SkipWelcome = s_defaultSkipWelcome;

            FirstSelectPicture = s_defaultFirstSelectPicture;
            FirstClickPrintButton = s_defaultFirstClickPrintButton;
        }

        /// <summary>
        /// Builds a new document from scratch: an XML declaration, a "Phoebe" root, and one empty
        /// child element for each settings group except FileWatchType. It then fills in the
        /// attributes through ResetOptions and writes the result to disk.
        /// </summary>
        public static void InitXmlFile()
        {
            // 创建XML配置文件        //
            s_ConfigXmlDoc = new XmlDocument();
            // The declaration is added first with PrependChild, so it sits before the root element
            // when the file is saved.
            XmlDeclaration xDec = s_ConfigXmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            s_ConfigXmlDoc.PrependChild(xDec);

            // The root must be named "Phoebe", because the code below and SetXmlAttributeValue
            // find it through the indexer s_ConfigXmlDoc["Phoebe"]. A different name would make
            // that lookup return null.
            XmlElement rootElement = s_ConfigXmlDoc.CreateElement("Phoebe");
            s_ConfigXmlDoc.AppendChild(rootElement);

            // The variable rootElement is reused here for each child section. Every section is
            // appended directly under the "Phoebe" root, in the same order as the constants.
            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlInitLoad);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);
            
            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlTheme);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlAutoStart);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlProxyOptions);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlHttpProxyOptions);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlSock4ProxyOptions);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlSock5ProxyOptions);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlUploadOptions);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlDownloadOptions);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlLocalShowType);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlDefaultSelectAlbum);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlSynReminds);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlCloseWindowMode);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlTranMonitorOptions);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlRemindConfig);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlSkipWelcome);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            rootElement = s_ConfigXmlDoc.CreateElement(s_xmlFirstAction);
            s_ConfigXmlDoc["Phoebe"].AppendChild(rootElement);

            // ResetOptions needs the empty sections and s_ConfigXmlDoc to exist already, because
            // each property setter writes its attribute into them. Calling it before the document
            // is built would fail with a null document.
            ResetOptions();

            // The file is written to disk only here, after all default attributes are in place, so
            // the first saved config.xml is complete apart from FileWatchType.
            SaveOptions();
        }

        /// <summary>
        /// Copies each attribute into its private field, assigning the field directly so the
        /// document is not rewritten. An empty or missing attribute falls back to its default.
        /// Numbers are parsed with Convert.ToInt32 and booleans with Convert.ToBoolean. Any
        /// exception stops the rest of the reads: fields read before the failure keep their new
        /// values, and later fields keep whatever they held before.
        /// </summary>
        public static void ReadOptions()
        {
            try
            {
                // The attribute name "Value1014" is used as it stands. The InitLoadValue setter
                // writes to this same name, and so does SkipWelcome under its own element.
                string attr = GetXmlAttributeValue(s_xmlInitLoad, "Value1014");
                // The cast does not check the number against the enum's members. For example, the
                // text "5" gives (InitLoadValues)5 whether or not such a member exists.
                // Non-numeric text makes Convert.ToInt32 throw, which ends the whole read.
                s_InitLoadValue = attr == String.Empty ? s_defaultInitLoadValue : (InitLoadValues)(Convert.ToInt32(attr));
                
                attr = GetXmlAttributeValue(s_xmlTheme, "Name");
                // An attribute that is present but empty counts the same as a missing one. For
                // example, Name="" reads back as "default", not as an empty theme name.
                s_ThemeName = attr == String.Empty ? s_defaultThemeName : attr;

                attr = GetXmlAttributeValue(s_xmlAutoStart, "Value");
                s_AutoStartValue = attr == String.Empty ? s_defaultAutoStartValue : (AutoStartValues)(Convert.ToInt32(attr));

                // The proxy type is stored as its integer value. The five string settings below
                // are copied as written, and an empty string in the file falls back to the shared
                // proxy default.
                attr = GetXmlAttributeValue(s_xmlProxyOptions, "Type");
                s_Proxy_Type = attr == String.Empty ? s_defaultProxy_Type : (ProxyTypes)(Convert.ToInt32(attr));
                attr = GetXmlAttributeValue(s_xmlProxyOptions, "ServerAddr");
                s_Proxy_ServerAddr = attr == String.Empty ? s_defaultProxy_ServerAddr : attr;
                attr = GetXmlAttributeValue(s_xmlProxyOptions, "Port");
                s_Proxy_Port = attr == String.Empty ? s_defaultProxy_Port : attr;
                attr = GetXmlAttributeValue(s_xmlProxyOptions, "Username");
                s_Proxy_Username = attr == String.Empty ? s_defaultProxy_Username : attr;
                attr = GetXmlAttributeValue(s_xmlProxyOptions, "Password");
                s_Proxy_Password = attr == String.Empty ? s_defaultProxy_Password : attr;
                attr = GetXmlAttributeValue(s_xmlProxyOptions, "Domain");
                s_Proxy_Domain = attr == String.Empty ? s_defaultProxy_Domain : attr;

                // The per-protocol groups read the same attribute names from their own elements.
                // Each one falls back to the same shared defaults as the general proxy group.
                attr = GetXmlAttributeValue(s_xmlHttpProxyOptions, "ServerAddr");
                s_HttpProxy_ServerAddr = attr == String.Empty ? s_defaultProxy_ServerAddr : attr;
                attr = GetXmlAttributeValue(s_xmlHttpProxyOptions, "Port");
                s_HttpProxy_Port = attr == String.Empty ? s_defaultProxy_Port : attr;
                attr = GetXmlAttributeValue(s_xmlHttpProxyOptions, "Username");
                s_HttpProxy_Username = attr == String.Empty ? s_defaultProxy_Username : attr;
                attr = GetXmlAttributeValue(s_xmlHttpProxyOptions, "Password");
                s_HttpProxy_Password = attr == String.Empty ? s_defaultProxy_Password : attr;
                attr = GetXmlAttributeValue(s_xmlHttpProxyOptions, "Domain");
                s_HttpProxy_Domain = attr == String.Empty ? s_defaultProxy_Domain : attr;

                attr = GetXmlAttributeValue(s_xmlSock4ProxyOptions, "ServerAddr");
                s_Sock4Proxy_ServerAddr = attr == String.Empty ? s_defaultProxy_ServerAddr : attr;
                attr = GetXmlAttributeValue(s_xmlSock4ProxyOptions, "Port");
                s_Sock4Proxy_Port = attr == String.Empty ? s_defaultProxy_Port : attr;
                attr = GetXmlAttributeValue(s_xmlSock4ProxyOptions, "Username");
                s_Sock4Proxy_Username = attr == String.Empty ? s_defaultProxy_Username : attr;
                attr = GetXmlAttributeValue(s_xmlSock4ProxyOptions, "Password");
                s_Sock4Proxy_Password = attr == String.Empty ? s_defaultProxy_Password : attr;
                attr = GetXmlAttributeValue(s_xmlSock4ProxyOptions, "Domain");
                s_Sock4Proxy_Domain = attr == String.Empty ? s_defaultProxy_Domain : attr;

                attr = GetXmlAttributeValue(s_xmlSock5ProxyOptions, "ServerAddr");
                s_Sock5Proxy_ServerAddr = attr == String.Empty ? s_defaultProxy_ServerAddr : attr;
                attr = GetXmlAttributeValue(s_xmlSock5ProxyOptions, "Port");
                s_Sock5Proxy_Port = attr == String.Empty ? s_defaultProxy_Port : attr;
                attr = GetXmlAttributeValue(s_xmlSock5ProxyOptions, "Username");
                s_Sock5Proxy_Username = attr == String.Empty ? s_defaultProxy_Username : attr;
                attr = GetXmlAttributeValue(s_xmlSock5ProxyOptions, "Password");
                s_Sock5Proxy_Password = attr == String.Empty ? s_defaultProxy_Password : attr;
                attr = GetXmlAttributeValue(s_xmlSock5ProxyOptions, "Domain");
                s_Sock5Proxy_Domain = attr == String.Empty ? s_defaultProxy_Domain : attr;

                attr = GetXmlAttributeValue(s_xmlUploadOptions, "Access");
                s_Upload_DefaultAlbumProperty = attr == String.Empty ? s_defaultUpload_DefaultAlbumProperty : (AuthType)(Convert.ToInt32(attr));
                attr = GetXmlAttributeValue(s_xmlUploadOptions, "Type");
                s_Upload_DefaultType = attr == String.Empty ? s_defaultUpload_DefaultType : (UploadPhotoType)(Convert.ToInt32(attr));

                attr = GetXmlAttributeValue(s_xmlDownloadOptions, "Path");
                s_Download_DefaultPath = attr == String.Empty ? s_defaultDownload_DefaultPath : attr;
                attr = GetXmlAttributeValue(s_xmlDownloadOptions, "Path_Sync");
                s_Download_DefaultPath_Sync = attr == String.Empty ? s_defaultDownload_DefaultPath_Sync : attr;

                attr = GetXmlAttributeValue(s_xmlLocalShowType, "Value");
                s_LocalShowType = attr == String.Empty ? s_defaultLocalShowType : (LocalShowTypes)(Convert.ToInt32(attr));
                attr = GetXmlAttributeValue(s_xmlDefaultSelectAlbum, "AlbumType");
                s_DefaultSelectAlbum_AlbumType = attr == String.Empty ? s_defaultDefaultSelectAlbum_AlbumType : (AlbumType)(Convert.ToInt32(attr));
                attr = GetXmlAttributeValue(s_xmlDefaultSelectAlbum, "Index");
                // The index is the only plain integer setting. For example, Index="3" gives 3,
                // while Index="x" throws and stops the read before FolderGuid and everything after
                // it.
                s_DefaultSelectAlbum_Index = attr == String.Empty ? s_defaultDefaultSelectAlbum_Index : Convert.ToInt32(attr);
                attr = GetXmlAttributeValue(s_xmlDefaultSelectAlbum, "FolderGuid");
                s_DefaultSelectAlbum_FolderGuid = attr == String.Empty ? s_defaultDefaultSelectAlbum_FolderGuid : attr;

                attr = GetXmlAttributeValue(s_xmlSynReminds, "LocalToNet");
                // Convert.ToBoolean accepts "True" or "False" in any letter case. The setters
                // write bool.ToString(), which produces exactly those words, so the value survives
                // a write and read unchanged. Any other text throws.
                s_SynReminds_LocalToNet = attr == String.Empty ? s_defaultSynReminds_LocalToNet : Convert.ToBoolean(attr);
                attr = GetXmlAttributeValue(s_xmlSynReminds, "NetToLocal");
                s_SynReminds_NetToLocal = attr == String.Empty ? s_defaultSynReminds_NetToLocal : Convert.ToBoolean(attr);
                attr = GetXmlAttributeValue(s_xmlSynReminds, "LocalToNetModify");
                s_SynReminds_LocalToNetModify = attr == String.Empty ? s_defaultSynReminds_LocalToNetModify : Convert.ToBoolean(attr);
                attr = GetXmlAttributeValue(s_xmlSynReminds, "NetToLocalModify");
                s_SynReminds_NetToLocalModify = attr == String.Empty ? s_defaultSynReminds_NetToLocalModify : Convert.ToBoolean(attr);
                attr = GetXmlAttributeValue(s_xmlSynReminds, "ChoseToNetModify");
                s_SynReminds_ChoseToNetModify = attr == String.Empty ? s_defaultSynReminds_ChoseToNetModify : Convert.ToBoolean(attr);
                attr = GetXmlAttributeValue(s_xmlSynReminds, "NetToChoseModify");
                s_SynReminds_NetToChoseModify = attr == String.Empty ? s_defaultSynReminds_NetToChoseModify : Convert.ToBoolean(attr);

                attr = GetXmlAttributeValue(s_xmlCloseWindowMode, "IsRemind");
                s_CloseWindowMode_IsRemind = attr == String.Empty ? s_defaultCloseWindowMode_IsRemind : Convert.ToBoolean(attr);
                attr = GetXmlAttributeValue(s_xmlCloseWindowMode, "Mode");
                s_CloseWindowMode_Mode = attr == String.Empty ? s_defaultCloseWindowMode_Mode : (CloseWindowModes)(Convert.ToInt32(attr));
    
                attr = GetXmlAttributeValue(s_xmlTranMonitorOptions, "IsAutoClose_Upload");
                s_TranMonitorOptions_IsAutoClose_Upload = attr == String.Empty ? s_defaultTranMonitorOptions_IsAutoClose_Upload : Convert.ToBoolean(attr);
                attr = GetXmlAttributeValue(s_xmlTranMonitorOptions, "IsAutoClose_Download");
                s_TranMonitorOptions_IsAutoClose_Download = attr == String.Empty ? s_defaultTranMonitorOptions_IsAutoClose_Download : Convert.ToBoolean(attr);

                attr = GetXmlAttributeValue(s_xmlRemindConfig, "CloseBasket");
                // A missing attribute in these three falls back to the literal true, not to a
                // named default field.
                s_RemindConfig_CloseBasket = attr == String.Empty ? true : Convert.ToBoolean(attr);
                attr = GetXmlAttributeValue(s_xmlRemindConfig, "CropSizeTip");
                s_RemindConfig_CropSizeTip = attr == String.Empty ? true : Convert.ToBoolean(attr);
                // The attribute is named "UploadTypeWM", while the property is
                // RemindConfig_UploadType. The RemindConfig_UploadType setter writes to the same
                // attribute name, so the value round-trips.
                attr = GetXmlAttributeValue(s_xmlRemindConfig, "UploadTypeWM");
                s_RemindConfig_UploadType = attr == String.Empty ? true : Convert.ToBoolean(attr);

                attr = GetXmlAttributeValue(s_xmlSkipWelcome, "Value1014");
                s_SkipWelcome = attr == String.Empty ? s_defaultSkipWelcome : (SkipWelcome)(Convert.ToInt32(attr));

                attr = GetXmlAttributeValue(s_xmlFirstAction, "FirstSelectPicture");
                s_FirstSelectPicture = attr == String.Empty ? s_defaultFirstSelectPicture : Convert.ToBoolean(attr);
                attr = GetXmlAttributeValue(s_xmlFirstAction, "FirstClickPrintButton");
                s_FirstClickPrintButton = attr == String.Empty ? s_defaultFirstClickPrintButton : Convert.ToBoolean(attr);

                // This is read last. Any failure earlier in ReadOptions leaves s_FileWatchModes as
                // it was, which on a first load is the enum value 0, not s_defaultFileWatchModes.
                attr = GetXmlAttributeValue(s_xmlFileWatch, s_xmlFileWatch);
                s_FileWatchModes = attr == String.Empty ? s_defaultFileWatchModes : (FileWatchModes)(Convert.ToInt32(attr));

            }
            catch (Exception e)
            {
                // The exception is only logged; it is not rethrown. LoadOptions therefore returns
                // normally even when some fields were not updated.
                PhoebeGlobalTrace.WriteMsgLog("Error ocurrs when ReanOptions from config.xml: " + e.Message, false);
            }
        }

        /// <summary>
        /// Hands the in-memory document and the current path to PhoebeGlobalUtil.SaveXml_s. Setter
        /// changes made since the last save exist only in memory until this runs.
        /// </summary>
        public static void SaveOptions()
        {
            PhoebeGlobalUtil.SaveXml_s(s_ConfigXmlDoc, s_XmlFilePath);
        }

        #region Property
        /// <summary>
        /// Each property below follows one pattern. The getter returns the cached field. The setter
        /// stores the value and then writes it into the matching attribute, so s_ConfigXmlDoc must
        /// already be loaded. Enums are written as integer text, for example "2"; booleans as
        /// "True" or "False"; strings as given.
        /// </summary>
        public static InitLoadValues InitLoadValue
        {
            get
            {
                return s_InitLoadValue;
            }
            set
            {
                s_InitLoadValue = value;
                SetXmlAttributeValue(s_xmlInitLoad, "Value1014", ((int)s_InitLoadValue).ToString());
            }
        }

        public static string ThemeName
        {
            get
            {
                return s_ThemeName;
            }
            set
            {
                s_ThemeName = value;
                SetXmlAttributeValue(s_xmlTheme, "Name", s_ThemeName);
            }
        }

        public static AutoStartValues AutoStartValue
        {
            get
            {
                return s_AutoStartValue;
            }
            set
            {
                s_AutoStartValue = value;
                SetXmlAttributeValue(s_xmlAutoStart, "Value", ((int)s_AutoStartValue).ToString());
            }
        }

        /// <summary>
        /// The type is stored as the enum's integer under the "Type" attribute of ProxyOptions. The
        /// per-protocol groups have no type attribute of their own.
        /// </summary>
        public static ProxyTypes Proxy_Type
        {
            get
            {
                return s_Proxy_Type;
            }
            set
            {
                s_Proxy_Type = value;
                SetXmlAttributeValue(s_xmlProxyOptions, "Type", ((int)s_Proxy_Type).ToString());
            }
        }
        /// <summary>
        /// The server address and port are kept as text, and the port is not checked as a number
        /// here. For example, "8080" and "abc" are both stored and read back unchanged.
        /// </summary>
        public static string Proxy_ServerAddr
        {
            get
            {
                return s_Proxy_ServerAddr;
            }
            set
            {
                s_Proxy_ServerAddr = value;
                SetXmlAttributeValue(s_xmlProxyOptions, "ServerAddr", s_Proxy_ServerAddr);
            }
        }
        public static string Proxy_Port
        {
            get
            {
                return s_Proxy_Port;
            }
            set
            {
                s_Proxy_Port = value;
                SetXmlAttributeValue(s_xmlProxyOptions, "Port", s_Proxy_Port);
            }
        }
        public static string Proxy_Username
        {
            get
            {
                return s_Proxy_Username;
            }
            set
            {
                s_Proxy_Username = value;
                SetXmlAttributeValue(s_xmlProxyOptions, "Username", s_Proxy_Username);
            }
        }
        public static string Proxy_Password
        {
            get
            {
                return s_Proxy_Password;
            }
            set
            {
                s_Proxy_Password = value;
                SetXmlAttributeValue(s_xmlProxyOptions, "Password", s_Proxy_Password);
            }
        }
        public static string Proxy_Domain
        {
            get
            {
                return s_Proxy_Domain;
            }
            set
            {
                s_Proxy_Domain = value;
                SetXmlAttributeValue(s_xmlProxyOptions, "Domain", s_Proxy_Domain);
            }
        }

        /// <summary>
        /// This group and the two Sock groups use their own elements but the same attribute names
        /// as ProxyOptions. GetElementsByTagName matches on the element name, so the groups do not
        /// clash.
        /// </summary>
        public static string HttpProxy_ServerAddr
        {
            get
            {
                return s_HttpProxy_ServerAddr;
            }
            set
            {
                s_HttpProxy_ServerAddr = value;
                SetXmlAttributeValue(s_xmlHttpProxyOptions, "ServerAddr", s_HttpProxy_ServerAddr);
            }
        }
        public static string HttpProxy_Port
        {
            get
            {
                return s_HttpProxy_Port;
            }
            set
            {
                s_HttpProxy_Port = value;
                SetXmlAttributeValue(s_xmlHttpProxyOptions, "Port", s_HttpProxy_Port);
            }
        }
        public static string HttpProxy_Username
        {
            get
            {
                return s_HttpProxy_Username;
            }
            set
            {
                s_HttpProxy_Username = value;
                SetXmlAttributeValue(s_xmlHttpProxyOptions, "Username", s_HttpProxy_Username);
            }
        }
        public static string HttpProxy_Password
        {
            get
            {
                return s_HttpProxy_Password;
            }
            set
            {
                s_HttpProxy_Password = value;
                SetXmlAttributeValue(s_xmlHttpProxyOptions, "Password", s_HttpProxy_Password);
            }
        }
        public static string HttpProxy_Domain
        {
            get
            {
                return s_HttpProxy_Domain;
            }
            set
            {
                s_HttpProxy_Domain = value;
                SetXmlAttributeValue(s_xmlHttpProxyOptions, "Domain", s_HttpProxy_Domain);
            }
        }

        public static string Sock4Proxy_ServerAddr
        {
            get
            {
                return s_Sock4Proxy_ServerAddr;
            }
            set
            {
                s_Sock4Proxy_ServerAddr = value;
                SetXmlAttributeValue(s_xmlSock4ProxyOptions, "ServerAddr", s_Sock4Proxy_ServerAddr);
            }
        }
        public static string Sock4Proxy_Port
        {
            get
            {
                return s_Sock4Proxy_Port;
            }
            set
            {
                s_Sock4Proxy_Port = value;
                SetXmlAttributeValue(s_xmlSock4ProxyOptions, "Port", s_Sock4Proxy_Port);
            }
        }
        public static string Sock4Proxy_Username
        {
            get
            {
                return s_Sock4Proxy_Username;
            }
            set
            {
                s_Sock4Proxy_Username = value;
                SetXmlAttributeValue(s_xmlSock4ProxyOptions, "Username", s_Sock4Proxy_Username);
            }
        }
        public static string Sock4Proxy_Password
        {
            get
            {
                return s_Sock4Proxy_Password;
            }
            set
            {
                s_Sock4Proxy_Password = value;
                SetXmlAttributeValue(s_xmlSock4ProxyOptions, "Password", s_Sock4Proxy_Password);
            }
        }
        public static string Sock4Proxy_Domain
        {
            get
            {
                return s_Sock4Proxy_Domain;
            }
            set
            {
                s_Sock4Proxy_Domain = value;
                SetXmlAttributeValue(s_xmlSock4ProxyOptions, "Domain", s_Sock4Proxy_Domain);
            }
        }

        public static string Sock5Proxy_ServerAddr
        {
            get
            {
                return s_Sock5Proxy_ServerAddr;
            }
            set
            {
                s_Sock5Proxy_ServerAddr = value;
                SetXmlAttributeValue(s_xmlSock5ProxyOptions, "ServerAddr", s_Sock5Proxy_ServerAddr);
            }
        }
        public static string Sock5Proxy_Port
        {
            get
            {
                return s_Sock5Proxy_Port;
            }
            set
            {
                s_Sock5Proxy_Port = value;
                SetXmlAttributeValue(s_xmlSock5ProxyOptions, "Port", s_Sock5Proxy_Port);
            }
        }
        public static string Sock5Proxy_Username
        {
            get
            {
                return s_Sock5Proxy_Username;
            }
            set
            {
                s_Sock5Proxy_Username = value;
                SetXmlAttributeValue(s_xmlSock5ProxyOptions, "Username", s_Sock5Proxy_Username);
            }
        }
        public static string Sock5Proxy_Password
        {
            get
            {
                return s_Sock5Proxy_Password;
            }
            set
            {
                s_Sock5Proxy_Password = value;
                SetXmlAttributeValue(s_xmlSock5ProxyOptions, "Password", s_Sock5Proxy_Password);
            }
        }
        public static string Sock5Proxy_Domain
        {
            get
            {
                return s_Sock5Proxy_Domain;
            }
            set
            {
                s_Sock5Proxy_Domain = value;
                SetXmlAttributeValue(s_xmlSock5ProxyOptions, "Domain", s_Sock5Proxy_Domain);
            }
        }

        /// <summary>
        /// The value is stored as the AuthType integer under the "Access" attribute, the same name
        /// that ReadOptions reads.
        /// </summary>
        public static AuthType Upload_DefaultAlbumProperty
        {
            get
            {
                return s_Upload_DefaultAlbumProperty;
            }
            set
            {
                s_Upload_DefaultAlbumProperty = value;
                SetXmlAttributeValue(s_xmlUploadOptions, "Access", ((int)s_Upload_DefaultAlbumProperty).ToString());
            }
        }
        /// <summary>
        /// PRINT is dropped without notice: neither the field nor the file changes, and
        /// the getter keeps returning the earlier type.
        /// </summary>
        public static UploadPhotoType Upload_DefaultType
        {
            get
            {
                return s_Upload_DefaultType;
            }
            set
            {
                if (value != UploadPhotoType.PRINT)
                {
                    s_Upload_DefaultType = value;
                    SetXmlAttributeValue(s_xmlUploadOptions, "Type", ((int)s_Upload_DefaultType).ToString());
                }
            }
        }

        /// <summary>
        /// An empty string can be stored here, but the next ReadOptions will replace it with the My
        /// Pictures default, because empty counts as missing.
        /// </summary>
        public static string Download_DefaultPath
        {
            get
            {
                return s_Download_DefaultPath;
            }
            set
            {
                s_Download_DefaultPath = value;
                SetXmlAttributeValue(s_xmlDownloadOptions, "Path", s_Download_DefaultPath);
            }
        }
        public static string Download_DefaultPath_Sync
        {
            get
            {
                return s_Download_DefaultPath_Sync;
            }
            set
            {
                s_Download_DefaultPath_Sync = value;
                SetXmlAttributeValue(s_xmlDownloadOptions, "Path_Sync", s_Download_DefaultPath_Sync);
            }
        }

        // 设置开机启动相关      //
        public static void SetAutoRun()
        {
        }

        /// <summary>
        /// The value is stored as the integer of LocalShowTypes under the "Value" attribute of its
        /// own element.
        /// </summary>
        public static LocalShowTypes LocalShowType
        {
            get
            {
                return s_LocalShowType;
            }
            set
            {
                s_LocalShowType = value;
                SetXmlAttributeValue(s_xmlLocalShowType, "Value", ((int)s_LocalShowType).ToString());
            }
        }

        public static AlbumType DefaultSelectAlbum_AlbumType
        {
            get
            {
                return s_DefaultSelectAlbum_AlbumType;
            }
            set
            {
                s_DefaultSelectAlbum_AlbumType = value;
                SetXmlAttributeValue(s_xmlDefaultSelectAlbum, "AlbumType", ((int)s_DefaultSelectAlbum_AlbumType).ToString());
            }
        }
        /// <summary>
        /// A negative or too-large index is stored as given, with no range check. For example, -1
        /// is written as "-1" and read back as -1.
        /// </summary>
        public static int DefaultSelectAlbum_Index
        {
            get
            {
                return s_DefaultSelectAlbum_Index;
            }
            set
            {
                s_DefaultSelectAlbum_Index = value;
                SetXmlAttributeValue(s_xmlDefaultSelectAlbum, "Index", s_DefaultSelectAlbum_Index.ToString());
            }
        }
        public static string DefaultSelectAlbum_FolderGuid
        {
            get
            {
                return s_DefaultSelectAlbum_FolderGuid;
            }
            set
            {
                s_DefaultSelectAlbum_FolderGuid = value;
                SetXmlAttributeValue(s_xmlDefaultSelectAlbum, "FolderGuid", s_DefaultSelectAlbum_FolderGuid);
            }
        }

        /// <summary>
        /// All six sync reminder flags share the SynReminds element. Each one sits in its own
        /// attribute and defaults to true when missing.
        /// </summary>
        public static bool SynReminds_LocalToNet
        {
            get
            {
                return s_SynReminds_LocalToNet;
            }
            set
            {
                s_SynReminds_LocalToNet = value;
                SetXmlAttributeValue(s_xmlSynReminds, "LocalToNet", s_SynReminds_LocalToNet.ToString());
            }
        }
        public static bool SynReminds_NetToLocal
        {
            get
            {
                return s_SynReminds_NetToLocal;
            }
            set
            {
                s_SynReminds_NetToLocal = value;
                SetXmlAttributeValue(s_xmlSynReminds, "NetToLocal", s_SynReminds_NetToLocal.ToString());
            }
        }
        public static bool SynReminds_LocalToNetModify
        {
            get
            {
                return s_SynReminds_LocalToNetModify;
            }
            set
            {
                s_SynReminds_LocalToNetModify = value;
                SetXmlAttributeValue(s_xmlSynReminds, "LocalToNetModify", s_SynReminds_LocalToNetModify.ToString());
            }
        }
        public static bool SynReminds_NetToLocalModify
        {
            get
            {
                return s_SynReminds_NetToLocalModify;
            }
            set
            {
                s_SynReminds_NetToLocalModify = value;
                SetXmlAttributeValue(s_xmlSynReminds, "NetToLocalModify", s_SynReminds_NetToLocalModify.ToString());
            }
        }

        public static bool SynReminds_ChoseToNetModify
        {
            get
            {
                return s_SynReminds_ChoseToNetModify;
            }
            set
            {
                s_SynReminds_ChoseToNetModify = value;
                SetXmlAttributeValue(s_xmlSynReminds, "ChoseToNetModify", s_SynReminds_ChoseToNetModify.ToString());
            }
        }

        public static bool SynReminds_NetToChoseModify
        {
            get
            {
                return s_SynReminds_NetToChoseModify;
            }
            set
            {
                s_SynReminds_NetToChoseModify = value;
                SetXmlAttributeValue(s_xmlSynReminds, "NetToChoseModify", s_SynReminds_NetToChoseModify.ToString());
            }
        }

        /// <summary>
        /// The remind flag and the close mode sit in the same CloseWindowMode element, with the
        /// flag as "True" or "False" and the mode as an integer.
        /// </summary>
        public static bool CloseWindowMode_IsRemind
        {
            get
            {
                return s_CloseWindowMode_IsRemind;
            }
            set
            {
                s_CloseWindowMode_IsRemind = value;
                SetXmlAttributeValue(s_xmlCloseWindowMode, "IsRemind", s_CloseWindowMode_IsRemind.ToString());
            }
        }
        public static CloseWindowModes CloseWindowMode_Mode
        {
            get
            {
                return s_CloseWindowMode_Mode;
            }
            set
            {
                s_CloseWindowMode_Mode = value;
                SetXmlAttributeValue(s_xmlCloseWindowMode, "Mode", ((int)s_CloseWindowMode_Mode).ToString());
            }
        }

        public static bool TranMonitorOptions_IsAutoClose_Upload
        {
            get
            {
                return s_TranMonitorOptions_IsAutoClose_Upload;
            }
            set
            {
                s_TranMonitorOptions_IsAutoClose_Upload = value;
                SetXmlAttributeValue(s_xmlTranMonitorOptions, "IsAutoClose_Upload", s_TranMonitorOptions_IsAutoClose_Upload.ToString());
            }
        }
        public static bool TranMonitorOptions_IsAutoClose_Download
        {
            get
            {
                return s_TranMonitorOptions_IsAutoClose_Download;
            }
            set
            {
                s_TranMonitorOptions_IsAutoClose_Download = value;
                SetXmlAttributeValue(s_xmlTranMonitorOptions, "IsAutoClose_Download", s_TranMonitorOptions_IsAutoClose_Download.ToString());
            }
        }

        public static bool RemindConfig_CloseBasket
        {
            get
            {
                return s_RemindConfig_CloseBasket;
            }
            set
            {
                s_RemindConfig_CloseBasket = value;
                SetXmlAttributeValue(s_xmlRemindConfig, "CloseBasket", s_RemindConfig_CloseBasket.ToString());
            }
        }
        public static bool RemindConfig_CropSizeTip
        {
            get
            {
                return s_RemindConfig_CropSizeTip;
            }
            set
            {
                s_RemindConfig_CropSizeTip = value;
                SetXmlAttributeValue(s_xmlRemindConfig, "CropSizeTip", s_RemindConfig_CropSizeTip.ToString());
            }
        }
        public static bool RemindConfig_UploadType
        {
            get
            {
                return s_RemindConfig_UploadType;
            }
            set
            {
                s_RemindConfig_UploadType = value;
                SetXmlAttributeValue(s_xmlRemindConfig, "UploadTypeWM", s_RemindConfig_UploadType.ToString());
            }
        }

        /// <summary>
        /// This uses the same "Value1014" attribute name as InitLoadValue, but on the SkipWelcome
        /// element, so the two values are kept apart.
        /// </summary>
        public static SkipWelcome SkipWelcome
        {
            get
            {
                return s_SkipWelcome;
            }
            set
            {
                s_SkipWelcome = value;
                SetXmlAttributeValue(s_xmlSkipWelcome, "Value1014", ((int)s_SkipWelcome).ToString());
            }
        }

        public static bool FirstSelectPicture
        {
            get
            {
                return s_FirstSelectPicture;
            }
            set
            {
                s_FirstSelectPicture = value;
                SetXmlAttributeValue(s_xmlFirstAction, "FirstSelectPicture", s_FirstSelectPicture.ToString());
            }
        }
        public static bool FirstClickPrintButton
        {
            get
            {
                return s_FirstClickPrintButton;
            }
            set
            {
                s_FirstClickPrintButton = value;
                SetXmlAttributeValue(s_xmlFirstAction, "FirstClickPrintButton", s_FirstClickPrintButton.ToString());
            }
        }

        /// <summary>
        /// The element for this setting does not exist in a freshly built file. The first set
        /// creates it under the root through SetXmlAttributeValue.
        /// </summary>
        public static FileWatchModes MyFileWatchModes
        {
            get
            {
                return s_FileWatchModes;
            }
            set
            {
                s_FileWatchModes = value;
                SetXmlAttributeValue(s_xmlFileWatch, s_xmlFileWatch, ((int)s_FileWatchModes).ToString());
            }
        }

        #endregion

        #region XML Methods

        /// <summary>
        /// Returns the text of one attribute on the first element with the given tag name,
        /// searching the whole document in document order. It returns String.Empty when either the
        /// element or the attribute is missing, and ReadOptions treats that result as "use the
        /// default".
        /// </summary>
        private static string GetXmlAttributeValue(string xmlName, string attrName)
        {
            // XmlNodeList returns null for an index past its end, so an empty match list gives
            // null here instead of throwing.
            XmlNode tmpNode = s_ConfigXmlDoc.GetElementsByTagName(xmlName)[0];
            if (tmpNode == null)
                return String.Empty;

            // Attributes are matched by exact, case-sensitive name. For example, "name" would not
            // find the Theme element's "Name" attribute.
            XmlAttribute tmpAttr = tmpNode.Attributes[attrName];
            if (tmpAttr == null)
                return String.Empty;

            return tmpAttr.Value;
        }

        /// <summary>
        /// Writes one attribute into the first element with the given tag name. If no such element
        /// exists yet, it first creates one and appends it under the "Phoebe" root. This changes
        /// only the in-memory document; SaveOptions must run to write the file.
        /// </summary>
        private static void SetXmlAttributeValue(string xmlName, string attrName, string value)
        {
            // The cast assumes the first match is an element. Since the search is by tag name,
            // every match is one.
            XmlElement tmpElement = (XmlElement)(s_ConfigXmlDoc.GetElementsByTagName(xmlName)[0]);
            if (tmpElement == null)
            {
                tmpElement = s_ConfigXmlDoc.CreateElement(xmlName);
                if (tmpElement == null)
                    return;

                // New elements are always appended under the root. This needs the root to be named
                // "Phoebe", or the indexer returns null.
                s_ConfigXmlDoc["Phoebe"].AppendChild(tmpElement);
            }

            // SetAttribute either adds the attribute or replaces its existing value, so repeated
            // sets leave a single attribute holding the latest value.
            tmpElement.SetAttribute(attrName, value);
        }

        #endregion

    }
    
}
