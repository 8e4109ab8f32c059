/*
 * Event arguments that describe where a print upload goes. The album name and a PrintUploadDest
 * are set at construction. The album id, upload photo type, and the description, permission value
 * and password for a new album are settable afterwards. Every member is a plain get/set pair with
 * no checks.
 */
using System;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class PrintUploadArgs : EventArgs
    {
        /// <summary>
        /// Only the name and destination are set here. AlbumID and NewAlbumAuth stay 0, and the
        /// description and password stay null until assigned.
        /// </summary>
        public PrintUploadArgs(string AlbumName, PrintUploadDest Dest)
        {
            m_sAlbumName = AlbumName;
            m_printUploadDest = Dest;
        }
        /// <summary>
        /// 相册名
        /// </summary>
        private string m_sAlbumName;
        /// <summary>
        /// 相册名
        /// </summary>
        public string AlbumName
        {
            get { return m_sAlbumName; }
            set { m_sAlbumName = value; }
        }
        private PrintUploadDest m_printUploadDest;


        /// <summary>
        /// Auto-property that holds the enum's zero value until it is set.
        /// </summary>
        public UploadPhotoType UploadOriPhoto { get; set; }
        private long m_lAlbumId;
        /// <summary>
        /// 新相册简介
        /// </summary>
        private string m_sNewAlbumDesc;
        /// <summary>
        /// 新相册权限
        /// </summary>
        private int m_iNewAlbumAuth;
        /// <summary>
        /// 新相册密码
        /// </summary>
        private string m_sPassword;
        /// <summary>
        /// 新相册简介
        /// </summary>
        public string NewAlbumDesc
        {
            get { return m_sNewAlbumDesc; }
            set { m_sNewAlbumDesc = value; }
        }
        /// <summary>
        /// 新相册权限
        /// </summary>
        public int NewAlbumAuth
        {
            get { return m_iNewAlbumAuth; }
            set { m_iNewAlbumAuth = value; }
        }
        /// <summary>
        /// 新相册密码
        /// </summary>
        public string Password
        {
            get { return m_sPassword; }
            set { m_sPassword = value; }
        }
        /// <summary>
        /// 相册id
        /// </summary>
        public long AlbumID
        {
            get { return m_lAlbumId; }
            set { m_lAlbumId = value; }
        }
        public PrintUploadDest printUploadDest
        {
            get { return m_printUploadDest; }
            set { m_printUploadDest = value; }
        }
    }
}
