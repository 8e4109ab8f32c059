using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// The tray icon's menu: the normal one, or the unlock one while the program is locked. The
    /// icon's right click shows the one registered last.
    /// </summary>
    public static class TrayIconMenuHelper
    {
        private static ContextMenu s_ContextMenu = null;

        public static void RegisterContextMenu(ContextMenu contextMenu)
        {
            if (s_ContextMenu != null)
            {
                s_ContextMenu.IsOpen = false;
            }
            s_ContextMenu = contextMenu;
        }

        public static void ShowContextMenu()
        {
            if (s_ContextMenu == null)
            {
                return;
            }
            s_ContextMenu.Placement = PlacementMode.MousePoint;
            s_ContextMenu.IsOpen = true;
        }
    }
}
