/*
 * Holds the Win32 WM_DEVICECHANGE message identifier, which is sent when the device configuration
 * changes.
 */
using System.Net.Sockets;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe
{
    public class WndProMsgConst
    {
        public const int WM_DEVICECHANGE = 0x0219;
    }
}
