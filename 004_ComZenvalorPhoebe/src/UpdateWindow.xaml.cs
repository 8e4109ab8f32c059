/*
 * Update dialog that does no update work itself. The owner assigns the four delegates, and the
 * buttons and the Loaded event invoke them. The owner also sets m_updateWindowState, which decides
 * whether Cancel may close the window. Every close that goes through the hide animation ends in
 * CancelUpdate and sets IsOKButtonProperty to true when the animation completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using Com.Zenvalor.Phoebe.Communication;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.Update;

namespace Com.Zenvalor.Phoebe
{
    public partial class UpdateWindow : AnimationWindow
    {
        public delegate void StartLoadFileDelegate();
        public delegate void StartUpdateDelegate();
        public delegate void CancelUpdateDelegate();
        /// <summary>
        /// Each delegate must be assigned before the window loads or its button is clicked.
        /// Invoking an unassigned one throws a NullReferenceException.
        /// </summary>
        public StartLoadFileDelegate StartLoadFile;
        public StartUpdateDelegate StartUpdate;
        public CancelUpdateDelegate CancelUpdate;
        public delegate void InitDisplayDelegate();
        public InitDisplayDelegate InitDisplay;

        public UpdateWindowState m_updateWindowState = UpdateWindowState.CHECKING;

        #region 构造函数

        public UpdateWindow()
        {
            InitializeComponent();
        }

        #endregion 构造函数

        private void DetailBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only reveals the list; nothing in this class hides it again.
            DetailListView.Visibility = System.Windows.Visibility.Visible;
        }

        private void LoadFileNowBtnClick(object sender, RoutedEventArgs e)
        {
            StartLoadFile();
        }

        private void UpdateTipOKBtn_Click(object sender, RoutedEventArgs e)
        {
            // StartUpdate runs only when update-now is chosen. Either way the window then closes,
            // which also triggers CancelUpdate on completion.
            if (UpdateNowRdioBtn.IsChecked == true)
            {
                StartUpdate();
            }
            HideWindowAnimation();
        }

        private void LoadAgainBtnClick(object sender, RoutedEventArgs e)
        {
            StartLoadFile();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (m_updateWindowState == UpdateWindowState.MUSTUPDATETIP)
            {
                StartLoadFile();//不能取消，必须更新
                return;
            }

            HideWindowAnimation();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitDisplay();
        }

        /// <summary>
        /// Called when the hide animation ends. CancelUpdate runs before the base handler,
        /// whichever button started the close.
        /// </summary>
        protected override void WindowLeftAnimation_Completed(object sender, EventArgs args)
        {
            CancelUpdate();
            IsOKButtonProperty = true;
            base.WindowLeftAnimation_Completed(sender, args);
        }




    }
}
