/*
 * Tab item for one print list, whose header shows an icon and a price summary. Each time
 * PhotoCount is set, PhotoPriceInfo is rebuilt and then PropertyChanged is raised. The rebuild
 * matches the header text against the print parameter list and uses the Kodak or Fuji price,
 * depending on the current paper type. When the template is applied, the item hooks drag and mouse
 * handlers onto the header grid and caches its PrintListView content. Drops on the header go to
 * that list view's drop handler, and clicking the header of another page posts a SwitchPages
 * message.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class NETabItem : TabItem,INotifyPropertyChanged
    {
        /// <summary>
        /// The content list view, cached in OnApplyTemplate; the header handlers below use it and
        /// need the template to have been applied.
        /// </summary>
        PrintListView m_curListView;
        private int m_PhotoCount;
        #region Icon
        public object Icon
        {
            get { return (object)this.GetValue(IconProperty); }
            set { this.SetValue(IconProperty, value); }
        }

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(NETabItem),
                                        new UIPropertyMetadata(null));
        #endregion

        public string PhotoPriceInfo
        {
            get { return (string)GetValue(PhotoPriceInfoProperty); }
            set { SetValue(PhotoPriceInfoProperty, value); }
        }

        /// <summary>
        /// Starts empty and is rewritten on every PhotoCount assignment when the header matches an
        /// entry.
        /// </summary>
        public static readonly DependencyProperty PhotoPriceInfoProperty =
            DependencyProperty.Register("PhotoPriceInfo", typeof(string), typeof(NETabItem),
            new PropertyMetadata(string.Empty));

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        /// <summary>
        /// 当前列表中的照片数量
        /// </summary>
        public int PhotoCount
        {
            get { return m_PhotoCount; }
            // There is no equality check, so assigning the same count still rebuilds the price
            // text and raises PropertyChanged.
            set
            {
                m_PhotoCount = value;
                this.OnPropertyChanged("PhotoCount");
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so unsubscribing between the null check and
            // the call cannot leave a null delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            // The header must be non-null, and its text must equal an item's Desc exactly for a
            // price to be shown.
            string sHeaderName = Header.ToString();

            #region 增加票据打印价格信息
            // Paper types other than Kodak and Fuji leave PhotoPriceInfo as it was.
            if (PrintInchParam.papertype == PaperType.Type_Kodak)//柯达纸
            {
                // If several items share the same Desc, the last match sets the text.
                foreach (PhotoPrintParamItem item in FManagerDatas.sg_PhotoPrintParamItemList)
                {
                    if (sHeaderName == item.Desc)
                    {
                        // Example: a unit price of 2 and a PhotoCount of 3 give "…2…×3… = 6…".
                        // Desc and the localised strings become part of the format string itself,
                        // so any braces in them are read as format markers.
                        PhotoPriceInfo = string.Format(item.Desc + PhoebeGlobalUtil.GetStringByID("SID_Print_Photo")
                            + "{0}" + PhoebeGlobalUtil.GetStringByID("SID_Print_YuanPerSheet") + "×{1}" + PhoebeGlobalUtil.GetStringByID("SID_Public_Sheet")
                            + " = {2}" + PhoebeGlobalUtil.GetStringByID("SID_Print_Yuan"), item.PriceKodak, PhotoCount, item.PriceKodak * PhotoCount);
                    }
                }
            }
            else if (PrintInchParam.papertype == PaperType.Type_Fuji)//富士纸
            {
                foreach (PhotoPrintParamItem item in FManagerDatas.sg_PhotoPrintParamItemList)
                {
                    if (sHeaderName == item.Desc)
                    {
                        PhotoPriceInfo = string.Format(item.Desc + PhoebeGlobalUtil.GetStringByID("SID_Print_Photo")
                            + "{0}" + PhoebeGlobalUtil.GetStringByID("SID_Print_YuanPerSheet") + "×{1}" + PhoebeGlobalUtil.GetStringByID("SID_Public_Sheet")
                            + " = {2}" + PhoebeGlobalUtil.GetStringByID("SID_Print_Yuan"), item.PriceFuji, PhotoCount, item.PriceFuji * PhotoCount);
                    }
                }
            }
            #endregion

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain an element named PART_TabHeaderGrid; the handlers are
            // attached to that element, not to the whole tab.
            FrameworkElement tabHeaderGrid = this.Template.FindName("PART_TabHeaderGrid", this) as FrameworkElement;
            tabHeaderGrid.Drop += new DragEventHandler(Header_Drop);
            tabHeaderGrid.DragOver += new DragEventHandler(Header_DragOver);
            tabHeaderGrid.DragLeave += new DragEventHandler(Header_DragLeave);
            tabHeaderGrid.MouseDown+=new MouseButtonEventHandler(Header_MouseDown);
            //移动时确保行数据是可用的
            m_curListView = this.Content as PrintListView;
            m_curListView.Datas = m_curListView.DataContext as PrintPhotoDataSource;
        }
        /// <summary>
        /// 鼠标按下时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Names are compared to tell whether the clicked tab differs from the selected one;
            // only a switch to another page posts the message.
            if (m_curListView.Name != (TabControlParent.SelectedContent as ListView).Name)
            {
                Communication.Analysis.UniqueInstance.PostUserMessage(PostMessageType.SwitchPages);
            }
        }

        /// <summary>
        /// 鼠标放开时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Header_Drop(object sender, DragEventArgs e)
        {
            // No drop is handled when either this tab or the selected tab holds the all-photos
            // list.
            if (m_curListView.Name == "PART_ALL_photosItemsControl" || (TabControlParent.SelectedContent as ListView).Name=="PART_ALL_photosItemsControl")
            {
                return;
            }
            // The original sender and event args are forwarded, so the list view handles the drop
            // as if it had happened on the list itself.
            m_curListView.listView_Drop(sender, e);
        }

        public void Header_DragOver(object sender, DragEventArgs e)
        {
            // For the all-photos case, the drop is refused and the cursor hidden. In every other
            // case the event is left untouched, so the default effects apply.
            if (m_curListView.Name == "PART_ALL_photosItemsControl" || (TabControlParent.SelectedContent as ListView).Name == "PART_ALL_photosItemsControl")
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                this.Cursor = Cursors.None;
            }

        }

        /// <summary>
        /// 鼠标离开时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Header_DragLeave(object sender, DragEventArgs e)
        {
            // Restores the cursor that DragOver may have hidden.
            this.Cursor = Cursors.Arrow;
        }

        TabControl TabControlParent
        {
            get
            {
                // The TabControl that generated this item as its container, or null if there is
                // none.
                return ItemsControl.ItemsControlFromItemContainer(this) as TabControl;
            }
        }

        internal Dimension Dimension { get; set; }
    }

    /// <summary>
    /// 尺寸信息
    /// </summary>
    class Dimension
    {
        /// <summary>
        /// Plain holder for size limits. Sizes and minimums start at 0, and the maximums start at
        /// positive infinity, meaning no upper limit.
        /// </summary>
        public Dimension()
        {
        }
        public double Height;
        public double MinHeight;
        public double Width;
        public double MinWidth;
        public double MaxHeight = double.PositiveInfinity;
        public double MaxWidth = double.PositiveInfinity;
    }
}
