/*
 * Shows a preview of an image as the desktop wallpaper and applies it with the chosen style and
 * background colour. The constructor resolves the file to an image path that can be shown, since
 * PSD and RAW files are replaced by converted JPEG files. It then loads a scaled preview into
 * PreviewCanvas together with the current desktop colour. Changes to the style combo box and the
 * colour button update the canvas. The set button either applies the wallpaper at once, or hands
 * off to the SetWallpaperNetAlbumPhotoHelper singleton, which stores the style and colour so that
 * a delegate can apply them later.
 */
using System;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Input;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.Common;

using System.IO;

namespace Com.Zenvalor.Phoebe.CommonDialog
{
    public partial class SetWallpaperWindow : AnimationWindow
    {
        /// <summary>
        /// The preview's width in pixels. It is used to shrink the decoded image to the scale of
        /// the screen, so the preview canvas shows the same proportion of the image as the desktop
        /// would.
        /// </summary>
        public static double s_PreviewPixelWidth = 144;
        /// <summary>
        /// This is static, so it is shared by every instance of the window and is overwritten by
        /// each new constructor call. The set button reads it when it applies the wallpaper.
        /// </summary>
        public static string s_sWallpaperPath;
        public SetWallpaperWindow()
        {
            InitializeComponent();
            // Focusing the set button lets Enter apply the wallpaper straight away.
            SetWallpaper_Button.Focus();
        }

        public SetWallpaperWindow(string filePath)
            : this()
        {
            filePath = filePath.ToLower();
            s_sWallpaperPath = filePath;

            // An empty string means no cached thumbnail exists yet. Creating it here ensures the
            // converted JPEG that the PSD and RAW branches below look up has been produced.
            if(PhoebeGlobalThumbNailManager.IsThumbnailCacheFileExists(filePath) == string.Empty)
            {
                PhoebeGlobalThumbNailManager.SaveThumbnailData(filePath, FileManager.s_DecoderHeight, true, true, true);
            }
            if (filePath.EndsWith("psd"))
            {
                // PSD files can't be decoded directly, so the path of the converted JPEG is used
                // for both the preview and the wallpaper.
                s_sWallpaperPath = PhoebeGlobalThumbNailManager.IsPsd2JpgFileExists(filePath);
            }
            else if (PhoebeGlobalImage.IsSupportRawFile(filePath))               //如果是raw文件
            {
                s_sWallpaperPath = PhoebeGlobalThumbNailManager.IsRaw2JpgFileExists(filePath);
            }
            else
            {
                s_sWallpaperPath = filePath;
            }

            // The wait cursor is set on the main window, not on this dialog, and is restored in
            // the finally block whether loading succeeds or fails.
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
            Color desktopColor = WallpaperUtilities.GetDesktopColor();

            FileStream fileStost = null;
            try
            {
                // FileShare.Read lets other readers open the same file while it is being loaded.
                fileStost = new FileStream(s_sWallpaperPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.StreamSource = fileStost;
                // OnLoad decodes the whole image during EndInit. Because of this, the stream can
                // be closed in the finally block and the image still reports its pixel size.
                image.CacheOption = BitmapCacheOption.OnLoad;

                image.EndInit();

                // The decoded size is used only to pick a preview width. For example, on a
                // 1920-pixel-wide screen a 3840-pixel image gives 144 / 1920 * 3840 = 288 pixels,
                // so the preview keeps the image's scale relative to the desktop.
                PreviewCanvas.SetWallpaper(CommonUtil.GetImageSource(s_sWallpaperPath, (int)(s_PreviewPixelWidth / SystemParameters.PrimaryScreenWidth * image.PixelWidth)));
                PreviewCanvas.SetPreviewColor(desktopColor);
                this.ColorPicker_Button.Background = new SolidColorBrush(desktopColor);
            }
            catch (Exception)
            {
                {//恢复壁纸出错
                    // Any failure while opening, decoding or previewing the file ends up here. An
                    // information box owned by the main window is shown, and the dialog stays open
                    // with an empty preview.
                    MsgBoxWindow msgWin = new MsgBoxWindow("", PhoebeGlobalUtil.GetStringByID("SID_SetAsWallpaper_OpenPhotoFail"), "", "", "", PhoebeGlobalUtil.GetStringByID("SID_Public_OK"), "");
                    msgWin.Owner = Application.Current.MainWindow;
                    msgWin.SetMsgBoxIcon(MsgBoxWindowType.Information);
                    msgWin.ShowMsgBox(true);
                }
            }
            finally
            {
                if (null != fileStost)
                {
                    fileStost.Close();
                    fileStost = null;
                }
                Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }


        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove throws if the left button is not down, so the check guards the call and
            // lets the borderless window be dragged by any point.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {

            // A false value tells the caller that the dialog was dismissed without applying
            // anything.
            IsOKButtonProperty = false;
            this.HideWindowAnimation();
        }

        //不管怎么样，先保存之前的设置
        private void SetWallpaper_Button_Click(object sender, RoutedEventArgs e)
        {
            ///点击设置壁纸，不管属于什么情况，都需要先进行保存
            SetWallpaperNetAlbumPhotoHelper.UniqueInstance.wallType = this.WallpaperStyleComboBox.SelectedIndex;
            // The colour is read from the button's brush, which is always a SolidColorBrush
            // because the constructor and the colour picker only ever assign one.
            SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_wallColor = ((SolidColorBrush)this.ColorPicker_Button.Background).Color;
            // For album photos that are not downloaded, the wallpaper cannot be applied yet. If
            // the photo is a MAIL album photo and a download delegate is registered, the delegate
            // is started and the dialog closes. The stored style and colour are used once the
            // download finishes. If those conditions do not hold, the dialog just closes.
            if (SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_IsNetAlbumPhoto)
            {
                if (SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_SetWallpaperPhoto != null 
                    && SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_SetWallpaperPhoto.AlbumTypeProperty == AlbumType.MAIL && SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_DelegateSetWallpaperDownloadMF != null)
                {
                    //每次右键只可以恢复一个相册的照片----》因为需要判断当前照片是缓存文件还是下载文件，有可能对两个文件都可执行恢复壁纸操作，但是应只保留最近的一个。
                    SetWallpaperNetAlbumPhotoHelper.UniqueInstance.m_DelegateSetWallpaperDownloadMF();
                    this.HideWindowAnimation();
                    return;   //等待下载完成之后，系统自动下载
                }
            }
            else
            {
                try
                {
                    this.Cursor = Cursors.Wait;
                    // The combo-box index picks the arguments passed to SetAsWallpaper. Index
                    // values outside 0 to 2 apply no image, but the colour step below still runs.
                    switch (this.WallpaperStyleComboBox.SelectedIndex)
                    {
                        case 0:
                            {
                                WallpaperUtilities.SetAsWallpaper(s_sWallpaperPath, 0, 2);
                            }
                            break;
                        case 1:
                            {
                                WallpaperUtilities.SetAsWallpaper(s_sWallpaperPath, 0, 0);
                            }
                            break;
                        case 2:
                            {
                                WallpaperUtilities.SetAsWallpaper(s_sWallpaperPath, 1, 0);
                            }
                            break;
                    }

                    Color bgColor = ((SolidColorBrush)this.ColorPicker_Button.Background).Color;
                    // The background colour is written only when it differs from the current
                    // desktop colour, which avoids changing the system setting when nothing
                    // changed.
                    if (!bgColor.Equals(WallpaperUtilities.GetDesktopColor()))
                    {
                        WallpaperUtilities.SetBackgroundColor(bgColor);
                    }

                    // The result is marked true only after both steps succeed. Any exception
                    // leaves it false, and the dialog still closes.
                    this.IsOKButtonProperty = true;
                }
                catch (Exception)
                {
                    this.IsOKButtonProperty = false;
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
            this.HideWindowAnimation();
        }

        private void WallpaperStyleComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while the XAML is still loading, before the named
            // PreviewCanvas field is connected, so the handler returns early in that case.
            if (null == PreviewCanvas)
            {
                return;
            }

            int index = this.WallpaperStyleComboBox.SelectedIndex;
            // The index is cast directly to WallpaperStyle, so the order of the combo-box items
            // must match the enum values.
            PreviewCanvas.SetWallpaperStyle((WallpaperStyle)index);
            PreviewCanvas.InvalidateVisual();
        }

        private void ColorPicker_Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();

            Color srcColor = (ColorPicker_Button.Background as System.Windows.Media.SolidColorBrush).Color;
            // The WPF colour is converted to a WinForms colour so the dialog opens on the current
            // choice. FullOpen shows the custom-colour panel right away.
            colorDialog.Color = System.Drawing.Color.FromArgb(srcColor.A, srcColor.R, srcColor.G, srcColor.B);

            colorDialog.FullOpen = true;
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Drawing.Color c = colorDialog.Color;
                Color color = System.Windows.Media.Color.FromArgb(c.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                ColorPicker_Button.Background = new System.Windows.Media.SolidColorBrush(color);

                // The new colour goes to both the button, which the set button reads, and the
                // canvas. The canvas is redrawn only when the user confirms the dialog.
                PreviewCanvas.SetPreviewColor(color);
                PreviewCanvas.InvalidateVisual();
            }
            colorDialog.Dispose();
        }

    }

    /// <summary>
    /// Draws the wallpaper preview: it fills the canvas with the preview colour, then draws the
    /// image stretched, centred or tiled, depending on the stored style.
    /// </summary>
    public class PreviewCanvas : System.Windows.Controls.Canvas
    {
        System.Windows.Media.ImageSource m_imageWallpaper = null;
        /// <summary>
        /// This is built on the first render in Center style and reused on every later render.
        /// </summary>
        System.Windows.Media.Imaging.CroppedBitmap m_imageCropped = null;
        WallpaperStyle m_WallpaperStyle;
        System.Windows.Media.Color m_colorPreview = System.Windows.Media.Colors.White;
        public PreviewCanvas()
            : base()
        {
            m_WallpaperStyle = WallpaperStyle.Strech;
        }

        public void SetWallpaper(System.Windows.Media.ImageSource wallpaper)
        {
            m_imageWallpaper = wallpaper;
        }

        public System.Windows.Media.ImageSource GetWallPaper()
        {
            return this.m_imageWallpaper;
        }

        public void SetWallpaperStyle(WallpaperStyle wallpaperStyle)
        {
            m_WallpaperStyle = wallpaperStyle;
        }

        public void SetPreviewColor(System.Windows.Media.Color color)
        {
            m_colorPreview = color;
        }

        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            base.OnRender(dc);

            if (null == m_imageWallpaper)
            {
                return;
            }
            double widtheCanvas = this.Width;
            double heightCanvas = this.Height;

            // The pixel size is read through a BitmapImage cast, so the source passed to
            // SetWallpaper must be a BitmapImage.
            double widthWallpapr = ((this.m_imageWallpaper as System.Windows.Media.Imaging.BitmapImage).PixelWidth);
            double heightWallpaper = ((this.m_imageWallpaper as System.Windows.Media.Imaging.BitmapImage).PixelHeight);

            //draw background
            System.Windows.Rect rect = new System.Windows.Rect(new System.Windows.Size(widtheCanvas, heightCanvas));
            dc.DrawRectangle(new System.Windows.Media.SolidColorBrush(m_colorPreview), new System.Windows.Media.Pen(), rect);

            if (m_WallpaperStyle == WallpaperStyle.Strech)
            {
                rect = new System.Windows.Rect(new System.Windows.Size(widtheCanvas, heightCanvas));
                dc.DrawImage(this.m_imageWallpaper, rect);
            }
            else if (m_WallpaperStyle == WallpaperStyle.Center)
            {
                // The crop keeps the middle part of any side that is larger than the canvas. For
                // example, a 300x200 image on a 144x90 canvas gives X = 150 - 72 = 78 and Y = 100
                // - 45 = 55, with a 144x90 crop.
                if (null == m_imageCropped)
                {
                    System.Windows.Int32Rect cropRect = new System.Windows.Int32Rect(0, 0, (int)widthWallpapr, (int)heightWallpaper);
                    if (widthWallpapr > widtheCanvas)
                    {
                        cropRect.X = (int)(widthWallpapr / 2 - widtheCanvas / 2);
                        cropRect.Width = (int)widtheCanvas;
                    }
                    if (heightWallpaper > heightCanvas)
                    {
                        cropRect.Y = (int)(heightWallpaper / 2 - heightCanvas / 2);
                        cropRect.Height = (int)heightCanvas;
                    }

                    m_imageCropped = new System.Windows.Media.Imaging.CroppedBitmap();
                    m_imageCropped.BeginInit();
                    m_imageCropped.Source = (this.m_imageWallpaper as System.Windows.Media.Imaging.BitmapImage);
                    m_imageCropped.SourceRect = cropRect;
                    m_imageCropped.EndInit();
                }
                rect = new System.Windows.Rect();
                rect.Width = m_imageCropped.PixelWidth;
                rect.Height = m_imageCropped.PixelHeight;
                // The cropped image is centred, so a smaller image leaves the background colour
                // showing around it.
                rect.X = widtheCanvas / 2 - rect.Width / 2;
                rect.Y = heightCanvas / 2 - rect.Height / 2;
                dc.DrawImage(this.m_imageCropped, rect);
            }
            else if (m_WallpaperStyle == WallpaperStyle.Tile)
            {
                rect = new System.Windows.Rect();
                rect.Width = widthWallpapr;
                rect.Height = heightWallpaper;
                rect.X = rect.Y = 0;

                // The tile counts are rounded up so the last partial row and column still cover
                // the edge. For example, a canvas 144 wide with tiles 60 wide needs ceil(2.4) = 3
                // tiles.
                int countWidth = (int)(Math.Ceiling(widtheCanvas / rect.Width));
                int countHeight = (int)(Math.Ceiling(heightCanvas / rect.Height));
                for (int i = 0; i < countHeight; i++)
                {
                    for (int j = 0; j < countWidth; j++)
                    {
                        dc.DrawImage(this.m_imageWallpaper, rect);
                        rect.X += rect.Width;
                    }
                    rect.Y += rect.Height;
                    // X returns to 0 at the start of each row, while Y moves down by one tile
                    // height.
                    rect.X = 0;
                }
            }
        }
    }

    /// <summary>
    /// Holds the style, colour and path needed to apply a wallpaper later, once an album photo that
    /// isn't downloaded yet has been fetched. Its fields are written by SetWallpaperWindow.
    /// </summary>
    public class SetWallpaperNetAlbumPhotoHelper
    {
        private SetWallpaperNetAlbumPhotoHelper()
        {
        }
        //相册非下载照片
        public Photo m_SetWallpaperPhoto;
        //wallType以及m_wallColor记录恢复壁纸所需的颜色和style类型，用于下载完成之后恢复壁纸
        public int wallType;
        public Color m_wallColor;

        public string s_sWallpaperPath = string.Empty;

        class SetWallpaperNetAlbumPhotoHelperCreate
        {
            /// <summary>
            /// The single shared instance lives in a nested class's static readonly field. Together
            /// with the private constructor, this means UniqueInstance is the only way to reach it.
            /// </summary>
            internal static readonly SetWallpaperNetAlbumPhotoHelper uniqueInstance = new SetWallpaperNetAlbumPhotoHelper();
        }

        public static SetWallpaperNetAlbumPhotoHelper UniqueInstance
        {
            get { return SetWallpaperNetAlbumPhotoHelperCreate.uniqueInstance; }
        }

        /// <summary>
        /// Applies the stored wallpaper with the same index-to-argument mapping as the window's set
        /// button. The background colour is written only when it differs from the desktop's current
        /// colour.
        /// </summary>
        public void SetWallpaper()
        {
            switch (this.wallType)
            {
                case 0:
                    {
                        WallpaperUtilities.SetAsWallpaper(s_sWallpaperPath, 0, 2);
                        break;
                    }
                case 1:
                    {
                        WallpaperUtilities.SetAsWallpaper(s_sWallpaperPath, 0, 0);
                        break;
                    }
                case 2://平铺
                    {
                        WallpaperUtilities.SetAsWallpaper(s_sWallpaperPath, 1, 0);
                        break;
                    }
            }

            if (!m_wallColor.Equals(WallpaperUtilities.GetDesktopColor()))
            {
                WallpaperUtilities.SetBackgroundColor(m_wallColor);
            }
        }

        //是否是相册的非下载文件
        public bool m_IsNetAlbumPhoto = false;
        /// <summary>
        /// When this delegate is non-null, the set button invokes it instead of applying the
        /// wallpaper itself.
        /// </summary>
        public PhoebeGlobal.GlobalDelegateWithNoArgs m_DelegateSetWallpaperDownloadMF = null;
    }
}
