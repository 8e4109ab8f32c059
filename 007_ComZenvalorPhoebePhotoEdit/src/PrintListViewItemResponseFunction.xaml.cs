/*
 * Handles events raised by elements inside PrintListView items defined in a resource dictionary.
 * Each handler walks up from the sending element with TryFindParent to reach its ListViewItem or
 * PrintListView. It then opens a modal dialog, deletes a photo, changes the selection, or notifies
 * the list through its delegates.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// PrintListViewItemResponseFunction.xaml 的交互逻辑
    /// </summary>
    public partial class PrintListViewItemResponseFunction : ResourceDictionary
    {
        public PrintListViewItemResponseFunction()
        {
        }

        /// <summary>
        /// Shows the photo's PixelEnoughTipText in a modal tip window owned by the main window. An
        /// exception from ShowDialog is swallowed, so the click ends quietly.
        /// </summary>
        private void Pixel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem photoItem = PhoebeGloablUIUtil.TryFindParent<ListViewItem>(sender as Control);
            CropPhoto photo = photoItem.DataContext as CropPhoto;
            PixelNotEnoughTipWindow modalWindow = new PixelNotEnoughTipWindow(photo.PixelEnoughTipText);
            modalWindow.Owner = System.Windows.Application.Current.MainWindow;
            modalWindow.ShowWindowAnimation();
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(modalWindow);
            try
            {
                modalWindow.ShowDialog();
            }
            catch (System.Exception)
            {
            }
        }

        private void cut_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CropPhoto cropPhoto = null;
            Control senderControl = sender as Control;
            ListView listView = PhoebeGloablUIUtil.TryFindParent<ListView>(senderControl);
            //从资源文件中查询出，触发UIElement 的 PrintListView。
            PrintListView printListView = listView as PrintListView;
            if (printListView != null)
            {
                // The photo is picked by the mouse position relative to the list, not taken from
                // the sender's own item.
                cropPhoto = printListView.GetItemAtLocation(e.GetPosition(listView));
                EditPhotoWindow modalWindow = new EditPhotoWindow(cropPhoto);
                modalWindow.Owner = System.Windows.Application.Current.MainWindow;
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(modalWindow);
                PhoebeGlobalUtil.AdjustWindowStartUpLocation(modalWindow);
                modalWindow.ShowWindowAnimation();
                bool? result = modalWindow.ShowDialog();
                // Only a true dialog result calls IsBeenOpera; false or null leave the list
                // untouched.
                if (result != null && result == true)
                {
                    printListView.IsBeenOpera();
                }
            }
        }

        private void delete_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CropPhoto currentPhoto = null;
            Control senderControl = sender as Control;
            PrintListView printListView = PhoebeGloablUIUtil.TryFindParent<PrintListView>(senderControl);
            if (printListView != null)
            {
                // The photo under the cursor is wrapped in a one-element list because DeletePhotos
                // takes a list. When no photo is under the cursor, nothing is deleted.
                currentPhoto = printListView.GetItemAtLocation(e.GetPosition(printListView));
                if (currentPhoto != null)
                {
                    var list = new List<CropPhoto>();
                    list.Add(currentPhoto);
                    printListView.DeletePhotos(list);
                }
            }
        }

        /// <summary>
        /// Clears the list's selection and selects the item that holds the clicked text block, then
        /// passes the sender to SetInch.
        /// </summary>
        private void ModiInch_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                TextBlock inch = sender as TextBlock;
                PrintListView printListView = PhoebeGloablUIUtil.TryFindParent<PrintListView>(inch);
                if (printListView != null)
                {
                    printListView.UnselectAll();
                }
                ListViewItem item = PhoebeGloablUIUtil.TryFindParent<ListViewItem>(inch);
                if (item != null)
                {
                    item.IsSelected = true;
                }
                printListView.SetInch(sender);
            }
        }

        /// <summary>
        /// Raises CountChanged on every value change, but calls IsBeenOpera only when the combo box
        /// reports m_IsValueChanged. Each delegate is skipped when unassigned.
        /// </summary>
        private void PrintPhotoComboBox_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            PrintPhotoComboBox printPhotoComboBox = sender as PrintPhotoComboBox;
            if (printPhotoComboBox == null)
            {
                return;
            }
            PrintListView printListView = PhoebeGloablUIUtil.TryFindParent<PrintListView>(printPhotoComboBox);
            if (printListView == null)
            {
                return;
            }
            if (printListView.CountChanged != null)
            {
                printListView.CountChanged();
            }
            if (printPhotoComboBox.m_IsValueChanged && printListView.IsBeenOpera != null)
            {
                printListView.IsBeenOpera();
            }
        }

        /// <summary>
        /// When the combo box raises its zero-value event, its editable text is reset to 1.
        /// </summary>
        private void PrintPhotoComboBox_ZeroValue(object sender, RoutedEventArgs e)
        {
            PrintPhotoComboBox printPhotoComboBox = sender as PrintPhotoComboBox;
            printPhotoComboBox.EditableTextBox.Text = "1";
        }
    }
}
