/*
 * Code-behind for a photo info panel whose visuals come from the resource file named in m_xaml,
 * which is passed to the PhotoControlBase constructor. OnLoaded sets the content-loaded flag, and
 * ReturnPhoebe raises RemoveControlEvent and then clears it.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

#endregion

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// PhotoEditPhotoInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoEditPhotoInfoControl : PhotoControlBase
    {
        private const String m_xaml = "PhotoEditPhotoInfoControlRes.xaml";

        public PhotoEditPhotoInfoControl(): base(m_xaml)
        {
        }

        /// <summary>
        /// Overridden with an empty body that does not call the base method, so no template parts
        /// are looked up.
        /// </summary>
        public override void OnApplyTemplate()
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.m_contentLoaded = true;
            return;
        }

        public override void OnRemoveControl(RoutedEventArgs e)
        {
        }

        private void ReturnPhoebe()
        {
            this.RaiseEventImpl(PhotoControlBase.RemoveControlEvent);

            this.m_contentLoaded = false;
            return;
        }
    }
}
