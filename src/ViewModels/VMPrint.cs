/*
 * Lays out label canvases on fixed pages for printing and exports the result to PDF. The page size
 * comes from the built-in A-series list or from a printer PaperSize, and either way it ends up in
 * PageWidth and PageHeight in millimetres. CalculateFixedDocument uses the first canvas's size to
 * count how many labels fit inside the margins, splits the labels into chunks of that count, and
 * puts each chunk in a WrapPanel on its own FixedPage. Changing the size, margins or orientation
 * does not rebuild the document until RecalculatePages_Command or RecalculateFixedDocument runs.
 * PrintToPdf writes the current document to a temporary XPS file and converts that file to PDF.
 */
using LabelsMaker.Commands;
using LabelsMaker.Models;
using LabelsMaker.Models.Base;
using PdfSharp;
using PdfSharp.Xps;
using System;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Input;
using System.Windows.Xps.Packaging;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace LabelsMaker.ViewModels
{
  internal class VMPrint : PropertyChangeNotifier
  {
    /// <summary>
    /// Labels to lay out. Only the second constructor sets them, so with the parameterless
    /// constructor they stay null and recalculation returns without building anything.
    /// </summary>
    ObservableCollection<ECanvas> eCanvasList;

    ObservableCollection<ECanvas> ECanvasList
    {
      get { return eCanvasList; }
      set
      {
        Set(ref eCanvasList, value);
      }
    }

    /// <summary>
    /// Margins are kept in millimetres, 20 on each side by default, and pass through MMToUnits
    /// wherever they are used in the layout.
    /// </summary>
    double leftField = 20;

    public double LeftField
    {
      get { return leftField; }
      set
      {
        Set(ref leftField, value);
      }
    }

    double rightField = 20;

    public double RightField
    {
      get { return rightField; }
      set
      {
        Set(ref rightField, value);
      }
    }

    double topField = 20;

    public double TopField
    {
      get { return topField; }
      set
      {
        Set(ref topField, value);
      }
    }

    double bottomField = 20;

    public double BottomField
    {
      get { return bottomField; }
      set
      {
        Set(ref bottomField, value);
      }
    }


    double pageWidth;

    public double PageWidth
    {
      get { return pageWidth; }
      set
      {
        Set(ref pageWidth, value);
      }
    }


    double pageHeight;

    public double PageHeight
    {
      get { return pageHeight; }
      set
      {
        Set(ref pageHeight, value);
      }
    }


    private FixedDocument documentForPrint;

    public FixedDocument DocumentForPrint
    {
      get { return documentForPrint; }
      set
      {
        Set(ref documentForPrint, value);
      }
    }


    IQueryable<PaperSize> paperSizeCollection;

    public IQueryable<PaperSize> PaperSizeCollection
    {
      get { return paperSizeCollection; }
      set
      {
        Set(ref paperSizeCollection, value);
      }
    }


    PaperSize selectedPaperSize;

    public PaperSize SelectedPaperSize
    {
      get { return selectedPaperSize; }
      set
      {
        Set(ref selectedPaperSize, value);
        // Printer PaperSize dimensions go through UnitsToMM, so this selection path feeds the same
        // millimetre fields as the A-series list.
        PageWidth = ((double)SelectedPaperSize.Width).UnitsToMM();
        PageHeight = ((double)SelectedPaperSize.Height).UnitsToMM();
      }
    }


    ObservableCollection<PageSizesMM> pageSizesMMList;

    public ObservableCollection<PageSizesMM> PageSizesMMList
    {
      get { return pageSizesMMList; }
      set { Set(ref pageSizesMMList, value); }
    }

    PageSizesMM selectedPageSizeMM;

    public PageSizesMM SelectedPageSizeMM
    {
      get { return selectedPageSizeMM; }
      set { Set(ref selectedPageSizeMM, value);
        // Picking a named format copies its millimetre width and height into PageWidth and
        // PageHeight.
        PageWidth = SelectedPageSizeMM.Width;
        PageHeight = SelectedPageSizeMM.Height;
      }
    }

    bool isItLandscape;

    public bool IsItLandscape
    {
      get { return isItLandscape; }
      // The stored PageWidth and PageHeight stay as selected; landscape only swaps them inside
      // CalculateFixedDocument.
      set { Set(ref isItLandscape, value); }
    }


    #region команды
    public ICommand RecalculatePages_Command { get; private set; }

    private bool CanRecalculatePages(object p) { return true; }
    private void RecalculatePagesExecute(object p)
    {
      CalculateFixedDocument(ECanvasList);
    }
    #endregion

    #region конструкторы
    public VMPrint()
    {
      //Задаем параметры печати
      RegistryCommnads();
      FillPageSizes();
      // FillPageSizes must run first, because SelectPageSizeByName searches PageSizesMMList.
      SelectPageSizeByName("A4");
    }

    public VMPrint(ObservableCollection<ECanvas> eCanvasList) : this()
    {
      // Because of the chained this() call, A4 is already selected when the first layout is built
      // here.
      this.ECanvasList = eCanvasList;
      CalculateFixedDocument(ECanvasList);
    }
    #endregion

    #region обработчики команд
    private void RegistryCommnads()
    {
      RecalculatePages_Command = new LambdaCommand(RecalculatePagesExecute, CanRecalculatePages);
    }
    #endregion

    /// <summary>
    /// Пересчитать страницы для печати
    /// </summary>
    public void RecalculateFixedDocument()
    {
      CalculateFixedDocument(ECanvasList);
    }

    /// <summary>
    /// Найти формат по умолчанию и установить его
    /// </summary>
    public void SelectPageSizeByName(string nameOfSize)
    {
      // The name is upper-cased before comparing, so "a4" matches "A4"; an unknown name leaves the
      // current selection as it was.
      var pageDefaultSize = PageSizesMMList.FirstOrDefault(x => x.Name == nameOfSize.ToUpper());
      if(pageDefaultSize != null)
      {
        SelectedPageSizeMM = pageDefaultSize;
      }
    }

    /// <summary>
    /// Расчитать фиксированный документ из страниц
    /// </summary>
    private void CalculateFixedDocument(ObservableCollection<ECanvas> eCanvasList)
    {
      // With no labels the method returns early, and DocumentForPrint keeps its previous value.
      if (eCanvasList == null || eCanvasList.Count == 0)
      {
        return;
      }

      //добавляем отступ в 2 пункта между этикетками, чтобы просеч была хорошо видна
      eCanvasList.ToList().ForEach(ec =>
      {
        // Every canvas gets the margin, so the cell size below includes 2 units on each side.
        ec._Canvas.Margin = new Thickness(2, 2, 2, 2);
      });

      //ширина и высота этикетки
      var canvasWidth = eCanvasList[0]._Canvas.Width + eCanvasList[0]._Canvas.Margin.Left + eCanvasList[0]._Canvas.Margin.Right;
      // All labels are sized from the first one; for example, a 100 by 50 canvas becomes a 104 by
      // 54 cell.
      var canvasHeight = eCanvasList[0]._Canvas.Height + eCanvasList[0]._Canvas.Margin.Top + eCanvasList[0]._Canvas.Margin.Bottom;
      //Параметры страницы
      var pageWidth = PageWidth.MMToUnits();
      var pageHeight = PageHeight.MMToUnits();

      // For A4 in landscape, the width is taken from 297 mm and the height from 210 mm.
      if (IsItLandscape)
      {
        pageWidth = PageHeight.MMToUnits();
        pageHeight = PageWidth.MMToUnits();
      }

      //считаем количество этикеток, которое может туда поместиться
      var countCanvasInFixedPage = GetCountCanvas(canvasWidth, canvasHeight, pageWidth - LeftField.MMToUnits() - RightField.MMToUnits(), pageHeight - TopField.MMToUnits() - BottomField.MMToUnits());

      FixedDocument fixedDocument = new FixedDocument();

      //разбиваем массив этикеток на чунки чтобы вписать на страницу
      var canvasChunkList = eCanvasList.ChunkBy(countCanvasInFixedPage);

      // Each chunk becomes one page and holds at most countCanvasInFixedPage labels.
      if (canvasChunkList != null)
      {

        foreach (var chunk in canvasChunkList)
        {

          PageContent pageContent = new PageContent();
          FixedPage fixedPage = new FixedPage();


          //создаем обертку
          WrapPanel wrapPanel = new WrapPanel();
          // The panel gets the same inner area that was used for the count, and its Margin offsets
          // it by the left and top margins, so labels flow left to right and then down within that
          // area.
          wrapPanel.Width = pageWidth - LeftField.MMToUnits() - RightField.MMToUnits();
          wrapPanel.Height = pageHeight - TopField.MMToUnits() - BottomField.MMToUnits();
          wrapPanel.Margin = new Thickness(LeftField.MMToUnits(), TopField.MMToUnits(), RightField.MMToUnits(), BottomField.MMToUnits());
          //очищаем родительский контрол, чтобы не было коллизий
          foreach (var ec in chunk)
          {
            // A WPF element can have only one parent, so a canvas still inside a panel from an
            // earlier layout is detached first by clearing all children of that panel; otherwise
            // the Add below would throw.
            if (ec._Canvas.Parent != null)
            {
              ((WrapPanel)ec._Canvas.Parent).Children.Clear();
            }
            wrapPanel.Children.Add(ec._Canvas);
          }

          fixedPage.Children.Add(wrapPanel);
          // The FixedPage takes the full page size, already swapped when landscape is on.
          fixedPage.Width = pageWidth;
          fixedPage.Height = pageHeight;
          pageContent.Child = fixedPage;
          fixedDocument.Pages.Add(pageContent);
        }

      }
      //Присваиваем фиксированный документ
      DocumentForPrint = fixedDocument;

    }

    /// <summary>
    /// Получить количество этикеток вмещающихся в одну страницу принтера
    /// </summary>
    private int GetCountCanvas(double smallWidth, double smallHeight, double bigWidth, double bigHeight)
    {
      // The count is whole columns times whole rows, with fractions dropped. For example, a 500 by
      // 700 area with 104 by 54 cells gives 4 columns and 12 rows, so 48 labels per page.
      int width = Convert.ToInt32(Math.Truncate(bigWidth / smallWidth));
      int height = Convert.ToInt32(Math.Truncate(bigHeight / smallHeight));
      return width * height;
    }

    /// <summary>
    /// Печать в ПДФ
    /// </summary>
    public void PrintToPdf(string filePath)
    {
      // The temporary file is relative to the current directory and is deleted first so that no
      // stale package is opened; File.Delete does not throw if the file is absent.
      var xpsTemp = "temp.xps";
      File.Delete(xpsTemp);
      XpsDocument xpsDocument = new XpsDocument(xpsTemp, FileAccess.Write);
      try
      {
        XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
        // The paginator writes every page of the document that was built last, not a fresh
        // recalculation.
        writer.Write(DocumentForPrint.DocumentPaginator);
      }
      finally
      {
        // The package must be closed so that the file is complete before the converter reads it,
        // and so that a failed write does not keep the file open.
        xpsDocument.Close();
      }
      // Conversion reads the closed XPS file and writes the PDF to filePath.
      XpsConverter.Convert(xpsTemp, filePath, 0);
      File.Delete(xpsTemp);
    }

    void FillPageSizes()
    {
      PageSizesMMList = new ObservableCollection<PageSizesMM>();
      // All sizes are in millimetres and in portrait order, with the width smaller than the
      // height.
      pageSizesMMList.Add(new PageSizesMM() { Name = "A1", Width = 594, Height = 841 });
      pageSizesMMList.Add(new PageSizesMM() { Name = "A2", Width = 420, Height = 594 });
      pageSizesMMList.Add(new PageSizesMM() { Name = "A3", Width = 297, Height = 420 });
      pageSizesMMList.Add(new PageSizesMM() { Name = "A4", Width = 210, Height = 297 });
      pageSizesMMList.Add(new PageSizesMM() { Name = "A5", Width = 148, Height = 210 });
      pageSizesMMList.Add(new PageSizesMM() { Name = "A6", Width = 105, Height = 148 });
    }

  }


  /// <summary>
  /// A named page format with width and height in millimetres, used to fill the page-size list.
  /// </summary>
  public class PageSizesMM
  {
    public string Name { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
  }
}
