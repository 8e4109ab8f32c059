/*
 * Provides the watermark panel, which has Apply and Cancel buttons and red, green and blue
 * sliders. InitializeComponent loads the XAML resource once, guarded by the inherited
 * m_contentLoaded flag. OnApplyTemplate then finds the controls by name and wires them. Apply
 * raises ApplyOperationEvent and then reports WATERMARK as finished through SetContreteOperation,
 * while Cancel only makes that report. OnRemoveControl clears the flag so the resource is loaded
 * again when the panel is next initialized.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoEditConcreteWaterMarkOp : PhotoEditConcreteOp
    {
        //xaml资源文件的文件名
        private const string m_ResXaml = "PhotoEditConcreteWaterMarkOpRes.xaml";
        private Button m_ApplyBtn;
        private Button m_CancelBtn;
        private Slider m_RedSlider;
        private Slider m_GreenSlider;
        private Slider m_BlueSlider;
        

        public PhotoEditConcreteWaterMarkOp()
            : base()
        {
        }
      
        //初始化组件
        public override void InitializeComponent()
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
            m_RedSlider = FindName("RedSlider") as Slider;
            m_GreenSlider = FindName("GreenSlider") as Slider;
            m_BlueSlider = FindName("BlueSlider") as Slider;
            // The buttons are wired only when both are found, so a resource missing either one
            // leaves both unwired.
            if (m_ApplyBtn != null && m_CancelBtn != null) //绑定控件与其事件处理函数
            {
                m_ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            }

            // Slider handlers are attached only when all three sliders exist in the loaded
            // resource.
            if (m_RedSlider != null && m_GreenSlider != null && m_BlueSlider != null)
            {
                m_RedSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_RedSlider_ValueChanged);
                m_GreenSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_GreenSlider_ValueChanged);
                m_BlueSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(m_BlueSlider_ValueChanged);
            }
        }

        //加载UI时的事件处理
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
             m_contentLoaded = true;
        }


        private void m_RedSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void m_GreenSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void m_BlueSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tells the overlay to do the edit before the panel is closed.
            RaiseEventImpl(ApplyOperationEvent);
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.WATERMARK);
            }
        }
        /// <summary>
        /// Raises no ApplyOperationEvent, so the watermark is not applied before the panel reports
        /// that it is finished.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.WATERMARK);
            }
        }
        /// <summary>
        /// Clearing the flag makes the next InitializeComponent call reload the XAML instead of
        /// returning early.
        /// </summary>
        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }
    }
}
