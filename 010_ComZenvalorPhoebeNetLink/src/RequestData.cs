using System;
using System.Collections.Generic;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.NetLink
{
    /// <summary>
    /// The caller's own object that travels from a request to its response.
    /// </summary>
    public class BaseDataRequestToResponse
    {
        public Guid m_Guid;

        public BaseDataRequestToResponse()
        {
        }

        public BaseDataRequestToResponse(Guid guid)
        {
            m_Guid = guid;
        }
    }

    /// <summary>
    /// HTTPHost is the whole URL, with or without "http://".
    /// </summary>
    public class HttpHead
    {
        public string HTTPHost;
        public string HTTPMethod;
        public string HTTPContentType;
        public string ContentEncoding;
    }

    /// <summary>
    /// One request: where it goes, what it sends, where the reply goes and who hears of it.
    /// The encoders fill the body (PostFields, PostFiles or PostDataArray); the transport builds
    /// it anew on every try.
    /// </summary>
    public class RequestData
    {
        public Guid guid;
        public Callback CallbackFunc;
        public BaseDataRequestToResponse DataRequestToResponse;
        public HttpHead httpHead = new HttpHead();
        public bool ResponseUsingFile = false;
        public string ResponseFile;
        public TransType TransportType = TransType.CommonGet;
        public bool TryAgain = false;

        // The local file given to the constructor (an upload's source).
        public string SendFilePath;

        // Upload extras the upload encoders read.
        public bool SendOf = false;
        public string OfMd5;
        public long aid;
        public long pid;
        public int Width;
        public int Height;
        public string username;
        public string token;
        public WaterMarkParam waterMarkParam;

        // The body: form fields, file parts (field name, local path) or raw bytes.
        public List<KeyValuePair<string, string>> PostFields = new List<KeyValuePair<string, string>>();
        public List<KeyValuePair<string, string>> PostFiles = new List<KeyValuePair<string, string>>();
        public byte[] PostDataArray;

        public RequestData(Guid guid)
        {
            this.guid = guid;
        }

        public RequestData(Guid guid, Callback callback)
        {
            this.guid = guid;
            CallbackFunc = callback;
        }

        public RequestData(Guid guid, string sendFilePath, Callback callback)
        {
            this.guid = guid;
            SendFilePath = sendFilePath;
            CallbackFunc = callback;
        }
    }

    /// <summary>
    /// A reply: the body in ResponseDataArray, or in ResponseDataFile when the request asked for a file.
    /// The body is handed on as it came (a gzip body stays gzip; httpHead.ContentEncoding tells).
    /// </summary>
    public class ResponseData
    {
        public BaseDataRequestToResponse DataRequestToResponse;
        public byte[] ResponseDataArray;
        public string ResponseDataFile;
        public HttpHead httpHead = new HttpHead();
    }

    public enum TransType
    {
        CommonGet = 0,
        Upload = 1,
        Download = 2,
        TRANS_MULTIPLE_THUMBNAIL_DOWNLOAD = 3,
        UploadFile,
        InitMultiUpload,
        DoMultiUpload,
        CompleteMultiUpload,
        InitMultiUploadBase64,
        DoMultiUploadBase64,
        CompleteMultiUploadBase64,
        DownloadThumbnailByFileName,
        DownloadThumbnailByObjectName,
        TRANS_HEAD_DOWNLOAD,
        TRANS_HEAD_DOWNLOAD_TRY_AGAIN,
        TRANS_PHOTO_DOWNLOAD,
        TRANS_THUMBNAIL_DOWNLOAD,
        TRANS_GET_CONTACT,
        TRANS_DESTTYPE_DOWNLOAD,
        TRANS_QUICK_COMMON_UPLOAD_ENCODE,
        TRANS_PRINT_COMMON_UPLOAD_ENCODE,
        TRANS_QUICK_PRINT_UPLOAD_ENCODE,
        TRANS_QUICK_SYNCH_UPLOAD_ENCODE,
        TRANS_PRINT_SYNCH_UPLOAD_ENCODE,
        TRans_ANONYMUES_UPLOAD_ENCODE,
        UPLOAD_BAT_MD5_SEND,
        OutofCyclePool,
        BottomPicAPI,
        AlbumCoverAPI,
        FriendRightPhoto,
        RightNotExist,
        FriendAlbumCoverImage,
        PaiPaiDownLoadToFold,
        PaiPaiReloadBigPhoto,
        PaiPaiLoadCoverImage,
        DownloadData,
        PostFormData,
        PostDataAndRecv,
        CheckProducts,
        GetOrderState
    }
}
