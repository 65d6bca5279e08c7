/*
 * Drives a dialog that exports the label template kit being edited to an Oracle table and imports
 * a stored kit back. One constructor sets up export mode with an existing ETemplate, the other
 * sets up import mode with a fresh one; both pick a connection, and the bound commands then run
 * queries through the selected VMWorkerWithOracle. Kits are stored flat: each row repeats KIT_NAME
 * and KIT_DESCRIPTION and carries one canvas, optionally with one text object. Export therefore
 * flattens a TemplateObject into a single INSERT ALL, and import regroups the rows by NAME.
 * Setting SelectedNameOfKit reloads DataTableForTemplates, so a connection must be selected before
 * any kit name is.
 */
using LabelsMaker.Commands;
using LabelsMaker.Models;
using LabelsMaker.Models.Base;
using LabelsMaker.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LabelsMaker.ViewModels
{
    internal class VMExImOracle : PropertyChangeNotifier
    {
        #region ConstsOfText
        /// <summary>
        /// User-facing messages; the ones with {0}{1} are filled by String.Format with
        /// Environment.NewLine first and the Oracle error text second.
        /// </summary>
        const string Message_TextOfQuetionReLoadKit = "Вы уверены, что хотите загрузить данный набор шаблонов? " +
            "Текущий набор будет закрыт, пожалуйста сделайте экспорт.";
        const string Message_TitleOfQuetionReLoadKit = "Подтвердите загрузку";
        const string Message_TextOfErrorCreateKIT = "Не удалось записать набор этикеток. Ошибка записи:{0}{1}";
        const string Message_TextOfErrorLoadingKit = "Ошибка загрузки набора.{0}{1}";

        /// <summary>
        /// {0} receives the kit name in ExportToOracle.
        /// </summary>
        const string Message_TextOfQuetionOverWriteKit = "Набор с таким именем уже существует. " +
            "Вы уверены, что хотите перезаписать набор \"{0}\"?";
        const string Message_TitleOfQuetionReOverWriteKit = "Перезапись набора";

        const string Message_TextOfErrorAtTryToDeleteKit = "Не удалось удалить набор.";
        const string Message_TextOfErrorCheckingUniqNameOfKit = "Не удалось проверить уникальность имени";
        #endregion
        #region Declaration
        /// <summary>
        /// Raised only by ImportFromOracle, after a kit loaded without a query error; the handler
        /// gets the newly built ETemplate, which is also kept in the ETemplate property.
        /// </summary>
        public delegate void ETemplateHandler(ETemplate eTemplate);
        public event ETemplateHandler OnETemplateImported;
        /// <summary>
        /// True when built by the export constructor, false when built by the import constructor.
        /// </summary>
        bool isExport;
        public bool IsExport
        {
            get { return isExport; }
            set
            {
                Set(ref isExport, value);
            }
        }
        ObservableCollection<VMWorkerWithOracle> workersWithOracle;
        /// <summary>
        /// Список подключений к Oracle
        /// </summary>
        public ObservableCollection<VMWorkerWithOracle> WorkersWithOracle
        {
            get { return workersWithOracle; }
            set
            {
                Set(ref workersWithOracle, value);
            }
        }

        VMWorkerWithOracle selectedWorkerWithOracle;
        /// <summary>
        /// Выбранное подключение к Oracle
        /// </summary>
        public VMWorkerWithOracle SelectedWorkerWithOracle
        {
            get { return selectedWorkerWithOracle; }
            set
            {
                Set(ref selectedWorkerWithOracle, value);
            }
        }
        string nameOfTable;
        /// <summary>
        /// Имя таблицы в которой будут храниться наборы шаблонов.
        /// </summary>
        public string NameOfTable
        {
            get { return nameOfTable; }
            set
            {
                Set(ref nameOfTable, value);
            }
        }
        DataTable dataTableForTemplates;
        /// <summary>
        /// DataTable из которой будут генерироваться наборы шаблонов.
        /// </summary>
        public DataTable DataTableForTemplates
        {
            get { return dataTableForTemplates; }
            set
            {
                Set(ref dataTableForTemplates, value);
            }
        }
        ETemplate eTemplate;
        public ETemplate ETemplate
        {
            get { return eTemplate; }
            set
            {
                Set(ref eTemplate, value);
            }
        }
        /// <summary>
        /// Chooses where the kit name comes from: true means the typed NameOfKit, false means the
        /// picked SelectedNameOfKit. ExportToOracle and both can-execute checks read it.
        /// </summary>
        bool isNewKit;
        public bool IsNewKit
        {
            get { return isNewKit; }
            set
            {
                Set(ref isNewKit, value);
            }
        }
        ObservableCollection<string> nameOfKits;
        /// <summary>
        /// Список имен наборов к которым есть доступ
        /// </summary>
        public ObservableCollection<string> NameOfKits
        {
            get { return nameOfKits; }
            set
            {
                Set(ref nameOfKits, value);
            }
        }
        string selectedNameOfKit;
        /// <summary>
        /// Выбранные имя набора
        /// </summary>
        public string SelectedNameOfKit
        {
            get { return selectedNameOfKit; }
            set
            {
                Set(ref selectedNameOfKit, value);
                // Every assignment runs a select through SelectedWorkerWithOracle, so a connection
                // must already be selected; if the query fails, LoadKit returns a null table and
                // DataTableForTemplates becomes null.
                DataTableForTemplates = LoadKit(NameOfTable, value).dataTable;
            }
        }
        string nameOfKit;
        /// <summary>
        /// Введенное имя набора
        /// </summary>
        public string NameOfKit
        {
            get { return nameOfKit; }
            set
            {
                Set(ref nameOfKit, value);
            }
        }
        string descriptionOfKit;
        /// <summary>
        /// Введенное описание набора
        /// </summary>
        public string DescriptionOfKit
        {
            get { return descriptionOfKit; }
            set
            {
                Set(ref descriptionOfKit, value);
                // Writes the typed description straight into ETemplate so the next export sends
                // it; ETemplate must be set first, which is why both constructors assign it before
                // anything touches DescriptionOfKit.
                ETemplate.Description = value;
            }
        }
        #region Visability
        /// <summary>
        /// Both panels start collapsed and each constructor makes exactly one of them visible.
        /// </summary>
        Visibility visabilityExport = Visibility.Collapsed;
        /// <summary>
        /// Доступность полей для Экспорта
        /// </summary>
        public Visibility VisabilityExport
        {
            get { return visabilityExport; }
            set { Set(ref visabilityExport, value); }
        }
        Visibility visabilityImport = Visibility.Collapsed;
        /// <summary>
        /// Доступность полей для Импорта
        /// </summary>
        public Visibility VisabilityImport
        {
            get { return visabilityImport; }
            set { Set(ref visabilityImport, value); }
        }
        #endregion

        #endregion
        #region Commnads
        /// <summary>
        /// Команда - Подключение к Oracle
        /// </summary>
        public ICommand ConnetctToOracle_Execute { get; private set; }
        private bool CanConnetctToOracle(object p)
        {
            // Enabled only when a connection is picked and it is not yet connected.
            if (SelectedWorkerWithOracle == null || SelectedWorkerWithOracle.IsConnected)
            {
                return false;
            }
            return true;
        }
        private void ConnetctToOracleExecute(object p)
        {
            SelectedWorkerWithOracle.ConnectToOracle();
        }
        /// <summary>
        /// Команда - Поиск шаблонов
        /// </summary>
        public ICommand FindTemplates_Execute { get; private set; }
        private bool CanFindTemplates(object p)
        {
            // Needs an open connection and a table name, because FindTemplates queries that table
            // directly.
            if (SelectedWorkerWithOracle == null || !SelectedWorkerWithOracle.IsConnected || string.IsNullOrEmpty(NameOfTable))
            {
                return false;
            }
            return true;
        }
        private void FindTemplatesExecute(object p)
        {
            FindTemplates();
        }
        /// <summary>
        /// Команда - Экспорт в Oracle
        /// </summary>
        public ICommand ExportToOracle_Execute { get; private set; }
        /// <summary>
        /// The same name source that ExportToOracle uses is checked here: NameOfKit for a new kit,
        /// SelectedNameOfKit otherwise.
        /// </summary>
        private bool CanExportToOracle(object p)
        {
            if (SelectedWorkerWithOracle == null)
            {
                return false;
            }
            if (IsNewKit && string.IsNullOrEmpty(NameOfKit))
            {
                return false;
            }
            else if (!IsNewKit && string.IsNullOrEmpty(SelectedNameOfKit))
            {
                return false;
            }

            if (string.IsNullOrEmpty(NameOfTable))
            {
                return false;
            }

            if (ETemplate == null)
            {
                return false;
            }

            return true;
        }
        private void ExportToOracleExecute(object p)
        {
            ExportToOracle();
        }
        /// <summary>
        /// Команда - Импорт из Oracle
        /// </summary>
        public ICommand ImportFromOracle_Execute { get; private set; }
        private bool CanImportFromOracle(object p)
        {
            if (SelectedWorkerWithOracle == null)
            {
                return false;
            }
            // A table name is required because LoadKit builds its query from NameOfTable.
            if (!IsNewKit && string.IsNullOrEmpty(SelectedNameOfKit))
            {
                return false;
            }

            if (string.IsNullOrEmpty(NameOfTable))
            {
                return false;
            }
            return true;
        }
        private void ImportFromOracleExecute(object p)
        {
            // Asks for confirmation only when the caller said another template is open; answering
            // No returns and leaves the dialog open.
            if (IsWeHaveAnotherETemplate)
                if (MessageBox.Show(Message_TextOfQuetionReLoadKit, Message_TitleOfQuetionReLoadKit,
                        MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
            ImportFromOracle();
            // The window passed as the command parameter is closed after ImportFromOracle returns,
            // whether or not a kit was loaded.
            if (p is Window window) window.Close();
        }

        public ICommand CreateKitTable_Execute { get; private set; }
        /// <summary>
        /// Only the table name is checked; CreateKitTable then uses SelectedWorkerWithOracle.
        /// </summary>
        private bool CanCreateKitTable(object p)
        {
            if (string.IsNullOrEmpty(NameOfTable))
            {
                return false;
            }

            return true;
        }
        private void CreateKitTableExecute(object p)
        {
            CreateKitTable(NameOfTable);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Registers the commands; both mode constructors chain to it through this().
        /// </summary>
        public VMExImOracle()
        {
            RegistryCommnads();
        }
        /// <summary>
        /// Set by the import constructor; decides whether ImportFromOracleExecute asks before
        /// replacing the current template.
        /// </summary>
        bool IsWeHaveAnotherETemplate = false;
        string title;
        public string Title
        {
            get { return title; }
            set
            {
                Set(ref title, value);
            }
        }

        /// <summary>
        /// Export mode; eTemplate must not be null, because its Name and Description are read
        /// below.
        /// </summary>
        public VMExImOracle(ObservableCollection<VMWorkerWithOracle> vmWorkersWithOracle, ETemplate eTemplate) : this()
        {
            IsExport = true;
            Title = "Экспорт в Oracle";
            VisabilityExport = Visibility.Visible;

            WorkersWithOracle = vmWorkersWithOracle;
            ETemplate = eTemplate;

            // Prefers a connection that is already open, then falls back to the first one; with an
            // empty list both calls return null and the commands stay disabled.
            SelectedWorkerWithOracle = vmWorkersWithOracle.FirstOrDefault(w => w.IsConnected);
            if (SelectedWorkerWithOracle == null)
            {
                SelectedWorkerWithOracle = vmWorkersWithOracle.FirstOrDefault();
            }

            // Prefills the form only with non-empty values; assigning DescriptionOfKit writes the
            // same text back into ETemplate.Description.
            if (!String.IsNullOrEmpty(ETemplate.Name))
            {
                NameOfKit = ETemplate.Name;
            }

            if (!String.IsNullOrEmpty(ETemplate.Description))
            {
                DescriptionOfKit = ETemplate.Description;
            }

        }
        public VMExImOracle(ObservableCollection<VMWorkerWithOracle> vmWorkersWithOracle, bool isWeHaveAnotherETemplate) : this()
        {
            IsExport = false;
            Title = "Импорт из Oracle";
            VisabilityImport = Visibility.Visible;

            WorkersWithOracle = vmWorkersWithOracle;
            // A fresh template gives the DescriptionOfKit setter and the ETemplate.Name comparison
            // in FindTemplates an object to work with before any import.
            ETemplate = new ETemplate();

            IsWeHaveAnotherETemplate = isWeHaveAnotherETemplate;

            SelectedWorkerWithOracle = vmWorkersWithOracle.FirstOrDefault(w => w.IsConnected);
            if (SelectedWorkerWithOracle == null)
            {
                SelectedWorkerWithOracle = vmWorkersWithOracle.FirstOrDefault();
            }

        }
        /// <summary>
        /// Регистрация команд
        /// </summary>
        private void RegistryCommnads()
        {
            // Each LambdaCommand pairs an execute method with its can-execute check.
            ConnetctToOracle_Execute = new LambdaCommand(ConnetctToOracleExecute, CanConnetctToOracle);
            FindTemplates_Execute = new LambdaCommand(FindTemplatesExecute, CanFindTemplates);
            ExportToOracle_Execute = new LambdaCommand(ExportToOracleExecute, CanExportToOracle);
            ImportFromOracle_Execute = new LambdaCommand(ImportFromOracleExecute, CanImportFromOracle);
            CreateKitTable_Execute = new LambdaCommand(CreateKitTableExecute, CanCreateKitTable);
        }

        private void CreateKitTable(string tableName)
        {
            // Creates the kit table with the columns that SendTemplateToOracle writes and
            // LoadFromKitDataTable reads. No column is NOT NULL, so rows with only kit data, or
            // with kit and canvas data only, fit. An error is shown and nothing else happens.
            var oracleResponse = SelectedWorkerWithOracle.WorkerWithOracle.Request(
                "CREATE TABLE " + tableName +
                @"
(
  KIT_NAME         VARCHAR2(50 CHAR),
  KIT_DESCRIPTION  VARCHAR2(150 CHAR),
  NAME             VARCHAR2(100 CHAR),
  DESCRIPTION      VARCHAR2(150 CHAR),
  WIDTH            NUMBER(5,2),
  HEIGHT           NUMBER(5,2),
  TEXT             VARCHAR2(500 CHAR),
  WIDTHTB          NUMBER(5,2),
  HEIGHTTB         NUMBER(5,2),
  ANGLE            NUMBER(5),
  ISWRAPING        VARCHAR2(4 CHAR),
  FONTSIZE         NUMBER(2),
  FONTNAME         VARCHAR2(15 CHAR),
  TOP              NUMBER(5,2),
  LEFT             NUMBER(5,2),  
  DATE_SAVE        DATE
)");
            if (!string.IsNullOrEmpty(oracleResponse.Error))
            {
                MessageBox.Show(oracleResponse.Error);
                return;
            }
        }

        /// <summary>
        /// Поиск Шаблонов
        /// </summary>
        private void FindTemplates()
        {
            // A new collection on each search, so names from a previous table or connection do not
            // pile up.
            NameOfKits = new ObservableCollection<string>();

            // GROUP BY KIT_NAME returns one row per distinct kit, because each kit is spread over
            // many rows.
            var response = SelectedWorkerWithOracle.WorkerWithOracle.RequestForSelect("select KIT_NAME from " + NameOfTable + " group by KIT_NAME");
            if (!string.IsNullOrEmpty(response.Error))
            {
                MessageBox.Show(response.Error);
                return;
            }
            // Holds the kit name list only until a name is selected below, because that setter
            // replaces it with the selected kit's rows.
            DataTableForTemplates = response.DataTable;
            foreach (DataRow dr in response.DataTable.Rows)
            {
                NameOfKits.Add(dr["KIT_NAME"].ToString());
            }

            if(NameOfKits.Count > 0)
            {
                // Prefers the kit named like the current template, else the first. For example,
                // with names [A, B] and ETemplate.Name "B", B is selected; with "C", A is. Each
                // assignment triggers LoadKit.
                SelectedNameOfKit = NameOfKits.FirstOrDefault(n => n == ETemplate.Name);
                if(SelectedNameOfKit == null)
                {
                    SelectedNameOfKit = NameOfKits[0];
                }
            }
        }
        /// <summary>
        /// Экспотр в Oracle
        /// </summary>
        private void ExportToOracle()
        {
            string kitName = "";
            if (IsNewKit)
            {
                kitName = NameOfKit;
            }
            else
            {
                kitName = SelectedNameOfKit;
            }

            // Checks the name before writing: a unique name inserts directly, an existing name
            // asks to overwrite, and a failed check aborts.
            var resultCheck = CheckUniqKitName(kitName);
            if (resultCheck.kitNameIsCorrect)
            {
                if (!resultCheck.isUnique)
                {
                    // Answering No returns before any delete or insert.
                    if (MessageBox.Show(String.Format(Message_TextOfQuetionOverWriteKit, kitName),
                        Message_TitleOfQuetionReOverWriteKit, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // Удаление старого набора и запись нового идут в одной транзакции,
                        // чтобы при ошибке записи старый набор остался в базе
                        SelectedWorkerWithOracle.WorkerWithOracle.BeginTransaction();
                        // If the delete fails, the transaction is ended with false and nothing is
                        // inserted.
                        if (DeleteKit(kitName) == false)
                        {
                            SelectedWorkerWithOracle.WorkerWithOracle.EndTransaction(false);
                            MessageBox.Show(Message_TextOfErrorAtTryToDeleteKit);
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                MessageBox.Show(Message_TextOfErrorCheckingUniqNameOfKit);
                return;
            }

            // The insert outcome is passed to EndTransaction, so the transaction opened for an
            // overwrite ends according to whether the new rows were written.
            var eTemplateConvertResult = SendTemplateToOracle(NameOfTable, kitName, ETemplate.ConvertToTemplateObject());
            SelectedWorkerWithOracle.WorkerWithOracle.EndTransaction(eTemplateConvertResult.result);
            if (eTemplateConvertResult.result)
            {
                // On success the template takes the stored kit name and the preview table is
                // reloaded from the database.
                ETemplate.Name = kitName;
                DataTableForTemplates = LoadKit(NameOfTable, kitName).dataTable;
            }
            else
            {
                MessageBox.Show(String.Format(Message_TextOfErrorCreateKIT, 
                    Environment.NewLine, eTemplateConvertResult.error));
            }


        }
        /// <summary>
        /// Экранирует одинарные кавычки для вставки строки в текст запроса Oracle
        /// </summary>
        /// <param name="value">Исходная строка</param>
        /// <returns>Строка с удвоенными кавычками</returns>
        private static string EscapeSqlText(string value)
        {
            // Doubles single quotes so the value stays inside a '...' literal; for example, it's
            // becomes it''s. Null returns null, which string concatenation turns into an empty
            // literal ''.
            return value?.Replace("'", "''");
        }
        /// <summary>
        /// Переводит число, записанное в текущей культуре, в текст запроса Oracle
        /// </summary>
        /// <param name="value">Число в текущей культуре</param>
        /// <returns>Число с точкой или NULL - если строка пустая или не число</returns>
        private static string ToSqlNumber(string value)
        {
            // Parses with the current culture and prints with the invariant one, so under a
            // comma-decimal culture "12,5" becomes 12.5. An empty or non-numeric string becomes
            // NULL, and the column is stored as NULL.
            return double.TryParse(value, out double number) ? number.ToString(CultureInfo.InvariantCulture) : "NULL";
        }
        /// <summary>
        /// Отправляет запрос на вставку набора в базу Oracle
        /// </summary>
        /// <param name="tableName">Имя Таблицы</param>
        /// <param name="kitName">Имя добавляемого набора</param>
        /// <param name="templateObject">Объект содержащий информацию о добавляемом наборе</param>
        private (bool result, string error) SendTemplateToOracle(string tableName, string kitName, TemplateObject templateObject)
        {
            // Shared start of every INTO clause: kit name, kit description and the server time
            // from sysdate.
            string requestStart = "INTO " + tableName + "(KIT_NAME, KIT_DESCRIPTION, DATE_SAVE";
            string valueStart = "VALUES ('" + EscapeSqlText(kitName) + "', '" + EscapeSqlText(templateObject.Description) + "', sysdate";
            ObservableCollection<string> requests = new ObservableCollection<string>();

            // A template with no canvases still gets one row holding only the kit columns, so the
            // kit exists and shows up in the kit list.
            if (templateObject.CanvasObjects.Count == 0)
            {
                requestStart += ")";
                valueStart += ")";
                requests.Add(requestStart + " " + Environment.NewLine + valueStart);
            }
            else
            {
                foreach (CanvasObject item in templateObject.CanvasObjects)
                {
                    // Each canvas extends its own copy of the kit prefix, so columns added for one
                    // canvas never leak into the next.
                    string request = string.Copy(requestStart);
                    string valueReq = string.Copy(valueStart);
                    request += "\n, NAME, DESCRIPTION, WIDTH, HEIGHT";
                    // Canvas width and height are printed with the invariant culture, so the
                    // decimal separator is always a point.
                    valueReq += "\n, '" + EscapeSqlText(item.Name) + "', '" + EscapeSqlText(item.Description) + "', "
                            + item.Width.ToString(CultureInfo.InvariantCulture) + ", " + item.Height.ToString(CultureInfo.InvariantCulture);

                    // A canvas without text objects becomes one row whose text columns stay NULL.
                    if (item.TextObjects.Count == 0)
                    {
                        request += ")";
                        valueReq += ")";
                        requests.Add(request + " " + Environment.NewLine + valueReq);
                        continue;
                    }

                    // One row per text object, each repeating the kit and canvas columns. For
                    // example, two canvases, one with three text objects and one with none, give
                    // four INTO clauses.
                    foreach (TextObject textObject in item.TextObjects)
                    {
                        string req = string.Copy(request);
                        string valueR = string.Copy(valueReq);
                        req += "\n, TEXT, WIDTHTB, HEIGHTTB, ANGLE, ISWRAPING, " +
                            "\nFONTSIZE, FONTNAME, TOP, LEFT)";
                        valueR += ", '" + EscapeSqlText(textObject.Text) + "', "
                                + ToSqlNumber(textObject.Width) + ", "
                                + ToSqlNumber(textObject.Height) + ", "
                                + ToSqlNumber(textObject.Angle) + ", "
                                + "'" + EscapeSqlText(textObject.IsWraping) + "', "
                                + ToSqlNumber(textObject.FontSize) + ", "
                                + "'" + EscapeSqlText(textObject.FontName) + "', "
                                + ToSqlNumber(textObject.Top) + ", "
                                + ToSqlNumber(textObject.Left) + ")";
                        requests.Add(req + " " + Environment.NewLine + valueR);
                    }

                }
            }

            // Oracle's INSERT ALL needs a trailing subquery; SELECT 1 FROM DUAL yields one row, so
            // each INTO clause inserts once and all rows go in a single statement.
            string reqForServerInsert = "INSERT ALL" + Environment.NewLine
                + string.Join("\n", requests) + Environment.NewLine + "SELECT 1 FROM DUAL";

            var resultInserting = SelectedWorkerWithOracle.WorkerWithOracle.RequestForInsert(reqForServerInsert);

            if (string.IsNullOrEmpty(resultInserting.Error))
            {
                return (true, "");
            }
            else
            {
                return (false, resultInserting.Error);
            }


        }

        /// <summary>
        /// Загружает набор этикеток в DataTable
        /// </summary>
        /// <param name="nameOfTable">Имя таблицы из которой загружается  набор</param>
        /// <param name="nameOfKit">Имя загружаемого набора</param>
        /// <returns></returns>
        private (string message, DataTable dataTable) LoadKit(string nameOfTable, string nameOfKit)
        {
            // Reads every row of the kit. A query error returns the message with a null table, and
            // success returns an empty message.
            var response = SelectedWorkerWithOracle.WorkerWithOracle.RequestForSelect("select * from " + NameOfTable + " where KIT_NAME = '" + EscapeSqlText(nameOfKit) + @"'");
            if (!string.IsNullOrEmpty(response.Error))
            {
                return (response.Error, null);
            }

            return ("", response.DataTable);
        }
        /// <summary>
        /// Удаляет набор из выбранной таблицы
        /// </summary>
        /// <param name="kitName">Имя набора подлежащего удалению</param>
        /// <returns>true - если удаление прошло успешно, false - если случилась ошибка при удалении</returns>
        private bool DeleteKit(string kitName)
        {
            // Removes every row of the kit, because a kit is spread over many rows.
            var response = SelectedWorkerWithOracle.WorkerWithOracle.RequestForDelete("delete from " + NameOfTable + " where KIT_NAME = '" + EscapeSqlText(kitName) + @"'");
            if (string.IsNullOrEmpty(response.Error))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Проверяет, существует ли набор с таким же именем в выбранной таблице
        /// </summary>
        /// <param name="kitName">Имя набора для проверки</param>
        /// <returns>unqiue = true - если набор уникален, unqiue = false - если набор уже существует 
        /// и kitNameIsCorrect = false - если произошла ошибкак проверки уникальности.
        /// </returns>
        private (bool isUnique, bool kitNameIsCorrect) CheckUniqKitName(string kitName)
        {
            // GROUP BY gives at most one row, so zero rows means the name is free; a query error
            // yields (false, false).
            var response = SelectedWorkerWithOracle.WorkerWithOracle.RequestForSelect("select KIT_NAME from " + NameOfTable + " where KIT_NAME = '" + EscapeSqlText(kitName) + "' group by KIT_NAME");
            if (string.IsNullOrEmpty(response.Error))
            {
                if (response.DataTable.Rows.Count == 0)
                {
                    return (true, true);
                }
                return (false, true);
            }
            return (false, false);          
        }

        /// <summary>
        /// Загружает набор в ETemplate и отправляет на событийщину наружу.
        /// </summary>
        private void ImportFromOracle()
        {

            // A load error shows a message and returns, so ETemplate stays unchanged and the event
            // is not raised.
            var resultLoading = LoadKit(NameOfTable, SelectedNameOfKit);

            if (!string.IsNullOrEmpty(resultLoading.message))
            {
                MessageBox.Show(String.Format(Message_TextOfErrorLoadingKit, Environment.NewLine, resultLoading.message));
                return;
            }

            TemplateObject templateObject = LoadFromKitDataTable(resultLoading.dataTable);

            // Replaces the dialog's template with a new one built from the loaded rows before
            // handing it out through OnETemplateImported.
            ETemplate = new ETemplate();
            ETemplate.LoadFromTemplateObject(templateObject);
            OnETemplateImported?.Invoke(ETemplate);
        }
        /// <summary>
        /// Создает объект TemplateObject из DataTable с набором этикеток
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns>Созданный объект</returns>
        private TemplateObject LoadFromKitDataTable(DataTable dataTable)
        {
            TemplateObject templateObject = new TemplateObject();

            // A null or empty table returns null instead of an empty template.
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return null;
            }
           
            
            // Kit name and description come from the first row, because every row repeats them.
            templateObject.Name = dataTable.Rows[0]["KIT_NAME"].ToString();
            templateObject.Description = dataTable.Rows[0]["KIT_DESCRIPTION"].ToString();

            // Copies the rows into a typed collection so the LINQ grouping below can query them.
            ObservableCollection<DataRow> allDataRows = new ObservableCollection<DataRow>();
            foreach (DataRow dr in dataTable.Rows)
            {
                allDataRows.Add(dr);
            }
            // One representative row per distinct NAME, in order of first appearance; that first
            // row supplies the canvas description and size.
            ObservableCollection<DataRow> sheets = new ObservableCollection<DataRow>(
                from c in allDataRows
                group c by c["NAME"] into g
                select g.First());
            if (sheets.Count == 0)
            {
                return templateObject;
            }
            
            templateObject.CanvasObjects = new ObservableCollection<CanvasObject>();
            foreach (DataRow dr in sheets)
            {
                ECanvas eCanvas = new ECanvas();
                // TryParse sets its out value to 0 on failure, so the fallback lines put back the
                // ECanvas defaults; for example, a NULL HEIGHT reads as "" and the canvas keeps
                // the default height.
                double w = eCanvas.Width;
                double h = eCanvas.Height;
                
                if (!double.TryParse(dr["Height"].ToString(), out h)) h = eCanvas.Height;
                if (!double.TryParse(dr["Width"].ToString(), out w)) w = eCanvas.Width;
                
                templateObject.CanvasObjects.Add(new CanvasObject()
                {
                    Name = dr["NAME"].ToString(),
                    Description = dr["DESCRIPTION"].ToString(),
                    Height = h,
                    Width = w,
                });
            }
            
            // Second pass: each row's text data is attached to the canvas with the same NAME.
            foreach (DataRow row in allDataRows)
            {
                CanvasObject canvasObject = templateObject.CanvasObjects
                    .FirstOrDefault(c => c.Name == row["NAME"].ToString());
                if (canvasObject != null)
                {
                    if (canvasObject.TextObjects == null)
                    {
                        canvasObject.TextObjects = new ObservableCollection<TextObject>();
                    }
                    TextObject textObject = new TextObject()
                    {
                        Text = row["TEXT"].ToString(),
                        Top = row["TOP"].ToString(),
                        Left = row["LEFT"].ToString(),
                        Width = row["WIDTHTB"].ToString(),
                        Height = row["HEIGHTTB"].ToString(),
                        Angle = row["ANGLE"].ToString(),
                        FontName = row["FONTNAME"].ToString(),
                        FontSize = row["FONTSIZE"].ToString(),
                        IsWraping = row["ISWRAPING"].ToString(),
                    };
                    // Rows missing position or size are skipped. Canvas-only rows have NULL text
                    // columns, which read as "", so they do not become empty text boxes.
                    if (!string.IsNullOrEmpty(textObject.Top) &&
                        !string.IsNullOrEmpty(textObject.Left) &&
                        !string.IsNullOrEmpty(textObject.Width) &&
                        !string.IsNullOrEmpty(textObject.Height))
                    {
                        canvasObject.TextObjects.Add(textObject);
                    }
            }
            }
            return templateObject;
        }
        #endregion
    }
}
