using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// One expandable section of an NEItemsControl; its Expanded event is what the
    /// control listens to, so only one section stays open.
    /// </summary>
    public class NEItemSection : Expander
    {
        /// <summary>
        /// The element shown as the header (for example a FirstLevelHeaderButton), or null.
        /// </summary>
        public FrameworkElement RealHeader
        {
            get
            {
                return Header as FrameworkElement;
            }
        }

        /// <summary>
        /// The header as text: a string header, or the content of a header control.
        /// </summary>
        public string HeaderText
        {
            get
            {
                object header = Header;
                ContentControl headerControl = header as ContentControl;
                if (headerControl != null)
                {
                    header = headerControl.Content;
                }
                return header == null ? string.Empty : header.ToString();
            }
        }
    }

    /// <summary>
    /// The tab control that holds the print list pages.
    /// </summary>
    public class NETabControl : TabControl
    {
    }
}
