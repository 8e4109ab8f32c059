/*
 * Code-behind for a control that shows a folder tree for import beside a list of chosen folders.
 * Tree clicks walk up the visual tree to the enclosing TreeViewItem and pass its FolderViewModel
 * to the ImportFolderAssistant singleton, which owns the check state. The list's delete button
 * goes through the same singleton, finding the tree node by folder path. Two width properties set
 * the layout, and two wheel handlers scroll the TreeScrol and ParalScrol viewers by a fixed step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// ImportFoldersDispUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImportFoldersDispUserControl : UserControl
    {
        public ImportFoldersDispUserControl()
        {
            InitializeComponent();
        }



        #region       依赖属性（显示子文件夹树型控件的宽度）
        /// <summary>
        /// Registered with a default of 250, which applies whenever no value is set or bound.
        /// </summary>
        public static readonly DependencyProperty TreeViewWidthProperty = DependencyProperty.Register( "TreeViewWidth", typeof( double ), typeof( ImportFoldersDispUserControl ), new FrameworkPropertyMetadata( 250d ) );
        /// <summary>
        /// 隐藏文件时，显示子文件夹树形空间的宽度
        /// </summary>
        public double TreeViewWidth
        {
            get
            {
                return ( double )GetValue( TreeViewWidthProperty );
            }
            set
            {
                SetValue( TreeViewWidthProperty, value );
            }
        }
        #endregion    依赖属性

        #region     依赖属性（显示文件时，显示目录的宽度）
        /// <summary>
        /// Width of the folder list shown alongside files; it defaults to 180 when unset.
        /// </summary>
        public static readonly DependencyProperty ParalWidthProperty = DependencyProperty.Register( "ParalWidth", typeof( double ), typeof( ImportFoldersDispUserControl ), new FrameworkPropertyMetadata( 180d ) );
        public double ParalWidth
        {
            get
            {
                return ( double )GetValue( ParalWidthProperty );
            }
            set
            {
                SetValue( ParalWidthProperty, value );
            }
        }
        #endregion

        /// <summary>
        /// 新增的时候，自动加载当前已经存在的子节点
        /// </summary>
        private void Folder_Expanded(object sender, RoutedEventArgs e)
        {
            // OriginalSource, not sender, names the item that actually expanded, because Expanded
            // bubbles up from nested items through every ancestor.
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            FolderViewModel root = ( FolderViewModel )item.Header;

            // Each direct child of the expanded folder, not the folder itself, is passed to
            // TreeChildAutoAdd.
            foreach ( var child in root.Children )
            {
                ImportFolderAssistant.UniqueInstance.TreeChildAutoAdd( child );
            }
        }
        #region checkbox点击，处理checked

        private void CheckBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dp = sender as DependencyObject;
            // Climbs from the clicked check box through its visual parents until the enclosing
            // TreeViewItem is reached; the loop requires the sender to sit inside one.
            while ( !( dp is TreeViewItem ) )
            {
                dp = VisualTreeHelper.GetParent( dp );
            }

            FolderViewModel item = ( dp as TreeViewItem ).Header as FolderViewModel;
            if ( item == null )
            {
                return;
            }
            // A checked folder is unchecked. An unchecked (false) or indeterminate (null) one is
            // checked, so clicking a partly checked folder checks it fully.
            if ( item.IsChecked == true )
            {
                ImportFolderAssistant.UniqueInstance.FolderSelectedCheck_UnChecked( item );
            }
            else if ( item.IsChecked == null )
            {
                ImportFolderAssistant.UniqueInstance.FolderSelectedCheck_Checked( item );
            }
            else
            {
                ImportFolderAssistant.UniqueInstance.FolderSelectedCheck_Checked( item );
            }

            // Marking the click handled keeps ancestor elements from processing the same click.
            e.Handled = true;
        }
        #endregion

        private void TreeViewItemPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dp = sender as DependencyObject;
            while ( !( dp is TreeViewItem ) )
            {
                dp = VisualTreeHelper.GetParent( dp );
            }

            TreeViewItem item = dp as TreeViewItem;

            // Only a release with ClickCount 1 toggles expansion. The second release of a double
            // click reports 2, so it leaves the state as the first click set it.
            if ( e.ClickCount == 1 )
            {
                if ( !item.IsExpanded )
                {
                    item.IsExpanded = true;
                }
                else
                {
                    item.IsExpanded = false;
                }
            }

            // Handling the event stops it bubbling further up the tree, so the handler of an
            // enclosing item is not reached.
            e.Handled = true;
        }

        #region     右侧文件夹删除按钮
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if ( btn != null )
            {
                ListBoxItem lboxItem = PhoebeGloablUIUtil.TryFindParent<ListBoxItem>( btn );//删除按钮所在的ListBoxItem
                if ( lboxItem != null )
                {
                    // Nothing happens unless the button sits in a ListBoxItem whose DataContext is
                    // a FolderInfo.
                    FolderInfo fi = lboxItem.DataContext as FolderInfo;
                    if ( fi != null )
                    {
                        FolderViewModel folderview = ImportFolderAssistant.UniqueInstance.FindFolderViewModelNode( fi.FolderPath );//查找对应的FolderViewModel，修改主页面中显示目录的check状态
                        ImportFolderAssistant.UniqueInstance.FolderSelectedCheck_Deleted( folderview );
                    }
                }
            }
        }

        #endregion

        #region  鼠标滚动，treeview滚动
        /// <summary>
        /// Fixed scroll step applied per wheel event. Only the sign of Delta is used, not its size.
        /// </summary>
        double dWheelOffset = 20;
        /// <summary>
        /// 鼠标滚动，treeview滚动
        /// </summary>
        private void LocalFileTreeView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            double dOffset = 0;
            // Wheel up moves back by the step, clamped at 0. At offset 15, 15-20 gives -5, so it
            // scrolls to 0.
            if ( e.Delta > 0 )
            {
                dOffset = TreeScrol.VerticalOffset - dWheelOffset;
                if ( dOffset > 0 )
                {
                    TreeScrol.ScrollToVerticalOffset( dOffset );
                }
                else
                {
                    TreeScrol.ScrollToVerticalOffset( 0 );
                }
            }

            // Wheel down moves forward, clamped at ScrollableHeight. At offset 95 with a height of
            // 100, 95+20 gives 115, so it scrolls to 100.
            if ( e.Delta < 0 )
            {
                dOffset = TreeScrol.VerticalOffset + dWheelOffset;
                if ( dOffset < TreeScrol.ScrollableHeight )
                {
                    TreeScrol.ScrollToVerticalOffset( dOffset );
                }
                else
                {
                    TreeScrol.ScrollToVerticalOffset( TreeScrol.ScrollableHeight );
                }
            }
        }

        /// <summary>
        /// Uses the same clamped stepping as the tree handler, applied to ParalScrol.
        /// </summary>
        private void LocalFolderListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            double dOffset = 0;
            if ( e.Delta > 0 )
            {
                dOffset = ParalScrol.VerticalOffset - dWheelOffset;
                if ( dOffset > 0 )
                {
                    ParalScrol.ScrollToVerticalOffset( dOffset );
                }
                else
                {
                    ParalScrol.ScrollToVerticalOffset( 0 );
                }
            }

            if ( e.Delta < 0 )
            {
                dOffset = ParalScrol.VerticalOffset + dWheelOffset;
                if ( dOffset < ParalScrol.ScrollableHeight )
                {
                    ParalScrol.ScrollToVerticalOffset( dOffset );
                }
                else
                {
                    ParalScrol.ScrollToVerticalOffset( ParalScrol.ScrollableHeight );
                }
            }
        }
        #endregion
    }
}
