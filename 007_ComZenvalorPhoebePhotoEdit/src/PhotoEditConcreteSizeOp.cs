/*
 * Provides the photo-edit panel that sets a picture's size as a percentage. InitializeComponent
 * loads the panel's XAML only once, and the template step finds the apply and cancel buttons, the
 * slider and the percent text box. Text typed in the box is parsed, held to the range 1 to 400 and
 * copied to the slider. Apply raises ApplyOperationEvent and then calls
 * SetContreteOperation(false, SIZE). Cancel makes only that call, so no edit is applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoEditConcreteSizeOp : PhotoEditConcreteOp
    {
        private const string m_ResXaml = "PhotoEditConcreteSizeOpRes.xaml";

        private Button m_ApplyBtn;  //应用调节

        private Button m_CancelBtn; //取消调节

        private Slider m_SizeSlider;    //大小调节杆

        private TextBox m_SizePercentTxtBox;   //大小调节的大小值

        public PhotoEditConcreteSizeOp()
        {
        }
        /// <summary>
        /// m_contentLoaded guards LoadComponent so the XAML loads once, and OnRemoveControl clears
        /// the flag so the next call loads it again.
        /// </summary>
        public override void InitializeComponent()
        {
            if (m_contentLoaded)
            {
                return;
            }
            m_contentLoaded = true;
            System.Uri resourceLocator = new System.Uri("/PhotoEdit;component/resource/PhotoEditConcreteSizeOpRes.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        public override void OnApplyTemplate()
        {
            m_ApplyBtn = this.FindName("ApplyBtn") as Button;
            m_CancelBtn = this.FindName("CancelBtn") as Button;
            m_SizeSlider = this.FindName("SizeSlider") as Slider;
            m_SizePercentTxtBox = this.FindName("SizePercentTxtBox") as TextBox;

            // Both click handlers are attached only when both buttons are found, so if one is
            // missing, neither button responds.
            if (m_ApplyBtn != null && m_CancelBtn != null)
            {
                m_ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
                m_CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);
            }

            if (m_SizePercentTxtBox != null)
            {
                m_SizePercentTxtBox.TextChanged += new TextChangedEventHandler(SizePercentText_TextChanged);
            }

        }

        private void SizePercentText_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            try
            {
                if (txtBox != null)
                {
                    // Empty or non-numeric text makes Double.Parse throw, the empty catch swallows
                    // it, and the event is then marked handled.
                    double percent = Double.Parse(txtBox.Text);
                    // For example, "250" sets the slider to 250 and returns without marking the
                    // event handled. "500" rewrites the text to "400", which raises TextChanged
                    // again, and that second pass sets the slider to 400.
                    if (percent <= 400 && percent >= 1)
                    {
                        if (m_SizeSlider != null)
                        {
                            m_SizeSlider.Value = percent;
                            return;
                        }
                    }
                    else if (percent > 400)
                    {
                        txtBox.Text = "400";
                    }else if(percent < 1 )
                    {
                        txtBox.Text = "1";
                    }
                }
            }
            catch (Exception)
            { }
            // This is reached after parse failures, after values are clamped, and when the slider
            // is missing.
            e.Handled = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {

            if (SetContreteOperation != null)
            {
                // This is the same call Apply makes after it raises ApplyOperationEvent, so
                // cancelling only dismisses the size panel.
                SetContreteOperation(false, PhotoEditOptTypes.SIZE);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }

        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tells the overlay to do the edit before the panel is closed.
            RaiseEventImpl(ApplyOperationEvent);
            if (SetContreteOperation != null)
            {
                SetContreteOperation(false, PhotoEditOptTypes.SIZE);
            }
        }

        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }
    }
}
