/*
 * A login-page hyperlink control whose displayed text comes from the HyperLinkText dependency
 * property, which defaults to an empty string; the constructor only loads the control's XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// 登录页面超链接
    /// </summary>
    public partial class LoginHyperLinkControl : UserControl
    {
        public LoginHyperLinkControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 自定义属性，外部进行设置的显示值
        /// </summary>
        public static readonly DependencyProperty HyperLinkTextProperty =
            DependencyProperty.Register("HyperLinkText", 
                                         typeof(string), 
                                         typeof(LoginHyperLinkControl),
                                         new PropertyMetadata(""));

        /// <summary>
        /// 自定义属性，外部进行设置的显示值
        /// </summary>
        public string HyperLinkText
        {
            // Reads and writes through the dependency property system, so bindings, styles and
            // XAML setters all share this value.
            get { return (string)GetValue(HyperLinkTextProperty); }
            set { SetValue(HyperLinkTextProperty, value); }
        }
    }
}
