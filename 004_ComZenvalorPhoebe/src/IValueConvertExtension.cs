/*
 * Supplies tooltip text for a net album's cover and its sync button from two bound values: the
 * sync state as an int and the net album id as a long. Each Convert asks
 * NetAlbumDataOperations.NetAlbumSynToWhichAlbum which target the album syncs to, then picks a
 * localized string by state and target. Combinations without a string return Binding.DoNothing, so
 * the tooltip keeps its current value.
 */
namespace Com.Zenvalor.Phoebe
{
    using Com.Zenvalor.Phoebe.FManager;
    using Com.Zenvalor.Phoebe.PhoebeGlobal;
    using System;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Data;

    // 格式化为字符串
    [ValueConversion(typeof(int), typeof(string))]
    public class NetAlbumSynCoverImageToolTipPropertyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // These are unboxing casts, so values[0] must be a boxed int and values[1] a boxed
            // long or the cast throws; there is no guard for DependencyProperty.UnsetValue.
            int nCoverSynState = (int)values[0];
            long netalbumid = (long)values[1];
            // The target lookup runs on every call, before the state is checked, even when the
            // state then leads to Binding.DoNothing.
            NetSynTo nto = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(netalbumid);
            if (nCoverSynState == (int)SyncState.SYNCED)
            {
                if (nto == NetSynTo.CHOOSED)
                {
                    return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_CoverSyncState_Chose_Synced");
                }
                else if (nto == NetSynTo.LOCAL)
                {
                    return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_CoverSyncState_Local_Synced");
                }
                return Binding.DoNothing;
            }
            else if (nCoverSynState == (int)SyncState.NOTSYNC)
            {
                if (nto == NetSynTo.CHOOSED)
                {
                    return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_CoverSyncState_Chose_NotSync");
                }
                else if (nto == NetSynTo.LOCAL)
                {
                    return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_CoverSyncState_Local_NotSync");
                }
                return Binding.DoNothing;
            }
            return Binding.DoNothing;
        }

        /// <summary>
        /// Throws, so this converter works only in one-way bindings.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    // 格式化为字符串
    [ValueConversion(typeof(int), typeof(string))]
    public class NetAlbumSynButtonToolTipPropertyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int nButtonSynState = (int)values[0];
            long netalbumid = (long)values[1];
            NetSynTo nto = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(netalbumid);
            // Unlike the cover converter, a synced button gets no tooltip. Any state other than
            // SYNCED or NOTSYNC gets the never-synced text whatever the target.
            if (nButtonSynState == (int)SyncState.SYNCED)
            {
                return Binding.DoNothing;
            }
            else if (nButtonSynState == (int)SyncState.NOTSYNC)
            {
                if (nto == NetSynTo.CHOOSED)
                {
                    return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_ButtonSyncState_Chose_NotSync");
                }
                else if (nto == NetSynTo.LOCAL)
                {
                    return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_ButtonSyncState_Local_NotSync");
                }
                return Binding.DoNothing;
            }
            else
            {
                return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_NetAlbum_ButtonSyncState_NeverSync");
            }
        }

        /// <summary>
        /// Throws, so this converter works only in one-way bindings.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
