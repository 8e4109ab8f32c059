/*
 * Appends timestamped lines to one shared log file in the application data folder. The static
 * constructor runs InitTracelog once, which deletes an oversized file and then opens the file in
 * append mode behind a shared StreamWriter. Both WriteMsgLog overloads write and flush through
 * that writer, and CloseTracelog flushes and releases it. If opening fails, the writer stays null
 * and every later write is skipped.
 */
using System;
using System.IO;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    public class PhoebeGlobalTrace
    {
        private static FileStream m_fsFileout;
        private static StreamWriter m_swFile;
        private static string m_sLogFilePath;

        static PhoebeGlobalTrace()
        {
            m_fsFileout = null;
            m_swFile = null;
            m_sLogFilePath = PhoebeGlobalUtil.GetAppDataPath() + "\\PhoebeTrace.log";
            InitTracelog(m_sLogFilePath);
        }

        public static void InitTracelog(string sFileName)
        {
            try
            {
                FileInfo fi = new FileInfo(sFileName);
                // A file larger than 1024000 bytes is deleted rather than rotated. For example, a
                // 1,100,000-byte log is removed and logging restarts in an empty file.
                if (fi.Exists && (fi.Length > 1024000))
                {
                    fi.Delete();
                }
            }
            catch (System.Exception)
            {
                // If the size check or the delete throws, the method returns before opening
                // anything, so nothing is logged afterwards.
                return;
            }

            try
            {
                // Append mode creates the file if it is missing and positions writes at its end.
                m_fsFileout = new FileStream(sFileName, FileMode.Append);
            }
            catch (System.Exception)
            {
                return;
            }
            // The writer owns the stream: closing the writer also closes the stream, which is why
            // CloseTracelog only nulls m_fsFileout.
            m_swFile = new StreamWriter(m_fsFileout);
        }

        public static void CloseTracelog()
        {
            if (m_swFile != null)
            {
                m_swFile.Flush();
                m_swFile.Close();
                // Nulling the writer turns later WriteMsgLog calls into no-ops instead of writes
                // to a closed writer.
                m_swFile = null;
            }
            m_fsFileout = null;
        }

        public static void WriteMsgLog(string sMsg, bool bException)
        {
            try
            {
                DateTime timeNow = DateTime.Now;
                // The fields are not zero-padded, so a time of 9:05:03 prints as 9:5:3.
                string timeString = "[" + timeNow.Year + "-" + timeNow.Month + "-" + timeNow.Day + " " + timeNow.Hour + ":" + timeNow.Minute + ":" + timeNow.Second + "]";
                if (m_swFile != null)
                {
                    if (bException)
                    {
                        m_swFile.WriteLine(timeString + " **Exception** " + sMsg);
                    }
                    else
                    {
                        m_swFile.WriteLine(timeString + " " + sMsg);
                    }
                    // Flushing after every line puts each entry on disk even if CloseTracelog is
                    // never called.
                    m_swFile.Flush();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Only empty strings are replaced with Unknown; null is not replaced. There is no try
        /// block here, so a write failure reaches the caller. Lines without the exception flag omit
        /// the file and method names.
        /// </summary>
        public static void WriteMsgLog(string sFileName, string sMethodName, string sMsg, bool bException)
        {
            if (sFileName == "")
            {
                sFileName = "Unknown";
            }

            if (sMethodName == "")
            {
                sMethodName = "Unknown";
            }

            DateTime timeNow = DateTime.Now;
            string timeString = "[" + timeNow.Year + "-" + timeNow.Month + "-" + timeNow.Day + " " + timeNow.Hour + ":" + timeNow.Minute + ":" + timeNow.Second + "]";
            if (m_swFile != null)
            {
                if (bException)
                {
                    m_swFile.WriteLine(timeString + " **Exception** FileName:" + sFileName + ",MethodName:" + sMethodName + ",Msg:" + sMsg);
                }
                else
                {
                    m_swFile.WriteLine(timeString + " " + sMsg);
                }
                m_swFile.Flush();
            }
        }
    }
}
