using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// A button that opens its ContextMenu under itself on a click; m_DoBeforeOpenDelegate runs
    /// first so the menu can be brought up to date.
    /// </summary>
    public class NEMenuButton : Button
    {
        public delegate void DoBeforeOpenDelegate();

        public DoBeforeOpenDelegate m_DoBeforeOpenDelegate = null;

        protected override void OnClick()
        {
            base.OnClick();
            if (this.ContextMenu == null)
            {
                return;
            }
            if (m_DoBeforeOpenDelegate != null)
            {
                m_DoBeforeOpenDelegate();
            }
            this.ContextMenu.PlacementTarget = this;
            this.ContextMenu.Placement = PlacementMode.Bottom;
            this.ContextMenu.IsOpen = true;
        }
    }
}
