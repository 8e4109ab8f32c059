/*
 * First-level header button for the basic photo edits panel that can make a hidden shadow copy of
 * itself. ShadowCopy gives the copy the same content and style and binds its IsExpanded to this
 * button's. It then links the two both through this class's ShadowHeader and through the base
 * class's ShadowHeader.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
	#region class PhotoBasicEditsFirstLevelHeaderButton
	// 一级按钮
	internal class PhotoBasicEditsFirstLevelHeaderButton: FirstLevelHeaderButton
	{
		private PhotoBasicEditsFirstLevelHeaderButton m_ShadowHeader;
		public PhotoBasicEditsFirstLevelHeaderButton ShadowHeader
		{
			get
			{
				return m_ShadowHeader;
			}
			set
			{
				m_ShadowHeader=value;
			}
		}

		public PhotoBasicEditsFirstLevelHeaderButton()
		{
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		}

		public override void ShadowCopy()
		{
			// new
			m_ShadowHeader=new PhotoBasicEditsFirstLevelHeaderButton();			
			
			// copy
			m_ShadowHeader.Content=this.Content;
			m_ShadowHeader.Style=this.Style;

			m_ShadowHeader.Visibility=Visibility.Hidden;
			// The copy starts hidden at 0.92 opacity, so it only shows once its Visibility is
			// changed.
			m_ShadowHeader.Opacity=0.92;
			m_ShadowHeader.Name=this.Name+"Shadow";

			Binding binding=new Binding();
			binding.Source=this;
			binding.Path=new PropertyPath("IsExpanded");

			// The binding makes the copy's expanded state follow the original's.
			m_ShadowHeader.SetBinding( HeaderToggleButton.IsExpandedProperty, binding );
			m_ShadowHeader.ShadowHeader=this;

			// modify
			base.ShadowHeader=m_ShadowHeader;
			base.ShadowHeader.ShadowHeader=this;
		}
	}
	#endregion
}
