/*
 * A TabControl with a NESelectedTabItem dependency property of type SelectedTabItemEnum, which
 * defaults to MyAlbum. Its value is kept by the dependency property system, not in a field. The
 * control also offers an INotifyPropertyChanged event with a protected method that raises it.
 */
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
namespace Com.Zenvalor.Phoebe
{
    public class LeftTabControl : TabControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty NESelectedTabItemProperty = DependencyProperty.Register("NESelectedTabItem", typeof(SelectedTabItemEnum), typeof(LeftTabControl), new UIPropertyMetadata(SelectedTabItemEnum.MyAlbum));
        public SelectedTabItemEnum NESelectedTabItem
        {
            get { return (SelectedTabItemEnum)GetValue(NESelectedTabItemProperty); }
            set { SetValue(NESelectedTabItemProperty, value); }
        }

        #region INotifyPropertyChanged interface

        /// <summary>
        /// 实现INotifyPropertyChanged 接口
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this,
                    new PropertyChangedEventArgs(name));
            }
        }
        #endregion

    }
}
