/*
 * Builds an editable label surface: a white Canvas inside a horizontally scrolling ScrollViewer
 * that holds ETextBlock borders, which can be selected and dragged, with Ctrl+wheel zoom and
 * panning by dragging the background. Mouse-down picks the mode, either selecting a block or
 * starting a pan, and stores the start point and offsets that mouse-move reads until mouse-up
 * releases capture. Width and Height are stored as given and pushed to the Canvas through
 * MMToUnits. For printing, GetCopy clones the surface and its blocks, and both GetECanvasForPrint
 * methods return one clone per data row, with "[%name%]" placeholders replaced by that row's
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LabelsMaker.Models.Base;

namespace LabelsMaker.Models
{
    public class ECanvas : PropertyChangeNotifier
    {
        //private
        private double hOff = 1;
        private double vOff = 1;
        private double width;
        private double height;
        /// <summary>
        /// Zoom factor applied as a LayoutTransform; 1 shows the canvas unscaled.
        /// </summary>
        private double scalle=1;
        /// <summary>
        /// Step added or removed per Ctrl+wheel event, so from scale 1 one step in gives 1.05.
        /// </summary>
        private double tickFrequency=0.05;
        private string name;
        private string description;
        private ObservableCollection<ECanvas> eCanvasForPrint; 
        private ETextBlock selectedTextBlock;
        public ObservableCollection<ETextBlock> eTextBlocks;
        /// <summary>
        /// Holds one of two kinds of point: the pointer in ScrollViewer coordinates when panning,
        /// or the grab offset inside the selected block's border when dragging.
        /// </summary>
        private Point startMousePoint;

        private IETemplateDataSource dataSource;
        private DataTable dataSourceDT;

        public IETemplateDataSource DataSource
        {
            get { return dataSource; }
            set
            {
                Set(ref dataSource, value);
            }
        }

        public DataTable DataSourceDT
        {
            get { return dataSourceDT; }
            set
            {
                Set(ref dataSourceDT, value);
            }
        }


        #region properties

        /// <summary>
        /// Each print call replaces this with a new collection, so a collection returned earlier is
        /// not cleared by later calls.
        /// </summary>
        private ObservableCollection<ECanvas> ECanvasForPrint
        {
            get => eCanvasForPrint;
            set
            {
                eCanvasForPrint = value;
            }
        }




        /// <summary>
        /// Element to host: the ScrollViewer while editing, the bare Canvas for print copies.
        /// </summary>
        public UIElement MainUiElement { get; set; }
        public ScrollViewer _ScrollViewer { get; set; }
        public Canvas _Canvas { get; set; }
        public ETextBlock SelectedTextBlock
        {
            get => selectedTextBlock;
            set
            {
                //if previous textblock exist
                //remove addoner
                if (selectedTextBlock != null)
                {
                    selectedTextBlock.AddonerTurnOff();
                }
                // The old block's adorner has to be switched off before Set replaces the
                // reference, since afterwards that block can no longer be reached from here.
                Set(ref selectedTextBlock, value);
                 //and set addonner
                if (selectedTextBlock != null)
                {
                    selectedTextBlock.AddonerTurnOn();
                }
                //if null don't
            }
        }
        public double Width
        {
            get
            {
                // A non-positive stored width falls back to the Canvas's laid-out width converted
                // by UnitsToMM and caches it; before layout ActualWidth is 0, so the value stays 0
                // and is recomputed on the next read.
                if (width <= 0)
                {
                    width = _Canvas.ActualWidth.UnitsToMM();
                }
                return width;
            }
            set
            {
                Set(ref width, value);
                // The Canvas gets the converted value, so drag clamping, which compares against
                // _Canvas.Width, works in the Canvas's own units.
                _Canvas.Width = value.MMToUnits();
            }
        }
        public double Height
        {
            get
            {
                if (height <= 0)
                {
                    height = _Canvas.ActualHeight.UnitsToMM();
                }
                return height;
            }
            set
            {
                Set(ref height, value);
                _Canvas.Height = value.MMToUnits();
            }
        }
        public string Description
        {
            get => description;
            set => Set(ref description, value);
        }
        public string Name
        {
            get => name;
            set => Set(ref name, value);
        }

        public double TickFrequency
        {
            get => tickFrequency;
            set => Set(ref tickFrequency, value);
        }
        public double Scale
        {
            get => scalle;
            set
            {
                Set(ref scalle, value);
                // A new ScaleTransform replaces any previous one, so the factor is absolute, not
                // compounded; as a layout transform it changes the measured size, so the
                // ScrollViewer can scroll the zoomed canvas.
                _Canvas.LayoutTransform = new ScaleTransform()
                {
                    CenterX = 0,
                    CenterY = 0,
                    ScaleX = value,
                    ScaleY = value
                };
            }
        }
        public ObservableCollection<ETextBlock> ETextBlocks
        {
            get => eTextBlocks;
            private set => Set(ref eTextBlocks, value);
        }
        #endregion
        
        public ECanvas()
        {
            ETextBlocks = new ObservableCollection<ETextBlock>();
            _ScrollViewer = new ScrollViewer()
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Visible
            };
            _Canvas = new Canvas()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            _Canvas.PreviewMouseLeftButtonDown += _Canvas_PreviewMouseLeftButtonDown;
            _Canvas.PreviewMouseLeftButtonUp += ECanvas_PreviewMouseLeftButtonUp;
            _Canvas.PreviewMouseMove += _Canvas_PreviewMouseMove;
            _Canvas.PreviewMouseWheel += _Canvas_OnPreviewMouseWheel;

            _Canvas.Background = new SolidColorBrush(Colors.White);
            // These setters write to _Canvas.Width and Height, so they must run after the Canvas
            // is created above.
            Width = 55;
            Height = 35;
            _ScrollViewer.Content = _Canvas;

            MainUiElement = _ScrollViewer;
        }
        

        #region Event Handlers
        private void _Canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //remove selected control
            SelectedTextBlock = null;
            // A hit on a block may report either its Border or the inner TextBlock; both lead to
            // the ETextBlock stored in the TextBlock's Tag.
            if (e.OriginalSource is Border)
            {
                SelectedTextBlock = (ETextBlock)((TextBlock)((Border)e.OriginalSource).Child).Tag;
            }
            else if (e.OriginalSource is TextBlock)
            {
                SelectedTextBlock = (ETextBlock)((TextBlock)e.OriginalSource).Tag;
            }
            // Nothing hit means a pan: store the pointer in ScrollViewer coordinates and the
            // current offsets, and capture the mouse on the Canvas so moves keep arriving even
            // outside it.
            if (SelectedTextBlock == null)
            {
                startMousePoint = e.GetPosition(_ScrollViewer);
                hOff = _ScrollViewer.HorizontalOffset;
                vOff = _ScrollViewer.VerticalOffset;
                _Canvas.CaptureMouse();
            }
            else
            {
                // For a drag the point is the grab offset inside the border; mouse-move subtracts
                // it so the block does not jump to put its corner under the pointer.
                startMousePoint = e.GetPosition(SelectedTextBlock._Border);
                SelectedTextBlock._Border.CaptureMouse();
            }
            
        }
        private void _Canvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (SelectedTextBlock != null && SelectedTextBlock._Border.IsMouseCaptured)
            {
                // New top-left equals the pointer in canvas space minus the grab offset; grabbing
                // at (10, 5) and pointing at (100, 40) gives left 90 and top 35.
                Vector v = e.GetPosition(this._Canvas) - startMousePoint;

                if (v.X < 0)
                {
                    SelectedTextBlock.CanvasLeft = 0;
                }
                else
                {
                    // Each axis is clamped to the canvas: below 0 snaps to 0, and an edge past the
                    // Canvas size pins the block flush with that edge, e.g. canvas width 200 and
                    // block width 50 cap left at 150.
                    if (v.X + SelectedTextBlock._Border.ActualWidth > _Canvas.Width)
                    {
                        SelectedTextBlock.CanvasLeft = _Canvas.Width - SelectedTextBlock._Border.ActualWidth;
                    }
                    else
                    {
                        SelectedTextBlock.CanvasLeft = v.X;
                    }
                }
                if (v.Y < 0)
                {
                    SelectedTextBlock.CanvasTop = 0;
                }
                else
                {
                    if (v.Y + SelectedTextBlock._Border.ActualHeight > _Canvas.Height)
                    {
                        SelectedTextBlock.CanvasTop = _Canvas.Height - SelectedTextBlock._Border.ActualHeight;
                    }
                    else
                    {
                        SelectedTextBlock.CanvasTop = v.Y;
                    }
                }
            }
            else
            {
                // Panning: moving the pointer 30 units left of the start raises the horizontal
                // offset to 30 above the offset saved at mouse-down.
                if (_Canvas.IsMouseCaptured)
                {
                    _ScrollViewer.ScrollToHorizontalOffset(hOff + (startMousePoint.X - e.GetPosition(_ScrollViewer).X));
                    _ScrollViewer.ScrollToVerticalOffset(vOff + (startMousePoint.Y - e.GetPosition(_ScrollViewer).Y));
                }
            }
            // Marked handled in every case, including plain hover with nothing captured.
            e.Handled = true;
        }
        private void ECanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // Releases whichever element mouse-down captured; both checks run, so neither capture
            // is left behind.
            if (_Canvas != null && _Canvas.IsMouseCaptured)
            {
                _Canvas.ReleaseMouseCapture();
            }

            if (SelectedTextBlock != null && SelectedTextBlock._Border != null && SelectedTextBlock._Border.IsMouseCaptured)
            {
                SelectedTextBlock._Border.ReleaseMouseCapture();
            }
        }

        private void _Canvas_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //check for Ctrl key
            if (Keyboard.Modifiers != ModifierKeys.Control) return;
            // The modifier test above is exact, so Ctrl with Shift also falls through to normal
            // scrolling; a positive delta grows Scale by one TickFrequency per event, whatever the
            // delta's size.
            if (e.Delta > 0)
            {
                Scale += TickFrequency;
            }
            if (e.Delta < 0)
            {
                // Zooming out stops at one step, so the scale never reaches zero or below.
                Scale = Math.Max(TickFrequency, Scale - TickFrequency);
            }

            // Handled only when zooming, so the ScrollViewer does not also scroll on the same
            // Ctrl+wheel.
            e.Handled = true;

        }
        #endregion

        public void AddTextBlock(ETextBlock eTextBlock)
        {
            // The border joins the Canvas's children before its adorner is attached to that
            // Canvas, and the block is tracked in ETextBlocks, which copying and conversion
            // iterate.
            _Canvas.Children.Add(eTextBlock._Border);
            eTextBlock.SetAddoner(_Canvas);
            ETextBlocks.Add(eTextBlock);
        }
        public void RemoveTextBlock(ETextBlock eTextBlock)
        {
            _Canvas.Children.Remove(eTextBlock._Border);
            // Selection is cleared whichever block was selected, which also switches off that
            // block's adorner through the SelectedTextBlock setter.
            SelectedTextBlock = null;
            ETextBlocks.Remove(eTextBlock);
        }

        private ECanvas GetCopy()
        {
            // The copy is a complete new ECanvas with its own ScrollViewer, mouse handlers and
            // default size, which is then overwritten field by field.
            ECanvas eCanvas = new ECanvas();
            eCanvas.Width = Width;
            eCanvas.Height = Height;
            // A null or empty name or description becomes an empty string in the copy.
            eCanvas.Name = string.Copy(string.IsNullOrEmpty(Name) ? "" : Name);
            eCanvas.Description = string.Copy(string.IsNullOrEmpty(Description) ? "" : Description);
            // Blocks are copied with CopyETextBlock and flagged IsPrintMode, so later placeholder
            // replacement edits only these copies.
            eCanvas.ETextBlocks = new ObservableCollection<ETextBlock>();
            foreach (ETextBlock eTextBlock in ETextBlocks)
            {
                ETextBlock eTextBlockCopy= eTextBlock.CopyETextBlock();
                eTextBlockCopy.IsPrintMode = true;
                eCanvas.AddTextBlock(eTextBlockCopy);
            }
            


            return eCanvas;
        }

        public ObservableCollection<ECanvas> GetECanvasForPrint()
        {
            ECanvasForPrint = new ObservableCollection<ECanvas>();

            // One copy per data row; with no source or zero rows, a single copy with no
            // replacements is returned instead.
            if (DataSource != null && DataSource.Rows.Count > 0)
            {
                foreach (var row in DataSource.Rows)
                {
                    ECanvas eCanvas = GetCopy();
                    //must be for print
                    eCanvas._ScrollViewer.Content = null;
                    // The Canvas is detached from its ScrollViewer first because a WPF element can
                    // have only one logical parent; then it is exposed directly as the printable
                    // element.
                    eCanvas.MainUiElement = eCanvas._Canvas;

                    foreach (var cell in row.Cells)
                    {
                        // A cell named Price is matched by the text [%Price%].
                        string placeholder = "[%" + cell.Name + "%]";
                        // Matching blocks are collected into a new collection before any Text
                        // changes, so the filter is not re-evaluated while values are replaced.
                        foreach (var textBlock in new ObservableCollection<ETextBlock>(eCanvas.ETextBlocks.Where(et => et.Text.Contains(placeholder))))
                        {
                            if (textBlock != null)
                            {
                                ReplaceTextBlockValue(textBlock, placeholder, cell.Name, cell.Value);
                            }
                        }
                    }
                    ECanvasForPrint.Add(eCanvas);
                }
            }
            else
            {
                ECanvas eCanvas = GetCopy();
                eCanvas._ScrollViewer.Content = null;
                eCanvas.MainUiElement = eCanvas._Canvas;
                ECanvasForPrint.Add(eCanvas);
            }
            return ECanvasForPrint;
        }
        /// <summary>
        /// Same flow as GetECanvasForPrint, but rows come from DataSourceDT and every column of the
        /// table is tried as a placeholder.
        /// </summary>
        public ObservableCollection<ECanvas> GetECanvasForPrintDT()
        {
            ECanvasForPrint = new ObservableCollection<ECanvas>();

            if (DataSourceDT != null && DataSourceDT.Rows.Count > 0)
            {
                foreach (DataRow row in DataSourceDT.Rows)
                {
                    ECanvas eCanvas = GetCopy();
                    //must be for print
                    eCanvas._ScrollViewer.Content = null;
                    eCanvas.MainUiElement = eCanvas._Canvas;

                    foreach (DataColumn col in row.Table.Columns)
                    {
                        string colName = col.ColumnName;

                        string placeholder = "[%" + colName + "%]";
                        foreach (var textBlock in new ObservableCollection<ETextBlock>(eCanvas.ETextBlocks.Where(et => et.Text.Contains(placeholder))))
                        {
                            if (textBlock != null)
                            {
                                // row[colName] is passed as an object, so a database null reaches
                                // the formatter as DBNull rather than a string.
                                ReplaceTextBlockValue(textBlock, placeholder, colName, row[colName]);
                            }
                        }
                    }
                    ECanvasForPrint.Add(eCanvas);
                }
            }
            else
            {
                ECanvas eCanvas = GetCopy();
                eCanvas._ScrollViewer.Content = null;
                eCanvas.MainUiElement = eCanvas._Canvas;
                ECanvasForPrint.Add(eCanvas);
            }
            return ECanvasForPrint;
        }

        private void ReplaceTextBlockValue(ETextBlock eTextBlock, string placeholder, string columnName, object rawValue)
        {
            // The template is captured before replacement because CanUseBarcodeFontForTemplate
            // judges the text that still contains the placeholder.
            string originalTextTemplateBeforeReplace = eTextBlock.Text;
            string displayValue = BarcodeValueFormatter.GetDisplayValue(columnName, rawValue, out bool useBarcodeFont);

            // string.Replace substitutes every occurrence of the placeholder in the block.
            eTextBlock.Text = eTextBlock.Text.Replace(placeholder, displayValue);
            // Only when the formatter asks for the barcode font and the template allows it does
            // the block switch font, stop wrapping and rescale its content to fit.
            if (useBarcodeFont && BarcodeValueFormatter.CanUseBarcodeFontForTemplate(originalTextTemplateBeforeReplace, placeholder))
            {
                eTextBlock.TextBlockFontFamily = BarcodeValueFormatter.BarcodeFontFamily;
                eTextBlock.IsWraping = false;
                eTextBlock.ScaleContentToFit();
            }
        }
    }
}
