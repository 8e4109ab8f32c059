/*
 * Shared base for album download helpers. Failed photo downloads go to one static
 * DownloadErrorProcess, and a finished download is added to the right-hand photo list only when
 * that list is showing the matching temporary download folder. BuildDownloadPhotoPath turns a
 * photo's description and URL into a local file path that stays within
 * PhoebeGlobalUtil.MaxFilePathLength. When that path already exists, it hands off to
 * ProcessDuplicatePhotoPath to add a numbered suffix. DownloadTagetPath creates the target folder
 * and reports whether it is there.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;

using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.ThreadsManager;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.ServerAPI;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class NetAlbumDownloadHelperBase : NetAlbumTranBaseHelpder
    {
        public NetAlbumDownloadHelperBase()
        { }

        /// <summary>
        /// Static, so a single instance is shared by every derived helper.
        /// </summary>
        static protected DownloadErrorProcess m_DownloadErrorProcess = new DownloadErrorProcess();

        #region 下载相册相关的回调函数
        /// <summary>
        /// 下载图片失败的时候调用
        /// </summary>
        /// <param name="GID">下载每张照片的Guid</param>
        /// <param name="errCode">错误码</param>
        /// <param name="requestData">请求数据</param>
        /// <param name="sTag">请求标记</param>
        protected static void DownloadPhotosErrCallback(Guid GID, ErrorCode errCode, RequestData requestData, string sTag)
        {
            // Errors whose request data is of any other type are ignored.
            if (requestData.DataRequestToResponse is DownloadRequestToResponseData)
            {
                m_DownloadErrorProcess.ProcessTraningError(GID, requestData.DataRequestToResponse as DownloadRequestToResponseData, errCode);
            }
        }

        //下载图片成功后几步回调函数
        public static void DownloadToLocalAddPhotoToRight(long albumID, string folderGuid, string photoPath, int syn, long photoID)
        {
            if (Application.Current != null)
            {
                // Send priority puts this ahead of other queued dispatcher work. Nothing is added
                // unless folderGuid matches the shown list's ID and that list is a NetDownLoadTmp
                // album.
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(() =>
                {
                    if (folderGuid == FManagerDatas.s_lstPhotosShow.ID && FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetDownLoadTmp)
                    {
                        FManagerDatas.s_lstPhotosShow.AddPhoto(new RightShowPhoto(photoPath, syn, AlbumType.NetDownLoadTmp, photoID));
                    }
                }));
            }
        }
        #endregion

        #region 下载路径处理
        /// <summary>
        /// 根据照片描述生成下载到本地的文件路径，描述为空时使用Guid作为文件名
        /// </summary>
        /// <param name="sURL">照片的下载地址</param>
        /// <param name="sDesc">照片描述</param>
        /// <param name="guid">照片的Guid</param>
        /// <param name="sTargetFolderPath">下载的目标文件夹</param>
        public static string BuildDownloadPhotoPath(string sURL, string sDesc, Guid guid, string sTargetFolderPath)
        {
            sDesc = NetAlbumNormalHelper.ReplaceReturnKeySymbol(PhoebeGlobalUtil.ReplaceValidCharacter(sDesc));

            string sUrlPath = sURL.Split('?', '#')[0];
            int nDotIndex = sUrlPath.LastIndexOf(".");
            string sExtensionName = ".jpg";
            // The extension keeps everything from the last dot of the file name, without any
            // query. With no dot in the file name, ".jpg" is used.
            if (nDotIndex > 0 && nDotIndex > sUrlPath.LastIndexOf("/") && sURL.Length > 4)
            {
                sExtensionName = sUrlPath.Substring(nDotIndex, sUrlPath.Length - nDotIndex);
            }

            sTargetFolderPath = PhoebeGlobalUtil.GetExtractDirPath(sTargetFolderPath);
            // The room left for the file name. Example: with 20 characters left, an empty
            // description makes the 36-character Guid get cut to its first 20.
            int nMaxNameLength = PhoebeGlobalUtil.MaxFilePathLength - sTargetFolderPath.Length - sExtensionName.Length;

            // The Guid branch returns without checking whether the file already exists.
            if (string.IsNullOrEmpty(sDesc))
            {
                if (nMaxNameLength <= guid.ToString().Length)
                {
                    return sTargetFolderPath + guid.ToString().Substring(0, nMaxNameLength) + sExtensionName;
                }
                return sTargetFolderPath + guid.ToString() + sExtensionName;
            }

            if (sDesc.Length >= nMaxNameLength)
            {
                sDesc = sDesc.Substring(0, nMaxNameLength);
            }

            string sPhotoPath = sTargetFolderPath + sDesc + sExtensionName;
            if (File.Exists(sPhotoPath))
            {
                return ProcessDuplicatePhotoPath(sDesc, sExtensionName, sTargetFolderPath);
            }
            return sPhotoPath;
        }

        /// <summary>
        /// 文件已存在时，在文件名后追加序号，直到找到不存在的路径
        /// </summary>
        private static string ProcessDuplicatePhotoPath(string sDesc, string sExtensionName, string sTargetFolderPath)
        {
            // Suffixes start at "_1". Each pass trims the description so that "_n" fits. Example:
            // with 20 characters of room and a 20-character description, 20 > 20 - 1 - 1 gives the
            // first 18 characters plus "_1".
            int nIndex = 1;
            string sPhotoPath = sTargetFolderPath + sDesc + "_" + nIndex.ToString() + sExtensionName;
            while (true)
            {
                int nMaxNameLength = PhoebeGlobalUtil.MaxFilePathLength - sTargetFolderPath.Length - sExtensionName.Length;
                if (sDesc.Length > nMaxNameLength - 1 - nIndex.ToString().Length)
                {
                    sPhotoPath = sTargetFolderPath + sDesc.Substring(0, nMaxNameLength - 1 - nIndex.ToString().Length) + "_" + nIndex.ToString() + sExtensionName;
                }

                if (!File.Exists(sPhotoPath))
                {
                    break;
                }

                nIndex++;
                // The new path is built untrimmed, but the check at the top of the loop trims it
                // again before File.Exists is called.
                sPhotoPath = sTargetFolderPath + sDesc + "_" + nIndex.ToString() + sExtensionName;
            }
            return sPhotoPath;
        }

        /// <summary>
        /// 确保下载目标文件夹存在，创建失败时返回false
        /// </summary>
        public static bool DownloadTagetPath(string folderPath)
        {
            // Returns true when the folder already exists or was created. A creation failure is
            // logged with its message and returns false.
            if (!Directory.Exists(folderPath))
            {
                try
                {
                    Directory.CreateDirectory(folderPath);
                }
                catch (Exception e)
                {
                    PhoebeGlobalTrace.WriteMsgLog("Build DownloadPath: " + folderPath + " error" + e.Message.ToString(), true);
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 恢复主窗口并选中下载的目标文件夹
        /// </summary>
        protected void DownloadSuperficialWindowDelegate(RoutedEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            // Restores the main window before selecting the folder.
            Application.Current.MainWindow.WindowState = WindowState.Normal;
            DownloadSuperficailWindowEventArgs windowArgs = (DownloadSuperficailWindowEventArgs)args;
            if (windowArgs != null)
            {
                // Passes the folder Guid from the event args to the delegate stored in
                // CommunicationAccessPhoebe.
                CommunicationAccessPhoebe.m_SelectedFolderItemDelegate(windowArgs.FolderGuid);
            }
        }
    }
}
