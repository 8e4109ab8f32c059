/*
 * Models one node of the local folder tree for binding. Each FolderViewModel keeps a name, a full
 * path, an icon type, a three-state check flag and a recursion flag, plus a parent link and an
 * observable list of children. The full constructors attach the new node to the parent passed in,
 * so a tree is built top-down by constructing each node with its parent. Most setters raise
 * PropertyChanged so bound views refresh. SelectedStateProperty combines IsChecked and IsRecursive
 * into one tree selection state.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Data;

using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// 本地相册树绑定的数据源
    /// </summary>
	public class FolderViewModel : INotifyPropertyChanged
    {
        // 文件夹名
        private string m_sFolderName;

        // 文件夹下子文件夹
        public ObservableCollection<FolderViewModel> Children {get; private set;}

        // 指向树上一级的引用
        private FolderViewModel m_ParentViewModel;

        // 文件夹完整路径
        private string m_sFolderFullPath;

        // 标识icon是文件夹、相机icon、UP盘icon
        private IconFlag m_ImageFlag;

        // 标识是否递归搜索子文件夹
        private bool m_bIsRecursive;

        // 标志是否导入项目包
        private bool m_bIsImported;

        // 文件夹名
        public string FolderName
        {
            get
            {
                return m_sFolderName;
            }

            set
            {
                m_sFolderName = value;
                OnPropertyChanged("FolderName");
            }
        }

        // 文件夹选中状态
        private bool? m_IsChecked = false;
        public bool? IsChecked
        {
            get
            {
                return m_IsChecked;
            }

            set
            {
                m_IsChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        // 文件夹路径
        public string FullFolderPath
        {
            get { return m_sFolderFullPath; }
            set { m_sFolderFullPath = value; OnPropertyChanged("FullFolderPath"); }
        }

        // 父亲Item的引用
        public FolderViewModel Parent
        {
            get { return m_ParentViewModel; }
            set { m_ParentViewModel = value; OnPropertyChanged("Parent"); }
        }

        // 文件夹图片类型
        public IconFlag ImageFlag
        {
            get { return m_ImageFlag; }
            set { m_ImageFlag = value; OnPropertyChanged("ImageFlag"); }
        }

        // 是否递归显示下级文件夹内的照片
        public bool IsRecursive
        {
            get { return m_bIsRecursive; }
            // Setting this raises no PropertyChanged. SelectedStateProperty has no notification of
            // its own either, so a binding on it does not refresh when this flag or IsChecked
            // changes.
            set { m_bIsRecursive = value; }
        }

        /// <summary>
        ///  文件夹是否导入
        /// </summary>
       public bool IsImported
       {
           get { return m_bIsImported; }
           set { m_bIsImported = value; }
       }
        /// <summary>
        /// Every other constructor chains here, so every node starts with an empty name, an empty
        /// path and a sorted, empty Children list.
        /// </summary>
        public FolderViewModel()
        {
            m_sFolderName = "";
            Children = new ObservableCollection<FolderViewModel>();
            m_sFolderFullPath = "";
  
            // 进行排序
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(Children);
            view.SortDescriptions.Clear();
            SortDescription sd = new SortDescription("FolderName", ListSortDirection.Ascending);
            view.SortDescriptions.Add(sd);
        }

        /// <summary>
        /// 构造单个FolderViewModel
        /// </summary>
        /// <param name="name">Folder名（不含路径）</param>
        /// <param name="bIsChecked">是否是选中状态</param>
        /// <param name="imageFlag">图片类型</param>
        /// <param name="parent">父视图</param>
		public FolderViewModel(string name, bool? bIsChecked, bool bIsImported, IconFlag imageFlag, FolderViewModel parent)
            : this()
        {
            // These fields are written directly, so name, path and import flag raise no change
            // events here. ImageFlag and IsChecked go through their setters, but no handler can be
            // attached yet during construction.
            m_sFolderName = name;
            m_sFolderFullPath = "";
            m_bIsImported = bIsImported;
            ImageFlag = imageFlag;

            if (parent != null)
            {
                // Adding to the parent's Children raises that collection's change event, so a
                // bound tree shows the new node at once and sorted by name. A null parent leaves
                // this node detached as a root.
                parent.Children.Add(this);
                m_ParentViewModel = parent;
            }

            IsChecked = bIsChecked;
        }

        /// <summary>
        /// IsRecursive is false
        /// </summary>
        public FolderViewModel(string name, string fullPath, bool? bIsChecked, bool bIsImported, IconFlag imageFlag, FolderViewModel parent)
            : this(name, bIsChecked, bIsImported, imageFlag, parent)
        {
            // The chained constructor has already set the path to empty, and this overwrites it.
            // IsRecursive keeps its default of false.
            m_sFolderFullPath = fullPath;
        }

        /// <summary>
        /// 文件夹处于Checked选中状态时表示处于当前文件夹及递归下级文件夹，
        /// 文件夹处于indeterminate选中状态时表示处于当前文件夹但不递归下级文件夹，
        /// 文件夹处于uncheck选中状态时表示当前文件夹及下级文件夹均未选中
        /// </summary>
        public TreeItemSelectedState SelectedStateProperty
        {
            // Examples of IsChecked/IsRecursive: true/true gives AllSelected, true/false gives
            // SingleSelected, null/false gives VirtualSelected and false/false gives NotSelected.
            // Any IsChecked other than true with IsRecursive true, such as null/true, reaches the
            // final else and also gives NotSelected.
            get
            {
                // 选中该文件夹并且选中状态是递归（此时IsRecursive等于true）
                if (IsChecked == true && IsRecursive == true)
                    return TreeItemSelectedState.AllSelected;
                    // 选中该文件夹但不递归（此时IsRecursive等于false）
                else if (IsChecked == true && IsRecursive == false)
                    return TreeItemSelectedState.SingleSelected;
                    // 没有选中该文件夹但递归（此时IsRecursive等于false）
                else if (IsChecked == null && IsRecursive == false)
                    return TreeItemSelectedState.VirtualSelected;
                    // 没有选中该文件夹并且不递归（此时IsRecursive等于false）
                else if (IsChecked != true && IsRecursive == false)
                    return TreeItemSelectedState.NotSelected;
                else
                    return TreeItemSelectedState.NotSelected;
            }
        }

        /// <summary>
        /// Returns a one-element collection holding an unnamed root node with an empty path and no
        /// children, to serve as the top level of the tree.
        /// </summary>
        public static ObservableCollection<FolderViewModel> InitFolderTree()
        {
            // 系统文件夹
            FolderViewModel rootNode = new FolderViewModel();

            // 添加系统文件夹到FolderView
			ObservableCollection<FolderViewModel> RootViewModelCollection = new ObservableCollection<FolderViewModel>();
            RootViewModelCollection.Add(rootNode);

            return RootViewModelCollection;
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        protected void OnPropertyChanged(string info)
        {
            // Raises the event only when subscribers exist. With none attached, the setters just
            // store the value.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
