/*
 * Lets a user pick one table for the rest of the program from four sources: an editable table
 * passed in at construction, the result of a SELECT run through the selected Oracle worker, a
 * sheet of an Excel workbook read with ClosedXML, or a CSV file split on a chosen separator. Each
 * source fills its own DataTable property. The matching Choose command raises OnDataTableChoosen
 * with a copy of that table and closes the Window given as the command parameter. The constructor
 * builds every command as a LambdaCommand pairing an execute method with a can-execute method. The
 * Oracle connect and query steps run on a worker thread, while busy flags and status texts drive
 * the buttons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ClosedXML.Excel;
using LabelsMaker.Commands;
using LabelsMaker.Models;
using LabelsMaker.Models.Base;
using LabelsMaker.ViewModel;
using Microsoft.Win32;
using static LabelsMaker.ViewModels.VMDataSource;

namespace LabelsMaker.ViewModels
{
    /// <summary>
    /// Every bindable property goes through Set from PropertyChangeNotifier, so the view is
    /// notified when a value changes; the button captions are computed and are re-announced by
    /// hand.
    /// </summary>
    class VMDataSource: PropertyChangeNotifier
    {
        #region Свойства
        #region DataTableSource
        private DataTable dataTableSource;

        public DataTable DataTableSource
        {
            get { return dataTableSource; }
            set { Set(ref dataTableSource, value); }
        }
        #endregion

        ///<summary>Таблица с данными для рабочего стола</summary>
        #region DataTableSourceUser
        private DataTable dataTableSourceUser;

        /// <summary>
        /// Working copy the user edits through the add-field, delete-field and delete-row commands;
        /// the constructor fills it with a copy of the caller's table, so edits do not reach the
        /// caller's table until it is chosen.
        /// </summary>
        public DataTable DataTableSourceUser
        {
            get { return dataTableSourceUser; }
            set { Set(ref dataTableSourceUser, value); }
        }
        #endregion
        #region DataTableSourceOracle
        private DataTable dataTableSourceOracle;

        /// <summary>
        /// Filled only by a successful query in ExecuteQueryExecute; while it is null the Oracle
        /// choose command is disabled.
        /// </summary>
        public DataTable DataTableSourceOracle
        {
            get { return dataTableSourceOracle; }
            set { Set(ref dataTableSourceOracle, value); }
        }
        #endregion
        #region DataTableSourceExcel
        private DataTable dataTableSourceExcel;

        /// <summary>
        /// Filled by GetDataFromExcel, which assigns it itself and is also assigned by
        /// GetDataTableExcelExecute with the same returned table.
        /// </summary>
        public DataTable DataTableSourceExcel
        {
            get { return dataTableSourceExcel; }
            set { Set(ref dataTableSourceExcel, value); }
        }
        #endregion
        #region DataTableSourceCSV
        private DataTable dataTableSourceCSV;

        /// <summary>
        /// Filled by GetDataFromCsv; stays as before when that method fails, because the method
        /// then returns null and the command assigns that null.
        /// </summary>
        public DataTable DataTableSourceCSV
        {
            get { return dataTableSourceCSV; }
            set { Set(ref dataTableSourceCSV, value); }
        }
        #endregion
        #region SelectedTableUserRow
        private DataRowView selectedTableUserRow;

        /// <summary>
        /// The grid's current row as a DataRowView; DeleteRowExecute removes the DataRow behind it.
        /// </summary>
        public DataRowView SelectedTableUserRow
        {
            get { return selectedTableUserRow; }
            set
            {
                Set(ref selectedTableUserRow, value);
            }
        }
        #endregion
        #region SelectedTableUserColumn
        private DataColumn selectedTableUserColumn;

        /// <summary>
        /// Column the delete-field command removes, by its ColumnName.
        /// </summary>
        public DataColumn SelectedTableUserColumn
        {
            get { return selectedTableUserColumn; }
            set { Set(ref selectedTableUserColumn, value); }
        }
        #endregion
        #region SeparatorCollection
        /// <summary>
        /// The constructor selects index 0 of this list as the default separator, so the list must
        /// hold at least one item when the object is built.
        /// </summary>
        private ObservableCollection<char> separatorCollection = new ObservableCollection<char>(new char[]
        {
            ',',
            ';',
            '\t',
            '\\',
        });

        public ObservableCollection<char> SeparatorCollection
        {
            get { return separatorCollection; }
            set { Set(ref separatorCollection, value); }
        }
        #endregion
        #region SelectedSeparator
        private char selectedSeparator;

        /// <summary>
        /// Passed to GetDataFromCsv, where each line is split on every occurrence of this
        /// character.
        /// </summary>
        public char SelectedSeparator
        {
            get { return selectedSeparator; }
            set { Set(ref selectedSeparator, value); }
        }
        #endregion
        #region NameOfNewColumn
        private string nameOfNewColumn;
        public string NameOfNewColumn
        {
            get { return nameOfNewColumn; }
            set { Set(ref nameOfNewColumn, value); }
        }
        #endregion
        #region _VmWorkerWithOracle
        private VMWorkerWithOracle vmWorkerWithOracle;

        /// <summary>
        /// Replacing the worker also resets the connection status text from the new worker's
        /// IsConnected flag; a null worker reads as not connected. The requery call lets the
        /// connect and query commands re-check their conditions for the new worker.
        /// </summary>
        public VMWorkerWithOracle _VmWorkerWithOracle
        {
            get { return vmWorkerWithOracle; }
            set
            {
                Set(ref vmWorkerWithOracle, value);

                OracleConnectionStatusText = (value?.IsConnected == true) ? "Conectat!" : "Neconectat";
                CommandManager.InvalidateRequerySuggested();
            }
        }
        #endregion
        #region SelectQueryForOracle
        private string selectQueryForOracle;

        public string SelectQueryForOracle
        {
            get { return selectQueryForOracle; }
            set { Set(ref selectQueryForOracle, value); }
        }
        #endregion

        #region XlWorkbook
        private XLWorkbook xlWorkbook;

        private IXLWorksheets xlWorksheets;

        /// <summary>
        /// Assigning the sheet collection of a newly opened workbook also selects its first sheet,
        /// which enables the Excel read command; an empty collection leaves the previous selection
        /// in place.
        /// </summary>
        public IXLWorksheets XLWorksheets
        {
            get { return xlWorksheets; }
            set
            {
                Set(ref xlWorksheets, value);
                if (xlWorksheets.Count > 0)
                    SelectedXLWorksheet = xlWorksheets.FirstOrDefault();
            }
        }
        #endregion
        #region selectedXLWorksheet
        private IXLWorksheet selectedXLWorksheet;

        public IXLWorksheet SelectedXLWorksheet
        {
            get { return selectedXLWorksheet; }
            set { Set(ref selectedXLWorksheet, value);
            }
        }
        #endregion
        #region isFirstRowHeaders
        private bool isFirstRowHeaders;

        /// <summary>
        /// Shared by the Excel and CSV readers: when true, the first row supplies column names and
        /// is not copied as data; when false, columns are named AutoHeader_ plus a zero-based
        /// index.
        /// </summary>
        public bool IsFirstRowHeaders
        {
            get { return isFirstRowHeaders; }
            set { Set(ref isFirstRowHeaders, value); }
        }
        #endregion
        #region PathToCsvFile
        private string pathToCsvFile;

        /// <summary>
        /// Set only by the CSV open dialog; the CSV read command stays disabled until this names an
        /// existing file.
        /// </summary>
        public string PathToCsvFile
        {
            get { return pathToCsvFile; }
            set { Set(ref pathToCsvFile, value); }
        }
        #endregion
        #region CollectionVMWorkerWithOracles
        private ObservableCollection<VMWorkerWithOracle> vmWorkerWithOracles;

        public ObservableCollection<VMWorkerWithOracle> VmWorkerWithOracles
        {
            get { return vmWorkerWithOracles; }
            set { Set(ref vmWorkerWithOracles, value); }
        }
        #endregion
        #region IsConnectingToOracle
        private bool isConnectingToOracle;

        /// <summary>
        /// True for the whole connect attempt; it blocks a second connect and switches
        /// ConnectButtonText.
        /// </summary>
        public bool IsConnectingToOracle
        {
            get { return isConnectingToOracle; }
            set { Set(ref isConnectingToOracle, value); }
        }
        #endregion
        #region IsExecutingOracleQuery
        private bool isExecutingOracleQuery;

        /// <summary>
        /// True while a query runs; it blocks another query and switches ExecuteQueryButtonText.
        /// </summary>
        public bool IsExecutingOracleQuery
        {
            get { return isExecutingOracleQuery; }
            set { Set(ref isExecutingOracleQuery, value); }
        }
        #endregion

        #region OracleConnectionStatusText
        private string oracleConnectionStatusText;
        public string OracleConnectionStatusText
        {
            get { return oracleConnectionStatusText; }
            set { Set(ref oracleConnectionStatusText, value); }
        }
        #endregion
        #region OracleQueryStatusText
        private string oracleQueryStatusText;
        public string OracleQueryStatusText
        {
            get { return oracleQueryStatusText; }
            set { Set(ref oracleQueryStatusText, value); }
        }
        #endregion

        /// <summary>
        /// These captions have no setters, so the connect and query methods raise OnPropertyChanged
        /// for them by name each time they flip the busy flag.
        /// </summary>
        public string ConnectButtonText => IsConnectingToOracle ? "Se conecteaza..." : "Подключиться";
        public string ExecuteQueryButtonText => IsExecutingOracleQuery ? "Se executa..." : "Выполнить запрос";

        #endregion

        #region Комманды
        #region AddNewField_Command
        public ICommand AddNewField_Command { get; private set; }
        /// <summary>
        /// Needs a non-empty column name and a working table; a duplicate name is not checked here
        /// but fails inside AddField.
        /// </summary>
        private bool CanAddNewField(object p)
        {
            if (!string.IsNullOrEmpty(NameOfNewColumn) && DataTableSourceUser != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// After the column is added, the same table is assigned null and then back, so the
        /// property changes twice and bound views pick up the new column even though the reference
        /// is unchanged.
        /// </summary>
        private void AddNewFieldExecute(object p)
        {
            AddField(this.DataTableSourceUser, this.NameOfNewColumn);
            DataTable dt = DataTableSourceUser;
            DataTableSourceUser = null;
            DataTableSourceUser = dt;
        }
        #endregion
        #region DeleteField_Command
        public ICommand DeleteField_Command { get; private set; }
        private bool CanDeleteField(object p)
        {
            if (this.DataTableSourceUser != null && this.SelectedTableUserColumn != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Removes the column by name, then resets DataTableSourceUser through null, as
        /// AddNewFieldExecute does, so the grid shows the new shape.
        /// </summary>
        private void DeleteFieldExecute(object p)
        {
            DeleteColumn(this.DataTableSourceUser, this.SelectedTableUserColumn.ColumnName);
            DataTable dt = DataTableSourceUser;
            DataTableSourceUser = null;
            DataTableSourceUser = dt;

        }
        #endregion
        #region DeleteRow_Command
        public ICommand DeleteRow_Command { get; private set; }
        private bool CanDeleteRow(object p)
        {
            if (this.DataTableSourceUser != null && this.SelectedTableUserRow != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// The row is removed outright with Rows.Remove, not marked deleted, then the table is
        /// reassigned through null to refresh bindings.
        /// </summary>
        private void DeleteRowExecute(object p)
        {
            DeleteRow(this.DataTableSourceUser, this.SelectedTableUserRow.Row);
            DataTable dt = DataTableSourceUser;
            DataTableSourceUser = null;
            DataTableSourceUser = dt;

        }
        #endregion
        #region ChooseUserDataTabel_Command
        public ICommand ChooseUserDataTabel_Command { get; private set; }
        private bool CanChooseUserDataTabel(object p)
        {
            if (DataTableSourceUser != null)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Any parameter that is not a Window is ignored, so the command can also be bound without
        /// closing anything.
        /// </summary>
        private void ChooseUserDataTabelExecute(object p)
        {
            ChooseDataTable(this.DataTableSourceUser);
            if (p is Window)
                (p as Window).Close();
        }
        #endregion
        #region ChooseOracleDataTabel_Command
        public ICommand ChooseOracleDataTabel_Command { get; private set; }
        private bool CanChooseOracleDataTabel(object p)
        {
            if (DataTableSourceOracle != null)
                return true;
            else
                return false;
        }
        private void ChooseOracleDataTabelExecute(object p)
        {
            ChooseDataTable(this.DataTableSourceOracle);
            if (p is Window)
                (p as Window).Close();
        }
        #endregion

        #region ConnetctToOracle_Execute
        public ICommand ConnetctToOracle_Execute { get; private set; }
        private bool CanConnetctToOracle(object p)
        {
            // Enabled only when a worker is selected, that worker is not yet connected, and no
            // attempt is running.
            if (_VmWorkerWithOracle != null && !_VmWorkerWithOracle.IsConnected && !IsConnectingToOracle)
                return true;

            return false;
        }
        /// <summary>
        /// async void, so the UI thread is not blocked: the connect call runs through Task.Run, and
        /// the code after the await sets the status and shows the message box back on the calling
        /// context.
        /// </summary>
        private async void ConnetctToOracleExecute(object p)
        {
            if (_VmWorkerWithOracle == null) return;

            // The busy flag is raised and the caption refreshed before the await, so the button is
            // disabled at once and a second click cannot start another attempt.
            IsConnectingToOracle = true;
            OracleConnectionStatusText = "In proces de Conectare";
            OnPropertyChanged(nameof(ConnectButtonText));
            CommandManager.InvalidateRequerySuggested();

            try
            {
                // The tuple's first item reports success and its second item carries the message
                // shown when the attempt fails.
                var result = await Task.Run(() => _VmWorkerWithOracle.TryConnectToOracle());

                if (result.Item1)
                {
                    OracleConnectionStatusText = "Conectat!";
                }
                else
                {
                    OracleConnectionStatusText = "Conectarea a esuat";
                    MessageBox.Show(result.Item2, "Ошибка подключения к базе Oracle");
                }
            }
            finally
            {
                // finally clears the busy flag even when the connect call throws, so the command
                // is enabled again; that exception still leaves the method after this block.
                IsConnectingToOracle = false;
                OnPropertyChanged(nameof(ConnectButtonText));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion
        #region ExecuteQuery_Command
        public ICommand ExecuteQuery_Command { get; private set; }
        private bool CanExecuteQuery(object p)
        {
            // Requires a selected, connected worker, non-empty query text and no query already
            // running; ExecuteQueryExecute relies on these checks and does not test the worker for
            // null.
            if (_VmWorkerWithOracle != null && _VmWorkerWithOracle.IsConnected && !string.IsNullOrEmpty(this.SelectQueryForOracle) && !IsExecutingOracleQuery)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Uses the same busy-flag, caption and requery order as ConnetctToOracleExecute, with the
        /// query run on a worker thread.
        /// </summary>
        private async void ExecuteQueryExecute(object p)
        {
            IsExecutingOracleQuery = true;
            OracleQueryStatusText = "In proces de executare";
            OnPropertyChanged(nameof(ExecuteQueryButtonText));
            CommandManager.InvalidateRequerySuggested();

            try
            {
                var response = await Task.Run(() => _VmWorkerWithOracle.WorkerWithOracle.RequestForSelect(this.SelectQueryForOracle));

                // An empty Error string is the success signal; only then does the returned
                // DataTable replace the previous Oracle result, so a failed query keeps the last
                // good table.
                if (string.IsNullOrEmpty(response.Error))
                {
                    this.DataTableSourceOracle = response.DataTable;
                    OracleQueryStatusText = "Executat!";
                }
                else
                {
                    OracleQueryStatusText = "Eroare la executare";
                    MessageBox.Show("Ошибка выполнения запроса " + response.Error);
                }
            }
            finally
            {
                // Runs whether or not RequestForSelect throws, so the query button does not stay
                // stuck in its busy state.
                IsExecutingOracleQuery = false;
                OnPropertyChanged(nameof(ExecuteQueryButtonText));
                CommandManager.InvalidateRequerySuggested();
            }
        }
        #endregion

        #region OpenExcelFile_Command
        public ICommand OpenExcelFile_Command { get; private set; }
        private bool CanOpenExcelFile(object p) => true;
        /// <summary>
        /// A cancelled dialog returns before the workbook is touched, so the current sheet list and
        /// selection stay as they were.
        /// </summary>
        private void OpenExcelFileExecute(object p)
        {
            string fileName = "";

            OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.Filter = "Excel Worksheets|*.xls;*.xlsx;";

            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as cancel.
            if (fileDialog.ShowDialog() == true)
                fileName = fileDialog.FileName;
            else
                return;
            try
            {
                // A file that fails to load is reported to the user and leaves the previous sheet
                // list unchanged.
                OpenExcel(fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion
        #region OpenCSVFile_Command
        public ICommand OpenCSVFile_Command { get; private set; }
        private bool CanOpenCSVFile(object p) => true;
        /// <summary>
        /// Only records the chosen path; reading happens later in GetDataTableCSVExecute, so the
        /// separator and header options can be set after the file is picked.
        /// </summary>
        private void OpenCSVFileExecute(object p)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.Filter = "File CSV|*.csv;";

            if (fileDialog.ShowDialog() == true)
                PathToCsvFile = fileDialog.FileName;
        }
        #endregion
        #region GetDataTableExcel_Command
        public ICommand GetDataTableExcel_Command { get; private set; }
        private bool CanGetDataTableExcel(object p)
        {
            if (SelectedXLWorksheet == null)
                return false;
            return true;
        }
        /// <summary>
        /// GetDataFromExcel rethrows its errors, and this catch turns them into a message box, for
        /// example the no-data message for an empty sheet.
        /// </summary>
        private void GetDataTableExcelExecute(object p)
        {
            try
            {
                DataTableSourceExcel = GetDataFromExcel();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion
        #region GetDataTableCSV_Command
        public ICommand GetDataTableCSV_Command { get; private set; }
        private bool CanGetDataTableCSV(object p)
        {
            // File.Exists returns false for a null or empty path, so the command is disabled until
            // a file is picked and stays disabled if that file is later removed.
            if (!System.IO.File.Exists(this.PathToCsvFile))
                return false;
            return true;
        }
        private void GetDataTableCSVExecute(object p)
        {
            try
            {
                // GetDataFromCsv shows its own message and returns null on failure, so this catch
                // is reached only by errors outside that method's try.
                DataTableSourceCSV = GetDataFromCsv(PathToCsvFile, SelectedSeparator, IsFirstRowHeaders);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion

        #region ChooseExcelDataTabel_Command
        public ICommand ChooseExcelDataTabel_Command { get; private set; }
        private bool CanChooseExcelDataTabel(object p)
        {
            if (DataTableSourceExcel != null)
                return true;
            else
                return false;
        }
        private void ChooseExcelDataTabelExecute(object p)
        {
            ChooseDataTable(this.DataTableSourceExcel);
            if (p is Window)
                (p as Window).Close();
        }
        #endregion
        #region ChooseCSVDataTabel_Command
        public ICommand ChooseCSVDataTabel_Command { get; private set; }
        private bool CanChooseCSVDataTabel(object p)
        {
            if (DataTableSourceCSV != null)
                return true;
            else
                return false;
        }
        private void ChooseCSVDataTabelExecute(object p)
        {
            ChooseDataTable(this.DataTableSourceCSV);
            if (p is Window)
                (p as Window).Close();
        }
        #endregion
        #endregion

        #region События
        /// <summary>
        /// Raised only by ChooseDataTable, always with a copy of the chosen table, so the
        /// subscriber and this window never share one DataTable.
        /// </summary>
        public event DataTableHandler OnDataTableChoosen;
        #endregion

        #region Конструкторы
        /// <summary>
        /// A null table becomes an empty DataTable, so the user grid and the user choose command
        /// always have a table. Setting the defaults here puts the separator on the first list
        /// entry and turns header mode on.
        /// </summary>
        public VMDataSource(DataTable dataTableSource)
        {
            if (dataTableSource != null)
                DataTableSourceUser = dataTableSource.Copy();
            else 
                DataTableSourceUser = new DataTable();
            // Starts with an empty worker list; the second constructor replaces it after this body
            // has run.
            VmWorkerWithOracles = new ObservableCollection<VMWorkerWithOracle>();
            IsFirstRowHeaders = true;
            SelectedSeparator = SeparatorCollection[0];
            
            OracleConnectionStatusText = "Neconectat";
            OracleQueryStatusText = "Interogarea nu a fost executata";

            // Must run last, because the commands' can-execute methods read the properties set
            // above.
            RegistryCommnads();
        }
        /// <summary>
        /// Chains to the first constructor, then swaps in the caller's worker collection, so the
        /// view lists the caller's Oracle workers.
        /// </summary>
        public VMDataSource(DataTable dataTableSource, ObservableCollection<VMWorkerWithOracle> vmWorkerWithOracles) : this(dataTableSource)
        {
            VmWorkerWithOracles = vmWorkerWithOracles;
        }
        #endregion
        #region Методы
        #region RegistryCommnads()
        /// <summary>
        /// Every command is created once; enabling depends only on each Can method, which is
        /// re-checked when the code calls CommandManager.InvalidateRequerySuggested.
        /// </summary>
        private void RegistryCommnads()
        {
            AddNewField_Command = new LambdaCommand(AddNewFieldExecute, CanAddNewField);
            DeleteField_Command = new LambdaCommand(DeleteFieldExecute, CanDeleteField);
            DeleteRow_Command = new LambdaCommand(DeleteRowExecute, CanDeleteRow);
            ChooseUserDataTabel_Command = new LambdaCommand(ChooseUserDataTabelExecute, CanChooseUserDataTabel);
            ChooseOracleDataTabel_Command = new LambdaCommand(ChooseOracleDataTabelExecute, CanChooseOracleDataTabel);
            ExecuteQuery_Command = new LambdaCommand(ExecuteQueryExecute, CanExecuteQuery);
            OpenExcelFile_Command = new LambdaCommand(OpenExcelFileExecute, CanOpenExcelFile);
            OpenCSVFile_Command = new LambdaCommand(OpenCSVFileExecute, CanOpenCSVFile);
            GetDataTableExcel_Command = new LambdaCommand(GetDataTableExcelExecute, CanGetDataTableExcel);
            GetDataTableCSV_Command = new LambdaCommand(GetDataTableCSVExecute, CanGetDataTableCSV);
            ChooseExcelDataTabel_Command = new LambdaCommand(ChooseExcelDataTabelExecute, CanChooseExcelDataTabel);
            ChooseCSVDataTabel_Command = new LambdaCommand(ChooseCSVDataTabelExecute, CanChooseCSVDataTabel);

            ConnetctToOracle_Execute = new LambdaCommand(ConnetctToOracleExecute, CanConnetctToOracle);
        }
        #endregion
        #region AddField(DataTable dataTable, string fieldName)
        /// <summary>
        /// Добавление столбца в таболицу
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="fieldName"></param>
        private void AddField(DataTable dataTable, string fieldName)
        {
            try
            {
                // The single-argument Add creates a string column; a name already in the table
                // throws, and the catch shows that message while leaving the table unchanged.
                dataTable.Columns.Add(fieldName);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion

        #region DeleteColumn(DataTable dataTableSourceUser, string nameOfNewColumn)
        /// <summary>
        /// Удаление столбца из таболицы
        /// </summary>
        /// <param name="dataTableSourceUser"></param>
        /// <param name="nameOfNewColumn"></param>
        private void DeleteColumn(DataTable dataTableSourceUser, string nameOfNewColumn)
        {
            try
            {
                // Remove by name throws when no such column exists or when it cannot be removed,
                // and that error is shown instead of propagating.
                dataTableSourceUser.Columns.Remove(nameOfNewColumn);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion
        #region DeleteRow(DataTable dataTableSourceUser, DataRow dataRow)
        /// <summary>
        /// Удаление строки из таболицы
        /// </summary>
        /// <param name="dataTableSourceUser"></param>
        /// <param name="dataRow"></param>
        private void DeleteRow(DataTable dataTableSourceUser, DataRow dataRow)
        {
            try
            {
                // Rows.Remove takes the row out of the collection at once; a row that belongs to a
                // different table throws, and the catch shows that error.
                dataTableSourceUser.Rows.Remove(dataRow);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion

        #region ChooseDataTable(DataTable dataTable)
        private void ChooseDataTable(DataTable dataTable)
        {
            // With no subscriber nothing happens; the Choose commands still close their window
            // afterwards.
            if (OnDataTableChoosen != null)
            {
                    // Callers pass only tables that their can-execute checks found non-null, so
                    // Copy here has a table to copy.
                    OnDataTableChoosen(dataTable.Copy());
            }
        }
        #endregion

        #region OpenExcel(string filePath)
        public void OpenExcel(string filePath)
        {
            try
            {
                // The workbook is kept in a field so its worksheet objects stay usable after this
                // method returns; a load failure is rethrown as a plain Exception carrying only
                // the message, which the open command shows.
                xlWorkbook = new XLWorkbook(filePath);
                XLWorksheets = xlWorkbook.Worksheets;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
        #endregion
        #region GetDataFromCsv(string path, char separator)
        /// <summary>
        /// Builds a DataTable of string columns from a CSV file. On any failure, such as a missing
        /// file or a repeated header name, it shows the error and returns null instead of throwing.
        /// </summary>
        public DataTable GetDataFromCsv(string path, char separator = ',', bool isFirstRowHeaders = true, string prefixAutoHeader = "AutoHeader_")
        {
            try
            {
                DataTable dt = new DataTable();
                using (StreamReader sr = new StreamReader(path))
                {
                    // The whole file is read at once and split on '\n'; the newlines at its end and
                    // the '\r' of CRLF endings are dropped, so no cell keeps a '\r' and no empty
                    // row is added.
                    List<string> rows = sr.ReadToEnd().TrimEnd('\r', '\n').Split('\n').Select(r => r.TrimEnd('\r')).ToList();

                    List<List<string>> csvCells = new List<List<string>>();
                    // Each line is split on every separator character, so quoted fields get no
                    // special handling and lines may yield different cell counts.
                    rows.ForEach(r => csvCells.Add(r.Split(separator).ToList()));
                    // The widest line sets the column count. For the text a,b / 1,2,3 / 4 with
                    // headers on, the counts are 2, 3 and 1, so the maximum is 3.
                    int maxColumnsCount = csvCells.OrderByDescending(r => r.Count).First().Count;

                    // Пытаемся применить запись из первого ряда к названиям ячеек
                    if (isFirstRowHeaders)
                    {
                        foreach (var item in csvCells[0])
                        {
                            // Header cells become column names as written; a repeated name throws,
                            // and the outer catch then returns null.
                            dt.Columns.Add(item);
                        }
                    }

                    // Если в файле есть данные с количеством ячеек больше чем в наименований в заголовке - добавляем автоназвания
                    for (int columnIndex = dt.Columns.Count; columnIndex < maxColumnsCount; columnIndex++)
                    {
                        // Fills the gap between the header width and the widest line. In the
                        // example, columns a and b exist, so AutoHeader_2 is added; with headers
                        // off, all three are named AutoHeader_0 to AutoHeader_2.
                        dt.Columns.Add(prefixAutoHeader + columnIndex);
                    }

                    foreach (var row in csvCells)
                    {
                        // The parameter is reused as a one-shot skip flag: the first pass drops
                        // the header line and clears it, so every later line is added as data.
                        // Changing the parameter has no effect outside this call.
                        if (isFirstRowHeaders)
                        {
                            isFirstRowHeaders = false;
                            continue;
                        }

                        int counter = 0;
                        DataRow newRow = dt.NewRow();
                        foreach (var item in row)
                        {
                            try
                            {
                                // Every line has at most maxColumnsCount cells and the table has
                                // at least that many columns, so the index stays in range; any
                                // assignment error still leaves that cell empty and moves on.
                                newRow[counter] = item;
                            }
                            catch (Exception)
                            {

                            }
                            counter++;
                        }
                        dt.Rows.Add(newRow);
                    }
                }
                return dt;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }
        #endregion
        #region GetDataFromExcel()
        /// <summary>
        /// Reads the selected worksheet's used range into a DataTable of strings and also stores
        /// the result in DataTableSourceExcel; any error, including an empty sheet, is rethrown to
        /// the caller.
        /// </summary>
        public DataTable GetDataFromExcel()
        {
            var dt = new DataTable();
            var excelWorksheet = SelectedXLWorksheet;

            try
            {
                // Достаём активную область документа
                var range = excelWorksheet.RangeUsed();
                if (range == null) throw new Exception("Данные не найдены");

                // Создаём названия колонок
                int headerIndex = 0;
                // The width of the first used row sets the column count; with headers on, each
                // cell's value text becomes a column name, so two equal header texts throw.
                foreach (var item in range.FirstRow().Cells())
                {
                    if (IsFirstRowHeaders)
                    {
                        dt.Columns.Add(item.Value.ToString());
                    }
                    else
                    {
                        dt.Columns.Add("AutoHeader_" + headerIndex);
                        headerIndex++;
                    }
                }

                // Записываем данные
                bool skipFirstRow = IsFirstRowHeaders;              // Флаг стоит для пропуска первой строки, если она содержит наименования
                // The used range is rectangular, so every row has as many cells as the header row;
                // the skip flag drops only the first row when it holds the names.
                foreach (var rowExcel in range.Rows())
                {
                    if (skipFirstRow)
                    { skipFirstRow = false; continue; }

                    int counter = 0;
                    DataRow newRow = dt.NewRow();
                    // Cells(1, n) takes the first n cells of the row, counted from 1 within the
                    // range, matching the zero-based column counter below.
                    foreach (var cellExcel in rowExcel.Cells(1, dt.Columns.Count))
                    {
                        try
                        {
                            // Every value is stored as its text, so dates and numbers become
                            // strings in the result table.
                            newRow[counter] = cellExcel.Value.ToString();
                        }
                        catch (Exception)
                        {
                        }
                        counter++;
                    }
                    dt.Rows.Add(newRow);
                }
                // The property is set here and again by the calling command with the same table,
                // which keeps direct callers of this public method in step with the view.
                DataTableSourceExcel = dt;
                return DataTableSourceExcel;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion
        #region Old
        /// <summary>
        /// Reads a CSV file whose first line always supplies the names; names are trimmed and each
        /// later line fills columns by position.
        /// </summary>
        public DataTable GetDataFromCsv_old(string path, char separator)
        {
            try
            {
                DataTable dt = new DataTable();
                using (StreamReader sr = new StreamReader(path))
                {
                    // Splits the raw text on '\n' only, so with CRLF endings a '\r' stays at the
                    // end of the last cell of each line.
                    string[] rows = sr.ReadToEnd().Split('\n');
                    // The loop stops one short of the split count, so the piece after the final
                    // '\n' is never read.
                    for (int row = 0; row < rows.Count() - 1; row++)
                    {

                        string[] cells = rows[row].Split(separator);

                        if (row == 0)
                        {
                            for (int cell = 0; cell < cells.Count(); cell++)
                            {
                                dt.Columns.Add(cells[cell].Trim());
                            }
                        }
                        else
                        {
                            DataRow newrow = dt.NewRow();
                            for (int cell = 0; cell < cells.Count(); cell++)
                            {
                                // A line with more cells than the header throws here; the outer
                                // catch then returns null without a message.
                                newrow[cell] = cells[cell];
                            }

                            dt.Rows.Add(newrow);

                        }

                    }
                }
                return dt;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        #endregion
        #endregion

        #region Делегаты
        /// <summary>
        /// Signature of OnDataTableChoosen; the table it receives is a copy made by
        /// ChooseDataTable.
        /// </summary>
        public delegate void DataTableHandler(DataTable dataTable);
        #endregion

    }
}
