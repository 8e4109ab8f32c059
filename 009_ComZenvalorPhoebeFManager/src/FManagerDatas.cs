namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// The data shared across the program: the catalogues and the data sources XAML binds.
    /// Callers replace a source with the object XAML made for it; until then a plain one
    /// stands in, so background work has somewhere to write.
    /// </summary>
    public static partial class FManagerDatas
    {
        public static LocalFolderXMLManage m_LocalFolderXMLManage = new LocalFolderXMLManage();
        public static ChoseAlbumXMLManage m_ChoseAlbumXMLManage = new ChoseAlbumXMLManage();

        /// <summary>
        /// The photo list on the right.
        /// </summary>
        public static PhotoList s_lstPhotosShow = new PhotoList();
        public static PhotosBasketCollection s_PhotosBasketDataSource = new PhotosBasketCollection();
        public static EditBrowsePhotoDataSource s_EditBrowsePhotoDataSource = new EditBrowsePhotoDataSource();

        /// <summary>
        /// Same object as FileManager.LocalParallelDataSource.
        /// </summary>
        public static LocalFolderDataSource s_LocalDataSource = new LocalFolderDataSource();

        /// <summary>
        /// Same object as FileManager.ImportFolderProgressDataSource.
        /// </summary>
        public static ImportFolderProgress s_ImportFolderProgress = new ImportFolderProgress();

        /// <summary>
        /// Set when a catalogue's format is older than the current one.
        /// </summary>
        public static bool s_IsNeedXmlUpdate = false;

        private static LockedAlbumDataList s_LockedAlbumList = new LockedAlbumDataList();

        /// <summary>
        /// The locked albums; a list put here is filled from the catalogues.
        /// </summary>
        public static LockedAlbumDataList s_LockedAlbumDataList
        {
            get { return s_LockedAlbumList; }
            set
            {
                s_LockedAlbumList = value;
                if (value != null)
                {
                    value.RefreshFromCatalogue();
                }
            }
        }
    }
}
