/*
 * Reads the list of file paths that a separate launch left in a swap file in the temp folder, and
 * deletes that file once it has been read. The file is read as UTF-16 (Encoding.Unicode), one path
 * per line. ReadFileList returns null when the file is missing, locked, unreadable or has no
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.Common
{
    public class UploadFileHelper
    {
        #region 启动Phoebe的swap文件相关
        private const string c_sSwapFilFullName = "\\StartPhoebe.UploadFileList.tmp";
        public static bool IsCalledByStartPhoebe = false;
        
        public static List<string> ReadFileList()
        {
            FileStream fileStream = null;
            StreamReader streamReader = null;
            try
            { 
                // FileShare.None makes the open fail if any other handle holds the file; that
                // exception is swallowed and the method returns null.
                fileStream = new FileStream(PhoebeGlobalUtil.GetTempPath() + c_sSwapFilFullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                streamReader = new StreamReader(fileStream, Encoding.Unicode);
                List<string> fileList = new List<string>();
                string filePath = string.Empty;
                // Reading stops at end of stream or at the first empty line, so any paths after a
                // blank line are never read.
                while(!string.IsNullOrEmpty(filePath = streamReader.ReadLine()))
                {
                    fileList.Add(filePath);
                }
                streamReader.Close();
                fileStream.Close();
                // Both streams are closed first because Windows will not delete a file this
                // process still has open. The file is deleted even when it held no paths.
                File.Delete(PhoebeGlobalUtil.GetTempPath() + c_sSwapFilFullName);
                // An empty list falls through to return null, so callers see the same result for
                // an empty file and a missing one.
                if(fileList.Count > 0)
                {
                    return fileList;
                }
            }
            catch(Exception)
            {
            }
            finally
            {
                if(streamReader != null)
                {
                    streamReader.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return null;
        }
        #endregion //启动Phoebe的swap文件相关
    }
}
