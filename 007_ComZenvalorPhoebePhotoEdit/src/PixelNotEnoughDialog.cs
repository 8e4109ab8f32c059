/*
 * A dialog that lists cropped photos needing a low-pixel warning and offers Continue, Delete and
 * Cancel. Each button records a MsgBoxWindowResults value and starts the hide animation. When the
 * animation completes, the dialog result is set and the window closes. Continue and Delete both
 * give DialogResult true, so callers tell them apart through Result. Cancel also posts a user
 * message through Analysis.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public partial class PixelNotEnoughDialog : AnimationWindow
    {
        public List<CropPhoto> PixelNotEnoughPhotos { get; set; }

        private MsgBoxWindowResults m_Result;

        public PixelNotEnoughDialog(List<CropPhoto> PixelNotEnoughPhotosCollection)
        {
            this.InitializeComponent();
            // Handlers are attached after InitializeComponent, once the buttons exist.
            this.AddEventHandle();
            this.PixelNotEnoughPhotos = PixelNotEnoughPhotosCollection;
        }

        private void AddEventHandle()
        {
            this.ContinueButton.Click += new RoutedEventHandler(ContinueButton_Click);
            this.DeleteButton.Click += new RoutedEventHandler(DeleteButton_Click);
            this.CancleButton.Click += new RoutedEventHandler(CancleButton_Click);
        }

        private void CancleButton_Click(object sender, RoutedEventArgs e)
        {
            Analysis.UniqueInstance.PostUserMessage(PostMessageType.PointDeleteContainsPixelNotEnoughWindowShow);

            // Cancel is RESULT_BUTTON_THREE, the only button result that later gives DialogResult
            // false.
            this.m_Result = MsgBoxWindowResults.RESULT_BUTTON_THREE;
            this.HideWindowAnimation();
            
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            this.m_Result = MsgBoxWindowResults.RESULT_BUTTON_TWO;
            this.HideWindowAnimation();
        }
         

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            this.m_Result = MsgBoxWindowResults.RESULT_BUTTON_ONE;
            this.HideWindowAnimation();
        }

        /// <summary>
        /// 当动画完成后,设置对话框结果, 并且 关闭该窗体, 
        /// 本类的所有动画完成后所进行的操作都应该 override  此函数,
        /// 不应该使用 += 操作， 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void WindowLeftAnimation_Completed(object sender, EventArgs e)
        {
            // Setting DialogResult is allowed only on a window shown modally, so the check is
            // guarded by PhoebeGlobalUtil.IsModel, and any exception from it is ignored.
            // RESULT_BUTTON_ONE or RESULT_BUTTON_TWO give true; any other value gives false.
            if (PhoebeGlobalUtil.IsModel(this))
            {
                try
                {
                    //两个都是默认继续， 
                    if ((this.m_Result != MsgBoxWindowResults.RESULT_BUTTON_ONE) && (this.m_Result != MsgBoxWindowResults.RESULT_BUTTON_TWO))
                        this.DialogResult = false;
                    else
                        this.DialogResult = true;
                }
                catch (Exception)
                {
                }
            }
            // Close runs whether or not the dialog was modal.
            this.Close();
        }

        private void AnimationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only photos flagged IsNeedPixelEnoughTip are listed. A null PixelNotEnoughPhotos
                // throws inside the try, leaving the list empty and Continue unfocused.
                foreach (CropPhoto item in this.PixelNotEnoughPhotos)
                {
                    if (item.IsNeedPixelEnoughTip == true)
                    {
                       this.PixelPreviewListView.Items.Add(item); 
                    }
                }

                this.ContinueButton.Focus();
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Read after the dialog closes to tell Continue (RESULT_BUTTON_ONE) from Delete
        /// (RESULT_BUTTON_TWO).
        /// </summary>
        public MsgBoxWindowResults Result
        {
            get { return m_Result; }
        }
    }
}
