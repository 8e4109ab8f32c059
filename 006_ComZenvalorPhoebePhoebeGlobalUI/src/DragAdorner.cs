/*
 * Draws translucent snapshots of one or more elements as a grid of 75-unit tiles that follows the
 * pointer during a drag. Each element is held as a VisualBrush. Setting LeftOffset and TopOffset
 * centres the first tile on the pointer, and the AdornerLayer is then asked to update. The layer
 * then reads GetDesiredTransform, which adds the offset as a translation. OnRender lays the
 * brushes in rows of about the square root of their count, overlapping by 4 units and fading with
 * distance from the first tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{    
    /// <summary>
    /// Represents the DraggableAdorner feature of the application. This is not general-purpose class.
    /// </summary>
    public class DragAdorner : Adorner
    {
        #region Members, Properties & Variables
        /// <summary>
        /// Holds one VisualBrush per added element, in the order added.
        /// </summary>
        List<VisualBrush> itemsToDraw = new List<VisualBrush>();

        protected double XCenter, YCenter;
        /// <summary>
        /// Sets the tile edge length and also gives the centre offsets used by the position
        /// setters.
        /// </summary>
        double s_fMaxSize = 75;

        /// <summary>
        /// Holds the square root of the item count; a row wraps once its column index reaches this
        /// value, so 4 items give 2 per row and 5 items (2.236) give 3.
        /// </summary>
        double NPerRow;

        private double _leftOffset, _topOffset;

        System.Windows.Rect rect;
        #endregion

        /// <summary>
        /// The owner is passed to the base, so it becomes AdornedElement and is the element the
        /// layer updates; adornedElement is only drawn.
        /// </summary>
        public DragAdorner(UIElement owner, UIElement adornedElement, System.Windows.Point p)
            : base(owner)
        {
            Size d_size = new Size(s_fMaxSize, s_fMaxSize);
            
            // Keeps the adorner out of hit tests, so elements beneath the pointer still receive
            // input.
            this.IsHitTestVisible = false;

            rect = new System.Windows.Rect(p, d_size);

            XCenter = s_fMaxSize / 2;
            YCenter = s_fMaxSize / 2;
            
            AddItem(adornedElement);
        }


        #region Public Methods / Properties

        /// <summary>
        /// 撰入引用到元素中
        /// </summary>
        /// <param name="itemToDraw">控件</param>
        public void AddItem(Visual itemToDraw)
        {
            VisualBrush vb = new VisualBrush();

            vb.Visual = itemToDraw;
            vb.Opacity = 0.75;
            itemsToDraw.Add(vb);

            NPerRow = Math.Sqrt(itemsToDraw.Count);
        }


        public double LeftOffset
        {
            get
            {
                return _leftOffset;
            }
            set
            {
                // Stores the position minus half a tile; setting 200 stores 162.5, and the getter
                // returns that.
                _leftOffset = value - XCenter;
                UpdateLocation();
            }
        }


        public double TopOffset
        {
            get
            {
                return _topOffset;
            }
            set
            {
                _topOffset = value - YCenter;
                UpdateLocation();
            }
        }

        public void CleanItem()
        {
            if (itemsToDraw != null)
            {
                itemsToDraw.Clear();
            }
        } 

        public System.Windows.Size RectSize
        {
            get
            {
                return rect.Size;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Base Override, deals with the transforms performed on the Adorner, generally not requiring any custom implementations.
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // The translation comes after the base transform, so it shifts the adorner in layer
            // coordinates.
            result.Children.Add(new TranslateTransform(_leftOffset, _topOffset));

            return result;
        }

        /// <summary>
        /// Override of Render, which actually performs the drawing of the Adorner.
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            int nPer = 0;
            System.Windows.Rect rect_forDraw = rect;
            int nRowCount = 0;
            foreach (VisualBrush v in itemsToDraw)
            {
                // The next row starts 71 units (75 minus 4) lower, at the original X.
                if (nPer >= NPerRow)
                {
                    rect.Y = rect.Y + (rect.Size.Height - 4);
                    rect.X = rect_forDraw.X;
                    nPer = 0;
                    nRowCount++;
                }
                // The first tile gets 0.6 opacity and the rest of the first two rows and columns
                // get 0.2. All other tiles get 0.05, and this replaces the 0.75 set in AddItem.
                if (nPer <= 0 && nRowCount <= 0)
                {
                    v.Opacity = 0.6; 
                }
                else if (nPer <= 1 && nRowCount <= 1)
                {
                    v.Opacity = 0.2;
                }
                else
                {
                    v.Opacity = 0.05;
                }
                drawingContext.DrawRectangle(v, new Pen(), rect);
                // Steps by tile width minus 4, so neighbouring tiles overlap by 4 units.
                rect.X = rect.X + (rect.Size.Width - 4);
                nPer++;
            }
            // The rect field serves as a cursor during the loop; restoring it keeps the origin
            // fixed for the next render.
            rect = rect_forDraw;
        }
        #endregion

        /// <summary>
        /// 设置RectX、RectY的值
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        public void SetOffsets(double X,double Y)
        {
            LeftOffset = X;
            TopOffset = Y;
        }

        #region Private Helpers

        /// <summary>
        /// This method updates the adorner actual position using the parent AdornerLayer
        /// source: http://msdn.microsoft.com/en-us/library/ms743730.aspx
        /// </summary>
        private void UpdateLocation()
        {
            AdornerLayer parent = this.Parent as AdornerLayer;
            if (parent != null)
            {
                parent.Update(AdornedElement);
            }
        }

        #endregion
    }
    
}
