/*
 * Binding converters that turn the photo basket state, album type and selection count into an
 * enabled flag for an operation button, and sync-state numbers into tooltip text fetched by string
 * ID. The multi-value converter expects its values in a fixed order, state, then type, then an
 * optional count, and its parameter names the button. The tooltip converters follow one pattern:
 * the parameter picks the item kind and the number picks the string. A number with no text returns
 * Binding.DoNothing so the current tooltip stays.
 */
using System;
using System.Windows.Data;
using System.Windows.Interop;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Windows;
using Com.Zenvalor.Phoebe.FManager;
using System.Globalization;

namespace Com.Zenvalor.Phoebe
{
    public class AlbumTypeToButtonIsEnableConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Any unset input disables the button; the third value is checked only when a count is
            // bound.
            if (values[0] == DependencyProperty.UnsetValue ||
                values[1] == DependencyProperty.UnsetValue)
            {
                return false;
            }

            if (values.Length > 2 && values[2] == DependencyProperty.UnsetValue)
            {
                return false;
            }

            PhotosBasketStates state = (PhotosBasketStates)values[0];
            AlbumType type = (AlbumType)values[1];
            // -1 marks an unbound count, so with only two values the Upload shortcut below cannot
            // apply.
            int nSelectnum = -1;
            if (values.Length > 2)
            {
                // Convert.ToInt32 turns a null count into 0, which does enable the Upload
                // shortcut.
                nSelectnum = System.Convert.ToInt32(values[2]);
            }            
            
            // This check comes before the state and album-type checks. So an Upload button with a
            // count of 0 is enabled even in the Cannot state or for a locked album.
            if ((String)parameter == "Upload" && nSelectnum == 0)
            { 
                //全局设置为upload，且选择列表长度为0时，才判断这个，Upload按钮是否可用，仅处理耗时同步的上传刷新问题
                //其他情况下跳过
                return true;
            }

            // The state named "Cannot" returns false (disabled) before the encrypted-album and
            // per-button rules.
            if (state == PhotosBasketStates.PhotosBasketOperateButton_Cannot)
            {
                return false;
            }

            //锁定相簿
            if (type == AlbumType.LockAlbum
                || type == AlbumType.LockAlbum
                || type == AlbumType.LockAlbum)
            {
                return false;
            }

            // Download is enabled only for network albums, Upload for any other album type, and
            // Print always. An unknown or null parameter leaves the button disabled.
            bool result = false;
            switch ((String)parameter)
            {
                case "Download":
                    if (type == AlbumType.NetAlbum)
                    {
                        result = true;
                    }
                    break;
                case "Upload":
                    if (type != AlbumType.NetAlbum )
                    {
                        result = true;
                    }
                    break;
                case "Print":
                    result = true;

                    break;
                default:
                    break;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 转换封面同步状态的提示文字
    /// </summary>
    [ValueConversion(typeof(int), typeof(String))]
    public class CoverSynToolTipPropertyConverter : IValueConverter
    {
        /// <summary>
        /// For each item kind, 1 gives the synced text and 0 the not-synced text, and other numbers
        /// keep the current tooltip. An unknown parameter returns an empty string, which clears the
        /// tooltip.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int nSyn = (int)value;
            string tooltip = string.Empty;
            switch ((String)parameter)
            {
                case "ChoseAlbumCoverSynToolTip":               
                    if (nSyn == 1)
                    {
                        tooltip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_ChoseAlbum_CoverSyncState_Synced");                        
                    }
                    else if (nSyn == 0)
                    {
                        tooltip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_ChoseAlbum_CoverSyncState_NotSync");
                    }
                    else
                    {
                        return Binding.DoNothing;
                    }
                    break;
                case "LocalFolderCoverSynToolTip":
                    if (nSyn == 1)
                    {
                        tooltip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_LocalFolder_CoverSyncState_Synced");
                    }
                    else if (nSyn == 0)
                    {
                        tooltip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_LocalFolder_CoverSyncState_NotSync");
                    }
                    else
                    {
                        return Binding.DoNothing;
                    }
                    break;
                default:
                    break;
            }

            return tooltip;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 转换同步按钮的提示文字
    /// </summary>
    [ValueConversion(typeof(int), typeof(String))]
    public class ButtonSynToolTipPropertyConverter : IValueConverter
    {
        /// <summary>
        /// Here the numbers with text are 0 and 2. A value of 1 returns Binding.DoNothing, so the
        /// button keeps whatever tooltip it already had.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int nSyn = (int)value;
            string tooltip = string.Empty;
            switch ((String)parameter)
            {
                case "ChoseAlbumButtonSynToolTip":
                    if (nSyn == 0)
                    {
                        tooltip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_ChoseAlbum_ButtonSyncState_NotSync");
                    }
                    else if (nSyn == 2)
                    {
                        tooltip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_ChoseAlbum_ButtonSyncState_NeverSync");
                    }
                    else
                    {
                        return Binding.DoNothing;
                    }
                    break;
                case "LocalFolderButtonSynToolTip":
                    if (nSyn == 0)
                    {
                        tooltip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_LocalFolder_ButtonSyncState_NotSync");
                    }
                    else if (nSyn == 2)
                    {
                        tooltip = PhoebeGlobalUtil.GetStringByID("SID_ToolTip_LocalFolder_ButtonSyncState_NeverSync");
                    }
                    else
                    {
                        return Binding.DoNothing;
                    }
                    break;
                default:
                    break;
            }

            // Reached with text from a matched case, or with an empty string for an unknown or
            // null parameter.
            return tooltip;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
