/*
 * Code-behind for a help window derived from AnimationWindow that has a single close button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public partial class PrintPaperMaterialTipHelpWindow : AnimationWindow
    {
        public PrintPaperMaterialTipHelpWindow()
        {
            InitializeComponent();
        }

		private void CloseBtn_Click (object sender, RoutedEventArgs e )
		{
			// Closes the window by running the inherited hide animation.
			HideWindowAnimation();
		}
    }       
}
