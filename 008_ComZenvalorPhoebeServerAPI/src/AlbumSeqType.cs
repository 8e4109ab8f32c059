using Com.Zenvalor.Phoebe;

namespace Com.Zenvalor.Phoebe.ServerAPI
{
	/// <summary>
	/// 相册排序方式0：按时间升序1：按时间降序2：按序号升序3：按序号降序4：按相册名升序5：按相册名降序6：按最新上传时间升序7：按最新上传时间降序 8：用户自定义
	/// </summary>
	public enum AlbumSeqType		
	{
		/// <summary>
		/// 按时间升序
		/// </summary>
		TimeAsc = 0,

		/// <summary>
		/// 按时间降序
		/// </summary>
		TimeDesc = 1,
		
		/// <summary>
		/// 按序号升序
		/// </summary>
		NumberAsc = 2,

		/// <summary>
		/// 按序号降序
		/// </summary>
		NumberDesc = 3,

		/// <summary>
		/// 按照相册名升序
		/// </summary>
		NameAsc = 4,

		/// <summary>
		/// 按照相册名降序
		/// </summary>
		NameDesc = 5,

		/// <summary>
		/// 按照最新上传图片升序
		/// </summary>
		LastestUploadTimeAsc = 6,

		/// <summary>
		/// 按照最新上传图片降序
		/// </summary>
		LastestUploadTimeDesc = 7,

		/// <summary>
		/// 使用用户定义的图片顺序
		/// </summary>
		UserDefined = 8,

		/// <summary>
		/// 按照片拍摄时间升序、降序
		/// </summary>
		OriginalTakenTime = 9,
		OriginalTakenTimeReverse = 10,

		/// <summary>
		/// 好友的相册：保持服务器给出的顺序
		/// </summary>
		FriendAlbum = 100,
	}

}
