/*
 * The constructor has ImportFolderAssistant fill two collections, the folder tree and a parallel
 * list, and binds each to its view in ImportFoldersDisp. Both buttons set IsOKButtonProperty
 * before hiding, so the opener can read the outcome. Only OK calls StartImport.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Import of local folders: the folder tree with the folders already imported ticked; OK
    /// imports the ticked ones and removes the unticked ones (ImportFolderAssistant.StartImport).
    /// </summary>
    public partial class InitImportFolders : AnimationWindow
    {
        private ObservableCollection<FolderViewModel> m_TreeDataSource = new ObservableCollection<FolderViewModel>();
        private FolderParallelDataSource m_ParalDataSource = new FolderParallelDataSource();

        public InitImportFolders()
        {
            InitializeComponent();
            OKBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
            CancelBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel");
            // The collections are filled before they are bound, so the views show the current
            // folders as soon as they appear.
            ImportFolderAssistant.UniqueInstance.InitLocalFolderDataSource(m_TreeDataSource, m_ParalDataSource);
            ImportFoldersDisp.LocalFileTreeView.ItemsSource = m_TreeDataSource;
            ImportFoldersDisp.LocalFolderListBox.ItemsSource = m_ParalDataSource.FoldersCollection;
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = true;
            HideWindowAnimation();
            // The import starts after the hide animation has begun, while the window object still
            // exists.
            ImportFolderAssistant.UniqueInstance.StartImport();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            IsOKButtonProperty = false;
            HideWindowAnimation();
        }
    }
}
