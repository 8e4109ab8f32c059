/*
 * Appends timestamped lines to one log file in the public data folder, held open in static fields
 * shared by every caller. The static constructor builds the path and opens the file on first use
 * of the class. Each write flushes at once, and CloseTracelog stops logging until InitTracelog
 * runs again. If the file cannot be opened, the writer stays null and writes are skipped without
 * error.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;

namespace UpdatePhoebe
{
    public class PhoebeGlobalTrace
    {
        private static FileStream m_fsFileout = null;
        private static StreamWriter m_swFile = null;
        private static string m_sLogFilePath;

        static PhoebeGlobalTrace()
        {
            // An empty result from GetPublicAppDataPath leaves a path rooted at the current drive.
            m_sLogFilePath = PhoebeGlobalUtil.GetPublicAppDataPath() + @"\PhoebeTrace.log";
            InitTracelog(m_sLogFilePath);
        }

        public static void InitTracelog(string sFileName)
        {
            FileInfo info = new FileInfo(sFileName);
            if (info.Exists)
            {
                // An oversized log is deleted rather than trimmed, so logging restarts from an
                // empty file; Append then creates the file if it is missing and writes at its end.
                if (info.Length > 1024000 /*1MB*/)
                {
                    info.Delete();
                }
            }

            try
            {
                m_fsFileout = new FileStream(sFileName, FileMode.Append);
            }
            catch(Exception)
            {
                return;
            }
            
            m_swFile = new StreamWriter(m_fsFileout);
        }

        public static void CloseTracelog()
        {
            if (m_swFile != null)
            {
                m_swFile.Flush();
                // Closing the writer also closes the underlying FileStream, so that field is only
                // cleared.
                m_swFile.Close();
                m_swFile = null;
            }
            m_fsFileout = null;
        }

        /// <summary>
        /// 写LOG 
        /// </summary>
        /// <param name="sMsg">LOG信息</param>
        /// <param name="bException">是否是错误</param>
        public static void WriteMsgLog(string sMsg, Boolean bException)
        {
            //获取系统时间
            DateTime now = DateTime.Now;
            // Fields are not zero-padded, so a single-digit month, hour or minute prints as one
            // digit.
            string strTime = String.Format("[{0}-{1}-{2} {3}:{4}:{5}]",
                                            now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            if (m_swFile != null)
            {
                //输出日志信息    
                if (bException)
                    m_swFile.WriteLine(strTime + " **Exception** " + sMsg);
                else
                    m_swFile.WriteLine(strTime + " " + sMsg);
                m_swFile.Flush();
            }
        }

        /// <summary>
        /// 写LOG 
        /// </summary>
        /// <param name="sMsg">LOG信息</param>
        /// <param name="bException">是否是错误</param>
        public static void WriteMsgLog(string sFileName, string sMethodName,string sMsg, Boolean bException)
        {
            // Only empty strings become Unknown. File and method names appear only in exception
            // lines; ordinary lines carry just the message.
            if (sFileName == "") sFileName = "Unknown";
            if (sMethodName == "") sMethodName = "Unknown";

            //获取系统时间
            DateTime now = DateTime.Now;
            string strTime = String.Format("[{0}-{1}-{2} {3}:{4}:{5}]",
                                            now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            if (m_swFile != null)
            {
                //输出日志信息    
                if (bException)
                    m_swFile.WriteLine(strTime + " **Exception** FileName:" + sFileName + ",MethodName:" + sMethodName + ",Msg:" + sMsg);
                else
                    m_swFile.WriteLine(strTime + " " + sMsg);
                m_swFile.Flush();
            }
        }
    };//PhoebeGlobalTrace

}
