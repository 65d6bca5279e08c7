/*
 * Keeps four corner thumbs as its own visual children and places them around the adorned Border. A
 * drag on any thumb passes its deltas, with that thumb's fixed left and top flags, to one shared
 * resize step that writes back to the ETextBlock. The thumbs start collapsed and are shown or
 * hidden together through ThumbsVisibility.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace LabelsMaker.Models
{
    /// <summary>
    /// Resize thumbs at the corners of a block's Border. Dragging a thumb changes the block's size
    /// through its own setters; the left and top thumbs also move the block so that the opposite
    /// corner stays put.
    /// </summary>
    public class TextBlockAdorner : Adorner
    {
        const double ThumbSize = 8;

        readonly ETextBlock eTextBlock;
        readonly VisualCollection visualChildren;
        readonly Thumb topLeft;
        readonly Thumb topRight;
        readonly Thumb bottomLeft;
        readonly Thumb bottomRight;

        public TextBlockAdorner(ETextBlock eTextBlock) : base(eTextBlock._Border)
        {
            this.eTextBlock = eTextBlock;
            // The adorner owns this collection, and VisualChildrenCount and GetVisualChild expose
            // it, so the thumbs get rendered and hit-tested.
            visualChildren = new VisualCollection(this);
            topLeft = CreateThumb(Cursors.SizeNWSE, true, true);
            topRight = CreateThumb(Cursors.SizeNESW, false, true);
            bottomLeft = CreateThumb(Cursors.SizeNESW, true, false);
            bottomRight = CreateThumb(Cursors.SizeNWSE, false, false);
            ThumbsVisibility(Visibility.Collapsed);
        }

        public void ThumbsVisibility(Visibility visibility)
        {
            topLeft.Visibility = visibility;
            topRight.Visibility = visibility;
            bottomLeft.Visibility = visibility;
            bottomRight.Visibility = visibility;
        }

        Thumb CreateThumb(Cursor cursor, bool isLeft, bool isTop)
        {
            var thumb = new Thumb()
            {
                Width = ThumbSize,
                Height = ThumbSize,
                Cursor = cursor,
                Background = Brushes.Coral
            };
            // The lambda captures isLeft and isTop, so each thumb keeps its own corner's direction
            // for every drag.
            thumb.DragDelta += (sender, e) => Resize(e.HorizontalChange, e.VerticalChange, isLeft, isTop);
            visualChildren.Add(thumb);
            return thumb;
        }

        void Resize(double horizontalChange, double verticalChange, bool isLeft, bool isTop)
        {
            // Left and top thumbs invert the delta, so dragging left grows the width. The result
            // is clamped to the minimum. Example: Width 50, MinWidth 20, left thumb dragged +40
            // gives 10, clamped to 20.
            double width = Math.Max(eTextBlock.MinWidth, eTextBlock.Width + (isLeft ? -horizontalChange : horizontalChange));
            double height = Math.Max(eTextBlock.MinHeight, eTextBlock.Height + (isTop ? -verticalChange : verticalChange));
            // This must run before Width is overwritten, because it shifts by old minus new size
            // to keep the opposite edge fixed. In the example above, CanvasLeft grows by 50 - 20 =
            // 30.
            if (isLeft) eTextBlock.CanvasLeft += eTextBlock.Width - width;
            if (isTop) eTextBlock.CanvasTop += eTextBlock.Height - height;
            eTextBlock.Width = width;
            eTextBlock.Height = height;
        }

        /// <summary>
        /// Each thumb is centred on a corner of the adorned element's rendered size, so half of it
        /// sits outside the Border.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double width = AdornedElement.RenderSize.Width;
            double height = AdornedElement.RenderSize.Height;
            double half = ThumbSize / 2;
            topLeft.Arrange(new Rect(-half, -half, ThumbSize, ThumbSize));
            topRight.Arrange(new Rect(width - half, -half, ThumbSize, ThumbSize));
            bottomLeft.Arrange(new Rect(-half, height - half, ThumbSize, ThumbSize));
            bottomRight.Arrange(new Rect(width - half, height - half, ThumbSize, ThumbSize));
            return finalSize;
        }

        protected override int VisualChildrenCount => visualChildren.Count;

        protected override Visual GetVisualChild(int index) => visualChildren[index];
    }
}
