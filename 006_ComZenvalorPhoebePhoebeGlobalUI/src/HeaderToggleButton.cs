/*
 * Toggle button with an IsExpanded flag that flips on a double-click, or on a mouse press over the
 * template part PART_SetExpanderBtn. Every flip passes through the IsExpanded setter, which hands
 * the virtual ExpanedChange the old and new values before storing the new one. If the template has
 * no such Grid part, only the double-click toggles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class HeaderToggleButton : ToggleButton
    {
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
        "IsExpanded", typeof(bool), typeof(HeaderToggleButton), new FrameworkPropertyMetadata(false));

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set
            {
                // This runs before SetValue, so during the call the property still reads the old
                // value; a binding or a direct SetValue bypasses this wrapper and skips the call.
                ExpanedChange(IsExpanded, value);
                SetValue(IsExpandedProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            MouseDoubleClick += MouseDouble_Click;

            // 点击图标伸缩
            Grid expanderBtn = Template.FindName("PART_SetExpanderBtn", this) as Grid;
            if (expanderBtn != null)
            {
                expanderBtn.PreviewMouseDown += SetExpanderBtn_MouseDown;
            }
        }

        protected virtual void MouseDouble_Click(object sender, MouseButtonEventArgs e)
        {
            IsExpanded = !IsExpanded;
        }

        protected virtual void SetExpanderBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsExpanded = !IsExpanded;
        }

        protected virtual void ExpanedChange(bool bOldeIsExpanded, bool bNewIsExpanded)
        {

        }
    }
}
