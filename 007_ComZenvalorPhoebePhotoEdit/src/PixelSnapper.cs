/*
 * Decorator that places its single child at whole-pixel offsets. CalculateOffset works out the
 * child's position from its alignments and margins, ArrangeOverride rounds that position and
 * arranges the child at its desired size, and the decorator always reports the full size it was
 * given.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 重写Decorator，使得内部控件按照像素级对齐
    /// </summary>
    public class PixelSnapper : Decorator
    {
        protected override Size ArrangeOverride(Size finalSize)
        {
            // A child must be set, because Child is used below without a check.
            Point offset = CalculateOffset(finalSize, this.Child);
            // Math.Round rounds midpoints to even, so 10.5 becomes 10 and 11.5 becomes 12.
            offset.X = Math.Round(offset.X);
            offset.Y = Math.Round(offset.Y);
            this.Child.Arrange(new Rect(offset, this.Child.DesiredSize));
           
            return finalSize;
        }

        /// <summary>
        /// 根据基准元素匹配情况，计算xy轴偏移尺寸
        /// </summary>
        /// <param name="finalSize">最大控件尺寸</param>
        /// <param name="ui">Decorator的基准元素</param>
        /// <returns>x，y轴偏移尺寸</returns>
        private Point CalculateOffset(Size finalSize, UIElement ui)
        {
            Point offset = new Point(0, 0);
            // A child that is not a FrameworkElement has no alignment or margin to read, so it is
            // placed at the top-left corner.
            if (!(ui is FrameworkElement))
            {
                return offset;
            }
            FrameworkElement uiElement = (ui as FrameworkElement);

            //记录展现控件的尺寸
            Size desSize = uiElement.DesiredSize;
            // Stretch matches no case and leaves X at 0.
            switch (uiElement.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    offset .X = uiElement.Margin.Left;
                    break;
                case HorizontalAlignment.Right:
                    // With a width of 200, a child width of 50 and a right margin of 10, X is 140.
                    offset.X = finalSize.Width - uiElement.Margin.Right - desSize.Width;
                    break;
                case HorizontalAlignment.Center:
                    // Center uses the decorator's own margin, not the child's. With a width of
                    // 200, a child width of 50 and margins of 10 and 30, X is (200-50+10-30)/2 =
                    // 65.
                    offset.X = (finalSize.Width - desSize.Width + this.Margin.Left - this.Margin.Right) / 2;
                    break;
            }
            // Stretch also leaves Y at 0.
            switch (uiElement.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    offset.Y = uiElement.Margin.Top;
                    break;
                case VerticalAlignment.Bottom:
                    offset.Y = finalSize.Height - uiElement.Margin.Bottom - desSize.Height;                
                    break;
                case VerticalAlignment.Center:
                    offset.Y = (finalSize.Height - desSize.Height + this.Margin.Top - this.Margin.Bottom ) / 2;
                    break;
            }
            return offset;
        }
    }
}
