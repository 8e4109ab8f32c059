/*
 * Chooses the caption and footnote shown for an empty right-hand photo panel, and decides whether
 * the group-buy button is visible. The caption and footnote converters share one multi-binding
 * layout: values[0] is the panel show type, values[1] the photo count and values[2] the net album
 * load state. Both walk the same decision tree, so the two texts stay paired. The visibility
 * converter combines two bound values with the album type read from the shared
 * FManagerDatas.s_lstPhotosShow.
 */
namespace Com.Zenvalor.Phoebe
{
    using Com.Zenvalor.Phoebe.FManager;
    using Com.Zenvalor.Phoebe.PhoebeGlobal;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// 右侧空文件tip的lable
    /// </summary>
    public class RightAlbumTypeToCaptionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // DependencyProperty.UnsetValue arrives while any source is still unresolved.
            // Returning early avoids an invalid cast in the unboxing below and keeps the caption
            // unchanged.
            if ((values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue) || values[2] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            MainWindowRightShowTypeEnum albumshowtype = (MainWindowRightShowTypeEnum)values[0];
            int nRightPhotoCount = (int)values[1];
            LoadNetAlbumStateEnum netstate = (LoadNetAlbumStateEnum)values[2];

            if (albumshowtype == MainWindowRightShowTypeEnum.LOCALALBUM)
            {
                return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_LocalFolder");
            }
            else if (albumshowtype == MainWindowRightShowTypeEnum.NETALBUM)
            {
                // With no photos the caption depends on the load state. For example,
                // LoadNetAlbum_Init or DOWNLOADING shows the loading text and DISKFULLSPACE shows
                // the disk-full text. Any state not listed yields an empty string, which clears
                // the caption rather than keeping it.
                if (nRightPhotoCount == 0)
                {
                    if (netstate == LoadNetAlbumStateEnum.NETALBUM)//出错、无网络提示
                    {
                        return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_NetAlbum");
                    }
                    else if (netstate == LoadNetAlbumStateEnum.LoadFailed ||
                             netstate == LoadNetAlbumStateEnum.LoadFailed || netstate == LoadNetAlbumStateEnum.LoadFailed)//刷新列表出错
                    {
                        return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_ErrorDownloadPhoto");
                    }
                    else if (netstate == LoadNetAlbumStateEnum.LoadNetAlbum_Init || netstate == LoadNetAlbumStateEnum.DOWNLOADING)//判断是否有可用的网络服务提示+正在加载提示
                    {
                        return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_DownloadPhotoLoading");
                    }
                    else if (netstate == LoadNetAlbumStateEnum.DISKFULLSPACE)
                    {
                        return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_DiskFullSpace");
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    // When the net album already has photos, the loading caption is returned.
                    return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_DownloadPhotoLoading");
                }
            }
            else if (albumshowtype == MainWindowRightShowTypeEnum.PRINTALBUM)
            {
                // A print project shows its no-photo tip only while it is empty; with photos the
                // caption keeps its current value.
                if (nRightPhotoCount == 0)
                {
                    return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PrintProjectNotPhotoTip");
                }
                return Binding.DoNothing;
            }
            else if (albumshowtype == MainWindowRightShowTypeEnum.NONE)
            {
                return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_NotSelectedAlbum");
            }
            // Show types not tested above leave the caption unchanged.
            return Binding.DoNothing;
        }

        /// <summary>
        /// Throws, so this converter works only in one-way multi-bindings.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 右侧空文件tip的脚注
    /// </summary>
    public class RightAlbumTypeToDescriptConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Same guard and same input layout as the caption converter, so both texts update from
            // the same bindings.
            if ((values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue) || values[2] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            MainWindowRightShowTypeEnum albumshowtype = (MainWindowRightShowTypeEnum)values[0];
            int nRightPhotoCount = (int)values[1];
            LoadNetAlbumStateEnum netstate = (LoadNetAlbumStateEnum)values[2];

            if (albumshowtype == MainWindowRightShowTypeEnum.LOCALALBUM)
            {
                return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("");
            }
            else if (albumshowtype == MainWindowRightShowTypeEnum.NETALBUM)
            {
                // Mirrors the caption branches one for one, returning the matching description for
                // each load state, or an empty string for unlisted states.
                if (nRightPhotoCount == 0)
                {
                    if (netstate == LoadNetAlbumStateEnum.NETALBUM)//出错、无网络提示
                    {
                        return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_NetAlbum_Descript");
                    }
                    else if (netstate == LoadNetAlbumStateEnum.LoadFailed ||
                             netstate == LoadNetAlbumStateEnum.LoadFailed || netstate == LoadNetAlbumStateEnum.LoadFailed)//刷新列表出错
                    {
                        return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_ErrorDownloadPhotoDescript");
                    }
                    else if (netstate == LoadNetAlbumStateEnum.LoadNetAlbum_Init || netstate == LoadNetAlbumStateEnum.DOWNLOADING)//判断是否有可用的网络服务提示+正在加载提示
                    {
                        return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_DownloadPhotoLoadingDescript");
                    }
                    else if (netstate == LoadNetAlbumStateEnum.DISKFULLSPACE)
                    {
                        return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_ClearDiskFullSpace");
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoView_PhotoEmptyTip_DownloadPhotoLoadingDescript");
                }
            }
            else if (albumshowtype == MainWindowRightShowTypeEnum.PRINTALBUM)
            {
                // Print projects and NONE get an empty footnote, which clears any earlier text,
                // while the caption converter may still show a tip for them.
                return string.Empty;
            }
            else if (albumshowtype == MainWindowRightShowTypeEnum.NONE)
            {
                return string.Empty;
            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 当PhotoShow的photos在购物篮中，开团按钮显示
    /// values : PhotoInBasketToBuyProject, PhotosBasketState
    /// </summary>
    public class HasInBasketToVisibilityConverter : IMultiValueConverter
    {
        public HasInBasketToVisibilityConverter() { }
        /// <summary>
        /// Returns Visible only when three things hold: the shown album is neither NONE nor
        /// PRINTPROJECT, states is PhotoBasketState, and isPhotoInBasketToBuyProject is true. Every
        /// other combination gives Collapsed.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // There is no UnsetValue check here, so values[0] must be a boxed bool and values[1] a
            // PhotosBasketStates, or the casts throw.
            bool isPhotoInBasketToBuyProject = (bool)values[0];
            PhotosBasketStates states = (PhotosBasketStates)values[1];

            // The album type comes from shared state rather than from the binding, so a change of
            // album alone does not re-run this converter.
            if ((FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NONE) || (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.PRINTPROJECT)) // 未选择相册与打印工程
            {
                // Not show
                return Visibility.Collapsed;
            }
            else
            {
                // 是在购物篮模式的
                if (PhotosBasketStates.PhotoBasketState == states)
                {
                    // 中间选中的图片部分属于篮子
                    if (isPhotoInBasketToBuyProject)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    // 是在充洗模式的
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Throws, so this converter works only in one-way multi-bindings.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
