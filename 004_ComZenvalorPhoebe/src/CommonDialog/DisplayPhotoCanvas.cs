/*
 * Shows one photo on a canvas and lets the user pan it with the mouse, page back or forward by
 * clicking the left or right fifth, and close the view with a double click. Each mouse move calls
 * DisplayCursor, which sets the cursor and stores the click zone in m_ClickToDisplayPhoto. Mouse
 * down reads that zone to start a drag, and mouse up reads it to page. While dragging,
 * ProcessZeroMovePhoto turns cursor travel into a new image position, clamped by GetHorOffSet and
 * GetVerOffSet against the frame rectangle. DisplayPhoto and the zoom methods re-place the image
 * after its scale or angle changes, and each placement also moves the owning display control's
 * shadow and white border rectangles; m_Image, m_ScaleTransform and m_RotateTranform are read
 * without null checks on most paths, so they must be set first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO;
using System.Windows.Input;
using System.Windows.Interop;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;

namespace Com.Zenvalor.Phoebe.CommonDialog
{
    public class DisplayPhotoCanvas : Canvas
    {
        /// <summary>
        /// Set by a double click that closes the view; while true, mouse moves stop updating the
        /// cursor and the display control's button grid.
        /// </summary>
        public bool m_bIsDoubleClickToClose = false;
        private const int m_iShadowSlideGrid = 1;
        /// <summary>
        /// The photo element whose Canvas.Left and Canvas.Top every offset in this class positions.
        /// </summary>
        public Image m_Image;
        /// <summary>
        /// Scale the image was last placed at; the zoom methods compare it with the new ScaleX to
        /// shift Left and Top, then store ScaleX here.
        /// </summary>
        public double m_OldScale = 1.0;
        public ScaleTransform m_ScaleTransform;
        public RotateTransform m_RotateTranform;
        /// <summary>
        /// Canvas size in whole pixels, used for the fifth-wide click zones and the frame edges in
        /// the clamping code.
        /// </summary>
        public int m_iCanvasWidth;
        public int m_iCanvasHeight;
        /// <summary>
        /// Size of the frame rectangle; the blank margin on each side is half of the canvas size
        /// minus this, and a photo that fits inside it on both axes cannot be dragged.
        /// </summary>
        public double m_dRectangleWidth;
        public double m_dRectangleHeight;
        //DragPhotoBegain
        //parameter definition
        private double imageContentWidth = 0;
        /// <summary>
        /// With imageContentWidth above: displayed size after scale and rotation, refreshed by
        /// CalculateImageContent before each use.
        /// </summary>
        private double imageContentHeight = 0;
        public int CanvasWidth
        {
            set { m_iCanvasWidth = value; }
            get { return m_iCanvasWidth; }
        }

        public int CanvasHeight
        {
            set { m_iCanvasHeight = value; }
            get { return m_iCanvasHeight; }
        }

        public double RectangleWidth
        {
            set { m_dRectangleWidth = value; }
            get { return m_dRectangleWidth; }
        }

        public double RectangleHeight
        {
            set { m_dRectangleHeight = value; }
            get { return m_dRectangleHeight; }
        }

        /// <summary>
        /// Margins read only by ProcessZeroMovePhoto to test whether the photo sits inside the
        /// frame on one axis; GetHorOffSet and GetVerOffSet derive their own margins from the
        /// canvas and rectangle sizes.
        /// </summary>
        public double BlankWidth
        {
            set { m_dBlankWidth = value; }
            get { return m_dBlankWidth; }
        }

        public double BlankHeight
        {
            set { m_dBlankHeight = value; }
            get { return m_dBlankHeight; }
        }

        /// <summary>
        /// DisplayZoomOutPhoto recentres the photo when these two are equal.
        /// </summary>
        public int m_iOrginScale;
        public int m_iCurrentScale;
        /// <summary>
        /// Zoom value of the previous zoom call, kept so DisplayZoomOutPhoto can tell how much of
        /// the remaining zoom-out the current step covers.
        /// </summary>
        public double m_dOldScalePersent;
        public Cursor NextCursor;
        public Cursor PreCursor;
        //DragPhotoEnd

        #region CanDraggedProperty

        public static readonly DependencyProperty CanDraggedProperty =
            DependencyProperty.RegisterAttached("CanDragged", typeof(bool), typeof(DisplayPhotoCanvas), new UIPropertyMetadata(true));

        /// <summary>
        /// A null element counts as not draggable, which is how assigning null to
        /// ElementBeingDragged clears it; elements that never set the property read the default of
        /// true.
        /// </summary>
        public static bool GetCanBeDragged(UIElement uiElement)
        {
            if (uiElement == null)
            {
                return false;
            }
            return (bool)uiElement.GetValue(DisplayPhotoCanvas.CanDraggedProperty);
        }

        public static void SetCanBeDragged(UIElement uiElement, bool value)
        {
            if (uiElement != null)
            {
                uiElement.SetValue(DisplayPhotoCanvas.CanDraggedProperty, value);
            }
        }

        #endregion

        #region AllowDragInCanvasProperty

        /// <summary>
        /// When false, ElementBeingDragged always reads null and no element is captured.
        /// </summary>
        public static readonly DependencyProperty AllowDraggingInCanvasProperty =
            DependencyProperty.Register("AllowDraggingInCanvas", typeof(bool), typeof(DisplayPhotoCanvas), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowDragOutViewProperty =
            DependencyProperty.Register("AllowDragOutView", typeof(bool), typeof(DisplayPhotoCanvas), new UIPropertyMetadata(false));

        /// <summary>
        /// Loads the page-back and page-forward cursors from application resources; either stays
        /// null if its lookup yields null, and each stream is closed once its cursor is built.
        /// </summary>
        public DisplayPhotoCanvas()
        {
            System.Windows.Resources.StreamResourceInfo resourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Cursors/Cursor_BigShow_Right.cur"));
            if (resourceInfo != null)
            {
                this.NextCursor = new Cursor(resourceInfo.Stream);
                resourceInfo.Stream.Close();
            }
            resourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Cursors/Cursor_BigShow_Left.cur"));
            if (resourceInfo != null)
            {
                this.PreCursor = new Cursor(resourceInfo.Stream);
                resourceInfo.Stream.Close();
            }
        }

        public bool AllowDragging
        {
            get { return (bool)this.GetValue(DisplayPhotoCanvas.AllowDraggingInCanvasProperty); }
            set { SetValue(DisplayPhotoCanvas.AllowDraggingInCanvasProperty, value); }
        }

        public bool AllowDragOutOfView { get { return (bool)GetValue(AllowDragOutViewProperty); } set { SetValue(AllowDragOutViewProperty, value); } }

        #endregion
        private UIElement elementBeingDragged;

        /// <summary>
        /// Reads null whenever AllowDragging is false, even if the field still holds an element.
        /// </summary>
        public UIElement ElementBeingDragged
        {
            get { return AllowDragging ? elementBeingDragged : null; }
            protected set
            {
                // Capture is released before any new assignment, so at most one element holds
                // mouse capture through this property.
                if (elementBeingDragged != null)
                {
                    elementBeingDragged.ReleaseMouseCapture();
                }
                if (!AllowDragging)
                {
                    elementBeingDragged = null;
                    return;
                }
                // GetCanBeDragged returns false for null, so assigning null lands in the else
                // branch and clears the field.
                if (GetCanBeDragged(value))
                {
                    elementBeingDragged = value;
                    elementBeingDragged.CaptureMouse();
                }
                else
                {
                    elementBeingDragged = null;
                }
            }
        }

        /// <summary>
        /// Walks up from the hit object until it reaches a direct child of this canvas, so a press
        /// on anything nested inside the photo element resolves to that element.
        /// </summary>
        public UIElement FindCanvasChild(DependencyObject depObj)
        {
            while (depObj != null)
            {
                UIElement element = depObj as UIElement;
                if (element != null && this.Children.Contains(element))
                {
                    break;
                }
                // VisualTreeHelper.GetParent accepts only Visual and Visual3D, so other objects
                // are climbed through the logical tree.
                if ((depObj is Visual) || (depObj is System.Windows.Media.Media3D.Visual3D))
                {
                    depObj = VisualTreeHelper.GetParent(depObj);
                }
                else
                {
                    depObj = LogicalTreeHelper.GetParent(depObj);
                }
            }
            // Null when no ancestor is a direct child of this canvas.
            return (depObj as UIElement);
        }

        /// <summary>
        /// Captured at mouse down; each move adds the total cursor travel since then to these,
        /// rather than stepping from the previous move.
        /// </summary>
        private Point origCursorLocation;
        private double origHorizOffset, origVertOffset;
        private bool isDragInProgress = false;
        private double m_dBlankWidth;
        private double m_dBlankHeight;
        /// <summary>
        /// Zone last chosen by DisplayCursor during a mouse move; mouse down and mouse up act on
        /// the zone the pointer was last seen in.
        /// </summary>
        private ClickToDisplayPhotoEnum m_ClickToDisplayPhoto;
        private Point m_CurrentCenterPoint;

        /// <summary>
        /// Begins a close, a drag, or a pending click, chosen by ClickCount and the zone set by the
        /// last mouse move.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // A double click closes the view unless it falls in the previous or next zone, so
            // quick clicks there keep paging instead.
            if ((e.ClickCount == 2) && (m_ClickToDisplayPhoto != ClickToDisplayPhotoEnum.PrePhoto && m_ClickToDisplayPhoto != ClickToDisplayPhotoEnum.NextPhoto))
            {
                m_bIsDoubleClickToClose = true;
                GlobalManager.g_MainWindow.RightDisplayPhotoControl.CloseDisplayPhotoControl(true, false);
                NEListViewManager<RightShowPhoto>.ListViewUniqueInstance.SetSelectedItemFocus();

                //浏览的图片是Gif格式的动画图片，则停止动画播放
                (this.m_Image as AnimateGifImage).StopAnimation();
                return;
            }
            else
            {
                this.m_bIsDoubleClickToClose = false;
            }

            // Reset before the fit test, so an early return leaves mouse up in click mode, where
            // it pages if the zone is previous or next.
            this.isDragInProgress = false;
            this.origCursorLocation = e.GetPosition(this);
            CalculateImageContent();
            // Both displayed sides within the frame means nothing to pan and nothing is captured.
            // Example: frame 800x600, a 400x300 image at scale 2 and 0 degrees is 800x600 and
            // still fits; at scale 2.1 it is 840x630 and can be dragged.
            if ((this.m_dRectangleWidth >= this.imageContentWidth) && (this.m_dRectangleHeight >= this.imageContentHeight))
            {
                return;
            }
            ElementBeingDragged = FindCanvasChild(e.Source as DependencyObject);
            if (ElementBeingDragged == null)
            {
                return;
            }

            // A rotation about the element's own centre leaves that centre fixed, so it is found
            // from the unrotated Left and Top: Left 200, Top 150, a 400x300 image at scale 1 gives
            // (400, 300).
            this.m_CurrentCenterPoint.X = (Canvas.GetLeft(this.m_Image) + (this.m_Image.Width * this.m_OldScale / 2));
            this.m_CurrentCenterPoint.Y = (Canvas.GetTop(this.m_Image) + (this.m_Image.Height * this.m_OldScale / 2));
            if (this.m_RotateTranform.Angle % 180 == 0)
            {
                this.origHorizOffset = Canvas.GetLeft(this.m_Image);
                this.origVertOffset = Canvas.GetTop(this.m_Image);
            }
            else
            {
                // At 90 or 270 degrees the visible box has its sides swapped, so its top-left is
                // the centre minus half the swapped sides: (400 - 150, 300 - 200) = (250, 100).
                // Rotated drags therefore work in visible-box coordinates until GetHorOffSet and
                // GetVerOffSet convert back.
                this.origHorizOffset = this.m_CurrentCenterPoint.X - this.m_Image.Height * this.m_OldScale / 2;
                this.origVertOffset = this.m_CurrentCenterPoint.Y - this.m_Image.Width * this.m_OldScale / 2;
            }
            // Marking the press handled once a child is captured keeps it from reaching the
            // child's own handlers.
            e.Handled = true;
            // Only the centre zone, which DisplayCursor sets only for a photo larger than the
            // frame, starts a drag; in the other zones the capture stays, moves do nothing and
            // mouse up pages.
            if (this.m_ClickToDisplayPhoto == ClickToDisplayPhotoEnum.DragPhoto)
            {
                this.isDragInProgress = true;
                return;
            }
            else
            {
                this.isDragInProgress = false;
            }
        }

        //Scale变化时，不会自动计算图片的长和宽，需要自定义计算
        private void CalculateImageContent()
        {
            // At 90 or 270 degrees the sides swap: a 400x300 image at scale 2 turned 90 degrees is
            // 600 wide by 800 high.
            if (this.m_RotateTranform.Angle % 180 == 0)
            {
                this.imageContentWidth = this.m_Image.Width * this.m_ScaleTransform.ScaleX;
                this.imageContentHeight = this.m_Image.Height * this.m_ScaleTransform.ScaleY;
            }
            else
            {
                this.imageContentWidth = this.m_Image.Height * this.m_ScaleTransform.ScaleX;
                this.imageContentHeight = this.m_Image.Width * this.m_ScaleTransform.ScaleY;
            }
        }

        /// <summary>
        /// Returns side1 unless it is NaN, then side2 with useSide1 false, and 0 when both are NaN,
        /// with useSide1 left true.
        /// </summary>
        private static double ResolveOffset(double side1, double side2, out bool useSide1)
        {
            useSide1 = true;
            double result;
            if (Double.IsNaN(side1))
            {
                if (Double.IsNaN(side2))
                {
                    result = 0;
                }
                else
                {
                    result = side2;
                    useSide1 = false;
                }
            }
            else
            {
                result = side1;
            }
            return result;
        }


        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Without an active drag the move only refreshes the cursor zone and the display
            // control's buttons, and not even that after a double click closed the view.
            if ((ElementBeingDragged == null) || (!isDragInProgress))
            {
                if (!this.m_bIsDoubleClickToClose)
                {
                    DisplayNotDragCursor(e.GetPosition(this));
                    GlobalManager.g_MainWindow.RightDisplayPhotoControl.DisplayButtonGrid(e.GetPosition(this));
                }
                return;
            }
            Point cursorLocation = e.GetPosition(this);

            // The rotation pivot is kept at the centre of the scaled image, which the rotated
            // conversions in GetHorOffSet and GetVerOffSet assume.
            this.m_RotateTranform.CenterX = (this.m_Image.Width * this.m_ScaleTransform.ScaleX / 2);
            this.m_RotateTranform.CenterY = (this.m_Image.Height * this.m_ScaleTransform.ScaleY / 2);

            ProcessZeroMovePhoto(cursorLocation);
            
            e.Handled = true;
        }
        /// <summary>
        /// Moves the dragged element by the cursor travel since mouse down, clamped so the photo
        /// cannot uncover the frame, then moves the shadow rectangles with it.
        /// </summary>
        private void ProcessZeroMovePhoto(Point cursorLocation)
        {
            double newHorizontalOffset;
            double newVerticalOffset;
            newHorizontalOffset = origHorizOffset + (cursorLocation.X - this.origCursorLocation.X);
            newVerticalOffset = origVertOffset + (cursorLocation.Y - this.origCursorLocation.Y);

            CalculateImageContent();

            // Photo already inside the side margins at mouse down: only the vertical position
            // follows the cursor and Left stays as it is.
            if ((this.origHorizOffset > this.m_dBlankWidth / 2) && ((this.origHorizOffset + this.imageContentWidth) < (this.m_iCanvasWidth - this.m_dBlankWidth / 2)))
            {
                newVerticalOffset = GetVerOffSet(newHorizontalOffset, newVerticalOffset);
                newHorizontalOffset = Canvas.GetLeft(this.m_Image);
            }
            else if ((this.origVertOffset > this.m_dBlankHeight / 2) && ((this.origVertOffset + this.imageContentHeight) < (this.m_iCanvasHeight - this.m_dBlankHeight / 2)))
            {
                // Likewise a photo inside the top and bottom margins only moves sideways.
                newHorizontalOffset = GetHorOffSet(newHorizontalOffset, newVerticalOffset);
                newVerticalOffset = Canvas.GetTop(this.m_Image);
            }
            else
            {
                // Otherwise both axes are clamped; the horizontal result is held aside so
                // GetVerOffSet still receives the unclamped values.
                double tempNewHorizontalOffset = GetHorOffSet(newHorizontalOffset, newVerticalOffset);
                newVerticalOffset = GetVerOffSet(newHorizontalOffset, newVerticalOffset);
                newHorizontalOffset = tempNewHorizontalOffset;
            }
            Canvas.SetLeft(ElementBeingDragged, newHorizontalOffset);
            Canvas.SetTop(ElementBeingDragged, newVerticalOffset);
            CalculateShowSliderGrid(newHorizontalOffset, newVerticalOffset);
        }

        /// <summary>
        /// Sizes and places the display control's shadow grid and white rectangle around a box;
        /// callers pass the visible size plus one.
        /// </summary>
        private void ProcessDisplayPhotoShadowSlideGrid(double left, double top, double width, double height)
        {
            // Sides are raised to at least 4 so the white rectangle, 4 smaller, never gets a
            // negative size; a 301-wide box gives a 299-wide shadow and a 297-wide white
            // rectangle.
            if (width <= 4)
            {
                width = 4;
            }
            if (height <= 4)
            {
                height = 4;
            }

            GlobalManager.g_MainWindow.RightDisplayPhotoControl.ShadowSlideGrid.Width = width - 2;
            GlobalManager.g_MainWindow.RightDisplayPhotoControl.ShadowSlideGrid.Height = height - 2;
            GlobalManager.g_MainWindow.RightDisplayPhotoControl.WhiteRectangle.Width = width - 4;
            GlobalManager.g_MainWindow.RightDisplayPhotoControl.WhiteRectangle.Height = height - 4;
            Canvas.SetLeft(GlobalManager.g_MainWindow.RightDisplayPhotoControl.ShadowSlideGrid, left);
            // The shadow sits one pixel lower than the box, and the white rectangle one pixel in
            // from its top-left.
            Canvas.SetTop(GlobalManager.g_MainWindow.RightDisplayPhotoControl.ShadowSlideGrid, top + 1);
            Canvas.SetLeft(GlobalManager.g_MainWindow.RightDisplayPhotoControl.WhiteRectangle, left + 1);
            Canvas.SetTop(GlobalManager.g_MainWindow.RightDisplayPhotoControl.WhiteRectangle, top + 1);
        }

        private double GetVerOffSet(double newHorizontalOffset, double newVerticalOffset)
        {
            // Clamps a proposed top against the frame band from BlankHeight / 2 to canvas height
            // minus BlankHeight / 2, the first failing test winning. At 0 degrees with canvas 600
            // and frame 500 the band is 50 to 550; for an 800-high photo a top of 70 becomes 50,
            // -300 becomes 550 - 800 = -250, and -100 is kept.
            double BlankHeight = this.m_iCanvasHeight - this.m_dRectangleHeight;
            double picWidth = 0;
            double picHeight = 0;
            if (this.m_RotateTranform.Angle % 180 == 0)
            {
                picWidth = this.m_Image.Width * this.m_ScaleTransform.ScaleX;
                picHeight = this.m_Image.Height * this.m_ScaleTransform.ScaleY;
                if (newVerticalOffset > BlankHeight / 2)
                {
                    return BlankHeight / 2;
                }
                if ((newVerticalOffset + picHeight) < (this.m_iCanvasHeight - BlankHeight / 2))
                {
                    return (this.m_iCanvasHeight - BlankHeight / 2 - picHeight);
                }
                return newVerticalOffset;
            }
            else
            {
                // Rotated input is the visible box's top; the result adds half the visible height
                // and subtracts half the unrotated height (picWidth here): 100 + 200 - 150 = 150
                // for the 400x300 photo at scale 1.
                picWidth = this.m_Image.Height * this.m_ScaleTransform.ScaleX;
                picHeight = this.m_Image.Width * this.m_ScaleTransform.ScaleY;
                if (newVerticalOffset > BlankHeight / 2)
                {
                    return (picHeight / 2 + BlankHeight / 2 - picWidth / 2);
                }
                if ((newVerticalOffset + picHeight) < (this.m_iCanvasHeight - BlankHeight / 2))
                {
                    return (this.m_iCanvasHeight - BlankHeight / 2 - picHeight / 2 - picWidth / 2);
                }
                return (newVerticalOffset + picHeight / 2 - picWidth / 2);
            }
        }
        private double GetHorOffSet(double newHorizontalOffset, double newVerticalOffset)
        {
            // Horizontal counterpart of GetVerOffSet: the left edge may not pass right of
            // BlankWidth / 2, and the right edge may not pass left of canvas width minus
            // BlankWidth / 2.
            double BlankWidth = this.m_iCanvasWidth - this.m_dRectangleWidth;
            double picWidth = 0;
            double picHeight = 0;
            if (this.m_RotateTranform.Angle % 180 == 0)
            {
                picWidth = this.m_Image.Width * this.m_ScaleTransform.ScaleX;
                picHeight = this.m_Image.Height * this.m_ScaleTransform.ScaleY;
                if (newHorizontalOffset > BlankWidth / 2)
                {
                    return BlankWidth / 2;
                }
                if ((newHorizontalOffset + picWidth) < (this.m_iCanvasWidth - BlankWidth / 2))
                {
                    return this.m_iCanvasWidth - BlankWidth / 2 - picWidth;
                }
                return newHorizontalOffset;
            }
            else
            {
                // Rotated input is the visible box's left; the result adds half the visible width
                // and subtracts half the unrotated width: 250 + 150 - 200 = 200.
                picWidth = this.m_Image.Height * this.m_ScaleTransform.ScaleX;
                picHeight = this.m_Image.Width * this.m_ScaleTransform.ScaleY;
                if (newHorizontalOffset > BlankWidth / 2)
                {
                    return (BlankWidth / 2 + picWidth / 2 - picHeight / 2);
                }
                if ((newHorizontalOffset + picWidth) < (this.m_iCanvasWidth - BlankWidth / 2))
                {
                    return (this.m_iCanvasWidth - BlankWidth / 2 - picWidth / 2 - picHeight / 2);
                }
                return (newHorizontalOffset + picWidth / 2 - picHeight / 2);
            }

        }

        /// <summary>
        /// Ends a drag or, when none ran, treats the release as a click on the last zone; either
        /// way the captured element is then released.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            if (this.isDragInProgress)
            {
                // Records the centre where the drag left the photo.
                this.m_CurrentCenterPoint.X = (Canvas.GetLeft(this.m_Image) + (this.m_Image.Width * this.m_OldScale / 2));
                this.m_CurrentCenterPoint.Y = (Canvas.GetTop(this.m_Image) + (this.m_Image.Height * this.m_OldScale / 2));
                this.isDragInProgress = false;
            }
            else
            {
                ProcessClickToDisplayPhoto();
            }
            if (ElementBeingDragged == null)
            {
                return;
            }
            // Assigning null goes through the setter, which releases mouse capture.
            ElementBeingDragged = null;
        }
        /// <summary>
        /// Centres the scaled image in the canvas and places the shadow rectangles around it;
        /// canvas 800x600 and a 400x300 image at scale 1 give Left 200, Top 150.
        /// </summary>
        public void DisplayPhoto(bool IsInit)
        {
            double left = (this.Width - this.m_Image.Width * this.m_OldScale) / 2;
            double top = (this.Height - this.m_Image.Height * this.m_OldScale) / 2;
            // Math.Round without a mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            if (left != Double.NaN)
                left = Math.Round(left, 0);
            if (top != Double.NaN)
                top = Math.Round(top, 0);

            Canvas.SetLeft(this.m_Image, left);
            Canvas.SetTop(this.m_Image, top);

            // On first display the angle is not consulted and the shadow uses the unrotated sides.
            if (IsInit)
            {
                this.ProcessDisplayPhotoShadowSlideGrid(left, top, this.m_Image.Width * this.m_OldScale + 1, this.m_Image.Height * this.m_OldScale + 1);
            }
            else
            {
                // Called as a quarter turn begins, while the angle still holds its start value, so
                // the shadow is placed for the angle the turn ends at, 90 further.
                if ((GlobalManager.g_MainWindow.RightDisplayPhotoControl.PhotoDisplayAngleTransform.Angle + 90) % 180 == 0)
                {
                    this.ProcessDisplayPhotoShadowSlideGrid(left, top, this.m_Image.Width * this.m_OldScale + 1, this.m_Image.Height * this.m_OldScale + 1);
                    return;
                }
                else
                {
                    // With the example above: top 150 + (300 - 400) / 2 = 100, left 200 + 50 =
                    // 250, and the sides become 301 by 401.
                    top = top + (this.m_Image.Height - this.m_Image.Width) * this.m_OldScale / 2;
                    left = left + (this.m_Image.Width - this.m_Image.Height) * this.m_OldScale / 2;

                    this.ProcessDisplayPhotoShadowSlideGrid(left, top, this.m_Image.Height * this.m_OldScale + 1, this.m_Image.Width * this.m_OldScale + 1);
                }
            }
        }

        private void CalculateShowSliderGrid(double left, double top)
        {
            // Uses the display control's current angle, unlike DisplayPhoto, and at 90 or 270
            // degrees shifts to the rotated box and swaps the sides in the same way.
            if ((GlobalManager.g_MainWindow.RightDisplayPhotoControl.PhotoDisplayAngleTransform.Angle) % 180 == 0)
            {
                this.ProcessDisplayPhotoShadowSlideGrid(left, top, this.m_Image.Width * this.m_OldScale + 1, this.m_Image.Height * this.m_OldScale + 1);
                return;
            }
            else
            {
                //Not 0 and 180
                top = top + (this.m_Image.Height - this.m_Image.Width) * this.m_OldScale / 2;
                left = left + (this.m_Image.Width - this.m_Image.Height) * this.m_OldScale / 2;

                this.ProcessDisplayPhotoShadowSlideGrid(left, top, this.m_Image.Height * this.m_OldScale + 1, this.m_Image.Width * this.m_OldScale + 1);
            }
        }

        private double deltaX;
        private double deltaY;


        //Use the scaleTranform without judging the orignalScale
        public void DisplayZoomInPhoto(double dCurrentScale)
        {
            // Expects m_ScaleTransform to hold the new scale and m_OldScale the previous one; the
            // rotation pivot moves to the centre of the scaled image so a turned photo stays on
            // its centre.
            this.m_RotateTranform.CenterX = this.m_Image.Width * this.m_ScaleTransform.ScaleX / 2;
            this.m_RotateTranform.CenterY = this.m_Image.Height * this.m_ScaleTransform.ScaleY / 2;

            //计算图像左侧X坐标
            double storePhotoOffsetX = Canvas.GetLeft(this.m_Image) + (this.m_Image.Width * (this.m_OldScale - this.m_ScaleTransform.ScaleX) / 2);
            // Left above and Top here move by half the size change so the centre stays put: width
            // 400, Left 100, scale 1 to 1.5 gives 100 + 400 × (1 - 1.5) / 2 = 0, centre still 300.
            double storePhotoOffsetY = Canvas.GetTop(this.m_Image) + (this.m_Image.Height * (this.m_OldScale - this.m_ScaleTransform.ScaleX) / 2);

            // Recorded before the NaN and infinity check, so a skipped placement still becomes the
            // baseline for the next zoom.
            this.m_OldScale = this.m_ScaleTransform.ScaleX;
            this.m_dOldScalePersent = dCurrentScale;
            // Canvas.GetLeft returns NaN when Left was never set, and such values are not written
            // back.
            if (Double.IsInfinity(storePhotoOffsetX) || Double.IsNaN(storePhotoOffsetX) || Double.IsNaN(storePhotoOffsetY) || Double.IsInfinity(storePhotoOffsetY))
            {
                return;
            }

            if (storePhotoOffsetX != Double.NaN)
                storePhotoOffsetX = Math.Round(storePhotoOffsetX, 0);
            if (storePhotoOffsetY != Double.NaN)
                storePhotoOffsetY = Math.Round(storePhotoOffsetY, 0);

            Canvas.SetLeft(this.m_Image, storePhotoOffsetX);
            Canvas.SetTop(this.m_Image, storePhotoOffsetY);

            // Scale centre 0 makes the scale grow from the element's top-left, as the Left and Top
            // shift above assumes.
            m_ScaleTransform.CenterX = 0;
            m_ScaleTransform.CenterY = 0;
            CalculateShowSliderGrid(storePhotoOffsetX, storePhotoOffsetY);
        }

        /// <summary>
        /// //Displays the zoom out photo.放大
        /// </summary>
        /// <param name="dCurrentScale">D current scale.</param>
        public void DisplayZoomOutPhoto(double dCurrentScale)
        {
            // Zooms out while pulling the photo towards the canvas centre, reaching it when the
            // zoom returns to m_iOrginScale.
            this.m_RotateTranform.CenterX = (this.m_Image.Width * this.m_ScaleTransform.ScaleX / 2);
            this.m_RotateTranform.CenterY = (this.m_Image.Height * this.m_ScaleTransform.ScaleY / 2);
            m_ScaleTransform.CenterX = 0;
            m_ScaleTransform.CenterY = 0;

            double canvasOffsetX = 0;
            double canvasOffsetY = 0;

            // At the original scale the photo is simply centred using its unscaled size.
            if (this.m_iOrginScale == this.m_iCurrentScale)
            {
                this.deltaX = 0;
                this.deltaY = 0;
                canvasOffsetX = (this.Width - this.m_Image.Width) / 2;
                canvasOffsetY = (this.Height - this.m_Image.Height) / 2;
            }
            else
            {
                // Above the original scale the centre moves by the share of the remaining zoom-out
                // this step covers: original 100, previous 200, current 150, centre 80 px right of
                // the canvas centre gives deltaX = 80 × 50 / 100 = 40.
                if (m_iOrginScale < dCurrentScale)
                {
                    this.m_CurrentCenterPoint.X = (Canvas.GetLeft(this.m_Image) + (this.m_Image.Width * this.m_OldScale / 2));
                    this.m_CurrentCenterPoint.Y = (Canvas.GetTop(this.m_Image) + (this.m_Image.Height * this.m_OldScale / 2));
                    this.deltaX = (this.m_CurrentCenterPoint.X - this.Width / 2) * (this.m_dOldScalePersent - dCurrentScale) / (this.m_dOldScalePersent - this.m_iOrginScale);
                    this.deltaY = (this.m_CurrentCenterPoint.Y - this.Height / 2) * (this.m_dOldScalePersent - dCurrentScale) / (this.m_dOldScalePersent - this.m_iOrginScale);
                }
                else
                {
                    this.deltaX = 0;
                    this.deltaY = 0;
                }
                // Old Left minus the pull, minus half the width growth from the old to the new
                // scale; shrinking gives negative growth, so Left moves right and the centre stays
                // where deltaX put it.
                canvasOffsetX = Canvas.GetLeft(this.m_Image) - this.deltaX - (this.m_Image.Width * this.m_ScaleTransform.ScaleX - this.m_Image.Width * this.m_OldScale) / 2;
                canvasOffsetY = Canvas.GetTop(this.m_Image) - this.deltaY - (this.m_Image.Height * this.m_ScaleTransform.ScaleY - this.m_Image.Height * m_OldScale) / 2;
            }
            // Stored before the NaN check, as in DisplayZoomInPhoto.
            this.m_dOldScalePersent = dCurrentScale;
            this.m_OldScale = this.m_ScaleTransform.ScaleX;

            if (Double.IsInfinity(canvasOffsetX) || Double.IsNaN(canvasOffsetX) || Double.IsNaN(canvasOffsetY) || Double.IsInfinity(canvasOffsetY))
            {
                return;
            }

            if (canvasOffsetX != Double.NaN)
                canvasOffsetX = Math.Round(canvasOffsetX, 0);
            if (canvasOffsetY != Double.NaN)
                canvasOffsetY = Math.Round(canvasOffsetY, 0);

            Canvas.SetLeft(this.m_Image, canvasOffsetX);
            Canvas.SetTop(this.m_Image, canvasOffsetY);

            CalculateShowSliderGrid(canvasOffsetX, canvasOffsetY);

        }
        //DragPhotoBegain
        //The basic logic of do the Click Feature

        public void DisplayCursor(Point point, double imageContentWidth, double imageContentHeight)
        {
            // The test uses the frame rectangle, as the mouse-down test does.
            if (imageContentWidth > this.m_dRectangleWidth || imageContentHeight > this.m_dRectangleHeight)
            {
                // Photo larger than the frame: zones are fifths of the canvas width with integer
                // division, so a 1003-wide canvas pages back below x 200, forward above x 802, and
                // drags between.
                if (point.X < this.m_iCanvasWidth / 5)
                {
                    this.Cursor = this.PreCursor;
                    this.m_ClickToDisplayPhoto = ClickToDisplayPhotoEnum.PrePhoto;
                    return;
                }
                else if (point.X > this.m_iCanvasWidth * 4 / 5)
                {
                    this.Cursor = this.NextCursor;
                    this.m_ClickToDisplayPhoto = ClickToDisplayPhotoEnum.NextPhoto;
                    return;
                }
                else
                {
                    this.Cursor = Cursors.SizeAll;
                    this.m_ClickToDisplayPhoto = ClickToDisplayPhotoEnum.DragPhoto;
                    return;
                }
            }
            else
            {
                // Photo within the frame: fifths of the photo's own width from its Canvas.Left,
                // and the middle sets Normal, which neither drags nor pages.
                double leftTopOffSetX = Canvas.GetLeft(this.m_Image);
                double leftTopOffSetY = Canvas.GetTop(this.m_Image);

                if (point.X < leftTopOffSetX + imageContentWidth / 5)
                {
                    this.Cursor = this.PreCursor;
                    this.m_ClickToDisplayPhoto = ClickToDisplayPhotoEnum.PrePhoto;
                    return;
                }
                else if (point.X > leftTopOffSetX + imageContentWidth * 4 / 5)
                {
                    this.Cursor = this.NextCursor;
                    this.m_ClickToDisplayPhoto = ClickToDisplayPhotoEnum.NextPhoto;
                    return;
                }
                else
                {
                    this.Cursor = Cursors.Arrow;
                    this.m_ClickToDisplayPhoto = ClickToDisplayPhotoEnum.Normal;
                    return;
                }
            }
        }

        /// <summary>
        /// Refreshes the displayed size first, since scale or rotation may have changed since the
        /// last move.
        /// </summary>
        public void DisplayNotDragCursor(Point point)
        {
            CalculateImageContent();
            DisplayCursor(point, this.imageContentWidth, this.imageContentHeight);
        }
        /// <summary>
        /// Runs on mouse up when no drag ran; Normal and DragPhoto do nothing here.
        /// </summary>
        public void ProcessClickToDisplayPhoto()
        {
            if (this.m_ClickToDisplayPhoto == ClickToDisplayPhotoEnum.NextPhoto)
            {
                GlobalManager.g_MainWindow.RightDisplayPhotoControl.DisplayNextPhoto();
            }
            else if (this.m_ClickToDisplayPhoto == ClickToDisplayPhotoEnum.PrePhoto)
            {
                GlobalManager.g_MainWindow.RightDisplayPhotoControl.DisplayPrePhoto();
            }
        }
        //DragPhotoEnd
    }
}
