/*
 * Turns each server call into a filled RequestData and turns the matching ResponseData back into a
 * result object. The methods here only fill in requests and read replies. Most API encoders go
 * through NewApiRequest, so they differ only in the action path and the name/value pairs passed to
 * it. The upload and print encoders set the host, content type, file parts or raw body themselves.
 * Every decoder reads the body through GetBody, GetText and ReadJson, then pulls values with
 * GetString, GetLong and GetList; these fall back to empty strings, 0 or empty lists, so a missing
 * key, a failed conversion or an unreadable body gives a result with empty values instead of a
 * crash. The upload encoders run a file check and an optional watermark step first, and report any
 * failure through the request's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.ServerAPI
{
    /// <summary>
    /// Builds the requests of the photo servers into a RequestData and reads their replies.
    /// API calls are form POSTs answered with JSON ({"status":999,...}); uploads are multipart POSTs;
    /// album and photo index files are JSON fetched by GET; the print service answers plain text.
    /// ServerAPI keeps no session: user and token come with each call.
    /// </summary>
    public static class ServerAPILib
    {
        /// <summary>
        /// Each action, upload target, print action or statistics path is appended to one of these
        /// four bases to form the full request host.
        /// </summary>
        public const string s_sApiUrl = "http://photo.example/papi/";
        public const string s_sUploadUrl = "http://upload.photo.example/upload/";
        public const string s_sPrintUrl = "http://photoprint.example/print/";
        public const string s_sStatUrl = "http://photo.example/";

        #region helpers

        /// <summary>
        /// Every form-POST API call is built here: the action is appended to the API base, and
        /// fields come as one flat array of name/value pairs, so ("user", u, "token", t) adds two
        /// post fields.
        /// </summary>
        private static RequestData NewApiRequest(Guid guid, Callback callback, string sAction, params string[] fields)
        {
            RequestData requestData = new RequestData(guid, callback);
            requestData.httpHead.HTTPHost = s_sApiUrl + sAction;
            requestData.httpHead.HTTPMethod = "POST";
            requestData.httpHead.HTTPContentType = "application/x-www-form-urlencoded";
            AddFields(requestData, fields);
            return requestData;
        }

        /// <summary>
        /// Reads fields two at a time, name then value. A trailing name with no value is dropped
        /// and a null value is sent as an empty string, so {"aid", "5", "user"} adds only aid=5.
        /// </summary>
        private static void AddFields(RequestData requestData, string[] fields)
        {
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                requestData.PostFields.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1] == null ? "" : fields[i + 1]));
            }
        }

        /// <summary>
        /// Builds a URL query from the same name/value pairs. The first pair opens with '?' and
        /// later ones with '&amp;', and only values are escaped, so ("user", "", "cookie", "a b")
        /// gives ?user=&amp;cookie=a%20b. No pairs give an empty string.
        /// </summary>
        private static string Query(params string[] fields)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                sb.Append(i == 0 ? "?" : "&");
                sb.Append(fields[i]).Append('=').Append(Uri.EscapeDataString(fields[i + 1] == null ? "" : fields[i + 1]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Failures reach the caller only through the request's callback. When no callback is set
        /// they are silent, and the caller sees only the encoder's false return.
        /// </summary>
        private static void ReportError(RequestData requestData, ErrorCode errorCode)
        {
            if (requestData.CallbackFunc != null)
            {
                requestData.CallbackFunc.ExecuteErrorDelegate(requestData.guid, errorCode, requestData);
            }
        }

        /// <summary>
        /// Reply bytes are taken from memory when present, otherwise from the file the response was
        /// saved to. The result is null when neither exists or when responseData itself is null.
        /// </summary>
        private static byte[] GetBody(ResponseData responseData)
        {
            if (responseData == null)
            {
                return null;
            }
            if (responseData.ResponseDataArray != null)
            {
                return responseData.ResponseDataArray;
            }
            if (responseData.ResponseDataFile != null && File.Exists(responseData.ResponseDataFile))
            {
                return File.ReadAllBytes(responseData.ResponseDataFile);
            }
            return null;
        }

        private static string GetText(ResponseData responseData)
        {
            byte[] body = GetBody(responseData);
            // Bodies are decoded as UTF-8. A null body stays null, so callers can tell no reply
            // from an empty one.
            return body == null ? null : Encoding.UTF8.GetString(body);
        }

        /// <summary>
        /// Null covers an empty body, text that fails to parse, and JSON whose top level is not an
        /// object, such as an array; every decoder treats these cases alike.
        /// </summary>
        private static Dictionary<string, object> ReadJson(ResponseData responseData)
        {
            string sText = GetText(responseData);
            if (string.IsNullOrEmpty(sText))
            {
                return null;
            }
            try
            {
                return new JavaScriptSerializer().DeserializeObject(sText) as Dictionary<string, object>;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Missing keys and JSON nulls read as an empty string, never as null. Other values are
        /// formatted with the invariant culture, so the number 2.5 becomes "2.5" on every locale.
        /// </summary>
        private static string GetString(Dictionary<string, object> json, string sKey)
        {
            object value;
            if (json == null || !json.TryGetValue(sKey, out value) || value == null)
            {
                return string.Empty;
            }
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Missing keys, JSON nulls and values Convert cannot turn into a long, such as "abc", all
        /// read as 0. As a result, 0 also stands for "absent" in every id, size, count and flag
        /// read through here.
        /// </summary>
        private static long GetLong(Dictionary<string, object> json, string sKey)
        {
            object value;
            if (json == null || !json.TryGetValue(sKey, out value) || value == null)
            {
                return 0;
            }
            try
            {
                return Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// A reply with no readable object, or with no status key, maps to ServerError. Otherwise
        /// the number is cast straight to ServerAPIStatus, so a status that is present but not
        /// numeric becomes 0.
        /// </summary>
        private static ServerAPIStatus GetStatus(Dictionary<string, object> json)
        {
            if (json == null || !json.ContainsKey("status"))
            {
                return ServerAPIStatus.ServerError;
            }
            return (ServerAPIStatus)GetLong(json, "status");
        }

        /// <summary>
        /// Keeps only the elements that are JSON objects, and never returns null. A missing key, a
        /// non-array value or stray scalars in the array are skipped, so the list can be shorter
        /// than the source array. A string value is enumerable but yields characters, and all of
        /// them are dropped.
        /// </summary>
        private static List<Dictionary<string, object>> GetList(Dictionary<string, object> json, string sKey)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            object value;
            if (json != null && json.TryGetValue(sKey, out value) && value is IEnumerable)
            {
                foreach (object item in (IEnumerable)value)
                {
                    Dictionary<string, object> dict = item as Dictionary<string, object>;
                    if (dict != null)
                    {
                        list.Add(dict);
                    }
                }
            }
            return list;
        }

        #endregion

        #region account

        /// <summary>
        /// The password comes as the caller keeps it (lower-case MD5 hex for most accounts).
        /// </summary>
        public static RequestData EncodeLogin(Guid guid, Callback callback, string username, string password)
        {
            // Sent as the plain form fields user and password. The token that DecodeLogin reads is
            // what the other account, album and photo encoders here send as their token field.
            return NewApiRequest(guid, callback, "login", "user", username, "password", password);
        }

        public static LoginResult DecodeLogin(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            LoginResult result = new LoginResult();
            result.Status = GetStatus(json);
            // An absent token reads as an empty string, so check Status, not the token, to tell
            // whether the login worked.
            result.Token = GetString(json, "token");
            return result;
        }

        public static RequestData EncodeLogout(Guid guid, Callback callback, string token)
        {
            // Logout sends only the token, with no user name.
            return NewApiRequest(guid, callback, "logout", "token", token);
        }

        public static RequestData EncodeGetSpaceUseInfo(Guid guid, Callback callback, string username, string token)
        {
            return NewApiRequest(guid, callback, "space", "user", username, "token", token);
        }

        public static GetSpaceUseInfoResult DecodeGetSapceUseInfo(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            GetSpaceUseInfoResult result = new GetSpaceUseInfoResult();
            result.Status = GetStatus(json);
            // The three space figures are read independently, so a reply missing one of them gives
            // 0 for that figure alone.
            result.TotalSpace = GetLong(json, "total");
            result.UsedSpace = GetLong(json, "used");
            result.RemainingSpace = GetLong(json, "remaining");
            // Flags are numbers in the reply: any non-zero value is true, and a missing key reads
            // as 0 and so as false.
            result.NewUser = GetLong(json, "newuser") != 0;
            result.ExceedUser = GetLong(json, "exceeduser") != 0;
            return result;
        }

        #endregion

        #region albums

        public static RequestData EncodeGetAlbumIndexUrl(Guid guid, Callback callback, string username, string token)
        {
            // The user's own index needs user and token, while a friend's index below is looked up
            // by friend name alone.
            return NewApiRequest(guid, callback, "albumindex", "user", username, "token", token);
        }

        /// <summary>
        /// A friend's album index; no token.
        /// </summary>
        public static RequestData EncodeGetOtherAlbumIndexUrl(Guid guid, Callback callback, string friendName)
        {
            return NewApiRequest(guid, callback, "otherindex", "friend", friendName);
        }

        public static GetAlbumIndexUrlResult DecodeGetAlbumIndexUrl(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            GetAlbumIndexUrlResult result = new GetAlbumIndexUrlResult();
            result.Status = GetStatus(json);
            result.AlbumIndexUrl = GetString(json, "url");
            // The seq number is cast straight to AlbumSeqType, so a missing key gives whichever
            // member has the value 0.
            result.SeqType = (AlbumSeqType)GetLong(json, "seq");
            return result;
        }

        /// <summary>
        /// Reads an album index file; the albums stay in the file's order (seqType tells whose list it is).
        /// </summary>
        public static GetAlbumsListResult DecodeGetAlbumsList(ResponseData responseData, AlbumSeqType seqType)
        {
            GetAlbumsListResult result = new GetAlbumsListResult();
            Dictionary<string, object> json = ReadJson(responseData);
            // No status key is read from an index file. Whether it parsed is reported only through
            // decodeJsStatus, and on failure AlbumInfos is left unassigned.
            if (json == null)
            {
                result.decodeJsStatus = StatusCode.JsError;
                return result;
            }
            List<Dictionary<string, object>> list = GetList(json, "albums");
            // The array is sized from the filtered list, so non-object entries in the file leave
            // no empty slots.
            result.AlbumInfos = new AlbumInfo[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                AlbumInfo info = new AlbumInfo();
                info.Id = GetLong(list[i], "id");
                info.Name = GetString(list[i], "name");
                info.Desc = GetString(list[i], "desc");
                info.Au = (int)GetLong(list[i], "au");
                info.Count = (int)GetLong(list[i], "count");
                info.Curl = GetString(list[i], "curl");
                info.Purl = GetString(list[i], "purl");
                info.T = GetLong(list[i], "t");
                info.Ut = GetLong(list[i], "ut");
                info.St = (int)GetLong(list[i], "st");
                result.AlbumInfos[i] = info;
            }
            // sort is read from the top level of the file, next to albums, and is empty when
            // absent.
            result.Sort = GetString(json, "sort");
            result.decodeJsStatus = StatusCode.Ok;
            return result;
        }

        public static RequestData EncodeGetPrivateAlbumPhotoIndex(Guid guid, Callback callback, long albumId, string username, string token)
        {
            return NewApiRequest(guid, callback, "photoindex", "aid", albumId.ToString(), "user", username, "token", token);
        }

        public static GetPrivateAlbumPhotoIndexResult DecodeGetPrivateAlbumPhotoIndex(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            GetPrivateAlbumPhotoIndexResult result = new GetPrivateAlbumPhotoIndexResult();
            result.Status = GetStatus(json);
            // The reply holds a url, stored as PhotoJs, rather than the photos themselves.
            result.PhotoJs = GetString(json, "url");
            return result;
        }

        public static GetPhotosListResult DecodeGetPhotosList(ResponseData responseData, PhotoSeqType seqType)
        {
            GetPhotosListResult result = new GetPhotosListResult();
            Dictionary<string, object> json = ReadJson(responseData);
            // Same shape as the album index: no status key, decodeJsStatus reports whether the
            // file parsed, and each object in photos goes through ReadPhoto in file order.
            if (json == null)
            {
                result.decodeJsStatus = StatusCode.JsError;
                return result;
            }
            List<Dictionary<string, object>> list = GetList(json, "photos");
            result.PhotoInfos = new PhotoInfo[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                result.PhotoInfos[i] = ReadPhoto(list[i]);
            }
            result.Sort = GetString(json, "sort");
            result.decodeJsStatus = StatusCode.Ok;
            return result;
        }

        /// <summary>
        /// Used only by DecodeGetPhotosList. Each missing key falls back to an empty string or 0.
        /// </summary>
        private static PhotoInfo ReadPhoto(Dictionary<string, object> json)
        {
            PhotoInfo info = new PhotoInfo();
            info.Id = GetLong(json, "id");
            info.Desc = GetString(json, "desc");
            info.Ourl = GetString(json, "ourl");
            info.Murl = GetString(json, "murl");
            info.Surl = GetString(json, "surl");
            info.Turl = GetString(json, "turl");
            info.Qurl = GetString(json, "qurl");
            info.Exif = GetString(json, "exif");
            info.Ow = (int)GetLong(json, "ow");
            info.Oh = (int)GetLong(json, "oh");
            info.T = GetLong(json, "t");
            return info;
        }

        public static RequestData EncodeAddAlubum(Guid guid, Callback callback, string name, string desc, AuthType authType, string password, string username, string token)
        {
            // authType goes as its integer value. password and desc are always sent, since
            // AddFields turns a null into an empty string.
            return NewApiRequest(guid, callback, "album/add", "name", name, "desc", desc, "au", ((int)authType).ToString(),
                "password", password, "user", username, "token", token);
        }

        public static AddAlbumResult DecodeAddAlbum(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            AddAlbumResult result = new AddAlbumResult();
            result.Status = GetStatus(json);
            // The new album's id. It is 0 when the reply lacks it, which is also what a failed
            // call gives.
            result.Id = GetLong(json, "id");
            return result;
        }

        public static RequestData EncodeDeleteAlubum(Guid guid, Callback callback, long albumId, string username, string token)
        {
            return NewApiRequest(guid, callback, "album/delete", "aid", albumId.ToString(), "user", username, "token", token);
        }

        public static DeleteAlbumResult DecodeDeleteAlbum(ResponseData responseData)
        {
            DeleteAlbumResult result = new DeleteAlbumResult();
            result.Status = GetStatus(ReadJson(responseData));
            return result;
        }

        /// <summary>
        /// coverId 0 and authType Unknow leave cover and access as they are.
        /// </summary>
        public static RequestData EncodeModifyAlbumProperties(Guid guid, Callback callback, EditType editType, long coverId, long albumId,
            string name, string desc, AuthType authType, string password, string username, string token)
        {
            // Every field is sent on each call whatever editType is. editType and authType go as
            // integers, and coverId and albumId are formatted with ToString.
            return NewApiRequest(guid, callback, "album/modify", "edit", ((int)editType).ToString(), "cover", coverId.ToString(),
                "aid", albumId.ToString(), "name", name, "desc", desc, "au", ((int)authType).ToString(), "password", password,
                "user", username, "token", token);
        }

        public static ModifyAlbumPropertiesResult DecodeModifyAlbumProperties(ResponseData responseData)
        {
            ModifyAlbumPropertiesResult result = new ModifyAlbumPropertiesResult();
            result.Status = GetStatus(ReadJson(responseData));
            return result;
        }

        public static RequestData EncodeUpdateAlbumCover(Guid guid, Callback callback, string username, string albumId, string photoId, string token)
        {
            // Here the album and photo ids arrive as strings and are sent unchanged, unlike the
            // long ids of the other album calls.
            return NewApiRequest(guid, callback, "album/cover", "aid", albumId, "pid", photoId, "user", username, "token", token);
        }

        public static ServerAPIStatus DecodeUpdateAlbumCover(ResponseData responseData)
        {
            // Returns the bare status, not a result object, so an unreadable reply shows up as
            // ServerError.
            return GetStatus(ReadJson(responseData));
        }

        public static RequestData EncodeModifyPhotosSeq(Guid guid, Callback callback, long albumId, PhotoSeqType seqType, List<long> photoIds, string username, string token)
        {
            // Ids are joined with a trailing separator: [5, 7] becomes "5;7;", and a null or empty
            // list becomes an empty string.
            StringBuilder sb = new StringBuilder();
            if (photoIds != null)
            {
                foreach (long id in photoIds)
                {
                    sb.Append(id).Append(';');
                }
            }
            return NewApiRequest(guid, callback, "album/photoseq", "aid", albumId.ToString(), "st", ((int)seqType).ToString(),
                "ids", sb.ToString(), "user", username, "token", token);
        }

        public static ServerAPIStatus DecodeModifyPhotosSeq(ResponseData responseData)
        {
            return GetStatus(ReadJson(responseData));
        }

        #endregion

        #region photos

        /// <summary>
        /// photoIds: ids joined by ';'.
        /// </summary>
        public static RequestData EncodeMovePhoto(Guid guid, Callback callback, long srcAlbumId, long dstAlbumId, string photoIds, string username, string token)
        {
            // photoIds is sent exactly as given, so the caller's joining, with or without a
            // trailing ';', reaches the server unchanged.
            return NewApiRequest(guid, callback, "photo/move", "src", srcAlbumId.ToString(), "dst", dstAlbumId.ToString(),
                "ids", photoIds, "user", username, "token", token);
        }

        public static MovePhotosResult DecodeMovePhoto(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            MovePhotosResult result = new MovePhotosResult();
            result.Status = GetStatus(json);
            // src and dst in the reply are read as strings, even though the request sends them as
            // numbers.
            result.SrcAlbum = GetString(json, "src");
            result.DesAlbum = GetString(json, "dst");
            return result;
        }

        public static RequestData EncodeCopyPhoto(Guid guid, Callback callback, long srcAlbumId, long dstAlbumId, string photoIds, string username, string token)
        {
            return NewApiRequest(guid, callback, "photo/copy", "src", srcAlbumId.ToString(), "dst", dstAlbumId.ToString(),
                "ids", photoIds, "user", username, "token", token);
        }

        public static CopyPhotosResult DecodeCopyPhoto(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            CopyPhotosResult result = new CopyPhotosResult();
            result.Status = GetStatus(json);
            result.DesAlbum = GetString(json, "dst");
            result.PhotoJsURL = GetString(json, "url");
            return result;
        }

        public static RequestData EncodeDeletePhoto(Guid guid, Callback callback, long albumId, string photoIds, string username, string token)
        {
            return NewApiRequest(guid, callback, "photo/delete", "aid", albumId.ToString(), "ids", photoIds, "user", username, "token", token);
        }

        public static DeletePhotosResult DecodeDeletePhoto(ResponseData responseData)
        {
            DeletePhotosResult result = new DeletePhotosResult();
            result.Status = GetStatus(ReadJson(responseData));
            return result;
        }

        #endregion

        #region upload

        /// <summary>
        /// Asks which of these file MD5s the server already keeps.
        /// </summary>
        public static RequestData EncodeCheckMd5Exsit(Guid guid, Callback callback, List<string> md5s)
        {
            RequestData requestData = new RequestData(guid, callback);
            requestData.httpHead.HTTPHost = s_sUploadUrl + "md5check";
            requestData.httpHead.HTTPContentType = "application/x-www-form-urlencoded";
            // The MD5s are joined without a trailing separator, so ["a1", "b2"] becomes "a1;b2". A
            // null list sends an empty md5s field.
            AddFields(requestData, new string[] { "md5s", md5s == null ? "" : string.Join(";", md5s.ToArray()) });
            return requestData;
        }

        /// <summary>
        /// The MD5s the server has; null when the reply can't be read (then every file is sent).
        /// </summary>
        public static List<string> DecodeMd5List(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            // Null here means "unknown", which differs from an empty list meaning none of the MD5s
            // are kept. Both an unreadable reply and a non-success status end up here.
            if (GetStatus(json) != ServerAPIStatus.SUCCESS)
            {
                return null;
            }
            List<string> md5s = new List<string>();
            // Empty pieces are dropped, so "a1;;b2;" gives [a1, b2], and an empty or absent md5s
            // value gives an empty list.
            foreach (string md5 in GetString(json, "md5s").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                md5s.Add(md5);
            }
            return md5s;
        }

        /// <summary>
        /// Fills an upload of the file given to the RequestData's constructor into album aid (photo pid
        /// is replaced when isSynchronous). A quick upload of a file the server already has (SendOf
        /// false, OfMd5 set) sends only the MD5; a watermark is drawn on a copy, which is sent.
        /// A failure is reported on the request's callback and false returned.
        /// </summary>
        public static bool EncodeUploadPhoto(RequestData requestData, string username, string token, bool isSynchronous, bool isQuick, WaterMarkParam waterMarkParam)
        {
            string sSendFile;
            // The file check and watermark step run first. sSendFile ends up either as
            // SendFilePath itself or as the watermarked copy.
            if (!PrepareUploadFile(requestData, waterMarkParam, out sSendFile))
            {
                return false;
            }
            // The file part is skipped only when all four conditions hold: SendOf is false,
            // isQuick is true, OfMd5 is non-empty and no copy was made. For example, SendOf false,
            // isQuick true, OfMd5 "m" and no watermark give false, so md5 carries "m" and nothing
            // is attached. Adding a watermark makes sSendFile differ, so the file goes and md5 is
            // empty.
            bool bSendFile = requestData.SendOf || !isQuick || string.IsNullOrEmpty(requestData.OfMd5) || sSendFile != requestData.SendFilePath;
            // Clearing first lets the same RequestData be encoded again without doubling its
            // fields or files.
            requestData.PostFields.Clear();
            requestData.PostFiles.Clear();
            // name comes from SendFilePath, so a watermarked copy is still uploaded under the
            // original file name.
            AddFields(requestData, new string[] { "user", username, "token", token, "aid", requestData.aid.ToString(),
                "pid", requestData.pid.ToString(), "sync", isSynchronous ? "1" : "0", "md5", bSendFile ? "" : requestData.OfMd5,
                "w", requestData.Width.ToString(), "h", requestData.Height.ToString(), "name", Path.GetFileName(requestData.SendFilePath) });
            if (bSendFile)
            {
                // The file part is named "of"; the server's answer comes back through
                // DecodeUploadPhoto.
                requestData.PostFiles.Add(new KeyValuePair<string, string>("of", sSendFile));
            }
            requestData.httpHead.HTTPHost = s_sUploadUrl + "photo";
            requestData.httpHead.HTTPContentType = "multipart/form-data";
            // A false return earlier leaves the request's fields, files and host exactly as they
            // were.
            requestData.TransportType = TransType.UploadFile;
            return true;
        }

        /// <summary>
        /// Shared by both upload encoders. A missing path or file reports NotFound. No watermark,
        /// or one with an empty WordOrPicPath, keeps the original path.
        /// </summary>
        private static bool PrepareUploadFile(RequestData requestData, WaterMarkParam waterMarkParam, out string sSendFile)
        {
            sSendFile = requestData.SendFilePath;
            if (string.IsNullOrEmpty(sSendFile) || !File.Exists(sSendFile))
            {
                ReportError(requestData, ErrorCode.NotFound);
                return false;
            }
            if (waterMarkParam == null || string.IsNullOrEmpty(waterMarkParam.WordOrPicPath))
            {
                return true;
            }
            EncodeSize[] sizes = new EncodeSize[1];
            int nImages, nThreads, nHeight, nWidth;
            ErrorCode errorCode;
            string sErrParam = string.Empty;
            // One output slot is requested and the output goes under a PhoebeUpload folder in the
            // temp directory; outFiles[0] is then the file to send.
            string[] outFiles = ToThumbnailImage.EncodeThumbnailImages(requestData.guid, sSendFile, Path.Combine(Path.GetTempPath(), "PhoebeUpload"),
                sizes, out nImages, out nThreads, out nHeight, out nWidth, out errorCode, false, waterMarkParam, false, ref sErrParam);
            if (errorCode != ErrorCode.RET_OK)
            {
                // The thumbnail encoder's own error code is passed to the callback unchanged.
                ReportError(requestData, errorCode);
                return false;
            }
            sSendFile = outFiles[0];
            return true;
        }

        public static UploadPhotosResult DecodeUploadPhoto(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            UploadPhotosResult result = new UploadPhotosResult();
            result.Status = GetStatus(json);
            result.Id = GetLong(json, "id");
            result.Ourl = GetString(json, "ourl");
            result.Murl = GetString(json, "murl");
            result.Surl = GetString(json, "surl");
            result.Turl = GetString(json, "turl");
            // The square url arrives as qurl, the same key that ReadPhoto stores as Qurl.
            result.SquareUrl = GetString(json, "qurl");
            result.Ow = (int)GetLong(json, "ow");
            result.Oh = (int)GetLong(json, "oh");
            return result;
        }

        /// <summary>
        /// An upload for printing without an account; the file always goes.
        /// </summary>
        public static bool EncodeAnonymousUpload(RequestData requestData)
        {
            string sSendFile;
            // The watermark settings stored on the request itself are used here, not a separate
            // parameter.
            if (!PrepareUploadFile(requestData, requestData.waterMarkParam, out sSendFile))
            {
                return false;
            }
            requestData.PostFields.Clear();
            requestData.PostFiles.Clear();
            // Only the pixel size goes as fields: there is no user, token, album or md5.
            AddFields(requestData, new string[] { "w", requestData.Width.ToString(), "h", requestData.Height.ToString() });
            requestData.PostFiles.Add(new KeyValuePair<string, string>("of", sSendFile));
            // The anonymous action on the upload host, as a multipart POST marked as a file
            // upload, the same as EncodeUploadPhoto.
            requestData.httpHead.HTTPHost = s_sUploadUrl + "anonymous";
            requestData.httpHead.HTTPContentType = "multipart/form-data";
            requestData.TransportType = TransType.UploadFile;
            return true;
        }

        public static AnonymousUploadPhotosResult DecodeAnonymousUploadPhoto(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            AnonymousUploadPhotosResult result = new AnonymousUploadPhotosResult();
            result.Status = GetStatus(json);
            result.Ourl = GetString(json, "ourl");
            result.Murl = GetString(json, "murl");
            result.Turl = GetString(json, "turl");
            return result;
        }

        /// <summary>
        /// The blog "footprint" of an upload: up to six photos of one album. The reply is not read.
        /// </summary>
        public static RequestData EncodeDisplayUploadInfoOnBlog(Guid guid, Callback callback, string username, string password, string token,
            long albumId, string albumName, AuthType authType, List<string> smallUrls, List<string> squareUrls,
            List<System.Drawing.Size> originalSizes, List<long> photoIds)
        {
            // photoIds drives the loop, and a size is added only where originalSizes has an entry
            // at the same index. So ids [1, 2] with sizes [800x600] give ids "1;2;" and sizes
            // "800x600;", and any extra sizes are ignored.
            StringBuilder sbSizes = new StringBuilder();
            StringBuilder sbIds = new StringBuilder();
            for (int i = 0; photoIds != null && i < photoIds.Count; i++)
            {
                sbIds.Append(photoIds[i]).Append(';');
                if (originalSizes != null && i < originalSizes.Count)
                {
                    sbSizes.Append(originalSizes[i].Width).Append('x').Append(originalSizes[i].Height).Append(';');
                }
            }
            // The small and square urls are joined without a trailing ';', while ids and sizes end
            // with one. Null lists send empty fields.
            return NewApiRequest(guid, callback, "blog/footprint", "user", username, "password", password, "token", token,
                "aid", albumId.ToString(), "name", albumName, "au", ((int)authType).ToString(),
                "small", smallUrls == null ? "" : string.Join(";", smallUrls.ToArray()),
                "square", squareUrls == null ? "" : string.Join(";", squareUrls.ToArray()),
                "sizes", sbSizes.ToString(), "ids", sbIds.ToString());
        }

        /// <summary>
        /// A statistics event: extendUrl is "phoebestat/&lt;mac&gt;/&lt;event&gt;/&lt;param&gt;".
        /// </summary>
        public static RequestData EncodePostUserMessage(Guid guid, string extendUrl, Callback callback)
        {
            RequestData requestData = new RequestData(guid, callback);
            // extendUrl is appended unescaped to the statistics base. No body or content type is
            // set.
            requestData.httpHead.HTTPHost = s_sStatUrl + extendUrl;
            requestData.httpHead.HTTPMethod = "GET";
            return requestData;
        }

        #endregion

        #region PaiPai

        /// <summary>
        /// ErrorCode of a PaiPai reply: RET_OK for status 999.
        /// </summary>
        private static ErrorCode GetErrorCode(Dictionary<string, object> json)
        {
            // A missing readable object gives PROT_CODE_GET_JSON_NOJSON. Any status other than
            // SUCCESS gives Err_DataProcessError, including a missing status, which reads as
            // ServerError.
            if (json == null)
            {
                return ErrorCode.PROT_CODE_GET_JSON_NOJSON;
            }
            return GetStatus(json) == ServerAPIStatus.SUCCESS ? ErrorCode.RET_OK : ErrorCode.Err_DataProcessError;
        }

        /// <summary>
        /// One page (pageNumber from 1) of the public picture groups of the given subjects; no account needed.
        /// </summary>
        public static RequestData EncodeGetPPAppmtTypePicGroupIndex(Guid guid, Callback callback, List<PicType> picTypeList, int pageNumber, int numberPerPage)
        {
            // Subject types are sent as integers, each followed by ';', so types 1 and 4 become
            // "1;4;". A null list sends an empty types field.
            StringBuilder sb = new StringBuilder();
            if (picTypeList != null)
            {
                foreach (PicType picType in picTypeList)
                {
                    sb.Append((int)picType).Append(';');
                }
            }
            return NewApiRequest(guid, callback, "pp/groupindex", "types", sb.ToString(), "page", pageNumber.ToString(),
                "per", numberPerPage.ToString());
        }

        public static GetPPAppmtTypePicGroupIndexResult DecodeGetPPAppmtTypePicGroupIndex(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            GetPPAppmtTypePicGroupIndexResult result = new GetPPAppmtTypePicGroupIndexResult();
            // Groups are still read when the status is not RET_OK, so PictureItems can hold
            // entries from a reply whose status reports failure.
            result.Status = GetErrorCode(json);
            foreach (Dictionary<string, object> group in GetList(json, "groups"))
            {
                PicGroupItem item = new PicGroupItem();
                item.PictureGroupId = GetLong(group, "id");
                item.Title = GetString(group, "title");
                item.CreatTime = GetLong(group, "t");
                // Each flag is true when non-zero. Missing keys give false, and missing counts and
                // ids give 0.
                item.Liked = GetLong(group, "liked") != 0;
                item.Recommended = GetLong(group, "recommended") != 0;
                item.CommentCount = (int)GetLong(group, "comments");
                item.PictrueGroupSize = (int)GetLong(group, "size");
                item.Location2 = GetString(group, "loc2");
                item.Location3 = GetString(group, "loc3");
                item.Selected = GetLong(group, "selected") != 0;
                item.Pic75Url = GetString(group, "pic75");
                item.Pic240Url = GetString(group, "pic240");
                item.Pic480Url = GetString(group, "pic480");
                item.FolderName = GetString(group, "folder");
                item.FolderLink = GetString(group, "folderlink");
                item.NickName = GetString(group, "nick");
                item.UserName = GetString(group, "user");
                item.UserNameWithSuffix = GetString(group, "usersuffix");
                item.UserID = GetLong(group, "uid");
                item.CameraBrand = GetString(group, "brand");
                item.CameraModel = GetString(group, "model");
                result.PictureItems.Add(item);
            }
            return result;
        }

        public static RequestData EncodeGetPPAppmtTypePicIndex(Guid guid, Callback callback, long photoGroupID)
        {
            // A single group id is sent, and the pictures of that group come back under pics.
            return NewApiRequest(guid, callback, "pp/picindex", "gid", photoGroupID.ToString());
        }

        public static GetPPAppmtTypePicIndexResult DecodeGetPPAppmtTypePicIndex(ResponseData responseData)
        {
            Dictionary<string, object> json = ReadJson(responseData);
            GetPPAppmtTypePicIndexResult result = new GetPPAppmtTypePicIndexResult();
            // Read the same way as the group index: status first, then every object in pics
            // appended in reply order.
            result.Status = GetErrorCode(json);
            foreach (Dictionary<string, object> pic in GetList(json, "pics"))
            {
                PicItem item = new PicItem();
                item.PictureGroupItemId = GetLong(pic, "id");
                item.PictureGroupId = GetLong(pic, "gid");
                item.Pic75Url = GetString(pic, "pic75");
                item.Pic240Url = GetString(pic, "pic240");
                item.Pic480Url = GetString(pic, "pic480");
                item.CameraBrand = GetString(pic, "brand");
                item.CameraModel = GetString(pic, "model");
                result.PictureItems.Add(item);
            }
            return result;
        }

        #endregion

        #region print service

        /// <summary>
        /// The host is the print base, then the action, then the query, so GET calls carry all
        /// their parameters in the URL. The POSTs also put user and cookie there while the body
        /// holds the file or XML. PostFields are not touched.
        /// </summary>
        private static void SetPrintRequest(RequestData requestData, string sAction, string sMethod, string sQuery)
        {
            requestData.httpHead.HTTPHost = s_sPrintUrl + sAction + sQuery;
            requestData.httpHead.HTTPMethod = sMethod;
        }

        public static bool EncodeGetAnonymousUser(RequestData requestData)
        {
            // No parameters are sent. The plain-text reply is read by DecodeGetAnonymousUser.
            SetPrintRequest(requestData, "anonuser", "GET", "");
            return true;
        }

        /// <summary>
        /// The anonymous identity ("cookies") the print service handed out; empty on failure.
        /// </summary>
        public static string DecodeGetAnonymousUser(ResponseData responseData)
        {
            string sText = GetText(responseData);
            // Whitespace such as a trailing newline is trimmed. A missing body gives an empty
            // string, not null.
            return sText == null ? string.Empty : sText.Trim();
        }

        private static bool EncodePreview(RequestData requestData, string username, string cookie)
        {
            // A missing file returns false without calling the callback, unlike the upload
            // encoders above.
            if (string.IsNullOrEmpty(requestData.SendFilePath) || !File.Exists(requestData.SendFilePath))
            {
                return false;
            }
            SetPrintRequest(requestData, "preview", "POST", Query("user", username, "cookie", cookie));
            requestData.httpHead.HTTPContentType = "multipart/form-data";
            requestData.PostFiles.Clear();
            // The single file part is named "file" here, not "of" as on the upload host.
            requestData.PostFiles.Add(new KeyValuePair<string, string>("file", requestData.SendFilePath));
            return true;
        }

        public static bool EncodeAnonymouseUploadSinglePhoto(RequestData requestData, string anonToken)
        {
            // Anonymous calls send an empty user, so the query reads ?user=&cookie= followed by
            // the escaped token.
            return EncodePreview(requestData, "", anonToken);
        }

        public static bool EncodeUploadSinglePhoto(RequestData requestData, string username, string tokenCookie)
        {
            return EncodePreview(requestData, username, tokenCookie);
        }

        /// <summary>
        /// The preview's URL; empty on failure.
        /// </summary>
        public static string DecodeUploadSinglePhoto(ResponseData responseData)
        {
            // Same text handling as DecodeGetAnonymousUser: trimmed, or empty when there is no
            // body.
            string sText = GetText(responseData);
            return sText == null ? string.Empty : sText.Trim();
        }

        private static bool EncodeProject(RequestData requestData, string username, string cookie, string projectXml)
        {
            // A null or empty project returns false before the request is changed.
            if (string.IsNullOrEmpty(projectXml))
            {
                return false;
            }
            SetPrintRequest(requestData, "project", "POST", Query("user", username, "cookie", cookie));
            requestData.httpHead.HTTPContentType = "text/xml; charset=utf-8";
            // The XML becomes the raw UTF-8 body in PostDataArray, not form fields, to match the
            // text/xml content type.
            requestData.PostDataArray = Encoding.UTF8.GetBytes(projectXml);
            return true;
        }

        public static bool EncodeAnonymouesSendPrintPhotoInfo(RequestData requestData, string anonToken, string projectXml)
        {
            return EncodeProject(requestData, "", anonToken, projectXml);
        }

        public static bool EncodeSendPrintPhotoInfo(RequestData requestData, string username, string tokenCookie, string projectXml)
        {
            return EncodeProject(requestData, username, tokenCookie, projectXml);
        }

        public static bool EncodeAnonymouesCheckProducts(RequestData requestData, string cookies, string pphoto)
        {
            // pphoto is escaped like the other values, and cookies goes out under the name cookie
            // with an empty user.
            SetPrintRequest(requestData, "checkproducts", "GET", Query("user", "", "cookie", cookies, "pphoto", pphoto));
            return true;
        }

        public static bool EncodeCheckProducts(RequestData requestData, string username, string tokenCookie, string pphoto)
        {
            // Same layout as the anonymous check, with the user name filled in.
            SetPrintRequest(requestData, "checkproducts", "GET", Query("user", username, "cookie", tokenCookie, "pphoto", pphoto));
            return true;
        }

        public static bool EncodeAnonymouesGetOrderStatus(RequestData requestData, string cookies, string pphoto)
        {
            // Same query layout as the product check; only the action differs.
            SetPrintRequest(requestData, "orderstatus", "GET", Query("user", "", "cookie", cookies, "pphoto", pphoto));
            return true;
        }

        public static bool EncodeGetOrderStatus(RequestData requestData, string username, string tokenCookie, string pphoto)
        {
            SetPrintRequest(requestData, "orderstatus", "GET", Query("user", username, "cookie", tokenCookie, "pphoto", pphoto));
            return true;
        }

        #endregion

        /// <summary>
        /// Where value goes in a list already sorted ascending (or descending).
        /// </summary>
        public static int InsertId(List<string> values, string value, bool ascending)
        {
            // A linear scan for the first element that value should come before. With ascending
            // true, "b" in ["a", "c"] stops at index 1. An equal element does not stop the scan,
            // so "a" also gets 1, placing it after the existing "a". Comparison uses the current
            // culture.
            int i = 0;
            for (; i < values.Count; i++)
            {
                int nCompare = string.Compare(value, values[i], StringComparison.CurrentCulture);
                if ((ascending && nCompare < 0) || (!ascending && nCompare > 0))
                {
                    break;
                }
            }
            // For an empty list, or a value that belongs after every element, the loop runs out
            // and values.Count is returned.
            return i;
        }
    }
}
