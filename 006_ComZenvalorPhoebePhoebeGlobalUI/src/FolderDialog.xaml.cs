/*
 * Shows a folder tree rooted at Desktop, My Documents and each fixed drive, where the user can
 * pick, create, rename or delete a folder; the chosen full path is kept in SelectedImagePath. Each
 * node's Tag holds its full path, and a null placeholder child marks nodes whose subfolders are
 * not loaded yet. folder_Expanded swaps the placeholder for real subfolders on first expansion.
 * Selecting a node rebuilds SelectedImagePath from the node's ancestors, and the new-folder,
 * rename and delete handlers act on that path. Callers may set SelectedImagePath and call
 * ExpandToPath to preselect it, and read it back when DialogResult is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using System.Windows.Input;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// FolderDialog.xaml 的交互逻辑
    /// </summary>
    public partial class FolderDialog : AnimationWindow
    {
        /// <summary>
        /// Placeholder added as the only child of every unloaded node so the node gets an expander.
        /// Its value is null, so the "is it still unloaded" checks compare Items[0] against null.
        /// </summary>
        private object dummyNode = null;
        private string m_sNewFile = PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_NewFolder");
        /// <summary>
        /// The Desktop and My Documents captions double as identifiers: selection, rename and
        /// delete compare a node's Header against them to recognise the two special roots.
        /// </summary>
        private string m_sDestkop = PhoebeGlobalUtil.GetStringByID("SID_Public_Desktop");
        private string m_sMyDocument = PhoebeGlobalUtil.GetStringByID("SID_Public_MyDocument");

        /// <summary>
        /// Fallback path for ExpandToPath when no initial path was set. Being relative, it is
        /// resolved against the process's current directory when it is checked or created.
        /// </summary>
        private string m_sErrorPath = "X";

        /// <summary>
        /// Set only by the OK button when a path is selected; WindowLeftAnimation_Completed turns
        /// it into DialogResult true, and every other close gives false.
        /// </summary>
        private bool m_bCloseByButton = false;

        private string m_sDiscription = "";

        /// <summary>
        /// The setter copies the text straight into PathTextBlock, so it can only be set once
        /// InitializeComponent has run, which the constructor does.
        /// </summary>
        public string Discription
        {
            get
            {
                return m_sDiscription;
            }
            set
            {
                m_sDiscription = value;
                PathTextBlock.Text = m_sDiscription;
            }
        }

        private string m_selectedImagePath;

        /// <summary>
        /// Full path of the selected folder, or empty when nothing usable is selected. It is an
        /// input for ExpandToPath and the dialog's result.
        /// </summary>
        public string SelectedImagePath
        {
            get { return m_selectedImagePath; }
            set { m_selectedImagePath = value; }
        }

        public FolderDialog()
        {
            InitializeComponent();
            // Init fills FolderTree, so it must run after InitializeComponent has created the
            // tree.
            Init();
            Title = PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_Title");
        }

        /// <summary>
        /// Adds the top-level nodes in a fixed order: Desktop at index 0, My Documents at index 1,
        /// then the drives. ExpandToPath depends on that order. Special folder Tags have no
        /// trailing backslash, while drive Tags such as "C:\" keep theirs.
        /// </summary>
        private void Init()
        {
            SelectedImagePath = "";

            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            TreeViewItem fileItem = new TreeViewItem();
            fileItem.Header = m_sDestkop;
            fileItem.Tag = desktopPath;
            fileItem.FontWeight = FontWeights.Normal;
            fileItem.Items.Add(dummyNode);
            fileItem.Expanded += new RoutedEventHandler(folder_Expanded);
            FolderTree.Items.Add(fileItem);

            string mydoumentPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            TreeViewItem mydocuemntItem = new TreeViewItem();
            mydocuemntItem.Header = m_sMyDocument;
            mydocuemntItem.Tag = mydoumentPath;
            mydocuemntItem.FontWeight = FontWeights.Normal;
            mydocuemntItem.Items.Add(dummyNode);
            mydocuemntItem.Expanded += new RoutedEventHandler(folder_Expanded);
            FolderTree.Items.Add(mydocuemntItem);


            string[] rootDirectories = Directory.GetLogicalDrives();
            foreach (string userRoot in rootDirectories)
            {
                DriveInfo drive = new DriveInfo(userRoot);
                // Only fixed drives are listed; removable, optical and network drives are skipped.
                if (drive.DriveType == DriveType.Fixed)
                {
                    TreeViewItem diskItem = new TreeViewItem();
                    diskItem.Header = userRoot;
                    diskItem.Tag = userRoot;
                    diskItem.FontWeight = FontWeights.Normal;
                    diskItem.Items.Add(dummyNode);
                    // Uses "as", so the node keeps the default style if the resource is missing.
                    diskItem.Style = this.Resources["DiskDriveItemStyle"] as Style;
                    diskItem.Expanded += new RoutedEventHandler(folder_Expanded);
                    FolderTree.Items.Add(diskItem);
                }
            }
        }

        /// <summary>
        /// Loads a node's subfolders the first time it expands. Expanded bubbles, so ancestors'
        /// handlers also run when a child expands; the placeholder check turns those calls into
        /// no-ops.
        /// </summary>
        private void folder_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            // Loads only while the sole child is the placeholder, so each node is filled once.
            if (item.Items.Count == 1 && item.Items[0] == dummyNode)
            {
                item.Items.Clear();
                try
                {
                    // If the folder can't be listed (access denied, drive not ready), the outer
                    // catch swallows the error and the node stays with no children.
                    foreach (string subDir in Directory.GetDirectories(item.Tag.ToString()))
                    {
                        // Subfolders for which FCommonUtil.IsFolderFilt returns true are left out
                        // of the tree.
                        if (FCommonUtil.IsFolderFilt(subDir))
                        {
                            continue;
                        }

                        TreeViewItem subItem = new TreeViewItem();
                        // The header is the text after the last backslash, e.g. "C:\Photos\Trips"
                        // gives "Trips".
                        subItem.Header = subDir.Substring(subDir.LastIndexOf("\\") + 1);
                        subItem.Tag = subDir;
                        subItem.FontWeight = FontWeights.Normal;
                        subItem.Items.Add(dummyNode);
                        subItem.Expanded += new RoutedEventHandler(folder_Expanded);
                        item.Items.Add(subItem);

                        // Looks one level deeper so a folder without subfolders loses its
                        // placeholder and shows no expander. A folder that can't be read keeps its
                        // placeholder.
                        try
                        {
                            string[] temp = Directory.GetDirectories(subDir);
                            if (temp.Length == 0)
                            {
                                subItem.Items.Remove(dummyNode);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Rebuilds SelectedImagePath by walking from the selected node up to its root, putting
        /// each node's text in front. Example for Trips under Photos under "C:\": "Trips", then
        /// "Photos\Trips", then the drive header ends in a backslash so no separator is added,
        /// giving "C:\Photos\Trips".
        /// </summary>
        private void foldersItem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = (TreeView)sender;
            TreeViewItem item = (TreeViewItem)treeView.SelectedItem;
            if(item==null)
            {
                return;
            }
            SelectedImagePath = "";
            string temppath = "";
            string tempchar = "";
            while (true)
            {
                // Ordinary nodes contribute their Header, not their Tag, so a renamed node (Header
                // updated) still yields the right path.
                temppath = item.Header.ToString();
                // The two special roots show a localized caption, so their real path is taken from
                // Tag instead.
                if (item.Header.ToString() == m_sDestkop
                    && item.Tag.ToString() == Environment.GetFolderPath(Environment.SpecialFolder.Desktop))
                {
                    temppath = item.Tag.ToString();
                }
                else if(item.Header.ToString() == m_sMyDocument
                    && item.Tag.ToString() == Environment.GetFolderPath(Environment.SpecialFolder.Personal))
                {
                    temppath = item.Tag.ToString();
                }

                // A segment that already ends with a backslash (a drive root) gets no extra
                // separator.
                if (temppath.Substring(temppath.Length - 1, 1) == "\\")
                {
                    tempchar = "";
                }
                SelectedImagePath = temppath + tempchar + SelectedImagePath;
                // The walk stops at a top-level node, whose Parent is the TreeView itself.
                if (item.Parent.GetType().Equals(typeof(TreeView)))
                {
                    break;
                }
                item = (TreeViewItem)item.Parent;
                // Every segment above the first is followed by a separator before the text already
                // built.
                tempchar = "\\";
            }
            // A node whose folder no longer exists on disk is hidden instead of being offered as a
            // choice.
            if (!Directory.Exists(SelectedImagePath))
            {
                TreeViewItem treeviewitem = FolderTree.SelectedItem as TreeViewItem;
                treeviewitem.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A path over the allowed length shows a message box owned by the main window, and the
            // dialog stays open.
            if (PhoebeGlobalUtil.IsExceedMaxFolderPathLength(SelectedImagePath))
            {
                MsgBoxWindow tempwindow = new MsgBoxWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_ExceedDownloadFolderLengthHead"), PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_ExceedDownloadFolderLengthTip"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                tempwindow.Owner = Application.Current.MainWindow;
                tempwindow.SetMsgBoxIcon(MsgBoxWindowType.Information);
                tempwindow.ShowMsgBox(true);
                return;
            }
            // With no selection the dialog still closes, but m_bCloseByButton stays false, so the
            // result is false.
            if (SelectedImagePath != string.Empty)
            {
                m_bCloseByButton = true;
            }
            HideWindowAnimation();
        }

        /// <summary>
        /// 新建文件夹
        /// </summary>
        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            string strfiledir = m_sNewFile;
            int times = 0;

            // A new folder needs a parent node; without one a tip is shown next to the button.
            if (!(FolderTree.SelectedItem is TreeViewItem))
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_NewFolderErrorNull"), newButton);
                return;
            }
            (FolderTree.SelectedItem as TreeViewItem).IsExpanded = true;
            // Setting IsExpanded above runs folder_Expanded and loads the real children. If the
            // placeholder is still the only child it is cleared so the new node doesn't sit beside
            // it.
            if ((FolderTree.SelectedItem as TreeViewItem).Items.Count == 1
                && (FolderTree.SelectedItem as TreeViewItem).Items[0] == dummyNode)
            {
                (FolderTree.SelectedItem as TreeViewItem).Items.Clear();
            }

            if (SelectedImagePath != string.Empty)
            {
                // Picks a free name by appending a counter: with caption N, it tries N, then N1,
                // N2 and so on until no folder of that name exists.
                while (System.IO.Directory.Exists(SelectedImagePath + "\\" + strfiledir))
                {
                    times = times + 1;
                    strfiledir = m_sNewFile + times.ToString();
                }
                try
                {
                    System.IO.Directory.CreateDirectory(SelectedImagePath + "\\" + strfiledir);
                }
                catch (Exception)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_NewFolderError"), newButton);
                    return;
                }
            }

            // The new node is built like a loaded subfolder and added under the selection.
            // Selecting it makes the selection handler recompute SelectedImagePath as the new
            // folder.
            TreeViewItem fileItem = new TreeViewItem();
            fileItem.Header = strfiledir;
            fileItem.Tag = SelectedImagePath.ToString() + "\\" + strfiledir;
            fileItem.FontWeight = FontWeights.Normal;
            fileItem.Items.Add(dummyNode);
            fileItem.Expanded += new RoutedEventHandler(folder_Expanded);
            (FolderTree.SelectedItem as TreeViewItem).Items.Add(fileItem);
            (FolderTree.SelectedItem as TreeViewItem).IsExpanded = true;
            fileItem.IsSelected = true;
            fileItem.Focus();
            // Edit mode needs the node's template parts, which exist only after the node has
            // loaded, so item_Loaded starts the inline rename then.
            fileItem.Loaded += new RoutedEventHandler(item_Loaded);
        }

        /// <summary>
        /// treeview新增节点的显示
        /// </summary>
        private void item_Loaded(object sender, RoutedEventArgs e)
        {
            // Switches the new node into inline editing with its name fully selected. The edit is
            // committed by pathText_LostFocus or Enter in pathText_KeyDown, both of which call
            // RenameDirctory.
            TreeViewItem tempitem = sender as TreeViewItem;
            TextBox pathText = tempitem.Template.FindName("pathText", tempitem) as TextBox;
            TextBlock pathBlock = tempitem.Template.FindName("pathBlock", tempitem) as TextBlock;

            if (pathText != null && pathBlock != null)
            {
                pathText.Visibility = Visibility.Visible;
                pathBlock.Visibility = Visibility.Collapsed;
                pathText.Text = pathBlock.Text;
                pathText.SelectAll();
                pathText.Focus();
            }

        }

        /// <summary>
        /// Selects the node for SelectedImagePath before the dialog is used. It trims a trailing
        /// backslash except on a three-character drive root, checks the top-level Tags for an exact
        /// match, creates the folder if it is missing, then walks down one path segment at a time.
        /// </summary>
        public void ExpandToPath()
        {
            if (string.IsNullOrEmpty(SelectedImagePath))
            {
                SelectedImagePath = m_sErrorPath;
            }

            // "C:\" keeps its backslash to match drive Tags, while "C:\Photos\" becomes
            // "C:\Photos" to match subfolder Tags.
            if (SelectedImagePath.Length != 3 && SelectedImagePath.Substring(SelectedImagePath.Length - 1, 1) == "\\")
            {
                SelectedImagePath = SelectedImagePath.Substring(0, SelectedImagePath.Length - 1);
            }

            for (int i = 0; i < FolderTree.Items.Count; i++)
            {
                if ((FolderTree.Items[i] as TreeViewItem).Tag.ToString() == SelectedImagePath)
                {
                    (FolderTree.Items[i] as TreeViewItem).IsSelected = true;
                    CheckButton.Focus();
                    return;
                }
            }

            // A missing folder is created rather than rejected. If that fails, the error is logged
            // and the process's current directory is used instead, trimmed the same way.
            if (!Directory.Exists(SelectedImagePath))
            {
                try
                {
                    Directory.CreateDirectory(SelectedImagePath);
                }
                catch (Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog("[ERROR IN CREATE DIRCTORY]" + ex.Message, true);
                    SelectedImagePath = Directory.GetCurrentDirectory();
                    if (SelectedImagePath.Substring(SelectedImagePath.Length - 1, 1) == "\\")
                    {
                        SelectedImagePath = SelectedImagePath.Substring(0, SelectedImagePath.Length - 1);
                    }
                }
            }

            if (Directory.Exists(SelectedImagePath))
            {
                ItemCollection item_collection = FolderTree.Items;
                int opint = 0;

                bool isfind = false;

                // If the path lies under Desktop (index 0) or My Documents (index 1), the search
                // starts inside that node, with opint just past its prefix. Otherwise it starts in
                // the top-level list with opint 0.
                if (SelectedImagePath.Length >= (item_collection[0] as TreeViewItem).Tag.ToString().Length
                    && SelectedImagePath.Substring(0, (item_collection[0] as TreeViewItem).Tag.ToString().Length) == (item_collection[0] as TreeViewItem).Tag.ToString())
                {
                    opint = (item_collection[0] as TreeViewItem).Tag.ToString().Length;
                    (item_collection[0] as TreeViewItem).IsExpanded = true;
                    item_collection = (item_collection[0] as TreeViewItem).Items;
                }
                else if (SelectedImagePath.Length >= (item_collection[1] as TreeViewItem).Tag.ToString().Length
                    && SelectedImagePath.Substring(0, (item_collection[1] as TreeViewItem).Tag.ToString().Length) == (item_collection[1] as TreeViewItem).Tag.ToString())
                {
                    opint = (item_collection[1] as TreeViewItem).Tag.ToString().Length;
                    (item_collection[1] as TreeViewItem).IsExpanded = true;
                    item_collection = (item_collection[1] as TreeViewItem).Items;
                }

                // Each pass moves opint past the next backslash and looks for a child whose Tag
                // equals the path up to there, with or without that backslash. Expanding the match
                // loads its children, which the next pass searches.
                do
                {
                    // Stops when a level has no children, e.g. the folder could not be listed.
                    if (item_collection.Count == 0)
                    {
                        return;
                    }
                    // Example "C:\Photos\Trips": from 0 the next backslash is at 2, so opint 3 and
                    // "C:\" matches the drive. Then opint 10 and "C:\Photos" matches. Then IndexOf
                    // returns -1, so opint becomes 0 and only the exact full path can match.
                    opint = SelectedImagePath.IndexOf("\\",opint) + 1;
                    for (int i = 0; i < item_collection.Count; i++)
                    {
                        if ((item_collection[i] as TreeViewItem).Tag.ToString() == SelectedImagePath)
                        {
                            (item_collection[i] as TreeViewItem).IsSelected = true;
                            isfind = true;
                            break;
                        }
                        else
                        {
                            // With no separators left, reaching the last child without an exact
                            // match ends the search with nothing selected.
                            if (opint == 0)
                            {
                                if (i == item_collection.Count - 1)
                                {
                                    return;
                                }
                            }
                            else if ((item_collection[i] as TreeViewItem).Tag.ToString() == SelectedImagePath.Substring(0, opint)
                                || (item_collection[i] as TreeViewItem).Tag.ToString() == SelectedImagePath.Substring(0, opint - 1))
                            {
                                (item_collection[i] as TreeViewItem).IsExpanded = true;
                                item_collection = (item_collection[i] as TreeViewItem).Items;
                                break;
                            }
                        }
                    }


                } while (!isfind);
            }
            else
            {
                CheckButton.Focus();
                return;
            }
            // Focus moves to the OK button after the search ends, the same as after a top-level
            // match.
            CheckButton.Focus();
        }

        /// <summary>
        /// DialogResult can only be set on a window shown modally, so it is set only when
        /// PhoebeGlobalUtil.IsModel says so, and any exception is logged. The window closes either
        /// way.
        /// </summary>
        protected override void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            if (PhoebeGlobalUtil.IsModel(this))
            {
                try
                {
                    if (m_bCloseByButton)
                    {
                        this.DialogResult = true;
                    }
                    else
                    {
                        this.DialogResult = false;
                    }
                }
                catch (System.Exception ex)
                {
                    PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
                }
            }
            this.Close();
        }

        /// <summary>
        /// RENAME重命名
        /// </summary>
        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            // Starts inline editing of the selected node's name through its template parts
            // "pathText" and "pathBlock". Nodes without them are left alone.
            TreeViewItem tempitem = FolderTree.SelectedItem as TreeViewItem;
            if (tempitem == null)
            {
                return;
            }

            TextBox pathText = tempitem.Template.FindName("pathText", tempitem) as TextBox;
            TextBlock pathBlock = tempitem.Template.FindName("pathBlock", tempitem) as TextBlock;

            if (pathText != null && pathBlock != null)
            {
                pathText.Visibility = Visibility.Visible;
                pathBlock.Visibility = Visibility.Collapsed;
                pathText.Text = pathBlock.Text;
                pathText.SelectAll();
                pathText.Focus();
            }
        }


        /// <summary>
        /// treeviewitem文本输入框失去键盘焦点
        /// </summary>
        private void pathText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus commits the edit, so clicking elsewhere also renames.
            RenameDirctory();
        }

        /// <summary>
        /// treeviewitem文本输入框被按下按键
        /// </summary>
        private void pathText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the rename and is marked handled so it goes no further.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                RenameDirctory();
                return;
            }

            TreeViewItem tempitem = FolderTree.SelectedItem as TreeViewItem;
            if (tempitem == null)
            {
                return;
            }

            TextBox pathText = tempitem.Template.FindName("pathText", tempitem) as TextBox;
            TextBlock pathBlock = tempitem.Template.FindName("pathBlock", tempitem) as TextBlock;

            if (pathText == null || pathBlock == null)
            {
                return;
            }

            // Checks the would-be path against the length limit. Path.GetDirectoryName returns
            // null for a root, so drives are skipped.
            string oldpath = SelectedImagePath;
            string parentpath = Path.GetDirectoryName(oldpath);
            if (parentpath == null)
            {
                return;
            }
            string newpath = Path.Combine(parentpath, pathText.Text);
            // Over the limit, a tip is shown and the key is marked handled.
            if (newpath.Length >= PhoebeGlobalUtil.MaxFolderPathLength)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_MesBox_ExceedDownloadFolderLengthTip"), pathText);
                e.Handled = true;
            }

        }

        /// <summary>
        /// 重命名文件夹
        /// </summary>
        private void RenameDirctory()
        {
            // Applies the edited name to disk and to the node, and always leaves edit mode through
            // the finally block. Example: "C:\Photos\Trips" renamed to "Travel" moves the folder
            // to "C:\Photos\Travel" and updates pathBlock, Tag, Header and SelectedImagePath.
            TreeViewItem tempitem = FolderTree.SelectedItem as TreeViewItem;
            if (tempitem == null)
            {
                return;
            }

            TextBox pathText = tempitem.Template.FindName("pathText", tempitem) as TextBox;
            TextBlock pathBlock = tempitem.Template.FindName("pathBlock", tempitem) as TextBlock;

            if (pathText == null || pathBlock == null)
            {
                return;
            }

            bool is_rename_right = false;
            #region try
            try
            {
                string oldpath = SelectedImagePath;
                string newpath = Path.Combine(Path.GetDirectoryName(oldpath), pathText.Text);
                // A backslash or semicolon in the name is rejected with a tip before anything
                // moves.
                if (pathText.Text.Contains("\\") || pathText.Text.Contains(";"))
                {
                    pathText.Visibility = Visibility.Collapsed;
                    pathBlock.Visibility = Visibility.Visible;
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_RenameError"),pathBlock);
                    return;
                }

                // An unchanged name counts as success, so no error tip appears.
                if (oldpath == newpath)
                {
                    is_rename_right = true;
                }
                else
                {
                    // The two special roots can't be renamed.
                    if (tempitem.Header.ToString() == m_sMyDocument ||
                        tempitem.Header.ToString() == m_sDestkop)
                    {
                        pathText.Visibility = Visibility.Collapsed;
                        pathBlock.Visibility = Visibility.Visible;
                        ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_RenameError"), pathBlock);
                        return;
                    }
                    Directory.Move(oldpath, newpath);

                    pathBlock.Text = pathText.Text;
                    tempitem.Tag = newpath;
                    tempitem.Header = pathText.Text;
                    SelectedImagePath = newpath;
                    is_rename_right = true;
                }
            }
            catch (System.Exception ex)
            {
                // A failed move (name taken, access denied, folder in use) is logged, and the
                // error tip below is shown.
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
            }
            #endregion
            finally
            {
                pathText.Visibility = Visibility.Collapsed;
                pathBlock.Visibility = Visibility.Visible;
            }

            if (!is_rename_right)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_RenameError"), pathBlock);
            }
        }

        /// <summary>
        /// DELETE删除
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Deletes the selected folder after a confirmation box, naming the folder in the
            // caption and message.
            TreeViewItem tempitem = FolderTree.SelectedItem as TreeViewItem;
            if (tempitem == null)
            {
                return;
            }

            TextBlock pathBlock = tempitem.Template.FindName("pathBlock", tempitem) as TextBlock;

            #region 文件操作确认提示框
            MsgBoxWindow confirmMessageBox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_DeleteFolder_Caption") + pathBlock.Text, PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_DeleteFolder_Confirm_Head") + pathBlock.Text + PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_DeleteFolder_Confirm_End"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));
            confirmMessageBox.Owner = this;
            confirmMessageBox.SetMsgBoxIcon(MsgBoxWindowType.Information);
            bool? result = confirmMessageBox.ShowMsgBox(true);
            // Cancelling the confirmation aborts; the special roots are refused only after the box
            // is answered.
            if (result != null && (bool)result == false)
            {
                return;
            }
            #endregion

            if (tempitem.Header.ToString() == m_sMyDocument ||
                        tempitem.Header.ToString() == m_sDestkop)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_DeleteError"), pathBlock);
                return;
            }

            try
            {
                if (Directory.Exists(SelectedImagePath))
                {
                    // Directory.Delete without the recursive flag throws when the folder isn't
                    // empty, so only empty folders can be removed; failures show a tip.
                    Directory.Delete(SelectedImagePath);
                }
                // The node is hidden, not removed from its parent's Items.
                tempitem.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_DeleteError"),pathBlock);
            }
        }

        /// <summary>
        /// Closes without setting m_bCloseByButton, so the result is false.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.HideWindowAnimation();
        }

        /// <summary>
        /// F2 starts a rename only if the editor isn't already showing; Delete runs the same path
        /// as the delete command.
        /// </summary>
        private void Item_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                TreeViewItem tempitem = FolderTree.SelectedItem as TreeViewItem;
                if (tempitem == null)
                {
                    return;
                }

                TextBox pathText = tempitem.Template.FindName("pathText", tempitem) as TextBox;
                TextBlock pathBlock = tempitem.Template.FindName("pathBlock", tempitem) as TextBlock;

                if (pathText != null && pathText.Visibility == Visibility.Collapsed)
                {
                    Rename_Click(this, new RoutedEventArgs());
                }
            }
            else if (e.Key == Key.Delete)
            {
                Delete_Click(this, new RoutedEventArgs() );
            }
        }

        /// <summary>
        /// Blocks characters that are invalid in folder names as they are typed; marking the input
        /// handled keeps them out of the TextBox. Backslash is not blocked here but is rejected
        /// when the rename is committed.
        /// </summary>
        private void pathText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TreeViewItem tempitem = FolderTree.SelectedItem as TreeViewItem;
            if (tempitem == null)
            {
                return;
            }

            TextBox pathText = tempitem.Template.FindName("pathText", tempitem) as TextBox;
            TextBlock pathBlock = tempitem.Template.FindName("pathBlock", tempitem) as TextBlock;

            if (pathText == null || pathBlock == null)
            {
                return;
            }

            if (e.Text.Contains(";") || e.Text.Contains(":") || e.Text.Contains("*") || e.Text.Contains("?") || e.Text.Contains("\"") || e.Text.Contains("<") || e.Text.Contains(">") || e.Text.Contains("|"))
            {
                pathText.Focus();
                ErrorTip.ShowTip((PhoebeGlobalUtil.GetStringByID("SID_FolderPath_ContainInvalidWord") + PhoebeGlobalUtil.GetStringByID("SID_FolderPath_InvalidWord")), pathText);
                e.Handled = true;
            }

        }

    }
}
