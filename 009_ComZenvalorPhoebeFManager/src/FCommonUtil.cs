using System;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Import filters and catalogue-wide helpers.
    /// </summary>
    public static partial class FCommonUtil
    {
        private static readonly string[] s_ImportExts = new string[]
        {
            ".jpg", ".jpeg", ".jpe", ".jfif", ".png", ".bmp", ".gif", ".tif", ".tiff", ".psd"
        };

        /// <summary>
        /// An existing, non-empty, visible file with a picture extension.
        /// </summary>
        public static bool IsFileImport(FileInfo file)
        {
            if (file == null || !file.Exists || file.Length <= 0)
            {
                return false;
            }
            if ((file.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0)
            {
                return false;
            }
            return Array.IndexOf(s_ImportExts, file.Extension.ToLower()) >= 0;
        }

        /// <summary>
        /// IsFileImport and the file's header matches a picture format; null when the file
        /// can't be read.
        /// </summary>
        public static bool? IsFileImportStrongJudge(FileInfo file)
        {
            if (!IsFileImport(file))
            {
                return false;
            }
            try
            {
                byte[] header = new byte[4];
                int read;
                using (FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    read = stream.Read(header, 0, header.Length);
                }
                if (read < 2)
                {
                    return false;
                }
                return (header[0] == 0xFF && header[1] == 0xD8)          // jpeg
                    || (header[0] == 0x89 && header[1] == 0x50)          // png
                    || (header[0] == 0x47 && header[1] == 0x49)          // gif
                    || (header[0] == 0x42 && header[1] == 0x4D)          // bmp
                    || (header[0] == 0x49 && header[1] == 0x49)          // tiff, little endian
                    || (header[0] == 0x4D && header[1] == 0x4D)          // tiff, big endian
                    || (header[0] == 0x38 && header[1] == 0x42);         // psd
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Filter for dropped files: only real pictures pass.
        /// </summary>
        public static bool CheckImportImageFormatValid(FileInfo file)
        {
            return IsFileImportStrongJudge(file) == true;
        }

        /// <summary>
        /// True for a folder to leave out of imports and trees: missing, hidden, system, or a
        /// recycle/system folder by name.
        /// </summary>
        public static bool IsFolderFilt(string folderPath)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(folderPath);
                if (!dir.Exists)
                {
                    return true;
                }
                if (dir.Parent != null && (dir.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0)
                {
                    return true;
                }
                string name = dir.Name;
                return name.StartsWith("$") || name.StartsWith(".")
                    || string.Equals(name, "System Volume Information", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(name, "RECYCLER", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// PrintParam.xml product type to print size; unknown types give Type_None.
        /// </summary>
        public static PhotoSize GetPhotoSizebyDesc(int type)
        {
            if (Enum.IsDefined(typeof(PhotoSize), type))
            {
                return (PhotoSize)type;
            }
            return PhotoSize.Type_None;
        }

        /// <summary>
        /// Writes every loaded catalogue. Called from the crash handler, so it never throws.
        /// </summary>
        public static void SaveAllXMLFile()
        {
            try
            {
                FManagerDatas.m_LocalFolderXMLManage.SaveLocalFolderXMLFile();
            }
            catch (Exception)
            {
            }
            try
            {
                FManagerDatas.m_ChoseAlbumXMLManage.SaveChoseAlbumXMLFile();
            }
            catch (Exception)
            {
            }
            try
            {
                SaveOtherXMLFile();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the catalogues kept in other files of this class.
        /// </summary>
        static partial void SaveOtherXMLFile();
    }
}
