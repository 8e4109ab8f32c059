/*
 * Item container for the print list that wires the template part named PixelNotEnoughTipControl,
 * so that double-clicking it opens a modal tip window for the photo bound to the enclosing item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    // PrintListViewItem
    class PrintListViewItem : ListViewItem
    {
        private Control PART_PixelNotEnoughTip;

        #region ctor
        public PrintListViewItem() : base()
        {

        }
        #endregion

        #region Override

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Runs on each template application, after the base call, so the handler is attached
            // to the part in the current template.
            PART_PixelNotEnoughTip = Template.FindName("PixelNotEnoughTipControl", this) as Control;
            PART_PixelNotEnoughTip.PreviewMouseDoubleClick += Pixel_PreviewMouseDoubleClick;
        }
        #endregion


        /// <summary>
        /// Shows the photo's PixelEnoughTipText in a modal dialog owned by the main window.
        /// Exceptions raised while the dialog is shown are caught and ignored.
        /// </summary>
        private void Pixel_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The photo comes from the DataContext of the ListViewItem found by walking up from
            // the clicked control.
            ListViewItem viewItem = PhoebeGloablUIUtil.TryFindParent<ListViewItem>(sender as Control);
            CropPhoto photo = viewItem.DataContext as CropPhoto;

            PixelNotEnoughTipWindow pixelNotEnoughTipWindow = new PixelNotEnoughTipWindow(photo.PixelEnoughTipText);
            // Owned by the main window so that it stays in front of it; ShowDialog blocks until
            // the window closes.
            pixelNotEnoughTipWindow.Owner = Application.Current.MainWindow;
            pixelNotEnoughTipWindow.ShowWindowAnimation();
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(pixelNotEnoughTipWindow);
            try
            {
                pixelNotEnoughTipWindow.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

    }
}
