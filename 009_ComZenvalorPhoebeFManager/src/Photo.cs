/*
 * Keeps one image file's name, extension, size and date, and builds its thumbnail in the
 * background. Reading PhotoImage while no thumbnail exists puts the photo on a static queue that
 * all photos share. One low-priority background thread, started on the first enqueue, takes photos
 * off that queue, loads a frozen bitmap from the thumbnail cache or from the file, stores it and
 * raises PhotoImage so bindings read it again. When the queue is empty the thread calls
 * m_SilentCallback and then sleeps on an event until the next enqueue. CleanUp stops a photo from
 * being queued again, and ResetImage lets it queue again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// One image: a local file or the cached copy of a net photo. The thumbnail is made lazily
    /// by the silent loader thread and kept in an object field, so the class loads without WPF.
    /// </summary>
    public class Photo : INotifyPropertyChanged
    {
        /// <summary>
        /// Called by the silent loader whenever its queue runs dry.
        /// </summary>
        public static PhotoIdleCallBack m_SilentCallback = null;

        /// <summary>
        /// Shared by every Photo. Its own lock guards both the queue and the creation of
        /// s_SilentThread, so enqueuing and starting the thread happen as one step.
        /// </summary>
        private static readonly Queue<Photo> s_SilentQueue = new Queue<Photo>();
        /// <summary>
        /// An auto-reset event. Each Set wakes the loader once. A Set that arrives while the loader
        /// is busy stays signalled, so the next WaitOne returns at once and the loop only checks
        /// the queue one extra time.
        /// </summary>
        private static readonly AutoResetEvent s_SilentEvent = new AutoResetEvent(false);
        /// <summary>
        /// Stays null until the first enqueue. After that it holds the single loader thread, which
        /// never leaves its loop.
        /// </summary>
        private static Thread s_SilentThread = null;

        private string m_sFilePath = string.Empty;
        private string m_sFileName = string.Empty;
        private string m_sFileExt = string.Empty;
        /// <summary>
        /// Set by ReadFileInfo only when the file exists, so a missing file leaves the previous
        /// size and date in place.
        /// </summary>
        private ulong m_uFileSize = 0;
        private DateTime m_FileDate = DateTime.MinValue;
        /// <summary>
        /// A positive value marks a photo of the net-album catalogue. Local photos keep 0.
        /// </summary>
        private long m_lPhotoID = 0;
        private AlbumType m_AlbumType = AlbumType.NONE;
        // ImageSource, held as object.
        private object m_PhotoImage = null;
        /// <summary>
        /// When true, a missing thumbnail gets queued on the next read. CleanUp sets it false so
        /// items scrolled away are not decoded again; SetNeedCreate(true) or ResetImage turns it
        /// back on.
        /// </summary>
        private bool m_bNeedCreate = true;
        /// <summary>
        /// Guards m_PhotoImage and m_bNeedCreate between the UI thread and the loader thread. The
        /// PhotoImage getter reads both fields without taking it.
        /// </summary>
        private readonly object m_ImageLock = new object();

        /// <summary>
        /// The full pixel size of the image. It is filled only when the cached thumbnail data
        /// reports a positive size, and otherwise stays 0. AddPhotototPhotoProject copies it into
        /// print products.
        /// </summary>
        public int m_iOriWidth = 0;
        public int m_iOriHeight = 0;

        public event PropertyChangedEventHandler PropertyChanged;

        public Photo(string path, AlbumType albumType)
        {
            // The album type is set before FilePath because the setter raises change events, and
            // the object should already be complete when it does.
            m_AlbumType = albumType;
            FilePath = path;
        }

        public Photo(string path, AlbumType albumType, long photoID)
            : this(path, albumType)
        {
            // Assigned after the chained constructor has read the file info, without raising
            // PhotoIDProperty.
            m_lPhotoID = photoID;
        }

        public string FilePath
        {
            get { return m_sFilePath; }
            set
            {
                // A null path becomes empty, and ReadFileInfo then leaves the name and extension
                // empty.
                m_sFilePath = value == null ? string.Empty : value;
                ReadFileInfo();
                OnPropertyChanged("FilePath");
                // FileName has no setter of its own, so its change is announced here, where it is
                // derived from the path.
                OnPropertyChanged("FileName");
            }
        }

        public string FileName
        {
            get { return m_sFileName; }
        }

        /// <summary>
        /// Lower-case extension with its dot, e.g. ".jpg".
        /// </summary>
        public string FileExt
        {
            get { return m_sFileExt; }
        }

        public ulong FileSize
        {
            get { return m_uFileSize; }
        }

        public DateTime FileDate
        {
            get { return m_FileDate; }
        }

        public long PhotoIDProperty
        {
            get { return m_lPhotoID; }
            set
            {
                m_lPhotoID = value;
                OnPropertyChanged("PhotoIDProperty");
            }
        }

        public AlbumType AlbumTypeProperty
        {
            get { return m_AlbumType; }
            set { m_AlbumType = value; }
        }

        /// <summary>
        /// The thumbnail. While it is missing, reading it queues the photo on the silent loader.
        /// </summary>
        public ImageSource PhotoImage
        {
            get
            {
                object image = m_PhotoImage;
                // The field is read once into a local, so the null check and the returned value
                // agree even if the loader sets the field in between. While the thumbnail loads
                // this returns null; CreateImage raises PhotoImage later so the binding reads it
                // again.
                if (image == null && m_bNeedCreate)
                {
                    // A photo that is already queued is not added twice, so repeated reads during
                    // layout queue it once.
                    AddPhotoToLoadSilent(this);
                }
                return image as ImageSource;
            }
        }

        /// <summary>
        /// Releases the thumbnail of an item scrolled out of view.
        /// </summary>
        public void CleanUp()
        {
            // The item is not queued again until SetNeedCreate(true) or ResetImage.
            lock (m_ImageLock)
            {
                m_PhotoImage = null;
                m_bNeedCreate = false;
            }
        }

        public void SetNeedCreate(bool bNeedCreate)
        {
            lock (m_ImageLock)
            {
                m_bNeedCreate = bNeedCreate;
            }
        }

        /// <summary>
        /// Drops the thumbnail after the file was rewritten, so the next read makes it again.
        /// </summary>
        public void ResetImage()
        {
            lock (m_ImageLock)
            {
                m_PhotoImage = null;
                m_bNeedCreate = true;
            }
            // The file was rewritten, so its size and date are read again.
            ReadFileInfo();
            // Raising the event makes bindings read PhotoImage. That read finds null with
            // m_bNeedCreate true and queues a new thumbnail.
            OnPropertyChanged("PhotoImage");
        }

        /// <summary>
        /// Queues the photo's thumbnail on the background loader.
        /// </summary>
        public static void AddPhotoToLoadSilent(Photo photo)
        {
            if (photo == null)
            {
                return;
            }
            lock (s_SilentQueue)
            {
                // Queue.Contains walks the whole queue, so each call costs time in proportion to
                // the number of waiting photos.
                if (!s_SilentQueue.Contains(photo))
                {
                    s_SilentQueue.Enqueue(photo);
                }
                if (s_SilentThread == null)
                {
                    // Created under the queue lock so that two callers cannot both start a loader.
                    // The thread is a background thread, so it does not keep the process alive.
                    s_SilentThread = new Thread(new ThreadStart(SilentLoadThread));
                    s_SilentThread.IsBackground = true;
                    s_SilentThread.Priority = ThreadPriority.BelowNormal;
                    s_SilentThread.Start();
                }
            }
            // Signalled outside the lock. If the loader is waiting, it wakes; if it is busy, the
            // event stays set.
            s_SilentEvent.Set();
        }

        private static void SilentLoadThread()
        {
            while (true)
            {
                Photo photo = null;
                lock (s_SilentQueue)
                {
                    if (s_SilentQueue.Count > 0)
                    {
                        // One photo is taken per pass, and it is decoded outside the lock so other
                        // threads can keep enqueuing meanwhile.
                        photo = s_SilentQueue.Dequeue();
                    }
                }
                if (photo != null)
                {
                    photo.CreateImage();
                    continue;
                }
                // The callback is read once into a local. It runs on this loader thread, only when
                // the queue was found empty.
                PhotoIdleCallBack callback = m_SilentCallback;
                if (callback != null)
                {
                    try
                    {
                        callback();
                    }
                    catch (Exception ex)
                    {
                        // A throwing callback is only logged, so the loader thread survives it.
                        PhoebeGlobalTrace.WriteMsgLog("[Photo][SilentCallback]: " + ex.Message, true);
                    }
                }
                bool bQueued;
                lock (s_SilentQueue)
                {
                    // The queue is checked again because the callback or another thread may have
                    // enqueued without the loader seeing the Set. In that case the next pass takes
                    // the photo without waiting.
                    bQueued = s_SilentQueue.Count > 0;
                }
                if (!bQueued)
                {
                    s_SilentEvent.WaitOne();
                }
            }
        }

        private void CreateImage()
        {
            lock (m_ImageLock)
            {
                // The photo is skipped when a thumbnail already exists or when it was cleaned up
                // after being queued.
                if (m_PhotoImage != null || !m_bNeedCreate)
                {
                    return;
                }
            }
            // Decoding happens outside the lock, so CleanUp and the getter are not blocked while
            // the file is read.
            BitmapSource image = LoadThumbnail();
            lock (m_ImageLock)
            {
                m_PhotoImage = image;
            }
            // Raised on the loader thread. The bitmap is frozen, which lets the UI thread use it.
            OnPropertyChanged("PhotoImage");
        }

        private BitmapSource LoadThumbnail()
        {
            if (!File.Exists(m_sFilePath))
            {
                return null;
            }
            try
            {
                BitmapSource bmp = null;
                System.Windows.Size oriSize = new System.Windows.Size(0, 0);
                // The cached thumbnail data file is asked for first. When it yields a bitmap, it
                // also reports the image's original size.
                string thumbPath = PhoebeGlobalThumbNailManager.SaveThumbnailData(m_sFilePath, FileManager.s_DecoderHeight, false, false, false);
                if (!string.IsNullOrEmpty(thumbPath) && File.Exists(thumbPath))
                {
                    bmp = PhoebeGlobalImage.GetThumbnailFromDataFile(thumbPath, out oriSize);
                }
                if (bmp == null)
                {
                    // Fallback when no cached bitmap was found: the file itself is decoded
                    // straight to the decoder size, and oriSize stays 0×0, so the original size is
                    // not updated.
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the file is not held open
                    // afterwards.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.DecodePixelWidth = FileManager.s_DecoderHeight;
                    bi.UriSource = new Uri(m_sFilePath);
                    bi.EndInit();
                    bmp = bi;
                }
                if (oriSize.Width > 0 && oriSize.Height > 0)
                {
                    m_iOriWidth = (int)oriSize.Width;
                    m_iOriHeight = (int)oriSize.Height;
                }
                if (bmp.CanFreeze)
                {
                    // Freezing makes the bitmap readable from threads other than the loader thread
                    // that created it.
                    bmp.Freeze();
                }
                return bmp;
            }
            catch (Exception ex)
            {
                PhoebeGlobalImage.LastException = ex;
                PhoebeGlobalTrace.WriteMsgLog("[Photo][LoadThumbnail]: " + ex.Message, true);
                // On failure m_PhotoImage stays null and m_bNeedCreate stays true, so the next
                // read of PhotoImage queues the photo again.
                return null;
            }
        }

        private void ReadFileInfo()
        {
            m_sFileName = string.Empty;
            m_sFileExt = string.Empty;
            // An empty path leaves the name and extension empty and keeps the old size and date.
            if (string.IsNullOrEmpty(m_sFilePath))
            {
                return;
            }
            try
            {
                m_sFileName = Path.GetFileName(m_sFilePath);
                // GetExtension keeps the dot and returns an empty string for a file without an
                // extension. For example, "C:\a\B.JPG" gives ".jpg".
                m_sFileExt = Path.GetExtension(m_sFilePath).ToLower();
                FileInfo info = new FileInfo(m_sFilePath);
                if (info.Exists)
                {
                    m_uFileSize = (ulong)info.Length;
                    m_FileDate = info.LastWriteTime;
                }
            }
            catch (Exception)
            {
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied first, so an unsubscribe between the check and the call cannot
            // make it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
