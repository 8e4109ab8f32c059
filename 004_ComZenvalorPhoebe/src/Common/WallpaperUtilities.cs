/*
 * Wraps user32 calls that read and change the desktop background colour and wallpaper.
 * SetAsWallpaper writes the tile and style values under HKCU\Control Panel\Desktop. It then
 * re-saves the image as a BMP in a Phoebe folder under My Pictures, applies that copy through
 * SystemParametersInfo, and marks it hidden. The colour helpers convert between WPF Color and the
 * Win32 COLORREF layout 0x00BBGGRR.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Com.Zenvalor.Phoebe.Common
{
    public class WallpaperUtilities
    {
        #region 设置背景图相关Command Management

        [DllImport("user32.dll ", EntryPoint = "SystemParametersInfo")]
        public static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

        /// <summary>
        /// Ends in a backslash so the wallpaper file name can be appended directly.
        /// </summary>
        public static string s_sPhoebeFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "\\Phoebe\\";
        public static string s_sWallPaperName = ".phoebe.wallpaper.bmp";

        [DllImport("user32.dll", EntryPoint = "SetSysColors")]
        public static extern bool SetSysColors(int cElements, int[] lpaElements, uint[] lpaRgbValues);
        [DllImport("user32.dll", EntryPoint = "GetSysColor")]
        public static extern long GetSysColor(int nIndex);

        public static Color GetDesktopColor()
        {
            long color = GetSysColor(1);
            color &= 0xffffffff;
            byte R = (byte)((color >> 16) & 0xff);
            byte G = (byte)((color >> 8) & 0xff);
            byte B = (byte)((color >> 0) & 0xff);

            return Color.FromArgb(255, B, G, R);
        }

        /// <summary>
        /// The registry values are written before the image is loaded, so they stay changed even if
        /// the image later fails to load or save.
        /// </summary>
        public static void SetAsWallpaper(string imagePath, int tileWallpaper, int wallpaperStyle)
        {
            RegistryKey key = null;
            try 
            {
                key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true);
            }
            catch(System.Exception) 
            {
                // If the key cannot be opened, nothing is changed at all.
                return;
            }
            if(key == null)
                return;
            key.SetValue("TileWallpaper", tileWallpaper.ToString());
            key.SetValue("WallpaperStyle", wallpaperStyle.ToString());

            System.Drawing.Bitmap bitmap = null;
            try
            {
                // Any failure to load, save or apply the image is swallowed by the empty catch;
                // the finally block still releases the bitmap.
                bitmap = new System.Drawing.Bitmap(imagePath);
                if(!Directory.Exists(s_sPhoebeFolderPath))
                {
                    Directory.CreateDirectory(s_sPhoebeFolderPath);
                }
                string uname = s_sPhoebeFolderPath + s_sWallPaperName;
                // The comparison ignores case. When the source already is the managed wallpaper
                // file, the re-save is skipped, because that file is still held open by the
                // bitmap.
                if (imagePath.ToLower() != uname.ToLower())
                {
                    if (File.Exists(uname))
                    {
                        // The Hidden flag is cleared first because creating over a hidden file
                        // fails on Windows.
                        File.SetAttributes(uname, File.GetAttributes(uname) & ~FileAttributes.Hidden);
                    }
                    bitmap.Save(uname, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                // SPI_SETDESKWALLPAPER = 20
                SystemParametersInfo(20, 1, uname, 1);

                // The copy is hidden only after the wallpaper has been applied, so it does not
                // show in the user's Pictures folder.
                if (File.Exists(uname))
                {
                    FileAttributes attr = File.GetAttributes(uname);
                    File.SetAttributes(uname, attr | FileAttributes.Hidden);
                }
            }
            catch(System.Exception )
            {
            }
            finally
            {
                if (bitmap != null)
                    bitmap.Dispose();
            }
        }

        public static void SetBackgroundColor(Color color)
        {
            uint[] b = new uint[1];
            // Packs the colour back into COLORREF order. Example: R=0x99, G=0x66, B=0x33 gives
            // 0x00336699. Only index 1, the desktop colour, is changed.
            b[0] = ((uint)color.B << 16) | ((uint)color.G << 8) | (uint)color.R;
            SetSysColors(1, new int[] { 1 }, b);
        }

        #endregion Command Management	
    }
}
