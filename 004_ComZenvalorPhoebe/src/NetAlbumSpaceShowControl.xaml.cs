/*
 * Shows a detail popup below a layout grid when the pointer enters it, and closes the popup after
 * a short delay or when the pointer leaves it. Which of two popups opens depends on whether
 * NetAlbumSpaceShowDataSource.UniqueInstance reports IsReady. OnApplyTemplate creates the hide
 * timer and wires every handler, so hover handling starts only once the template has been applied.
 * Links inside the popups close it before opening the user's storage page or requesting the user
 * space again. SpacePercentConverter turns two bound numbers into a fraction from 0 to 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using System.Windows.Media.Animation;
using Com.Zenvalor.Phoebe.FManager;

using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.Communication;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using Com.Zenvalor.Phoebe.CommonDialog;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// NetAlbumSpaceShowControl.xaml 的交互逻辑
    /// </summary>
    public partial class NetAlbumSpaceShowControl : UserControl
    {
        public NetAlbumSpaceShowControl()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(Loaded_Handler);
        }

        /// <summary>
        /// Delay between leaving the grid and closing the popup; it stays null until
        /// OnApplyTemplate runs.
        /// </summary>
        private DispatcherTimer m_Timer_HideTip;
        public override void OnApplyTemplate()
        {
            m_Timer_HideTip = new DispatcherTimer();
            // Gives the pointer 600 ms to move from the grid into the popup before the popup
            // closes.
            m_Timer_HideTip.Interval = TimeSpan.FromMilliseconds(600);
            m_Timer_HideTip.Tick += new EventHandler(Timer_HideTip_Tick);

            PART_Grid_Layout.MouseEnter += new System.Windows.Input.MouseEventHandler(MouseEnter_Handler);
            PART_Grid_Layout.MouseLeave += new System.Windows.Input.MouseEventHandler(MouseLeave_Handler);

            PART_Popup_Detail_Ready.Child.MouseEnter += new System.Windows.Input.MouseEventHandler(MouseEnter_Popup_Detail_Handler);
            PART_Popup_Detail_UnReady.Child.MouseEnter += new System.Windows.Input.MouseEventHandler(MouseEnter_Popup_Detail_Handler);

            PART_Popup_Detail_Ready.Child.MouseLeave += new System.Windows.Input.MouseEventHandler(Popup_Detail_MouseLeave);
            PART_Popup_Detail_UnReady.Child.MouseLeave += new System.Windows.Input.MouseEventHandler(Popup_Detail_MouseLeave);

            PART_TextBlock_ViewDetail.MouseLeftButtonDown += new MouseButtonEventHandler(PART_TextBlock_ViewDetail_MouseLeftButtonDown);
            PART_TextBlock_RegetData.MouseLeftButtonDown += new MouseButtonEventHandler(PART_TextBlock_RegetData_MouseLeftButtonDown);
            PART_TextBlock_ViewWeb.MouseLeftButtonDown += new MouseButtonEventHandler(PART_TextBlock_ViewWeb_MouseLeftButtonDown);
        }

        private void Loaded_Handler(object sender, RoutedEventArgs e)
        {

        }
        private void Timer_HideTip_Tick(object sender, EventArgs e)
        {
            // Stopping on the first tick makes each grid exit cause a single hide.
            m_Timer_HideTip.Stop();
            HideDetailTip();
        }
        private void MouseLeave_Handler(object sender, MouseEventArgs e)
        {
            m_Timer_HideTip.Start();
        }
        private void MouseEnter_Handler(object sender, MouseEventArgs e)
        {
            ShowDetailTip();
        }

        private void MouseEnter_Popup_Detail_Handler(object sender, MouseEventArgs e)
        {
            // Cancels a pending hide once the pointer reaches the popup, which then stays open
            // until Popup_Detail_MouseLeave closes it.
            if (m_Timer_HideTip.IsEnabled)
            {
                m_Timer_HideTip.Stop();
            }
        }

        private void Popup_Detail_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the popup closes it at once, without the timer delay.
            HideDetailTip();
        }
        public void ShowDetailTip()
        {
            // Returns while either popup is open, so re-entering the grid neither reopens nor
            // moves it.
            if (PART_Popup_Detail_Ready.IsOpen || PART_Popup_Detail_UnReady.IsOpen)
            {
                return;
            }
            // With no data source instance, no popup is shown at all.
            if (NetAlbumSpaceShowDataSource.UniqueInstance == null)
            {
                return;
            }

            // Both popups sit 6 units below the grid; only the horizontal shift differs, -34 for
            // the ready popup and -37 for the other.
            if (NetAlbumSpaceShowDataSource.UniqueInstance.IsReady)
            {
                PART_Popup_Detail_Ready.Placement = PlacementMode.Bottom;
                PART_Popup_Detail_Ready.PlacementTarget = this.PART_Grid_Layout;
                PART_Popup_Detail_Ready.VerticalOffset = 6;
                PART_Popup_Detail_Ready.HorizontalOffset = -34;
                PART_Popup_Detail_Ready.IsOpen = true;
            }
            else
            {
                PART_Popup_Detail_UnReady.Placement = PlacementMode.Bottom;
                PART_Popup_Detail_UnReady.PlacementTarget = this.PART_Grid_Layout;
                PART_Popup_Detail_UnReady.VerticalOffset = 6;
                PART_Popup_Detail_UnReady.HorizontalOffset = -37;
                PART_Popup_Detail_UnReady.IsOpen = true;
            }
        }
        public void HideDetailTip()
        {
            if (!PART_Popup_Detail_Ready.IsOpen && !PART_Popup_Detail_UnReady.IsOpen)
            {
                return;
            }
            if (PART_Popup_Detail_Ready.IsOpen)
            {
                PART_Popup_Detail_Ready.IsOpen = false;
            }
            if (PART_Popup_Detail_UnReady.IsOpen)
            {
                PART_Popup_Detail_UnReady.IsOpen = false;
            }
        }

        private void PART_TextBlock_ViewWeb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HideDetailTip();
            AccessURL();
        }

        private void PART_TextBlock_RegetData_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HideDetailTip();
            // The popup is hidden before NetAlbumNormalHelper is asked to fetch the user space
            // again.
            NetAlbumNormalHelper.UniqueInstance.GetUserSpace();
        }

        private void PART_TextBlock_ViewDetail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HideDetailTip();
            AccessURL();
        }

        private void AccessURL()
        {
            // The address carries the account's username in the path and in the query, plus the
            // session token as a query value.
            String m_url = "http://photo.example/photo/storage/" + AccountInfo.username + @"/?u=" + AccountInfo.username + "&WELDEVIA_SESS=" + AccountInfo.token;

            // If the browser cannot be opened, an error box owned by the main window shows text
            // looked up by string ID.
            if (!PhoebeGlobalUtil.OpenURLbyDefaultBrowser(m_url))
            {
                MsgBoxWindow msgbox = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_Public_CallBrowserError"), PhoebeGlobalUtil.GetStringByID("SID_Public_OpenBrowserError"), "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                msgbox.Owner = Application.Current.MainWindow;
                msgbox.SetMsgBoxIcon(MsgBoxWindowType.Error);
                msgbox.ShowMsgBox(true);
            }
        }
    }
    /// <summary>
    /// Computes (values[1] - values[0]) / values[1], clamped to 0..1; for values[0] = 30 and
    /// values[1] = 120 the result is 0.75.
    /// </summary>
    public class SpacePercentConverter : IMultiValueConverter
    {
        #region IMultiValueConverter 成员

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            // A binding with no value yields 0; both values must be boxed doubles, because any
            // other boxed type makes the casts throw InvalidCastException.
            if ((values[0] == System.Windows.DependencyProperty.UnsetValue) || (values[1] == System.Windows.DependencyProperty.UnsetValue))
            {
                return (double)0;
            }
            if ((double)values[1] == (double)0)
            {
                return (double)0;
            }

            double temp = ((double)values[1] - (double)values[0])/(double)values[1];
            // values[0] above values[1] gives a negative result, reported as 0; a negative
            // values[1] can push it above 1, as with 5 and -10, which gives 1.5, reported as 1.
            if (temp < 0)
                return (double)0;
            if (temp > 1)
                return (double)1;
            return temp;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

}
