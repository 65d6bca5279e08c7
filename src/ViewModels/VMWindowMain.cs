/*
 * Backs the main label-designer window and also drives an unattended run. It holds the current
 * template, the canvas being edited and the data-source column the user picked. Every command is a
 * LambdaCommand that pairs an execute method with a can-execute check, and all of them are built
 * in the constructor. Assigning ETemplate always reselects its first canvas, and most commands
 * then act on SelectedECanvas. AutoModeExcecute follows one fixed order: load the kit XML, pick a
 * canvas by name, load a CSV or Excel file into the template's DataSourceDT, configure a VMPrint
 * from the options, and write a PDF.
 */
using ClosedXML.Excel;
using LabelsMaker.Commands;
using LabelsMaker.Models;
using LabelsMaker.Models.Base;
using LabelsMaker.Views.Windows;
using Microsoft.Win32;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace LabelsMaker.ViewModels
{
    /// <summary>
    /// View model for the main window; the window's data source choice, Oracle connection settings
    /// and the opened template all meet here.
    /// </summary>
    class VMWindowMain : PropertyChangeNotifier
    {       
        /// <summary>
        /// Assigned only at the start of AutoModeExcecute in this class; its CsvSeparator field may
        /// be overwritten with a comma there when it is zero.
        /// </summary>
        public  StartUpOptions StartUpOptions 
        {
            get => startUpOptions;
            set => Set(ref startUpOptions, value);
        }       
        private double Scale { set; get; }
        private ECanvas selectedECanvas;
        /// <summary>
        /// Most canvas commands act on this; their can-execute checks return false while it is
        /// null, so the execute methods can dereference it directly.
        /// </summary>
        public ECanvas SelectedECanvas { 
            get => selectedECanvas;
            set =>Set(ref selectedECanvas, value);
        }
        private ETemplate eTemplate;
        /// <summary>
        /// The XML import, new-template and Oracle import commands all replace the template through
        /// this setter, so the canvas selection follows the new template.
        /// </summary>
        public ETemplate ETemplate
        {
            get => eTemplate;
            set
            {
                Set(ref eTemplate, value);
                // Selecting the first canvas keeps SelectedECanvas pointing into the newly
                // assigned template; a null template or an empty or null list selects nothing.
                SelectedECanvas = value?.ECanvasList?.FirstOrDefault();
            }
        }

        private DataColumn selectedDataSourceColumn;
        /// <summary>
        /// The ColumnName of this column is wrapped as "[%NAME%]" to form the placeholder that the
        /// add-column commands put into text.
        /// </summary>
        public DataColumn SelectedDataSourceColumn
        {
            get => selectedDataSourceColumn;
            set => Set(ref selectedDataSourceColumn, value);
        }

        /// <summary>
        /// One instance lives as long as this view model; it is the DataContext of the connections
        /// window, and its VmWorkerWithOracles is handed to the data-source and Oracle
        /// export/import view models, so connection settings edited there are what they see.
        /// </summary>
        private VMOracleConnections VmOracleConnections { get; set; } = new VMOracleConnections();
        private StartUpOptions startUpOptions;

        #region Commands

        /// <summary>
        /// Добавить в выбранную форму стандартный ETextBlock
        /// </summary>
        public System.Windows.Input.ICommand AddNewETexblock_Command { get; private set; }
        /// <summary>
        /// Enabled only while a canvas is selected, because the execute method adds the block to
        /// SelectedECanvas.
        /// </summary>
        private bool CanAddNewETexblock(object p)
        {
            if (SelectedECanvas == null)
                return false;

            return true;
        }

        private void AddNewETexblockExecute(object p)
        {        
            SelectedECanvas.AddTextBlock(new ETextBlock());
        }
        /// <summary>
        /// Удалить из выбранный формы ETextBlock
        /// </summary>
        public System.Windows.Input.ICommand RemoveETexblock_Command { get; private set; }
        /// <summary>
        /// Both the canvas and its SelectedTextBlock must be non-null, since the execute method
        /// passes that block to RemoveTextBlock.
        /// </summary>
        private bool CanRemoveETexblock(object p)
        {
            if (SelectedECanvas == null || SelectedECanvas.SelectedTextBlock == null) return false;
            return true;
        }

        private void RemoveETexblockExecute(object p)
        {
            SelectedECanvas.RemoveTextBlock(SelectedECanvas.SelectedTextBlock);          
        }

        public System.Windows.Input.ICommand ExportToXml_Command { get; private set; }
        private bool CanExportToXml(object p)
        {
            if (ETemplate == null) return false;
            return true;
        }

        /// <summary>
        /// The XML is built before the dialog opens, so ConvertToXml runs even when the user
        /// cancels; the file is written only on a true dialog result.
        /// </summary>
        private void ExportToXmlExecute(object p)
        {
            XmlDocument xmlDoc = ETemplate.ConvertToXml();
            var dialog = new SaveFileDialog();
            dialog.FileName = "Templates";
            dialog.DefaultExt = ".xml";
            dialog.Filter = "Xml documents (.xml)|*.xml";
            if (dialog.ShowDialog() == true)
            {
                xmlDoc.Save(dialog.FileName);
            }
        }

        public System.Windows.Input.ICommand ImportFromXml_Command { get; private set; }
        private bool CanImportFromXml(object p)
        {
            return true;
        }

        /// <summary>
        /// The confirmation is asked only while a template is open, and any answer other than Yes
        /// aborts. On a load failure ImportFromXml shows the error and returns null, and that null
        /// is then assigned to ETemplate, which leaves no template open.
        /// </summary>
        private void ImportFromXmlExecute(object p)
        {
            if (ETemplate != null && MessageBox.Show("Вы уверены, что хотите закрыть текущий шаблон. Все не сохраненные данные будут потеряны", "Внимание", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            var dialog = new OpenFileDialog();
            dialog.DefaultExt = ".xml";
            dialog.Filter = "Xml documents (.xml)|*.xml";
            if (dialog.ShowDialog() == true)
            {
                ETemplate = ImportFromXml(dialog.FileName);
            }
        }

        public System.Windows.Input.ICommand CreateNew_Command { get; private set; }
        private bool CanCreateNew(object p)
        {
            return true;
        }

        /// <summary>
        /// The first canvas is named while the new list is still empty, so GetUniqCanvasName
        /// returns "Новый1" for it.
        /// </summary>
        private void CreateNewExecute(object p)
        {
            if (ETemplate != null && MessageBox.Show("Вы уверены, что хотите закрыть текущий шаблон. Все не сохраненные данные будут потеряны", "Внимание", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;

            var newTemplate = new ETemplate();
            newTemplate.ECanvasList = new ObservableCollection<ECanvas>();
            newTemplate.ECanvasList.Add(new ECanvas() { Name = GetUniqCanvasName(newTemplate) });
            newTemplate.Name = "Новый набор";
            ETemplate = newTemplate;
        }

        public System.Windows.Input.ICommand PrintselectedECanvas_Command { get; private set; }
        private bool CanPrintselectedECanvas(object p)
        {
            if (SelectedECanvas == null) return false;
            return true;
        }

        /// <summary>
        /// A cancelled print dialog returns without printing; any exception from the dialog or from
        /// PrintVisual is reported in an error box instead of propagating.
        /// </summary>
        private void PrintselectedECanvasExecute(object p)
        {
            try
            {
                var printDialog = new PrintDialog();
                if (printDialog.ShowDialog() != true)
                    return;
                printDialog.PrintVisual(SelectedECanvas._Canvas, "IFMS Print Screen");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Print Screen", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public System.Windows.Input.ICommand PreviewselectedECanvas_Command { get; private set; }

        /// <summary>
        /// true если выбран Ecanvas
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool CanPreviewselectedECanvas(object p)
        {
            if (SelectedECanvas == null)
                return false;
            return true;
        }

        /// <summary>
        /// The collection returned by GetECanvasForPrintDT is shown in a non-modal PrintWindow, so
        /// the main window stays usable while the preview is open.
        /// </summary>
        private void PreviewselectedECanvasExecute(object p)
        {            
            var canvasForPrint = SelectedECanvas.GetECanvasForPrintDT();
            SendToPreviewFixedDocument(canvasForPrint);
        }

        

        public System.Windows.Input.ICommand AddNewEcanvas_Command { get; private set; }
        private bool CanAddNewEcanvas(object p)
        {
            if (ETemplate == null || ETemplate.ECanvasList == null)
                return false;
            return true;
        }

        /// <summary>
        /// The new canvas gets the same DataSourceDT reference as the template, not a copy made
        /// here, and a name that does not clash with the existing canvases.
        /// </summary>
        private void AddNewEcanvasExecute(object p)
        {
            ETemplate.ECanvasList.Add(new ECanvas() { Name = GetUniqCanvasName(ETemplate), DataSourceDT = ETemplate.DataSourceDT });

        }

        public System.Windows.Input.ICommand RemoveEcanvas_Command { get; private set; }
        private bool CanRemoveEcanvas(object p)
        {
            if (ETemplate == null || ETemplate.ECanvasList == null)
                return false;
            return true;
        }

        /// <summary>
        /// The can-execute check does not look at the parameter; a parameter that is not an ECanvas
        /// is silently ignored.
        /// </summary>
        private void RemoveEcanvasExecute(object p)
        {
            if (p is ECanvas)
            {
                ETemplate.ECanvasList.Remove(p as ECanvas);
            }
        }

        public System.Windows.Input.ICommand OpenDataSourceSettings_Command { get; private set; }
        private bool CanOpenDataSourceSettings(object p)
        {
            return true;
        }

        /// <summary>
        /// The dialog opens with the template's current table, or null when there is no template or
        /// table. The chosen table is written to the template only if one is open at the moment of
        /// the choice; otherwise it is dropped.
        /// </summary>
        private void OpenDataSourceSettingsExecute(object p)
        {
            DataTable dataTable = null;
            if (ETemplate != null && ETemplate.DataSourceDT != null)
            {
                 dataTable = ETemplate.DataSourceDT;
            }
            var vm = new VMDataSource(dataTable,VmOracleConnections.VmWorkerWithOracles);

            var win = new WindowDataSource();
            win.DataContext = vm;
            // Declared as null first so the lambda can refer to itself and unsubscribe, which
            // applies at most one choice per subscription.
            VMDataSource.DataTableHandler dataTableHandler = null;
            dataTableHandler = (DataTable table) =>
            {
                vm.OnDataTableChoosen -= dataTableHandler;
                if (ETemplate!=null)
                    ETemplate.DataSourceDT = table;
            };
            vm.OnDataTableChoosen += dataTableHandler;
            win.ShowDialog();

        }
        public System.Windows.Input.ICommand RemoveDataSource_Command { get; private set; }
        private bool CanRemoveDataSource(object p)
        {
            if (ETemplate == null || ETemplate.DataSourceDT == null)
                return false;
            return true;
        }

        /// <summary>
        /// Clears only the template's reference; the can-execute check makes sure a template and a
        /// table exist.
        /// </summary>
        private void RemoveDataSourceExecute(object p)
        {
            ETemplate.DataSourceDT = null;
        }

        public System.Windows.Input.ICommand AddColumnToTextBlock_Command { get; private set; }
        private bool CanAddColumnToTextBlock(object p)
        {
            if (SelectedDataSourceColumn == null || SelectedECanvas == null || SelectedECanvas.SelectedTextBlock == null)
                return false;

            return true;
        }

        /// <summary>
        /// With a TextBox parameter the placeholder is inserted at its caret, otherwise at position
        /// 0. Example: Text "Цена " with the caret at 5 and column PRICE becomes "Цена [%PRICE%]".
        /// </summary>
        private void AddColumnToTextBlockExecute(object p)
        {
            int idx = 0;
            if (p is TextBox)
            {
                idx = (p as TextBox).CaretIndex;

            }
            SelectedECanvas.SelectedTextBlock.Text = SelectedECanvas.SelectedTextBlock.Text.Insert(idx, "[%" + SelectedDataSourceColumn.ColumnName + "%]");

        }

        public System.Windows.Input.ICommand AddColumnToCanvas_Command { get; private set; }
        private bool CanAddColumnToCanvas(object p)
        {
            if (SelectedDataSourceColumn == null || SelectedECanvas == null)
                return false;

            return true;
        }

        /// <summary>
        /// Unlike the text-block variant, this always creates a new text block whose whole Text is
        /// the placeholder, e.g. "[%STRIH1_CODPRODUCER%]".
        /// </summary>
        private void AddColumnToCanvasExecute(object p)
        {
            double idx = 0;
            if (p is TextBox)
            {
                idx = (p as TextBox).CaretIndex;

            }
            SelectedECanvas.AddTextBlock(new ETextBlock() { Text = "[%" + SelectedDataSourceColumn.ColumnName + "%]" });

        }

        public System.Windows.Input.ICommand OpenWindowOracleConnections_Command { get; private set; }
        private bool CanOpenWindowOracleConnections(object p)
        {
            return true;
        }

        /// <summary>
        /// Modal; because the shared VmOracleConnections is bound, changes made in this window
        /// persist for later data-source and Oracle dialogs.
        /// </summary>
        private void OpenWindowOracleConnectionsExecute(object p)
        {

            var win = new WindowOracleConnections();

            win.DataContext = VmOracleConnections;
            win.ShowDialog();
        }


        public System.Windows.Input.ICommand ExportToOracle_Command { get; private set; }
        private bool CanExportToOracle(object p)
        {
            if (ETemplate == null) return false;
            return true;
        }       
        /// <summary>
        /// The current template is passed to the export view model; the can-execute check makes
        /// sure it is not null.
        /// </summary>
        private void ExportToOracleExecute(object p)
        {
            var win = new WindowExImOracle();
            var vm  = new VMExImOracle(VmOracleConnections.VmWorkerWithOracles, ETemplate);
            win.DataContext = vm;
            win.ShowDialog();
        }

        public System.Windows.Input.ICommand ImportFromOracle_Command { get; private set; }
        private bool CanImportFromOracle(object p)
        {
            return true;
        }

        /// <summary>
        /// The view model is told only whether a template is already open. The handler assigns the
        /// imported template and unsubscribes itself, and the Closed handler also unsubscribes it,
        /// so no import applies after the window is gone.
        /// </summary>
        private void ImportFromOracleExecute(object p)
        {
            var win = new WindowExImOracle();
            var vm = new VMExImOracle(VmOracleConnections.VmWorkerWithOracles, ETemplate != null);
            VMExImOracle.ETemplateHandler eTemplateHendler = null;
            eTemplateHendler += (ETemplate eTemplate) =>
            {
                vm.OnETemplateImported -= eTemplateHendler;
                ETemplate = eTemplate;
            };
            win.Closed += (sender, args) => { vm.OnETemplateImported -= eTemplateHendler; };
            vm.OnETemplateImported += eTemplateHendler;
            
            win.DataContext = vm;
            
            win.ShowDialog();

        }
        #endregion

        /// <summary>
        /// Each command property stays null until this runs; the constructor calls it before
        /// anything can bind to the commands.
        /// </summary>
        void RegistryCommnads()
        {
            AddNewETexblock_Command = new LambdaCommand(AddNewETexblockExecute, CanAddNewETexblock);
            RemoveETexblock_Command = new LambdaCommand(RemoveETexblockExecute, CanRemoveETexblock);
            ExportToXml_Command = new LambdaCommand(ExportToXmlExecute, CanExportToXml);
            ImportFromXml_Command = new LambdaCommand(ImportFromXmlExecute, CanImportFromXml);
            CreateNew_Command = new LambdaCommand(CreateNewExecute, CanCreateNew);
            PrintselectedECanvas_Command = new LambdaCommand(PrintselectedECanvasExecute, CanPrintselectedECanvas);
            PreviewselectedECanvas_Command = new LambdaCommand(PreviewselectedECanvasExecute, CanPreviewselectedECanvas);
            AddNewEcanvas_Command = new LambdaCommand(AddNewEcanvasExecute, CanAddNewEcanvas);
            RemoveEcanvas_Command = new LambdaCommand(RemoveEcanvasExecute, CanRemoveEcanvas);
            OpenDataSourceSettings_Command = new LambdaCommand(OpenDataSourceSettingsExecute, CanOpenDataSourceSettings);
            AddColumnToTextBlock_Command = new LambdaCommand(AddColumnToTextBlockExecute, CanAddColumnToTextBlock);
            AddColumnToCanvas_Command = new LambdaCommand(AddColumnToCanvasExecute, CanAddColumnToCanvas);
            RemoveDataSource_Command = new LambdaCommand(RemoveDataSourceExecute, CanRemoveDataSource);
            OpenWindowOracleConnections_Command = new LambdaCommand(OpenWindowOracleConnectionsExecute, CanOpenWindowOracleConnections);
            ExportToOracle_Command = new LambdaCommand(ExportToOracleExecute, CanExportToOracle);
            ImportFromOracle_Command = new LambdaCommand(ImportFromOracleExecute, CanImportFromOracle);
        }

        public VMWindowMain()
        {
            RegistryCommnads();
        }        

        /// <summary>
        /// Returns (true, "") on success or (false, message) for any exception, including the ones
        /// thrown here for a missing kit, a missing or unsupported source, or an empty source.
        /// SelectedECanvas falls back to the first canvas that the ETemplate setter picks when
        /// NameOfSample is absent or matches no canvas.
        /// </summary>
        public (bool,string) AutoModeExcecute(StartUpOptions startUpOptions)
        {
            StartUpOptions = startUpOptions;
            
            try
            {
                if (!System.IO.File.Exists(StartUpOptions.PathToKit))
                    throw new Exception("Не существует файл с набором этикеток: "+ StartUpOptions.PathToKit);
                // ImportFromXml also sets ETemplate; a load error is thrown here, not shown in a
                // message box, so the run ends with that message.
                ImportFromXml(StartUpOptions.PathToKit, false);
                if (StartUpOptions.NameOfSample != null)
                {
                    // The match is an exact, case-sensitive comparison of canvas names.
                    var prevECanvasFinded = ETemplate.ECanvasList.FirstOrDefault(x => x.Name == StartUpOptions.NameOfSample);
                    if (prevECanvasFinded != null)
                    {
                        SelectedECanvas = prevECanvasFinded;
                    }
                }

                // This VMDataSource is used only as a file reader here; no dialog is shown for it.
                var vmDataSource = new VMDataSource(null);
                if (!System.IO.File.Exists(StartUpOptions.PathToSource))
                    throw new Exception("Не существует файл источника данных: " + StartUpOptions.PathToSource);
                var fileExtension = System.IO.Path.GetExtension(StartUpOptions.PathToSource);
                // The extension is lowercased before comparison, so ".XLSX" and ".Csv" are
                // accepted too.
                if (fileExtension.ToLower()!=".xls" && fileExtension.ToLower() != ".xlsx" && fileExtension.ToLower() != ".csv")
                    throw new Exception("Файл источника может быть Excel(*.xls, *.xlsx) или CSV файл. " + StartUpOptions.PathToSource);
                

                // Boolean.TryParse accepts "true" or "false" in any letter case; any other text
                // leaves the VMDataSource's own default for IsFirstRowHeaders.
                if (StartUpOptions.FirstRowIsHeaders != null)
                {
                     if (Boolean.TryParse(StartUpOptions.FirstRowIsHeaders, out var isFirstRowAreHeaders))
                         vmDataSource.IsFirstRowHeaders = isFirstRowAreHeaders;
                }

                if (fileExtension.ToLower() == ".csv")
                {
                    // A CsvSeparator of zero, the default char, falls back to a comma;
                    // "AutoHeader_" is passed on to the CSV reader as given.
                    if (StartUpOptions.CsvSeparator == 0)
                        StartUpOptions.CsvSeparator = ',';
                    ETemplate.DataSourceDT = vmDataSource.GetDataFromCsv(StartUpOptions.PathToSource, StartUpOptions.CsvSeparator, vmDataSource.IsFirstRowHeaders, "AutoHeader_");
                }
                else
                {
                    vmDataSource.OpenExcel(StartUpOptions.PathToSource);
                    // A sheet name that is not found leaves the selection VMDataSource made in
                    // OpenExcel unchanged.
                    if (StartUpOptions.NameOfSheet != null)
                    {
                        var tmpXLWorkSheet = vmDataSource.XLWorksheets.FirstOrDefault(x => x.Name == StartUpOptions.NameOfSheet);
                        if (tmpXLWorkSheet != null)
                        {
                            vmDataSource.SelectedXLWorksheet = tmpXLWorkSheet;
                        }
                    }
                    ETemplate.DataSourceDT = vmDataSource.GetDataFromExcel();
                }

               
                if (ETemplate.DataSourceDT == null)
                    throw new Exception("Пустой источник данных: " + StartUpOptions.PathToSource);

           

                // GetECanvasForPrintDT is called only after DataSourceDT has been assigned to the
                // template.
                var tmpVmPrint = new VMPrint(SelectedECanvas.GetECanvasForPrintDT());
                // A named sheet size takes precedence; width and height are read only when
                // SheetSize is null or empty, and each is applied only if it parses.
                if (!string.IsNullOrEmpty(StartUpOptions.SheetSize))
                {
                    tmpVmPrint.SelectPageSizeByName(StartUpOptions.SheetSize);
                }
                else
                {
                    var result = TryReedDoubleParametr(StartUpOptions.SheetWidth);
                    if (result.Item1)
                        tmpVmPrint.PageWidth = result.Item2;
                    result = TryReedDoubleParametr(StartUpOptions.SheetHeight);
                    if (result.Item1)
                        tmpVmPrint.PageHeight = result.Item2;
                }

                // Each margin is independent: one that is missing or does not parse keeps
                // VMPrint's existing value.
                var marginResult = TryReedDoubleParametr(StartUpOptions.MarginBot);
                if (marginResult.Item1)
                    tmpVmPrint.BottomField = marginResult.Item2;
                marginResult = TryReedDoubleParametr(StartUpOptions.MarginLeft);
                if (marginResult.Item1)
                    tmpVmPrint.LeftField = marginResult.Item2;
                marginResult = TryReedDoubleParametr(StartUpOptions.MarginRight);
                if (marginResult.Item1)
                    tmpVmPrint.RightField = marginResult.Item2;
                marginResult = TryReedDoubleParametr(StartUpOptions.MarginTop);
                if (marginResult.Item1)
                    tmpVmPrint.TopField = marginResult.Item2;

                // Landscape is applied only when it parses as a boolean; a null or other value
                // keeps VMPrint's default orientation.
                if (Boolean.TryParse(StartUpOptions.Landscape, out var isItLandscape))
                    tmpVmPrint.IsItLandscape = isItLandscape;

                // The fixed document is rebuilt after all page settings are applied and before the
                // PDF is written.
                tmpVmPrint.RecalculateFixedDocument();
                tmpVmPrint.PrintToPdf(StartUpOptions.PathToOutFile);

                    }
            catch (Exception ex)
            {               
                return  (false, ex.Message);
            }

            return (true,"");
        }

        /// <summary>
        /// Returns (false, 0) for null, empty or unparseable text. double.TryParse uses the current
        /// culture, so whether "12.5" or "12,5" parses depends on the machine; "210" gives (true,
        /// 210.0).
        /// </summary>
        private (bool,double) TryReedDoubleParametr(string param)
        {
            if (!string.IsNullOrEmpty(param) && double.TryParse(param, out var tmpResult))
            {
                return (true, tmpResult);
            }

            return (false, default(double));
        }
        /// <summary>
        /// The window is opened with Show rather than ShowDialog, so the call returns at once.
        /// </summary>
        private void SendToPreviewFixedDocument(ObservableCollection<ECanvas> eCanvasList)
        {
            var vm = new VMPrint(eCanvasList);
            var win = new PrintWindow();
            win.DataContext = vm;
            win.Show();
        }       

        /// <summary>
        /// Загрузка шаблона из XML файла
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="isShowError">false - ошибка загрузки выбрасывается, а не показывается</param>
        public ETemplate ImportFromXml(string fileName, bool isShowError = true)
        {
            // The XML is loaded into a fresh ETemplate that is assigned only after LoadFromXml
            // succeeds, so a failed load leaves ETemplate as it was inside this method. It returns
            // null only when isShowError is true and loading failed.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(fileName);
                var tmpETemplate = new ETemplate();
                tmpETemplate.LoadFromXml(xmlDoc);
                ETemplate = tmpETemplate;
                return ETemplate;
            }
            catch (Exception ex)
            {
                // The rethrown exception keeps the original message behind the "Ошибка импорта. "
                // prefix, and AutoModeExcecute returns that text as its error.
                if (!isShowError) throw new Exception("Ошибка импорта. " + ex.Message);
                MessageBox.Show("Ошибка импорта. " + ex.Message);
            }

            return null;
            
        }
        /// <summary>
        /// Tries "Новый1", "Новый2" and so on until a name is free. Example: with canvases "Новый1"
        /// and "Новый3", i = 1 is taken and i = 2 is free, so the result is "Новый2".
        /// </summary>
        private string GetUniqCanvasName(ETemplate eTemplate = null)
        {
            string name = "Новый";
            int i = 1;
            if (eTemplate == null || eTemplate.ECanvasList==null || eTemplate.ECanvasList.Count == 0) return name + i.ToString();

            while (!CheckUniqCanvasName(name + i.ToString(), eTemplate)) { i++; }
            return name + i.ToString();

        }

        /// <summary>
        /// Names are compared exactly and case-sensitively; a null template or an empty canvas list
        /// makes any name unique.
        /// </summary>
        private bool CheckUniqCanvasName(string name, ETemplate eTemplate = null)
        {
            if (eTemplate == null || eTemplate.ECanvasList == null || eTemplate.ECanvasList.Count == 0) return true;
            if (eTemplate.ECanvasList.FirstOrDefault(x => x.Name == name) == null) return true;

            return false;
        }

        /// <summary>
        /// Counts how many small rectangles fit in a grid on the big one, truncating each axis.
        /// Example: 210×297 with 50×30 gives 4 × 9 = 36. A zero small size makes the division
        /// infinite, and Convert.ToInt32 then throws OverflowException.
        /// </summary>
        private int GetCountCanvas(double smallWidth, double smallHeight, double bigWidth, double bigHeight)
        {
            int horisontal = Convert.ToInt32(Math.Truncate(bigWidth / smallWidth)); //вычисляем сколько влезет в ширину
            int vertical = Convert.ToInt32(Math.Truncate(bigHeight / smallHeight)); //вычисляем сколько влезет в высоту
            return horisontal * vertical;
        }



        /// <summary>
        /// Для тестирования
        /// </summary>
        /// <returns></returns>
        private DataTable GetTestDataSourceDT()
        {
            // Builds 10 columns, field0 to field9, and 5 rows; each cell is "value" followed by
            // the row and column index, e.g. row 2 column 7 holds "value27".
            DataTable dt = new DataTable();
            for (int j = 0; j < 10; j++)
            {
                dt.Columns.Add("field" + j.ToString());
            }

            for (int i = 0; i < 5; i++)
            {
                DataRow dr = dt.NewRow();
                for (int j = 0; j < 10; j++)
                {
                    dr[j] = "value"+i.ToString()+j.ToString();
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Builds the opposite shape of the table above: 10 rows of 5 cells named cell0 to cell4,
        /// with values formed the same way as "value" plus row and cell index.
        /// </summary>
        private EDataSource GetTestDataSource()
        {
            EDataSource eDataSource = new EDataSource();

            for (int i = 0; i < 10; i++)
            {

                EDataRow eDataRow = new EDataRow();

                for (int j = 0; j < 5; j++)
                {
                    EDataCell eDataCell = new EDataCell();
                    eDataCell.Name = "cell" + j.ToString();
                    eDataCell.Value = "value" + i.ToString() + j.ToString();

                    eDataRow.Cells.Add(eDataCell);

                }
                eDataSource.Rows.Add(eDataRow);

            }
            return eDataSource;
        }


    }
}
