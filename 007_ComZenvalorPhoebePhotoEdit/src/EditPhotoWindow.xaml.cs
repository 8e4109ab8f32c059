/*
 * Hosts a crop editor for one photo: the image sits on a draggable, rotatable canvas behind a
 * fixed crop rectangle framed by a mask. The user zooms with a slider, turns the image in quarter
 * steps, or switches to a fit-whole-image mode in which radiobtncheckSign is true. On load, Init
 * sizes the mask and rectangle from StatePhotoRuly, picks the image source and replays the last
 * saved state. ArrangeSliderControl and ArrangeImageControl share the slider's percent value and
 * the base size from AdjustImageControlSize. Rotations run through StartRotateStoryBoard, whose
 * completion handler continues the layout according to rotateOpra, and OK turns the on-screen
 * geometry into the photo's PhotoState through GetCropStatebyUser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;
using System.Windows.Resources;
using System.Windows.Interop;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.Communication;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public partial class EditPhotoWindow : AnimationWindow
    {
        /// <summary>
        /// Keeps the given CropPhoto as the photo being edited. The field initializer's default
        /// instance is replaced here, so every later read of m_currentCropPhoto sees the caller's
        /// object.
        /// </summary>
        public EditPhotoWindow(CropPhoto croppedPhoto)
        {
            InitializeComponent();
            m_currentCropPhoto = croppedPhoto;
        }

        /// <summary>
        /// The canvas RenderTransform group, set in Init. Index 0 must be the ScaleTransform and
        /// index 3 the RotateTransform, because Init, GetCropStatebyUser and the storyboard
        /// property paths all address the children by those positions.
        /// </summary>
        private TransformGroup m_Canvastransgrop = null;
        /// <summary>
        /// The same RotateTransform object that EditCanvasControl.m_rotateTranform holds, so the
        /// window and the canvas read one angle. It stays null until Init runs, and
        /// StartRotateStoryBoard does nothing while it is null.
        /// </summary>
        private RotateTransform m_CanvasrotateTranform = null;
        /// <summary>
        /// True while fit-whole-image mode is active. Save_Click and Cut_Click use it to ignore
        /// repeated clicks, and GetCropStatebyUser uses it to choose which kind of state to record.
        /// </summary>
        public Boolean radiobtncheckSign = false;
        private CropPhoto m_currentCropPhoto = new CropPhoto();
        /// <summary>
        /// Set just before each StartRotateStoryBoard call and read in CanvasSb_Completed to decide
        /// which layout step follows the finished animation.
        /// </summary>
        private RotatebyOper rotateOpra;
        /// <summary>
        /// Cleared by ArrangeSliderControl before it changes the slider in code.
        /// slider_ValueChanged then skips one rescale and sets the flag back to true.
        /// </summary>
        private Boolean bSilderChangebyUser = true;

        #region Listener

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Reads the crop geometry into the photo's state with isbyOKBtn true, so
            // fit-whole-image mode is stored as BLANKSPACECROPPED. CropbyUser then receives that
            // updated state.
            GetCropStatebyUser(m_currentCropPhoto.CropPhotoState, true);
            m_currentCropPhoto.CropbyUser(m_currentCropPhoto.CropPhotoState);
            this.IsOKButtonProperty = true;
            this.HideWindowAnimation();
        }

        private void Cancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            this.IsOKButtonProperty = false;
            this.HideWindowAnimation();
        }

        private void Close_Btn_Click(object sender, RoutedEventArgs e)
        {
            this.IsOKButtonProperty = false;
            this.HideWindowAnimation();
        }

        /// <summary>
        /// Enters fit-whole-image mode. Zoom, turning and dragging are locked, and the flag is set
        /// before GetCropStatebyUser, so its fit-mode branch records angle, ratio and positions
        /// without changing CroppedState.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (radiobtncheckSign == true)
                return;
            EditSliderControl.IsEnabled = false;
            turnLeft.IsEnabled = false;
            turnRight.IsEnabled = false;
            EditCanvasControl.AllowDragging = false;
            radiobtncheckSign = true;
            GetCropStatebyUser(m_currentCropPhoto.CropPhotoState, false);
            // A turned image is first animated back to 0 degrees by rotating it by minus its
            // current angle. CanvasSb_Completed then lays it out with UPDATE_ALL, because
            // rotateOpra is BlankSpace. An unturned image is laid out at once.
            if (m_CanvasrotateTranform != null && m_CanvasrotateTranform.Angle != 0)
            {
                rotateOpra = RotatebyOper.BlankSpace;
                StartRotateStoryBoard(-m_CanvasrotateTranform.Angle);
                return;
            }
            ArrangeImageControl(OperateType.UPDATE_ALL);
        }

        /// <summary>
        /// Leaves fit-whole-image mode and re-enables the controls.
        /// RefreshWindowArrangebylastState(true) restores the zoom layout from the state Save_Click
        /// recorded, or from the default if the state is BLANKSPACECROPPED.
        /// </summary>
        private void Cut_Click(object sender, RoutedEventArgs e)
        {
            if (radiobtncheckSign == false)
                return;
            EditSliderControl.IsEnabled = true;
            turnLeft.IsEnabled = true;
            turnRight.IsEnabled = true;
            EditCanvasControl.AllowDragging = true;
            RefreshWindowArrangebylastState(true);
            radiobtncheckSign = false;
        }

        private void TurnLeftBtn_click(object sender, RoutedEventArgs e)
        {
            // A turn is accepted only when the angle is a multiple of 90. While a storyboard is
            // moving the angle through intermediate values, clicks are ignored.
            if (m_CanvasrotateTranform.Angle % 90 != 0)
                return;
            rotateOpra = RotatebyOper.RotateBtn;
            StartRotateStoryBoard(-90);
        }

        private void TurnRightBtn_click(object sender, RoutedEventArgs e)
        {
            if (m_CanvasrotateTranform.Angle % 90 != 0)
                return;
            rotateOpra = RotatebyOper.RotateBtn;
            StartRotateStoryBoard(90);
        }

        /// <summary>
        /// Both this handler and Mask_Loaded run Init. Any exception is only logged, so a failed
        /// Init leaves the window open.
        /// </summary>
        private void EditWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Init();
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
            }
        }

        /// <summary>
        /// The image is decoded from OriPhotoPath first to read its pixel size. For a net-album
        /// photo whose file is under 750 pixels on both sides while OriSize is over 750 on either
        /// side, a larger version is wanted.
        /// </summary>
        private void SetImageSource()
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(this.m_currentCropPhoto.OriPhotoPath);
            image.EndInit();
            if ((this.m_currentCropPhoto.OriAlbumType == AlbumType.NetAlbum) && ((image.PixelWidth < 750) && (image.PixelHeight < 750)))
            {
                if ((this.m_currentCropPhoto.OriSize.Width > 750) || (this.m_currentCropPhoto.OriSize.Height > 750))
                {
                    // A non-empty cache attribute on the photo's node is used as the image path
                    // directly.
                    string netAlbumPhotoNodeAttribute = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(this.m_currentCropPhoto.oriPhotoNetId, XmlConstStringDefine.sNet_PhotoElement_MFCACHEAttribute);
                    if (!string.IsNullOrEmpty(netAlbumPhotoNodeAttribute))
                    {
                        this.AddImageSource(netAlbumPhotoNodeAttribute);
                    }
                    else
                    {
                        // Without a cached copy, a download from the node's URL attribute is
                        // started into the user cache folder. Meanwhile the small local file is
                        // shown, and DownLoadFinished or DownLoadError replace or re-set the
                        // source later.
                        string sDownloadPath = NetAlbumDataOperations.GetNetAlbumPhotoNodeAttribute(this.m_currentCropPhoto.oriPhotoNetId, XmlConstStringDefine.sNet_PhotoElement_MFURLAttribute);
                        string cropPhotoSavedDir = string.Empty;
                        cropPhotoSavedDir = CommunicationUtil.GetUserCacheFolder();
                        string cropPhotoPathtobeset = "";
                        long lAlbumNetId = NetAlbumDataOperations.GetAlbumIDFromPhotoID(this.m_currentCropPhoto.oriPhotoNetId);
                        NetAlbumBackgroundDownloadHelper.DownSinglePhotoFromAlbum(sDownloadPath, OperationType.CropPhotoToDownload, lAlbumNetId, this.m_currentCropPhoto.oriPhotoNetId, cropPhotoSavedDir, cropPhotoPathtobeset, new GlobalDelegateWithPostArgs(this.DownLoadFinished), new GlobalDelegateWithPostArgs(this.DownLoadError));
                        this.AddImageSource(this.m_currentCropPhoto.OriPhotoPath);
                    }
                    // The net-album case returns without assigning the decoded image, because
                    // AddImageSource has already set or will set the source.
                    return;
                }
            }
            this.EditImageControl.Source = image;
        }

        /// <summary>
        /// Builds a new BitmapImage for the path inside a delegate passed to Invoke_s with the
        /// application dispatcher at Normal priority, so the image control is assigned through the
        /// UI dispatcher. This makes it usable from the download callbacks.
        /// </summary>
        private void AddImageSource(string path)
        {
            PhoebeGlobalUtil.Invoke_s(Application.Current.Dispatcher, DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(path);
                image.EndInit();
                this.EditImageControl.Source = image;
            }));
        }

        /// <summary>
        /// On a failed download the original small file stays the image source.
        /// </summary>
        private void DownLoadError(DelegateBasePostArgs cropDownloadPostArgs)
        {
            this.AddImageSource(this.m_currentCropPhoto.OriPhotoPath);
        }

        private void DownLoadFinished(DelegateBasePostArgs cropDownloadPostArgs)
        {
            // Only CropDownloadArgs carries the downloaded path. Other argument types leave the
            // current image in place.
            if (cropDownloadPostArgs is CropDownloadArgs)
            {
                this.AddImageSource((cropDownloadPostArgs as CropDownloadArgs).m_CropDownloadPath);
            }
        }

        private void Init()
        {
            double imageRatio = this.m_currentCropPhoto.CropPhotoImage.Width / this.m_currentCropPhoto.CropPhotoImage.Height;
            // The mask borders centre a window of StatePhotoRuly size inside imageGrid. For
            // example, a 600x400 grid and a 300x200 rectangle give thicknesses of 150 and 100.
            double maskHorizontal = (this.imageGrid.Width - this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width) / 2.0;
            double maskVertical = (this.imageGrid.Height - this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height) / 2.0;
            this.Mask.BorderThickness = new Thickness(maskHorizontal, maskVertical, maskHorizontal, maskVertical);
            this.EditRectangle.Height = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
            this.EditRectangle.Width = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width;
            this.EditCanvasControl.m_photoRuly = this.m_currentCropPhoto.CropPhotoState.StatePhotoRuly;
            this.m_Canvastransgrop = this.EditCanvasControl.RenderTransform as TransformGroup;
            // Shares the canvas's fourth transform child with the canvas control so that dragging
            // code and this window see the same rotation.
            this.EditCanvasControl.m_rotateTranform = this.m_Canvastransgrop.Children[3] as RotateTransform;
            this.m_CanvasrotateTranform = this.EditCanvasControl.m_rotateTranform;
            // With no original path there is nothing to show, so the window closes before any
            // image or layout work.
            if (this.m_currentCropPhoto.OriPhotoPath == null)
            {
                base.Close();
            }
            else
            {
                this.SetImageSource();
                // Restores the previous edit only after the source is set. The saved positions are
                // applied to the image control by the arrange methods.
                this.RefreshWindowArrangebylastState(false);
            }
        }

        /// <summary>
        /// Runs a 0.2 second animation that turns the canvas by angle degrees from its current
        /// angle and zooms its scale from 0.5 to 1.0. Completion goes to CanvasSb_Completed.
        /// </summary>
        public void StartRotateStoryBoard(double angle)
        {

            Duration duration = new Duration(TimeSpan.FromSeconds(0.2));
            DoubleAnimation rotateAnimation = new DoubleAnimation();
            DoubleAnimation scaleXAnimation = new DoubleAnimation();
            DoubleAnimation scaleYAnimation = new DoubleAnimation();
            rotateAnimation.Duration = duration;
            scaleXAnimation.Duration = duration;
            scaleYAnimation.Duration = duration;

            Storyboard storyboard = new Storyboard();
            storyboard.Duration = duration;
            storyboard.Completed += new global::System.EventHandler(this.CanvasSb_Completed);
            storyboard.Children.Add(rotateAnimation);
            storyboard.Children.Add(scaleXAnimation);
            storyboard.Children.Add(scaleYAnimation);
            Storyboard.SetTargetName(rotateAnimation, this.EditCanvasControl.Name);
            Storyboard.SetTargetName(scaleXAnimation, this.EditCanvasControl.Name);
            Storyboard.SetTargetName(scaleYAnimation, this.EditCanvasControl.Name);
            // Property paths address the TransformGroup children by index: 3 for the rotation and
            // 0 for the scale. They must match the canvas's transform layout in the XAML.
            Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(RotateTransform.Angle)", new object[0]));
            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)", new object[0]));
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)", new object[0]));
            if (this.m_CanvasrotateTranform != null)
            {

                // From and To are truncated to whole degrees. An angle of 12.7 starts the
                // animation at 12, so later modulo checks on the angle see integers.
                rotateAnimation.From = new double?((int)(0.0 + this.m_CanvasrotateTranform.Angle));
                rotateAnimation.To = new double?((int)(angle + this.m_CanvasrotateTranform.Angle));

                // Large angles are wrapped before animating. For example, a current angle of 450
                // with angle 90 becomes From 90 and To 180 instead of 450 to 540. A current angle
                // of exactly 360 wraps to 0.
                if (rotateAnimation.From >= 360)
                {
                    rotateAnimation.From = (int)rotateAnimation.From.Value % 360;
                    rotateAnimation.To = rotateAnimation.From + angle;
                }
                // The negative mirror of the wrap: -450 with angle -90 becomes From -90 and To
                // -180.
                if (rotateAnimation.From <= -360)
                {
                    rotateAnimation.From = (int)rotateAnimation.From.Value % -360;
                    rotateAnimation.To = rotateAnimation.From + angle;
                }
                scaleXAnimation.From = 0.5;
                scaleYAnimation.From = 0.5;
                scaleYAnimation.To = 1.0;
                scaleXAnimation.To = 1.0;
                // Started as controllable on this window. With the default hold-end fill, the
                // RotateTransform's Angle keeps the To value after completion, and the turn
                // buttons and GetCropStatebyUser read that value.
                storyboard.Begin(this, true);
            }
        }

        private void CanvasSb_Completed(object sender, EventArgs e)
        {
            // After a button turn, the slider range is recomputed first so that
            // ArrangeImageControl(UPDATE_SIZE) scales by the adjusted percent. A SecondLoad
            // animation needs no follow-up, because RefreshWindowArrangebylastState lays out the
            // image itself.
            if (rotateOpra == RotatebyOper.RotateBtn)
            {
                ArrangeSliderControl(OperateType.UPDATE_SIZE, 0);
                ArrangeImageControl(OperateType.UPDATE_SIZE);

            }
            else
                if (rotateOpra == RotatebyOper.BlankSpace)
                {
                    ArrangeImageControl(OperateType.UPDATE_ALL);

                }
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // EditImageControl can still be null if the slider raises ValueChanged while the XAML
            // is being loaded. A change made by ArrangeSliderControl skips exactly one rescale,
            // after which the flag is restored.
            if (EditImageControl != null && bSilderChangebyUser == true)
            {
                ArrangeImageControl(OperateType.UPDATE_SCALE);
            }
            bSilderChangebyUser = true;

        }

        #endregion

        #region CoreArrange
        /// <summary>
        /// Rebuilds the layout from the saved CroppedState. isbyCutClick is false on first load and
        /// true when leaving fit mode through Cut_Click.
        /// </summary>
        private void RefreshWindowArrangebylastState(Boolean isbyCutClick)
        {
            // A photo flagged for the not-enough-pixels tip always gets a disabled slider,
            // whichever branch follows.
            if (m_currentCropPhoto.IsNeedPixelEnoughTip == true)
                EditSliderControl.IsEnabled = false;
            if (isbyCutClick == false)
            {
                // A photo saved in fit mode reopens in fit mode: whole image shown, Save checked,
                // flag set and editing controls locked, just as after Save_Click.
                if (m_currentCropPhoto.CropPhotoState.CroppedState == CropType.BLANKSPACECROPPED)
                {
                    ArrangeSliderControl(OperateType.DEFAULT, 0);
                    ArrangeImageControl(OperateType.UPDATE_ALL);
                    Save.IsChecked = true; ;
                    radiobtncheckSign = true;
                    EditSliderControl.IsEnabled = false;
                    turnLeft.IsEnabled = false;
                    turnRight.IsEnabled = false;
                    EditCanvasControl.AllowDragging = false;
                    return;
                }
                else if (m_currentCropPhoto.CropPhotoState.CroppedState == CropType.AUTOCROPPED)
                {
                    ArrangeSliderControl(OperateType.DEFAULT, 0);
                    ArrangeImageControl(OperateType.DEFAULT);
                    return;
                }
            }
            else
            {
                // Leaving fit mode for a photo whose saved state is fit mode has no zoom state to
                // return to, so the default fill layout is used.
                if (m_currentCropPhoto.CropPhotoState.CroppedState == CropType.BLANKSPACECROPPED)
                {
                    ArrangeSliderControl(OperateType.DEFAULT, 0);
                    ArrangeImageControl(OperateType.DEFAULT);
                    return;
                }
            }
            // Other states replay the saved rotation as a SecondLoad animation from the current
            // angle, which is 0 on load or after Save_Click. Then the saved ratio, stored as a
            // fraction, is applied to the slider as a percent and used to size and place the
            // image.
            if (m_currentCropPhoto.CropPhotoState.RotateAngle % 360 != 0)
            {
                rotateOpra = RotatebyOper.SecondLoad;
                StartRotateStoryBoard(m_currentCropPhoto.CropPhotoState.RotateAngle);
            }
            ArrangeSliderControl(OperateType.UPDATE_RATIOIMAGETORECT, m_currentCropPhoto.CropPhotoState.RatiobyImageandRectangle * 100);
            ArrangeImageControl(OperateType.UPDATE_RATIOIMAGETORECT);

        }


        /// <summary>
        /// Converts the on-screen rectangle, image and canvas geometry into state.
        /// ratiobyImgandbmpSrc maps display units to original pixels; for example, an original 3000
        /// wide shown 600 wide gives 5.
        /// </summary>
        private void GetCropStatebyUser(PhotoState state, Boolean isbyOKBtn)
        {
            double relativeXofRectangletoImg = 0.0;
            double relativeYofRectangletoImg = 0.0;

            double trueCroppedImgWidth = 0.0;
            double trueCroppedImgHeight = 0.0;

            Size sizeBefore = m_currentCropPhoto.OriSize;
            double ratiobyImgandbmpSrc = sizeBefore.Width / EditImageControl.ActualWidth;

            TransformGroup tfrgroup = EditCanvasControl.RenderTransform as TransformGroup;
            RotateTransform rotatetranform = tfrgroup.Children[3] as RotateTransform;
            // The angle is truncated and reduced modulo 360, so 450 selects case 90. Angles that
            // are not multiples of 90 match no case and leave the corner at (0,0) and both sizes
            // at 0.
            double angle = ((int)rotatetranform.Angle) % 360;
            switch ((int)angle)
            {
                case 0:
                case 360:
                case -360:
                    {
                        relativeXofRectangletoImg = relativeYofRectangletoImg = 0;
                        trueCroppedImgWidth = EditRectangle.ActualWidth * ratiobyImgandbmpSrc;
                        trueCroppedImgHeight = EditRectangle.ActualHeight * ratiobyImgandbmpSrc;
                        break;
                    }
                // At 90 degrees the rectangle's top-right corner lies over the image's unrotated
                // origin side, so that corner is translated. The crop's width and height swap,
                // because the rectangle is turned against the image.
                case 90:
                case -270:
                    {
                        relativeXofRectangletoImg = EditRectangle.ActualWidth;
                        relativeYofRectangletoImg = 0;
                        trueCroppedImgWidth = EditRectangle.ActualHeight * ratiobyImgandbmpSrc;
                        trueCroppedImgHeight = EditRectangle.ActualWidth * ratiobyImgandbmpSrc;
                        break;
                    }
                // At -90 or 270 degrees the bottom-left corner is used and the dimensions swap. At
                // 180 degrees the bottom-right corner is used with the dimensions unchanged.
                case -90:
                case 270:
                    {
                        relativeXofRectangletoImg = 0;
                        relativeYofRectangletoImg = EditRectangle.ActualHeight;
                        trueCroppedImgWidth = EditRectangle.ActualHeight * ratiobyImgandbmpSrc;
                        trueCroppedImgHeight = EditRectangle.ActualWidth * ratiobyImgandbmpSrc;
                        break;
                    }
                case 180:
                case -180:
                    {
                        relativeXofRectangletoImg = EditRectangle.ActualWidth;
                        relativeYofRectangletoImg = EditRectangle.ActualHeight;
                        trueCroppedImgWidth = EditRectangle.ActualWidth * ratiobyImgandbmpSrc;
                        trueCroppedImgHeight = EditRectangle.ActualHeight * ratiobyImgandbmpSrc;
                        break;
                    }
            }
            Size ImageSize = new Size(EditImageControl.ActualWidth, EditImageControl.ActualHeight);

            // Translating the chosen corner into image coordinates gives the crop origin in the
            // image's own, unrotated axes. The reverse translation gives the image origin in
            // rectangle coordinates.
            Point relativeptImageToRect = EditRectangle.TranslatePoint(new Point(relativeXofRectangletoImg, relativeYofRectangletoImg), EditImageControl);

            Point relativeptRecToImage = EditImageControl.TranslatePoint(new Point(0, 0), EditRectangle);
            // The canvas position written by ArrangeImageControl is stored with the displayed
            // size, so UPDATE_RATIOIMAGETORECT can put the image back at the same spot.
            double propitionX = Canvas.GetLeft(EditImageControl);
            double propitionY = Canvas.GetTop(EditImageControl);

            if (radiobtncheckSign == true)
            {
                state.RotateAngle = rotatetranform.Angle;
                state.RatiobyImageandRectangle = EditSliderControl.Value / 100;
                state.RecralativetoImageX = relativeptImageToRect.X;
                state.RecralativetoImageY = relativeptImageToRect.Y;
                state.ImageralativetoRecX = relativeptRecToImage.X;
                state.ImageralativetoRecY = relativeptRecToImage.Y;
                state.RelativewithCanvasRect = new Rect(propitionX, propitionY, ImageSize.Width, ImageSize.Height);
                // Only the OK path marks fit mode as BLANKSPACECROPPED. Save_Click records the
                // geometry but keeps the previous CroppedState, which is what Cut_Click later
                // restores from.
                if (isbyOKBtn == true)
                    state.CroppedState = CropType.BLANKSPACECROPPED;
            }
            else
            {
                // In zoom mode a corner left of or above the image is clamped to 0, so the stored
                // origin is never negative.
                if (relativeptImageToRect.X < 0)
                    relativeptImageToRect.X = 0;
                if (relativeptImageToRect.Y < 0)
                    relativeptImageToRect.Y = 0;
                try
                {
                    // Crop sizes are trimmed so the crop ends at the original's edge. For example,
                    // X 100 times ratio 5 plus width 2600 gives 3100, above a width of 3000, so
                    // the width becomes 2500.
                    if ((relativeptImageToRect.X * ratiobyImgandbmpSrc + trueCroppedImgWidth) > m_currentCropPhoto.OriSize.Width)
                    {
                        trueCroppedImgWidth = m_currentCropPhoto.OriSize.Width - relativeptImageToRect.X * ratiobyImgandbmpSrc;
                    }
                    if ((relativeptImageToRect.Y * ratiobyImgandbmpSrc + trueCroppedImgHeight) > m_currentCropPhoto.OriSize.Height)
                    {
                        trueCroppedImgHeight = m_currentCropPhoto.OriSize.Height - relativeptImageToRect.Y * ratiobyImgandbmpSrc;
                    }
                    state.RecralativetoImageX = relativeptImageToRect.X;
                    state.RecralativetoImageY = relativeptImageToRect.Y;
                    state.ImageralativetoRecX = relativeptRecToImage.X;
                    state.ImageralativetoRecY = relativeptRecToImage.Y;
                    state.RelativewithCanvasRect = new Rect(propitionX, propitionY, ImageSize.Width, ImageSize.Height);
                    state.RotateAngle = rotatetranform.Angle;
                    state.RatiobyImageandRectangle = EditSliderControl.Value / 100;
                    state.CroppedState = CropType.ZOOMCROPPED;
                }
                catch (Exception e)
                {

                    string str = string.Format("editPhoto ok_click error:{0}，X:{1},Y:{2},WIDTH:{3},Height:{4},img.PixelWidth / ima.ActualWidth:{5}", e.Message, (int)relativeptImageToRect.X * ratiobyImgandbmpSrc, (int)(relativeptImageToRect.Y * ratiobyImgandbmpSrc),
                          (int)trueCroppedImgWidth, (int)trueCroppedImgHeight, ratiobyImgandbmpSrc);
                    PhoebeGlobalTrace.WriteMsgLog(str, true);
                }
            }

        }

        /// <summary>
        /// Writes the bitmap as a JPEG at quality 85, creating or overwriting filePath. It returns
        /// false and logs the message when encoding or file access throws.
        /// </summary>
        private bool SaveCropedFile(string filePath, BitmapSource cBitMap)
        {
            try
            {
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                FileStream savestream = new FileStream(filePath, FileMode.Create);
                encoder.Frames.Add(BitmapFrame.Create(cBitMap));
                encoder.QualityLevel = 85;
                encoder.Save(savestream);
                savestream.Close();
                return true;
            }
            catch (Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog(e.Message, true);
                return false;
            }
        }
        #endregion

        #region Arrange UI
        /// <summary>
        /// Sets the slider's range and value in percent, where 100 means the base fill size from
        /// AdjustImageControlSize. The flag is cleared first so the ValueChanged events caused here
        /// do not rescale the image.
        /// </summary>
        public void ArrangeSliderControl(OperateType operatetype, double value)
        {
            try
            {

                bSilderChangebyUser = false;
                Size ImgSize = AdjustImageControlSize(false);
                // Here the original has fewer pixels than the required crop in at least one
                // dimension. The slider is disabled and pinned to a single value, either the
                // restored value or 100.
                if (m_currentCropPhoto.OriSize.Height < m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight || m_currentCropPhoto.OriSize.Width < m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth)
                {
                    if (operatetype == OperateType.UPDATE_RATIOIMAGETORECT)
                    {
                        EditSliderControl.IsEnabled = false;
                        EditSliderControl.Minimum = value;
                        EditSliderControl.Value = value;
                        EditSliderControl.Maximum = value;
                    }
                    else
                    {
                        EditSliderControl.IsEnabled = false;
                        EditSliderControl.Minimum = 100;
                        EditSliderControl.Value = 100;
                        EditSliderControl.Maximum = 100;
                        // After a quarter turn the image's height spans the rectangle's width. If
                        // it falls short, the pinned value rises so the turned image still covers:
                        // a rectangle 300 wide over an image 200 high gives 150.
                        if (operatetype == OperateType.UPDATE_SIZE)
                        {
                            Size imgTrueSize = new Size(EditImageControl.ActualWidth, EditImageControl.ActualHeight);
                            if (imgTrueSize.Height < EditRectangle.Width)
                            {
                                EditSliderControl.Maximum = EditRectangle.Width / imgTrueSize.Height * 100;
                                EditSliderControl.Value = EditRectangle.Width / imgTrueSize.Height * 100;
                            }
                            else if (imgTrueSize.Width < EditRectangle.Height)
                            {
                                EditSliderControl.Maximum = EditRectangle.Height / imgTrueSize.Width * 100;
                                EditSliderControl.Value = EditRectangle.Height / imgTrueSize.Width * 100;
                            }
                            else
                            {
                                EditSliderControl.Maximum = 100;
                                EditSliderControl.Value = 100;
                            }
                        }
                    }
                    return;
                }
                else
                {
                    if (operatetype == OperateType.UPDATE_RATIOIMAGETORECT)
                    {
                        EditSliderControl.Value = value;
                        EditSliderControl.Minimum = 100;
                        // The restored value keeps the saved zoom. The maximum is the zoom at
                        // which the crop holds just the required pixels in the limiting side. For
                        // a 4000x3000 original and a 1200x800 requirement, 5 is not less than 2.5,
                        // so the maximum is 4000/1200*100, about 333.
                        double maxValuex = m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight;
                        double maxValuey = m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth;
                        double judge = maxValuex < maxValuey ? m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight * 100 : m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth * 100;
                        EditSliderControl.Maximum = judge;
                    }
                    else
                        if (operatetype == OperateType.DEFAULT)
                        {
                            EditSliderControl.Minimum = 100;
                            EditSliderControl.Value = 100;
                            // Default range: from 100 up to the smaller of the height and width
                            // pixel ratios. The same 4000x3000 over 1200x800 gives min(3.75,
                            // 3.33), which is about 333.
                            double maxValuex = m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight;
                            double maxValuey = m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth;
                            double judge = maxValuex < maxValuey ? maxValuex * 100 : maxValuey * 100;
                            EditSliderControl.Maximum = judge;
                        }
                        else
                            if (operatetype == OperateType.UPDATE_SIZE)
                            {
                                Size imgTrueSize = new Size(EditImageControl.ActualWidth, EditImageControl.ActualHeight);
                                // After a turn, when the displayed height is short of the
                                // rectangle's width (0.1 tolerance for rounding), the value is
                                // raised to cover it relative to the base size. The maximum grows
                                // only if needed. Width against the rectangle's height is handled
                                // the same way.
                                if (imgTrueSize.Height < EditRectangle.ActualWidth - 0.1)
                                {
                                    if (EditSliderControl.Maximum < EditRectangle.ActualWidth / ImgSize.Height * 100)
                                        EditSliderControl.Maximum = EditRectangle.ActualWidth / ImgSize.Height * 100;
                                    EditSliderControl.Value = EditRectangle.ActualWidth / ImgSize.Height * 100;
                                }
                                else if (imgTrueSize.Width < EditRectangle.ActualHeight - 0.1)
                                {
                                    if (EditSliderControl.Maximum < EditRectangle.ActualHeight / ImgSize.Width * 100)
                                        EditSliderControl.Maximum = EditRectangle.ActualHeight / ImgSize.Width * 100;
                                    EditSliderControl.Value = EditRectangle.ActualHeight / ImgSize.Width * 100;
                                }
                                else
                                {
                                    // When the turned image already covers the rectangle and the
                                    // maximum exceeds the height-based covering value, the maximum
                                    // is recomputed from the pixel ratios as in
                                    // UPDATE_RATIOIMAGETORECT.
                                    if (EditSliderControl.Maximum > EditRectangle.ActualHeight / ImgSize.Width * 100)
                                    {
                                        double maxValuex = m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight;
                                        double maxValuey = m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth;
                                        double judge = maxValuex < maxValuey ? (double)m_currentCropPhoto.OriSize.Height / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight * 100 : (double)m_currentCropPhoto.OriSize.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth * 100;
                                        EditSliderControl.Maximum = judge;
                                    }
                                }
                            }
                }
            }
            catch (Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog(e.Message, true);
            }
        }

        /// <summary>
        /// Sizes and positions the image on the canvas for one layout mode through Measure and
        /// Arrange. The final position is also stored as Canvas Left and Top.
        /// </summary>
        public void ArrangeImageControl(OperateType operatetype)
        {
            try
            {
                double containerWidth = EditCanvasControl.Width;
                double containerHeight = EditCanvasControl.Height;
                Size ImgSize = AdjustImageControlSize(false);
                Size ImgSize3;
                double pos1 = (base.Width - ImgSize.Width) / 2;
                double pos2 = (base.Height - ImgSize.Height) / 2;
                Rect rect = new Rect();
                rect.Height = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelHeight;
                rect.Width = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.PixelWidth;
                if (operatetype == OperateType.UPDATE_ALL)
                {
                    // Fit mode: the whole image is scaled inside the rectangle size and centred in
                    // the canvas.
                    Size ImgSize2 = AdjustImageControlSize(true);
                    pos1 = (containerWidth - ImgSize2.Width) / 2;
                    pos2 = (containerHeight - ImgSize2.Height) / 2;
                    EditImageControl.Measure(ImgSize2);
                    EditImageControl.Arrange(new Rect(new Point(pos1, pos2), ImgSize2));
                }
                else
                {
                    // Default: the fill size, which covers the rectangle, centred in the canvas.
                    if (operatetype == OperateType.DEFAULT)
                    {
                        EditImageControl.Measure(ImgSize);
                        pos1 = (containerWidth - EditImageControl.DesiredSize.Width) / 2;
                        pos2 = (containerHeight - EditImageControl.DesiredSize.Height) / 2;
                        EditImageControl.Arrange(new Rect(new Point(pos1, pos2), EditImageControl.DesiredSize));
                    }
                    else if (operatetype == OperateType.UPDATE_RATIOIMAGETORECT)
                    {
                        // Restore: the base size times the saved fraction, placed at the saved
                        // canvas corner rather than centred.
                        ImgSize.Width = ImgSize.Width * m_currentCropPhoto.CropPhotoState.RatiobyImageandRectangle;
                        ImgSize.Height = ImgSize.Height * m_currentCropPhoto.CropPhotoState.RatiobyImageandRectangle;
                        pos1 = m_currentCropPhoto.CropPhotoState.RelativewithCanvasRect.X;
                        pos2 = m_currentCropPhoto.CropPhotoState.RelativewithCanvasRect.Y;
                        EditImageControl.Measure(ImgSize);
                        EditImageControl.Arrange(new Rect(new Point(pos1, pos2), EditImageControl.DesiredSize));
                    }
                    else if (operatetype == OperateType.UPDATE_SCALE)
                    {
                        ImgSize.Height = ImgSize.Height * EditSliderControl.Value / 100;
                        ImgSize.Width = ImgSize.Width * EditSliderControl.Value / 100;
                        // For the covering check the rectangle's sides swap when the angle is a
                        // quarter turn. Angles that are multiples of 180 keep them as they are.
                        if (m_CanvasrotateTranform.Angle % 180 == 0)
                        {

                            rect.Height = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
                            rect.Width = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width;
                        }
                        else
                        {
                            rect.Width = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
                            rect.Height = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width;
                        }
                        // A scaled image smaller than the rectangle is enlarged proportionally.
                        // For example, 400x200 against a rectangle 250 high becomes 500x250, and
                        // the width check then runs on the enlarged size.
                        if (ImgSize.Height < rect.Height)
                        {
                            ImgSize.Width = ImgSize.Width * rect.Height / ImgSize.Height;
                            ImgSize.Height = rect.Height;
                        }
                        if (ImgSize.Width < rect.Width)
                        {

                            ImgSize.Height = ImgSize.Height * rect.Width / ImgSize.Width;
                            ImgSize.Width = rect.Width;
                        }
                        EditImageControl.Measure(ImgSize);
                        pos1 = (containerWidth - EditImageControl.DesiredSize.Width) / 2;
                        pos2 = (containerHeight - EditImageControl.DesiredSize.Height) / 2;
                        EditImageControl.Arrange(new Rect(new Point(pos1, pos2), EditImageControl.DesiredSize));
                    }
                    else if (operatetype == OperateType.UPDATE_SIZE)
                    {
                        // After a turn the size follows the slider percent that
                        // ArrangeSliderControl just set, centred, with no extra covering check.
                        ImgSize3 = new Size();
                        ImgSize3.Height = ImgSize.Height * EditSliderControl.Value / 100;
                        ImgSize3.Width = ImgSize.Width * EditSliderControl.Value / 100;
                        EditImageControl.Measure(ImgSize3);
                        pos1 = (containerWidth - EditImageControl.DesiredSize.Width) / 2;
                        pos2 = (containerHeight - EditImageControl.DesiredSize.Height) / 2;
                        EditImageControl.Arrange(new Rect(new Point(pos1, pos2), EditImageControl.DesiredSize));
                    }
                }
                // Canvas places children at their Left and Top on later layout passes. Storing the
                // same position keeps it there, and GetCropStatebyUser reads it back.
                Canvas.SetLeft(EditImageControl, pos1);
                Canvas.SetTop(EditImageControl, pos2);

            }
            catch (Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog(e.Message, true);
            }
        }

        /// <summary>
        /// Returns the display size of the whole image relative to the rectangle. With isBlankSpace
        /// the image fits inside the rectangle; otherwise it covers the rectangle.
        /// isHUsingWidthRatio is true when the image is relatively wider than the rectangle.
        /// </summary>
        private Size AdjustImageControlSize(bool isBlankSpace)
        {
            Size desiredSize = new Size();
            Size oriSize = m_currentCropPhoto.OriSize;
            double imgRatio = oriSize.Width / m_currentCropPhoto.OriSize.Height;
            double RecRatio = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width / m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
            Boolean isHUsingWidthRatio = RecRatio < imgRatio ? true : false;
            if (isBlankSpace)
            {
                // Fit: a 4000x2000 original (ratio 2) in a 300x200 rectangle (ratio 1.5) takes the
                // rectangle's width, giving 300x150.
                if (isHUsingWidthRatio)
                {
                    desiredSize.Width = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width;
                    desiredSize.Height = desiredSize.Width / imgRatio;
                }
                else
                {
                    desiredSize.Height = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
                    desiredSize.Width = desiredSize.Height * imgRatio;
                }
            }
            else
            {
                // Cover: the same case takes the rectangle's height instead, giving 400x200, which
                // overflows horizontally.
                if (isHUsingWidthRatio)
                {
                    desiredSize.Height = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Height;
                    desiredSize.Width = desiredSize.Height * imgRatio;
                }
                else
                {
                    desiredSize.Width = m_currentCropPhoto.CropPhotoState.StatePhotoRuly.Width;
                    desiredSize.Height = desiredSize.Width / imgRatio;
                }
            }
            return desiredSize;
        }
        #endregion

        private void Mask_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Init();
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, true);
            }
        }

        /// <summary>
        /// Says which follow-up CanvasSb_Completed performs once a rotation storyboard ends.
        /// </summary>
        private enum RotatebyOper
        {
            RotateBtn,
            SecondLoad,
            BlankSpace
        }
    }
}
