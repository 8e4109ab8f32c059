/*
 * Rotation panel that loads its look from a XAML resource, wires its apply and cancel buttons and
 * its angle text box once the template is applied, and keeps the slider in step with typed angles
 * clamped to -90..90. Apply raises ApplyOperationEvent before calling SetContreteOperation; cancel
 * only makes that call. The inherited m_contentLoaded flag stops the XAML from loading twice, and
 * it is cleared when the control is removed so that a later InitializeComponent loads it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 图片旋转具体操作控件
    /// </summary>
    public class PhotoEditConcreteRotateOp : PhotoEditConcreteOp
    {
        #region 字段
        // XAML resourece file name
        const string m_ResXaml = "PhotoEditConcreteRotateOpRes.xaml";
        //按钮 apply
        Button m_ApplyBtn = null;
        // 按钮 cancel
        Button m_CancelBtn = null;

        /// <summary>
        /// 角度TextBox
        /// </summary>
        TextBox m_RotateAngleTxtBox = null;
        /// <summary>
        /// 角度Slider
        /// </summary>
        Slider m_RotateAngleSlider = null;

        #endregion

        #region 构造函数与XAML载入
        /// <summary>
        /// 类构造函数
        /// </summary>
        public PhotoEditConcreteRotateOp()
        {
        }

        /// <summary>
        /// 启用实施XAML文件载入
        /// </summary>
        public override void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }
            m_contentLoaded = true;
            #region 动态载入Control对应的xaml文件
            Uri resourceLocator = new Uri("/PhotoEdit;component/resource/PhotoEditConcreteRotateOpRes.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
            #endregion
        }
        #endregion

        /// <summary>
        /// Looks up the named parts in the loaded XAML. A missing part leaves its field null and
        /// its handler unhooked, and the buttons are wired only when both are found.
        /// </summary>
        public override void OnApplyTemplate()
        {
            m_ApplyBtn = this.FindName("ApplyBtn") as Button;
            m_CancelBtn = this.FindName("CancelBtn") as Button;
            m_RotateAngleTxtBox = this.FindName("RotateAngleTxtBox") as TextBox;
            m_RotateAngleSlider = this.FindName("RotateAngleSlider") as Slider;
            if (m_ApplyBtn != null && m_CancelBtn != null)
            {
                m_ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            }
            if (m_RotateAngleTxtBox != null)
            {
                m_RotateAngleTxtBox.TextChanged += new TextChangedEventHandler(AngleText_TextChanged);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }


        #region 函数事件
        /// <summary>
        /// Angle文本框的TextChaned前端校验
        /// </summary>
        /// <param name="sender">触发此事件的具体对象</param>
        /// <param name="e">传送到处理程序的事件参数</param>
        private void AngleText_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox text = sender as TextBox;
            try
            {
                if (text != null)
                {
                    // Double.Parse uses the current culture. Text that does not parse, such as an
                    // empty box or a lone minus sign, throws, and the catch below swallows it, so
                    // the slider keeps its value.
                    double angle = Double.Parse(text.Text);
                    // Typing 45 sets the slider to 45 and returns without marking the event
                    // handled. If the slider part is missing, an in-range value matches neither
                    // branch below and nothing changes.
                    if (angle <= 90 && angle >= -90 && m_RotateAngleSlider != null)
                    {
                        m_RotateAngleSlider.Value = angle;
                        return;
                    }
                    else if (angle > 90)
                    {
                        // Replacing the text raises TextChanged again. Typing 120 becomes 90, and
                        // that second pass moves the slider to 90.
                        text.Text = "90";
                    }
                    else if (angle < -90)
                    {
                        text.Text = "-90";
                    }
                }
            }
            catch (Exception) { }
            // Reached after clamping, after a parse failure, or with a null sender; only the
            // in-range path leaves the event unhandled.
            e.Handled = true;
        }


        /// <summary>
        /// 完成旋转按钮单击处理函数
        /// </summary>
        /// <param name="sender">触发此事件的具体对象</param>
        /// <param name="e">传送到处理程序的事件参数</param>
        void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tells the overlay to do the edit before the panel is closed.
            RaiseEventImpl(ApplyOperationEvent);
            // Null-checked because no host may have subscribed. It passes false with ROTATE, the
            // same call cancel makes.
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.ROTATE);
            }
        }

        /// <summary>
        /// 取消旋转按钮单击处理函数
        /// </summary>
        /// <param name="sender">触发此事件的具体对象</param>
        /// <param name="e">传送到处理程序的事件参数</param>
        void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Unlike apply, no ApplyOperationEvent is raised, so no edit is requested before this
            // call.
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.ROTATE);
            }
        }
        #endregion

        /// <summary>
        /// 释放所有载入资源
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            // Clearing the flag lets the next InitializeComponent load the XAML again.
            m_contentLoaded = false;
        }
    }
}
