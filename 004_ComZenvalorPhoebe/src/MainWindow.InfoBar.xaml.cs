/*
 * Partial MainWindow logic that fills the bottom info bar for a shown photo and keeps the photo
 * basket's count label, print button highlight and toolbar mode in step with basket and print
 * state. ShowUpdateBottomImageInfo reads the photo's name, file size, pixel dimensions and date,
 * taking net album values from NetAlbumDataOperations and local values from the file and its
 * cached thumbnail. Basket changes flow through PhotosData_CollectionChanged into
 * UpdateBasketButtonNum, which writes the label on the application dispatcher.
 * ChangBasketPrintState swaps the toolbar panels and PrintAddPhoto, and the add-all handler fills
 * the basket from the current album held in FManagerDatas.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;
using System.IO;

using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.Communication;
using System.Threading;

using Com.Zenvalor.Phoebe.PrintPhotoControl;
using System.Windows.Threading;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region dependency properties
        /// <summary>
        /// Registered dependency properties with their defaults: net album, normal title info,
        /// local album on the right, the PaiPaiSubject share view and normal add mode.
        /// </summary>
        private static readonly DependencyProperty AlbumTypeToButtonIsEnableProperty = DependencyProperty.Register("AlbumTypeToButtonIsEnable", typeof(AlbumType), typeof(MainWindow), new FrameworkPropertyMetadata(AlbumType.NetAlbum));
        private static readonly DependencyProperty ShowImageTitleInfoProperty = DependencyProperty.Register("ShowImageTitleInfo", typeof(ShowImageTitleInfoEnum), typeof(MainWindow), new FrameworkPropertyMetadata(ShowImageTitleInfoEnum.Normal));
        private static readonly DependencyProperty MainWindowRightShowTypeProperty = DependencyProperty.Register("MainWindowRightShowType", typeof(MainWindowRightShowTypeEnum), typeof(MainWindow), new FrameworkPropertyMetadata(MainWindowRightShowTypeEnum.LOCALALBUM));
        public static readonly DependencyProperty ShowRightAlbumTypeProperty = DependencyProperty.Register("ShowRightAlbumType", typeof(ShareAlbumShowEnum), typeof(MainWindow), new PropertyMetadata(ShareAlbumShowEnum.PaiPaiSubject));
        public static readonly DependencyProperty PrintAddPhotoProperty = DependencyProperty.Register("PrintAddPhoto", typeof(PrintAddPhotoEnum), typeof(MainWindow), new UIPropertyMetadata(PrintAddPhotoEnum.NormalAdd));
        #endregion dependency properties

        #region public
        /// <summary>
        /// When the photo's file is missing, the method returns before touching any control, so the
        /// bar keeps its previous contents and visibility.
        /// </summary>
        public void ShowUpdateBottomImageInfo(RightShowPhoto photo)
        {
            if (!File.Exists(photo.PhotoProperty.FilePath))
            {
                return;
            }
            PicInfoBar.Visibility = System.Windows.Visibility.Visible;
            // The current album ID is parsed from the shown list's ID string and is used for the
            // net album description and upload date lookups.
            long nCurrentAlbumID = PhoebeGlobalUtil.StringToLong(FManagerDatas.s_lstPhotosShow.ID);
            string strName = "";
            // Net album photos show their stored description as the name and hide both size
            // controls; local photos show the file name and a formatted file size.
            if (photo.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
            {
                strName = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(nCurrentAlbumID, photo.PhotoProperty.PhotoIDProperty, XmlConstStringDefine.sNet_PhotoElement_DescAttribute);
                if (!string.IsNullOrEmpty(strName))
                {
                    PicInfo_PictureName.Text = strName;
                }
                else
                {
                    PicInfo_PictureName.Text = photo.PhotoProperty.FileName;
                }
                PicInfo_FileSize.Visibility = System.Windows.Visibility.Collapsed;
                PART_PicInfoFileSize.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                PicInfo_PictureName.Text = photo.PhotoProperty.FileName;
                PART_PicInfoFileSize.Visibility = System.Windows.Visibility.Visible;
                PicInfo_FileSize.Visibility = System.Windows.Visibility.Visible;
                PicInfo_FileSize.Text = PhoebeGlobalString.GetFileSizeString((ulong)photo.PhotoProperty.FileSize);
            }
            // A cached thumbnail is reused when one exists; otherwise one is generated at the
            // decoder height. Local photos take their dimensions from this thumbnail path.
            string strBitmapPath = PhoebeGlobalThumbNailManager.IsThumbnailCacheFileExists(photo.PhotoProperty.FilePath);
            if (string.IsNullOrEmpty(strBitmapPath))
            {
                strBitmapPath = PhoebeGlobalThumbNailManager.SaveThumbnailData(photo.PhotoProperty.FilePath, FileManager.s_DecoderHeight, true, true, true);
            }
            Size size = new Size();
            if (photo.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
            {
                // Net album dimensions come from the stored width and height attributes of the
                // photo node and are parsed as doubles.
                size.Width = PhoebeGlobalUtil.StringToDouble(NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photo.PhotoProperty.PhotoIDProperty, XmlConstStringDefine.sNet_PhotoElement_OPWidthAttribute));
                size.Height = PhoebeGlobalUtil.StringToDouble(NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photo.PhotoProperty.PhotoIDProperty, XmlConstStringDefine.sNet_PhotoElement_OPHeightAttribute));
            }
            else
            {
                PhoebeGlobalImage.GetThumbnailOriSize(strBitmapPath, out size);
            }
            // Negative dimensions are shown as 0, so a width of -1 and a height of 600 appear as
            // "0x600".
            PicInfo_Size.Text = string.Format("{0}x{1}", (size.Width < 0) ? 0 : size.Width, (size.Height < 0) ? 0 : size.Height);
            if (photo.PhotoProperty.AlbumTypeProperty == AlbumType.NetAlbum)
            {
                // Net album photos show the stored upload date when there is one and fall back to
                // the file's last write time.
                string nUploadDate = NetAlbumDataOperations.GetPhotoUploadDate(nCurrentAlbumID, photo.PhotoProperty.PhotoIDProperty);
                if (!string.IsNullOrEmpty(nUploadDate))
                {
                    PicInfo_Time.Text = nUploadDate;
                }
                else
                {
                    PicInfo_Time.Text = File.GetLastWriteTime(photo.PhotoProperty.FilePath).ToString("yyyy-MM-dd");
                }
            }
            else
            {
                // Local photos always show the last write time, for example "2020-03-05" in
                // yyyy-MM-dd form.
                PicInfo_Time.Text = File.GetLastWriteTime(photo.PhotoProperty.FilePath).ToString("yyyy-MM-dd");
            }
        }
        #endregion public
        #region private
        #region handler

        #region photo basket

        /// <summary>
        /// Refreshes the count, then lights the print button while the collapsed basket holds
        /// photos and dims it once the basket is empty; an expanded basket with photos leaves the
        /// highlight as it is. The IsHighLight checks skip setting a value that is already in
        /// place.
        /// </summary>
        private void PhotosData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateBasketButtonNum();
            if (FManagerDatas.s_PhotosBasketDataSource.PhotosData.Count > 0
                && FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed
                && !PART_PrintButton.IsHighLight)
            {
                PART_PrintButton.IsHighLight = true;
            }
            else if (FManagerDatas.s_PhotosBasketDataSource.PhotosData.Count == 0
                && PART_PrintButton.IsHighLight)
            {
                PART_PrintButton.IsHighLight = false;
            }
        }
        public void UpdateBasketButtonNum()
        {
            // The label comes from the basket button's template part; when it is null the count is
            // not computed or shown.
            Label photosLabel = this.PART_PhotosBasketButton.NEPhotoCountLabel;
            if (photosLabel != null)
            {
                int count = FManagerDatas.s_PhotosBasketDataSource.PhotosData.Count;
                // While the basket is collapsed, selected photos not yet in it are added to the
                // shown count, so the label previews what the basket would hold. Example: 3 in
                // basket plus 2 selected, one already in it, shows 4. Web, recycle and trash
                // albums never add to the count.
                if (FManagerDatas.s_PhotosBasketDataSource.ExpandState == PhotosBasketStates.Collapsed &&
                    FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.NetAlbum && FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.Recycle && FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.Recycle)
                {
                    var photos = this.photosItemsControl.SelectedItems;
                    RightShowPhoto temp = null;
                    for (int i = 0; i < photos.Count; i++)
                    {
                        temp = photos[i] as RightShowPhoto;
                        if (temp != null && !temp.HasInBasket)
                            ++count;
                    }
                }
                // The label is written through the application dispatcher so the update can be
                // requested off the UI thread; with no current Application nothing is written. The
                // count is captured by the delegate at this point.
                if (Application.Current != null)
                {
                    PhoebeGlobalUtil.Invoke_s(
                        Application.Current.Dispatcher,
                        DispatcherPriority.Normal,
                        new ThreadStart(delegate
                        {
                            photosLabel.Content = string.Format(PhoebeGlobalInfoStr.strPhotoBasketContent_NumOfPhoto, count);
                        }));
                }
            }
        }

        /// <summary>
        /// Sets the basket's print state and adjusts the basket, toolbar and add mode to match it.
        /// </summary>
        public void ChangBasketPrintState(PhotosBasketPrintStates state)
        {
            // The old print state is read before it is overwritten, so photos collected for a
            // print preview are cleared only when leaving PREVIEW for NONE.
            if (state == PhotosBasketPrintStates.NONE && FManagerDatas.s_PhotosBasketDataSource.PrintState == PhotosBasketPrintStates.PREVIEW)//clean data when printprevew changes to Normal
            {
                FManagerDatas.s_PhotosBasketDataSource.CleanPhotos();
            }
            FManagerDatas.s_PhotosBasketDataSource.PrintState = state;
            // The shared basket list view is pointed at the basket's photo collection again after
            // any clearing.
            NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.itemsSource = FManagerDatas.s_PhotosBasketDataSource.PhotosData;
            if (state == PhotosBasketPrintStates.NONE)
            {
                // The basket is closed or opened only when it was collapsed before printing;
                // otherwise it keeps its current layout.
                if (FManagerDatas.s_PhotosBasketDataSource.m_NormalBasketState == PhotosBasketStates.Collapsed)
                {
                    ClosePhotosBasket();
                }
                PART_ToolbarNormalButtonsPanel.Visibility = Visibility.Visible;
                PART_ToolbarPrintAddButtonsPanel.Visibility = Visibility.Collapsed;
                // Leaving print mode restores the normal toolbar and normal add mode, then
                // refreshes the right pane.
                PrintAddPhoto = PrintAddPhotoEnum.NormalAdd;
                RefreshRight();
            }
            else
            {
                if (FManagerDatas.s_PhotosBasketDataSource.m_NormalBasketState == PhotosBasketStates.Collapsed)
                {
                    OpenPhotosBasket();
                }
                PART_ToolbarNormalButtonsPanel.Visibility = Visibility.Collapsed;
                PART_ToolbarPrintAddButtonsPanel.Visibility = Visibility.Visible;
                // In print mode the print-add toolbar replaces the normal one, and photos are
                // added in the extra add mode.
                PrintAddPhoto = PrintAddPhotoEnum.ExtraAdd;
            }
        }
        #endregion photo basket

        #region add all to basket
        /// <summary>
        /// to add all photos in the current album to the photos basket
        /// when click it
        /// </summary>
        private void AddAllToBasket_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Net and recycle albums are skipped entirely, so nothing is added and no message is
            // posted for them.
            var curAlbum = FManagerDatas.s_lstPhotosShow;
            if (curAlbum.AlbumType == AlbumType.NetAlbum ||
                curAlbum.AlbumType == AlbumType.Recycle ||
                curAlbum.AlbumType == AlbumType.Recycle)
                return;
            if (curAlbum.Count > 0)
            {
                foreach (var photo in curAlbum.Data)
                {
                    // Each album photo is wrapped in a new BasketPhoto built from its property
                    // object before being passed to the basket.
                    FManagerDatas.s_PhotosBasketDataSource.AddPhotoToBasket(new BasketPhoto(photo.PhotoProperty));
                }

                // The toolbar analytics message is posted once per click, and only when the album
                // has photos.
                Analysis.UniqueInstance.PostUserMessage(PostMessageType.TOOLBARCLICK_ADDALL2BASKET);
            }
        }
        #endregion add all to basket
        #endregion handler
        #endregion private
    }
}
