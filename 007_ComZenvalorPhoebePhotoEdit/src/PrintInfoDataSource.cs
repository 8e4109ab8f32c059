/*
 * A bindable print summary built from three dependency properties: the paper name, the total price
 * as text with a default of "0", and a collection of RulyPrice entries. The constructor sets the
 * paper name from a localized string and gives each instance its own empty collection.
 */
using System.Windows;
using System.Collections.ObjectModel;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// Print 数据源
    /// </summary>
    public class PrintInfoDataSource : DependencyObject
    {
        public PrintInfoDataSource()
        {
            Init();
        }

        public static readonly DependencyProperty PhotoPaperPropty =
           DependencyProperty.Register("PhotoPaper", typeof(string), typeof(PrintInfoDataSource), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty TotalPriceProperty =
         DependencyProperty.Register("TotalPrice", typeof(string), typeof(PrintInfoDataSource), new FrameworkPropertyMetadata("0"));

        /// <summary>
        /// No default is registered, so the collection is null until Init runs. Creating it per
        /// instance keeps each source's list separate.
        /// </summary>
        public static readonly DependencyProperty RulyPricesCollectionProperty =
       DependencyProperty.Register("RulyPricesCollection", typeof(ObservableCollection<RulyPrice>), typeof(PrintInfoDataSource));

        public ObservableCollection<RulyPrice> RulyPricesCollection
        {
            get { return (ObservableCollection<RulyPrice>)GetValue(RulyPricesCollectionProperty); }
            set { SetValue(RulyPricesCollectionProperty, value); }
        }

        public string PhotoPaper
        {
            get { return (string)GetValue(PhotoPaperPropty); }
            set { SetValue(PhotoPaperPropty, value); }
        }

        public string TotalPrice
        {
            get { return (string)GetValue(TotalPriceProperty); }
            set { SetValue(TotalPriceProperty, value); }
        }

        private void Init()
        {
            // Replaces the empty-string default with the text that PhoebeGlobalUtil returns for
            // this string ID.
            PhotoPaper = PhoebeGlobalUtil.GetStringByID("SID_Print_UnitPrice_Fuji");
            RulyPricesCollection = new ObservableCollection<RulyPrice>();
        }
    }
}
