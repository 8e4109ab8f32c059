/*
 * Lets the user pick or type a local folder for a net album to sync to, and checks it before the
 * window closes. The folder text box is the only state: ChoseLocalFloder reads it trimmed and
 * writes it as given, Browse fills it from a folder dialog, and OK accepts only a rooted path,
 * creating the folder when it is missing, before setting DialogResult to true.
 */
using System.IO;
using System.Windows;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Chooses the local folder a net album syncs to; ChoseLocalFloder holds the start folder and,
    /// after OK, the chosen one.
    /// </summary>
    public partial class NetAlbumSynToLocalFolderWindow : AnimationWindow
    {
        public NetAlbumSynToLocalFolderWindow()
        {
            InitializeComponent();
            OKBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_OK");
            CancelBtn.Content = PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel");
        }

        public string ChoseLocalFloder
        {
            get { return FolderTextBox.Text.Trim(); }
            set { FolderTextBox.Text = value; }
        }

        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_SyncToLocal");
            // The dialog opens at the typed folder only when that folder exists; otherwise it
            // starts at its own default location.
            if (Directory.Exists(ChoseLocalFloder))
            {
                dialog.SelectedPath = ChoseLocalFloder;
            }
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ChoseLocalFloder = dialog.SelectedPath;
            }
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            string sFolder = ChoseLocalFloder;
            // A relative path such as photos\sync is refused here, since Directory.Exists and
            // CreateDirectory would resolve it against the current directory.
            if (string.IsNullOrEmpty(sFolder) || !Path.IsPathRooted(sFolder))
            {
                FolderTextBox.Focus();
                ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_FolderPath_InvalidWord"), FolderTextBox);
                return;
            }
            if (!Directory.Exists(sFolder))
            {
                try
                {
                    // If the folder cannot be created, the window stays open and shows a tip
                    // instead of closing.
                    Directory.CreateDirectory(sFolder);
                }
                catch (System.Exception)
                {
                    ErrorTip.ShowTip(PhoebeGlobalUtil.GetStringByID("SID_FolderDialog_NewFolderError"), FolderTextBox);
                    return;
                }
            }
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
