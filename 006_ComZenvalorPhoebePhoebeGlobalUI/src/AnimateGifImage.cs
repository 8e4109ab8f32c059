/*
 * Displays an image in a WPF Image control by decoding it with System.Drawing and copying its
 * frames into Source. LoadImage opens a stream for a file, pack-resource or site-of-origin URI,
 * keeps both the stream and the decoded Bitmap in fields, and draws the first frame.
 * BeginAnimation then registers with ImageAnimator. Its callbacks reach OnFrameChanged, which
 * queues UpdateSource on the UI dispatcher for each frame. StopAnimation releases the bitmap and
 * stream, and LoadImage calls it first so an old image never leaks into a new one. Toggling
 * IsPlayAnimation drives the same load, start and stop sequence.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;

using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class AnimateGifImage : System.Windows.Controls.Image
    {
        #region 静态变量

        /// <summary>
        /// Setting this loads nothing by itself; the value is only read when IsPlayAnimation
        /// switches to true.
        /// </summary>
        public static readonly DependencyProperty ImageUriProperty = DependencyProperty.Register(
            "ImageUri", typeof(Uri), typeof(AnimateGifImage), new PropertyMetadata(null));

        /// <summary>
        /// Registered under the name IsImageAdjust; when true, UpdateSource rotates single-frame
        /// .jpg or .jpeg images by their EXIF angle.
        /// </summary>
        public static readonly DependencyProperty ImageAdjustProperty = DependencyProperty.Register(
            "IsImageAdjust", typeof(bool), typeof(AnimateGifImage), new PropertyMetadata(false, null));

        /// <summary>
        /// Changes go through IsPlayAnimation_ValueChanged; the default false never triggers it, so
        /// playback starts only on an explicit switch to true.
        /// </summary>
        public static readonly DependencyProperty IsPlayAnimationProperty = DependencyProperty.Register(
            "IsPlayAnimation", typeof(bool), typeof(AnimateGifImage), new PropertyMetadata(false, IsPlayAnimation_ValueChanged));

        #endregion

        #region 属性变量

        public Uri ImageUri
        {
            set { SetValue(ImageUriProperty, value); }
            get { return (Uri)GetValue(ImageUriProperty); }
        }

        public bool IsImageAdjust
        {
            set { SetValue(ImageAdjustProperty, value); }
            get { return (bool)GetValue(ImageAdjustProperty); }
        }

        /// <summary>
        /// On true it reloads from the current ImageUri and starts animating, so ImageUri must be
        /// set first; true with no ImageUri does nothing. On false it stops and releases the loaded
        /// image.
        /// </summary>
        public static void IsPlayAnimation_ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AnimateGifImage _gif = sender as AnimateGifImage;

            if ((bool)e.NewValue == true && _gif.ImageUri != null)
            {
                _gif.LoadImage(_gif.ImageUri);
                _gif.BeginAnimation();
            }
            else if ((bool)e.NewValue == false)
            {
                _gif.StopAnimation();
            }
        }

        public bool IsPlayAnimation
        {
            set { SetValue(IsPlayAnimationProperty, value); }
            get { return (bool)GetValue(IsPlayAnimationProperty); }
        }

        /// <summary>
        /// Decoded GDI+ image; null when nothing is loaded and after StopAnimation.
        /// </summary>
        private Bitmap m_GifImage;
        /// <summary>
        /// Kept open for the Bitmap's whole life, because GDI+ reads frames from the stream it was
        /// created from; closed only in StopAnimation.
        /// </summary>
        private System.IO.Stream m_GifStream;
        /// <summary>
        /// Index of the next frame UpdateSource will draw, wrapping modulo m_nFrameCount.
        /// </summary>
        private int m_CurrentFrame;
        /// <summary>
        /// Frames counted along the first dimension; 1 means a still image, which is drawn once and
        /// never registered with ImageAnimator.
        /// </summary>
        private int m_nFrameCount;
        private FrameDimension m_oDimension;
        /// <summary>
        /// Rotation read from EXIF by UpdateSource; reset to 0 by StopAnimation.
        /// </summary>
        private int m_nAngle;
        #endregion

        #region 方法变量

        /// <summary>
        /// Releases any previous image first, then picks the source by URI. A file path is read
        /// whole into memory, an application pack URI uses the resource stream, and a
        /// site-of-origin URI is resolved against the application path. Any other URI returns false
        /// without touching ImageUri. Any exception is logged and returns false.
        /// </summary>
        public bool LoadImage(Uri imageUri)
        {
            StopAnimation();

            byte[] bytes = null;

            //开始加载文件
            try
            {
                if(imageUri.IsFile)
                {
                    bytes = System.IO.File.ReadAllBytes(imageUri.OriginalString);
                    m_GifStream = new System.IO.MemoryStream(bytes);
                }
                else if(imageUri.Authority == "application:,,,")
                {
                    System.Windows.Resources.StreamResourceInfo _streamResourceInfo = System.Windows.Application.GetResourceStream(imageUri);
                    m_GifStream = _streamResourceInfo.Stream;
                }
                else if(imageUri.Authority == "siteoforigin:,,,")
                {
                    // Example: AbsolutePath "/img/a%20b.gif" is unescaped to "/img/a b.gif" and
                    // appended to GetAppPath().
                    bytes = System.IO.File.ReadAllBytes(PhoebeGlobalUtil.GetAppPath() + Uri.UnescapeDataString(imageUri.AbsolutePath));
                    m_GifStream = new System.IO.MemoryStream(bytes);
                }
                else
                {
                    return false;
                }

                // Stored before decoding, so ImageUri names the new source even if the decoding
                // below fails.
                this.ImageUri = imageUri;

                if(m_GifStream != null)
                {
                     m_GifImage = (Bitmap)Bitmap.FromStream(m_GifStream);
                     m_oDimension = new FrameDimension(m_GifImage.FrameDimensionsList[0]);
                     m_nFrameCount = m_GifImage.GetFrameCount(m_oDimension);
                     m_CurrentFrame = 0;

                     // Draws frame 0 synchronously on the UI thread so the control shows the image
                     // as soon as loading returns; with no running Application nothing is drawn.
                     if (Application.Current != null)
                     {
                         Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                             new ThreadStart(delegate
                            {
                                UpdateSource();
                            }));
                     }
                }
            }
            catch(Exception e)
            {
                // Zeroing the counts makes CanAnimation report false after a failed load.
                this.StopAnimation();
                m_nFrameCount = 0;
                m_CurrentFrame = 0;
                //active msg
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When Begin Gif Animation]: " + e.Message, false);

                return false;
            }
            finally
            {
                if(bytes != null)
                {
                    bytes = null;
                }
            }

            return true;
        }  

        /// <summary>
        /// Loads, then starts; returns false as soon as loading fails.
        /// </summary>
        public bool BeginAnimation(Uri imageUri)
        {
            if (LoadImage(imageUri) == false)
                return false;
            else
                return this.BeginAnimation();
        }
        
        /// <summary>
        /// Needs a prior successful LoadImage. A single frame was already drawn there, so it
        /// returns true at once. With several frames it subscribes OnFrameChanged to ImageAnimator.
        /// With any other count it draws once on the UI thread and returns that result.
        /// </summary>
        public bool BeginAnimation()
        {
            if(m_GifImage == null)
            {
                return false;
            }

            if (m_nFrameCount == 1)
            {
                return true;
            }

            bool bRet = true; 

            try
            {
                if (m_nFrameCount > 1)
                {
                    ImageAnimator.Animate(m_GifImage, OnFrameChanged);
                }
                else
                {
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new ThreadStart(delegate
                            {
                                bRet = UpdateSource();
                            }));
                    }
                }
            }
            catch(Exception e)
            {
                //active msg
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When Begin Gif Animation]: " + e.Message, false);
                return false;
            }

            return bRet;
        }  

        /// <summary>
        /// Unsubscribes from ImageAnimator only for multi-frame images, matching where
        /// BeginAnimation subscribed, then disposes the bitmap. The finally block closes the stream
        /// even if that step threw. m_nFrameCount is left as is, so CanAnimation still reflects the
        /// last loaded image.
        /// </summary>
        public void StopAnimation()
        {
            try
            {
                if (m_GifImage != null)
                {
                    if (m_nFrameCount > 1)
                    {
                        ImageAnimator.StopAnimate(m_GifImage, OnFrameChanged);
                    }

                    m_GifImage.Dispose();
                    m_GifImage = null;
                }
            }
            catch(Exception e)
            {
                //active msg
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When Stop Gif Animation]: " + e.Message, false);
            }
            finally
            {
                if (m_GifStream != null)
                {
                    m_GifStream.Close();
                    m_GifStream = null;
                }

                if (m_oDimension != null)
                {
                    m_oDimension = null;
                }
                m_nAngle = 0;
            }

        }  

        /// <summary>
        /// True only when the loaded image had more than one frame.
        /// </summary>
        public bool CanAnimation()
        {
            if(m_nFrameCount <= 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ImageAnimator raises this from its own thread, so the frame update is queued
        /// asynchronously on the UI dispatcher. Errors there are swallowed so that one bad frame
        /// does not end later callbacks.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(
               delegate
               {
                   try
                   {
                       UpdateSource();
                       ImageAnimator.UpdateFrames(m_GifImage);
                   }
                   catch
                   {
                   }
               }));
            }
        }
        
        /// <summary>
        /// Selects m_CurrentFrame, converts the bitmap through PhoebeGlobalUtil and assigns the
        /// result to Source, then advances the counter. With 4 frames it runs 0, 1, 2, 3, and 3+1
        /// wraps back to 0. A null conversion stops the animation and returns false.
        /// </summary>
        private bool UpdateSource()
        {
            try
            {
                if (m_GifImage != null)
                {
                    if (m_nFrameCount > 1)
                    {
                        m_GifImage.SelectActiveFrame(m_oDimension, m_CurrentFrame);
                    }

                    System.Windows.Media.Imaging.BitmapSource newBitmap = PhoebeGlobalUtil.ConvertBitmapToBitmapSource(m_GifImage);

                    if (newBitmap == null)
                    {
                        StopAnimation();
                        return false;
                    }

                    // EXIF rotation applies only to still images whose URI path ends in .jpg or
                    // .jpeg, in any letter case.
                    if(m_nFrameCount == 1 && IsImageAdjust)
                    {
                        //Only Jpg
                        if(ImageUri.AbsolutePath.ToLower().EndsWith(".jpg") ||
                            ImageUri.AbsolutePath.ToLower().EndsWith(".jpeg"))
                        {
                            m_nAngle = PhoebeGlobalThumbNailManager.GetThumbnailAngleFromExif(m_GifImage);
                            if(m_nAngle > 0)
                            {
                                BitmapSource newBitmapAdjust = PhoebeGlobalThumbNailManager.GetThumbnailWithAngle(newBitmap, m_nAngle);
                                newBitmap = null;
                                newBitmap = newBitmapAdjust;
                            }
                        }
                    }

                    this.Source = newBitmap;
                    // Freezing makes the frame read-only, which lets WPF use it from threads other
                    // than the one that made it.
                    Source.Freeze();

                    m_CurrentFrame++;
                    m_CurrentFrame %= m_nFrameCount;
                }
            }
            catch(Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR][When Update Gif Image]: " + e.Message, false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Size of the frame currently shown, or Size.Empty before any frame has been assigned.
        /// </summary>
        public System.Windows.Size GetImageSize()
        {
            if(Source == null)
            {
                return System.Windows.Size.Empty;
            }

            return new System.Windows.Size(Source.Width, Source.Height);
        }
        #endregion
    }
}
