/*
 * Binding converters that turn a number or flag on a bound item into an image from the application
 * resources, or a boolean into a Visibility. Each Convert casts the incoming value directly and
 * looks up a fixed resource key at call time. The key must therefore exist in
 * Application.Current.Resources when the binding runs; a missing key makes the as-cast return
 * null. None of these converters converts back.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using System.Windows;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// Picks a sync-state icon for the item kind named by the converter parameter. The value is
    /// unboxed straight to int, so a null or non-int source throws instead of falling back.
    /// </summary>
    [ValueConversion(typeof(int), typeof(String))]
    public class AlbumSynIconPropertyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int nSyn = (int)value;

            // The parameter selects the icon family. Within it, 1 and 0 pick the two sync icons,
            // and any other number (2 or -1, say) picks the family's plain icon. A null or unknown
            // parameter reaches Binding.DoNothing, which leaves the target property at its current
            // value.
            switch ((String)parameter)
            {
                case "ChoseAlbumSynIcon":
                    if (nSyn == 1)
                    {
                        return Application.Current.Resources["Image_synchose"] as ImageSource;
                    }
                    else if (nSyn == 0)
                    {
                        return Application.Current.Resources["Image_notsynchose"] as ImageSource;
                    } 
                    else
                    {
                        return Application.Current.Resources["Image_ChoseAlbum"] as ImageSource;
                    }
                case "LocalFolderSynIcon":
                    if (nSyn == 1)
                    {
                        return Application.Current.Resources["Image_synfolder"] as ImageSource;
                    }
                    else if (nSyn == 0)
                    {
                        return Application.Current.Resources["Image_notsynfolder"] as ImageSource;
                    }
                    else
                    {
                        return Application.Current.Resources["Image_FolderOpen"] as ImageSource;
                    }
                // Unlike the other two families, the fallback here is Image_noneicon rather than
                // an album or folder icon.
                case "NetAlbumAuthSynIcon":
                    if (nSyn == 1)
                    {
                        return Application.Current.Resources["Image_sync_net"] as ImageSource;
                    }
                    else if (nSyn == 0)
                    {
                        return Application.Current.Resources["Image_notsync_net"] as ImageSource;
                    }
                    else
                    {
                        return Application.Current.Resources["Image_noneicon"] as ImageSource;
                    }
                default:
                    break;
            }
            return Binding.DoNothing;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 转换删除标示到Visibility的转换类
    /// </summary>
    public class IsDeletedtoVisibility : IValueConverter
    {
        /// <summary>
        /// An unset source value returns an empty string, not a Visibility. Otherwise the value
        /// must be a boxed bool: true gives Collapsed and false gives Visible.
        /// </summary>
        public object Convert(object values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == DependencyProperty.UnsetValue)
            {
                return "";
            }
    
            bool visibility = (bool)values;

            if (visibility)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }

    [ValueConversion(typeof(int), typeof(String))]
    public class HeaderToImageConverter : IValueConverter
    {
        /// <summary>
        /// The flag is compared by its integer value. Only ComputerFlag and DiskFlag get their own
        /// images; FolderFlag, PictureFlag and any other value all end at Image_FolderOpen.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IconFlag iconFlag = (IconFlag)value;

            if ( (int)iconFlag == (int)IconFlag.ComputerFlag)
            {
                return Application.Current.Resources["Image_Computer"] as ImageSource;
            }
            else if ((int)iconFlag == (int)IconFlag.DiskFlag)
            {
                return Application.Current.Resources["Image_diskdrive"] as ImageSource;
            }
            else if ((int)iconFlag == (int)IconFlag.FolderFlag)
            {
                return Application.Current.Resources["Image_FolderOpen"] as ImageSource;
            }
            else if ((int)iconFlag == (int)IconFlag.PictureFlag)
            {
                return Application.Current.Resources["Image_FolderOpen"] as ImageSource;
            }

            return Application.Current.Resources["Image_FolderOpen"] as ImageSource;
        }
        /// <summary>
        /// One-way only: writing a value back through this binding throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }

    /// <summary>
    /// 网络相簿权限图标转换
    /// </summary>
    [ValueConversion(typeof(int), typeof(String))]
    public class NetAlbumAuthIconPropertyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
             
            int auth = (int)value;

            // Value 1 gives Image_passaccess and 2 gives Image_private. Any other number, not just
            // 0, falls through to the final return.
            if (auth == 1)
            {
                return Application.Current.Resources["Image_passaccess"] as ImageSource;
            }
            else if (auth == 2)
            {
                return Application.Current.Resources["Image_private"] as ImageSource;
            }
            
            // 0 
            return Application.Current.Resources["Image_noneicon"] as ImageSource;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
