/*
 * A dialog that lists photos whose format does not match. The list is passed in at construction
 * and copied into FormatNotMatchPreviewListView when the window loads. DeleteButton_Click sets
 * IsOKButtonProperty to true and CancleButton_Click sets it to false; both then start the hide
 * animation, so callers learn the choice from IsOKButtonProperty.
 */
using System.Collections.Generic;
using System.Windows;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public partial class FormatNotMatchWindow : AnimationWindow
    {
        private List<BasketPhoto> m_FormatNotMatchPhotosList;

        public FormatNotMatchWindow(List<BasketPhoto> FormatNotMatchPhotosList)
        {
            this.InitializeComponent();
            m_FormatNotMatchPhotosList = FormatNotMatchPhotosList;
        }
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsOKButtonProperty = true;
            this.HideWindowAnimation();
        }

        private void CancleButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsOKButtonProperty = false;
            this.HideWindowAnimation();
        }

        private void AnimationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_FormatNotMatchPhotosList!=null)
                {
                    foreach (BasketPhoto item in m_FormatNotMatchPhotosList)
                    {
                        this.FormatNotMatchPreviewListView.Items.Add(item);
                        // Focus moves to the Delete button only when at least one photo is listed.
                        // Any exception while filling the list is swallowed.
                        this.DeleteButton.Focus();
                    }
                } 
            }
            catch
            {
                
            }
        }
    }
}
