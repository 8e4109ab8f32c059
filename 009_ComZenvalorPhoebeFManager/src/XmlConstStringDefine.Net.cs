/*
 * Names the attributes read and written on net-album, net-photo and friend-album photo elements. A
 * net photo has three URL attributes and three cache attributes, one of each per size, plus the
 * width and height of the original. synLocalGuid and synChoseGuid hold the guid of the bound local
 * folder or chose album, and SynCommonUtil blanks them to undo a binding.
 */
namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Attribute names of the net-album (NetAlbum.xml) and friend-album catalogues.
    /// </summary>
    public static partial class XmlConstStringDefine
    {
        /// <summary>
        /// Album and photo elements both use "id"; the two constants are kept apart by element.
        /// </summary>
        public const string sNet_AlbumElement_AlbumIDAttribute = "id";
        public const string sNet_AlbumElement_NameAttribute = "name";
        public const string sNet_AlbumElement_DescAttribute = "desc";
        public const string sNet_AlbumElement_SynLocalGuidAttribute = "synLocalGuid";
        public const string sNet_AlbumElement_SynChoseGuidAttribute = "synChoseGuid";
        public const string sNet_AlbumElement_ColverImageLocalPathAttribute = "coverLocalPath";

        public const string sNet_PhotoElement_PhotoIDAttribute = "id";
        public const string sNet_PhotoElement_DescAttribute = "desc";
        public const string sNet_PhotoElement_OFURLAttribute = "ofurl";
        public const string sNet_PhotoElement_MFURLAttribute = "mfurl";
        public const string sNet_PhotoElement_SFURLAttribute = "sfurl";
        public const string sNet_PhotoElement_OFCACHEAttribute = "ofcache";
        public const string sNet_PhotoElement_MFCACHEAttribute = "mfcache";
        public const string sNet_PhotoElement_SFCACHEAttribute = "sfcache";
        public const string sNet_PhotoElement_OPWidthAttribute = "opwidth";
        public const string sNet_PhotoElement_OPHeightAttribute = "opheight";

        public const string sFriAlbum_PhotoElement_DescAttribute = "desc";
        public const string sFriAlbum_PhotoElement_MFCACHEAttribute = "mfcache";
        public const string sFriAlbum_PhotoElement_SFCACHEAttribute = "sfcache";
    }
}
