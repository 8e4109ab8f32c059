using System.Windows.Controls;
using System.Windows.Data;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// Photo strip of the edit browse area. Its DataContext is the edit data source: it lists
    /// EditDataSource and keeps the selection on Index, so paging and clicking move the same photo.
    /// </summary>
    public class PhotoEditListViewControl : ListBox
    {
        public PhotoEditListViewControl()
        {
            SetBinding(ItemsSourceProperty, new Binding("EditDataSource"));
            Binding indexBinding = new Binding("Index");
            indexBinding.Mode = BindingMode.TwoWay;
            SetBinding(SelectedIndexProperty, indexBinding);
        }
    }
}
