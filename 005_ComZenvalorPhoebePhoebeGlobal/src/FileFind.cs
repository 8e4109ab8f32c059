/*
 * Lists the immediate entries of one folder through the Win32 find-file calls and splits their
 * names into directories and files. A single FindData record is reused: FindFirstFile fills it,
 * each loop pass sorts its name, then FindNextFile refills it until no entries remain. The handle
 * is then closed and both lists are copied into the output arrays.
 */
using System.Security;
using System;
using System.Collections.Generic;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// 负责文件搜索
    /// </summary>
    public class FileFind
    {
        /// <summary>
        /// 无效的文件或目录句柄
        /// </summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        /// <summary>
        /// Directory bit of the attribute mask, tested with a bitwise AND so any other attribute
        /// bits set on the entry do not matter.
        /// </summary>
        public static readonly uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        /// <summary>
        /// 获取一下文件夹内的文件列表和文件夹列表
        /// </summary>
        public static void GetFiles(string folderPath, out string[] outFiles, out string [] outDirs )
        {
            List<string> listFile = new List<string>();
            List<string> listDir = new List<string>();

            bool getNextFileResult = true;
            IntPtr hFind;

            FindData lpFindFileData = new FindData();
            // Appending "\\*" makes the search match every entry inside folderPath rather than the
            // folder itself.
            hFind = PhoebeGlobalNativeMethods.FindFirstFile( folderPath + "\\*", lpFindFileData );

            // If the folder cannot be opened, the handle is invalid and the loop never runs, so
            // both outputs become empty arrays; otherwise the loop ends when FindNextFile reports
            // no further entry.
            while (hFind != INVALID_HANDLE_VALUE && getNextFileResult != false)
            {
                //判断查找到的对象是文件夹还是文件
                if ((lpFindFileData.fileAttributes & FILE_ATTRIBUTE_DIRECTORY) == FILE_ATTRIBUTE_DIRECTORY)
                {
                    // The "." and ".." entries refer to the folder itself and its parent, so they
                    // are kept out of the directory list.
                    if( lpFindFileData.fileName != "." && lpFindFileData.fileName != ".." )
                        listDir.Add(lpFindFileData.fileName);
                }
                else
                {
                    listFile.Add(lpFindFileData.fileName);
                }

                getNextFileResult = PhoebeGlobalNativeMethods.FindNextFile(hFind, lpFindFileData);
            }

            PhoebeGlobalNativeMethods.FindClose(hFind);

            outFiles = listFile.ToArray();
            outDirs = listDir.ToArray();

            listFile.Clear();
            listDir.Clear();
        }
    }
}
