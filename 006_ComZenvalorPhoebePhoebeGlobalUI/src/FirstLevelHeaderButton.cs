/*
 * Keeps a first-level header and its shadow copy in the same expanded state. After the base toggle
 * in either mouse handler, the new IsExpanded is copied onto ShadowHeader when one is set.
 * ShadowCopy and DoAfterShadowShow are empty hooks for subclasses. NEHeaderControl calls
 * ShadowCopy when ShadowHeader is still null, and DoAfterShadowShow right after showing the
 * shadow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 第一层HeaderButton
    /// </summary>
    public class FirstLevelHeaderButton : HeaderToggleButton
    {
        private FirstLevelHeaderButton m_ShadowHeader;

        public FirstLevelHeaderButton()
            : base()
        {

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            
        }
        public virtual FirstLevelHeaderButton ShadowHeader
        {
            get { return m_ShadowHeader; }
            set { m_ShadowHeader = value; }
        }

        protected override void MouseDouble_Click(object sender, MouseButtonEventArgs e)
        {
            base.MouseDouble_Click(sender, e);

            if (m_ShadowHeader != null)
            {
                // This goes through the IsExpanded setter, so the shadow's own ExpanedChange also
                // runs with its old and new values.
                m_ShadowHeader.IsExpanded = IsExpanded;
            }

        }

        protected override void SetExpanderBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            base.SetExpanderBtn_MouseDown(sender, e);

            if (m_ShadowHeader != null)
            {
                m_ShadowHeader.IsExpanded = IsExpanded;
            }
        }
        
        public virtual void ShadowCopy()
        {

        }

        public virtual void DoAfterShadowShow()
        {

        }

    }
}
