/*
 * Maps a photo's int sync state to an icon and to tooltip text. Neither converter gets the album
 * kind through its binding; both read it from the shared FManagerDatas.s_lstPhotosShow. The result
 * therefore depends on which album is currently shown, and it is recomputed only when the bound
 * state changes. Icons come from Application.Current.Resources by key, and tooltips come from
 * PhoebeGlobalUtil.GetStringByID.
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
    using System.Windows.Media;
    /// <summary>
    /// 同步状态到图标的转换器
    /// </summary>
    /// <param name="value">同步状态</param>
    /// <returns>各状态代表的图标</returns>
    [ValueConversion(typeof(int), typeof(string))]
    public class PhotoSynIconPropertyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed int; any other type makes the unboxing cast throw.
            int nPhotoSynState = (int)value;

            // Net and local albums use separate synced and not-synced icons. Any other state, and
            // any other album type, falls back to the Image_noneicon resource.
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                if (nPhotoSynState == (int)SyncState.SYNCED)
                {
                    // The as-cast yields null when the resource is not an ImageSource, which
                    // leaves the image empty.
                    return Application.Current.Resources["Image_sync_net"] as ImageSource;
                }
                else if (nPhotoSynState == (int)SyncState.NOTSYNC)
                {
                    return Application.Current.Resources["Image_notsync_net"] as ImageSource;
                }
                else
                {
                    return Application.Current.Resources["Image_noneicon"] as ImageSource;
                }
            }
            else if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local)
            {
                if (nPhotoSynState == (int)SyncState.SYNCED)
                {
                    return Application.Current.Resources["Image_sync_local"] as ImageSource;
                }
                else if (nPhotoSynState == (int)SyncState.NOTSYNC)
                {
                    return Application.Current.Resources["Image_notsync_local"] as ImageSource;
                }
                else
                {
                    return Application.Current.Resources["Image_noneicon"] as ImageSource;
                }
            }
            else
            {
                return Application.Current.Resources["Image_noneicon"] as ImageSource;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    // 格式化为字符串
    [ValueConversion(typeof(int), typeof(string))]
    public class PhotoSynToolTipPropertyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed int, as in the icon converter, or the cast throws.
            int nPhotoSynState = (int)value;
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                // The shown album's string ID is turned into the net album id that
                // NetAlbumSynToWhichAlbum needs. An id of 0 is treated as no usable album, and the
                // tooltip is left as it is.
                long netalbumid = PhoebeGlobalUtil.StringToLong(FManagerDatas.s_lstPhotosShow.ID);
                if (netalbumid == 0)
                {
                    return Binding.DoNothing;
                }
                NetSynTo nto = NetAlbumDataOperations.NetAlbumSynToWhichAlbum(netalbumid);
                // In each target branch only SYNCED produces text. NOTSYNC and other states return
                // Binding.DoNothing, and so does a target other than CHOOSED or LOCAL.
                if (nto == NetSynTo.CHOOSED)
                {
                    if (nPhotoSynState == (int)SyncState.SYNCED)
                    {
                        return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_Photo_NetAlbumSyncToChoseState_Sync");
                    }
                    else if (nPhotoSynState == (int)SyncState.NOTSYNC)
                    {
                        return Binding.DoNothing;
                    }
                    return Binding.DoNothing;
                }
                else if (nto == NetSynTo.LOCAL)
                {
                    if (nPhotoSynState == (int)SyncState.SYNCED)
                    {
                        return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_Photo_NetAlbumSyncToLocalState_Sync");
                    }
                    else if (nPhotoSynState == (int)SyncState.NOTSYNC)
                    {
                        return Binding.DoNothing;
                    }
                    return Binding.DoNothing;
                }
                return Binding.DoNothing;
            }
            else
            {
                // Every album type other than NetAlbum lands here, not just Local, and gets the
                // local-folder-to-net-album text when synced.
                if (nPhotoSynState == (int)SyncState.SYNCED)
                {
                    return PhoebeGlobalUtil.GetStringByID("SID_ToolTip_Photo_LocalFolderToNetAlbumState_Sync");
                }
                else if (nPhotoSynState == (int)SyncState.NOTSYNC)
                {
                    return Binding.DoNothing;
                }
                return Binding.DoNothing;
            }
        }

        /// <summary>
        /// Throws, so this converter works only in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
