/*
 * Confirmation dialog that lists the web photos due for deletion and asks whether to continue
 * editing. The constructor stores the list. The Loaded handler copies it into the preview list and
 * focuses the continue button. Each button records its choice and starts the hide animation. When
 * that animation ends, the recorded choice becomes DialogResult if the window is modal, and the
 * window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using System.Collections.Generic;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 需要删除网相册和编辑web图片授权对话框窗体
    /// 用户删除图片的时候是按天为单位逐个删除,所以这里显示的时删除的某一天的网相片信息
    /// </summary>
    public partial class RemoveNetAlbumPhotoToEditWindow : AnimationWindow
    {
        public RemoveNetAlbumPhotoToEditWindow(List<Photo> netPhotoCollection)
        {
            InitializeComponent();
            // The list is only read later, in the Loaded handler.
            this.DeleteNetPhotosDataSource = netPhotoCollection;
        }
        //需要删除的网相片集合
        public List<Photo> DeleteNetPhotosDataSource
        {
            get;
            set; 
        }
        /// <summary>
        /// Stays None until a button is clicked; any value other than RESULT_BUTTON_ONE counts as a
        /// refusal.
        /// </summary>
        MsgBoxWindowResults m_Result = MsgBoxWindowResults.None;

        #region OnClick event
        /// <summary>
        /// 权限窗口加载完成出发事件
        /// </summary>
        private void AnimationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A null collection or a failure while adding items is swallowed, and then the focus
            // is not set.
            try
            {
                //将需要删除的网相片集合加入显示列表
                foreach (Photo photo in DeleteNetPhotosDataSource)
                {
                    PART_DeleteNetPhotoPreviewListView.Items.Add(photo);
                }
                //设置默认焦点
                PART_ContinueEditButton.Focus();
            }
            catch { }
        }

        private void PART_ContinueEditButton_Click(object sender, RoutedEventArgs e)
        {
            this.m_Result = MsgBoxWindowResults.RESULT_BUTTON_ONE;
            this.HideWindowAnimation();
        }

        private void PART_CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.m_Result = MsgBoxWindowResults.RESULT_BUTTON_TWO;
            this.HideWindowAnimation();
        }

        #endregion

        /// <summary>
        /// 窗口消失动画结束后调用
        /// </summary>
        /// <param name="sender">触发此事件的源对象</param>
        /// <param name="e">传送到处理程序的事件参数</param>
        protected override void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            // Setting DialogResult throws on a window that was not shown with ShowDialog; the
            // catch absorbs any such failure.
            if (PhoebeGlobalUtil.IsModel(this))
            {
                try
                {
                    // Only the continue-editing button counts as the user agreeing.
                    if (m_Result != MsgBoxWindowResults.RESULT_BUTTON_ONE)
                    {
                        this.DialogResult = false;
                    }
                    else
                    {
                        this.DialogResult = true;
                    }
                }
                catch (Exception) { }
            }
            // Runs whether or not a result was set, so a non-modal window also closes.
            this.Close();
        }
    }
}
