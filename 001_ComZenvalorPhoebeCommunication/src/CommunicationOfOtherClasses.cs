/*
 * Fills URL templates for web albums, blog albums and single photos, and opens each result in the
 * default browser on its own thread. It also reads a JPEG's pixel size, runs one background sync
 * thread and pulls the user's mail name from a stored cookie. CommunicationGlobalUtil holds the
 * templates and a name test; CommunicationUtil formats them with string.Format and passes each URL
 * to OpenURLinNewThread. The blog methods that take an album or photo id read the login suffix and
 * password from AccountInfo, not from their token argument. BeginSynMaintain and StopSynMaintain
 * share s_PhotoViewSynThread, and a new thread starts only after the old one has ended.
 */
using System;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using System.Threading;
using Com.Zenvalor.Phoebe.ServerAPI;
namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 为了和yixiangpai等通信，新增的常量和静态方法所用的类
    /// </summary>
    public class CommunicationGlobalUtil
    {
        /// <summary>
        /// 打开相册
        /// </summary>
        public static string sOpenNetAlbumWithBrowerUrl = "http://photo.portal.example/photo/{0}/?u={1}&NTES_SESS={2}";
        /// <summary>
        /// 打开普通博克相册
        /// </summary>
        public static string sOpenBlogAlbumWithBrowerUrl = "http://blog.portal.example/passportIn.do?in_username={0}&in_password={1}&target=http://blog.portal.example/{2}/album/";
        /// <summary>
        /// 打开指定相册id的博客相册
        /// </summary>
        public static string sOpenBlogAlbumWithBrowerByAlbumIDUrl = "http://blog.portal.example/passportIn.do?in_username={0}&in_password={1}&target=http://blog.portal.example/{2}/album/?albumId={3}";

        /// <summary>
        /// 打开某个相册
        /// </summary>
        public static string sOpenNetAlbumWithBrowerByAlbumIdUrl = "http://photo.portal.example/photo/{0}/?u={1}&NTES_SESS={2}&m=1&ai={3}";
        /// <summary>
        /// 打开某张博客照片
        /// </summary>
        public static string sOpenBlogPhotoWithBrowerByAlubmIdAndPhotoIDUrl = "http://blog.portal.example/passportIn.do?in_username={0}&in_password={1}&target=http://blog.portal.example/{2}/prevPhoto.do?photoId={3}%26albumId={4}";
        /// <summary>
        /// 打开相册大图
        /// </summary>
        public static string sOpenNetPhotoWithBrowerByAlubmIdAndPhotoIDUrl = "http://photo.portal.example/photo/{0}/?u={1}&NTES_SESS={2}&m=2&ai={3}&pi={4}";

        #region 复制相册和照片地址
        /// <summary>
        /// 复制相册地址
        /// </summary>
        public static string sCopyNetAlbumUrl = "http://photo.portal.example/photo/{0}/#m=0&p=1&n=18";

        /// <summary>
        /// 复制普通博克相册
        /// </summary>
        public static string sCopyBlogAlbumUrl = "http://{0}.blog.portal.example/album/#m=0";

        /// <summary>
        /// 复制特殊博客相册
        /// </summary>
        public static string sCopyBlogAlbumSpecialUserUrl = "http://blog.portal.example/{0}/album/#m=0";

        /// <summary>
        /// 复制某个相册
        /// </summary>
        public static string sCopyNetAlbumByAlbumIDUrl = "http://photo.portal.example/{0}/list/#aid={1}&m=0&page=1";

        /// <summary>
        /// 复制指定相册id的博客相册
        /// </summary>
        public static string sCopyBlogAlbumByAlbumIDUrl = "http://{0}.blog.portal.example/album/#m=1&aid={1}";

        /// <summary>
        /// 复制指定相册id的博客相册
        /// </summary>
        public static string sCopyBlogAlbumByAlbumIDSpecialUserUrl = "http://blog.portal.example/{0}/album/#m=1&aid={1}";

        /// <summary>
        /// 复制某张相册照片
        /// </summary>
        public static string sCopyNetPhotoByAlbumIDAndPhotoIDUrl = "http://photo.portal.example/{0}/big/#aid={1}&id={2}";

        /// <summary>
        /// 复制某张博客照片
        /// </summary>
        public static string sCopyBlogPhotoByAlbumIDAndPhotoIDUrl = "http://{0}.blog.portal.example/album/#m=2&aid={1}&pid={2}";


        /// <summary>
        /// 复制某张博客照片
        /// </summary>
        public static string sCopyBlogPhotoByAlbumIDAndPhotoIDSpecialUserUrl = "http://blog.portal.example/{0}/album/#m=2&aid={1}&pid={2}";
        #endregion

        /// <summary>
        /// 判断是否为特殊用户名（含有"_"或"@"）
        /// </summary>
        /// <param name="sUserName"></param>
        /// <returns></returns>
        public static bool IsSpecialUser(string sUserName)
        {
            // One underscore or at sign anywhere is enough: "a_b" and "x@y" return true, "abc"
            // returns false. A null name throws a NullReferenceException on Contains.
            if (sUserName.Contains("_") || sUserName.Contains("@"))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Every method here is static, and the only state is the sync thread field, so callers never
    /// need an instance.
    /// </summary>
    public class CommunicationUtil
    {
        #region function

        /// <summary>
        /// 打开相册
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="token"></param>
        public static void OpenNetAlbumWithBrower(string userName, string token)
        {
            // The template's first two placeholders both take userName and the third takes the
            // token; e.g. user bob with token t fills {0}, {1}, {2} as bob, bob, t.
            string sUrl = string.Format(CommunicationGlobalUtil.sOpenNetAlbumWithBrowerUrl, userName, userName, token);
            // The browser launch runs on a separate thread, so this returns at once, and
            // exceptions thrown during the launch never reach the caller.
            OpenURLinNewThread(sUrl);
        }

        /// <summary>
        /// 打开博客相册
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="token"></param>
        /// <param name="sPsw"></param>
        public static void OpenBlogAlbumWithBrower(string userName, string sPsw)
        {
            // Placeholders {0} and {2} both get userName and {1} gets sPsw exactly as passed, with
            // no case change, unlike the by-album and by-photo variants below.
            string sUrl = string.Format(CommunicationGlobalUtil.sOpenBlogAlbumWithBrowerUrl, userName, sPsw, userName);
            OpenURLinNewThread(sUrl);
        }

        /// <summary>
        /// 打开博客相册
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="token"></param>
        public static void OpenBlogAlbumWithBrowerByAlbumID(string userName, string token, string albumID)
        {
            string sUrl = String.Empty;
            // The password put into the URL depends on the suffix of AccountInfo.m_sFullusername,
            // not on userName. The two listed mail suffixes keep the stored password as is, and
            // every other account gets it lowercased. The token argument is not used.
            if (AccountInfo.m_sFullusername.EndsWith("@mailbox.example"))
            {
                sUrl = string.Format(CommunicationGlobalUtil.sOpenBlogAlbumWithBrowerByAlbumIDUrl, userName, AccountInfo.password, userName, albumID);
            }
            else if (AccountInfo.m_sFullusername.EndsWith("@webmail.example"))
            {
                sUrl = string.Format(CommunicationGlobalUtil.sOpenBlogAlbumWithBrowerByAlbumIDUrl, userName, AccountInfo.password, userName, albumID);
            }
            else
            {
                // ToLower without arguments uses the current culture's casing rules.
                sUrl = string.Format(CommunicationGlobalUtil.sOpenBlogAlbumWithBrowerByAlbumIDUrl, userName, AccountInfo.password.ToLower(), userName, albumID);
            }
            OpenURLinNewThread(sUrl);
        }

        /// <summary>
        /// 打开特定的相册
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="token"></param>
        public static void OpenNetAlbumWithBrowerByAlbumId(string userName, string token, string albumId)
        {
            string sUrl = string.Format(CommunicationGlobalUtil.sOpenNetAlbumWithBrowerByAlbumIdUrl, userName, userName, token, albumId);
            OpenURLinNewThread(sUrl);
        }

        /// <summary>
        /// 打开相册中特定相片
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="token"></param>
        /// <param name="albumId"></param>
        /// <param name="photoId"></param>
        public static void OpenNetPhotoWithBrowerByAlubmIdAndPhotoID(string userName, string token, string albumId, string photoId)
        {
            // Placeholders {3} and {4} take albumId and then photoId, in the same order as the
            // template's album and photo parameters.
            string sUrl = string.Format(CommunicationGlobalUtil.sOpenNetPhotoWithBrowerByAlubmIdAndPhotoIDUrl, userName, userName, token, albumId, photoId);
            OpenURLinNewThread(sUrl);
        }

        /// <summary>
        /// 打开相册中特定相片
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="token"></param>
        /// <param name="albumId"></param>
        /// <param name="photoId"></param>
        public static void OpenBlogPhotoWithBrowerByAlubmIdAndPhotoID(string userName, string token, string albumId, string photoId)
        {
            string sUrl = String.Empty;
            if (AccountInfo.m_sFullusername.EndsWith("@mailbox.example"))
            {
                // This template puts the photo before the album, so photoId fills {3} and albumId
                // fills {4}; swapping them would open a different photo. The template encodes the
                // ampersand between the two ids as %26, so both ids stay inside the target
                // parameter.
                sUrl = string.Format(CommunicationGlobalUtil.sOpenBlogPhotoWithBrowerByAlubmIdAndPhotoIDUrl, userName, AccountInfo.password, userName, photoId, albumId);
            }
            else if (AccountInfo.m_sFullusername.EndsWith("@webmail.example"))
            {
                sUrl = string.Format(CommunicationGlobalUtil.sOpenBlogPhotoWithBrowerByAlubmIdAndPhotoIDUrl, userName, AccountInfo.password, userName, photoId, albumId);
            }
            else
            {
                sUrl = string.Format(CommunicationGlobalUtil.sOpenBlogPhotoWithBrowerByAlubmIdAndPhotoIDUrl, userName, AccountInfo.password.ToLower(), userName, photoId, albumId);
            }
            OpenURLinNewThread(sUrl);
        }

        /// <summary>
        /// 在新的线程函数中打开url
        /// </summary>
        /// <param name="MyUrl"></param>
        public static void OpenURLinNewThread(string url)
        {
            // Each call creates a new thread and leaves IsBackground false, so a pending launch
            // can keep the process alive until it finishes.
            Thread OpenURLThread = new Thread(new ParameterizedThreadStart(OpenURLinNewThreadFunction));
            OpenURLThread.Start(url);
        }

        /// <summary>
        /// Thread entry point. The argument must be the string given to Start; anything else makes
        /// the cast throw on the worker thread.
        /// </summary>
        public static void OpenURLinNewThreadFunction(object MyUrl)
        {
            string url = (string)MyUrl;
            //使用默认浏览器打开
            PhoebeGlobalUtil.OpenURLbyDefaultBrowser(url);
        }

        /// <summary>
        /// 获取用户的登陆的用户 目录
        /// </summary>
        /// <returns></returns>
        public static string GetUserCacheFolder()
        {
            // Returns null when nobody is logged in, so callers must check for null before
            // building paths from the result.
            if (AccountInfo.IsLoginIn())
            {
                // If GetAppDataPath returns C:\Data and the user is a@b, the result is
                // C:\Data\Users\a@b\Caches\ with a trailing backslash.
                return PhoebeGlobalUtil.GetAppDataPath() + "\\Users\\" + AccountInfo.m_sFullusername + "\\Caches\\";
            }
            return null;
        }

        ///<summary>  
        /// 获取图像文件大小 
        /// </summary>    
        /// <param name="filePath"></param>    
        /// <returns></returns>  
        /// 
        public static System.Drawing.Size GetSize(string filePath)
        {
            // The size starts at 0×0, so a missing file, a header that is never found or any
            // exception all yield 0×0.
            System.Drawing.Size imageSize = new System.Drawing.Size(0, 0);
            System.IO.FileStream fs = null;
            if (!File.Exists(filePath))
            {
                return imageSize;
            }
            try
            {
                // The file is opened read-only with read sharing, so other readers can open the
                // image at the same time.
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The first two bytes are skipped unchecked; in a JPEG they are the start-of-image
                // marker, and the marker scan begins after them.
                fs.ReadByte();
                fs.ReadByte();
                int nByte;
                Int64 segLen;
                // Scans byte by byte for 0xFF and skips every other byte. If a jump lands inside
                // segment data, the scan simply resumes at the next 0xFF.
                while (true)
                {
                    //假定重新数据有效，改进程序跳出循环的条件
                    nByte = fs.ReadByte();
                    // Reaching the end of the file before a frame header returns the 0×0 size.
                    if (nByte < 0)
                    {
                        return imageSize;
                    }
                    if (nByte == 0xFF)
                    {
                        // Runs of 0xFF fill bytes are consumed, so nByte ends on the marker code
                        // itself.
                        do
                        {
                            nByte = fs.ReadByte();
                        }
                        while (nByte == 0xFF);
                        // For markers that read no length field, segLen stays at the position just
                        // after the marker, and the scan continues from there.
                        segLen = fs.Position;
                        switch (nByte)
                        {
                            // Baseline frame header: after the two-byte length and one precision
                            // byte come the height and then the width, each big-endian; e.g. the
                            // bytes 0x01 0xE0 give 1*256+224 = 480. Other frame types go to the
                            // default branch and are skipped, so a file whose only frame header
                            // has another code ends with 0×0.
                            case 0xC0:
                                segLen = fs.ReadByte() * 256;
                                segLen = fs.Position + segLen + fs.ReadByte() - 2;
                                fs.ReadByte();
                                imageSize.Height = fs.ReadByte() * 256; //图像垂直方向大小     
                                imageSize.Height = imageSize.Height + fs.ReadByte();
                                imageSize.Width = fs.ReadByte() * 256;
                                imageSize.Width = imageSize.Width + fs.ReadByte();//图像水平方向大小     
                                return imageSize;
                            // Codes 0x00, 0x01 and 0xD0 to 0xD7 are treated as having no length
                            // field, so nothing more is read for them.
                            case 0:
                            case 1:
                            case 0xD0:
                            case 0xD1:
                            case 0xD2:
                            case 0xD3:
                            case 0xD4:
                            case 0xD5:
                            case 0xD6:
                            case 0xD7:
                                break;
                            default: //  D8 D9 DA
                                // Every other marker is taken to be followed by a two-byte
                                // big-endian length, and segLen becomes the position the stream
                                // jumps to.
                                segLen = fs.ReadByte() * 256;
                                segLen = fs.Position + segLen + fs.ReadByte() - 2;
                                break;
                        }
                        // A jump target at or beyond the last byte means no frame header lies
                        // within the file, so the 0×0 size is returned.
                        if (segLen + 1 >= fs.Length)
                        {
                            return imageSize;
                        }
                        fs.Position = segLen;
                        // Start of scan (0xDA) ends the search because compressed image data
                        // follows; the loop breaks and the still-zero size is returned.
                        if (nByte == 0xDA)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions are swallowed and reported as a 0×0 size.
                imageSize.Width = 0;
                imageSize.Height = 0;
            }
            finally
            {
                // The stream is closed on every path, including the returns inside the try, which
                // pass through finally.
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return imageSize;
        }
        #endregion

        #region function of view load data syn
        /// <summary>
        /// Shared by BeginSynMaintain and StopSynMaintain. It is null until the first start and
        /// keeps referring to the last thread, alive or not, afterwards.
        /// </summary>
        static Thread s_PhotoViewSynThread = null;
        /// <summary>
        /// Starts maintainSynFunc on a new thread only after StopSynMaintain reports that the
        /// previous thread has ended. If the old thread is still running, it returns false and
        /// starts nothing.
        /// </summary>
        public static bool BeginSynMaintain(System.Threading.ThreadStart maintainSynFunc)
        {
            if (StopSynMaintain() == false)
            {
                return false;
            }
            s_PhotoViewSynThread = new Thread(maintainSynFunc);
            // Marked as a background thread so it cannot keep the process alive on exit.
            s_PhotoViewSynThread.IsBackground = true;
            s_PhotoViewSynThread.Priority = ThreadPriority.AboveNormal;
            s_PhotoViewSynThread.Start();

            return true;
        }

        /// <summary>
        /// Returns true when there is no thread or the thread has reached Aborted or Stopped.
        /// Returns false when, after the abort request and up to 5 seconds of Join, the thread is
        /// in any other state.
        /// </summary>
        public static bool StopSynMaintain()
        {
            if (s_PhotoViewSynThread != null)
            {
                //最多等待5s线程结束
                if (s_PhotoViewSynThread.IsAlive)
                {
                    try
                    {
                        // Abort throws on a suspended thread, so the thread is resumed first.
                        if (s_PhotoViewSynThread.ThreadState == ThreadState.Suspended)
                        {
                            s_PhotoViewSynThread.Resume();
                        }
                        s_PhotoViewSynThread.Abort();
                        // Join returns early if the thread ends before 5000 ms. Any exception from
                        // Resume, Abort or Join is only logged, and the state test below still
                        // runs.
                        s_PhotoViewSynThread.Join(5000);
                    }
                    catch (Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("Error when abort viewloadthread: " + ex.Message, true);
                    }

                }
                // ThreadState is a flag set, so this test passes when either Aborted or Stopped is
                // present; a thread that shows only AbortRequested yields false.
                if ((s_PhotoViewSynThread.ThreadState & (ThreadState.Aborted | ThreadState.Stopped)) == 0)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region function of pelvitix store password
        /// <summary>
        /// 获取当前登录用户的论坛立
        /// </summary>
        /// <returns></returns>
        public static string GetUsernameFromLocalCookies()
        {
            // The cookie is read through a native call. A null or empty result means there is no
            // stored login and falls through to the empty-string result.
            string pINFO = PhoebeGlobalNativeMethods.GetCookie("http://www.portal.example", "P_INFO");
            if (pINFO != null && pINFO != "")
            {
                // TrimStart removes any leading characters from the set P, _, I, N, F, O and =,
                // rather than the exact prefix; e.g. "P_INFO=abc|d" becomes "abc|d".
                pINFO = pINFO.TrimStart("P_INFO=".ToCharArray());
                char[] sp = { '|' };
                string[] strlist = pINFO.Split(sp);
                // The '|'-separated fields are tested in order, and the first field containing one
                // of the listed mail suffixes is returned whole. When no field matches, the method
                // returns the empty string.
                for (int index = 0; index < strlist.Length; index++)
                {
                    if (strlist[index].Contains("@portal.example"))
                    {
                        return strlist[index];
                    }
                    else if (strlist[index].Contains("@mailbox.example"))
                    {
                        return strlist[index];
                    }
                    else if (strlist[index].Contains("@webmail.example"))
                    {
                        return strlist[index];

                    }
                    else if (strlist[index].Contains("@popo.portal.example"))
                    {
                        return strlist[index];

                    }
                    else if (strlist[index].Contains("@vip.portal.example"))
                    {
                        return strlist[index];
                    }
                    else continue;
                }
            }
            return string.Empty;
        }
        #endregion
    }
}
