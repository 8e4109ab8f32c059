namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// Tags each request with the action that issued it, so the completion handler knows which
    /// screen and flow to update. Members have no explicit values, so inserting one shifts every
    /// later value; add new members just before None. None marks the absence of an action.
    /// </summary>
    public enum OperationType
    {
        NetAlbumCoverImage, // 改变网络封面=
        SFIMage,            // sf image
        OFImage,            // of image
        ShowRightNotExist,  // 右边原图预览 - 原图预览(服务器端获取)=
        /// <summary>
        /// The members from here on are actions started from the right-hand album panel.
        /// </summary>
        NetAlbumSynToLocal, // 右边 NetAlbum=
        RightDownLoadToLocalFolder, // 右键下载到本地文件夹=
        RightDeletePhotoFromAlbum,  // 删除图片=
        RightCopyToAlbum,           // 复制到相册=
        RightMoveToAlbum,           // 移动到相册=
        RightDownLoadBigPhoto,      // 右键右边图片预览 下载高清图=
        RightDragFromOutAddFile,    // 右边相册右边 从外拉进上传=
        /// <summary>
        /// These are manual uploads from the left-hand panel.
        /// </summary>
        LocalFileUpdateByNewAlbum,  // 左边手动上传 新建相册=
        LocalFileUpdateBySelectAlbum,// 左边手动上传 选择相册=
        SynNotBindLocalByNewAlbum,   // 云相册与文件夹绑定= 
        /// <summary>
        /// These three relate to two-way folder binding, where one online album can be bound to
        /// several folders.
        /// </summary>
        ModifyLocalFileSynToNetAlbum,// 右键双向绑定     一个网络相册绑定多个文件夹= 改变的不完全就进行了=
        AddLocalFileSynToNetAlbum,   // 一个网络相册绑定多个文件夹= 改变的不完全就进行了=
        LocalFileSynToNetAlbumDeletePhoto, // 双向绑定 删除图片=
        LocalFileSynToNetAlbumByNewAlbum,   // 双向绑定的文件夹上传方式 文件夹右键新建相册=
        PrintPhoto,     // 洗照片
        CropPhotoToDownload,    // 剪裁
        BasketUploadPhoto,      // 上传到我的相册   必须啊
        /// <summary>
        /// These are actions from viewing a friend's albums.
        /// </summary>
        FriendAlbumCoverImage,  // = 好友更改网络相册的封面图片
        FriendRightSFImage,     // 好友预览右键下载小图
        FriendRightMFImage,     // 好友预览右键下载中图
        FriendBigMFImage,       // 好友预览大图
        PaiPaiAlbumCoverImage,  // 派派返回的图片
        DeleteNetAlbumPhotoFromShowBigPhoto, // 在看原图时删除
        DownLoadMFToSetWallPaper,            // 下载桌面图来设置壁纸
        /// <summary>
        /// Syncing a curated album with a net album (the tag carries the curated album's guid).
        /// </summary>
        SAVEDIRECTORY2CHOSE,                    // 网络相册下载到选集
        Download_Syn_ToChoseAlbum,              // 网络相册同步到选集
        DELETEPHOTOFORSYNCHRONIZATIONCHOSE,     // 选集同步 删除网络照片
        MODIFYPHOTOFORSYNCHRONIZATIONFROMCHOSE, // 选集同步 修改的照片
        NEWPHOTOFORSYNCHRONIZATIONFROMCHOSE,    // 选集同步 新增的照片
        None
    }
}
