/*
 * Holds the state of a label text element as notifying properties and mirrors each value onto the
 * WPF TextBlock and Border that the constructor creates. Position and size exist twice, in
 * device-independent units and in millimetres. Each pair keeps itself consistent through a
 * one-shot flag that stops its two setters from calling each other endlessly. Size getters fall
 * back to the elements' rendered size while no positive value is stored.
 */
using LabelsMaker.Models.Base;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace LabelsMaker.Models
{
    public partial class ETextBlock : PropertyChangeNotifier
    {
        TextBlock textBlock;
        Border border;
        #region Properties
        public Border _Border
        {
            get { return border; }
            set
            {
                border = value;
            }
        }
        public TextBlock _TextBlock
        {
            get { return textBlock; }
            set
            {
                textBlock = value;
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
            // _TextBlock must already exist; the constructor creates it before setting Text.
            set { this.Set(ref text, value); _TextBlock.Text = value; }
        }
        double canvasTop;
        public double CanvasTop
        {
            get { return this.canvasTop; }
            set
            {
                this.Set(ref canvasTop, value);
                Canvas.SetTop(_Border, value);
                // Raises the flag so that the CanvasTopMM setter stores the millimetre value
                // without writing CanvasTop back.
                this.isGaggedTop = true;
                // The factor is millimetres per WPF unit (1/96 inch = 25.4/96 mm), so 96 units
                // give 25.4 mm.
                this.CanvasTopMM = value * 0.2645833333333333;
            }
        }
        /// <summary>
        /// Raised only for the span of one CanvasTop assignment and cleared by the CanvasTopMM
        /// setter.
        /// </summary>
        bool isGaggedTop = false;
        double canvasTopMM;
        public double CanvasTopMM
        {
            // Derived from canvasTop instead of returning the stored canvasTopMM field.
            get { return this.canvasTop * 0.2645833333333333; }
            set
            {
                this.Set(ref canvasTopMM, value);
                // Example of a direct assignment of 10 mm: the flag is clear, so CanvasTop becomes
                // 10 / 0.26458 ≈ 37.8 units. That re-enters this setter with 37.8 * 0.26458 ≈ 10
                // and the flag raised, so the inner call skips this line and clears the flag,
                // ending the cycle.
                if (!isGaggedTop) this.CanvasTop = value / 0.2645833333333333;
                this.isGaggedTop = false;
            }
        }
        double canvasLeft;
        public double CanvasLeft
        {
            get { return this.canvasLeft; }
            set
            {
                this.Set(ref canvasLeft, value);
                Canvas.SetLeft(_Border, value);
                this.isGaggedLeft = true;
                this.CanvasLeftMM = value * 0.2645833333333333;
            }
        }
        bool isGaggedLeft = false;
        double canvasLeftMM;
        public double CanvasLeftMM
        {
            // Uses the shared conversion helpers instead of the inline factor used by the Top
            // pair.
            get { return this.canvasLeft.UnitsToMM(); }
            set
            {
                this.Set(ref canvasLeftMM, value);
                if (!isGaggedLeft) this.CanvasLeft = value.MMToUnits();
                isGaggedLeft = false;
            }
        }
        double width;
        bool isGaggedWidth = false;
        double widthMM;
        public double Width
        {
            // A width of zero or less is replaced by the border's rendered width and cached, so
            // the first read after layout fixes the value.
            get {
                if (this.width <= 0)
                {
                    width = _Border.ActualWidth;
                }
                return this.width; 
            }
            set
            {
                this.Set(ref width, value);
                _Border.Width = value;
                this.isGaggedWidth = true;
                this.WidthMM = value * 0.2645833333333333;
            }
        }
        public double WidthMM
        {
            get {
                // Same fallback in millimetres, computed from the border's rendered width.
                if (this.widthMM <= 0)
                {
                    widthMM = _Border.ActualWidth * 0.2645833333333333;
                }
                return this.widthMM;
            }
            set
            {
                this.Set(ref widthMM, value);
                // Same one-shot handshake as CanvasTopMM.
                if (!isGaggedWidth) this.Width = value / 0.2645833333333333;
                isGaggedWidth = false;
            }
        }
        double height;
        bool isGaggedHeight = false;
        double heightMM;
        public double Height
        {
            get {          
                // Falls back to the rendered height of the inner TextBlock, while HeightMM falls
                // back to the Border's.
                if (height <=0)
                {
                    height = _TextBlock.ActualHeight;
                }
                return this.height;
            }
            set
            {
                this.Set(ref height, value);
                _Border.Height = value;
                this.isGaggedHeight = true;
                this.HeightMM = value * 0.2645833333333333;
            }
        }
        public double HeightMM
        {
            get
            {
                if (this.heightMM <= 0)
                {
                    heightMM = _Border.ActualHeight * 0.2645833333333333;
                }
                return this.heightMM;
            }
            set
            {
                this.Set(ref heightMM, value);
                if (!isGaggedHeight) this.Height = value / 0.2645833333333333;
                isGaggedHeight = false;
            }
        }
        double minHeight;
        public double MinHeight
        {
            get {
                // The getter falls back to the TextBlock's MinHeight, while the setter writes the
                // Border's.
                if (minHeight <=0)
                {
                    minHeight = _TextBlock.MinHeight;
                }
                return this.minHeight;
            }
            set
            {
                this.Set(ref minHeight, value);
                _Border.MinHeight = value;
            }
        }
        double minWidth;
        public double MinWidth
        {
            get {
                if (minWidth <=0)
                {
                    minWidth = _TextBlock.MinWidth;
                }
                return this.minWidth; }
            set
            {
                this.Set(ref minWidth, value);
                _Border.MinWidth = value;
            }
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
            // A layout transform rotates before layout, so the border is sized around the rotated
            // text.
            set { this.Set(ref angle, value); _TextBlock.LayoutTransform = new RotateTransform(value); }
        }
        bool isWraping;
        public bool IsWraping
        {
            get { return this.isWraping; }
            set
            {
                this.Set(ref isWraping, value);
                if (value)
                {
                    this._TextBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
                }
                else
                {
                    _TextBlock.TextWrapping = System.Windows.TextWrapping.NoWrap;
                }
            }
        }
        bool isPrintMode;
        /// <summary>
        /// Read by AddonerTurnOn, which keeps the editing handles hidden while this is true.
        /// </summary>
        public bool IsPrintMode
        {
            get {
                return this.isPrintMode;
            }
            set
            {
                this.Set(ref isPrintMode,value);
            }
        }
        #endregion

        #region Collections
        ObservableCollection<FontFamily> fontsCollection;
        public ObservableCollection<FontFamily> FontsCollection
        {
            get { return this.fontsCollection; }
            // Filled once by the constructor. LoadFromTextObject looks fonts up in it by name.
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
    }
}
