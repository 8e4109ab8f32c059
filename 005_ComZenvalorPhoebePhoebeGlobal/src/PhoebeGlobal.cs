/*
 * Holds process-wide static values shared across the program, plus small data classes passed
 * between its parts. These are a record for one program offered to open a file, empty base types
 * for delegate arguments, and a progress argument carrying one flag.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Security.Cryptography;


namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    public class PhoebeGlobalValue
    {
        /// <summary>
        /// Static and mutable, so every reader sees the same value for the whole process.
        /// </summary>
        public static bool IsMainWindowHide = false;
        public static string g_sPrintUploadPhoto = "print";    //上传照片冲印时使用的目录名称
        public static string g_sAnonyPrintUploadPhoto = "AnonyPrint";       //匿名照片冲印的时候，上传到图云匿名目录：AnonyPrint常量
        //相册总id
        public static long g_NetAlbumID = 0;
        /// <summary>
        /// Stays Guid.Empty until some caller assigns a folder identifier.
        /// </summary>
        public static Guid g_FolderGuid = Guid.Empty;
        public static string sMFString = "_750_750";
        public static int g_NotPhotoSeq = -100;    //字典库里没有该图片，特殊编号
    }

    /// <summary>
    /// 对应于选择文件多个关联程序打开的一项记录
    /// </summary>
    public class OpenFileMenuItem
    {
        /// <summary>
        /// Has no initializer, so it is null until set, while the string fields below start as
        /// empty strings.
        /// </summary>
        public Icon fileIcon;
        public string fileExt = string.Empty;
        public string fileOpenName = string.Empty;
        public string fileOpenProgid = string.Empty;
        public string fileOpenTag = string.Empty;
        public string fileOpenPath = string.Empty;
    }
    public class DelegateBasePostArgs
    {
    }
    public class DelegateBaseReturnArgs
    {
    }

    //用于显示进度
    public class CleanPhotosShowArgs
    {
        public bool m_IsDeletedThumb = false;
        /// <summary>
        /// The flag passed here is the only state the object carries.
        /// </summary>
        public CleanPhotosShowArgs(bool bDelete)
        {
            m_IsDeletedThumb = bDelete;
        }
    }
}
