using System;
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// Base of the edit and print panels. Each panel passes the name of its resource XAML in
    /// /PhotoEdit;component/resource/, which is loaded into this control when it is created.
    /// Parts are then looked up by name in OnApplyTemplate.
    /// </summary>
    public class PhotoControlBase : UserControl
    {
        #region 字段
        private const string m_ResFolder = "/PhotoEdit;component/resource/";

        protected bool m_contentLoaded;
        private string m_xamlName;

        /// <summary>
        /// Raised when the panel asks to be taken away; bubbles up to the panel that holds it.
        /// </summary>
        public static readonly RoutedEvent RemoveControlEvent = EventManager.RegisterRoutedEvent(
            "RemoveControl", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PhotoControlBase));
        #endregion

        #region 构造函数
        static PhotoControlBase()
        {
            EventManager.RegisterClassHandler(typeof(PhotoControlBase), RemoveControlEvent,
                new RoutedEventHandler(OnRemoveControlEvent));
        }

        public PhotoControlBase(string xamlName)
        {
            m_xamlName = xamlName;
            InitializeComponent();
        }
        #endregion

        #region 成员方法
        public event RoutedEventHandler RemoveControl
        {
            add { AddHandler(RemoveControlEvent, value); }
            remove { RemoveHandler(RemoveControlEvent, value); }
        }

        /// <summary>
        /// Loads the panel's resource XAML once. A panel with no file name loads nothing.
        /// </summary>
        public virtual void InitializeComponent()
        {
            if (m_contentLoaded || string.IsNullOrEmpty(m_xamlName))
            {
                return;
            }
            m_contentLoaded = true;
            Uri resourceLocater = new Uri(m_ResFolder + m_xamlName, UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// The resource XAML wires no events by id, so loading it only marks the content loaded.
        /// </summary>
        public void Connect(int connectionId, object target)
        {
            m_contentLoaded = true;
        }

        /// <summary>
        /// Called on each panel the RemoveControl event passes through.
        /// </summary>
        public virtual void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }

        protected void RaiseEventImpl(RoutedEvent routedEvent)
        {
            RoutedEventArgs args = new RoutedEventArgs(routedEvent, this);
            RaiseEvent(args);
        }

        private static void OnRemoveControlEvent(object sender, RoutedEventArgs e)
        {
            PhotoControlBase control = sender as PhotoControlBase;
            if (control != null)
            {
                control.OnRemoveControl(e);
            }
        }
        #endregion
    }
}
