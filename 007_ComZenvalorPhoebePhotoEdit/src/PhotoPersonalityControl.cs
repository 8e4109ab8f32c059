/*
 * Personality control from the editing toolbar, built from the PhotoPersonalityRes.xaml template
 * through PhotoControlBase. When the template is applied, it finds the PART_Remove button and
 * hooks its Click event. A click raises RemoveControlEvent and clears m_contentLoaded, which the
 * Loaded handler sets to true. OnRemoveControl is overridden with an empty body, so this control
 * adds nothing extra on removal.
 */
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 编辑工具栏中的个性化控件<br/>
    /// </summary>
    public class PhotoPersonalityControl : PhotoControlBase
    {
        #region 控件模板

        /// <summary>
        /// Xaml文件名
        /// </summary>
        private const string m_xaml = "PhotoPersonalityRes.xaml";
        Button Button_PART_Remove;
        #endregion
        #region 构造与初始化
        /// <summary>
        /// 构造函数
        /// </summary>
        public PhotoPersonalityControl()
            : base(m_xaml)
            
        {
        }

        public override void OnApplyTemplate()
        {
            // If no element named PART_Remove exists, no click handler is attached and the control
            // cannot be removed through the button.
            this.Button_PART_Remove = this.FindName("PART_Remove") as System.Windows.Controls.Button;
            this.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);

            if (Button_PART_Remove != null)
            {
                Button_PART_Remove.Click += new System.Windows.RoutedEventHandler(RemoveButton_Click);
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }

        /// <summary>
        /// 移除控件，覆盖该接口，提供额外功能
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {      }
        #endregion
        /// <summary>
        /// 移除控件按钮单击响应
        /// </summary>
        void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // The remove event is raised before the loaded flag is cleared, so handlers of the
            // event still see the flag as true.
            this.RaiseEventImpl(PhotoControlBase.RemoveControlEvent);
            m_contentLoaded = false;
        }
    }
}
