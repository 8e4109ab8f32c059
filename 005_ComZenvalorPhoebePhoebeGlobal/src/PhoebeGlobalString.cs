/*
 * Holds shared string constants for folder names, file names, upload modes and flags, plus one
 * integer message id. Its three static helpers hash a string with MD5, normalise path separators
 * and format a byte count as a readable size. The helpers keep no state and do not call each
 * other.
 */
using System;
using System.Web.Security;


namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    public class PhoebeGlobalString
    {
        public const string s_UsersString = "Users";
        public const string s_TempString = "temp";
        public const string s_CachesString = "Caches";
        public const string s_ThumbnailString = "thumbnail";
        public const string s_MediaString = "media";
        public const string s_FolderSynToNet = "FolderSynToNet";
        public const string s_NormalUpload = "NormalUpload";
        public const string s_BasketUpload = "BasketUpload";
        public const string s_BoolTrue = "true";
        public const string s_BoolFalse = "false";
        public const string s_OperationEnd = "end";
        public const string s_IsRetry = "IsRetry";
        public const string s_UsedWaterMarkTextFileName = "WaterMark.Txt";
        public const string s_WaterMarkExampleImageFileName = "WaterMark.jpg";
        public const string s_SysImage = "SysImage";
        public const string s_PSDString = ".psd";
        public const string s_DefaultSaveThumbnailFolderName = "dfTb";
        public const string s_SavePhoebeViewInfoFile = "PhoebeRefresh.txt";
        public const string s_PhoebeDiskFullFlag = "PHOEBEDISKFULLERROR";
        public const int WM_DiskFullSpaceMessage = 0x2AFE;   

        #region 文件操作
        public static string GetMd5String(string sSrc)
        {
            // Returns the MD5 digest of the input as a hexadecimal string, using the hashing
            // helper from System.Web.Security.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(sSrc, "MD5");
        }

        public static string GetSimplePath(string sPath)
        {
            string sNewPath = sPath;

            // Forward slashes are converted first, so a doubled slash becomes a double backslash
            // that the final Replace collapses: a//b becomes a\b. Each Replace runs only once, so
            // a run of three separators ends up as two.
            sNewPath = sNewPath.Replace("/", "\\");
            sNewPath = sNewPath.Replace("//", "\\");
            sNewPath = sNewPath.Replace("\\\\", "\\");

            return sNewPath;
        }

        /// <summary>
        /// Thresholds are powers of 1024, and each branch divides down to a value between 1 and
        /// 1024 before formatting. For example, 500 gives 500B, 1536 gives 1536/1024 = 1.5, printed
        /// as 1.50KB, and 1048576 gives 1.00MB.
        /// </summary>
        public static string GetFileSizeString(ulong nFileSize)
        {
            string sFileSizeString;

            if (nFileSize < 1024)
            {
                sFileSizeString = nFileSize + "B";
            }
            else if (nFileSize < 1024 * 1024)
            {
                double nTmp = (double)nFileSize / 1024;
                // The "#.00" pattern always prints two decimals. The separator follows the current
                // culture, so it may be a comma.
                sFileSizeString = nTmp.ToString("#.00") + "KB";
            }
            else if (nFileSize < 1024 * 1024 * 1024)
            {
                double nTmp = (double)nFileSize / 1024 / 1024;
                sFileSizeString = nTmp.ToString("#.00") + "MB";
            }
            else
            {
                double nTmp = (double)nFileSize / 1024 / 1024 / 1024;
                sFileSizeString = nTmp.ToString("#.00") + "GB";
            }

            return sFileSizeString;
        }
        #endregion
    }
}
