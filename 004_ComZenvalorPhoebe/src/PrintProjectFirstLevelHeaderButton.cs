/*
 * Header button for the print project that, once loaded, asks its enclosing NEHeaderControl to add
 * a shadow header, and can build that shadow: a collapsed, slightly transparent twin sharing its
 * content and style, whose IsExpanded is bound to this button's.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Com.Zenvalor.Phoebe
{
    class PrintProjectFirstLevelHeaderButton : FirstLevelHeaderButton
    {
        private PrintProjectFirstLevelHeaderButton m_ShadowHeader;

        public PrintProjectFirstLevelHeaderButton ShadowHeader
        {
            get { return m_ShadowHeader; }
            set{m_ShadowHeader = value;}
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        /// <summary>
        /// Does nothing when no NEHeaderControl ancestor is found.
        /// </summary>
        protected void OnLoaded(Object sender, RoutedEventArgs e)
        {
            NEHeaderControl headerControl = PhoebeGloablUIUtil.TryFindParent<NEHeaderControl>(this);
            if (null != headerControl)
            {
                headerControl.AddNewShadowHeader();
            }
        }
        public override void ShadowCopy()
        {
            m_ShadowHeader = new PrintProjectFirstLevelHeaderButton();
            m_ShadowHeader.Content = this.Content;
            m_ShadowHeader.Style = this.Style;
            m_ShadowHeader.Visibility = Visibility.Collapsed;
            m_ShadowHeader.Opacity = 0.92;
            // The suffix keeps the twin's name distinct, so PrintHeader becomes PrintHeaderShadow.
            m_ShadowHeader.Name = this.Name + "Shadow";

            Binding bindingIsExpanded = new Binding();
            bindingIsExpanded.Source = this;
            bindingIsExpanded.Path = new PropertyPath("IsExpanded");
            m_ShadowHeader.SetBinding(HeaderToggleButton.IsExpandedProperty, bindingIsExpanded);
            // This class's field and the base ShadowHeader both point to the twin, and the twin
            // points back, so either side can reach the other.
            m_ShadowHeader.ShadowHeader = this;
            base.ShadowHeader = m_ShadowHeader;
            base.ShadowHeader.ShadowHeader = this;
        }
    }
}
