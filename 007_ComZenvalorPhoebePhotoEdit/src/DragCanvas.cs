/*
 * A Canvas whose direct children can be moved with the left mouse button. A preview button-down
 * finds the child that was hit, caches the cursor position and the child's Left/Right and
 * Top/Bottom offsets, and captures the mouse. Each preview mouse move turns the cursor's travel
 * since button-down into new offsets and writes them back. Button-up releases the element. When
 * AllowDragOutOfView is false, moves are clamped so the element keeps covering a centred area
 * sized from m_photoRuly, with width and height swapped when m_rotateTranform is not a multiple of
 * 180 degrees.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.FManager;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class DragCanvas : Canvas
    {
        #region Private Data

        UIElement elementBeingDragged;
        /// <summary>
        /// Taken relative to this canvas at button-down. Each move measures travel from here, not
        /// from the previous move.
        /// </summary>
        Point origCursorLocation;
        /// <summary>
        /// Offset at button-down, read from Left or Right (Top or Bottom) as chosen by
        /// ResolveOffset.
        /// </summary>
        double origHorizOffset;
        double origVertOffset;
        /// <summary>
        /// True when the horizontal offset is Canvas.Left. False when it is Canvas.Right, where
        /// cursor travel must be subtracted.
        /// </summary>
        bool modifyLeftOffset;
        bool modifyTopOffset;
        /// <summary>
        /// Set only at the end of a button-down that found a draggable child; moves are ignored
        /// until then.
        /// </summary>
        bool isDragInProgress;
        /// <summary>
        /// Only Width and Height are used, as the size of the centred area the dragged element must
        /// keep covering. They are swapped for rotated photos at each button-down.
        /// </summary>
        public Rect m_relativetoCanvasRect;
        /// <summary>
        /// Must be assigned before the first left button-down, which reads its Angle.
        /// </summary>
        public RotateTransform m_rotateTranform;
        /// <summary>
        /// Supplies the Width and Height that m_relativetoCanvasRect is built from.
        /// </summary>
        public PhotoRuly m_photoRuly = new PhotoRuly(PhotoSize.Ruly_20x20, 30, 80, true);

        #region dependency property
        public static readonly DependencyProperty CanBeDraggedProperty;
        public static readonly DependencyProperty AllowDraggingProperty;

        public static readonly DependencyProperty AllowDragOutOfViewProperty;

        public static readonly DependencyProperty ResizeImageProperty;

        public static readonly DependencyProperty PhotoRulyProperty;

        public static readonly DependencyProperty PhotoDisplayAngleProperty;

        #endregion

        #endregion // Private Data

        #region Public Methods

        /// <summary>
        /// Gets whether the specified UIElement can be dragged.  Set by the
        /// test code when adding elements to the DragCanvas.
        /// </summary>
        public static bool GetCanBeDragged(UIElement uiElement)
        {
            // A null element counts as not draggable. This is what makes the ElementBeingDragged
            // setter store null when the hit test finds no child.
            if (uiElement == null)
                return false;
            else
                return (bool)uiElement.GetValue(CanBeDraggedProperty);
        }

        /// <summary>
        /// Sets whether the specified UIElement can be dragged.  Set by the
        /// test code when adding elements to the DragCanvas.
        /// </summary>
        public static void SetCanBeDragged(UIElement uiElement, bool value)
        {
            if (uiElement != null)
                uiElement.SetValue(CanBeDraggedProperty, value);
        }

        /// <summary>
        /// CanBeDragged is attached with a default of true, so every child is draggable unless set
        /// otherwise. A PhotoDisplayAngle change re-runs measure and arrange.
        /// </summary>
        static DragCanvas()
        {
            PhotoDisplayAngleProperty =
                DependencyProperty.Register("PhotoDisplayAngle", typeof(double), typeof(DragCanvas),
                new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange));


            AllowDraggingProperty =
                DependencyProperty.Register("AllowDragging", typeof(bool), typeof(DragCanvas), new PropertyMetadata(true));

            AllowDragOutOfViewProperty =
                DependencyProperty.Register("AllowDragOutOfView", typeof(bool), typeof(DragCanvas), new UIPropertyMetadata(false));

            CanBeDraggedProperty =
                DependencyProperty.RegisterAttached(
                    "CanBeDragged",
                    typeof(bool),
                    typeof(DragCanvas),
                    new UIPropertyMetadata(true));
            // ResizeImage defaults to 1.0, and its change callback does nothing.
            ResizeImageProperty =
                DependencyProperty.Register("ResizeImage", typeof(double), typeof(DragCanvas),
                new FrameworkPropertyMetadata(1.0, new PropertyChangedCallback(ResizeImageChangedCallback)));
        }

        public DragCanvas()
        {
            // Starting cover size before any rotation is considered; each button-down recomputes
            // it.
            m_relativetoCanvasRect.Width = m_photoRuly.Width;
            m_relativetoCanvasRect.Height = m_photoRuly.Height;
        }

        /// <summary>
        /// Defaults to true. When false, the ElementBeingDragged getter returns null and the setter
        /// clears the stored element.
        /// </summary>
        public bool AllowDragging
        {
            get { return (bool)GetValue(AllowDraggingProperty); }
            set { SetValue(AllowDraggingProperty, value); }
        }
        public double ResizeImage
        {
            get { return (double)GetValue(ResizeImageProperty); }
            set { SetValue(ResizeImageProperty, value); }
        }
        /// <summary>
        /// Indicates the angle of the photoangle
        /// </summary>
        public double PhotoDisplayAngle
        {
            get { return (double)GetValue(PhotoDisplayAngleProperty); }
            set { SetValue(PhotoDisplayAngleProperty, value); }
        }
        /// <summary>
        /// Defaults to false, so moves are clamped unless this is turned on.
        /// </summary>
        public bool AllowDragOutOfView
        {
            get { return (bool)GetValue(AllowDragOutOfViewProperty); }
            set { SetValue(AllowDragOutOfViewProperty, value); }
        }

        /// <summary>
        /// Makes the specified UIElement appear on top of all other elements
        /// on the Canvas.
        /// </summary>
        /// <param name="element">
        /// A UIElement that is a child of the Canvas.
        /// </param>
        public void BringToFront(UIElement element)
        {
            // UpdateZOrder throws ArgumentNullException for null and ArgumentException for an
            // element not in Children.
            UpdateZOrder(element, true);
        }

        /// <summary>
        /// Moves the specified UIElement underneath all other elements
        /// on the Canvas.
        /// </summary>
        /// <param name="element">
        /// A UIElement that is a child of the Canvas.
        /// </param>
        public void SendToBack(UIElement element)
        {
            UpdateZOrder(element, false);
        }
        #endregion // Public Methods

        #region Protected Overrides
        /// <summary>
        /// Gets/sets which UIElement is currently being dragged.
        /// </summary>
        public UIElement ElementBeingDragged
        {
            get
            {
                // With dragging off, the getter reports no element even if one is stored, so the
                // move handler and ArrangeOverride treat dragging as stopped.
                if (!AllowDragging)
                {
                    return null;
                }
                return elementBeingDragged;
            }
            protected set
            {
                // Capture is released from the previous element before it is replaced, including
                // when null is assigned on mouse-up.
                if (elementBeingDragged != null)
                {
                    elementBeingDragged.ReleaseMouseCapture();
                }
                if (!AllowDragging)
                {
                    elementBeingDragged = null;
                    return;
                }

                 // Capturing keeps mouse moves coming to the element after the cursor leaves it.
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
        /// Walks up from the hit object, using the visual parent for Visual or Visual3D and the
        /// logical parent otherwise, until it reaches a direct child of this canvas. It returns
        /// null when it runs out of parents, for example for a click on the canvas background.
        /// </summary>
        public UIElement FindCanvasChild(DependencyObject depObj)
        {
            while (depObj != null)
            {
                UIElement elem = depObj as UIElement;
                if (elem != null && base.Children.Contains(elem))
                    break;

                if (depObj is Visual || depObj is System.Windows.Media.Media3D.Visual3D)
                    depObj = VisualTreeHelper.GetParent(depObj);
                else
                    depObj = LogicalTreeHelper.GetParent(depObj);
            }
            return depObj as UIElement;
        }

        private static void ResizeImageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // Example: a photo size of 20 wide by 30 high at Angle 90 gives a cover 30 wide and 20
            // high. At 0 or 180 the sizes are kept as they are.
            if (m_rotateTranform.Angle % 180 == 0)
            {
                m_relativetoCanvasRect.Height = m_photoRuly.Height;

                m_relativetoCanvasRect.Width = m_photoRuly.Width;
            }
            else if (m_rotateTranform.Angle % 180 != 0)
            {
                m_relativetoCanvasRect.Width = m_photoRuly.Height;

                m_relativetoCanvasRect.Height = m_photoRuly.Width;
            }

            // You need the PreviewMouseLeftButtonDown event to fire 
            // when over child elements.
            isDragInProgress = false;

            // Cache the mouse cursor location.
            origCursorLocation = e.GetPosition(this);

            // Walk up the visual tree to find the object 
            // that the user is trying to drag.Act. the Children of DragCanvas
            ElementBeingDragged = FindCanvasChild(e.Source as DependencyObject);// this.ElementBeingDragged which is Children of DragCanvas ;not Children of the ImageOfDragCanvas-Rectangle

            // No draggable child was hit, or dragging is off. The event is left unhandled and
            // isDragInProgress stays false.
            if (ElementBeingDragged == null)
                return;

            // Cache the initial offset of the element being dragged.
            // These values will either be double.NaN or a valid double.
            double elemLeft = Canvas.GetLeft(ElementBeingDragged);
            double elemRight = Canvas.GetRight(ElementBeingDragged);
            double elemTop = Canvas.GetTop(ElementBeingDragged);
            double elemBottom = Canvas.GetBottom(ElementBeingDragged);

            // Left is used when set, otherwise Right, otherwise 0 on the Left side. For example,
            // Left NaN and Right 40 give an offset of 40 with modifyLeftOffset false.
            origHorizOffset = ResolveOffset(elemLeft, elemRight, out modifyLeftOffset);
            origVertOffset = ResolveOffset(elemTop, elemBottom, out modifyTopOffset);

            // Handle the event.


            e.Handled = true;
            // Enables the move handler. It stays true after mouse-up, but the cleared
            // ElementBeingDragged stops further moves.
            isDragInProgress = true;
        }


        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            if (ElementBeingDragged == null || !isDragInProgress)
                return;

            // Get the position of the mouse cursor, relative to the Canvas.
            Point cursorLocation = e.GetPosition(this);
            //Calculate the Distance of the mousepoint startpoint and endpoint
            double newHorizontalOffset;
            // Travel is added to a Left offset and subtracted from a Right offset. For example,
            // Right 40 with the cursor moved +10 gives 30.
            if (modifyLeftOffset)
                newHorizontalOffset = origHorizOffset + (cursorLocation.X - origCursorLocation.X);
            else
                newHorizontalOffset = origHorizOffset - (cursorLocation.X - origCursorLocation.X);

            double newVerticalOffset;
            if (modifyTopOffset)
                newVerticalOffset = origVertOffset + (cursorLocation.Y - origCursorLocation.Y);
            else
                newVerticalOffset = origVertOffset - (cursorLocation.Y - origCursorLocation.Y);


            if (!AllowDragOutOfView)
            {
                // Gives the element's left/top rectangle at the proposed offsets, which the edge
                // tests below use.
                Rect elemRect = this.CalculateDragElementRect(newHorizontalOffset, newVerticalOffset);
                string.Format("newHorizontalOffset : {0},newVerticalOffset:{1}", newHorizontalOffset, newVerticalOffset);
                string.Format("elemRect.Width {0}", elemRect.Width);
                string.Format("elemRect.Height {0}", elemRect.Height);
                string.Format("elemRect.x {0}", elemRect.X);
                string.Format("elemRect.Y {0}", elemRect.Y);

                //Determine whether the new offset value of the child element contains the photo"Edit and display area" 
                //Horizontal direction
                bool EdgeisInvalidInTheRightEdge = (this.Width - elemRect.Width - elemRect.X) >
                                                    (this.Width / 2 - m_relativetoCanvasRect.Width / 2);
                bool EdgeisInvalidInTheLeftEdge = (elemRect.X > (this.Width / 2 - m_relativetoCanvasRect.Width / 2));

                // Example: canvas Width 800 and cover width 400 put the cover from 200 to 600. A
                // 500-wide element at X 50 ends at 550, inside the cover, so the offset is pulled
                // to 600 - 500 = 100. Because the right-edge test comes first, an element narrower
                // than the cover is aligned to the cover's right edge.
                if (EdgeisInvalidInTheRightEdge)
                {
                    newHorizontalOffset = this.Width / 2 + (m_relativetoCanvasRect.Width / 2) - elemRect.Width; ;
                }
                else if (EdgeisInvalidInTheLeftEdge)
                {
                    newHorizontalOffset = this.Width / 2 - (m_relativetoCanvasRect.Width / 2);
                }
                //Vertical direction
                bool EdgeisInvalidInTheTopEdge = (elemRect.Y > (this.Height / 2 - m_relativetoCanvasRect.Height / 2));

                bool EdgeisInvalidInTheDownEdge = ((elemRect.Y + elemRect.Height)
                                                   < (this.Height / 2 + (m_relativetoCanvasRect.Height / 2)));

                // The top test comes first here, so an element shorter than the cover is aligned
                // to the cover's top. Otherwise, a bottom edge above the cover's bottom is pulled
                // down to meet it.
                if (EdgeisInvalidInTheTopEdge)
                {
                    newVerticalOffset = this.Height / 2 - (m_relativetoCanvasRect.Height / 2);
                }
                else if (EdgeisInvalidInTheDownEdge)
                {
                    newVerticalOffset = this.Height / 2 + (m_relativetoCanvasRect.Height / 2) - elemRect.Height;
                }
            }


            // Update the position of the Drag UIElement on the Canvas.
            //鼠标拖动Image移动Image
            if (modifyLeftOffset)
            {
                // The offset is written back to the same side it was read from at button-down:
                // Left or Right, Top or Bottom.
                Canvas.SetLeft(ElementBeingDragged, newHorizontalOffset);
                string.Format("Canvas.SetLeft newHorizontalOffset {0},canvans.getleft {1}", newHorizontalOffset,
                            Canvas.GetLeft(ElementBeingDragged));
            }
            else
            {
                Canvas.SetRight(ElementBeingDragged, newHorizontalOffset);
                string.Format(" Canvas.SetRight");
            }
            if (modifyTopOffset)
            {
                Canvas.SetTop(ElementBeingDragged, newVerticalOffset);
                string.Format("SetTop");
            }
            else
            {
                Canvas.SetBottom(ElementBeingDragged, newVerticalOffset);
                string.Format("SetBottom");
            }
            string.Format("DragCanvas:ArrangeOverride：Move Drag Element: newHorizontalOffset :{0},newVerticalOffset:{1}",
                            newHorizontalOffset, newVerticalOffset);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            // Assigning null through the setter releases mouse capture and ends the drag; the
            // release of any mouse button does this.
            ElementBeingDragged = null;
        }

        /// <summary>
        /// Override the Arrange PhotoImage Override
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size size)
        {
            // Only the first child is arranged, and only while a drag element is set; otherwise
            // this pass arranges no child. x and y stay 0 unless the dragged element has Left or
            // Top set, in which case the first child's values are used.
            double x = 0;
            double y = 0;

            if (Children.Count > 0 && Children[0] != null && ElementBeingDragged != null)
            {
                if (!Double.IsNaN(Canvas.GetTop(ElementBeingDragged)))
                    y = Canvas.GetTop(Children[0]);

                if (!Double.IsNaN(Canvas.GetLeft(ElementBeingDragged)))
                    x = Canvas.GetLeft(Children[0]);

                Children[0].Arrange(new Rect(new Point(x, y), Children[0].DesiredSize));
                return size;
            }
            return size;
        }
        #endregion // Protected Overrides

        #region Private Helpers

        /// <summary>
        /// Returns a Rect that describes where the element being dragged will be located when 
        /// its offset is set to the specified values.
        /// </summary>
        /// <param name="newHorizOffset"></param>
        /// <param name="newVertOffset"></param>
        /// <returns></returns>
        Rect CalculateDragElementRect(double newHorizOffset, double newVertOffset)
        {
            // The move handler checks for null before calling, so this throws only if that
            // precondition is broken.
            if (ElementBeingDragged == null)
                throw new InvalidOperationException("ElementBeingDragged is null.");

            // RenderSize comes from the last layout pass, so an element not yet arranged measures
            // 0x0.
            Size elemSize = ElementBeingDragged.RenderSize;

            // Mode the location of the element to the given offsets.

            double elemLeft;
            // Converts a Right offset to a left coordinate. For example, ActualWidth 800, Right
            // 100 and width 300 give a left of 400.
            if (modifyLeftOffset)
                elemLeft = newHorizOffset;
            else
                elemLeft = this.ActualWidth - newHorizOffset - elemSize.Width;

            double elemTop;
            if (modifyTopOffset)
                elemTop = newVertOffset;
            else
                elemTop = this.ActualHeight - newVertOffset - elemSize.Height;

            string.Format("newHorizOffset:{0},this.ActualWidth - newHorizOffset - elemSize.Width:{1}", newHorizOffset,
                         this.ActualWidth - newHorizOffset - elemSize.Width);
            Point elemLoc = new Point(elemLeft, elemTop);

            string.Format("elemLoc : elemLoc.X:{0},elemLoc.Y:{1},elemSize.Width:{2},elemSize.Height{3},this.ElementBeingDragged,this.ElementBeingDragged",
                        elemLoc.X, elemLoc.Y, elemSize.Width, elemSize.Height);
            return new Rect(elemLoc, elemSize);
        }

        /// <summary>
        /// Picks side1 (Left or Top) when it is a number, else side2 (Right or Bottom), else 0 on
        /// side1. useSide1 reports which side later moves must write.
        /// </summary>
        private static double ResolveOffset(double side1, double side2, out bool useSide1)
        {
            // Calculate horizontal offset.
            useSide1 = true;
            double result;
            if (Double.IsNaN(side1))
            {
                if (Double.IsNaN(side2))
                    result = 0;
                else
                {
                    result = side2;
                    useSide1 = false;
                }
            }
            else
                result = side1;
            return result;
        }

        /// <summary>
        /// Helper method used by BringToFront and SendToBack.  Do not call
        /// this directly from your code.
        /// </summary>
        void UpdateZOrder(UIElement element, bool bringToFront)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (!base.Children.Contains(element))
                throw new ArgumentException("Must be a child element of the Canvas.", "element");

            // Determine the Z-order for the element.
            int elemNewZIndex = -1;
            // Bringing to front gives an index of the non-collapsed child count minus one, so 4
            // visible children give 3. Sending to back gives 0.
            if (bringToFront)
            {
                foreach (UIElement elem in base.Children)
                {
                    if (elem.Visibility != Visibility.Collapsed)
                        elemNewZIndex++;
                }
            }
            else
            {
                elemNewZIndex = 0;
            }

            // Determine the Z-index delta for the other elements.
            int offset = (elemNewZIndex == 0) ? +1 : -1;

            // Children past the element's old index shift one step to close the gap. Toward the
            // front, those above it drop by 1; toward the back, those below it rise by 1. The step
            // is +1 whenever the new index is 0.
            int elemCurZIndex = Panel.GetZIndex(element);

            foreach (UIElement elem in base.Children)
            {
                if (elem == element)
                    Panel.SetZIndex(element, elemNewZIndex);
                else
                {
                    int zIndex = Panel.GetZIndex(elem);
                    if (bringToFront && elemCurZIndex < zIndex ||
                        !bringToFront && zIndex < elemCurZIndex)
                    {
                        Panel.SetZIndex(elem, zIndex + offset);
                    }
                }
            }
        }
        #endregion // Private Helpers

        /// <summary>
        /// Claims all of the available size and does not measure the children.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            return availableSize;
        }
    }
}
