/*
 * Code-behind for a user control that exposes one string dependency property, HyperLinkText, so
 * its text can be set or bound from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// Interaction logic for AddNewItemHyperLinkControl.xaml
    /// </summary>
    public partial class AddNewItemHyperLinkControl : UserControl
    {
        /// <summary>
        /// Registering it as a dependency property lets it take bindings and styles. The metadata
        /// supplies the text used when nothing is set.
        /// </summary>
        public static readonly DependencyProperty HyperLinkTextProperty = DependencyProperty.Register("HyperLinkText", typeof(string), typeof(AddNewItemHyperLinkControl), new PropertyMetadata("aaa"));

        public AddNewItemHyperLinkControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// 添加超链接的文本
        /// </summary>
        public string HyperLinkText
        {
            get { return (string)GetValue(HyperLinkTextProperty); }
            set { SetValue(HyperLinkTextProperty, value); }
        }        
    }
}
