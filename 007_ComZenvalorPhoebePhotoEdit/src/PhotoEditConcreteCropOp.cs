/*
 * Provides the crop panel, which finishes a crop with an Apply button and closes without one with
 * a Cancel button. InitializeComponent loads the panel's XAML resource once, guarded by the
 * inherited m_contentLoaded flag, and OnApplyTemplate then finds both buttons by name. Apply
 * raises ApplyOperationEvent and then reports CROP as finished through SetContreteOperation, while
 * Cancel only reports it. OnRemoveControl clears the flag so the next InitializeComponent loads
 * the XAML again.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoEditConcreteCropOp : PhotoEditConcreteOp
    {
        //xaml资源文件的文件名
        private const string m_ResXaml = "PhotoEditConcreteCropOpRes.xaml";

        private Button m_ApplyBtn;
        private Button m_CancelBtn;

        public PhotoEditConcreteCropOp()
            : base()
        {

        }

        //初始化组件
        public override void  InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }

            m_contentLoaded = true;

            //加载资源
            Uri resourceLocater = new Uri("/PhotoEdit;component/resource/" + m_ResXaml, System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        public override void OnApplyTemplate()
        {
            //在资源中查找控件
            m_ApplyBtn = FindName("ApplyBtn") as Button;
            m_CancelBtn = FindName("CancelBtn") as Button;

            // Handlers are attached only when both buttons are found, so a resource that lacks
            // either one leaves both buttons inert.
            if (m_ApplyBtn != null && m_CancelBtn != null)
            {
                m_ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            }
        }

        //加载UI时的事件处理
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
           
             m_contentLoaded = true;
        }
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tells the overlay to do the edit before the panel is closed.
            RaiseEventImpl(ApplyOperationEvent);
            if( SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.CROP );
            }
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.CROP);
            }
        }
        /// <summary>
        /// Resetting the flag makes the next InitializeComponent call load the XAML resource again
        /// instead of returning early.
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
             m_contentLoaded = false;
        }
    }
}
