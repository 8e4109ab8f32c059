/*
 * Keeps a list of folders as WPF dependency-property data for binding. FolderParallelDataSource
 * owns one observable collection of FolderInfo items. Each FolderInfo stores a name, a path, an
 * icon type and a nullable checked flag, each as a dependency property with a default value.
 * Changes to the collection raise collection-change notifications, and setting a FolderInfo value
 * notifies bindings through the dependency-property system.
 */
using System.Windows;
using System.Collections.ObjectModel;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
	/// <summary>
	/// 款式复用文件夹模式的datasource结构
	/// </summary>
	public class FolderParallelDataSource : DependencyObject
	{
		/// <summary>
		/// 包含文件夹信息的可观察集合
		/// </summary>
		public static readonly DependencyProperty FoldersCollectionProperty =
			DependencyProperty.Register("FoldersCollection",
			typeof(ObservableCollection<FolderInfo>),
			typeof(FolderParallelDataSource));

		/// <summary>
		/// FolderCollection属性的get方法
		/// </summary>
		public ObservableCollection<FolderInfo> FoldersCollection
		{
			get { return (ObservableCollection<FolderInfo>)GetValue(FoldersCollectionProperty); }
			set { SetValue(FoldersCollectionProperty, value); }
		}

		/// <summary>
		/// 初始化OberservableCollection为空集合
		/// </summary>
		public FolderParallelDataSource()
		{
			// Runs on every construction, so FoldersCollection is never null on a new source
			// unless a caller later sets it to null.
			FoldersCollection = new ObservableCollection<FolderInfo>();
		}


	}

	/// <summary>
	/// 文件夹信息，作为数值的dependencyObject
	/// </summary>
	public class FolderInfo : DependencyObject
	{
		public FolderInfo()
		{
		}
		/// <summary>
		/// 文件夹名的依赖属性
		/// </summary>
		public static readonly DependencyProperty FolderNamePropty =
			DependencyProperty.Register("FolderName",
			typeof(string),
			typeof(FolderInfo),
			new FrameworkPropertyMetadata(""));

		/// <summary>
		/// 文件夹路径的依赖属性
		/// </summary>
		public static readonly DependencyProperty FolderPathPropty =
			DependencyProperty.Register("FolderPath",
			typeof(string),
			typeof(FolderInfo),
			new FrameworkPropertyMetadata(""));

		/// <summary>
		/// 文件夹图标类型的依赖属性
		/// </summary>
		public static readonly DependencyProperty ImageFlagPropty =
			DependencyProperty.Register("ImageFlag",
			typeof(IconFlag),
			typeof(FolderInfo),
			new FrameworkPropertyMetadata(IconFlag.FolderFlag));

		/// <summary>
		/// 文件夹是否被选中导入照片篮的依赖属性
		/// </summary>
		public static readonly DependencyProperty IsCheckedPropty =
			DependencyProperty.Register("IsChecked",
			typeof(bool?),
			typeof(FolderInfo),
			new FrameworkPropertyMetadata(true));


		/// <summary>
		/// ImageFlag属性的get方法
		/// </summary>
		public IconFlag ImageFlag
		{
			// The getter unboxes the stored value as IconFlag. That works because the registration
			// types the property as IconFlag, so only IconFlag values can be stored.
			get { return (IconFlag)GetValue(FolderInfo.ImageFlagPropty); }
			set { SetValue(FolderInfo.ImageFlagPropty, value); }
		}

		/// <summary>
		/// FolderName属性的get方法
		/// </summary>
		public string FolderName
		{
			get { return (string)GetValue(FolderInfo.FolderNamePropty); }
			set { SetValue(FolderInfo.FolderNamePropty, value); }
		}

		/// <summary>
		/// FolderPath属性的get方法
		/// </summary>
		public string FolderPath
		{
			get { return (string)GetValue(FolderInfo.FolderPathPropty); }
			set { SetValue(FolderInfo.FolderPathPropty, value); }
		}

		/// <summary>
		/// IsChecked属性的get方法
		/// </summary>
		public bool? IsChecked
		{
			get { return (bool?)GetValue(IsCheckedPropty); }
			set { SetValue(IsCheckedPropty, value); }
		}
	}
}
