/*
 * Builds and maintains the folder-selection tree used to import local folders: drive roots, plus
 * desktop and pictures shortcuts inserted at the top, each filled with child folders read from
 * disk. The set of already-imported paths, read from FileManager's local folder collection, marks
 * nodes as imported and sets their initial tri-state check. Check changes go through
 * ProcessFolderViewModelState, which pushes IsChecked and IsRecursive down to descendants and up
 * to ancestors, adding or removing matching FolderInfo entries in the parallel data source.
 * StartImport then walks the tree, turns the difference between checked and imported into delete
 * and import operations, and hands them to FileProcessAssistant. An init method must run before
 * lookups or StartImport, because every lookup reads the shared root collection and imported-path
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Collections.ObjectModel;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Reached through UniqueInstance; tree lookups such as FindDiskViewModelNode read the root
    /// collection of that one instance.
    /// </summary>
    public class ImportFolderAssistant
    {
        /// <summary>
        /// Root collection of the tree, supplied by the caller on init and cleared there; drive
        /// nodes are appended, and the desktop and pictures nodes go to indexes 0 and 1.
        /// </summary>
        public ObservableCollection<FolderViewModel> m_TreefolderList;
        /// <summary>
        /// Set during ScanFolderOperataionList when at least one delete operation is produced;
        /// reset at the start of each StartImport.
        /// </summary>
        private bool m_bIsDeleOp = false;
        /// <summary>
        /// Set during the scan when at least one import operation is produced; together with the
        /// delete flag it decides whether the run is passed as a pure clear.
        /// </summary>
        private bool m_bIsImportOp = false;
        /// <summary>
        /// Flat list of selected folders kept beside the tree; a checked node is matched to its
        /// FolderInfo by FolderPath equal to the node's FullFolderPath.
        /// </summary>
        public FolderParallelDataSource m_folderParalDataSource;
        /// <summary>
        /// Already-imported paths in GetExtractDirPath form; filled by InitExistLocalFoldersData,
        /// matched exactly by IsExistFolderInImportPathList, and emptied after StartImport hands
        /// off its operations.
        /// </summary>
        public List<string> m_ExistImportPathList = new List<string>();

        /// <summary>
        /// Private, so the nested holder class is the only creator.
        /// </summary>
        private ImportFolderAssistant()
        {
        }

        /// <summary>
        /// The instance sits in a static readonly field of the nested holder class and is created
        /// once by the runtime before its first use.
        /// </summary>
        public static ImportFolderAssistant UniqueInstance
        {
            get
            {
                return ImportFolderAssistantCenter.uniqueInstance;
            }
        }

        /// <summary>
        /// 初始化本地导入文件夹
        /// </summary>
        /// <param name="folderList">树形结构数据集</param>
        public void InitLocalFolderDataSourcebyGuidance(ObservableCollection<FolderViewModel> treeDataSource, FolderParallelDataSource folderParalDataSource)
        {
            // Unlike InitLocalFolderDataSource, this does not reload the imported-path list, so
            // nodes are marked imported from whatever the list holds (empty after a completed
            // StartImport), and no imported folders are rebuilt into the tree.
            m_TreefolderList = treeDataSource;
            m_folderParalDataSource = folderParalDataSource;
            if (m_TreefolderList != null)
            {
                // Clearing reuses the caller's collection instance, so observers of that
                // ObservableCollection are notified of the rebuild.
                m_TreefolderList.Clear();
            }
            InitFirstLevelNode();
        }

        /// <summary>
        /// 初始化本地导入文件夹
        /// </summary>
        /// <param name="folderList">树形结构数据集</param>
        public void InitLocalFolderDataSource(ObservableCollection<FolderViewModel> treeDataSource, FolderParallelDataSource folderParalDataSource)
        {
            m_TreefolderList = treeDataSource;
            m_folderParalDataSource = folderParalDataSource;
            if (m_TreefolderList != null)
            {
                m_TreefolderList.Clear();
            }
            // The imported-path list must be loaded first, because InitFirstLevelNode and the
            // child enumeration consult it to mark nodes imported and to skip imported children.
            InitExistLocalFoldersData();
            InitFirstLevelNode();

            // Rebuilds each previously imported folder as a node, walking the collection from last
            // to first; CreateFolderViewModelNode creates any missing ancestors on the way.
            int index = FileManager.UniqueInstance.LocalParallelDataSource.LocalFolderDataCollection.Count - 1;
            string tempPath = "";
            for (; index >= 0; index--)
            {
                tempPath = FileManager.UniqueInstance.LocalParallelDataSource.LocalFolderDataCollection[index].FolderFullPath;

                // Length above 3 skips drive roots such as "C:\" (three characters), which come
                // from InitFirstLevelNode and cannot be created by CreateFolderViewModelNode
                // because they have no parent directory.
                if (!string.IsNullOrEmpty(tempPath) && (tempPath.Length > 3))
                {
                    FolderViewModel tempNode = CreateFolderViewModelNode(tempPath, m_folderParalDataSource.FoldersCollection);

                    if (tempNode == null)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("CreateFolderViewModelNode is null " + tempPath, true);
                    }
                    else
                    {
                        // Marked imported after creation so that a later uncheck turns into a
                        // delete operation in ScanFolderOperataionList.
                        tempNode.IsImported = true;

                        // The Any check keeps the parallel list free of duplicate paths, since the
                        // same folder may already have been added by an earlier check propagation.
                        if (tempNode.IsChecked == true && m_folderParalDataSource != null
                            && !m_folderParalDataSource.FoldersCollection.Any(f => f.FolderPath.Equals(tempNode.FullFolderPath)))
                        {
                            FolderInfo rFolder = new FolderInfo();
                            rFolder.FolderName = tempNode.FolderName;
                            rFolder.FolderPath = tempNode.FullFolderPath;
                            m_folderParalDataSource.FoldersCollection.Add(rFolder);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// 开始导入
        /// </summary>
        public void StartImport()
        {
            // Deletions are inserted at the front and imports appended, so every delete comes
            // before every import in this list.
            List<FolderOperationNode> operationList = new List<FolderOperationNode>();

            //导入文件夹为空，即应该执行清除文件夹
            if (m_TreefolderList.Count == 0)
            {
                return;
            }

            //去除“计算机”位置，无法导入操作，<=3较为安全
            if (Application.Current != null)
            {
                // On the UI dispatcher, removes up to two leading entries whose path is longer
                // than 3 characters, normally the desktop and pictures shortcuts that
                // InitFirstLevelNode puts before the drive roots; a drive root such as "C:\" is 3
                // characters and stops the removal, so the scan starts from the drives.
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Threading.ThreadStart(delegate
                    {
                        if (m_TreefolderList[0].FullFolderPath.Length > 3)
                        {
                            m_TreefolderList.RemoveAt(0);
                            if (m_TreefolderList[0].FullFolderPath.Length > 3)
                            {
                                m_TreefolderList.RemoveAt(0);
                            }
                        }

                    }));
            }

            // Reset here because ScanFolderOperataionList only ever sets these flags, never clears
            // them.
            m_bIsDeleOp = false;
            m_bIsImportOp = false;
            bool bIsClear = false;

            ScanFolderOperataionList(m_TreefolderList, operationList);

            if (operationList == null || operationList.Count == 0)
            {
                return;
            }

            //全部为删除操作
            if (m_bIsDeleOp && !m_bIsImportOp)
            {
                // Example: if every change is an uncheck of imported folders, only m_bIsDeleOp is
                // set and the operations are passed as a clear.
                bIsClear = true;
            }

            FileProcessAssistant.UniqueInstance.StartFolderImport(operationList, bIsClear);

            // Emptied so that later IsExistFolderInImportPathList calls return false until
            // InitExistLocalFoldersData reloads it.
            m_ExistImportPathList.Clear();
        }

        /// <summary>
        /// Depth-first walk that turns each node's check and imported state into at most one
        /// operation, then decides whether its children can still hold changes.
        /// </summary>
        private void ScanFolderOperataionList(ObservableCollection<FolderViewModel> root, List<FolderOperationNode> operationList)
        {
            foreach (FolderViewModel subRoot in root)
            {
                // Imported but now unchecked or partial becomes a delete at index 0; it is
                // recursive only when the node is fully unchecked (false), not partial (null).
                if ((subRoot.IsChecked != true) && subRoot.IsImported)
                {
                    InsertFolderOperation(operationList, 0, subRoot.FullFolderPath, true, subRoot.IsChecked == false, true);
                    m_bIsDeleOp = true;
                }
                else if (subRoot.IsChecked == true && !subRoot.IsImported)
                {
                    // Checked but not yet imported becomes an import appended at the end, carrying
                    // the node's own IsRecursive.
                    InsertFolderOperation(operationList, operationList.Count, subRoot.FullFolderPath, false, subRoot.IsRecursive, false);
                    m_bIsImportOp = true;
                }

                // Children are visited for partial or single selections, for unselected folders
                // not yet imported, and for fully selected imported folders; other combinations
                // are not descended into.
                if (subRoot.SelectedStateProperty == TreeItemSelectedState.VirtualSelected
                    || subRoot.SelectedStateProperty == TreeItemSelectedState.SingleSelected
                    || (subRoot.SelectedStateProperty == TreeItemSelectedState.NotSelected && !subRoot.IsImported)
                    || (subRoot.SelectedStateProperty == TreeItemSelectedState.AllSelected && subRoot.IsImported))
                {
                    ScanFolderOperataionList(subRoot.Children, operationList);
                }
            }
        }

        /// <summary>
        /// Builds the operation and inserts it at insertIndex; passing 0 prepends and passing
        /// list.Count appends.
        /// </summary>
        private void InsertFolderOperation(List<FolderOperationNode> list, int insertIndex, string path, bool isImported, bool isRecursive, bool isDelete)
        {
            FolderOperationNode node = new FolderOperationNode();
            node.FolderPath = path;
            node.IsImported = isImported;
            node.IsRecursive = isRecursive;
            node.IsDelete = isDelete;

            list.Insert(insertIndex, node);
        }

        /// <summary>
        /// 向根Collection中添加第一层节点
        /// </summary>
        public void InitFirstLevelNode()
        {
            // 添加固定磁盘
            DriveInfo[] drive = DriveInfo.GetDrives();
            // Builds the root level: one node per ready fixed or removable drive, then the desktop
            // at index 0 and the pictures folder at index 1.
            foreach (DriveInfo info in drive)
            {
                //排除软驱
                if (info.RootDirectory.Name.ToLower().Contains("a:") || info.RootDirectory.Name.ToLower().Contains("b:"))
                {
                    // Drives whose lower-cased root name contains "a:" or "b:" are left out.
                    continue;
                }

                // Other drive types, such as network or optical, are left out, as are drives whose
                // IsReady is false.
                if (info.DriveType == DriveType.Fixed || info.DriveType == DriveType.Removable)
                {
                    if (info.IsReady)
                    {
                        // CreateDiskNode appends the drive to the root collection, or returns the
                        // existing node when that path is already there.
                        FolderViewModel childFolderView = CreateDiskNode(info.Name.ToString());

                        if (childFolderView != null && IsExistFolderInImportPathList(childFolderView.FullFolderPath))
                        {
                            childFolderView.IsImported = true;
                        }

                        // A drive that ends up checked is mirrored into the parallel list.
                        if (childFolderView.IsChecked == true && m_folderParalDataSource != null)
                        {
                            FolderInfo rFolder = new FolderInfo();
                            rFolder.FolderName = childFolderView.FolderName;
                            rFolder.FolderPath = childFolderView.FullFolderPath;
                            m_folderParalDataSource.FoldersCollection.Add(rFolder);
                        }
                    }
                }
            }

            // 添加桌面
            {
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // The desktop node is created with its parent folder node as Parent, building
                // missing ancestors under the drive; the same node is then also inserted at the
                // root.
                FolderViewModel desktopFolderView = CreateFolderViewModelNode(desktopPath, m_folderParalDataSource.FoldersCollection);

                if (desktopFolderView != null)
                {
                    // Only the display caption is replaced with a localized string; FullFolderPath
                    // keeps the real path.
                    desktopFolderView.FolderName = PhoebeGlobalUtil.GetStringByID("SID_Public_Desktop");

                    if (IsExistFolderInImportPathList(desktopFolderView.FullFolderPath))
                    {
                        desktopFolderView.IsImported = true;
                    }

                    // Index 0 puts the desktop ahead of the drives appended above.
                    m_TreefolderList.Insert(0, desktopFolderView);

                    // Fills one level of child folders under the desktop.
                    TreeChildAutoAdd(desktopFolderView);
                }

                if (desktopFolderView != null && desktopFolderView.IsChecked == true && m_folderParalDataSource != null)
                {
                    FolderInfo rFolder = new FolderInfo();
                    rFolder.FolderName = desktopFolderView.FolderName;
                    rFolder.FolderPath = desktopFolderView.FullFolderPath;
                    m_folderParalDataSource.FoldersCollection.Add(rFolder);
                }
            }

            // 添加我的图片
            {
                string picPaht = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

                // Built the same way as the desktop node, through its drive and ancestor chain.
                FolderViewModel picFolderView = CreateFolderViewModelNode(picPaht, m_folderParalDataSource.FoldersCollection);
                if (picFolderView != null)
                {
                    picFolderView.FolderName = PhoebeGlobalUtil.GetStringByID("SID_Public_MyPicture");

                    if (IsExistFolderInImportPathList(picFolderView.FullFolderPath))
                    {
                        picFolderView.IsImported = true;
                    }

                    // Index 1 places pictures directly after the desktop when the desktop node was
                    // created.
                    m_TreefolderList.Insert(1, picFolderView);

                    TreeChildAutoAdd(picFolderView);
                }

                if (picFolderView != null && picFolderView.IsChecked == true && m_folderParalDataSource != null)
                {
                    FolderInfo rFolder = new FolderInfo();
                    rFolder.FolderName = picFolderView.FolderName;
                    rFolder.FolderPath = picFolderView.FullFolderPath;
                    m_folderParalDataSource.FoldersCollection.Add(rFolder);
                }
            }
        }

        /// <summary>
        /// 初始化本地目录数据
        /// </summary>
        public void InitExistLocalFoldersData()
        {
            // Rebuilt from scratch on each call, so the list reflects only the current FileManager
            // collection.
            m_ExistImportPathList.Clear();

            if (FileManager.UniqueInstance.LocalParallelDataSource.LocalFolderDataCollection.Count == 0)
            {
                return;
            }
            string tempPath = "";
            for (int index = FileManager.UniqueInstance.LocalParallelDataSource.LocalFolderDataCollection.Count - 1; index >= 0; index--)
            {
                // Stored in GetExtractDirPath form because every path comparison in this class
                // normalizes both sides with it.
                tempPath = PhoebeGlobalUtil.GetExtractDirPath(FileManager.UniqueInstance.LocalParallelDataSource.LocalFolderDataCollection[index].FolderFullPath);

                m_ExistImportPathList.Add(tempPath);
            }
        }

        /// <summary>
        /// Applies a check state to an existing node found by path and propagates it; a path with
        /// no node is ignored.
        /// </summary>
        public void SetDeskAndMyPictureChecked(string path, bool? bIsChecked, bool bIsRecursive)
        {
            FolderViewModel tempModel = FindFolderViewModelNode(path);

            if (tempModel != null)
            {
                tempModel.IsChecked = bIsChecked;
                tempModel.IsRecursive = bIsRecursive;

                ProcessFolderViewModelState(tempModel);
            }
        }

        /// <summary>
        /// Tri-state result: true when the path itself is imported, null when a direct child folder
        /// has a checked or partial node, false otherwise.
        /// </summary>
        public bool? IsCheckedByFolderPath(string sFolderPath)
        {
            if (IsExistFolderInImportPathList(sFolderPath))
            {
                return true;
            }
            else if (HasSubFolderImport(PhoebeGlobalUtil.GetExtractDirPath(sFolderPath)))
            {
                return null;
            }

            return false;
        }

        /// <summary>
        /// Lists entries under parentPath with FileFind and reports whether any listed name,
        /// appended directly to parentPath, maps to a tree node that is checked or partial; only
        /// one level is examined, and names with no node count as unselected.
        /// </summary>
        public bool HasSubFolderImport(string parentPath)
        {
            string[] childs, files;

            FileFind.GetFiles(parentPath, out childs, out files);

            if (files.Length > 0)
            {
                for (int fileIndex = files.Length - 1; fileIndex >= 0; fileIndex--)
                {
                    FolderViewModel tempModel = FindFolderViewModelNode(parentPath + files[fileIndex]);

                    if (tempModel != null && (tempModel.IsChecked == true || tempModel.IsChecked == null))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the deepest existing ancestor, then expects the target to be that ancestor or one
        /// of its direct children; otherwise returns null.
        /// </summary>
        public FolderViewModel FindFolderViewModelNode(string sFullPath)
        {
            FolderViewModel parentNode = FindBestParentNode(sFullPath);

            if (parentNode == null)
            {
                return null;
            }

            return FindFolderViewModelNode(parentNode, sFullPath);
        }

        /// <summary>
        /// Example: "C:\Users\Me\Pictures" gives ancestors ["C:\Users\Me", "C:\Users", "C:\"]; the
        /// search starts at the drive node for the last entry and walks toward the first, keeping
        /// the deepest node found before the chain breaks.
        /// </summary>
        private FolderViewModel FindBestParentNode(string sFullPath)
        {
            if (sFullPath.Length > 3)
            {
                List<string> parentPathList = new List<string>();

                string tempPath;
                try
                {
                    // GetDirectoryName returns null at a root, which ends the loop; on malformed
                    // paths it throws, which is logged and yields null.
                    for (tempPath = System.IO.Path.GetDirectoryName(sFullPath); !string.IsNullOrEmpty(tempPath); tempPath = System.IO.Path.GetDirectoryName(tempPath))
                    {
                        parentPathList.Add(tempPath);
                    }
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("FindBestParentNode ERROR: " + ex.Message, true);
                    return null;
                }

                if (parentPathList.Count > 0)
                {
                    // The last collected entry is the drive root.
                    FolderViewModel findNode = FindDiskViewModelNode(parentPathList[parentPathList.Count - 1]);
                    FolderViewModel bestNode = findNode;

                    if (findNode != null)
                    {
                        for (int idx = parentPathList.Count - 2; idx >= 0; idx--)
                        {
                            findNode = FindViewModelNodeInSingleLevel(findNode, parentPathList[idx]);

                            if (findNode == null)
                            {
                                break;
                            }
                            else
                            {
                                bestNode = findNode;
                            }
                        }
                    }
                    else
                    {
                        PhoebeGlobalTrace.WriteMsgLog("Find Driver Node ERROR: " + parentPathList[parentPathList.Count - 1], true);
                    }

                    // Can be just the drive node when no deeper ancestor exists in the tree yet.
                    return bestNode;
                }
            }
            else
            {
                // Paths of 3 characters or fewer are treated as drive roots.
                return FindDiskViewModelNode(sFullPath);
            }

            return null;
        }

        /// <summary>
        /// 查找磁盘节点
        /// </summary>
        /// <param name="sDiskFullPath">路径，如 C:\</param>
        /// <returns>model无则返回null</returns>
        public FolderViewModel FindDiskViewModelNode(string sDiskFullPath)
        {
            // Anything longer than a drive root such as "C:\" is rejected without searching.
            if (sDiskFullPath.Length > 3)
            {
                return null;
            }

            sDiskFullPath = PhoebeGlobalUtil.GetExtractDirPath(sDiskFullPath);

            // Searches the singleton's root collection; the desktop and pictures entries there
            // have longer paths, so they cannot match a drive root.
            foreach (FolderViewModel temp in UniqueInstance.m_TreefolderList)
            {
                if (PhoebeGlobalUtil.GetExtractDirPath(temp.FullFolderPath) == sDiskFullPath)
                {
                    return temp;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the parent itself if its path matches, else the matching direct child, else
        /// null; it never searches deeper.
        /// </summary>
        public FolderViewModel FindViewModelNodeInSingleLevel(FolderViewModel parentViewModel, string sFullPath)
        {
            sFullPath = PhoebeGlobalUtil.GetExtractDirPath(sFullPath);

            if (PhoebeGlobalUtil.GetExtractDirPath(parentViewModel.FullFolderPath) == sFullPath)
            {
                return parentViewModel;
            }
            else if (parentViewModel.Children.Count == 0)
            {
                return null;
            }
            else
            {
                for (int idx = parentViewModel.Children.Count - 1; idx >= 0; idx--)
                {
                    if (PhoebeGlobalUtil.GetExtractDirPath(parentViewModel.Children[idx].FullFolderPath) == sFullPath)
                    {
                        return parentViewModel.Children[idx];
                    }
                }
            }

            return null;
        }

        public FolderViewModel FindFolderViewModelNode(FolderViewModel parentViewModel, string sFullPath)
        {
            sFullPath = PhoebeGlobalUtil.GetExtractDirPath(sFullPath);

            if (PhoebeGlobalUtil.GetExtractDirPath(parentViewModel.FullFolderPath) == sFullPath)
            {
                return parentViewModel;
            }
            else if (parentViewModel.Children.Count == 0)
            {
                return null;
            }

            FolderViewModel singleLevelModel = FindViewModelNodeInSingleLevel(parentViewModel, sFullPath);

            if (singleLevelModel == null)
            {
                return null;
            }

            // The recursion stops at once, because the matched child then matches itself in the
            // first test, so at most one level below parentViewModel is searched.
            return FindFolderViewModelNode(singleLevelModel, sFullPath);

        }

        /// <summary>
        /// Makes sure a node exists for sFullPath by finding or recursively creating each missing
        /// ancestor, then adds or returns the node itself.
        /// </summary>
        public FolderViewModel CreateFolderViewModelNode(string sFullPath, ObservableCollection<FolderInfo> paralFolder)
        {
            if (string.IsNullOrEmpty(sFullPath))
            {
                return null;
            }

            sFullPath = PhoebeGlobalUtil.GetStandardDirPath(sFullPath);

            // 获取上一层目录
            string tempParentPath = System.IO.Path.GetDirectoryName(sFullPath);

            // GetDirectoryName gives null for a root, so this returns null for drives and ends the
            // recursion there.
            if (string.IsNullOrEmpty(tempParentPath))
            {
                return null;
            }

            // Example: creating "C:\A\B" when only the C: drive node exists first creates "C:\A"
            // under the drive, then "C:\A\B" under it; if the drive node is missing, every level
            // returns null and logs.
            FolderViewModel parentFolderViewModel = FindFolderViewModelNode(tempParentPath);

            if (parentFolderViewModel == null)
            {
                parentFolderViewModel = CreateFolderViewModelNode(tempParentPath, paralFolder);

                if (parentFolderViewModel == null)
                {
                    PhoebeGlobalTrace.WriteMsgLog("(ImportWin) Create Parent FolderNode ERROR: " + tempParentPath, true);
                    return null;
                }
            }

            string sCaption = System.IO.Path.GetFileName(sFullPath);
            // The initial check comes from the imported list and the children's selection, via
            // IsCheckedByFolderPath.
            bool? bIsSelected = IsCheckedByFolderPath(sFullPath);
            return AddFolderViewModelNode(sCaption, PhoebeGlobalUtil.GetExtractDirPath(sFullPath), parentFolderViewModel, bIsSelected, IconFlag.FolderFlag, IsExistFolderInImportPathList(sFullPath));
        }

        public FolderViewModel CreateDiskNode(string diskName)
        {
            // The drive path is normalized for the node; the imported-list check normalizes the
            // name itself.
            return AddDiskFolderViewModelNode(diskName, PhoebeGlobalUtil.GetExtractDirPath(diskName), m_TreefolderList, IconFlag.DiskFlag, IsExistFolderInImportPathList(diskName));
        }

        /// <summary>
        /// Returns an existing child with the same normalized path instead of making a duplicate; a
        /// new node's initial check state is propagated through ProcessFolderViewModelState.
        /// </summary>
        public FolderViewModel AddFolderViewModelNode(string caption, string folderPath, FolderViewModel parentViewModel, bool? IsSelected, IconFlag iconFlag, bool bIsImported)
        {
            FolderViewModel tempFolderViewModel = IsExistFolderViewModel(parentViewModel.Children, folderPath);
            if (tempFolderViewModel != null)
            {
                return tempFolderViewModel;
            }

            tempFolderViewModel = new FolderViewModel(caption, folderPath, IsSelected, bIsImported, iconFlag, parentViewModel);

            ProcessFolderViewModelState(tempFolderViewModel);

            return tempFolderViewModel;
        }

        /// <summary>
        /// Linear search from the end of the list by normalized path; returns the first match or
        /// null.
        /// </summary>
        public FolderViewModel IsExistFolderViewModel(ObservableCollection<FolderViewModel> viewModelList, string folderPath)
        {
            folderPath = PhoebeGlobalUtil.GetExtractDirPath(folderPath);
            for (int idx = viewModelList.Count - 1; idx >= 0; idx--)
            {
                if (PhoebeGlobalUtil.GetExtractDirPath(viewModelList[idx].FullFolderPath) == folderPath)
                {
                    return viewModelList[idx];
                }
            }

            return null;
        }

        /// <summary>
        /// Children are enumerated while the drive is still unchecked, so AddSpecialFolder passes
        /// no check down to them; the state computed afterward is assigned directly and not
        /// propagated.
        /// </summary>
        public FolderViewModel AddDiskFolderViewModelNode(string caption, string folderPath, ObservableCollection<FolderViewModel> parentViewModelList, IconFlag iconFlag, bool bIsImported)
        {
            FolderViewModel tempFolderViewModel = IsExistFolderViewModel(parentViewModelList, folderPath);
            if (tempFolderViewModel != null)
            {
                return tempFolderViewModel;
            }

            tempFolderViewModel = new FolderViewModel(caption, folderPath, false, bIsImported, iconFlag, null);
            TreeChildAutoAdd(tempFolderViewModel);
            parentViewModelList.Add(tempFolderViewModel);

            bool? isCheck = IsCheckedByFolderPath(caption);
            tempFolderViewModel.IsChecked = isCheck;

            return tempFolderViewModel;
        }

        /// <summary>
        /// 自动添加子节点
        /// </summary>
        public void TreeChildAutoAdd(FolderViewModel folderView)
        {
            // Adds one level of child folders, skipping names that FCommonUtil.IsFolderFilt
            // filters out and folders already imported; imported folders are instead rebuilt by
            // InitLocalFolderDataSource with IsImported set.
            string[] childs, files;

            FileFind.GetFiles(folderView.FullFolderPath, out childs, out files);

            string childPath;
            foreach (string tempChildName in files)
            {
                try
                {
                    // Path.Combine throws on invalid path characters; such an entry is logged and
                    // skipped.
                    childPath = System.IO.Path.Combine(folderView.FullFolderPath, tempChildName);
                }
                catch (System.Exception)
                {
                    string sErrLog = string.Format("Path combine fail: {0} [combine] {1}",
                                                    folderView, folderView.FullFolderPath, tempChildName);

                    PhoebeGlobalTrace.WriteMsgLog(sErrLog, true);
                    continue;
                }

                if (!FCommonUtil.IsFolderFilt(childPath) && !IsExistFolderInImportPathList(childPath))
                {
                    AddSpecialFolder(tempChildName, childPath, folderView);
                }
            }
        }

        /// <summary>
        /// Same filtering as TreeChildAutoAdd, but it recurses into every added child, so it reads
        /// the whole subtree from disk.
        /// </summary>
        public void AddAllChilrenNode(FolderViewModel folderView)
        {
            string[] childs, files;

            FileFind.GetFiles(folderView.FullFolderPath, out childs, out files);

            string childPath;
            foreach (string tempChildName in files)
            {
                try
                {
                    childPath = System.IO.Path.Combine(folderView.FullFolderPath, tempChildName);
                }
                catch (System.Exception)
                {
                    string sErrLog = string.Format("Path combine fail: {0} [combine] {1}",
                                                    folderView, folderView.FullFolderPath, tempChildName);

                    PhoebeGlobalTrace.WriteMsgLog(sErrLog, true);
                    continue;
                }

                if (!FCommonUtil.IsFolderFilt(childPath) && !IsExistFolderInImportPathList(childPath))
                {
                    FolderViewModel tempView = AddSpecialFolder(tempChildName, childPath, folderView);

                    AddAllChilrenNode(tempView);
                }
            }
        }

        /// <summary>
        /// 判断从本地网络数据中加载出来的导入文件夹是否存在
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public bool IsExistFolderInImportPathList(string fullPath)
        {
            // Exact match after normalization; List.Contains uses ordinal, case-sensitive string
            // equality.
            fullPath = PhoebeGlobalUtil.GetExtractDirPath(fullPath);
            if (m_ExistImportPathList.Contains(fullPath))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the existing child for this path or a new unchecked, not-imported one; either
        /// way, a fully checked recursive parent passes checked and recursive down to it.
        /// </summary>
        public FolderViewModel AddSpecialFolder(string caption, string folderPath, FolderViewModel parentViewModel)
        {
            FolderViewModel tempFolderViewModel = IsExistFolderViewModel(parentViewModel.Children, folderPath);
            if (tempFolderViewModel == null)
            {
                tempFolderViewModel = new FolderViewModel(caption, folderPath, false, false, IconFlag.FolderFlag, parentViewModel);
            }

            if (parentViewModel.IsChecked == true && parentViewModel.IsRecursive)
            {
                tempFolderViewModel.IsRecursive = true;
                tempFolderViewModel.IsChecked = true;
            }

            return tempFolderViewModel;
        }

        /// <summary>
        /// 处理FolderViewModel的状态
        /// </summary>
        /// <param name="currentModel">当前FolderViewModel</param>
        public void ProcessFolderViewModelState(FolderViewModel currentModel)
        {
            // 判断点击后Model状态
            if (currentModel.IsChecked == true)
            {
                // 状态1：父节点全部被选中
                if (currentModel.IsRecursive)
                {
                    // Checked recursively: every descendant is set checked and recursive,
                    // ancestors not fully checked become partial, and each ancestor's recursive
                    // flag is recomputed from its direct children.
                    ProcessAllSubFolderViewModel(currentModel, true, true, true, true);
                    ProcessAllParentIsCheckedByAllSelected(currentModel);
                    ProcessAllParentRecursiveNeedJudge(currentModel);

                    // Restored because the per-descendant callbacks run
                    // ProcessFolderViewModelState on each child, and their upward passes can
                    // rewrite this node's flags.
                    currentModel.IsChecked = true;
                    currentModel.IsRecursive = true;
                }
                else
                {
                    // Checked alone: ancestors lose IsRecursive (IsChecked is untouched because
                    // bIsProcessIsChecked is false), then ancestors not fully checked become
                    // partial; descendants stay as they are.
                    ProcessAllParentFolderViewModel(currentModel, false, false, false, true);
                    ProcessAllParentIsCheckedByAllSelected(currentModel);

                    currentModel.IsChecked = true;
                    currentModel.IsRecursive = false;
                }
            }
            else if (currentModel.IsChecked == null)
            {
                // 状态2：父节点虚拟选中
                ProcessAllParentFolderViewModel(currentModel, false, false, false, true);
                // Partial: ancestors lose IsRecursive and unchecked ancestors become partial,
                // while checked ancestors stay checked.
                ProcessAllParentIsCheckedByVirtualSelected(currentModel);

                currentModel.IsChecked = null;
                currentModel.IsRecursive = false;

            }
            else
            {
                // 状态3：父节点未被选中
                ProcessAllSubFolderViewModel(currentModel, false, false, true, true);
                // Unchecked: descendants were cleared above and removed from the parallel list;
                // here ancestors lose IsRecursive, then each ancestor not fully checked becomes
                // unchecked if all its direct children are unchecked and non-recursive, otherwise
                // partial.
                ProcessAllParentFolderViewModel(currentModel, false, false, false, true);
                ProcessAllParentIsCheckedByNotSelected(currentModel);

                currentModel.IsChecked = false;
                currentModel.IsRecursive = false;
            }
        }

        /// <summary>
        /// Walks from the parent up to the root; fully checked ancestors are left checked.
        /// </summary>
        private void ProcessAllParentIsCheckedByNotSelected(FolderViewModel currentModel)
        {
            for (FolderViewModel parent = currentModel.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.IsChecked != true)
                {
                    bool bIsCheckAll = IsChildrenNodeAllSelectedInSingleLevel(parent, false);

                    if (bIsCheckAll)
                    {
                        parent.IsChecked = false;
                    }
                    else
                    {
                        parent.IsChecked = null;
                    }
                }
            }
        }

        /// <summary>
        /// Only unchecked ancestors change, and they become partial.
        /// </summary>
        private void ProcessAllParentIsCheckedByVirtualSelected(FolderViewModel currentModel)
        {
            for (FolderViewModel parent = currentModel.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.IsChecked == false)
                {
                    parent.IsChecked = null;
                }
            }
        }

        /// <summary>
        /// Any ancestor not fully checked, whether unchecked or partial, becomes partial.
        /// </summary>
        private void ProcessAllParentIsCheckedByAllSelected(FolderViewModel currentModel)
        {
            for (FolderViewModel parent = currentModel.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.IsChecked != true)
                {
                    parent.IsChecked = null;
                }
            }
        }

        /// <summary>
        /// Sets the requested flags on every descendant depth-first and, once a child's subtree is
        /// done, adds that child to the parallel list (true) or removes it (false); a null target
        /// changes flags without touching the list.
        /// </summary>
        private void ProcessAllSubFolderViewModel(FolderViewModel currentModel, bool? bIsChecked, bool bIsRecursive, bool bIsProcessIsChecked, bool bIsProcessIsRecursive)
        {
            if (!bIsProcessIsChecked && !bIsProcessIsRecursive)
            {
                return;
            }

            if (currentModel.Children.Count > 0)
            {
                foreach (var folder in currentModel.Children)
                {
                    if (bIsProcessIsChecked)
                    {
                        folder.IsChecked = bIsChecked;
                    }

                    if (bIsProcessIsRecursive)
                    {
                        folder.IsRecursive = bIsRecursive;
                    }

                    if (folder.Children.Count > 0)
                    {
                        ProcessAllSubFolderViewModel(folder, bIsChecked, bIsRecursive, bIsProcessIsChecked, bIsProcessIsRecursive);
                    }

                    //选中时增加；取消时删除
                    if (bIsChecked == true)
                    {
                        FolderSelectedCheck_Checked(folder);
                    }
                    else if (bIsChecked == false)
                    {
                        FolderSelectedCheck_UnChecked(folder);
                    }
                }
            }
        }

        private void ProcessAllParentFolderViewModel(FolderViewModel currentModel, bool? bIsChecked, bool bIsRecursive, bool bIsProcessIsChecked, bool bIsProcessIsRecursive)
        {
            // Writes the given flags on every ancestor up to the root; a flag is skipped when its
            // process switch is false.
            for (FolderViewModel parent = currentModel.Parent; parent != null; parent = parent.Parent)
            {
                if (bIsProcessIsChecked)
                {
                    parent.IsChecked = bIsChecked;
                }

                if (bIsProcessIsRecursive)
                {
                    parent.IsRecursive = bIsRecursive;
                }
            }
        }

        /// <summary>
        /// Example: a checked parent whose three children are all checked and recursive becomes
        /// recursive; if one child is partial, or the parent is not checked, it is set
        /// non-recursive.
        /// </summary>
        private void ProcessAllParentRecursiveNeedJudge(FolderViewModel currentModel)
        {
            for (FolderViewModel parent = currentModel.Parent; parent != null; parent = parent.Parent)
            {
                bool isRecursive = IsChildrenNodeAllSelectedInSingleLevel(parent, true);

                if (isRecursive && parent.IsChecked == true)
                {
                    parent.IsRecursive = true;
                    continue;
                }

                parent.IsRecursive = false;
            }
        }

        /// <summary>
        /// True when there are no children, or when every direct child has IsChecked and
        /// IsRecursive both equal to IsAllSelected; a partial child always makes it false. Example:
        /// with IsAllSelected false, two children at (false, false) give true, while one child at
        /// (true, true) gives false.
        /// </summary>
        private bool IsChildrenNodeAllSelectedInSingleLevel(FolderViewModel parentModel, bool IsAllSelected)
        {
            if (parentModel.Children.Count > 0)
            {
                for (int idx = parentModel.Children.Count - 1; idx >= 0; idx--)
                {
                    if (parentModel.Children[idx].IsChecked != IsAllSelected || parentModel.Children[idx].IsChecked == null || (parentModel.Children[idx].IsRecursive != IsAllSelected))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 选中未导入文件夹时添加文件夹到列表中
        /// </summary>
        /// <param name="folderModel"></param>
        public void FolderSelectedCheck_Checked(FolderViewModel folderModel)
        {
            // Does nothing unless the data source and its collection exist; then marks the folder
            // checked and recursive, propagates, and adds a FolderInfo only if no entry already
            // has the same FolderPath.
            if (folderModel != null && m_folderParalDataSource != null && m_folderParalDataSource.FoldersCollection != null)
            {
                folderModel.IsRecursive = true;
                folderModel.IsChecked = true;
                ProcessFolderViewModelState(folderModel);

                foreach (var rFolderInfo in m_folderParalDataSource.FoldersCollection)
                {
                    if (rFolderInfo.FolderPath.Equals(folderModel.FullFolderPath))
                    {
                        return;
                    }
                }

                FolderInfo rFolder = new FolderInfo();
                rFolder.FolderName = folderModel.FolderName;
                rFolder.FolderPath = folderModel.FullFolderPath;
                if (m_folderParalDataSource.FoldersCollection != null)
                {
                    m_folderParalDataSource.FoldersCollection.Add(rFolder);
                }

            }
        }

        /// <summary>
        /// 取消未导入文件夹选中时将文件夹从列表中移除
        /// </summary>
        /// <param name="folderModel"></param>
        public void FolderSelectedCheck_UnChecked(FolderViewModel folderModel)
        {
            // Marks the folder unchecked, propagates through the tree, then removes the last
            // FolderInfo (searching from the end) whose FolderPath equals the folder's path.
            if (folderModel != null && m_folderParalDataSource != null && m_folderParalDataSource.FoldersCollection != null)
            {
                folderModel.IsRecursive = false;
                folderModel.IsChecked = false;
                ProcessFolderViewModelState(folderModel);


                for (int i = m_folderParalDataSource.FoldersCollection.Count - 1; i >= 0; i--)
                {
                    FolderInfo tempRFolder = m_folderParalDataSource.FoldersCollection[i];
                    if (tempRFolder.FolderPath.Equals(folderModel.FullFolderPath))
                    {
                        m_folderParalDataSource.FoldersCollection.Remove(tempRFolder);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 取消已导入文件夹选中时将文件夹从列表中移除
        /// </summary>
        /// <param name="folderModel"></param>
        public void FolderSelectedCheck_Deleted(FolderViewModel folderModel)
        {
            // For an already imported folder: clears its flags without cascading to descendants,
            // leaves it partial when a direct child is still checked or partial, updates ancestors
            // by the unchecked rule, and removes its FolderInfo.
            if (folderModel != null && m_folderParalDataSource != null && m_folderParalDataSource.FoldersCollection != null)
            {
                folderModel.IsRecursive = false;
                folderModel.IsChecked = false;

                if (HasSubFolderImport(PhoebeGlobalUtil.GetExtractDirPath(folderModel.FullFolderPath)))
                {
                    folderModel.IsChecked = null;
                }

                ProcessAllParentIsCheckedByNotSelected(folderModel);


                for (int i = m_folderParalDataSource.FoldersCollection.Count - 1; i >= 0; i--)
                {
                    FolderInfo tempRFolder = m_folderParalDataSource.FoldersCollection[i];
                    if (tempRFolder.FolderPath.Equals(folderModel.FullFolderPath))
                    {
                        m_folderParalDataSource.FoldersCollection.Remove(tempRFolder);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Holder for the single instance; its static readonly field is initialized by the runtime
        /// before first use.
        /// </summary>
        private class ImportFolderAssistantCenter //为了实现Lazy加载中的Singleton模式
        {
            internal static readonly ImportFolderAssistant uniqueInstance = new ImportFolderAssistant();
        }
    }
}
