using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// WM_DEVICECHANGE: when a removable volume (a camera card, a USB disk) arrives, the import of
    /// local folders opens so its photos can be brought in.
    /// </summary>
    public class USBManager
    {
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVTYP_VOLUME = 0x00000002;

        public void ProcessUsbWindowMessage(IntPtr wParam, IntPtr lParam)
        {
            if (wParam.ToInt32() != DBT_DEVICEARRIVAL || lParam == IntPtr.Zero)
            {
                return;
            }
            DEV_BROADCAST_VOLUME volume = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_VOLUME));
            if (volume.dbcv_devicetype != DBT_DEVTYP_VOLUME)
            {
                return;
            }
            string sDrive = GetDriveName(volume.dbcv_unitmask);
            if (string.IsNullOrEmpty(sDrive))
            {
                return;
            }
            DriveInfo drive = new DriveInfo(sDrive);
            if (drive.DriveType != DriveType.Removable || !drive.IsReady)
            {
                return;
            }
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
                {
                    LocalFolderManage.DoImportLocalFolder();
                }));
            }
        }

        /// <summary>
        /// The first drive of the unit mask, bit 0 for A: 4 gives "C:\".
        /// </summary>
        public static string GetDriveName(int unitmask)
        {
            for (int i = 0; i < 26; i++)
            {
                if ((unitmask & (1 << i)) != 0)
                {
                    return ((char)('A' + i)).ToString() + ":\\";
                }
            }
            return string.Empty;
        }
    }
}
