/*
 * Tip dialog that shows a caller-supplied message once loaded and closes with the hide animation
 * when OK is clicked.
 */
using System.Windows;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
	public partial class PixelNotEnoughTipWindow : Com.Zenvalor.Phoebe.PhoebeGlobalUI.AnimationWindow
	{
		private string m_sTip;

		public PixelNotEnoughTipWindow(string sTip)
		{
			this.InitializeComponent();
			m_sTip=sTip;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// A null or empty tip leaves the text block's existing text in place.
			if(!string.IsNullOrEmpty(m_sTip))
			{
				this.PrintSizeTipTxt.Text=m_sTip;
			}
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			base.HideWindowAnimation();
		}
	}
}
