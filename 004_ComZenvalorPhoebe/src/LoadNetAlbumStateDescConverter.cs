/*
 * Turns a FManager.LoadNetAlbumStateEnum value into a localized status label for WPF data binding,
 * looking up each state's text by string ID through PhoebeGlobalUtil; the conversion runs one way
 * only.
 */
using System;

namespace Com.Zenvalor.Phoebe
{
    public class LoadNetAlbumStateDescConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding source must supply this enum boxed; a null value makes the unboxing cast
            // throw before any lookup happens.
            FManager.LoadNetAlbumStateEnum state = (FManager.LoadNetAlbumStateEnum)value;
            // Each listed state picks one string ID, so DOWNLOADING yields the text stored under
            // SID_MW_AlbumStateLabel_Loading; any state not listed falls through to an empty
            // string and shows a blank label.
            if (state == FManager.LoadNetAlbumStateEnum.BeginLoadNetAlbum)
                return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_MW_AlbumStateLabel_BeginLoad");
            else if (state == FManager.LoadNetAlbumStateEnum.CompletedLoadNetAlbum)
                return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_MW_AlbumStateLabel_CompletedLoad");
            else if (state == FManager.LoadNetAlbumStateEnum.LoadFailed)
                return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_MW_AlbumStateLabel_BigFailedLoad");
            else if (state == FManager.LoadNetAlbumStateEnum.DOWNLOADING)
                return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_MW_AlbumStateLabel_Loading");
            else if (state == FManager.LoadNetAlbumStateEnum.NETALBUM)
                return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_MW_AlbumStateLabel_NetFailedLoad");
            else if (state == FManager.LoadNetAlbumStateEnum.PARTLYFAIL)
                return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_MW_AlbumStateLabel_SmallFailedLoad");
            else if (state == FManager.LoadNetAlbumStateEnum.DISKFULLSPACE)
                return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_MW_AlbumStateLabel_DiskFullSpace");
            else
                return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target conversion exists, so a two-way binding that writes back
            // through this converter gets NotSupportedException.
            throw new NotSupportedException();
        }

        #endregion
    }
}
