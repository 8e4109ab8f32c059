/*
 * Lists the folders found by file watching as checkable entries and, on OK, removes every
 * unchecked folder from the caller's list in place. Loaded builds one FolderInfo per node passed
 * to the constructor. The select-all, clear-all and per-row handlers only flip IsChecked, and the
 * OK handler reads those flags to prune the shared list. Because the list is not copied, the
 * caller sees the pruned list once the window hides. Mouse-wheel scrolling is replaced by a fixed
 * step that is kept inside the scroll range.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Collections.ObjectModel;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// FileWatchTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FileWatchTipWindow : AnimationWindow
    {
        /// <summary>
        /// Same list object the caller passed in. The OK handler removes entries from it directly,
        /// so it doubles as the result.
        /// </summary>
        public List<FolderOperationNode> m_ImportNewFoldersList = null;
        /// <summary>
        /// Bound as the list box's DataContext in Loaded. Each entry mirrors one node by path and
        /// carries the check state that the OK handler reads.
        /// </summary>
        private ObservableCollection<FolderInfo> AddFoldersListBoxDataSource = new ObservableCollection<FolderInfo>();


        /// <summary>
        /// Scroll distance per wheel event, used no matter how large e.Delta is.
        /// </summary>
        double dWheelOffset = 26;
        public FileWatchTipWindow(List<FolderOperationNode> ImportNewFoldersList)
        {
            this.m_ImportNewFoldersList = ImportNewFoldersList;
            InitializeComponent();
        }

        private void ScanFolderOKBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (FolderInfo cFolderInfo in AddFoldersListBoxDataSource)
            {
                // Only entries whose IsChecked is false lead to removals; checked entries keep
                // their nodes.
                if (cFolderInfo.IsChecked == false)
                {
                    // Walks backward so a removal does not shift the indexes still to be visited.
                    // Every node with a matching path is removed, not just the first.
                    for (int i = m_ImportNewFoldersList.Count - 1; i >= 0; --i)
                    {
                        FolderOperationNode node = (FolderOperationNode)m_ImportNewFoldersList[i];
                        if (node.FolderPath.Equals(cFolderInfo.FolderPath))
                        {
                            m_ImportNewFoldersList.Remove(node);
                        }
                    }
                }
            }
            this.HideWindowAnimation();
        }

        private void ModiTxtBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Sets the global flag before the options dialog opens; nothing here clears it.
            GlobalData.s_bIsOptionsSetWinExists = true;
            SetOptionsWindow winSOW = new SetOptionsWindow();
            winSOW.SetInitTab(OPTIONS.OPTIONS_FILEWATCH);
            winSOW.Owner = Application.Current.MainWindow;
            PhoebeGlobalUtil.AdjustWindowStartUpLocation(winSOW);
            winSOW.ShowWindowAnimation();
            // Any exception from ShowDialog is swallowed, so this tip window stays usable.
            try
            {
                winSOW.ShowDialog();
            }
            catch (Exception) { }
        }

        private void LocalFolderListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            double offset = 0;
            // Scrolling up subtracts the step and clamps at 0, e.g. offset 10 gives 10 - 26 = -16,
            // which becomes 0. A Delta of 0 matches neither branch and does nothing.
            if (e.Delta > 0)
            {
                offset = ParalScrol.VerticalOffset - dWheelOffset;
                if (offset > 0)
                {
                    ParalScrol.ScrollToVerticalOffset(offset);
                }
                else
                {
                    ParalScrol.ScrollToVerticalOffset(0);
                }
            }
            if (e.Delta < 0)
            {
                offset = ParalScrol.VerticalOffset + dWheelOffset;
                // Scrolling down clamps at ScrollableHeight, e.g. height 100 and offset 90 gives
                // 116, which becomes 100.
                if (offset < ParalScrol.ScrollableHeight)
                {
                    ParalScrol.ScrollToVerticalOffset(offset);
                }
                else
                {
                    ParalScrol.ScrollToVerticalOffset(ParalScrol.ScrollableHeight);
                }
            }
        }

        private void AnimationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            AddFoldersListBox.DataContext = AddFoldersListBoxDataSource;
            if (m_ImportNewFoldersList != null)
            {
                foreach (FolderOperationNode node in m_ImportNewFoldersList)
                {
                    FolderInfo cFolderInfo = new FolderInfo();
                    // Takes the text after the last backslash, so "C:\Photos\Trip" gives "Trip". A
                    // path with no backslash gives LastIndexOf -1 and keeps the whole path. A
                    // trailing backslash gives an empty name.
                    cFolderInfo.FolderName = node.FolderPath.Substring(node.FolderPath.LastIndexOf("\\") + 1, node.FolderPath.Length - node.FolderPath.LastIndexOf("\\") - 1);
                    cFolderInfo.ImageFlag = IconFlag.FolderFlag;
                    cFolderInfo.FolderPath = node.FolderPath;
                    AddFoldersListBoxDataSource.Add(cFolderInfo);
                }
            }

        }

        private void SelectAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (FolderInfo cFolderInfo in AddFoldersListBoxDataSource)
            {
                cFolderInfo.IsChecked = true;
            }
        }

        private void CancelAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (FolderInfo cFolderInfo in AddFoldersListBoxDataSource)
            {
                cFolderInfo.IsChecked = false;
            }
        }

        private void CheckBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject obj = sender as DependencyObject;
            // Climbs the visual tree from the clicked element until it reaches the ListBoxItem
            // that holds the row's FolderInfo.
            while (!(obj as ListBoxItem is ListBoxItem))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            FolderInfo cFolderInfo = (obj as ListBoxItem).DataContext as FolderInfo;
            if (cFolderInfo != null)
            {
                cFolderInfo.IsChecked = !cFolderInfo.IsChecked;
            }
            // Marks the event handled so it stops bubbling to the ListBoxItem and its ancestors
            // after the toggle.
            e.Handled = true;
        }

    }
}
