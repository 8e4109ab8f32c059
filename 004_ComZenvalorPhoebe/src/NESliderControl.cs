/*
 * Slider that looks up the Border named PART_FillSilderBorder in its control template and keeps it
 * in a public field for other code.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;

namespace Com.Zenvalor.Phoebe
{
    public class NESliderControl : System.Windows.Controls.Slider
    {
        public Border m_FillSilderBorder;
        public NESliderControl()
            : base()
        {
            this.Loaded += new RoutedEventHandler(NESliderControl_Loaded);
        }

        private void NESliderControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Init();
        }

        private void Init()
        {
            // Runs from both Loaded and OnApplyTemplate; once the part is found it is kept, while
            // a missing part or non-Border leaves null, so a later call tries again.
            if (m_FillSilderBorder == null)
            {
                m_FillSilderBorder = this.Template.FindName("PART_FillSilderBorder", this) as Border;
            }
        }
    }
}
