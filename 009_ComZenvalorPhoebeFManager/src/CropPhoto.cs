using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Paper and pixel dimensions of a print size. The figures are those of the default
    /// PrintParam.xml (200 dpi).
    /// </summary>
    internal static class PrintSizeTable
    {
        // long side cm, short side cm, long side px, short side px
        private static readonly double[,] s_Sizes = new double[,]
        {
            { 15.2, 10.2, 1200, 800 },
            { 15.2, 11.4, 1200, 900 },
            { 17.8, 12.7, 1400, 1000 },
            { 20.3, 15.2, 1600, 1200 },
            { 25.4, 20.3, 2000, 1600 },
            { 20.0, 20.0, 1600, 1600 }
        };

        public static void Get(PhotoSize size, out double cmLong, out double cmShort, out double pxLong, out double pxShort)
        {
            int index = (int)size;
            if (index < 0 || index >= s_Sizes.GetLength(0))
            {
                index = 0;
            }
            cmLong = s_Sizes[index, 0];
            cmShort = s_Sizes[index, 1];
            pxLong = s_Sizes[index, 2];
            pxShort = s_Sizes[index, 3];
        }
    }

    /// <summary>
    /// The crop ruler of a print size: Width/Height on screen (paper cm times iScale, times
    /// iPercent/100) and PixelWidth/PixelHeight needed in print; bLandscape puts the long side
    /// across.
    /// </summary>
    public class PhotoRuly
    {
        public double Width;
        public double Height;
        public double PixelWidth;
        public double PixelHeight;

        public PhotoRuly(PhotoSize size, int iScale, int iPercent, bool bLandscape)
        {
            double cmLong, cmShort, pxLong, pxShort;
            PrintSizeTable.Get(size, out cmLong, out cmShort, out pxLong, out pxShort);
            double factor = iScale * iPercent / 100.0;
            Width = (bLandscape ? cmLong : cmShort) * factor;
            Height = (bLandscape ? cmShort : cmLong) * factor;
            PixelWidth = bLandscape ? pxLong : pxShort;
            PixelHeight = bLandscape ? pxShort : pxLong;
        }
    }

    /// <summary>
    /// Long-over-short side ratios a photo may have to print at a size without losing more than
    /// 5% to cropping.
    /// </summary>
    public class PhotoRulyRatio
    {
        public double MinRatio;
        public double MaxRatio;

        public PhotoRulyRatio(PhotoSize size)
        {
            double cmLong, cmShort, pxLong, pxShort;
            PrintSizeTable.Get(size, out cmLong, out cmShort, out pxLong, out pxShort);
            double ratio = pxLong / pxShort;
            MinRatio = ratio * 0.95;
            MaxRatio = ratio * 1.05;
        }
    }

    /// <summary>
    /// The crop and rotation of a print photo, as the crop editor left it.
    /// </summary>
    public class PhotoState
    {
        public PhotoRuly StatePhotoRuly;
        public CropType CroppedState = CropType.AUTOCROPPED;
        /// <summary>
        /// Screen size of the image over its pixel size.
        /// </summary>
        public double RatiobyImageandRectangle = 1.0;
        public Rect RelativewithCanvasRect;
        public double RotateAngle = 0;
        public double ImageralativetoRecX = 0;
        public double ImageralativetoRecY = 0;
        public double RecralativetoImageX = 0;
        public double RecralativetoImageY = 0;
    }

    /// <summary>
    /// A photo prepared for printing at one size: where it comes from, how it is cropped and
    /// whether it has pixels enough for that size. New ones are cropped centred to fill the size.
    /// </summary>
    public class CropPhoto : INotifyPropertyChanged
    {
        public string OriPhotoPath = string.Empty;
        public long oriPhotoNetId = 0;
        public AlbumType OriAlbumType = AlbumType.NONE;
        public PhotoSize m_rulySizeType = PhotoSize.Type_SixInch;
        public Size OriSize = new Size(0, 0);
        public PhotoState CropPhotoState = new PhotoState();
        private bool m_bIsNeedPixelEnoughTip = false;
        // Bound by the print list item, which shows the pixel tip while it is true.
        public bool IsNeedPixelEnoughTip
        {
            get
            {
                return m_bIsNeedPixelEnoughTip;
            }
            set
            {
                m_bIsNeedPixelEnoughTip = value;
            }
        }
        public string PixelEnoughTipText = string.Empty;

        private int m_iCount = 1;
        // BitmapSource, held as object.
        private object m_CropPhotoImage = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public CropPhoto()
        {
        }

        public CropPhoto(Photo photo, PhotoSize size, string tipText)
        {
            OriPhotoPath = photo.FilePath;
            oriPhotoNetId = photo.PhotoIDProperty;
            OriAlbumType = photo.AlbumTypeProperty;
            OriSize = new Size(photo.m_iOriWidth, photo.m_iOriHeight);
            if (OriSize.Width <= 0 || OriSize.Height <= 0)
            {
                OriSize = ReadPixelSize(OriPhotoPath);
            }
            PixelEnoughTipText = tipText;
            m_rulySizeType = size;
            AutoCrop();
        }

        /// <summary>
        /// The same photo at another size, cropped afresh.
        /// </summary>
        public CropPhoto(CropPhoto source, PhotoSize size)
        {
            OriPhotoPath = source.OriPhotoPath;
            oriPhotoNetId = source.oriPhotoNetId;
            OriAlbumType = source.OriAlbumType;
            OriSize = source.OriSize;
            PixelEnoughTipText = source.PixelEnoughTipText;
            m_iCount = source.m_iCount;
            m_CropPhotoImage = source.m_CropPhotoImage;
            m_rulySizeType = size;
            AutoCrop();
        }

        /// <summary>
        /// Copies to print.
        /// </summary>
        public int Count
        {
            get { return m_iCount; }
            set
            {
                m_iCount = value;
                OnPropertyChanged("Count");
            }
        }

        /// <summary>
        /// The photo's image, loaded on first use.
        /// </summary>
        public BitmapSource CropPhotoImage
        {
            get
            {
                if (m_CropPhotoImage == null && File.Exists(OriPhotoPath))
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(OriPhotoPath);
                    image.EndInit();
                    image.Freeze();
                    m_CropPhotoImage = image;
                }
                return m_CropPhotoImage as BitmapSource;
            }
        }

        /// <summary>
        /// Takes the crop the user made in the editor.
        /// </summary>
        public void CropbyUser(PhotoState state)
        {
            CropPhotoState = state;
            CheckPixelEnough();
            OnPropertyChanged("CropPhotoState");
        }

        public bool Equals(string photoPath)
        {
            return string.Equals(OriPhotoPath, photoPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds the photo to the print list of its size.
        /// </summary>
        public static void AddPhotoToTabItemsource(CropPhoto photo)
        {
            PrintPhotoDataSource source = PrintPhotoDataSource.GetDataSource(photo.m_rulySizeType);
            if (source != null)
            {
                source.CropPhotosData.Add(photo);
            }
        }

        private void AutoCrop()
        {
            bool bLandscape = OriSize.Width >= OriSize.Height;
            PhotoRuly ruly = new PhotoRuly(m_rulySizeType, 30, 80, bLandscape);
            PhotoState state = new PhotoState();
            state.StatePhotoRuly = ruly;
            state.CroppedState = CropType.AUTOCROPPED;
            state.RelativewithCanvasRect = new Rect(0, 0, ruly.Width, ruly.Height);
            if (OriSize.Width > 0 && OriSize.Height > 0)
            {
                // The image is scaled to cover the ruler and centred on it.
                double ratio = Math.Max(ruly.Width / OriSize.Width, ruly.Height / OriSize.Height);
                state.RatiobyImageandRectangle = ratio;
                state.ImageralativetoRecX = (ruly.Width - OriSize.Width * ratio) / 2;
                state.ImageralativetoRecY = (ruly.Height - OriSize.Height * ratio) / 2;
                state.RecralativetoImageX = -state.ImageralativetoRecX / ratio;
                state.RecralativetoImageY = -state.ImageralativetoRecY / ratio;
            }
            CropPhotoState = state;
            CheckPixelEnough();
        }

        /// <summary>
        /// The cropped part must have at least the size's print pixels.
        /// </summary>
        private void CheckPixelEnough()
        {
            PhotoState state = CropPhotoState;
            if (state == null || state.StatePhotoRuly == null || state.RatiobyImageandRectangle <= 0 || OriSize.Width <= 0)
            {
                IsNeedPixelEnoughTip = false;
                return;
            }
            double cropWidth = state.StatePhotoRuly.Width / state.RatiobyImageandRectangle;
            double cropHeight = state.StatePhotoRuly.Height / state.RatiobyImageandRectangle;
            IsNeedPixelEnoughTip = cropWidth < state.StatePhotoRuly.PixelWidth || cropHeight < state.StatePhotoRuly.PixelHeight;
            OnPropertyChanged("IsNeedPixelEnoughTip");
        }

        private static Size ReadPixelSize(string path)
        {
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    BitmapFrame frame = BitmapFrame.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                    return new Size(frame.PixelWidth, frame.PixelHeight);
                }
            }
            catch (Exception)
            {
                return new Size(0, 0);
            }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// The print list of one size (DataContext of a print list view).
    /// </summary>
    public class PrintPhotoDataSource
    {
        private static readonly List<PrintPhotoDataSource> s_DataSources = new List<PrintPhotoDataSource>();

        private ObservableCollection<CropPhoto> m_CropPhotosData = new ObservableCollection<CropPhoto>();
        private PhotoSize m_PrintSize = PhotoSize.Type_SixInch;

        public PrintPhotoDataSource()
        {
            lock (s_DataSources)
            {
                s_DataSources.Add(this);
            }
        }

        /// <summary>
        /// The size this list prints at, set by the view that owns it.
        /// </summary>
        public PhotoSize PrintSize
        {
            get { return m_PrintSize; }
            set { m_PrintSize = value; }
        }

        public ObservableCollection<CropPhoto> CropPhotosData
        {
            get { return m_CropPhotosData; }
        }

        /// <summary>
        /// The list of that size made last.
        /// </summary>
        public static PrintPhotoDataSource GetDataSource(PhotoSize size)
        {
            lock (s_DataSources)
            {
                for (int i = s_DataSources.Count - 1; i >= 0; i--)
                {
                    if (s_DataSources[i].PrintSize == size)
                    {
                        return s_DataSources[i];
                    }
                }
            }
            return null;
        }
    }
}
