/*
 * Code-behind for the ShareAlbumArea user control; its constructor only loads the XAML content via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// ShareAlbumArea.xaml 的交互逻辑
    /// </summary>
    public partial class ShareAlbumArea : UserControl
    {
        public ShareAlbumArea()
        {
            InitializeComponent();
        }
    }
}
