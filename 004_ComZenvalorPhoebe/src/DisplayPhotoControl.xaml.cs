/*
 * Shows the photos of a shared collection one at a time in the main window's right pane. Photos
 * are fitted to the pane on load, and the control also handles zoom, rotation, slide show,
 * deletion and fetching of a larger network copy. OnLoad publishes the collection and
 * DisplaySelectedPhoto fills it; later moves set CurrentIndex and go through DisplayPhoto, which
 * remeasures the pane, loads through SetImage and may start a download. Zoom lives in
 * m_dCurrentScale, a percent of the original width, and is turned into a transform factor against
 * the fitted width. Timers hide overlays, pace zoom keys and chain the slide show.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Windows.Threading;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication;
using System.Threading;

namespace Com.Zenvalor.Phoebe
{
    /// <summary>
    /// DisplayBigPhotoControl.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayPhotoControl : UserControl
    {
        #region const and member attribute
        /// <summary>
        /// Margins subtracted from the canvas to get the fitting rectangle: a 1000x672 canvas gives
        /// a 960x632 rectangle that photos are scaled into.
        /// </summary>
        private  const double m_dBlankWidth = 40.0;
        private  const double m_dBlankHeight = 40.0;
        /// <summary>
        /// Zoom limits in percent of the original pixel size; the zoom paths clamp m_dCurrentScale
        /// to 1..1000 or refuse values outside it.
        /// </summary>
        public const int m_MaxScale = 1000;
        public const int m_MinScale = 1;
        /// <summary>
        /// Timer periods in seconds: slide-show step, lifetime of the percent label and error
        /// overlays, and the held-key pacing window. dKeyPressInterval is also reused as the
        /// rotation storyboard's deceleration ratio.
        /// </summary>
        private  const double dAutoPlayInterval = 2.0;
        private  const double dInterval = 1.2;
        private  const double dKeyPressInterval = 0.2;
        /// <summary>
        /// Base wheel factor; MouseWheelShowPhoto subtracts up to 0.03 of random jitter, so one
        /// notch multiplies or divides the scale by a value in (1.13, 1.16].
        /// </summary>
        private  const double dMouseWheelDeltaScale = 1.16;
        /// <summary>
        /// Scale value meaning one image pixel per screen unit; the adaption button jumps to it and
        /// the slider maps it to the value 300.
        /// </summary>
        private const double m_PhotoHundredScale = 100.0;
        /// <summary>
        /// Localized overlay texts, looked up once when the type is first used.
        /// </summary>
        public static string sDownloadingMFString = PhoebeGlobalUtil.GetStringByID("SID_TranMiniControl_Downloading");
        public static string sDownloadMFErrorString = PhoebeGlobalUtil.GetStringByID("SID_TranJobsMonitor_DownloadError");

        /// <summary>
        /// Static, so it is shared by every instance; set true on close so that a show animation
        /// finishing afterwards does not switch the main window back to the big-photo view.
        /// </summary>
        private static bool IsHideControl = false;

        /// <summary>
        /// Photo currently on screen; deletion and the delete error callback work on it.
        /// </summary>
        private Photo m_ShowPhoto;

        /// <summary>
        /// Canvas size in whole pixels and the fitting rectangle, recomputed from the parent grid
        /// by InitControlMember before each load.
        /// </summary>
        private int m_iCanvasWidth;
        private int m_iCanvasHeight;
        private double m_dRectangleWidth;
        private double m_dRectangleHeight;
        /// <summary>
        /// m_dCurrentScale is the live zoom in percent of the original width; m_dOrginScale is the
        /// percent at which the fitted image appears, e.g. a 4000-pixel-wide photo fitted to 800
        /// gives 20.
        /// </summary>
        private double m_dCurrentScale;
        private double m_dOrginScale;
        /// <summary>
        /// Width the photo was fitted to at load; CalculateScaleX uses it to turn a percent into a
        /// transform factor.
        /// </summary>
        private double m_dOrginImageContentWidth;
        private Grid m_parentGrid;
        private DispatcherTimer m_timerShowPrecent;
        private DispatcherTimer m_timerHideFailDownloadMF;
        private DispatcherTimer m_timerDeleteNetAlbumError;
        private DispatcherTimer m_timerAutoPlay;
        private DispatcherTimer m_timerZoomKeyPress;

        /// <summary>
        /// Arrow cursors for the broken-image canvas, loaded from application resources in the
        /// constructor.
        /// </summary>
        private Cursor PreCursor;
        private Cursor NextCursor;
        /// <summary>
        /// IDs of photos whose large-copy download error has already been shown, so a repeated
        /// failure callback does not show the message again; an entry is dropped when DownloadMF
        /// runs for that photo and all are cleared on close.
        /// </summary>
        private List<long> DownloadMFErrorPhotoIDList = new List<long>();

        /// <summary>
        /// Right-pane view to return to on close; DisplaySelectedPhoto never stores SHOWBIGPIC
        /// here, and CloseDisplayPhotoControl maps it to LOCALALBUM if it is.
        /// </summary>
        private MainWindowRightShowTypeEnum m_PreviewMainWindowRightShowType = MainWindowRightShowTypeEnum.LOCALALBUM;

        private Size m_PhotoOrginSize;

        /// <summary>
        /// Source of the current list; it chooses basket or right-list item types for selection
        /// sync and deletion.
        /// </summary>
        private BigShowPhotoFromEnum m_BigShowPhotoFromEnum;

        /// <summary>
        /// Drag state of the zoom slider: m_bIsSliderLeftMouseDown is true between the press that
        /// opens the slider and the next release or hide; m_bIsFirstSliderShow makes the first
        /// release after opening only end the drag.
        /// </summary>
        private bool m_bIsSliderLeftMouseDown = false;
        private Point m_pLeftSliderButtonDown;
        private bool m_bIsFirstSliderShow;

        public bool m_bNeedRepos = true;
        /// <summary>
        /// True while the photo is shown fitted to the pane; false after the adaption button
        /// switched to 100 percent.
        /// </summary>
        private bool m_IsAdaptionPhotoShow = true;
        /// <summary>
        /// Holds at most one rotation animation; it is stopped and emptied before the next turn and
        /// in every InitControlMember.
        /// </summary>
        private Storyboard m_RotateStoryboard = new Storyboard();

        /// <summary>
        /// Slider geometry in pixels: the track is 76 high and values run 0..1200, so one pixel is
        /// about 15.8 value units; the toolbar and handle heights position the popup.
        /// </summary>
        private double m_SliderBorderHeight = 8.0;
        private double m_SliedHeight = 76.0;
        private double m_SliderMaxValue = 1200.0;
        private double m_ToolBarTotalHight = 73.0;
        /// <summary>
        /// Padding around the button grid hot zone in DisplayButtonGrid.
        /// </summary>
        private double m_dShowButtomBlackWidth = 20.0;

        /// <summary>
        /// bStopAutoPlay is true whenever no slide-show timer is pending. m_bKeyPress true means
        /// the next zoom-key step is a fixed single percent; that step clears it, and a pacing tick
        /// or key-up sets it again.
        /// </summary>
        private bool bStopAutoPlay = true;
        private bool m_bKeyPress = true;
        #endregion

        #region Init Function

        /// <summary>
        /// Creates the four fixed timers in a stopped state; the slide-show timer is not among them
        /// because StartAutoPlay makes a new one for each step.
        /// </summary>
        public DisplayPhotoControl()
        {
            InitializeComponent();
            
            m_timerShowPrecent = new DispatcherTimer();
            m_timerShowPrecent.Tick += new EventHandler(OnTimerShowPrecentTick);
            m_timerShowPrecent.Interval = TimeSpan.FromSeconds(dInterval);
            m_timerShowPrecent.Stop();           

            m_timerHideFailDownloadMF = new DispatcherTimer();
            m_timerHideFailDownloadMF.Tick += new EventHandler(OnTimerHideFailDownloadMFTick);
            m_timerHideFailDownloadMF.Interval = TimeSpan.FromSeconds(dInterval);
            m_timerHideFailDownloadMF.Stop();

            m_timerDeleteNetAlbumError = new DispatcherTimer();
            m_timerDeleteNetAlbumError.Tick += new EventHandler(OnTimerDeleteNetAlbumTick);
            m_timerDeleteNetAlbumError.Interval = TimeSpan.FromSeconds(dInterval);
            m_timerDeleteNetAlbumError.Stop();

            m_timerZoomKeyPress = new DispatcherTimer();
            m_timerZoomKeyPress.Tick += new EventHandler(OnTimerZoomKeyPressTick);
            m_timerZoomKeyPress.Interval = TimeSpan.FromSeconds(dKeyPressInterval);
            m_timerZoomKeyPress.Stop(); 
            // Slider handlers are attached here: preview press opens the popup, move drags,
            // release closes, and value changes apply the zoom.
            this.MouseDown += new MouseButtonEventHandler(DisplayPhotoControl_MouseDown);
            PART_ZoomSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Slider_ValueChanged);
            PART_ZoomSlider.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(PART_ZoomSlider_PreviewMouseLeftButtonDown);
            PART_ZoomSlider.MouseLeftButtonUp+=new MouseButtonEventHandler(PART_ZoomSlider_MouseLeftButtonUp);
            PART_ZoomSlider.MouseMove += new MouseEventHandler(PART_ZoomSlider_MouseMove);

            //预加载Cursor
            Uri UriRightCursor = new Uri("pack://application:,,,/Cursors/Cursor_BigShow_Right.cur");
            // Each cursor stream is closed right after the Cursor is built from it; the null check
            // skips a cursor whose stream was not returned.
            StreamResourceInfo InfoRightCursor = Application.GetResourceStream(UriRightCursor);
            if (InfoRightCursor != null)
            {
                NextCursor = new Cursor(InfoRightCursor.Stream);
                InfoRightCursor.Stream.Close();
            }

            Uri UriLeftCursor = new Uri("pack://application:,,,/Cursors/Cursor_BigShow_Left.cur");
            StreamResourceInfo InfoLeftCursor = Application.GetResourceStream(UriLeftCursor);
            if (InfoLeftCursor != null)
            {
                PreCursor = new Cursor(InfoLeftCursor.Stream);
                InfoLeftCursor.Stream.Close();
            }

            // A left-button release on the image grid closes the zoom slider popup.
            ShowImageGrid.MouseLeftButtonUp += new MouseButtonEventHandler(ShowImageGrid_MouseLeftButtonUp);
        }

        /// <summary>
        /// Fires 1.2 s after ShowZoomScaleTextBlock shows the percent label; it stops itself and
        /// flips the label's visibility, which hides a label that is still showing.
        /// </summary>
        private void OnTimerShowPrecentTick(object sender, EventArgs e)
        {
		    m_timerShowPrecent.Stop();
            if (PART_PrecentTextBlock.Visibility == Visibility.Visible)
            {                
                PART_PrecentTextBlock.Visibility = Visibility.Hidden;                
            }
            else
            {
                PART_PrecentTextBlock.Visibility = Visibility.Visible;                
            }
        }

        /// <summary>
        /// Hides the download error border 1.2 s after DownloadErrorMF showed it.
        /// </summary>
        private void OnTimerHideFailDownloadMFTick(object sender, EventArgs e)
        {
            m_timerHideFailDownloadMF.Stop();
            PART_DownPhotoBorder.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Fires every 0.2 s while the pacing timer runs, re-arming the single-percent step in
        /// CalculateKeyPressScale.
        /// </summary>
        private void OnTimerZoomKeyPressTick(object sender, EventArgs e)
        {
            m_bKeyPress = true;
        }
        /// <summary>
        /// Measures the pane, then publishes the XAML data provider's collection as the shared
        /// g_DisplayPhotoCollection that all navigation uses; the show and navigation paths depend
        /// on this having run.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            InitControlMember();
            GlobalManager.g_DisplayPhotoCollection = (DisplayPhotoCollection)(this.Resources["DisplayPhotoDatas"] as ObjectDataProvider).Data;
		
        }
        /// <summary>
        /// Recomputes sizes from the parent grid and resets zoom and rotation to identity. Example:
        /// a 1000x700 parent gives control height 750, canvas 1000x672 and rectangle 960x632. The
        /// canvas element is only resized for positive sizes, while the DisplayPhotoCanvas sizing
        /// fields are copied regardless.
        /// </summary>
        public void InitControlMember()
        {
            // The parent grid is fetched from the main window once and then reused.
            if (null == m_parentGrid)
            {
                m_parentGrid = GlobalManager.g_MainWindow.RightManageGrid;
            }
            this.Height = m_parentGrid.ActualHeight + 50;
            m_iCanvasWidth = (int)m_parentGrid.ActualWidth;

            m_iCanvasHeight = (int)(m_parentGrid.ActualHeight - 28);

            m_dRectangleWidth = m_iCanvasWidth - m_dBlankWidth;
            m_dRectangleHeight = m_iCanvasHeight - m_dBlankHeight;

            PhotoZoomFactorTransform.ScaleX = 1.0;
            PhotoZoomFactorTransform.ScaleY = 1.0;
            PhotoDisplayAngleTransform.Angle = 0.0;
            DisplayPhotoCanvas.m_OldScale = 1.0;

            // Stopping and clearing the storyboard removes a held rotation so the reset angle of 0
            // actually shows.
            if (m_RotateStoryboard.Children.Count > 0)
            {
                m_RotateStoryboard.Stop(this);
                m_RotateStoryboard.Children.Clear();
            }

            if (m_iCanvasWidth > 0)
            {
                DisplayPhotoCanvas.Width = m_iCanvasWidth;
            }
            
            if (m_iCanvasHeight > 0)
            {
                DisplayPhotoCanvas.Height =m_iCanvasHeight;
            }

            // Hands the transforms, sizes and image element to the canvas, which uses them in its
            // own DisplayPhoto and zoom calls.
            DisplayPhotoCanvas.m_ScaleTransform = PhotoZoomFactorTransform;
            DisplayPhotoCanvas.m_RotateTranform = PhotoDisplayAngleTransform;
            
            DisplayPhotoCanvas.CanvasWidth = m_iCanvasWidth;
            DisplayPhotoCanvas.CanvasHeight = m_iCanvasHeight;
            DisplayPhotoCanvas.RectangleWidth = m_dRectangleWidth;
            DisplayPhotoCanvas.RectangleHeight = m_dRectangleHeight;
            DisplayPhotoCanvas.BlankWidth = m_dBlankWidth;
            DisplayPhotoCanvas.BlankHeight = m_dBlankHeight;
            DisplayPhotoCanvas.m_Image = this.ShowImage;
            DisplayPhotoCanvas.m_bIsDoubleClickToClose = false;

        }

        #endregion

        #region Show Image Functions

        /// <summary>
        /// 设置显示画廊界面的图片
        /// </summary>
        ///<returns>Size.Empty:图片读取失败；其他：图片大小</returns>
        public Size InitShowImage(int index)
        {
            // Sizes must be measured before SetImage because the fitting rectangle it scales into
            // comes from InitControlMember.
            InitControlMember();
            Size photoSize = SetImage(index);
		
            return photoSize;
        }

        public Size SetImage(long photoID)
        {
            // Looks the photo up by ID; SetImage(Photo) still returns Size.Empty unless
            // CurrentIndex already points at that photo.
            Photo findPhoto = GlobalManager.g_DisplayPhotoCollection.FindPhoto(photoID);
            if (findPhoto != null)
            {
                return SetImage(findPhoto);
            }
            return Size.Empty;
        }

        /// <summary>
        /// 设置显示画廊界面的图片 
        /// </summary>
        ///<returns>Size.Empty:图片读取失败；其他：图片大小</returns>
        public Size SetImage(int Index) 
        {
            // An out-of-range index, including any index on an empty collection, yields Size.Empty
            // without touching the display.
            if (Index < 0 || Index >= GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count)
            {
                return Size.Empty;
            }
            if (Application.Current != null)
            {
                // Clears the old picture on the UI thread before anything else is loaded.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, 
                    (ThreadStart)delegate()
                {
                    ShowImage.Source = null;
                }
                );
            }

            // CurrentIndex must be set before SetImage(Photo), which refuses a photo that is not
            // at the current index.
            GlobalManager.g_DisplayPhotoCollection.CurrentIndex = Index;

            Photo photo = GlobalManager.g_DisplayPhotoCollection.PhotoCollection[Index];
            return SetImage(photo);
        }

        /// <summary>
        /// 设置显示画廊界面的图片 
        /// </summary>
        /// <param name="photo">当前图片</param>
        ///<returns>Size.Empty:图片读取失败；其他：图片大小</returns>
        public Size SetImage(Photo photo)
        {
            if(photo == null)
            {
                return Size.Empty;
            }

            // Stale-request guard: if the photo is not at CurrentIndex, nothing is loaded and
            // Size.Empty is returned.
            int currentIndex = GlobalManager.g_DisplayPhotoCollection.FindPhoto(photo);
            if (GlobalManager.g_DisplayPhotoCollection.CurrentIndex != currentIndex)
            {
                return Size.Empty;
            }

            m_ShowPhoto = photo;
            BitmapMetadata metaData = null;
            Size thumbSize = new Size(0, 0);
            // For PSD and supported raw files, the path returned by the thumbnail manager is
            // loaded instead of the original file.
            string sTmpPath = m_ShowPhoto.FilePath.ToLower();
            if (sTmpPath.EndsWith(".psd"))
            {
                sTmpPath = PhoebeGlobalThumbNailManager.IsPsd2JpgFileExists(sTmpPath);
            }
            else if (PhoebeGlobalImage.IsSupportRawFile(sTmpPath))
            {
                sTmpPath = PhoebeGlobalThumbNailManager.IsRaw2JpgFileExists(sTmpPath);
            }

            // Set inside the dispatcher delegate, which Invoke runs to completion before
            // returning, so it can be read afterwards.
            bool IsError = false;
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (ThreadStart)delegate()
                    {
                        // The wait cursor is put back to Arrow on every exit from this delegate,
                        // including each failure branch.
                        Application.Current.MainWindow.Cursor = Cursors.Wait;

                        try
                        {
                            // A load exception shows the broken-image canvas and leads to
                            // Size.Empty.
                            ShowImage.LoadImage(new Uri(sTmpPath)); 
                        }
                        catch (Exception)
                        {
                            ImageBrokenCanvas_Show();
                            Application.Current.MainWindow.Cursor = Cursors.Arrow;
                            IsError = true;
				            return;					        
                        }
                        // Original pixel size, kept for CaculeteInitScaleData and the header text;
                        // the fitted size is computed from it into the rectangle.
                        m_PhotoOrginSize = ShowImage.GetImageSize();
                        
                        PhoebeGlobalImage.GetScaleSize((uint)m_PhotoOrginSize.Width, (uint)m_PhotoOrginSize.Height, (uint)m_dRectangleWidth, (uint)m_dRectangleHeight, out thumbSize);
                        // An empty size means the image could not be measured and is handled like
                        // a load failure.
                        if (m_PhotoOrginSize == Size.Empty)
                        {
                            ImageBrokenCanvas_Show();
                            Application.Current.MainWindow.Cursor = Cursors.Arrow;
                            IsError = true;
                            return ;                            
                        }
                        if (!Double.IsNaN(thumbSize.Width) && !Double.IsNaN(thumbSize.Height))
                        {
                            // For network photos the fitted size comes from the width and height
                            // attributes stored with the photo. If both are below the rectangle
                            // they are used as is, otherwise they are scaled to fit; e.g.
                            // attributes 600x400 in a 960x632 rectangle show at 600x400.
                            if(m_ShowPhoto.AlbumTypeProperty == AlbumType.NetAlbum)
                            {
					            double iConvertedImageWidth = 
						            PhoebeGlobalUtil.StringToDouble(PhotoCombinObjectManager.UniqueInstance.GetAttributeValue(photo,XmlConstStringDefine.sNet_PhotoElement_OPWidthAttribute));
					            double iConvertedImageHeight = 
                                    PhoebeGlobalUtil.StringToDouble(PhotoCombinObjectManager.UniqueInstance.GetAttributeValue(photo, XmlConstStringDefine.sNet_PhotoElement_OPHeightAttribute));
					            if(iConvertedImageWidth < m_dRectangleWidth && iConvertedImageHeight < m_dRectangleHeight)
					            {
						            thumbSize.Width = iConvertedImageWidth;
						            thumbSize.Height = iConvertedImageHeight;
					            }
					            else
					            {
						            PhoebeGlobalImage.GetScaleSize((uint)iConvertedImageWidth,(uint)iConvertedImageHeight,
							            (uint)m_dRectangleWidth,(uint)m_dRectangleHeight,out thumbSize);
					            }
                            }

                            // The image element gets the fitted size; zoom is then applied on top
                            // of it by PhotoZoomFactorTransform.
                            ShowImage.Width = thumbSize.Width;
				                
                            ShowImage.Height = thumbSize.Height;
                            

                        }
                        // BeginAnimation returning false is handled as a load failure too.
                        if (!ShowImage.BeginAnimation())
                        {
                            ImageBrokenCanvas_Show();
                            Application.Current.MainWindow.Cursor = Cursors.Arrow;
                            IsError = true;
                            return;
                        }

				        // Success path: hide the broken canvas, show the scroll view, let the
				        // canvas position the image and set the delete button by list type.
				        ImageBrokenCanvas.Visibility = Visibility.Hidden;
                        ShowImageScrollView.Visibility = Visibility.Visible;

                        DisplayPhotoCanvas.DisplayPhoto(true);
                        SetDeleteButtonVisibility();

                        Application.Current.MainWindow.Cursor = Cursors.Arrow;
                    }
                );
            }
            
            // A failed load returns before the view type, header and scale data change, so
            // m_dOrginScale keeps its previous value.
            if (IsError)
            {
                return Size.Empty;
            }
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                (ThreadStart)delegate()
                {
                    // Marks the right pane as showing a big picture only after a successful load;
                    // failures set SHOWBIGPICERROR in ImageBrokenCanvas_Show instead.
                    GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.SHOWBIGPIC;
                }
                );
            }
            // The header receives the original size and null metadata.
            GlobalManager.g_MainWindow.SetHeaderText(m_PhotoOrginSize, metaData,photo);

            // The zoom baseline uses the fitted width that was given to the image element.
            CaculeteInitScaleData(thumbSize.Width);
            return m_PhotoOrginSize;
        }

        /// <summary>
        /// Derives the baseline percent from the fitted width: 800 fitted pixels of a 4000-pixel
        /// photo gives 800*100/4000 = 20, so m_dCurrentScale starts at 20. The canvas receives the
        /// integer part as its origin scale.
        /// </summary>
        private void CaculeteInitScaleData(double imageContentWidth)
        {
            m_dOrginScale = imageContentWidth * m_PhotoHundredScale / m_PhotoOrginSize.Width;
            m_dCurrentScale = m_dOrginScale;
            DisplayPhotoCanvas.m_iOrginScale = (int)m_dOrginScale;
            DisplayPhotoCanvas.m_dOldScalePersent = m_dOrginScale;
            m_dOrginImageContentWidth = imageContentWidth;
        }

        public void CaculateScale(double imageContentWidth)
        {
            ShowZoomScaleTextBlock(imageContentWidth / m_PhotoOrginSize.Width);            
        }

        /// <summary>
        /// Delete is offered only when the shown list is a local folder or a network album; for
        /// other album types it is hidden.
        /// </summary>
        private void SetDeleteButtonVisibility()
        {
            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local 
                || FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
            {
                DeletePhotoButton.Visibility = Visibility.Visible;
            }
            else
            {
                DeletePhotoButton.Visibility = Visibility.Hidden;
            }
        }

        #endregion 

        #region menu and command function

        /// <summary>
        /// Handles keys only with no modifier or with Ctrl alone. Plain keys: Up/Down zoom,
        /// Left/Right move with wrap-around, PageUp/Home go first, PageDown/End go last, Space
        /// toggles the slide show and Escape closes. Ctrl+Right or K turns clockwise, Ctrl+Left or
        /// L counter-clockwise, and Ctrl+Enter returns to the fitted scale.
        /// </summary>
        public void DisplayPhotoControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
               // An event already handled elsewhere is ignored.
               if (e.Handled)
            {
                return;
            }
            if(e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        {
                            StopAutoPlay();
                            ProcessZoomInKeyDown();
                            e.Handled = true;
                        }
                        break;
                    case Key.Down:
                        {
                            StopAutoPlay();
                            ProcessZoomOutKeyDown();
                            e.Handled = true;
                        }
                        break;
                    //按右键
                    case Key.Right:
                        {
                            StopAutoPlay();
                            this.DisplayNextPhoto();                            
                            e.Handled = true;
                        }
                        break;
                    //按左键
                    case Key.Left:
                        {
                            StopAutoPlay();
                            this.DisplayPrePhoto();                           
                            e.Handled = true;
                        }
                        break;
                    //按Escape链
                    case Key.Escape:
                        {
                            CloseDisplayPhotoControl(true, true);                            
                        }
                        break;
                    //PageUp键
                    case Key.PageUp:
                        {
                            StopAutoPlay();
                            DisplayFirstPhoto();
                        }
                        break;
                    //PageDown键
                    case Key.PageDown:
                        {
                            StopAutoPlay();
                            DisplayLastPhoto();
                        }
                        break;
                    case Key.Home:
                        {
                            StopAutoPlay();
                            DisplayFirstPhoto();
                        }
                        break;
                    case Key.End:
                        {
                            DisplayLastPhoto();
                        }
                        break;
                    //Space
                    case Key.Space:
                        {                            
                            ProcessAutoPlayClick();
                        }
                        break;
                    default:
                        {
                        }
                        break;
    		    }
            }
            else if ( e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                switch (e.Key)
                {
				    // Ctrl+Up is consumed with no action.
				    case Key.Up:
					    {
					    }
					    break;
				    //按右键
				    case Key.Right:
				    //按K键
				    case Key.K:
					    {					
						    StopAutoPlay();
						    RotatePhotoDisplayClockwise();
						    
					    }
					    break;
			    //按左键
				    case Key.Left:
				    //按L链
				    case Key.L:
					    {
						    StopAutoPlay();
						    RotatePhotoDisplayCounterClockwise();						                           
					    }
					    break;
                    case Key.Enter:
                       {
                           StopAutoPlay();
                           

                           ZoomNormalPhoto();
                       }
                       break;
                    default:
                       {
                       }
                       break;
                }
            }

            // Every key that reaches here is marked handled, including unmatched keys and other
            // modifier combinations, so none of them travel further.
            e.Handled = true;
        }

        /// <summary>
        /// Releasing any key ends the held-key pacing.
        /// </summary>
        public void DisplayPhotoControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            ProcessKeyUp();
        }
        private void ProcessKeyUp()
        {
             // Stops the pacing ticks and re-arms the single-percent step for the next press.
             try
             {
                 m_timerZoomKeyPress.Stop();
                 m_bKeyPress = true;
             }
             catch (Exception)
             {
             }
        }
        private void ProcessZoomInKeyDown()
        {
             try 
             { 
                 // Starts the pacing timer on each press. The first press after key-up takes a
                 // one-percent step; later presses take the proportional step unless a tick has
                 // re-armed it.
                 m_timerZoomKeyPress.Start(); 
             } 
             catch(Exception) 
             { 
             }
            // Passing true raises the scale; the result is then applied through the zoom-in path.
            this.CalculateKeyPressScale(true);
            this.DisplayZoomInPhoto(m_dCurrentScale);
        }

        private void ProcessZoomOutKeyDown()
        {
             try 
             { 
                 m_timerZoomKeyPress.Start(); 
             } 
             catch(Exception) 
             { 
             }
            this.CalculateKeyPressScale(false);
            this.DisplayZoomOutPhoto(m_dCurrentScale);
        }
        /// <summary>
        /// When m_bKeyPress is set, the step is +1, or -1 clamped at 1, and the flag is cleared.
        /// Otherwise the step grows with the zoom, (current / baseline) * 2.3, clamped to 1..1000;
        /// e.g. baseline 20 and current 40 give 40 ± 4.6. True means increase.
        /// </summary>
        private void CalculateKeyPressScale(bool IsZoomOut)
        {
	        if(m_bKeyPress)
	        {
                if (IsZoomOut)
                {
                    m_dCurrentScale += 1;
                }
                else
                {
                    m_dCurrentScale -= 1;
                    if (m_dCurrentScale <= m_MinScale )
                    {
                        m_dCurrentScale = m_MinScale;
                    }
                }
		        m_bKeyPress = false;
            }
	        else
	        {
		        if(IsZoomOut)
		        {
			        m_dCurrentScale += (m_dCurrentScale / m_dOrginScale) * 2.3;
			        if(m_dCurrentScale >= m_MaxScale)
			        {
				        m_dCurrentScale = m_MaxScale;
			        }
		        }
		        else
		        {
			        m_dCurrentScale -= (m_dCurrentScale/ m_dOrginScale) * 2.3;
			        if(m_dCurrentScale <= m_MinScale)
			        {
				        m_dCurrentScale = m_MinScale;
			        }
		        }
	        }
        }
        /// <summary>
        /// Jumps straight to the maximum zoom and records it.
        /// </summary>
        private void ZoomOutBiggestPhoto()
        {
            ShowZoomScaleTextBlock(m_MaxScale);
            DisplayZoomInPhoto(m_MaxScale);
	        m_dCurrentScale = m_MaxScale;
        }

        /// <summary>
        /// Jumps straight to 1 percent and records it.
        /// </summary>
        private void ZoomInSmallestPhoto()
        {
            ShowZoomScaleTextBlock(m_MinScale);
            DisplayZoomOutPhoto(m_MinScale);
	        m_dCurrentScale = m_MinScale;
        }
        /// <summary>
        /// Returns to the fitted scale. It takes the zoom-out path when the current scale is above
        /// the fitted one and the zoom-in path otherwise; these differ in whether the transform
        /// center is reset to the canvas center.
        /// </summary>
        private void ZoomNormalPhoto()
        {
	        ShowZoomScaleTextBlock(m_dOrginScale);
	        if(m_dCurrentScale > m_dOrginScale)
	        {
		        this.DisplayZoomOutPhoto(m_dOrginScale);
	        }
	        else
	        {
		        this.DisplayZoomInPhoto(m_dOrginScale);
	        }
	        m_dCurrentScale = m_dOrginScale;
        }

        protected void RotatePhotoDisplayClockwise()
        {
	        // Positive angles turn clockwise in WPF, so +90 and -90 give quarter turns each way.
	        RotatePhotoAnimation(90);
        }

        protected void RotatePhotoDisplayCounterClockwise()
        {
            RotatePhotoAnimation(-90);
        }

        /// <summary>
        /// Presses during an unfinished turn are ignored. The last turn's storyboard is stopped and
        /// its end angle kept as the base value, so the next turn starts from it.
        /// </summary>
        private void RotatePhotoAnimation(double angle)
        {
             // The angle is read before stopping, and any value that is not a multiple of 90 means
             // a turn is still running.
             double dCurrentAngle = PhotoDisplayAngleTransform.Angle;
             if (dCurrentAngle % 90 != 0)
             {
                 return;
             }
             if (m_RotateStoryboard.Children.Count > 0)
             {
                 m_RotateStoryboard.Stop(this);
                 m_RotateStoryboard.Children.Clear();
                 PhotoDisplayAngleTransform.Angle = dCurrentAngle;
             }
             
            if (PhotoDisplayAngleTransform.Angle % 90 == 0)
            {
                // The pivot is set to half the scaled image size before each turn so the photo
                // spins about its middle at the current zoom.
                this.SetRotateTransformCenterPoint();
                DisplayPhotoCanvas.m_RotateTranform = this.PhotoDisplayAngleTransform;

                //标准动画的起始值是被动画属性的当前值
                DoubleAnimation PhotoAngleAnimation =
                   new DoubleAnimation(PhotoDisplayAngleTransform.Angle,
                       PhotoDisplayAngleTransform.Angle + angle
                       , new Duration(TimeSpan.FromMilliseconds(100)));

                //把故事板和动画都存储起来供以后调用
                Storyboard.SetTargetName(PhotoAngleAnimation, "PhotoDisplayAngleTransform");
                // The target name is resolved in this control's name scope when the storyboard
                // begins on this.
                Storyboard.SetTargetProperty(PhotoAngleAnimation, new PropertyPath("(RotateTransform.Angle)"));

                // The turn lasts 100 ms, with 40 percent of it accelerating and 20 percent
                // decelerating.
                m_RotateStoryboard.AccelerationRatio = 0.4;
                m_RotateStoryboard.DecelerationRatio = dKeyPressInterval;
                m_RotateStoryboard.Children.Add(PhotoAngleAnimation);
                // Each new animation gets its own Completed handler, which brings back the shadow
                // and white rectangle hidden below.
                PhotoAngleAnimation.Completed += new EventHandler(doubleAnimation_Completed);

                //立即开始播放已启动的动画
                m_RotateStoryboard.Begin(this, true);
                
                // Decorations are hidden for the duration of the turn and the canvas is asked to
                // display with false.
                ShadowSlideGrid.Visibility = Visibility.Hidden;
                WhiteRectangle.Visibility = Visibility.Hidden;
                DisplayPhotoCanvas.DisplayPhoto(false);

            }
	
	}

        /// <summary>
        /// Restores the decorations hidden when the turn began.
        /// </summary>
        private void doubleAnimation_Completed(object sender, EventArgs e)
        {
	        ShadowSlideGrid.Visibility = Visibility.Visible;
	        WhiteRectangle.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Rotation pivots at the center of the scaled image, e.g. 800x600 at scale 1.5 gives (600,
        /// 450); the zoom transform's own center is reset to the origin.
        /// </summary>
        public void SetRotateTransformCenterPoint()
        {
            PhotoDisplayAngleTransform.CenterX = ShowImage.Width * PhotoZoomFactorTransform.ScaleX / 2;
            PhotoDisplayAngleTransform.CenterY = ShowImage.Height * PhotoZoomFactorTransform.ScaleY / 2;
            PhotoZoomFactorTransform.CenterX = 0.0;
	        PhotoZoomFactorTransform.CenterY = 0.0;
        }

        /// <summary>
        /// The toolbar rotate buttons close the slider popup and stop the slide show before
        /// turning.
        /// </summary>
        private void ClockWiseRotateButton_Click(object sender, RoutedEventArgs e)
        {
	        PART_BorderSliderBackground.Visibility = Visibility.Hidden;
            StopAutoPlay();
            RotatePhotoDisplayClockwise();
        }

        private void CounterClockWiseRotateButton_Click(object sender, RoutedEventArgs e)
        {
            PART_BorderSliderBackground.Visibility = Visibility.Hidden;
            StopAutoPlay();
            RotatePhotoDisplayCounterClockwise();
        }		

        /// <summary>
        /// Advances with wrap-around: a single photo does nothing, and past the last index it
        /// returns to 0. List selection is synced here and again inside DisplayPhoto.
        /// </summary>
        public void DisplayNextPhoto()
        {
            if (GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count == 1)
            {
                return;
            }
            if ((GlobalManager.g_DisplayPhotoCollection.CurrentIndex >= (GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count - 1)))
            {
                GlobalManager.g_DisplayPhotoCollection.CurrentIndex = 0;
            }
            else 
            {
                GlobalManager.g_DisplayPhotoCollection.CurrentIndex += 1;
            }
            SelectedItem();
            DisplayPhoto();
        }

        /// <summary>
        /// Steps back with wrap-around from 0 to the last index; DisplayPhoto syncs the list
        /// selection.
        /// </summary>
        public void DisplayPrePhoto()
        {
            if (GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count ==1)
            {
                return;
            }
            
            if (GlobalManager.g_DisplayPhotoCollection.CurrentIndex <= 0)
            {
                GlobalManager.g_DisplayPhotoCollection.CurrentIndex = GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count - 1;
            }
            else 
            {
                GlobalManager.g_DisplayPhotoCollection.CurrentIndex -=1;
            }
            DisplayPhoto();
        }	
        /// <summary>
        /// Mirrors the current photo into the basket or right-side list view by selecting its
        /// matching item, if there is one; an out-of-range index is ignored.
        /// </summary>
        private void SelectedItem()
        {
        	if(GlobalManager.g_DisplayPhotoCollection.CurrentIndex < 0 || GlobalManager.g_DisplayPhotoCollection.CurrentIndex >= GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count)
		        return;

            Photo photo = GlobalManager.g_DisplayPhotoCollection.PhotoCollection[GlobalManager.g_DisplayPhotoCollection.CurrentIndex];

            if (m_BigShowPhotoFromEnum == BigShowPhotoFromEnum.Basket)
            {
                BasketPhoto bPhoto = PhotoCombinObjectManager.UniqueInstance.GetBasketPhoto(photo);
                if (bPhoto != null)
                {
                    NEListViewManager<BasketPhoto>.BasketListViewUniqueInstance.InnerListView.SelectedItem = bPhoto;
                }
            }
            else
            {
                RightShowPhoto rPhoto = PhotoCombinObjectManager.UniqueInstance.GetRightPhoto(photo);
                if (rPhoto != null)
                {
                    NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.InnerListView.SelectedItem = rPhoto;
                }
            }
        }	

        /// <summary>
        /// Shared path for navigation: resets the adaption toggle to fitted mode, remeasures, loads
        /// the photo at CurrentIndex and passes the size it returned to DownloadMF.
        /// </summary>
        void DisplayPhoto()
        {
            AdaptionPhotoButton.IsChecked = false;
            m_IsAdaptionPhotoShow = true;
            AdaptionPhotoButton.ToolTip = PhoebeGlobalUtil.GetStringByID("SID_DisplayBigPhotoControl_OrginPhotoTip");

            this.InitControlMember();
            Size photoOrginSize = this.SetImage(GlobalManager.g_DisplayPhotoCollection.CurrentIndex);

            DownloadMF(photoOrginSize);
            SelectedItem();
        }
		
        /// <summary>
        /// Decides whether to fetch a larger copy of the current photo when it belongs to a network
        /// album.
        /// </summary>
        public void DownloadMF(Size photoSize)
        {
	        int iIndex = GlobalManager.g_DisplayPhotoCollection.CurrentIndex;
	        if((iIndex < 0)||(iIndex >= GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count))
	        {
		        PhoebeGlobalTrace.WriteMsgLog("current is " + GlobalManager.g_DisplayPhotoCollection.CurrentIndex.ToString(), true);
		        return;
	        }
	        // Forgetting a previous error lets a new failure for this photo be reported again.
	        if(DownloadMFErrorPhotoIDList.Contains(GlobalManager.g_DisplayPhotoCollection.PhotoCollection[iIndex].PhotoIDProperty))
	        {
		        DownloadMFErrorPhotoIDList.Remove(GlobalManager.g_DisplayPhotoCollection.PhotoCollection[iIndex].PhotoIDProperty);
	        }
	        // Any pending hide of the error border is cancelled and the border is hidden.
	        m_timerHideFailDownloadMF.Stop();
	        ShowDownloadBorder(false,DisplayPhotoControl.sDownloadingMFString);

            if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum
                  || (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.Local
                      && GlobalManager.g_DisplayPhotoCollection.PhotoCollection[iIndex].AlbumTypeProperty == AlbumType.NetAlbum))
            {
                // Fetches only when both sides of the loaded size are under 250 pixels. A failed
                // load returns Size.Empty, whose WPF width and height are negative infinity, so it
                // also passes this test.
                if (photoSize.Height < 250 && photoSize.Width < 250)
                {
                    if (GlobalManager.g_DisplayPhotoCollection.PhotoCollection[iIndex] != null)
                    {
                        long photoID = GlobalManager.g_DisplayPhotoCollection.PhotoCollection[iIndex].PhotoIDProperty;
                        long albumID = NetAlbumDataOperations.GetAlbumIDByPhotoID(photoID);

                        // No download is started if the photo has no known album, already has a
                        // cached copy or has an empty URL.
                        if (albumID == 0)
                        {
                            return;
                        }

                        string MFCache = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID,
                                                              XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute);
                        if (!String.IsNullOrEmpty(MFCache))
                        {
                            return;
                        }

                        string sPhotoURL = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(photoID,
                                                              XmlConstStringDefine.sNet_PhotoElement_MFURLAttribute);

                        string sLocalFolder = CommunicationUtil.GetUserCacheFolder();
                        if (string.IsNullOrEmpty(sPhotoURL))
                        {
                            PhoebeGlobalTrace.WriteMsgLog("Download MFURL is empty", true);
                            return;
                        }
                        // Starts the background download into the user cache folder, then shows
                        // the downloading border.
                        NetAlbumBackgroundDownloadHelper.DownSinglePhotoFromAlbum(sPhotoURL, OperationType.RightDownLoadBigPhoto, albumID,
                                                                               photoID, sLocalFolder, string.Empty);
                        ShowDownloadBorder(true, DisplayPhotoControl.sDownloadingMFString);
                    }
                }
	        }
        }

        /// <summary>
        /// First and last jumps; with an empty collection DisplayLastPhoto sets -1, which SetImage
        /// rejects.
        /// </summary>
        private void DisplayFirstPhoto()
        {
            GlobalManager.g_DisplayPhotoCollection.CurrentIndex = 0;
            DisplayPhoto();
        }

        private void DisplayLastPhoto()
        {
            GlobalManager.g_DisplayPhotoCollection.CurrentIndex = GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count - 1;
            DisplayPhoto();
        }

        /// <summary>
        /// The toolbar arrows stop the slide show and close the slider popup before moving.
        /// </summary>
        private void PrePhotoButton_Click(object sender, RoutedEventArgs e)
        {
            StopAutoPlay();
            PART_BorderSliderBackground.Visibility = Visibility.Hidden;
            DisplayPrePhoto();            
        }

        private void NextPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            StopAutoPlay();
            PART_BorderSliderBackground.Visibility = Visibility.Hidden;
            DisplayNextPhoto();            
        }
        /// <summary>
        /// Returns early when the stored scale is below 1. Otherwise it sets a uniform transform
        /// factor, shows the percent and lets the canvas reposition, keeping the transform center
        /// as it is.
        /// </summary>
        public void DisplayZoomOutPhoto(double currentScale)
        {
	        if(m_dCurrentScale < m_MinScale)
		        return;
	        PhotoZoomFactorTransform.ScaleX = CalculateScaleX(currentScale);
	        PhotoZoomFactorTransform.ScaleY = PhotoZoomFactorTransform.ScaleX;
            ShowZoomScaleTextBlock(currentScale);
            DisplayPhotoCanvas.DisplayZoomOutPhoto(currentScale);
        }

        /// <summary>
        /// Scales about the canvas center; arguments above 1000 are ignored entirely.
        /// </summary>
        public void DisplayZoomInPhoto(double currentScale)
        {
	        if(currentScale > m_MaxScale)
		        return;
	        PhotoZoomFactorTransform.CenterX = DisplayPhotoCanvas.Width / 2.0;
	        PhotoZoomFactorTransform.CenterY = DisplayPhotoCanvas.Height / 2.0;

	        PhotoZoomFactorTransform.ScaleX = CalculateScaleX(currentScale);
	        PhotoZoomFactorTransform.ScaleY = PhotoZoomFactorTransform.ScaleX;
            ShowZoomScaleTextBlock(currentScale);
            DisplayPhotoCanvas.DisplayZoomInPhoto(currentScale);

        }

        /// <summary>
        /// Transform factor for a percent: fitted width * percent / (baseline * element width).
        /// With the element still at the fitted width this is percent / baseline, e.g. 100 / 20 =
        /// 5, which shows a 4000-pixel photo fitted to 800 at full size.
        /// </summary>
        private double CalculateScaleX(double currentScale)
        {
            return m_dOrginImageContentWidth * currentScale / (m_dOrginScale * ShowImage.Width);
        }


        /// <summary>
        /// One-percent steps from the toolbar, clamped to 1..1000.
        /// </summary>
        private void ZoomInPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            m_dCurrentScale += 1;
            if (m_dCurrentScale > m_MaxScale)
            {
                m_dCurrentScale = m_MaxScale;
            }
            this.DisplayZoomInPhoto(m_dCurrentScale);
        }

        private void ZoomOutPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            m_dCurrentScale -= 1;
            if (m_dCurrentScale < m_MinScale)
            {
                m_dCurrentScale = m_MinScale;
            }
            this.DisplayZoomOutPhoto(m_dCurrentScale);

        }

        /// <summary>
        /// Writes the integer part of the scale with a percent sign and shows it for 1.2 s; skipped
        /// while the broken-image canvas is up.
        /// </summary>
        private void ShowZoomScaleTextBlock(double scale)
        {
	        if(ImageBrokenCanvas.Visibility == Visibility.Visible)
	        {
		        return;
	        }
            Part_ScalePercentTextBlock.Text = ((int)scale).ToString() + "%";
            PART_PrecentTextBlock.Visibility = Visibility.Visible;
            
	        m_timerShowPrecent.Start();
        }

        /// <summary>
        /// Each notch multiplies (up) or divides (down) the scale by 1.13..1.16, then clamps to
        /// 1..1000 and snaps to the baseline when within 2 percent of it. For example, baseline 20
        /// becomes about 23 after one notch up and returns to 20 after one notch down. Ignored
        /// while the broken-image canvas shows.
        /// </summary>
        public void MouseWheelShowPhoto(MouseWheelEventArgs e)
        {
            PART_BorderSliderBackground.Visibility = Visibility.Hidden;
	        if(ImageBrokenCanvas.Visibility == Visibility.Visible)
	        {
		        return;
	        }

	        StopAutoPlay();

	        // A new generator is seeded with the current second, so calls within the same second
	        // get the same factor.
	        Random rand = new Random(DateTime.Now.Second);
	        if(e.Delta > 0)
	        {
		        m_dCurrentScale *= dMouseWheelDeltaScale - 0.03 * rand.NextDouble() ;
                if (m_dCurrentScale >= m_MaxScale)
                {
                    m_dCurrentScale = m_MaxScale;
                }
                SetOrginMouseWheelScale();

                DisplayZoomInPhoto(m_dCurrentScale);
	        }
	        else
	        {
		        m_dCurrentScale /= dMouseWheelDeltaScale - 0.03 * rand.NextDouble();
		        if(m_dCurrentScale <= m_MinScale)
		        {
			        m_dCurrentScale = m_MinScale;
		        }
                SetOrginMouseWheelScale();
                
		        DisplayZoomOutPhoto(m_dCurrentScale);
	        }
        }
        /// <summary>
        /// The snap window is ±2 percent of the baseline: with baseline 20, any scale from 19.6 to
        /// 20.4 becomes 20.
        /// </summary>
        private void SetOrginMouseWheelScale()
        {
	        if(m_dCurrentScale <= m_dOrginScale * 1.02 && m_dCurrentScale >= m_dOrginScale * 0.98)
	        {
		        m_dCurrentScale = m_dOrginScale;
	        }
        }

        /// <summary>
        /// Runs on the UI dispatcher. The border is shown or hidden as asked only for network album
        /// lists and is hidden for other list types.
        /// </summary>
        public void ShowDownloadBorder(bool IsShow,string sText)
        {
	        if(Application.Current != null)
	        {
		        PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal,
			        (ThreadStart)delegate()
			        {
				        if(FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
				        {
					        this.Part_DownPhotoTextBlock.Text = sText;
					        if(IsShow)
					        {
						        PART_DownPhotoBorder.Visibility = Visibility.Visible;
					        }
					        else
					        {
						        PART_DownPhotoBorder.Visibility = Visibility.Hidden ;
					        }
				        }
				        else
				        {					
					        this.PART_DownPhotoBorder.Visibility = Visibility.Hidden ;
				        }
			        }
		        );
	        }
        }

        /// <summary>
        /// A finished download hides the border only when it concerns the photo on screen.
        /// </summary>
        public void ShowDownloadBorderAfterDownloadMF(long photoID)
        {
            if ((GlobalManager.g_DisplayPhotoCollection.CurrentIndex < 0) || 
                (GlobalManager.g_DisplayPhotoCollection.CurrentIndex >= GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count))
	        {
		        return;
	        }
	        if(photoID == GlobalManager.g_DisplayPhotoCollection.PhotoCollection[GlobalManager.g_DisplayPhotoCollection.CurrentIndex].PhotoIDProperty)
	        {
		        ShowDownloadBorder(false,DisplayPhotoControl.sDownloadingMFString);
	        }
        }

        /// <summary>
        /// An error for the shown photo is displayed once per photo ID until cleared, and the timer
        /// hides it 1.2 s later.
        /// </summary>
        public void DownloadErrorMF(long photoID)
        {
            if ((GlobalManager.g_DisplayPhotoCollection.CurrentIndex < 0) ||
                (GlobalManager.g_DisplayPhotoCollection.CurrentIndex >= GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count))
	        {
		        return;
	        }
	        if(photoID == GlobalManager.g_DisplayPhotoCollection.PhotoCollection[GlobalManager.g_DisplayPhotoCollection.CurrentIndex].PhotoIDProperty)
	        {
		        if(!DownloadMFErrorPhotoIDList.Contains(photoID))
		        {
			        ShowDownloadBorder(true,DisplayPhotoControl.sDownloadMFErrorString);		
			        m_timerHideFailDownloadMF.Start();
			        DownloadMFErrorPhotoIDList.Add(photoID);
		        }
	        }
        }

        /// <summary>
        /// Entry point from a list: remembers the view to return to, starts the show animation,
        /// refills the shared collection from the selected items and loads the one at index on the
        /// main window's display control.
        /// </summary>
        public void DisplaySelectedPhoto(int index, ItemCollection selectedItemCollection, BigShowPhotoFromEnum showEnum)
        {
            PART_DeletePhotoBorder.Visibility = Visibility.Hidden;

            AdaptionPhotoButton.IsChecked = false;
            m_IsAdaptionPhotoShow = true;
            AdaptionPhotoButton.ToolTip = PhoebeGlobalUtil.GetStringByID("SID_DisplayBigPhotoControl_OrginPhotoTip");

            m_BigShowPhotoFromEnum = showEnum;

            // Reopening while already in big-photo view keeps the earlier return target.
            if (GlobalManager.g_MainWindow.MainWindowRightShowType != MainWindowRightShowTypeEnum.SHOWBIGPIC)
            {
                m_PreviewMainWindowRightShowType = GlobalManager.g_MainWindow.MainWindowRightShowType;
            }

            // Cleared so AnimationCompleted will switch the view once the show animation ends.
            DisplayPhotoControl.IsHideControl = false;
            GlobalManager.g_ShowBigPhotoGridAnimation.Init(
                GlobalManager.g_MainWindow.RightManageGrid.ActualWidth, GlobalManager.g_MainWindow.RightManageGrid.ActualHeight);
            GlobalManager.g_ShowBigPhotoGridAnimation.m_ShowWindowAnimationCompletedDelegate
                = new ShowWindowAnimationCompletedDelegate(AnimationCompleted);
            GlobalManager.g_ShowBigPhotoGridAnimation.ShowWindowAnimation();
            GlobalManager.g_MainWindow.RightDisplayPhotoControl.Visibility = Visibility.Visible;
            // The collection is cleared and refilled in the order of the selected items, cast to
            // basket or right-list items by showEnum.
            GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Clear();

            if (showEnum == BigShowPhotoFromEnum.Basket)
            {
                foreach (BasketPhoto photo in selectedItemCollection)
                {
                    GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Add(photo.PhotoProperty);
                }
            }
            else
            {
                foreach (RightShowPhoto photo in selectedItemCollection)
                {
                    GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Add(photo.PhotoProperty);
                }
            }

            Size photosize = new Size(0,0);
            // Goes through the main window's instance, so the load, focus and download act on that
            // control.
            photosize = GlobalManager.g_MainWindow.RightDisplayPhotoControl.InitShowImage(index);
            GlobalManager.g_MainWindow.RightDisplayPhotoControl.Focus();
            GlobalManager.g_MainWindow.RightDisplayPhotoControl.DownloadMF(photosize);
        }

        /// <summary>
        /// Callback from the show animation; it does nothing if the control was closed before the
        /// animation finished.
        /// </summary>
        public static void AnimationCompleted()
        {
        	if(IsHideControl == false)
        	{
	            GlobalManager.g_MainWindow.ShowImageTitleInfo = ShowImageTitleInfoEnum.DisplayBigPhoto;
	            GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.SHOWBIGPIC;
            }
        }

        #endregion

        #region Button Event function
        /// <summary>
        /// The repeat buttons use the same paced zoom as the arrow keys.
        /// </summary>
        private void RepeatZoomInPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            StopAutoPlay();
            ProcessZoomInKeyDown();
        }

        private void RepeatZoomOutPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            StopAutoPlay();
            ProcessZoomOutKeyDown();
        }
        #endregion

        #region auto play related function
        private void AutoPlayButton_Click(object sender, RoutedEventArgs e)
        {
            PART_BorderSliderBackground.Visibility = Visibility.Hidden;
            ProcessAutoPlayClick();
        }

        /// <summary>
        /// Space and the play button share this toggle.
        /// </summary>
        private void ProcessAutoPlayClick()
        {
            if (bStopAutoPlay)
            {
                StartAutoPlay();
            }
            else
            {
                StopAutoPlay();
            }
        }

        /// <summary>
        /// Each tick discards the finished timer and calls StartAutoPlay, which shows the next
        /// photo and arms a new 2 s timer, so the slide show is a chain of single steps.
        /// </summary>
        private void OnTimerAutoPlay(object sender, EventArgs e)
        {
            if (null != m_timerAutoPlay)
            {
                try
                {
                    m_timerAutoPlay.Stop();
                    m_timerAutoPlay = null;
                }
                catch (Exception)
                {
                }
            }
            bStopAutoPlay = true;
            StartAutoPlay();
        }

        /// <summary>
        /// Also works when nothing is playing, only resetting the flag and the button. The button
        /// is checked while stopped and unchecked while playing.
        /// </summary>
        private void StopAutoPlay()
        {
            if (null != m_timerAutoPlay)
            {
                try
                {
                    m_timerAutoPlay.Stop();
                    m_timerAutoPlay = null;
                }
                catch (Exception)
                {
                }
            }
            bStopAutoPlay = true;
            AutoPlayButton.IsChecked = true;
        }

        /// <summary>
        /// Moves on immediately, then waits 2 s for the next step.
        /// </summary>
        private void StartAutoPlay()
        {
            DisplayNextPhoto();

            AutoPlayButton.IsChecked = false;
            m_timerAutoPlay = new DispatcherTimer();
            m_timerAutoPlay.Tick += new EventHandler(OnTimerAutoPlay);
            m_timerAutoPlay.Interval = TimeSpan.FromSeconds(dAutoPlayInterval);
            m_timerAutoPlay.Start();
            bStopAutoPlay = false;
        }
        #endregion

        /// <summary>
        /// A double-click anywhere on the control stops a running image animation and closes with
        /// animation and list focus.
        /// </summary>
        private void DisplayPhotoControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (ShowImage.CanAnimation())
                {
                    ShowImage.StopAnimation();
                }
                CloseDisplayPhotoControl(true,true);
            }
        }
        #region ShowPhoto Control Related
		/// <summary>
		/// Leaves the big-photo view: cancels a running show animation, marks the control hidden
		/// for AnimationCompleted, restores the previous right-pane view, stops the slide show and
		/// forgets download errors. It then optionally plays the hide animation and refocuses the
		/// list, resets the overlays and empties the shared collection.
		/// </summary>
		public void CloseDisplayPhotoControl(bool IsNeedAnimation, bool IsNeedFocus)
        {
	        GlobalManager.g_ShowBigPhotoGridAnimation.StopShowWindowAnimation();
	        DisplayPhotoControl.IsHideControl = true;

            // Closing never lands back on the big-photo view.
            if (m_PreviewMainWindowRightShowType == MainWindowRightShowTypeEnum.SHOWBIGPIC)
            {
                m_PreviewMainWindowRightShowType = MainWindowRightShowTypeEnum.LOCALALBUM;
            }
            GlobalManager.g_MainWindow.MainWindowRightShowType = m_PreviewMainWindowRightShowType;
	        GlobalManager.g_MainWindow.ShowImageTitleInfo = ShowImageTitleInfoEnum.Normal;
	        this.StopAutoPlay();
	        DownloadMFErrorPhotoIDList.Clear();
            // The hide animation runs only when asked and when the control's opacity is above 0.
            if (IsNeedAnimation && GlobalManager.g_MainWindow.RightDisplayPhotoControl.Opacity > 0)
            {
                GlobalManager.g_ShowBigPhotoGridAnimation.HideWindowAnimation();
            }
            if (IsNeedFocus)
            {
                NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.SetSelectedItemFocus();
            }
            ImageBrokenCanvas.Visibility = Visibility.Hidden;
            ShowImageScrollView.Visibility = Visibility.Visible;
            ShowImage.StopAnimation();
            // Emptying the collection leaves navigation with nothing to show until
            // DisplaySelectedPhoto refills it.
            GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Clear();
            PART_DeletePhotoBorder.Visibility = Visibility.Hidden;
            GlobalManager.g_MainWindow.RightDisplayPhotoControl.Visibility = Visibility.Hidden;
        }
		
//////////////////////////////////
//////
////// ImageBroke Canvas  -- Image not exist associate
//////
        private void ImageBrokenCanvas_MouseMove(object sender, MouseEventArgs e)
        {
	        // Over the broken-image canvas, the left third shows the previous-photo cursor and the
	        // right third the next-photo cursor; at width 900 that is x below 300 or above 600.
	        if(ImageBrokenCanvas.Visibility == Visibility.Visible)
	        {
		        Point p = e.GetPosition(ImageBrokenCanvas);
		        if(p.X < (ImageBrokenCanvas.ActualWidth / 3))
		        {
			        this.Cursor = PreCursor;
		        }
		        else if( p.X > (ImageBrokenCanvas.ActualWidth * 2/ 3))
		        {
			        this.Cursor = NextCursor;
		        }
		        else
		        {
			        this.Cursor = Cursors.Arrow;
		        }
	        }
        }

        /// <summary>
        /// A single click in the left or right third navigates; the release is marked handled even
        /// in the middle third.
        /// </summary>
        private void ImageBrokenCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
	        if(ImageBrokenCanvas.Visibility == Visibility.Visible && e.ClickCount == 1)
	        {
		        Point p = e.GetPosition(ImageBrokenCanvas);
		        if(p.X < (ImageBrokenCanvas.ActualWidth / 3))
		        {
			        DisplayPrePhoto();
		        }
		        else if( p.X > (ImageBrokenCanvas.ActualWidth * 2/ 3))
		        {
			        DisplayNextPhoto();
		        }
                e.Handled = true;
	        }
        }
	
	    /// <summary>
	    /// Failure view: broken canvas visible, scroll view hidden and right pane marked
	    /// SHOWBIGPICERROR.
	    /// </summary>
	    private void ImageBrokenCanvas_Show()
	    {
		    ImageBrokenCanvas.Visibility = Visibility.Visible;
		    GlobalManager.g_MainWindow.MainWindowRightShowType = MainWindowRightShowTypeEnum.SHOWBIGPICERROR;
		    ShowImageScrollView.Visibility = Visibility.Hidden ;
	    }

        #endregion

        #region delete function

        /// <summary>
        /// Deletion depends on the source. Basket photos are removed from the basket, and network
        /// photos go through an asynchronous request and are removed later in
        /// ProcessDeleteNetAlbumPhotoSuccess. Local photos need a confirmed file deletion, and
        /// other album types do nothing.
        /// </summary>
        private void DeletePhotoButton_Click(object sender, RoutedEventArgs e)
        {
            StopAutoPlay();
            PART_BorderSliderBackground.Visibility = Visibility.Hidden;
            if (GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count <= 0)
            {
		        return;
	        }
	
            if (this.m_BigShowPhotoFromEnum == BigShowPhotoFromEnum.Basket)
            {
                FManagerDatas.s_PhotosBasketDataSource.RemovePhotoAsOther(m_ShowPhoto);
            }
            else
            {
                if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
                {
                    DeleteNetAlbumPhoto();
                    return;
                }
                
                if (FManagerDatas.s_lstPhotosShow.AlbumType != AlbumType.Local || !DeleteLocalFolderFile())
                {
                    return;
                }
            }

            // After removal CurrentIndex is kept, so the following photo moves into the same slot;
            // past the end it wraps to 0. An emptied list closes the view without list focus.
            GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Remove(m_ShowPhoto);
            
            if (GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count > 0)
            {
                if ((GlobalManager.g_DisplayPhotoCollection.CurrentIndex >= GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count) ||
                    (GlobalManager.g_DisplayPhotoCollection.CurrentIndex < 0))
                {
                    GlobalManager.g_DisplayPhotoCollection.CurrentIndex = 0;
                }
                DisplayPhoto();
            }
            else
            {
                CloseDisplayPhotoControl(true, false);
            }
        }

        /// <summary>
        /// Returns false when the user cancels or closes the box; on OK it shows the deleting
        /// message and sends the delete request with the shown photo's ID.
        /// </summary>
        private bool DeleteNetAlbumPhoto()
        {
            MsgBoxWindow msgBox = new MsgBoxWindow(PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DelPhoto_Caption"),
                PhoebeGlobalUtil.GetStringByID("SID_NetAlbum_DelPhoto_Info"), 
                string.Empty, 
                string.Empty, 
                string.Empty,
                PhoebeGlobalUtil.GetStringByID("SID_Public_OK"),
                PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));

            msgBox.Owner = Application.Current.MainWindow;

            msgBox.SetMsgBoxIcon(MsgBoxWindowType.Normal);
            msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_ONE);
            bool? result = msgBox.ShowMsgBox(true);

            if (result == false || result == null)
            {
                return false;
	        }

            this.ShowDeleteNetAlbumBorder(true, PhoebeGlobalUtil.GetStringByID("SID_DisplayBigPhotoControl_DeletingPhotoTip"));

            long albumID = PhoebeGlobalUtil.StringToLong(FManagerDatas.s_lstPhotosShow.ID);
            NetAlbumNormalHelper.UniqueInstance.DeletePhotoList(OperationType.DeleteNetAlbumPhotoFromShowBigPhoto, albumID, m_ShowPhoto.PhotoIDProperty.ToString(), string.Empty);
            return true;
        }

        /// <summary>
        /// Success callback; the photo is looked up before switching to the UI thread, and an
        /// unknown ID does nothing. Otherwise the photo is removed and an empty list closes the
        /// view. If photos remain, CurrentIndex advances by one with wrap to 0, so deleting index 2
        /// of 5 leaves 4 photos and shows index 3.
        /// </summary>
        public void ProcessDeleteNetAlbumPhotoSuccess(long photoID)
        {
            Photo deletePhoto = GlobalManager.g_DisplayPhotoCollection.FindPhoto(photoID);
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal,
                    (ThreadStart)delegate()
                    {
                        if (deletePhoto != null)
                        {
                            GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Remove(deletePhoto);
                            if (GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count == 0)
                            {
                                CloseDisplayPhotoControl(true, false);
                            }
                            else
                            {
                                GlobalManager.g_DisplayPhotoCollection.CurrentIndex++;
                                if ((GlobalManager.g_DisplayPhotoCollection.CurrentIndex >= GlobalManager.g_DisplayPhotoCollection.PhotoCollection.Count) ||
                                    (GlobalManager.g_DisplayPhotoCollection.CurrentIndex < 0))
                                {
                                    GlobalManager.g_DisplayPhotoCollection.CurrentIndex = 0;
                                }
                                DisplayPhoto();

                                this.ShowDeleteNetAlbumBorder(false, string.Empty);
                            }
                        }
                    }
                );
            }
        }
	
        /// <summary>
        /// Failure callback for the shown photo: shows the error text, which the timer hides 1.2 s
        /// later.
        /// </summary>
        public void ProcessDeleteNetAlbumProcessError(long photoID)
        {
            if (photoID == m_ShowPhoto.PhotoIDProperty)
            {
                this.ShowDeleteNetAlbumBorder(true, PhoebeGlobalUtil.GetStringByID("SID_DisplayBigPhotoControl_DeletePhotoErrorTip"));
                m_timerDeleteNetAlbumError.Start();
	        }
        }

        /// <summary>
        /// Same pattern as ShowDownloadBorder but for the delete overlay, which is shown only for
        /// network album lists.
        /// </summary>
        private void ShowDeleteNetAlbumBorder(bool IsShow, string sText)
        {
            if (Application.Current != null)
            {
                PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal,
                    (ThreadStart)delegate()
                    {
                        if (FManagerDatas.s_lstPhotosShow.AlbumType == AlbumType.NetAlbum)
                        {
                            this.Part_DeletePhotoTextBlock.Text = sText;
                            if (IsShow)
                            {
                                PART_DeletePhotoBorder.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                PART_DeletePhotoBorder.Visibility = Visibility.Hidden;
                            }
				        }
				        else
				        {					
					        this.PART_DeletePhotoBorder.Visibility = Visibility.Hidden ;
				        }
			        }
		        );
	        }
        }

        private void OnTimerDeleteNetAlbumTick(object sender, EventArgs e)
        {
            m_timerDeleteNetAlbumError.Stop();
            this.ShowDeleteNetAlbumBorder(false,string.Empty);
        }

        /// <summary>
        /// There are three choices: button one moves the file to the recycle bin, button two
        /// deletes completely, and button three, focused by default, cancels. Deletion runs on a
        /// new thread with a flag that is true for the recycle-bin choice. True is returned once
        /// the thread starts, before the file is gone.
        /// </summary>
        private bool DeleteLocalFolderFile()
        {
            MsgBoxWindow msgBox = new MsgBoxWindow(
                string.Empty,
                PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_DelPhotoFromDisk_Confirm_Descript"), 
                string.Empty, 
                string.Empty, 
                string.Empty,
                PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_ThroughToRecycleBin"),
                PhoebeGlobalUtil.GetStringByID("SID_LocalFolder_CompletelyDelete"),
                PhoebeGlobalUtil.GetStringByID("SID_Public_Cancel"));

            msgBox.Owner = Application.Current.MainWindow;

            msgBox.SetMsgBoxIcon(MsgBoxWindowType.Normal);
            msgBox.SetFocusBtn(MsgBoxWindowFocusBtnIndex.FB_BUTTON_THREE);
            msgBox.ShowMsgBox(true);
            
            if (msgBox.ResultInDetail == MsgBoxWindowResults.RESULT_BUTTON_THREE)
            {
                return false;
            }

            // Without a matching right-list item nothing is deleted.
            RightShowPhoto photo = PhotoCombinObjectManager.UniqueInstance.GetRightPhoto(m_ShowPhoto);
            if (photo == null)
            {
                return false;
            }

            List<RightShowPhoto> selectPhotosList = new List<RightShowPhoto>();
            selectPhotosList.Add(photo);
            Thread thread = new Thread(delegate()
            {
                LocalFolderManage.DeleteFileBySelect(selectPhotosList
                    , FManagerDatas.s_lstPhotosShow.AlbumType
                    , FManagerDatas.s_lstPhotosShow.ID
                    , msgBox.ResultInDetail == MsgBoxWindowResults.RESULT_BUTTON_ONE);
            });

            thread.Start();
            return true;
        }

        #endregion

        #region Adaption and Original function

        /// <summary>
        /// Toggles between fitted and actual size. From fitted it jumps to 100 percent; from actual
        /// size it reloads the photo through DisplayPhoto, which returns to the fitted scale.
        /// </summary>
        private void AdaptionPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            StopAutoPlay();
            PART_BorderSliderBackground.Visibility = Visibility.Hidden;
            if (m_IsAdaptionPhotoShow)
            {
                m_IsAdaptionPhotoShow = false;
                AdaptionPhotoButton.ToolTip = PhoebeGlobalUtil.GetStringByID("SID_DisplayBigPhotoControl_AdaptionTip");
                ShowZoomScaleTextBlock(m_PhotoHundredScale);
                this.DisplayZoomInPhoto(m_PhotoHundredScale);
                m_dCurrentScale = m_PhotoHundredScale;
            }
            else
            {
                m_IsAdaptionPhotoShow = true;
                AdaptionPhotoButton.ToolTip = PhoebeGlobalUtil.GetStringByID("SID_DisplayBigPhotoControl_OrginPhotoTip");
                DisplayPhoto();

            }
        }
        #endregion

        #region ShowImageGrid mouse process

        private void ShowImageGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ProcessHideSlider();
        }

        /// <summary>
        /// Pressing the zoom button only opens the slider popup.
        /// </summary>
        private void ZoomButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PART_BorderSliderBackground.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// While dragging with the popup open, the pointer height is mapped onto the value range: y
        /// 0 gives 1200, y 38 gives 600 (400 percent), y 76 gives 0. Positions outside the slider
        /// bounds are ignored.
        /// </summary>
        private void PART_ZoomSlider_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bIsSliderLeftMouseDown)
            {
                if (PART_BorderSliderBackground.Visibility == Visibility.Visible)
                {
                    Point p = MouseUtilities.GetMousePosition(PART_ZoomSlider);

                    if (VisualTreeHelper.GetDescendantBounds(PART_ZoomSlider).Contains(p))
                    {
                        PART_ZoomSlider.Value = (m_SliedHeight - p.Y) / m_SliedHeight * m_SliderMaxValue;
                    }

                }
            }
        }

        /// <summary>
        /// The release that ends the press which opened the popup only ends the drag; later
        /// releases outside the slider bounds close the popup.
        /// </summary>
        void PART_ZoomSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point p;
            p = MouseUtilities.GetMousePosition(PART_ZoomSlider);

            Rect rt;
            rt = VisualTreeHelper.GetDescendantBounds(PART_ZoomSlider);

            if (m_bIsFirstSliderShow)
            {
                m_bIsFirstSliderShow = false;
                m_bIsSliderLeftMouseDown = false;
                return;
            }
            else
            {
                if (!rt.Contains(p))
                {
                    ProcessHideSlider();
                }
            }

            if (m_bIsSliderLeftMouseDown)
            {
                m_bIsSliderLeftMouseDown = false;
            }
        }

        private void PART_ZoomSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ProcessZoomSliderMouseLeftButtonDown();
        }

        private void PART_ZoomSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ProcessZoomSliderMouseLeftButtonDown();
        }

        /// <summary>
        /// Opens the popup at the current scale. Setting the value raises ValueChanged and
        /// reapplies the zoom, so a fractional scale is rounded through the slider mapping. Both
        /// margins are then placed and the mouse is captured so moves outside the slider still
        /// arrive.
        /// </summary>
        private void ProcessZoomSliderMouseLeftButtonDown()
        {
            this.StopAutoPlay();
            PART_BorderSliderBackground.Visibility = Visibility.Visible;
            PART_ZoomSlider.Visibility = Visibility.Visible;
            PART_ZoomSlider.Value = CalculateSliderValue();
            CalculateSliderBorderMargin();
            CalculateSliderMargin();
            PART_ZoomSlider.Focus();
            PART_ZoomSlider.CaptureMouse();
            m_bIsSliderLeftMouseDown = true;
            m_bIsFirstSliderShow = true;
            m_pLeftSliderButtonDown = MouseUtilities.GetMousePosition(PART_ZoomSlider);
        }
        /// <summary>
        /// Turns a slider value into a scale and applies it; 100 percent and above use the zoom-in
        /// path centered on the canvas.
        /// </summary>
        void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_dCurrentScale = this.CalculateCurrentScale(e.NewValue);
            if (m_dCurrentScale >= m_PhotoHundredScale)
            {
                this.DisplayZoomInPhoto(m_dCurrentScale);
            }
            else
            {
                this.DisplayZoomOutPhoto(m_dCurrentScale);
            }
            CalculateSliderBorderMargin();
        }

        /// <summary>
        /// Releases capture and hides the popup, ending any drag.
        /// </summary>
        private void ProcessHideSlider()
        {
            PART_ZoomSlider.ReleaseMouseCapture();
            PART_BorderSliderBackground.Visibility = Visibility.Hidden;
            m_bIsSliderLeftMouseDown = false;
        }

        /// <summary>
        /// Two-part mapping where 300 is 100 percent. Above 300 one unit is one percent (500 gives
        /// 300, 1200 gives 1000). Below 300 three units make one percent, and a value that is not a
        /// multiple of three adds one, e.g. 150 gives 50 and 151 about 51.3. The result is never
        /// below 1.
        /// </summary>
        public double CalculateCurrentScale(double dSliderValue)
        {
            if (dSliderValue == 300)
            {
                return 100;
            }
            else if (dSliderValue > 300)
            {
                return dSliderValue - 200;
            }
            else
            {
                double dRet = 1;
                if (dSliderValue % 3.0 == 0.0)
                {
                    dRet = dSliderValue / 3;
                }
                else
                {
                    dRet = dSliderValue / 3 + 1;
                }


                if (dRet < 1)
                {
                    dRet = 1;
                }
                return dRet;
            }
        }

        /// <summary>
        /// Inverse of CalculateCurrentScale on the integer part of the scale: 50 percent gives 150,
        /// 250 gives 450, anything from 1000 up gives 1200, and a zero result below 100 becomes 1.
        /// </summary>
        private int CalculateSliderValue()
        {
            int iRet = 300;
            if (m_dCurrentScale == 100)
            {
                return iRet;
            }
            else if (m_dCurrentScale < 100)
            {
                iRet = (int)m_dCurrentScale * 3;
                if (iRet <= 0)
                {
                    return 1;
                }
                return iRet;
            }
            else
            {
                iRet = (int)m_dCurrentScale + 200;
                if (iRet >= 1200)
                {
                    return 1200;
                }
                return iRet;
            }
        }


        //calcute the slider border's margin
        private void CalculateSliderBorderMargin()
        {
            // The fill's top edge follows the value: at 300 the position is 76*300/1200 = 19
            // pixels, giving a top margin of 57.
            double dSilderPos = m_SliedHeight * PART_ZoomSlider.Value / m_SliderMaxValue;

            if (PART_ZoomSlider.m_FillSilderBorder != null)
            {
                PART_ZoomSlider.m_FillSilderBorder.Margin = new Thickness(0, m_SliedHeight - dSilderPos, 0, 0);
            }
        }

        //clacutle the slider's margin, aslo call as: PART_BorderSliderBackground's margin
        private void CalculateSliderMargin()
        {
            // The popup's bottom margin is 73 - position - 4, e.g. 50 at value 300, and its left
            // margin is fixed at -225.
            double dSilderPos = m_SliedHeight * PART_ZoomSlider.Value / m_SliderMaxValue;
            double dSilderMargin = m_ToolBarTotalHight - dSilderPos - m_SliderBorderHeight / 2;
            
            PART_BorderSliderBackground.Margin = new Thickness(-225, 0, 0, dSilderMargin);
        }
        #endregion

        #region Movie
        /// <summary>
        /// Shows the button grid only while the point is inside a hot zone around it. The zone is
        /// the grid's bounds (306x24 when no bounds are available yet) centered horizontally near
        /// the canvas bottom and padded by 20 on each side. Canvas 1000x672 with bottom margin 10
        /// gives a zone at (327, 618) of size 346x64.
        /// </summary>
        public void DisplayButtonGrid(Point p)
        {
            Rect rt;
            rt = VisualTreeHelper.GetDescendantBounds(PART_ShowButtonGrid);
            if (rt.IsEmpty)
            {
                rt = new Rect(0, 0, 306, 24);
            }
            Thickness th = PART_ShowButtonGrid.Margin;
            double dTopMargin = m_iCanvasHeight - th.Bottom - rt.Height - m_dShowButtomBlackWidth;
            double dLeftMargin = (m_iCanvasWidth - rt.Width) / 2 - m_dShowButtomBlackWidth;
            Rect rtBackGround = new Rect(dLeftMargin, dTopMargin, rt.Width + m_dShowButtomBlackWidth * 2, rt.Height + m_dShowButtomBlackWidth * 2);
            if (rtBackGround.Contains(p))
            {
                PART_ShowButtonGrid.Visibility = Visibility.Visible;
            }
            else
            {
                PART_ShowButtonGrid.Visibility = Visibility.Hidden;
            }
        }
        #endregion
    }
}
