/*
 * Names the attributes of local-folder, local-file, chose-album and chose-file elements, and also
 * the version and password attributes. Folder and chose-album elements both carry AlbumID and
 * SynState, and SynCommonUtil blanks AlbumID on the bound side when a binding is undone. The two
 * file elements mirror each other with FullPath, PhotoID and SynState.
 */
namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Attribute names of the catalogue documents. The local side holds the local-folder and
    /// chose-album names; every "Desc" attribute has the same name, because callers pass the
    /// net-album one to the chose-album operations.
    /// </summary>
    public static partial class XmlConstStringDefine
    {
        public const string sLocal_FolderElement_GuidAttribute = "Guid";
        public const string sLocal_FolderElement_FullPathAttribute = "FullPath";
        public const string sLocal_FolderElement_DescAttribute = "Desc";
        public const string sLocal_FolderElement_AlbumIDAttribute = "AlbumID";
        public const string sLocal_FolderElement_SynStateAttribute = "SynState";
        /// <summary>
        /// Read through GetIsSurveilByGuid to decide which roots SystemFilesWatch watches and which
        /// folders it catalogues new files into.
        /// </summary>
        public const string sLocal_FolderElement_IsSurveilAttribute = "IsSurveil";
        public const string sLocal_FolderElement_IslockedAttribute = "IsLocked";

        public const string sLocal_FileElement_FullPathAttribute = "FullPath";
        public const string sLocal_FileElement_PhotoIDAttribute = "PhotoID";
        public const string sLocal_FileElement_SynStateAttribute = "SynState";

        public const string sChose_AlbumElement_GuidAttribute = "Guid";
        public const string sChose_AlbumElement_AlbumIDAttribute = "AlbumID";
        public const string sChose_AlbumElement_NameAttribute = "Name";
        public const string sChose_AlbumElement_DescAttribute = "Desc";
        public const string sChose_AlbumElement_SynStateAttribute = "SynState";
        public const string sChose_AlbumElement_IslockedAttribute = "IsLocked";

        public const string sChose_FileElement_FullPathAttribute = "FullPath";
        public const string sChose_FileElement_PhotoIDAttribute = "PhotoID";
        public const string sChose_FileElement_SynStateAttribute = "SynState";

        public const string sVersionAttribute = "version";
        public const string sAlbumPasswordAttribute = "AlbumPassword";
    }
}
