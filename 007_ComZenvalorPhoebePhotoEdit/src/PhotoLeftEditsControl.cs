/*
 * A template-based control with two list boxes of edit choices. Picking an item in either list
 * passes its OpType to the SetContreteOperation delegate and then clears the selection, so the
 * same item can be picked again. m_contentLoaded is set true on Loaded and false in
 * OnRemoveControl.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoLeftEditsControl : PhotoControlBase, IComponentConnector
    {
        /// <summary>
        /// Resource name handed to the PhotoControlBase constructor.
        /// </summary>
        private const string m_xaml = "PhotoLeftEditsControlRes.xaml";
        private ListBox m_BasicAdjustListBox = null;
        private ListBox m_PersonalitiesListBox = null;
        //operation method PhotoEditControl
        public SetContreteOperationDelegate SetContreteOperation;
      

        public PhotoLeftEditsControl()
            : base(m_xaml)
        {
            
        }

        /// <summary>
        /// Connects nothing; the list boxes are found by name in OnApplyTemplate instead.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target)
        {
        }
        
        /// <summary>
        /// A part that cannot be found leaves its field null and gets no handler. Each call adds
        /// the Loaded handler again.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.m_BasicAdjustListBox = this.FindName("PART_BasicAdjustListBox") as ListBox;
            this.m_PersonalitiesListBox = this.FindName("PersonalitiesListBox") as ListBox;
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
            if (this.m_BasicAdjustListBox != null)
            {
                this.m_BasicAdjustListBox.SelectionChanged += new SelectionChangedEventHandler(ListBox_SelectionChanged);
            }
            if (this.m_PersonalitiesListBox != null)
            {
                this.m_PersonalitiesListBox.SelectionChanged += new SelectionChangedEventHandler(ListBox_SelectionChanged);
            }
        }

        /// <summary>
        /// 功能：标记内容已加载。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.m_contentLoaded = true;
        }


        public override void OnRemoveControl(RoutedEventArgs e)
        {
            this.m_contentLoaded = false;
        }

        #region event
       
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox pListBox = sender as ListBox;
            if (pListBox != null)
            {
                PhotoLeftItemDataSource pSelecedItem = pListBox.SelectedItem as PhotoLeftItemDataSource;
                if (pSelecedItem != null)
                {
                     //执行图片编辑操作
                    if (SetContreteOperation != null)
                    {
                        // The first argument is true on every call from here.
                        SetContreteOperation(true, pSelecedItem.OpType);
                    }
                }

                // UnselectAll raises SelectionChanged again, but with no selected item the
                // delegate is not called that time.
                pListBox.UnselectAll();
            }
        }
        #endregion
    }
}
