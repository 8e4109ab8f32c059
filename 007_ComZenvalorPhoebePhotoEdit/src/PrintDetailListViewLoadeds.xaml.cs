/*
 * Loaded handlers for text blocks inside the print-detail list's GridView cells. Each finds the
 * owning ListView and measures its text block. It then widens one column to the text width plus
 * padding when that column is narrower or still auto-sized (NaN), so columns only grow and the
 * widest cell seen so far sets the width. The count and total handlers then set the cell's
 * StackPanel parent to the column width so the panel fills the column.
 */
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    using System;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Media;
    using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
    public partial class PrintDetailListViewLoadeds : ResourceDictionary
    {
        /// <summary>
        /// 尺寸单价
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetailInfoPriceperCount_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            // DesiredSize gives the measured width, to which 20 of padding is added; for example
            // text 60 wide against a 70 column gives 80 > 70, so the column becomes 80.
            double nWidth = tb.DesiredSize.Width;
            ListView listView = PhoebeGloablUIUtil.TryFindParent<ListView>(tb);
            GridView gridView = listView.View as GridView;
            GridViewColumnCollection columns = gridView.Columns;
            if (columns.Count >= 4)
            {
                // NaN is the auto width, which any measured value replaces.
                if (nWidth + 20 > columns[1].Width || Double.IsNaN(columns[1].Width))
                {
                    columns[1].Width = nWidth + 20;
                }
            }
        }
        /// <summary>
        /// 份数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetailInfoCountTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            ListView listView = PhoebeGloablUIUtil.TryFindParent<ListView>(tb);
            // The immediate visual parent, when it is a StackPanel, is resized to match the column
            // afterwards.
            StackPanel sp = VisualTreeHelper.GetParent(tb) as StackPanel;
            double nWidth = tb.DesiredSize.Width;

            GridView gridView = listView.View as GridView;
            GridViewColumnCollection columns = gridView.Columns;
            if (columns.Count >= 4)
            {
                // This column gets 25 of padding rather than 20.
                if (nWidth + 25 > columns[2].Width || Double.IsNaN(columns[2].Width))
                {
                    columns[2].Width = nWidth + 25;
                }
            }
            if (sp != null)
            {
                sp.Width = columns[2].Width;
            }
        }
        /// <summary>
        /// 合计
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetailInfoTotalCostTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            StackPanel sp = VisualTreeHelper.GetParent(tb) as StackPanel;
            double nWidth = tb.DesiredSize.Width;
            ListView listView = PhoebeGloablUIUtil.TryFindParent<ListView>(tb);
            GridView gridView = listView.View as GridView;
            GridViewColumnCollection columns = gridView.Columns;
            if (columns.Count >= 4)
            {
                // Column index 4 is the one sized by this handler, with 20 of padding.
                if (nWidth + 20 > columns[4].Width || Double.IsNaN(columns[4].Width))
                {
                    columns[4].Width = nWidth + 20;
                }
            }
            if (sp != null)
            {
                sp.Width = columns[4].Width;
            }
        }
    }
}
