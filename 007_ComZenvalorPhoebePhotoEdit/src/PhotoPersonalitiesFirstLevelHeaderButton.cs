/*
 * Provides a header button that can build a hidden twin of itself. ShadowCopy creates a new
 * instance with the same Content and Style, collapsed and at 0.92 opacity, and binds its
 * IsExpanded to this button's IsExpanded so the two show the same state. Afterwards each button
 * refers to the other, both through this class's ShadowHeader and through the base class's
 * ShadowHeader.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoPersonalitiesFirstLevelHeaderButton : FirstLevelHeaderButton
    {
        public RadioButton m_ParallelStyleButton;
        public RadioButton m_TreeStyleButton;
        public Button m_ImportLocalButton;

        private PhotoPersonalitiesFirstLevelHeaderButton m_ShadowHeader;
        public PhotoPersonalitiesFirstLevelHeaderButton ShadowHeader
        {
            get { return m_ShadowHeader; }
            set { m_ShadowHeader = value; }
        }

        #region Ctor && Dtor
        public PhotoPersonalitiesFirstLevelHeaderButton()
        {
        }
        #endregion Ctor && Dtor

        #region Override
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        #endregion Override
        public override void ShadowCopy()
        {
            this.m_ShadowHeader = new PhotoPersonalitiesFirstLevelHeaderButton();
            this.m_ShadowHeader.Content = this.Content;
            this.m_ShadowHeader.Style = this.Style;
            this.m_ShadowHeader.Visibility = Visibility.Collapsed;
            this.m_ShadowHeader.Opacity = 0.92;
            // For example, a header named "Photos" gets a twin named "PhotosShadow".
            this.m_ShadowHeader.Name = this.Name + "Shadow";
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = new PropertyPath("IsExpanded");
            this.m_ShadowHeader.SetBinding(HeaderToggleButton.IsExpandedProperty, binding);
            this.m_ShadowHeader.ShadowHeader = this;
            // The pair is also registered on the base class's ShadowHeader, which this class's
            // property hides, so code that holds the button as a FirstLevelHeaderButton finds the
            // same twin.
            base.ShadowHeader = (FirstLevelHeaderButton)m_ShadowHeader;
            base.ShadowHeader.ShadowHeader = (FirstLevelHeaderButton)this;
        }
    }


}
