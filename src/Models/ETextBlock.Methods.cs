/*
 * Builds and manages the visuals behind a label text element. The constructor creates a TextBlock
 * wrapped in a Border, then drives the property setters from the other half of the class, which
 * push each value into those two elements. Editing handles come from a TextBlockAdorner that
 * SetAddoner must create before AddonerTurnOn or AddonerTurnOff can show or hide its thumbs. The
 * remaining methods copy an element through its millimetre values, style and toggle a patterned
 * border, and scale the text to fill the box.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace LabelsMaker.Models
{
    public partial class ETextBlock
    {
        /// <summary>
        /// Created by SetAddoner. AddonerTurnOn and AddonerTurnOff use it without a check, so
        /// SetAddoner has to run before either of them.
        /// </summary>
        TextBlockAdorner textBlockAdorner;
        /// <summary>
        /// Stays null when no adorner layer was found above the visual. AddonerTurnOn retries from
        /// the border's parent in that case.
        /// </summary>
        AdornerLayer adornerLayer;

        public ETextBlock()
        {
            // The TextBlock and Border must exist before any property below is set, because every
            // setter writes straight into them. Tag points back at this model, so code that only
            // holds the visual can reach it.
            this._TextBlock = new TextBlock();
            this._TextBlock.Tag = this;
            this._Border = new Border();
            this._Border.Tag = this;
            this.Width = 49.29;
            this.Height = 15.96;
            this.MinHeight = 1;
            this.MinWidth = 1;
            this.Text = "TextBlock";
            this.CanvasLeft = 0;
            this.CanvasTop = 0;
            this.Angle = 0;
            this.IsWraping = true;

            // System fonts plus the barcode font. The barcode font is added only when no system
            // family has the same name, so it can be picked from the list and matched by name on
            // load.
            this.FontsCollection = new ObservableCollection<FontFamily>(Fonts.SystemFontFamilies);
            if (!FontsCollection.Any(f => f.ToString() == BarcodeValueFormatter.BarcodeFontFamily.ToString()))
            {
                FontsCollection.Add(BarcodeValueFormatter.BarcodeFontFamily);
            }

            // Takes the WPF defaults of the fresh TextBlock, so the model starts in step with what
            // is drawn.
            this.TextBlockFontFamily = this._TextBlock.FontFamily;
            this.FontSize = this._TextBlock.FontSize;

            this._Border.Child = this._TextBlock;

        }
        /// <summary>
        /// создает немного другой по параметрам eTextBlock
        /// </summary>
        /// <returns> eTextBlock</returns>
        public ETextBlock CopyETextBlock()
        {
            // The constructor applies its defaults first and the initializer then overrides them.
            // Sizes and position go through the MM properties, so the copy lands on the same
            // millimetre geometry. Name, IsPrintMode and the adorner are not carried over, and a
            // null text becomes an empty string.
            var eTextBlock = new ETextBlock()
            {
                Text = String.Copy(string.IsNullOrEmpty(this.Text) ? "" : this.Text),
                Angle = this.Angle,
                HeightMM = this.HeightMM,
                WidthMM = this.WidthMM,
                TextBlockFontFamily = this.TextBlockFontFamily,
                FontSize = this.FontSize,
                IsWraping = this.IsWraping,
                CanvasTopMM = this.CanvasTopMM,
                CanvasLeftMM = this.CanvasLeftMM,
            };
            return eTextBlock;
        }
        /// <summary>
        /// Each call builds a new adorner, which is added only if the visual has an adorner layer
        /// above it.
        /// </summary>
        public void SetAddoner(Visual visual)
        {
            this.adornerLayer = AdornerLayer.GetAdornerLayer(visual);
            textBlockAdorner = new TextBlockAdorner(this);
            if (adornerLayer != null && textBlockAdorner != null)
            {
                adornerLayer.Add(textBlockAdorner);
            }
        }
        public void AddonerTurnOn()
        {
            // In print mode the handles stay hidden.
            if (IsPrintMode) return;
            if (adornerLayer == null)
            {
                this.adornerLayer = AdornerLayer.GetAdornerLayer(this._Border.Parent as Visual);
                adornerLayer.Add(this.textBlockAdorner);
            }
            textBlockAdorner.ThumbsVisibility(Visibility.Visible);
            return;
        }
        public void AddonerTurnOff()
        {
            textBlockAdorner.ThumbsVisibility(Visibility.Collapsed);
            return;
        }

        void BindPropertyTextBox(string nameOfThisProperty,
            DependencyProperty dpTextBlock)
        {
            Binding binding = new Binding(nameOfThisProperty);
            binding.Source = this;
            _TextBlock.SetBinding(dpTextBlock, binding);
        }

        void SetBorderStyle()
        {
            // Two 50x50 squares on opposite corners of a 100x100 area form one checker tile. The
            // brush squeezes that tile into 8x8 absolute units and repeats it, so the border shows
            // 4-unit coral squares alternating with gaps, matching the thickness of 4 used by
            // ShowBorders.
            GeometryGroup gg = new GeometryGroup();
            gg.Children.Add(new RectangleGeometry(new System.Windows.Rect(0, 0, 50, 50)));
            gg.Children.Add(new RectangleGeometry(new System.Windows.Rect(50, 50, 50, 50)));
            _Border.BorderBrush = new DrawingBrush()
            {
                Viewport = new System.Windows.Rect(0, 0, 8, 8),
                ViewportUnits = BrushMappingMode.Absolute,
                TileMode = TileMode.Tile,
                Drawing = new GeometryDrawing()
                {
                    Geometry = gg,
                    Brush = new SolidColorBrush(Colors.Coral)
                }
            };
        }
        public void ShowBorders()
        {
            _Border.BorderThickness = new Thickness(4);
        }
        public void HideBorders()
        {
            _Border.BorderThickness = new Thickness(0);
        }
        public void ScaleContentToFit()
        {
            if (_TextBlock == null || _Border == null) return;
            // Measuring with unlimited space gives the text's natural size regardless of the box
            // width, so wrapping only happens at explicit line breaks here.
            _TextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var desired = _TextBlock.DesiredSize;
            if (desired.Width <= 0 || desired.Height <= 0) return;

            // The Width and Height getters fall back to the rendered size of the border or text
            // block when no size is stored.
            double borderWidth = Width > 0 ? Width : _Border.Width;
            double borderHeight = Height > 0 ? Height : _Border.Height;
            if (borderWidth <= 0 || borderHeight <= 0) return;

            double scaleX = borderWidth / desired.Width;
            double scaleY = borderHeight / desired.Height;
            // The tighter axis decides a uniform scale. Example: a 100x20 box with 200x10 text
            // gives scaleX 0.5 and scaleY 2, so scale = 0.5 * 0.98 = 0.49 and the text is drawn 98
            // by 4.9.
            double scale = Math.Min(scaleX, scaleY) * 0.98; // keep a small padding buffer

            if (double.IsNaN(scale) || double.IsInfinity(scale) || scale <= 0) return;

            // A render transform does not change layout, so the border keeps its size. Origin
            // (0,0) keeps the scaled text pinned at the top-left corner.
            _TextBlock.RenderTransform = new ScaleTransform(scale, scale);
            _TextBlock.RenderTransformOrigin = new Point(0, 0);
        }
    }
}
