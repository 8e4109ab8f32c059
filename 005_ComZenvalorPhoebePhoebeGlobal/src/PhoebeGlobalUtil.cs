/*
 * Supplies static helpers for a WPF desktop program on Windows. Folder lookups resolve the
 * per-user and shared data folders once and cache them in static fields. The disk-space check, the
 * Users folder and SaveXml_s all start from that cached path; SaveXml_s writes through a temp file
 * under a lock. Other groups convert escaped text, numbers and millisecond times, move pixels
 * between WPF and GDI+ bitmaps, and call Win32 and shell functions for windows, the tray and the
 * Recycle Bin. The open-with helpers read file-association keys from the registry:
 * GetAppList(string, bool) gathers names in GetOpenList, then fills in descriptions and icons
 * through GetExeDescription, which tries the Applications command keys before the MUI cache.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using System.Reflection;
using System.Windows.Interop;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Win32;
using Win32Api = Com.Zenvalor.Phoebe.PhoebeGlobal.PhoebeGlobalNativeMethods;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Windows.Point;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    public class PhoebeGlobalUtil
    {
        #region 错误码和成功码

        /// <summary>
        /// Thresholds in bytes for IsDiskAvailableFreeSpaceEnough. 1024*1024*100 is 104,857,600
        /// bytes, and the prompt level is three times that, 314,572,800 bytes.
        /// </summary>
        public const long DRIVER_SPACE_LOWEST = 1024 * 1024 * 100; // 100M
        public const long Prompt_DRIVER_SPACE_LOWEST = 1024 * 1024 * 300; // 300M

        #endregion

        #region Api

        /// <summary>
        /// Frees a GDI object handle. ConvertBitmapToBitmapSource uses it to release the HBITMAP
        /// made by Bitmap.GetHbitmap, which the garbage collector does not track.
        /// </summary>
        [DllImport("gdi32")]
        public static extern int DeleteObject(IntPtr o);

        #endregion

        #region 检查磁盘是否还有空间

        /// <summary>
        /// 检查磁盘是否还有剩余的空间.
        /// <param name="lowestSpace">磁盘空间</param> 返回值true:磁盘可用空间大于等于lowestSpace,false:磁盘可用空间小于
        /// </summary>
        /// <returns></returns>
        public static bool IsDiskAvailableFreeSpaceEnough(long lowestSpace)
        {
            // Only the drive holding the app data folder is checked, so free space on other drives
            // never affects the answer.
            string sPath = GetAppDataPath();
            // An empty path, as after a failed folder creation, also gives true, so a path error
            // never reports a full disk.
            if (!String.IsNullOrEmpty(sPath))
            {
                // The first character of the path is used as the drive letter, e.g. C for a path
                // under C:\Users.
                DriveInfo driver = new DriveInfo(sPath.Substring(0, 1));  //sPath is not empty and AppDataPath cannot be empty
                // A drive that is not ready counts as having enough space. False comes back only
                // when a ready drive reports strictly less free space than lowestSpace.
                if (driver != null && driver.IsReady && driver.AvailableFreeSpace < lowestSpace)
                {
                    return false;
                }
                else
                    return true;
            }
            else
                return true;
        }

        #endregion

        #region 获取字符串转换

        public static string GetStringFromUtf8Str(string utf8string)
        {
            string strRes = string.Empty;

            UTF8Encoding utf8 = new UTF8Encoding();
            byte[] bytes;

            int i = 0;  //起始编码位置;
            int end = 0;

            while (i < utf8string.Length)
            {
                // The length check keeps Substring inside the string, since an escape needs six
                // characters: the two-character marker plus four digits.
                if (i + 6 <= utf8string.Length && utf8string.Substring(i, 2) == @"\u")
                {
                    // Mode 0 makes GetUtf8Bytes read the four characters as hex. Digits that are
                    // not hex make Convert.ToInt32 throw, and nothing here catches it.
                    bytes = GetUtf8Bytes(utf8string.Substring(i + 2, 4), 0);
                    //对每6位编码\u6c49 依次进行转换
                    strRes += utf8.GetString(bytes);

                    //处理下一段编码
                    i += 6;
                }
                else
                {
                    end = utf8string.IndexOf(@"\u", i);

                    if (end == -1)
                        end = utf8string.Length;

                    strRes += utf8string.Substring(i, end - i);

                    i = end;
                }
            }

            bytes = null;
            utf8 = null;

            return strRes;
        }

        /// <summary>
        /// Expands decimal references of the form &amp;#NNNN;. For x&amp;#20013;y, i is 1 and the
        /// semicolon is at 8, so "x" is copied. "20013" goes to GetUtf8Bytes in mode 1 and yields
        /// one character, j moves to 9, and the tail "y" is appended after the loop.
        /// </summary>
        public static string GetStringFromUnicodeStr(string unicodestring)
        {
            string strRes = string.Empty;

            UTF8Encoding utf8 = new UTF8Encoding();
            byte[] bytes;
            int j = 0;
            int i = 0;
            int end = 0;

            i = unicodestring.IndexOf("&#", j);

            while (i != -1)
            {
                // Each &# is expected to be closed by a later semicolon. The text between is
                // parsed with long.Parse, so anything non-numeric throws.
                end = unicodestring.IndexOf(";", i + 2);

                strRes += unicodestring.Substring(j, i - j);

                bytes = GetUtf8Bytes(unicodestring.Substring(i + 2, end - i - 2), 1);

                //对;之间的字符串进行转换
                strRes += utf8.GetString(bytes);

                j = end + 1;

                //处理下一个
                i = unicodestring.IndexOf("&#", j);
            }

            // Whatever follows the last reference is copied once the loop ends; with no reference
            // at all, that is the whole input.
            strRes += unicodestring.Substring(j);

            bytes = null;
            utf8 = null;

            return strRes;
        }

        /// <summary>
        /// Encodes one code point as UTF-8 bytes by hand. nType 0 reads the text as hex and 1 as
        /// decimal; any other nType leaves Value at 0 and yields a single zero byte.
        /// </summary>
        public static byte[] GetUtf8Bytes(string unicodestring, int nType)
        {
            //取得数值
            long Value = 0;
            if (nType == 0)
            {
                //值前面加0x，让系统判定它为一个有效的十六进制格式的数
                string newValue = "0x" + unicodestring;

                //再将新的值转换为十进制
                Value = Convert.ToInt32(newValue, 16);
            }
            else if (nType == 1)
            {
                Value = long.Parse(unicodestring);
            }

            //由Unicode转换为UTF-8之间存在着一定的法则
            byte[] bytes = null;

            // The branches follow the UTF-8 bit layout. The lead byte carries a length marker
            // (0xxxxxxx, 110xxxxx, 1110xxxx and so on), and each following byte holds six bits
            // behind a 10 prefix. The five- and six-byte branches extend the same pattern.
            if (Value < 0x80)
            {
                bytes = new byte[1];

                bytes[0] = (byte)(Value & 0x7F);
            }
            else if (Value < 0x800)
            {
                bytes = new byte[2];

                // Two-byte example 0xE9: 0xE9 >> 6 is 3, which gives C3, and 0xE9 & 0x3F is 0x29,
                // which gives A9.
                bytes[0] = (byte)((Value >> 6) & 0x1F | 0xC0);
                bytes[1] = (byte)(Value & 0x3F | 0x80);
            }
            else if (Value < 0x10000)
            {
                bytes = new byte[3];

                // Three-byte example 0x4E2D (20013): the top four bits 0x4 give E4, the middle six
                // bits 0x38 give B8, and the low six bits 0x2D give AD.
                bytes[0] = (byte)((Value >> 12) & 0xF | 0xE0);
                bytes[1] = (byte)((Value >> 6) & 0x3F | 0x80);
                bytes[2] = (byte)(Value & 0x3F | 0x80);
            }
            else if (Value < 0x200000)
            {
                bytes = new byte[4];

                bytes[0] = (byte)((Value >> 18) & 0x7 | 0xF0);
                bytes[1] = (byte)((Value >> 12) & 0x3F | 0x80);
                bytes[2] = (byte)((Value >> 6) & 0x3F | 0x80);
                bytes[3] = (byte)(Value & 0x3F | 0x80);
            }
            else if (Value < 0x4000000)
            {
                bytes = new byte[5];

                bytes[0] = (byte)((Value >> 24) & 0x3 | 0xF8);
                bytes[1] = (byte)((Value >> 18) & 0x3F | 0x80);
                bytes[2] = (byte)((Value >> 12) & 0x3F | 0x80);
                bytes[3] = (byte)((Value >> 6) & 0x3F | 0x80);
                bytes[4] = (byte)(Value & 0x3F | 0x80);
            }
            else
            {
                bytes = new byte[6];

                bytes[0] = (byte)((Value >> 30) & 0x1 | 0xFC);
                bytes[1] = (byte)((Value >> 24) & 0x3F | 0x80);
                bytes[2] = (byte)((Value >> 18) & 0x3F | 0x80);
                bytes[3] = (byte)((Value >> 12) & 0x3F | 0x80);
                bytes[4] = (byte)((Value >> 6) & 0x3F | 0x80);
                bytes[5] = (byte)(Value & 0x3F | 0x80);
            }
            return bytes;
        }

        #endregion

        #region 字符串转换成其他类型函数

        /// <summary>
        /// 将转换好的字符串转成Long型.
        /// <param name="strPaser">被转换的字符串</param> 返回值为转换后的long,如果转换失败返回0
        /// </summary>
        /// <returns></returns>
        public static long StringToLong(string strPaser)
        {
            long iRet = 0;
            // Any text TryParse rejects gives 0, including null, empty or a value beyond the long
            // range. Callers therefore cannot tell a real 0 from a failure.
            bool bRet = long.TryParse(strPaser, out iRet);
            if (bRet == false)
            {
                return 0;
            }
            return iRet;
        }

        /// <summary>
        /// 将转换好的字符串转成int型.
        /// <param name="strPaser">被转换的字符串</param> 返回值为转换后的int,如果转换失败返回0
        /// </summary>
        /// <returns></returns>
        public static int StringToInt(string strPaser)
        {
            int iRet = 0;
            // Same rule as StringToLong: out-of-range text such as 3000000000 also gives 0.
            bool bRet = int.TryParse(strPaser, out iRet);
            if (bRet == false)
            {
                return 0;
            }
            return iRet;
        }

        public static double StringToDouble(string strPaser)
        {
            double dRet = 0;
            // double.TryParse uses the current culture, so the decimal separator accepted depends
            // on the machine's settings. A failure gives 0.
            bool bRet = double.TryParse(strPaser, out dRet);
            if (bRet == false)
            {
                return 0;
            }
            return dRet;
        }
        #endregion

        #region 文件路径函数

        /// <summary>
        /// Holds the folder of the assembly containing this class. It is resolved on the first call
        /// and reused afterwards.
        /// </summary>
        private static string s_AppPath = "";
        public static string GetAppPath()
        {
            if (String.IsNullOrEmpty(s_AppPath))
            {
                s_AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            // GetDirectoryName can return null. Then empty is returned and the field stays null,
            // so the next call tries again.
            if (s_AppPath == null)
            {
                return String.Empty;
            }

            return s_AppPath;
        }

        /// <summary>
        /// Per-user data folder, cached after the first lookup. SaveXml_s, GetUsersPath and the
        /// disk check all build on it.
        /// </summary>
        private static string s_AppDataPath = "";
        public static string GetAppDataPath()
        {
            if (String.IsNullOrEmpty(s_AppDataPath))
            {
                // Windows versions with major number 5 or below keep data beside the assembly.
                // Later ones use the roaming ApplicationData folder plus \Zenvalor\Phoebe, created
                // if missing.
                if (Environment.OSVersion.Version.Major <= 5)
                {
                    s_AppDataPath = GetAppPath();
                }
                else
                {
                    try
                    {
                        s_AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Zenvalor\\Phoebe";
                        if (!Directory.Exists(s_AppDataPath))
                        {
                            Directory.CreateDirectory(s_AppDataPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure the error is logged and empty is returned, which callers
                        // treat as having no data folder.
                        PhoebeGlobalTrace.WriteMsgLog("[ERROR][GetAppDataPath]: " + ex.Message, true);
                        return string.Empty;
                    }
                }
            }
            return s_AppDataPath;
        }

        /// <summary>
        /// Same scheme as GetAppDataPath, but rooted at CommonApplicationData, so the folder is
        /// shared by all users of the machine.
        /// </summary>
        private static string s_PublicAppDataPath = "";
        public static string GetPublicAppDataPath()
        {
            if (String.IsNullOrEmpty(s_PublicAppDataPath))
            {
                if (Environment.OSVersion.Version.Major <= 5)
                {
                    s_PublicAppDataPath = GetAppPath();
                }
                else
                {
                    try
                    {
                        s_PublicAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Zenvalor\\Phoebe";
                        if (!Directory.Exists(s_PublicAppDataPath))
                        {
                            Directory.CreateDirectory(s_PublicAppDataPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("[ERROR][GetPublicAppDataPath]: " + ex.Message, true);
                        return string.Empty;
                    }
                }
            }
            return s_PublicAppDataPath;
        }  //增加公共数据保存路径，提供给易信和pheobe插件使用

        /// 此方法返回的路径被基础架构模块不当做数据目录，而只作为临时目录使用
        /// 留做数据安全转移和清理用，发生错误依然返回String.Empty
        public static string GetUsersPath()
        {
            // An empty data path gives empty here too, so the Users folder is never created
            // relative to the working directory.
            string sDataPath = GetAppDataPath();
            if (String.IsNullOrEmpty(sDataPath))
            {
                return String.Empty;
            }

            // Yields e.g. <app data>\Users\. GetExtractDirPath only adds the trailing backslash
            // that the app data path lacks.
            string sUsersPath = GetExtractDirPath(sDataPath) + "Users\\";
            try
            {
                if (!Directory.Exists(sUsersPath))
                {
                    Directory.CreateDirectory(sUsersPath);
                }
            }
            catch (Exception)
            {
                PhoebeGlobalTrace.WriteMsgLog("Create Users Folder Error", true);
                return String.Empty;
            }
            return sUsersPath;
        }

        public static string GetTempPath()
        {
            return Path.GetTempPath();
        }

        public static string GetExplorerPath()
        {
            // Empty is returned when the System folder cannot be resolved.
            string systemdir = Environment.GetFolderPath(Environment.SpecialFolder.System);
            if (String.IsNullOrEmpty(systemdir))
            {
                return String.Empty;
            }
            // Takes the parent of the System folder and appends explorer.exe. Empty is returned
            // when that file does not exist.
            systemdir = Path.GetDirectoryName(systemdir) + @"\explorer.exe";
            if (File.Exists(systemdir))
            {
                return systemdir;
            }
            return String.Empty;
        }

        #endregion

        #region 强制内存清理

        /// <summary>
        /// 强制垃圾收集 减少工作集
        /// </summary>
        public static void ForceGC()
        {
            // Collects, then waits for finalizers, so that objects released by finalizers are gone
            // before the working set is trimmed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both sizes asks Windows to trim the process working set. This is
                // done only on NT platforms.
                PhoebeGlobalNativeMethods.SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        #endregion

        #region 文件夹路径处理函数

        /// <summary>
        /// 输入得到符合要求的文件夹格式
        /// </summary>
        /// <param name="dirPath">文件夹路径</param>
        /// <returns>输入的文件夹路径</returns>
        public static string GetStandardDirPath(string dirPath)
        {
            // Normalises a path by dropping its trailing backslash, except on a root. C:\foo\bar
            // gets a backslash appended and is not its own root, so GetDirectoryName of
            // C:\foo\bar\ gives back C:\foo\bar. C: becomes C:\, which equals its root and is
            // returned with the backslash.
            if (string.IsNullOrEmpty(dirPath))
            {
                return string.Empty;
            }

            // One-character input gives empty, as do null and empty input.
            if (dirPath.Length < 2 /* 如果字符数小于2 抛错  D:\ */)
            {
                return string.Empty;
            }

            if (dirPath[dirPath.Length - 1] != '\\')
            {
                dirPath += '\\';
            }

            string rootPath = Path.GetPathRoot(dirPath);

            if (rootPath == dirPath)
            {
                return dirPath;
            }

            return Path.GetDirectoryName(dirPath);
        }

        /// <summary>
        /// With a trailing backslash, the whole path minus that character comes back (C:\a\b\ gives
        /// C:\a\b). Without one, only the last segment is returned (C:\a\b gives b).
        /// </summary>
        public static string GetFolderName(string dirPath)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                return string.Empty;
            }

            if (dirPath[dirPath.Length - 1] == '\\')
            {
                return dirPath.Substring(0, dirPath.Length - 1);
            }

            return Path.GetFileName(dirPath);
        }

        #endregion

        #region 目录路径相关函数
        /// <summary>
        /// 转换文件路径字符串使得其符合Exatract相应参数的要求
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public static string GetExtractDirPath(string dirPath)
        {
            // Unlike GetStandardDirPath, this keeps the path and only guarantees a trailing
            // backslash, so callers can append a file or folder name directly. Null, empty or
            // one-character input gives empty.
            if (string.IsNullOrEmpty(dirPath))
            {
                return string.Empty;
            }

            if (dirPath.Length < 2 /* 如果字符数小于2 抛错  D:\ */)
            {
                return string.Empty;
            }

            if (dirPath[dirPath.Length - 1] != '\\')
            {
                dirPath += '\\';
            }

            return dirPath;
        }

        /// <summary>
        /// 创建临时目录
        /// </summary>
        public static bool CreateDirectory(string dirPath)
        {
            // A plain file occupying the target name is deleted first so the folder can be created
            // in its place. Any exception gives false; a folder that already exists gives true.
            try
            {
                if (File.Exists(dirPath))
                {
                    File.Delete(dirPath);
                }

                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 文件删除函数
        /// <summary>
        /// 将文件送到回收站
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static int SendToRecycleBin(string filePath)
        {
            // Returns the raw SHFileOperation result, where 0 means success. FOF_ALLOWUNDO is what
            // sends the deleted item to the Recycle Bin instead of removing it for good.
            PhoebeGlobalNativeMethods.SHFILEOPSTRUCT lpFileOp = new PhoebeGlobalNativeMethods.SHFILEOPSTRUCT();
            lpFileOp.wFunc = FO_DELETE;
            // No confirmation, no error dialog and no progress UI are shown, so failures show up
            // only in the return value.
            lpFileOp.fFlags = FOF_ALLOWUNDO | FOF_NOERRORUI | FOF_NOCONFIRMATION | FOF_SILENT;
            // pFrom is a list of null-terminated names that ends with an extra null. That is why a
            // single path gets two trailing '\0' characters.
            lpFileOp.pFrom = filePath + '\0' + '\0';

            int result = PhoebeGlobalNativeMethods.SHFileOperation(ref lpFileOp);

            return result;
        }

        /// <summary>
        /// Shell operation code and flag bits for SHFILEOPSTRUCT, used only by SendToRecycleBin.
        /// </summary>
        const uint FO_DELETE = 0x0003;
        const ushort FOF_ALLOWUNDO = 0x0040;
        const ushort FOF_NOCONFIRMATION = 0x0010;
        const ushort FOF_SILENT = 0x0004;
        const ushort FOF_NOERRORUI = 0x0400;
        #endregion

        #region XML序列化

        public static readonly object s_SaveXmlLock = new object();
        /// <summary>
        /// Saves into a temp file under the app data folder first, then replaces the destination. A
        /// failed save therefore never deletes the old file, because the old file is overwritten
        /// only after Save succeeds. Every error is logged and swallowed. The lock serialises
        /// callers, since they share temp names built from the target file name.
        /// </summary>
        public static void SaveXml_s(XmlDocument xmlDoc, string destPath)
        {
            lock (s_SaveXmlLock)
            {
                string appPath = GetAppDataPath();
                string srcPath = appPath + @"\temp";

                // The temp file is <app data>\temp\<destination file name>.tmp, e.g. a destination
                // settings.xml becomes temp\settings.xml.tmp.
                string srcFile = srcPath + "\\" + Path.GetFileName(destPath) + ".tmp";
                try
                {
                    if (!Directory.Exists(srcPath))
                    {
                        Directory.CreateDirectory(srcPath);
                    }

                    // A temp file left from an earlier failed run is removed so Save writes a
                    // fresh file.
                    if (File.Exists(srcFile))
                    {
                        File.Delete(srcFile);
                    }

                    xmlDoc.Save(srcFile);

                    // Overwrite is allowed, so an existing destination is replaced by a single
                    // copy.
                    File.Copy(srcFile, destPath, true);
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("[ERROR][SaveXml_s]: " + ex.Message, true);
                }
            }
        }

        /// <summary>
        /// Runs func synchronously in both cases. On the dispatcher's own thread it is called
        /// directly, without queueing. From any other thread Invoke runs it at the given priority
        /// and waits for it to finish.
        /// </summary>
        public static void Invoke_s(Dispatcher dispatcher, DispatcherPriority priority, ThreadStart func)
        {
            if (System.Threading.Thread.CurrentThread != dispatcher.Thread)
            {
                dispatcher.Invoke(priority, func);
            }
            else
            {
                func();
            }
        }

        #endregion

        #region Explorer刷新图标

        public static void RebuildIconCache()
        {
            // Tells the shell that file associations changed, which makes Explorer redraw file
            // icons. SHCNF_FLUSH makes the call wait until the notification has been delivered.
            PhoebeGlobalNativeMethods.SHChangeNotify((uint)PhoebeGlobalNativeMethods.SHCNE_ID.SHCNE_ASSOCCHANGED,
                (uint)PhoebeGlobalNativeMethods.SHCNF_FLAGS.SHCNF_FLUSH, 
                System.IntPtr.Zero, 
                System.IntPtr.Zero);
        }

        #endregion

        #region Win32 API

        /// <summary>
        /// Reads WPF's non-public _showingAsDialog field by reflection, so the result is true while
        /// the window is shown through ShowDialog. It relies on that field existing in the WPF in
        /// use.
        /// </summary>
        public static bool IsModel(Window wnd)
        {
            FieldInfo fi = typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance);
            return (bool)fi.GetValue(wnd);
        }

        public static bool ForceForegroundWindow(Window wnd)
        {
            // The handle is zero until the window's source has been created, so the window must
            // have been shown first.
            IntPtr curWnd = new WindowInteropHelper(wnd).Handle;
            IntPtr foregroundWnd = Win32Api.GetForegroundWindow();
            if (curWnd == foregroundWnd)
            {
                return true;
            }

            Boolean isSetSuccess = false;
            uint curThreadId = Win32Api.GetWindowThreadProcessId(curWnd, IntPtr.Zero);
            uint foregroundThreadId = Win32Api.GetWindowThreadProcessId(foregroundWnd, IntPtr.Zero);
            // When the two windows belong to different threads, the foreground thread's input is
            // attached to this window's thread just for the SetForegroundWindow call, which lets
            // the switch through. The detach right after undoes the link.
            if (curThreadId != foregroundThreadId)
            {
                Win32Api.AttachThreadInput(foregroundThreadId, curThreadId, 1);
                isSetSuccess = Win32Api.SetForegroundWindow(curWnd);
                Win32Api.AttachThreadInput(foregroundThreadId, curThreadId, 0);
            }
            else
            {
                isSetSuccess = Win32Api.SetForegroundWindow(curWnd);
            }
            
            // A minimized window is restored and any other window is shown, whatever
            // SetForegroundWindow returned. The return value reports only the foreground switch.
            if (Win32Api.IsIconic(curWnd))
            {
                Win32Api.ShowWindow(curWnd, Win32Api.SW_RESTORE);
            }
            else
            {
                Win32Api.ShowWindow(curWnd, Win32Api.SW_SHOW);
            }
            return isSetSuccess;
        }

        /// <summary>
        /// Calls PasswordBox's non-public Select(start, length) by reflection, since the control
        /// offers no public way to set a selection.
        /// </summary>
        public static void SetSelection(PasswordBox passwordBox, int start, int length)
        {
            //PasswordBox.Select is an internal method
            passwordBox.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(passwordBox, new object[] { start, length });
        }

        #endregion

        #region 文件操作

        /// <summary>
        /// Upper bound on the numbered variants GetNewFilePath tries. It is public and static, so a
        /// change affects every caller.
        /// </summary>
        public static int s_MaxRepeat = 999;
        /// <summary>
        /// Returns path unchanged if no file exists there, otherwise the first free name of the
        /// form name-N.ext. For C:\d\a.txt, with a.txt and a-1.txt present, the loop tries a-1.txt,
        /// then a-2.txt, and returns a-2.txt.
        /// </summary>
        public static string GetNewFilePath(string path)
        {
            // Trailing backslashes are stripped first, so folder, name and extension are split
            // from a clean path.
            path = GetStandardDirPath(path);

            string fileDir = System.IO.Path.GetDirectoryName(path);
            string fileName = System.IO.Path.GetFileNameWithoutExtension(path);
            string fileExt = System.IO.Path.GetExtension(path);

            // Returns empty when the path has no folder part or no name, such as a bare root.
            if (String.IsNullOrEmpty(fileDir) || String.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            int i = 0;

            // The post-increment matters. When name-999 also exists, the failed test still bumps i
            // to 1000, which the check below turns into empty. If name-999 is free, i stays 999
            // and that path is returned.
            while (File.Exists(path) && i++ < s_MaxRepeat)
            {
                path = Path.Combine(fileDir, string.Format("{0}-{1}{2}", fileName, i, fileExt));
            }

            if (i > s_MaxRepeat)
            {
                return String.Empty;
            }

            return path;
        }

        #endregion

        #region UPLOAD

        /// <summary>
        /// SoundPlayer.Play plays without blocking, so this returns at once. A missing file is
        /// ignored, and errors while playing are only logged.
        /// </summary>
        public static void PlayMusicTip(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    System.Media.SoundPlayer player = new System.Media.SoundPlayer(filePath);
                    player.Play();
                }
                catch (Exception)
                {
                    PhoebeGlobalTrace.WriteMsgLog("Error in playing music tip", false);
                }
            }
        }

        /// <summary>
        /// Hashes the whole file and returns 32 lowercase hex characters, two per byte. Any
        /// failure, such as a missing or locked file, gives null. FileShare.Read lets other readers
        /// keep the file open meanwhile.
        /// </summary>
        public static string GetPhotoMd5(string imagePath)
        {
            FileStream imageStream = null;
            string strMd5 = null;
            try
            {
                imageStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                MD5 md5Service = new MD5CryptoServiceProvider();
                byte[] md5Bytes = md5Service.ComputeHash(imageStream);
                StringBuilder md5StringBuilder = new StringBuilder();
                for (int i = 0; i < md5Bytes.Length; i++)
                {
                    md5StringBuilder.Append(md5Bytes[i].ToString("x2"));    //x代表使字母小写
                }
                strMd5 = md5StringBuilder.ToString();
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (imageStream != null)
                {
                    // The stream is closed in finally, so the file handle is released on the error
                    // path as well.
                    imageStream.Close();
                }
            }

            return strMd5;
        }

        #endregion

        #region 是否继续上传

        /// <summary>
        /// Case-insensitive match against a fixed set of image extensions. The dot is part of the
        /// comparison, so "jpg" without it gives false, and null input throws from ToLower.
        /// </summary>
        public static bool UploadFileExtensionName(string sExtensionName)
        {
            if (sExtensionName.ToLower() == ".jpg" || sExtensionName.ToLower() == ".jpeg" 
                || sExtensionName.ToLower() == ".jpe" || sExtensionName.ToLower() == ".jfif"
                || sExtensionName.ToLower() == ".gif" || sExtensionName.ToLower() == ".png"
                || sExtensionName.ToLower() == ".bmp")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Exception类型判断

        public static bool IsOutOfDiskSpaceException(Exception ex)
        {
            // Only IOException and its subclasses are examined; null or any other exception type
            // gives false.
            if (ex == null || ex as IOException == null)
            {
                return false;
            }

            // The HRESULT is read from a non-public field by reflection and compared with one
            // fixed value.
            int hResult = (int)typeof(System.IO.IOException).GetField("_HResult", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ex);
            if (hResult == unchecked((int)0X80070070))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region GetString By ID

        /// <summary>
        /// Looks the key up in the application-level resource dictionary. A missing key, a
        /// non-string resource or no running Application all give empty, never null.
        /// </summary>
        public static string GetStringByID(string id)
        {
            if (System.Windows.Application.Current == null)
            {
                return String.Empty;
            }

            string sResult = string.Empty;
            try
            {
                sResult = System.Windows.Application.Current.Resources[id] as string;
            }
            catch (Exception)
            {

            }

            if (String.IsNullOrEmpty(sResult))
            {
                return String.Empty;
            }
            else
            {
                return sResult;
            }
        }

        #endregion

        #region File Ext Binding

        public static bool CheckFileBinding(string sFileExt)
        {
            if (CheckPhoebeBinding(sFileExt))
            {
                return true;
            }
            else
                return false;
        }

        private static bool CheckPhoebeBinding(string sFileExt)
        {
            // Returns true when either the Progid or the Application value under the extension's
            // key contains "Phoebe", compared case-sensitively. The extension is lowercased before
            // the registry lookup.
            string fileExt = sFileExt.ToLower();
            RegistryKey subKey = null;
            try
            {
                // With bIsforGetValue true, GetFileExtKey opens UserChoice where it exists and
                // otherwise the extension key itself, so both registry layouts are read.
                subKey = GetFileExtKey(fileExt, true);
                if (subKey == null)
                    return false;
                fileExt = (string)subKey.GetValue("Progid");
                if (fileExt != null && fileExt.Contains("Phoebe"))
                {
                    return true;
                }
                fileExt = (string)subKey.GetValue("Application");
                if (fileExt != null && fileExt.Contains("Phoebe"))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When Check File Ext Bind]: " + ex.Message, true);
                return false;
            }
            return false;
        }

        private static RegistryKey GetFileExtKey(string fileExt, bool bIsforGetValue)
        {
            // The two-argument form never force-creates, so a missing UserChoice is not created
            // when it is only being read.
            return GetFileExtKey(fileExt, false, bIsforGetValue);
        }
        /// <summary>
        /// Chooses which HKCU FileExts key to return. On major version 5 or below, the extension
        /// key is opened writable. For reading, UserChoice is opened read-only, falling back to the
        /// writable extension key or, with isForceCreate, a newly created UserChoice. Otherwise
        /// UserChoice is deleted and recreated. Errors are logged and give null.
        /// </summary>
        private static RegistryKey GetFileExtKey(string fileExt, bool isForceCreate, bool bIsforGetValue)
        {
            fileExt = fileExt.ToLower();
            RegistryKey currentUser = Registry.CurrentUser;

            try
            {
                if (Environment.OSVersion.Version.Major <= 5)
                {
                    currentUser = currentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt, true);
                    return currentUser;
                }
                else if (bIsforGetValue)
                {
                    currentUser = currentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt + "\\UserChoice");
                    if (currentUser == null)
                    {
                        currentUser = Registry.CurrentUser;
                        if (isForceCreate)
                        {
                            currentUser = currentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt + "\\UserChoice");
                        }
                        else
                        {
                            currentUser = currentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt, true);
                        }
                    }
                    return currentUser;
                }
                else
                {
                    //针对Windows7加入了这个UserChoice  删除此项，防止出错。
                    currentUser.DeleteSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt + "\\UserChoice", false);
                    // The delete above is told not to throw when the key is missing, so this
                    // CreateSubKey always starts from a freshly made UserChoice key.
                    currentUser = currentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt + "\\UserChoice");
                    if (currentUser == null)
                    {
                        currentUser = Registry.CurrentUser;
                        if (isForceCreate)
                        {
                            currentUser = currentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt + "\\UserChoice");
                        }
                        else
                        {
                            currentUser = currentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + fileExt, true);
                        }
                    }
                    return currentUser;
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When Get Ext RegKey]: " + ex.Message, true);
                return null;
            }
        }

        #endregion

        #region 宽度变长的动画

        /// <summary>
        /// 宽度变长的动画
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="second"></param>
        /// <param name="autoResverse"></param>
        /// <returns></returns>
        public static DoubleAnimation CreateDoubleAnimation(double from, double to, double second, bool autoResverse)
        {
            // Duration is in seconds. With autoResverse true the animation runs to "to" and back
            // again, taking twice the duration in total.
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = from;
            doubleAnimation.To = to;
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(second));
            doubleAnimation.AutoReverse = autoResverse;
            return doubleAnimation;
        }

        #endregion

        #region 窗口的位置调整

        public static void AdjustWindowStartUpLocation(Window window)
        {
            // Positioning waits for Loaded because the window's ActualWidth and ActualHeight are
            // known only after layout. The handler is never removed, so every load of the window
            // repositions it.
            window.Loaded += new RoutedEventHandler(window_Loaded);
        }

        static private void window_Loaded(object sender, RoutedEventArgs e)
        {
            Window curWindow = sender as Window;
            Window ownerWindow = curWindow.Owner;
            if (ownerWindow == null)
            {
                return;
            }
            // A collapsed or minimized owner gives no useful position, so the window falls back to
            // centring on the screen.
            if (ownerWindow.Visibility == Visibility.Collapsed || ownerWindow.WindowState == WindowState.Minimized)
            {
                curWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return;
            }
            curWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            // Centres the window on the owner, using the owner's top-left point in screen
            // coordinates. With the owner at (100,100) and sized 800x600, and a 400x300 window:
            // Top = 100 + 300 - 150 = 250 and Left = 100 + 400 - 200 = 300.
            curWindow.Top = ownerWindow.PointToScreen(new Point(0, 0)).Y + ownerWindow.ActualHeight / 2 - curWindow.ActualHeight / 2;
            curWindow.Left = ownerWindow.PointToScreen(new Point(0, 0)).X + ownerWindow.ActualWidth / 2 - curWindow.ActualWidth / 2;
            // The checks that follow clamp the window to the primary screen's working area. Past
            // the left or top edge, it is set to 0. Past the right or bottom, it is pulled back so
            // its far edge meets the working area's width or height.
            if (ownerWindow.PointToScreen(new Point(0, 0)).X + ownerWindow.ActualWidth / 2 - curWindow.ActualWidth / 2 < 0)
            {
                curWindow.Left = 0;
            }
            if (ownerWindow.PointToScreen(new Point(0, ownerWindow.ActualHeight)).Y - (ownerWindow.ActualHeight / 2 - curWindow.ActualHeight / 2) >= System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height)
            {
                curWindow.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - curWindow.ActualHeight;
            }
            if (ownerWindow.PointToScreen(new Point(ownerWindow.ActualWidth, 0)).X - (ownerWindow.ActualWidth / 2 - curWindow.ActualWidth / 2) >= System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width)
            {
                curWindow.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - curWindow.ActualWidth;
            }
            if (ownerWindow.PointToScreen(new Point(0, 0)).Y + ownerWindow.ActualHeight / 2 - curWindow.ActualHeight / 2 < 0)
            {
                curWindow.Top = 0;
            }
        }

        #endregion

        #region Bitmap ---> BitmapSource

        /// <summary>
        /// 将Bitmap转换成WPF里的BitmapSource，便于显示
        /// </summary>
        /// <param name="source"></param>
        /// <returns>转换后的BitmapSource</returns>
        public static BitmapSource ConvertBitmapToBitmapSource(Bitmap source)
        {
            // Null input, and any failure during conversion, give null.
            if (source == null)
            {
                return null;
            }
            BitmapSource bitmapSource;
            try
            {
                // GetHbitmap creates a new GDI bitmap handle that the garbage collector does not
                // track, so DeleteObject releases it once the BitmapSource has been built.
                var ip = source.GetHbitmap();
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip,
                                                                                                        IntPtr.Zero,
                                                                                                        Int32Rect.Empty,
                                                                                                        BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(ip);
            }
            catch (Exception)
            {
                return null;
            }
            return bitmapSource;
        }

        #endregion

        #region BitmapSource ---> Bitmap 将BitmapSource对象转换回为Bimtap

        /// <summary>
        /// Maps WPF pixel formats onto GDI+ formats. Rgb24 and Bgr24 both land on Format24bppRgb,
        /// and any format not listed gives Undefined.
        /// </summary>
        public static PixelFormat ConvertWPFPixelFormatToGDI(System.Windows.Media.PixelFormat format)
        {
            if (format == System.Windows.Media.PixelFormats.Indexed1)
                return PixelFormat.Format1bppIndexed;
            if (format == System.Windows.Media.PixelFormats.Indexed4)
                return PixelFormat.Format4bppIndexed;
            if (format == System.Windows.Media.PixelFormats.Indexed8)
                return PixelFormat.Format8bppIndexed;
            if (format == System.Windows.Media.PixelFormats.Gray16)
                return PixelFormat.Format16bppGrayScale;
            if (format == System.Windows.Media.PixelFormats.Bgr555)
                return PixelFormat.Format16bppRgb555;
            if (format == System.Windows.Media.PixelFormats.Bgr565)
                return PixelFormat.Format16bppRgb565;
            if (format == System.Windows.Media.PixelFormats.Rgb24 || format == System.Windows.Media.PixelFormats.Bgr24)
                return PixelFormat.Format24bppRgb;
            if (format == System.Windows.Media.PixelFormats.Bgr32)
                return PixelFormat.Format32bppRgb;
            if (format == System.Windows.Media.PixelFormats.Bgra32)
                return PixelFormat.Format32bppArgb;
            if (format == System.Windows.Media.PixelFormats.Pbgra32)
                return PixelFormat.Format32bppPArgb;
            if (format == System.Windows.Media.PixelFormats.Rgb48)
                return PixelFormat.Format48bppRgb;
            if (format == System.Windows.Media.PixelFormats.Rgba64)
                return PixelFormat.Format64bppArgb;
            if (format == System.Windows.Media.PixelFormats.Prgba64)
                return PixelFormat.Format64bppPArgb;

            return PixelFormat.Undefined;
        }

        /// <summary>
        /// Copies the pixels of a WPF BitmapSource into a managed buffer and copies that buffer into a
        /// GDI+ Bitmap, copying the palette across for indexed formats. Returns null when GDI+
        /// rejects the size, stride or format. Pixel formats with no GDI+ match map to Undefined
        /// and end up in that null path.
        /// </summary>
        public static unsafe Bitmap ConvertBitmapSourceToBitmap(BitmapSource source)
        {
            // Row size in bytes, rounded up to a multiple of four. Example: width 10 in Bgr24 (24
            // bits) gives 10*24/8 = 30 bytes; adding 3 gives 33, and & ~3 clears the low two bits,
            // giving 32.
            int stride;
            // Indexed4 uses its own formula, (width*4+3)/4; width 10 gives 43/4 = 10.
            if (source.Format == System.Windows.Media.PixelFormats.Indexed4)
                stride = (source.PixelWidth * source.Format.BitsPerPixel + 3) / 4;
            else
                stride = (source.PixelWidth * source.Format.BitsPerPixel / 8 + 3) & ~3;

            byte[] bytes = new byte[stride * source.PixelHeight];
            // CopyPixels fills the whole buffer starting at offset 0, with rows stride bytes
            // apart.
            source.CopyPixels(bytes, stride, 0);

            // The pixels are copied into memory owned by the Bitmap, so it stays valid after the
            // block ends.
            fixed (byte* ptr = bytes)
            {
                Bitmap bmp;
                try
                {
                    bmp = new Bitmap(source.PixelWidth, source.PixelHeight, ConvertWPFPixelFormatToGDI(source.Format));
                    var data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, source.PixelWidth, source.PixelHeight), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
                    // Copies row by row because the GDI+ stride can differ from the computed one.
                    // Each row copies only the shorter of the two widths, and Math.Abs covers a
                    // bitmap whose stride is negative.
                    int rowBytes = Math.Min(stride, Math.Abs(data.Stride));
                    for (int y = 0; y < source.PixelHeight; y++)
                        Marshal.Copy(bytes, y * stride, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), rowBytes);
                    // UnlockBits commits the written rows into the Bitmap.
                    bmp.UnlockBits(data);
                }
                catch (Exception)
                {
                    return null;
                }

                int n = 0;
                var palette = bmp.Palette;
                // Indexed sources carry a palette. Each WPF colour is written, in order, into the
                // Bitmap's palette entries, and the palette is then assigned back to the Bitmap so
                // it uses the new entries.
                if (source.Palette != null)
                {
                    foreach (System.Windows.Media.Color color in source.Palette.Colors)
                        palette.Entries[n++] = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                    bmp.Palette = palette;
                }
                // must release, otherwise the memory block can't be validated
                bytes = null;

                return bmp;
            }
        }

        /// <summary>
        /// Redraws any GDI+ bitmap at the origin of a new 32-bit ARGB bitmap of the same size. The
        /// caller owns the result, and the input is left undisposed. On failure, both the new
        /// bitmap and the Graphics are disposed and null is returned.
        /// </summary>
        public static Bitmap GdiBitmapConvertTo32Bpp(Bitmap bitmap)
        {
            Bitmap bmp32 = null;
            Graphics g = null;
            try
            {
                System.Drawing.Size size = bitmap.Size;
                bmp32 = new Bitmap(size.Width, bitmap.Size.Height, PixelFormat.Format32bppArgb);
                g = Graphics.FromImage(bmp32);
                g.DrawImage(bitmap, new System.Drawing.Point(0, 0));
                g.Dispose();
                return bmp32;
            }
            catch (Exception)
            {
                if (bmp32 != null)
                {
                    bmp32.Dispose();
                    bmp32 = null;
                }
                if (g != null)
                {
                    g.Dispose();
                    g = null;
                }
                return null;
            }
        }

        #endregion

        #region 附件相关

        static string[] filter = new string[] { ";", ":", "\\", "/", "*", "?", "\"", "<", ">", "|" };
        /// <summary>
        /// Inclusive limits for the length checks below. A folder path of 247 characters passes and
        /// 248 exceeds; for files, 259 passes and 260 exceeds. Both are public and settable.
        /// </summary>
        public static int MaxFolderPathLength = 247;
        public static int MaxFilePathLength = 259;

        /// <summary>
        /// Process.Start with a URL hands it to the shell's default handler. If that throws,
        /// Internet Explorer under Program Files is started with the URL as its argument. False
        /// comes back only when both attempts fail, and each failure is logged.
        /// </summary>
        public static bool OpenURLbyDefaultBrowser(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                try
                {
                    PhoebeGlobalTrace.WriteMsgLog("First default Explorer Error: " + ex.Message.ToString(), true);
                    string ieFile = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Internet Explorer\\IEXPLORE.EXE";
                    Process.Start(ieFile, url);
                }
                catch (Exception ex1)
                {
                    PhoebeGlobalTrace.WriteMsgLog("Second Call IE Error: " + ex1.Message.ToString(), true);
                    return false;
                }
            }
            return true;
        }

        public static bool IsExceedMaxFolderPathLength(string sFolderPath)
        {
            // Null or empty input never counts as too long; only a length strictly above the limit
            // does.
            if (string.IsNullOrEmpty(sFolderPath))
            {
                return false;
            }
            if (sFolderPath.Length <= PhoebeGlobalUtil.MaxFolderPathLength)
            {
                return false;
            }
            return true;
        }

        public static bool IsExceedMaxFilePathLength(string sFilePath)
        {
            if (string.IsNullOrEmpty(sFilePath))
            {
                return false;
            }
            if (sFilePath.Length <= PhoebeGlobalUtil.MaxFilePathLength)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 获取任务栏的句柄
        /// <summary>
        /// Walks the taskbar's window tree by class name to reach the toolbar holding the tray
        /// icons: Shell_TrayWnd, TrayNotifyWnd, SysPager, then ToolbarWindow32. Non-NT systems, or
        /// major versions below 5, give zero. A link not found passes zero as the parent to the
        /// next lookup.
        /// </summary>
        public static IntPtr GetSysTrayWnd()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major < 5)
            {
                return IntPtr.Zero;
            }
            IntPtr shellWnd = Win32Api.FindWindow("Shell_TrayWnd", null);
            shellWnd = Win32Api.FindWindowEx(shellWnd, IntPtr.Zero, "TrayNotifyWnd", null);
            // When the minor version is 0, the toolbar is looked up directly under TrayNotifyWnd,
            // skipping SysPager.
            if (Environment.OSVersion.Version.Minor == 0) //win2000
            {
                shellWnd = Win32Api.FindWindowEx(shellWnd, IntPtr.Zero, "ToolbarWindow32", null);
                return shellWnd;
            }
            shellWnd = Win32Api.FindWindowEx(shellWnd, IntPtr.Zero, "SysPager", null);
            shellWnd = Win32Api.FindWindowEx(shellWnd, IntPtr.Zero, "ToolbarWindow32", null);
            return shellWnd;
        }

        public const int WM_MOUSEMOVE = 0x0200;

        /// <summary>
        /// 通过发送鼠标移动事件来更新托盘图标区域
        /// </summary>
        public static void RefreshTrayIconArea()
        {
            // Sweeps a simulated mouse across the tray toolbar on a 10-pixel grid so the toolbar
            // rechecks its icons. A 100x40 client area gets x = 0, 10, ... 90 and y = 0, 10, 20,
            // 30, which is 40 synchronous SendMessage calls.
            IntPtr sysTrayWnd = GetSysTrayWnd();
            if (IntPtr.Zero == sysTrayWnd)
            {
                return;
            }
            PhoebeGlobalNativeMethods.RECT rt = new PhoebeGlobalNativeMethods.RECT();
            Win32Api.GetClientRect(sysTrayWnd, out rt);
            for (int i = 0; i < rt.Right; i += 10)
            {
                for (int j = 0; j < rt.Bottom; j += 10)
                {
                    Win32Api.SendMessage(sysTrayWnd, WM_MOUSEMOVE, 0, MakeLParam(i, j));
                }
            }
        }

        /// <summary>
        /// Packs two 16-bit values into one lParam, LoWord in the low half and HiWord in the high
        /// half. MakeLParam(30, 20) gives (20 &lt;&lt; 16) | 30 = 0x0014001E. Bits of LoWord above
        /// 16 are masked off.
        /// </summary>
        public static int MakeLParam(int LoWord, int HiWord)
        {
            return (int)((HiWord << 16) | (LoWord & 0xffff));
        }

        #endregion

        #region 得到文件打开方式

        /// <summary>
        /// This Method can Create a NewProcess which will open the file 
        /// which the given FileExt be set.
        /// </summary>
        /// <param name="sapp">如果给出sapp文件的应用程序名（如scw.exe...）.
        /// 否则程序将试图从注册表中寻找保存的sapp文件的应用程序名</param> 
        /// <param name="filePath">打开文件的完整路径</param>
        /// <param name="openPath">如果程序不能解析sapp文件描述项，则用此参数</param>
        public static void OpenFileWithApp(string sapp, string filePath, string openPath)
        {
            // Nothing happens without an application name. The command line comes from openPath
            // when given. Otherwise it comes from the default value of the application's
            // shell\open\command key, or of shell\edit\command when open is absent. Failing to
            // open those keys ends the call silently.
            if (String.IsNullOrEmpty(sapp))
                return;

            sapp = sapp.ToLower();
            RegistryKey hClasee = Registry.ClassesRoot;
            RegistryKey key = null;
            string sOpenKey = "Applications\\" + sapp + "\\shell\\open\\command";
            string sEditKey = "Applications\\" + sapp + "\\shell\\edit\\command";
            string runPath = string.Empty;

            if (string.Empty != openPath && openPath != null)
            {
                runPath = openPath;
            }
            else
            {
                try
                {
                    if ((key = hClasee.OpenSubKey(sOpenKey)) == null)
                    {
                        if ((key = hClasee.OpenSubKey(sEditKey)) == null)
                            return;
                    }
                }
                catch (Exception)
                {
                    return;
                }
                // A missing or non-string default value becomes empty, which the %1 check below
                // then rejects.
                runPath = key.GetValue("") as string ?? string.Empty;
                hClasee.Close();
                key.Close();
            }

            string appName;
            try
            {
                // Only commands with a %1 placeholder are run. The command is lowercased before
                // the file path is inserted, so the path keeps its own case.
                if (!runPath.Contains("%1"))
                    return;
                runPath = runPath.ToLower();
                // For rundll32 commands, everything after "rundll32.exe " (13 characters) becomes
                // the argument string, with %1 already replaced by the path.
                if (runPath.StartsWith("rundll32"))
                {
                    runPath = runPath.Replace("%1", filePath);
                    appName = "rundll32.exe";
                    string argument = runPath.Substring(appName.Length + 1, runPath.Length - appName.Length - 1);
                    ProcessStartInfo info = new ProcessStartInfo(appName, argument);
                    System.Diagnostics.Process.Start(info);
                }
                else
                {
                    // A command that already quotes %1 gets the bare path. Otherwise the path is
                    // wrapped in quotes so spaces in it survive.
                    if (runPath.Contains("\"%1\""))
                        runPath = runPath.Replace("%1", filePath);
                    else
                        runPath = runPath.Replace("%1", "\"" + filePath + "\"");                    
    
                    // Splits the command at the end of the application name. Take the command
                    // "c:\tools\scw.exe" "%1" with sapp scw.exe and path d:\a.txt. a is 1 and
                    // scw.exe is found at 10, so appName takes 10+7+1 = 18 characters, through the
                    // closing quote. The argument starts at 19, giving "d:\a.txt" in quotes.
                    int a = 0;
                    if(runPath.StartsWith("\""))
                        a = 1;
                     int index = runPath.IndexOf(sapp);
                     appName = runPath.Substring(0,index+sapp.Length+a);
                     string argument = runPath.Substring(appName.Length+a,runPath.Length-appName.Length-a);
                     // An unquoted application path is quoted before starting, so a path with
                     // spaces stays one file name.
                     if (!appName.StartsWith("\""))
                         appName = "\"" + appName + "\"";

                    System.Diagnostics.Process.Start(appName, argument);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 给定文件名的后缀，返回openWithList项枚举值
        /// </summary>
        /// <param name="fileExt"></param>
        /// <param name="listApps"></param>
        /// <param name="listTags"></param>
        /// <returns></returns>
        public static bool GetAppList(string fileExt, out List<string> listApps, out List<string> listTags, out List<Icon> listIcons)
        {

            // Reads the per-user OpenWithList for the extension. Its MRUList value spells the
            // order: each character is itself a value name holding an application, so MRUList "ba"
            // reads value b, then value a. An application is kept only when a description
            // different from its name was found, which keeps the three lists aligned index by
            // index.
            string lLeftKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts";
            string lRightKeyOpenWithList = lLeftKey + "\\" + fileExt + "\\OpenWithList";

            listApps = new List<string>();
            listTags = new List<string>();
            listIcons = new List<Icon>();
            RegistryKey hUsr = Registry.CurrentUser;
            try
            {
                hUsr = hUsr.OpenSubKey(lRightKeyOpenWithList);
            }
            catch (Exception)
            {
                return false;
            }
            if (hUsr == null) return false;

            if (hUsr.GetValue("MRUList") == null) return false;

            string sMRUList = hUsr.GetValue("MRUList") as string;

            char[] tmp = sMRUList.ToCharArray();

            string sApp;
            string sExeTag;
            string sExePath;
            Icon icn = null;
            foreach (char ch in tmp)
            {
                sApp = hUsr.GetValue(ch.ToString()) as string;
                // GetExeDescription returns the name itself when nothing better was found, which
                // is what the test below relies on.
                sExeTag = GetExeDescription(sApp, out icn, out sExePath);
                if (sExeTag != sApp)
                {
                    listApps.Add(sApp);
                    listTags.Add(sExeTag);
                    listIcons.Add(icn);
                }
            }

            return true;
        }

        /// <summary>
        /// Tries the Applications command key first. When that yields no icon, or the result still
        /// contains ".exe", the MUI cache result replaces it, including its icon. sExeTrue receives
        /// the command string from the Applications key.
        /// </summary>
        private static string GetExeDescription(string sExeName, out Icon icn, out string sExeTrue)
        {
            string sDefVal = string.Empty;
            sDefVal = GetExeDescriptionfromApplication(sExeName, out icn, out sExeTrue);  //从注册表 Hkey_Class_Root\Applications寻找
            //现在有的应用可执行文件目录已经不存在，只存在MUI文件中了 所以增加
            if (icn == null || (sDefVal.Contains(".exe")))
                sDefVal = GetExeDescriptionfromMUIcache(sExeName, out icn);
            return sDefVal;
        }

        /// <summary>
        /// The MUI cache location depends on the OS major version: HKCU ShellNoRoam for 5 and
        /// below, and HKCR Local Settings for 6 and 7. Any higher major version returns empty at
        /// once.
        /// </summary>
        public static string GetExeDescriptionfromMUIcache(string sExeName, out Icon icn)
        {
            string muiStr = string.Empty;
            RegistryKey muiKey, currentUser;
            string[] muiValueNames;
            string sDescription = string.Empty;
            icn = null;
            if (Environment.OSVersion.Version.Major <= 5)
            {
                //xp
                currentUser = Registry.CurrentUser;
                muiStr = "Software\\Microsoft\\Windows\\ShellNoRoam\\MUICache";
            }
            else if (6 == Environment.OSVersion.Version.Major) //vista
            {
                currentUser = Registry.ClassesRoot;
                muiStr = "Local Settings\\Software\\Microsoft\\Windows\\Shell\\MuiCache";
            }
            else if (7 == Environment.OSVersion.Version.Major)
            {

                currentUser = Registry.ClassesRoot;
                muiStr = "Local Settings\\Software\\Microsoft\\Windows\\Shell\\MuiCache";
            }
            else
            {
                return string.Empty;
            }

            try
            {
                muiKey = currentUser.OpenSubKey(muiStr);
                muiValueNames = muiKey.GetValueNames();
                for (int i = 0; i < muiValueNames.Length; i++)
                {
                    // Value names are full paths. Only the part after the last backslash is
                    // compared with the executable name, case-insensitively, and the first match
                    // decides the result.
                    if (sExeName.ToLower() == muiValueNames[i].Substring(muiValueNames[i].LastIndexOf("\\") + 1).ToLower())
                    {
                        // The description is read from the file's version info, not from the cache
                        // value. When that fails, the description stays null and null is returned.
                        GetExeIconandDesbyFullPath(muiValueNames[i], out icn, out sDescription);
                        return sDescription; //是相应的exe文件 直接返回对应描述        
                    }

                }
            }
            catch (System.SystemException)
            {
                // A registry error, including a missing MUI key, gives empty, while no match at
                // all gives the executable name back.
                sDescription = sExeName;
                return string.Empty;
            }
            sDescription = sExeName; //说明都不是便直接返回exe名本身
            return sDescription;
        }

        /// <summary>
        /// sExePath receives the full command string. The executable is cut out of it: text up to
        /// the end of the name, with a leading rundll32.exe removed and quotes and spaces trimmed.
        /// A command "C:\App\foo.exe" "%1" for foo.exe gives C:\App\foo.exe. Returns that file's
        /// description and icon when it exists and has a description; otherwise the name, or empty
        /// on an exception.
        /// </summary>
        public static string GetExeDescriptionfromApplication(string sExeName, out Icon icn, out string sExePath)
        {
            RegistryKey hUsr = Registry.ClassesRoot;
            RegistryKey Key = null;
            string sStr = "Applications\\" + sExeName + "\\shell\\open\\command";
            string sStr1 = "Applications\\" + sExeName + "\\shell\\edit\\command";
            sExePath = "";
            try
            {
                if ((Key = hUsr.OpenSubKey(sStr)) == null)
                {
                    if ((Key = hUsr.OpenSubKey(sStr1)) == null)
                    {
                        icn = null;
                        return sExeName;
                    }
                }
                Object obj = Key.GetValue("");
                if (obj is String)
                {
                    string tmp = obj as String;
                    sExePath = tmp;
                    hUsr.Close();
                    Key.Close();
                    if (!string.IsNullOrEmpty(tmp))
                    {
                        int Index = tmp.ToLower().IndexOf(sExeName.ToLower());
                        tmp = tmp.Substring(0, Index + sExeName.Length);
                        string sRundll32 = "rundll32.exe";
                        if (tmp.StartsWith(sRundll32))
                        {
                            tmp = tmp.Substring(sRundll32.Length, tmp.Length - sRundll32.Length);
                        }
                        tmp = tmp.Trim(new char[] { '\"' });
                        tmp = tmp.Trim(new char[] { ' ' });
                        if (File.Exists(tmp))
                        {
                            FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(tmp);
                            if (info != null && info.FileDescription != "" && info.FileDescription != null)
                            {
                                icn = System.Drawing.Icon.ExtractAssociatedIcon(tmp);
                                return info.FileDescription;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                icn = null;
                return string.Empty;
            }
            icn = null;
            return sExeName;
        }

        /// <summary>
        /// 通过给定的说明文件名 返回其描述 
        /// </summary>
        /// <param name="sExePath">说明文件路径</param>
        /// <param name="icon">exe的图标</param>
        /// <param name="sDescription">描述</param>
        /// <returns>是否得到图标说明</returns>
        private static bool GetExeIconandDesbyFullPath(string sExePath, out Icon icon, out string sDescription)
        {
            // Both outputs start as null, so on any false return the caller sees a null icon and a
            // null description. True requires an existing file with a non-empty FileDescription.
            icon = null;
            sDescription = null;
            try
            {
                if (!File.Exists(sExePath))
                    return false;
                FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(sExePath);
                if (info != null && info.FileDescription != "" && info.FileDescription != null)
                {
                    icon = System.Drawing.Icon.ExtractAssociatedIcon(sExePath);
                    sDescription = info.FileDescription;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 通过给出文件后缀，返回相应应用程序名
        /// </summary>
        /// <param name="fileExt">文件后缀</param>
        /// <param name="listApps">应用程序的名称(已经过滤 略去了不带图标的应用)</param>
        /// <returns>是否获得个数大于0</returns>
        public static List<OpenFileMenuItem> GetAppList(string fileExt, bool bIsNeedPhoebeViewItem)
        {
            // Builds the open-with menu in two passes. GetOpenList collects application names,
            // then GetOpenInfofromRegedit fills in descriptions, icons and paths for items still
            // lacking a tag.
            List<OpenFileMenuItem> fileItems = new List<OpenFileMenuItem>();
            //获取应用程序的前缀
            fileItems = GetOpenList(fileExt, bIsNeedPhoebeViewItem);
            //获取应用描述信息
            GetOpenInfofromRegedit(fileItems);
            return fileItems;
        }

        private static List<OpenFileMenuItem> GetOpenList(string fileExt, bool bIsNeedPhoebeViewItem)
        {
            List<OpenFileMenuItem> fileItems = new List<OpenFileMenuItem>();
            // PhoebeView.exe from the assembly folder comes first, but only if the file exists and
            // has a version description.
            if (bIsNeedPhoebeViewItem)   //就需要呢 显式指定PhoebeView  可执行文件
            {
                OpenFileMenuItem fileItem = new OpenFileMenuItem();
                fileItem.fileOpenName = "PhoebeView.exe";
                fileItem.fileExt = fileExt;
                fileItem.fileOpenPath = GetAppPath() + "\\PhoebeView.exe";
                if (GetExeIconandDesbyFullPath(fileItem.fileOpenPath, out fileItem.fileIcon, out fileItem.fileOpenTag))  //确定路径存在
                {
                    fileItems.Add(fileItem);
                }
            }

            RegistryKey hUsr = Registry.CurrentUser;
            RegistryKey hClasee = Registry.ClassesRoot;
            RegistryKey key;
            string sLeftOpenkey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts";
            string sRightOpenkeyList = sLeftOpenkey + "\\" + fileExt + "\\OpenWithList";
            string[] subkeys = null;
            List<string> ProIDsPhoebeList = new List<string>();
            List<string> ProIDsList = new List<string>();
            try
            {
                // Machine-wide list under HKCR\<ext>\OpenWithList, where each subkey name is an
                // application. These become items in subkey order, skipping PhoebeView.exe.
                key = hClasee.OpenSubKey(fileExt + "\\OpenWithList");

                if (key != null)
                {
                    subkeys = key.GetSubKeyNames();
                    if (subkeys != null)
                    {
                        for (int i = 0; i < subkeys.Length; i++)
                        {
                            if ("PhoebeView.exe" == subkeys[i])  //防止和PhoebeView显式添加的重复
                                continue;
                            ProIDsPhoebeList.Add(subkeys[i]);
                            OpenFileMenuItem fileItem = new OpenFileMenuItem();
                            fileItem.fileExt = fileExt;
                            fileItem.fileOpenName = subkeys[i];
                            fileItems.Add(fileItem);

                        }
                    }
                    else
                    {
                        string sValues = key.GetValue("MRUList") as string;
                        char[] ValueName = sValues.ToCharArray();
                        foreach (char tmp in ValueName)   //实际是a并且修改注册表会出现bug res里面读出会变成a
                        {
                            if ("PhoebeView.exe" == key.GetValue(tmp.ToString()) as string)  //防止和PhoebeView显式添加的重复
                                continue;
                            ProIDsPhoebeList.Add(key.GetValue(tmp.ToString()) as string);
                        }



                    }
                }

            }
            catch (System.SystemException)
            {
            }

            try
            {

                // Per-user list under HKCU FileExts\<ext>\OpenWithList, in MRUList order. A
                // missing key or MRUList throws inside this try, which leaves only the items
                // gathered above.
                key = hUsr.OpenSubKey(sRightOpenkeyList);
                char[] ValueName = (key.GetValue("MRUList") as string).ToCharArray();
                foreach (char tmp in ValueName)   //实际是a并且修改注册表会出现bug res里面读出会变成a
                {
                    ProIDsList.Add(key.GetValue(tmp.ToString()) as string);
                }
                // When the machine-wide subkeys were read, per-user entries naming the same
                // application (compared case-insensitively) are dropped, so each application
                // appears once.
                if (subkeys != null)
                {
                    List<string> ProIDsListToLower = new List<string>();
                    foreach (string str in ProIDsList)
                    {
                        ProIDsListToLower.Add(str.ToLower());
                    }

                    List<int> indexList = new List<int>();
                    for (int i = 0; i < ProIDsPhoebeList.Count; i++)
                    {
                        if (ProIDsListToLower.Contains(ProIDsPhoebeList[i].ToLower()))
                        {
                            int index = ProIDsListToLower.IndexOf(ProIDsPhoebeList[i].ToLower());
                            if (index >= 0)
                                indexList.Add(index);
                        }
                    }
                    if (indexList.Count > 0)
                    {
                        // Indexes are removed from highest to lowest, so each RemoveAt leaves the
                        // remaining indexes pointing at the same entries. Removing 1 and 3 from
                        // five entries removes 3 first, then 1.
                        indexList.Sort();
                        indexList.Reverse();
                        foreach (int index in indexList)
                        {
                            ProIDsList.RemoveAt(index); // 要去掉注册表路径下重复的应用名
                        }
                    }

                }

                for (int i = 0; i < ProIDsList.Count; i++)
                {
                    // This comparison is case-sensitive, unlike the duplicate check above.
                    if ("PhoebeView.exe" == ProIDsList[i])  //防止和PhoebeView显式添加的重复
                        continue;
                    OpenFileMenuItem fileItem = new OpenFileMenuItem();
                    fileItem.fileExt = fileExt;
                    fileItem.fileOpenName = ProIDsList[i];
                    fileItems.Add(fileItem);

                }
            }
            catch (System.SystemException)
            {
            }            
            return fileItems;
        }

        /// <summary>
        /// Fills path, icon and description for each item whose name equals the file-name part of a
        /// MUI cache entry, compared case-sensitively here. Returns true only when the count of
        /// matches that yielded both path and tag equals the list size. Errors are logged and leave
        /// items unresolved.
        /// </summary>
        public static bool GetOpenInfofromMuiCache(List<OpenFileMenuItem> openList)
        {
            string muiStr = string.Empty;
            RegistryKey muiKey, currentUser;
            string[] muiValueNames;
            int index = 0;
            if (Environment.OSVersion.Version.Major <= 5)
            {
                currentUser = Registry.CurrentUser;
                muiStr = "Software\\Microsoft\\Windows\\ShellNoRoam\\MUICache";
            }
            else if (6 == Environment.OSVersion.Version.Major) //vista
            {
                currentUser = Registry.ClassesRoot;
                muiStr = "Local Settings\\Software\\Microsoft\\Windows\\Shell\\MuiCache";
            }
            else if (7 == Environment.OSVersion.Version.Major)
            {
                currentUser = Registry.ClassesRoot;
                muiStr = "Local Settings\\Software\\Microsoft\\Windows\\Shell\\MuiCache";
            }
            else
            {
                return false;
            }

            try
            {
                muiKey = currentUser.OpenSubKey(muiStr);
                muiValueNames = muiKey.GetValueNames();

                for (int i = 0; i < openList.Count; i++)
                {
                    for (int j = 0; j < muiValueNames.Length; j++)
                    {
                        if (openList[i].fileOpenName == muiValueNames[j].Substring(muiValueNames[j].LastIndexOf("\\") + 1))
                        {
                            openList[i].fileOpenPath = muiValueNames[j];
                            openList[i].fileOpenTag = muiKey.GetValue(muiValueNames[j]) as string;
                            GetExeIconandDesbyFullPath(muiValueNames[j], out openList[i].fileIcon, out openList[i].fileOpenTag);
                            if (string.Empty != openList[i].fileOpenPath && string.Empty != openList[i].fileOpenTag)
                                index++;

                        }


                    }
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
            }
            if (index == openList.Count) //得到所有应用描述 则无需再注册表搜索
                return true;
            else
                return false;

        }

        /// <summary>
        /// Only items whose tag equals the empty string are filled. GetExeDescription supplies the
        /// icon and the path through its out arguments.
        /// </summary>
        private static void GetOpenInfofromRegedit(List<OpenFileMenuItem> openList)
        {
            for (int i = 0; i < openList.Count; i++)
            {
                if (string.Empty == openList[i].fileOpenTag)  //向前面没得到值的赋值
                    openList[i].fileOpenTag = GetExeDescription(openList[i].fileOpenName, out openList[i].fileIcon, out openList[i].fileOpenPath);
            }
        }
        #endregion

        #region 解析传递过来的参数

        /// <summary>
        /// Collapses each run of spaces before a character into one space and drops trailing
        /// spaces; a leading run still becomes one space. "  a   b  " gives " a b". Only the space
        /// character counts, so tabs are kept.
        /// </summary>
        public static string ReplaceMidWhiteSpace(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            string Ret = string.Empty;
            int WhiteSpacecount = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (' ' == str[i])
                {
                    WhiteSpacecount++;
                    continue;
                }
                if (WhiteSpacecount >= 1)
                {
                    Ret += ' ';

                }
                Ret += str[i];
                WhiteSpacecount = 0;
            }

            return Ret;
        }
        #endregion

        #region 时间变换

        /// <summary>
        /// Tick offset added after the input is scaled. Multiplying by 10000 turns milliseconds
        /// into 100-nanosecond DateTime ticks.
        /// </summary>
        private static long lLeft = 621355968000000000;
        /// <summary>
        /// Returns only the local date, as yyyy-MM-dd. A tick count outside DateTime's range makes
        /// the constructor throw, which gives empty.
        /// </summary>
        public static String GetTimeFromLongToString(long time)
        {
            string sRet;
            try
            {
                long uiRes = time * 10000 + lLeft;
                DateTime tm = (new DateTime(uiRes)).ToLocalTime();
                sRet = tm.ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
                sRet = string.Empty;
            }
            return sRet;
        }

        /// <summary>
        /// Returned by GetTimeFromLongToDateTime when the value cannot be converted. It is public
        /// and writable.
        /// </summary>
        public static DateTime defalutErrorTime = new DateTime(1970, 1, 1);
        public static DateTime GetTimeFromLongToDateTime(long time)
        {
            DateTime tm;
            try
            {
                long uiRes = time * 10000 + lLeft;
                tm = (new DateTime(uiRes)).ToLocalTime();
            }
            catch (Exception)
            {
                tm = defalutErrorTime;
            }
            return tm;
        }
        #endregion

        #region 获取系统时间

        /// <summary>
        /// Returns the whole milliseconds elapsed since the start date built below, measured in
        /// UTC, so the scale matches the input of the two conversions above.
        /// </summary>
        public static long GetTimeToLong()
        {
            System.DateTime startTime = new System.DateTime(1970, 1, 1);
            System.DateTime now = DateTime.Now.ToUniversalTime();
            // Now is converted to UTC first, so the span does not depend on the local time zone.
            TimeSpan toNow = new TimeSpan(now.Ticks - startTime.Ticks);
            return (long)toNow.TotalMilliseconds;
        }

        #endregion

        #region 获取中文长度算法

        /// <summary>
        /// Counts a display length: each character counts one, and each character matching the
        /// pattern's range 一 to 龥 counts one more. "ab中" gives 3 + 1 = 4.
        /// </summary>
        public static int GetChineseCharactersToCharLength(string sStr)
        {
            System.Text.Encoding chineseEnc = System.Text.Encoding.GetEncoding("GB2312");
            Byte[] array = chineseEnc.GetBytes(sStr);

            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("[一-龥]+",
                System.Text.RegularExpressions.RegexOptions.Compiled);
            int count = sStr.Length;
            for (int i = 0; i < sStr.Length; i++)
            {
                if (reg.IsMatch(sStr.Substring(i, 1)))
                {
                    count++;
                }
            }

            return count;
        }

        #endregion

        #region 检测文件名是否合法
        /// <summary>
        /// Characters tested and removed by the two methods below. Unlike the filter array above,
        /// this list has no ';'.
        /// </summary>
        static string[] fileFilter = new string[] { ":", "\\", "/", "*", "?", "\"", "<", ">", "|" };
        /// <summary>
        /// Returns true for null or empty input and for any name containing one of the fileFilter
        /// characters, so true marks a name to reject.
        /// </summary>
        public static bool IsContainsValidCharacter(string FileName)
        {
            if (string.IsNullOrEmpty(FileName))
            {
                return true;
            }
            foreach (string fil in fileFilter)
            {
                if (FileName.Contains(fil))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes every fileFilter character, so a:b?.txt gives ab.txt. A name made only of such
        /// characters becomes empty.
        /// </summary>
        public static string ReplaceValidCharacter(string sFileName)
        {
            if (string.IsNullOrEmpty(sFileName))
            {
                return string.Empty;
            }
            foreach (string filter in fileFilter)
            {
                if (sFileName.Contains(filter))
                {
                    sFileName = sFileName.Replace(filter, string.Empty);
                }

            }
            return sFileName;

        }
        #endregion


        #region 发送自定义事件
        /// <summary>
        /// Queues the work on the UI dispatcher with BeginInvoke, so it returns at once from any
        /// thread. On the UI thread, the main window receives message WM with flag as wParam and 0
        /// as lParam. Nothing happens when no Application is running.
        /// </summary>
        public static void SendDiskFullMessage(int WM,int flag)
        {
            if (Application.Current != null)
            {
                Dispatcher uiDispatcher = Application.Current.Dispatcher;
                DispatcherPriority priority = DispatcherPriority.Normal;
                ThreadStart threadStart = () =>
                {
                    // A main window that has not been shown yet has a zero handle, and then no
                    // message is sent.
                    IntPtr hWnd = new WindowInteropHelper(Application.Current.MainWindow).Handle; ;
                    if (hWnd != IntPtr.Zero)
                    {
                        Win32Api.SendMessage(hWnd, WM, flag, 0);
                    }
                };
                uiDispatcher.BeginInvoke(priority, threadStart);
            }
        }
        #endregion


    }
}
