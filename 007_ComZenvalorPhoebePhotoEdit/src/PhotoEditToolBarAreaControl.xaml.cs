/*
 * Hosts the photo-edit toolbar: once its template is applied, it finds the named button parts and
 * forwards each button's click to a public no-argument delegate supplied by the owner. The
 * delegates are read at click time, so they can be assigned or replaced before or after the
 * template loads. A null delegate makes its button do nothing. Loaded and OnRemoveControl toggle
 * the inherited m_contentLoaded flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// Interaction logic for PhotoEditToolBarAreaControl.xaml
    /// </summary>
    public partial class PhotoEditToolBarAreaControl : PhotoControlBase
    {
        /// <summary>
        /// Resource file name handed to the PhotoControlBase constructor.
        /// </summary>
        private const string m_xaml = "PhotoEditToolBarAreaRes.xaml";
        private ButtonItem m_OpenButtonItem;
        private ButtonItem m_SaveButtonItem;
        private ButtonItem m_SaveAsButtonItem;
        private ButtonItem m_UndoButtonItem;
        private ButtonItem m_RedoButtonItem;
        private ButtonItem m_OperationHistoryButtonItem;
        private ButtonItem m_OrginPhotoButtonItem;
        private ButtonItem m_CompareButtonItem;
        private ButtonItem m_BatOperation;

        /// <summary>
        /// Public fields set by the owning code. Each one is invoked by its button's click handler
        /// after a null check.
        /// </summary>
        public GlobalDelegateWithNoArgs m_OpenButtonDelegate;
        public GlobalDelegateWithNoArgs m_SaveButtonDelegate;
        public GlobalDelegateWithNoArgs m_SaveAsButtonDelegate;
        public GlobalDelegateWithNoArgs m_UnDoButtonDelegate;
        public GlobalDelegateWithNoArgs m_RedoButtonDelegate;
        public GlobalDelegateWithNoArgs m_OperationHistoryButtonDelegate;
        public GlobalDelegateWithNoArgs m_OrginButtonDelegate;
        public GlobalDelegateWithNoArgs m_CompareButtonDelegate;
        public GlobalDelegateWithNoArgs m_BatOperationButtonDelegate;

        public PhotoEditToolBarAreaControl() : base(m_xaml)
        {
            
        }
        public override void OnApplyTemplate()
        {
            // FindName looks up elements by x:Name in this control's name scope. A missing part
            // yields null through the as-cast, and its button is simply left unwired.
            m_OpenButtonItem = this.FindName("PART_OpenBtn") as ButtonItem;
            m_SaveButtonItem = this.FindName("PART_SaveBtn") as ButtonItem;
            m_SaveAsButtonItem = this.FindName("PART_SaveAsBtn") as ButtonItem;
            m_UndoButtonItem = this.FindName("PART_UnDoBtn") as ButtonItem;
            m_RedoButtonItem = this.FindName("PART_ReDoBtn") as ButtonItem;
            m_OperationHistoryButtonItem = this.FindName("PART_OperationHistoryBtn") as ButtonItem;
            m_OrginPhotoButtonItem = this.FindName("PART_OrginPhotoBtn") as ButtonItem;
            m_CompareButtonItem = this.FindName("PART_ComparePhotoBtn") as ButtonItem;
            m_BatOperation = this.FindName("PART_BatOperationBtn") as ButtonItem;
            // Every call adds another Loaded subscription and another Click subscription for each
            // found button. Applying the template twice would therefore run each handler twice per
            // event.
            Loaded += OnLoaded;
            if (m_OpenButtonItem != null)
            {
                m_OpenButtonItem.Click += OpenButtonItem_Click;
            }
            if (m_SaveButtonItem != null)
            {
                m_SaveButtonItem.Click += SaveButtonItem_Click;
            }
            if (m_SaveAsButtonItem != null)
            {
                m_SaveAsButtonItem.Click += SaveAsButtonItem_Click;
            }
            if (m_UndoButtonItem != null)
            {
                m_UndoButtonItem.Click += UndoButtonItem_Click;
            }
            if (m_RedoButtonItem != null)
            {
                m_RedoButtonItem.Click += RedoButtonItem_Click;
            }
            if (m_OperationHistoryButtonItem != null)
            {
                m_OperationHistoryButtonItem.Click += OperationHistoryButtonItem_Click;
            }
            if (m_OrginPhotoButtonItem != null)
            {
                m_OrginPhotoButtonItem.Click += OrginPhotoButtonItem_Click;
            }
            if (m_CompareButtonItem != null)
            {
                m_CompareButtonItem.Click += CompareButtonItem_Click;
            }
            if (m_BatOperation != null)
            {
                m_BatOperation.Click += BatOperation_Click;
            }
        }
        /// <summary>
        /// Click of PART_OpenBtn; it runs m_OpenButtonDelegate when one is assigned.
        /// </summary>
        void OpenButtonItem_Click(object sender, RoutedEventArgs e)
        {
            if (m_OpenButtonDelegate != null)
            {
                m_OpenButtonDelegate();
            }
        }

        /// <summary>
        /// Click of PART_BatOperationBtn; it runs m_BatOperationButtonDelegate when assigned.
        /// </summary>
        void BatOperation_Click(object sender, RoutedEventArgs e)
        {
            if (m_BatOperationButtonDelegate != null)
            {
                m_BatOperationButtonDelegate();
            }
        }

        /// <summary>
        /// Click of PART_ComparePhotoBtn; it runs m_CompareButtonDelegate when assigned.
        /// </summary>
        void CompareButtonItem_Click(object sender, RoutedEventArgs e)
        {
            if (m_CompareButtonDelegate != null)
            {
                m_CompareButtonDelegate();
            }
        }

        /// <summary>
        /// Click of PART_OrginPhotoBtn; it runs m_OrginButtonDelegate when assigned.
        /// </summary>
        void OrginPhotoButtonItem_Click(object sender, RoutedEventArgs e)
        {
            if (m_OrginButtonDelegate != null)
            {
                m_OrginButtonDelegate();
            }
        }

        /// <summary>
        /// Click of PART_OperationHistoryBtn; it runs m_OperationHistoryButtonDelegate when
        /// assigned.
        /// </summary>
        void OperationHistoryButtonItem_Click(object sender, RoutedEventArgs e)
        {
            if (m_OperationHistoryButtonDelegate != null)
            {
                m_OperationHistoryButtonDelegate();
            }
        }

        /// <summary>
        /// Click of PART_ReDoBtn; it runs m_RedoButtonDelegate when assigned.
        /// </summary>
        void RedoButtonItem_Click(object sender, RoutedEventArgs e)
        {
            if (m_RedoButtonDelegate != null)
            {
                m_RedoButtonDelegate();
            }
        }

        /// <summary>
        /// Click of PART_UnDoBtn; it runs m_UnDoButtonDelegate when assigned.
        /// </summary>
        void UndoButtonItem_Click(object sender, RoutedEventArgs e)
        {
            if (m_UnDoButtonDelegate != null)
            {
                m_UnDoButtonDelegate();
            }
        }

        /// <summary>
        /// Click of PART_SaveBtn; it runs m_SaveButtonDelegate when assigned.
        /// </summary>
        void SaveButtonItem_Click(object sender, RoutedEventArgs e)
        {
            if (m_SaveButtonDelegate != null)
            {
                m_SaveButtonDelegate();
            }
        }

        /// <summary>
        /// Click of PART_SaveAsBtn; it runs m_SaveAsButtonDelegate when assigned.
        /// </summary>
        void SaveAsButtonItem_Click(object sender, RoutedEventArgs e)
        {
            if (m_SaveAsButtonDelegate != null)
            {
                m_SaveAsButtonDelegate();
            }
        }

        /// <summary>
        /// Marks the content as loaded once WPF raises Loaded. OnRemoveControl clears the same flag
        /// when the control is removed.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }

        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }
    }
}
