using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// The data layer's entry: loads the catalogues at start-up, holds the data sources the
    /// views hand over, and the watcher over the imported folders.
    /// </summary>
    public partial class FileManager
    {
        private static readonly FileManager s_UniqueInstance = new FileManager();

        /// <summary>
        /// Thumbnail decode size.
        /// </summary>
        public static int s_DecoderHeight = 256;

        public SystemFilesWatch s_SystemFileWatch = new SystemFilesWatch();

        private ChoseAlbumDataSource m_ChoseAlbumDataSource = new ChoseAlbumDataSource();
        private LocalTreeViewData m_LocalTreeViewDataSource = null;

        public static FileManager UniqueInstance
        {
            get { return s_UniqueInstance; }
        }

        /// <summary>
        /// The folder list; a list put here is filled from the catalogue.
        /// </summary>
        public LocalFolderDataSource LocalParallelDataSource
        {
            get { return FManagerDatas.s_LocalDataSource; }
            set
            {
                FManagerDatas.s_LocalDataSource = value;
                if (value != null)
                {
                    value.RefreshFromCatalogue();
                }
            }
        }

        /// <summary>
        /// Root of the folder tree; a root put here is filled from the catalogue.
        /// </summary>
        public LocalTreeViewData LocalTreeViewDataSource
        {
            get { return m_LocalTreeViewDataSource; }
            set
            {
                m_LocalTreeViewDataSource = value;
                if (value != null)
                {
                    value.RefreshFromCatalogue();
                }
            }
        }

        public ImportFolderProgress ImportFolderProgressDataSource
        {
            get { return FManagerDatas.s_ImportFolderProgress; }
            set { FManagerDatas.s_ImportFolderProgress = value; }
        }

        public ChoseAlbumDataSource ChoseAlbumDataSource
        {
            get { return m_ChoseAlbumDataSource; }
        }

        /// <summary>
        /// Loads the local-folder and chose-album catalogues from the data folder, fills the data
        /// sources and starts watching the imported folders. Runs before login.
        /// </summary>
        public void InitXmlDocument()
        {
            string dataPath = PhoebeGlobalUtil.GetAppDataPath();
            FManagerDatas.m_LocalFolderXMLManage.LoadLocalFolderXML(dataPath);
            FManagerDatas.m_ChoseAlbumXMLManage.LoadChoseAlbumXML(dataPath);

            LocalFolderDataOperations.RefreshDataSources();
            m_ChoseAlbumDataSource.RefreshFromCatalogue();
            if (FManagerDatas.s_LockedAlbumDataList != null)
            {
                FManagerDatas.s_LockedAlbumDataList.RefreshFromCatalogue();
            }
            s_SystemFileWatch.RefreshWatchFolders();
            InitOtherXmlDocument();
        }

        /// <summary>
        /// Loads the catalogues kept in other files of this class.
        /// </summary>
        partial void InitOtherXmlDocument();
    }
}
