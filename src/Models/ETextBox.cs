/*
 * Models a draggable text element: a TextBlock placed directly on a canvas, with its text,
 * position, size, font and rotation mirrored from notifying properties. The TextBlock's Text is
 * also bound two-way back to the Text property. Pressing the mouse on the block starts a drag that
 * captures the mouse and moves the block on each mouse move until the button is released.
 */
using LabelsMaker.Models.Base;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace LabelsMaker.Models
{
    internal class ETextBox : PropertyChangeNotifier
    {
        TextBlock textBlock;
        Canvas canvas;
        /// <summary>
        /// Grab point inside the TextBlock, recorded on mouse down and compared with each later
        /// position.
        /// </summary>
        Point startPoint;
        #region Properties
        public TextBlock _TextBlock
        {
            get { return textBlock; }
            set
            {
                this.Set(ref textBlock, value);
            }
        }
        string name;
        public string Name
        {
            get { return this.name; }
            set { this.Set(ref name, value); }
        }
        string text;
        public string Text
        {
            get { return this.text; }
            // _TextBlock must be set first; the constructor does that before any other property.
            set { this.Set(ref text, value); _TextBlock.Text = value; }
        }
        double canvasTop;
        public double CanvasTop
        {
            get { return this.canvasTop; }
            // Positions the TextBlock itself on its parent canvas, unlike ETextBlock, which
            // positions a Border.
            set { this.Set(ref canvasTop, value); Canvas.SetTop(_TextBlock, value); }
        }
        double canvasLeft;
        public double CanvasLeft
        {
            get { return this.canvasLeft; }
            set { this.Set(ref canvasLeft, value); Canvas.SetLeft(_TextBlock, value); }
        }
        double width;
        public double Width
        {
            get { return this.width; }
            set { this.Set(ref width, value); _TextBlock.Width = value; }
        }
        double height;
        public double Height
        {
            get { return this.height; }
            set { this.Set(ref height, value); _TextBlock.Height = value; }
        }
        double fontSize;
        public double FontSize
        {
            get { return this.fontSize; }
            set { this.Set(ref fontSize, value); _TextBlock.FontSize = value; }
        }
        double angle;
        public double Angle
        {
            get { return this.angle; }
            // A render transform rotates only the drawing, so the layout size and canvas position
            // are unaffected.
            set { this.Set(ref angle, value); _TextBlock.RenderTransform = new RotateTransform(value); }
        }
        #endregion
        #region Collections
        ObservableCollection<FontFamily> fontsCollection;
        public ObservableCollection<FontFamily> FontsCollection
        {
            get { return this.fontsCollection; }
            private set { this.Set(ref fontsCollection, value); }
        }
        #endregion
        FontFamily textBlockFontFamily;
        public FontFamily TextBlockFontFamily
        {
            get { return this.textBlockFontFamily; }
            set
            {
                this.Set(ref textBlockFontFamily, value);
                this._TextBlock.FontFamily = value;
            }
        }
        public ETextBox()
        {
            // Created first because every setter below writes into it.
            this._TextBlock = new TextBlock();

            this.Text = "Я текстблок!";
            this.CanvasLeft = 100;
            this.CanvasTop = 100;
            this.Width = 100;
            this.Height = 75;
            this.Angle = 0;

            // With UpdateSourceTrigger.PropertyChanged, any change to the TextBlock text goes
            // straight back to Text. The path comes from nameof, so it follows a rename of the
            // property.
            BindPropertyTextBox(this._TextBlock, TextBlock.TextProperty);

            this.FontsCollection = new ObservableCollection<FontFamily>(Fonts.SystemFontFamilies);
            this.TextBlockFontFamily = this._TextBlock.FontFamily;
            this.FontSize = this._TextBlock.FontSize;
            // Only mouse down is wired permanently; the drag handlers are attached for each press.
            this._TextBlock.MouseDown += _TextBlock_MouseDown;
        }
        void BindPropertyTextBox(DependencyObject propertyThis,
            DependencyProperty propertyTextBox)
        {
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = new PropertyPath(nameof(Text));
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(propertyThis, propertyTextBox, binding);
        }
        #region Chang position
        private void _TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Detaching here means each press adds exactly one pair of handlers, so moves are not
            // applied twice on the next drag.
            _TextBlock.MouseUp -= _TextBlock_MouseUp;
            _TextBlock.MouseMove -= _TextBlock_MouseMove;
            _TextBlock.ReleaseMouseCapture();
        }

        /// <summary>
        /// The move and up handlers are attached only for the time the button is held, and removed
        /// again on mouse up; the mouse is captured so that the up comes here even when the button
        /// is released outside the block.
        /// </summary>
        private void _TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(_TextBlock);
            _TextBlock.CaptureMouse();
            _TextBlock.MouseUp += this._TextBlock_MouseUp;
            _TextBlock.MouseMove += this._TextBlock_MouseMove;
        }


        private void _TextBlock_MouseMove(object sender, MouseEventArgs e)
        {
            // Positions are relative to the TextBlock, which moves with each step, so the grab
            // point stays under the cursor. Example: grabbed at (10,5), a next position of (14,7)
            // moves the block 4 right and 2 down, after which the cursor is again at (10,5) inside
            // it.
            Point point = e.GetPosition(_TextBlock);
            this.CanvasLeft += point.X - startPoint.X;
            this.CanvasTop += point.Y - startPoint.Y;
        }
        #endregion
    }
}
