/*
 * Shows an album-selection header whose expander opens and closes on clicks near its left edge or
 * through its new-album button, and can be paired with a translucent copy of itself. ShadowCopy
 * links the original and the copy to each other through ShadowSource, so ExpandHead and
 * UnexpandHead on either one set IsExpanded on both. The click and button handlers all go through
 * those two methods, which keeps a pair in step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.FManager;
namespace Com.Zenvalor.Phoebe
{
	/// <summary>
	/// ChoseAlbumHeadControl.xaml 的交互逻辑
	/// </summary>
	public partial class ChoseAlbumHeadControl : System.Windows.Controls.UserControl
	{
        /// <summary>
        /// The paired header, set on both sides by ShadowCopy; while it is null, only this header's
        /// own expander changes.
        /// </summary>
        ChoseAlbumHeadControl m_ShadowSource;

        public ChoseAlbumHeadControl ShadowSource
        {
            get { return m_ShadowSource; }
            set { m_ShadowSource = value; }
        }

		public ChoseAlbumHeadControl()
		{
			this.InitializeComponent();
            Init();
		}
        void Init()
        {
            NewChoseAlbum_Button.Click+=new RoutedEventHandler(NewChoseAlbum_Button_Click);
            ChoseAlbumExpander.MouseLeftButtonDown += new MouseButtonEventHandler(ChoseAlbumExpander_MouseLeftButtonDown);
        }
       /// <summary>
       /// The copy starts in the source's expanded state at opacity 0.92, and then each header is
       /// pointed at the other.
       /// </summary>
       public static ChoseAlbumHeadControl ShadowCopy(ChoseAlbumHeadControl head)
        {
            ChoseAlbumHeadControl newHead = new ChoseAlbumHeadControl();
            newHead.ChoseAlbumExpander.IsExpanded=head.ChoseAlbumExpander.IsExpanded;
            newHead.Opacity=0.92;

            newHead.m_ShadowSource=head;
            head.ShadowSource=newHead;

            return newHead;
        }
        /// <summary>
        /// 展开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ChoseAlbumExpander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only presses less than 30 units from this control's left edge toggle the expander;
            // presses elsewhere on it do nothing here.
            if (e.GetPosition(this).X < 30)
            {
                if (this.ChoseAlbumExpander.IsExpanded)
                {
                    ChoseAlbumPanelCollapsed(this.ChoseAlbumExpander, null);
                }
                else
                {
                    ChoseAlbumPanelExpanded(this.ChoseAlbumExpander, null);
                }
            }
        }
        /// <summary>
        /// 往上拽，关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChoseAlbumPanelCollapsed(object sender, RoutedEventArgs e)
        {
            UnexpandHead();

        }
        private void ChoseAlbumPanelExpanded(object sender, RoutedEventArgs e)
        {
            ExpandHead();
        }
        private void NewChoseAlbum_Button_Click(object sender,RoutedEventArgs e)
        {
            // The header expands first, mirrored to any paired header, and only then is
            // NewChoseAlbum called.
            if (!this.ChoseAlbumExpander.IsExpanded)
            {
                ChoseAlbumPanelExpanded(null, null);
            }
            ChoseAlbumManage.NewChoseAlbum();
        }

        public void ExpandHead()
        {
            this.ChoseAlbumExpander.IsExpanded = true;
            // Sets the partner's IsExpanded directly instead of calling its ExpandHead, so the
            // mirroring stops after one hop.
            if (this.m_ShadowSource != null)
            {
                this.m_ShadowSource.ChoseAlbumExpander.IsExpanded = true;
            }
        }
        public void UnexpandHead()
        {
            this.ChoseAlbumExpander.IsExpanded = false;
            if (this.m_ShadowSource != null)
            {
                this.m_ShadowSource.ChoseAlbumExpander.IsExpanded = false;
            }
        }

        private void ChoseAlbumExpander_Expanded(object sender, RoutedEventArgs e)
        {

        }
}
}
