/*
 * Declares event arguments for a list view double-click, carrying a control name and a selected
 * index. It also declares a TabControl subclass and a TabItem subclass that each expose
 * PropertyChanged. The tab control adds a NESelectedTabItem dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class NEListViewDoubleClickArgs : Com.Zenvalor.Phoebe.PhoebeGlobal.DelegateBasePostArgs
    {
        public string m_sControlName;
        public int m_Index;
        public NEListViewDoubleClickArgs(string sControlName, int selectedIndex)
        {
            m_sControlName = sControlName;
            m_Index = selectedIndex;
        }
    }
    public class LeftTabControl : TabControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with UIPropertyMetadata, so the value can be bound or styled and reads
        /// MyAlbum until it is set.
        /// </summary>
        public static readonly DependencyProperty NESelectedTabItemProperty =
            DependencyProperty.Register("NESelectedTabItem", typeof(SelectedTabItemEnum), typeof(LeftTabControl), new UIPropertyMetadata(SelectedTabItemEnum.MyAlbum));

        public SelectedTabItemEnum NESelectedTabItem
        {
            get { return (SelectedTabItemEnum)GetValue(NESelectedTabItemProperty); }
            set { SetValue(NESelectedTabItemProperty, value); }
        }
    
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot lead to invoking null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }

    public class ShareTabItem : TabItem, INotifyPropertyChanged
    {
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Same local-copy pattern as LeftTabControl.OnPropertyChanged.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
