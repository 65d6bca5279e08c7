/*
 * Opens one Oracle connection in one of three ways, then runs SQL text over it and reports
 * outcomes as result objects rather than exceptions. ConnectToWallet uses a fixed TCPS descriptor
 * with a wallet folder beside the assembly, the parameterless ConnectToOracle builds a TCP
 * descriptor from the constructor values, and the overload takes an OracleConnectionParameters
 * object and returns a numeric code. A connect call disposes the previous connection and replaces
 * the shared connectOracle field; the overload does this only after its parameter checks. All
 * request methods, BeginTransaction and Dispose use that field, so a connect call has to run
 * first.
 */
using System;
using System.Reflection;

namespace LabelsMaker.Models
{
    public class WorkerWithOracle : IDisposable
    {
        /// <summary>
        /// Host, User and Password default to null, and the parameterless constructor keeps them
        /// that way, leaving Port at 0 and ServiceName null.
        /// </summary>
        public string Host { get; } = null;
        public int Port { get; }
        public string ServiceName { get; }
        public string User { get; } = null;
        public string Password { get; } = null;
        /// <summary>
        /// Set true only after Open succeeds; each connect path sets it false when Open raises an
        /// OracleException.
        /// </summary>
        public bool Connected { get; private set; } = false;

        /// <summary>
        /// Directory of the executing assembly, which is the base for the wallet folder used by
        /// ConnectToWallet.
        /// </summary>
        private string appFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Shared by all request and transaction methods; stays null until a connect method creates
        /// it.
        /// </summary>
        Oracle.ManagedDataAccess.Client.OracleConnection connectOracle;
        /// <summary>
        /// Set by BeginTransaction and cleared by EndTransaction, so null means no transaction is
        /// open.
        /// </summary>
        Oracle.ManagedDataAccess.Client.OracleTransaction transaction;

        /// <summary>
        /// ConnectToWallet and the parameter-object overload do not read the constructor values, so
        /// they work after this constructor.
        /// </summary>
        public WorkerWithOracle() {}

        public WorkerWithOracle(string host, int port, string serviceName, string user, string password)
        {
            this.Host = host;
            this.Port = port;
            this.ServiceName = serviceName;
            this.User = user;
            this.Password = password;
        }

        /// <summary>
        /// Returns an empty string on success, a wrong-login message for Oracle error 1017 (invalid
        /// username or password), or the full exception text for other Oracle errors; non-Oracle
        /// exceptions, such as IO failures while preparing the wallet folder, reach the caller.
        /// </summary>
        public string ConnectToWallet()
        {
            // The old connection is released before the field is replaced, so this object holds at
            // most one connection.
            connectOracle?.Dispose();
            connectOracle = new Oracle.ManagedDataAccess.Client.OracleConnection();
            try
            {
                string user = "<DB_USER>";
                string password = "<DB_PASSWORD>";


                // The descriptor uses the TCPS protocol with retry settings and a server
                // certificate distinguished-name check, and the credentials are concatenated
                // straight into the string.
                string connectionString = "User Id=" + user + ";Password=" + password + ";Data Source=" +
                    "(description=(retry_count=20)" +
                    "(retry_delay=3)" +
                    "(address=" +
                    "(protocol=tcps)" +
                    "(port=1522)" +
                    "(host=adb.eu-frankfurt-1.oraclecloud.com))" +
                    "(connect_data=" +
                    "(service_name=<SERVICE_NAME>))" +
                    "(security=" +
                    "(ssl_server_cert_dn=\"CN=adwc.eucom-central-1.oraclecloud.com, OU=Oracle BMCS FRANKFURT, O=Oracle Corporation, L=Redwood City, ST=California, C=US\")))";
                connectOracle.ConnectionString = connectionString;
                // Resolved against appFolder, so the wallet is looked up next to the assembly.
                string pathToWallet = appFolder + "\\wallet";

                // Makes sure the folder that should contain cwallet.sso exists before the driver
                // is pointed at it.
                CreateWalletLocation(pathToWallet + "\\cwallet.sso");

                connectOracle.WalletLocation = pathToWallet;
                connectOracle.Open();
                Connected = true;
                return "";
            }
            catch (Oracle.ManagedDataAccess.Client.OracleException er)
            {
                Connected = false;
                if (er.Number == 1017) return "Неверный логин или пароль!";
                else return Convert.ToString(er);
            }
        }

        /// <summary>
        /// Returns at once when the file exists; otherwise it creates the file's parent directory
        /// if that is missing. The file itself is never created here.
        /// </summary>
        private void CreateWalletLocation(string pathToWallet)
        {
            if (System.IO.File.Exists(pathToWallet)) { return; }

            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(pathToWallet)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(pathToWallet));
            }
        }

        /// <summary>
        /// Uses the values from the five-argument constructor; concatenation turns null values into
        /// empty text, so after the parameterless constructor the descriptor has an empty host and
        /// service name and port 0. Returns the same kinds of strings as ConnectToWallet.
        /// </summary>
        public string ConnectToOracle()
        {
            connectOracle?.Dispose();
            connectOracle = new Oracle.ManagedDataAccess.Client.OracleConnection();
            try
            {
                connectOracle.ConnectionString = "Data Source=" +
                                                "(DESCRIPTION =" +
                                                "(ADDRESS = (PROTOCOL = TCP)(HOST = " + Host + ")(PORT = " + Port + "))" +
                                                "(CONNECT_DATA = (SERVICE_NAME = " + ServiceName + ")));" +
                                                "Password=" + Password + ";User ID=" + User;
                connectOracle.Open();
                Connected = true;
                return "";
            }
            catch (Oracle.ManagedDataAccess.Client.OracleException er)
            {
                Connected = false;
                if (er.Number == 1017) return "Неверный логин или пароль!";
                else return Convert.ToString(er);
            }
        }

        /// <summary>
        /// Return codes: -1 means no parameters, -3 no template, -2 wallet file missing, -4 the
        /// connection string was rejected, 0 success; otherwise the Oracle error number, where 1017
        /// is a wrong login. The -1 and -3 checks come before the old connection is touched, so in
        /// those cases it stays as it was.
        /// </summary>
        public (int Code, string Message) ConnectToOracle(OracleConnectionParameters connectionParameters)
        {
            if (connectionParameters == null) return (-1, "Нет параметров подключения");
            string connectionString;
            // A ready connection string is used as is; otherwise the template's placeholders are
            // filled in.
            if (connectionParameters.IsConnectWithConString)
            {
                connectionString = connectionParameters.ConnectionString;
            }
            else
            {   // сборка строки подключения из шаблона строки подключения и параметров подключения
                if (connectionParameters.ConnectionStringDefault == null) return (-3, "Пустая стандартная строка подключения");
                connectionString = connectionParameters.ConnectionStringDefault;
                // Each Replace swaps a literal token; for example, Port 1521 turns (PORT =
                // {'PORT'}) into (PORT = 1521). Tokens absent from the template are skipped, and a
                // null value removes its token.
                connectionString = connectionString.Replace("{'HOST'}", connectionParameters.Host);
                connectionString = connectionString.Replace("{'PORT'}", connectionParameters.Port.ToString());
                connectionString = connectionString.Replace("{'SERVICE_NAME'}", connectionParameters.ServiceName);
                connectionString = connectionString.Replace("{'USER ID'}", connectionParameters.User);
                connectionString = connectionString.Replace("{'PASSWORD'}", connectionParameters.Password);
            }

            // Прежнее подключение закрывается, пока новое не открыто - подключения нет
            connectOracle?.Dispose();
            // Connected is cleared before the wallet check, so a -2 or -4 result leaves the object
            // disconnected and holding a fresh, unopened connection.
            Connected = false;
            connectOracle = new Oracle.ManagedDataAccess.Client.OracleConnection();

            if (connectionParameters.IsNeedWallet)
            {
                // PathToWallet names the wallet file, and the driver is given the directory that
                // contains it.
                if (!System.IO.File.Exists(connectionParameters.PathToWallet)) return (-2, "Не найден файл Wallet");
                connectOracle.WalletLocation = System.IO.Path.GetDirectoryName(connectionParameters.PathToWallet);
            }

            try
            {
                // Any exception raised while assigning the string is reported as -4 instead of
                // propagating.
                try
                {
                    connectOracle.ConnectionString = connectionString;
                }
                catch { return (-4, "Неверная стандартная строка подключения!"); }
                // Exceptions from Open that are not OracleException reach the caller.
                connectOracle.Open();
                Connected = true;
                return (0, "Success");
            }
            catch (Oracle.ManagedDataAccess.Client.OracleException er)
            {
                Connected = false;
                if (er.Number == 1017) return (1017, "Неверный логин или пароль!");
                else return (er.Number, Convert.ToString(er));
            }
        }

        /// <summary>
        /// Начинает транзакцию: запросы до EndTransaction фиксируются или откатываются вместе
        /// </summary>
        public void BeginTransaction()
        {
            // Needs connectOracle to have been created by a connect method; with a null field the
            // call throws.
            transaction = connectOracle.BeginTransaction();
        }

        /// <summary>
        /// Фиксирует (isCommit = true) или откатывает начатую транзакцию; без транзакции ничего не делает
        /// </summary>
        public void EndTransaction(bool isCommit)
        {
            // Without a started transaction the method returns at once, so a second call does
            // nothing.
            if (transaction == null) return;
            if (isCommit) transaction.Commit();
            else transaction.Rollback();
            transaction.Dispose();
            // Clearing the field lets a later BeginTransaction start fresh.
            transaction = null;
        }

        /// <summary>
        /// On success Message holds the affected row count, e.g. 3 rows gives "Удалено 3 записей"
        /// and Error stays empty. On failure Error holds the prefixed exception message and Message
        /// stays empty. Only the wording is specific to deletes.
        /// </summary>
        public OracleResponseText RequestForDelete(string query)
        {
            OracleResponseText response = new OracleResponseText();
            // The command is created before the try, so calling with no connection throws instead
            // of filling Error; the using disposes the command after either outcome.
            using (var cmd = connectOracle.CreateCommand())
                try
                {
                    cmd.CommandText = query;
                    int result = cmd.ExecuteNonQuery();
                    response.Message = "Удалено " + result.ToString() + " записей";
                }
                catch (Exception ex)
                {
                    response.Error = "Ошибка удаления: " + ex.Message;
                }
            return response;
        }

        /// <summary>
        /// Fills a DataSet through an adapter and returns its first table with an empty Error. On
        /// any exception DataTable is null and Error holds the full exception text, and a query
        /// with no result set also ends there because Tables[0] does not exist.
        /// </summary>
        public OracleResponse RequestForSelect(string query)
        {
            OracleResponse response = new OracleResponse();

            Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand(query, connectOracle);
            Oracle.ManagedDataAccess.Client.OracleDataAdapter oracleDataAdapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(cmd);
            System.Data.DataSet dataSet = new System.Data.DataSet();

            try
            {
                oracleDataAdapter.Fill(dataSet);  // заполняем DataSet результатом  
                response.DataTable = dataSet.Tables[0];    // отображаем данные в таблице  
                response.Error = "";
            }
            catch (Exception ex)
            {
                response.DataTable = null;
                response.Error = Convert.ToString(ex);
            }
            // Disposal runs after both branches because the catch swallows the exception; the
            // response still references the returned table.
            dataSet.Dispose();
            oracleDataAdapter.Dispose();
            cmd.Dispose();

            return response;
        }

        /// <summary>
        /// Same contract as RequestForSelect, but the table comes from a copy of the filled
        /// DataSet, and the nested using blocks dispose the command, adapter and DataSet on every
        /// return path.
        /// </summary>
        public OracleResponse RequestForSelect_old(string query)
        {
            OracleResponse response = new OracleResponse();

            using (Oracle.ManagedDataAccess.Client.OracleCommand cmd = new Oracle.ManagedDataAccess.Client.OracleCommand(query, connectOracle))
            {
                using (Oracle.ManagedDataAccess.Client.OracleDataAdapter oracleDataAdapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter())
                {
                    using (System.Data.DataSet dataSet = new System.Data.DataSet())
                    {
                        try
                        {
                            oracleDataAdapter.SelectCommand = cmd;
                            oracleDataAdapter.Fill(dataSet);  // заполняем DataSet результатом  

                            // Copy duplicates schema and rows, so the returned table belongs to
                            // the copy rather than to the DataSet the adapter filled.
                            System.Data.DataSet ds = dataSet.Copy();
                            dataSet.Dispose();


                            response.DataTable = ds.Tables[0];    // отображаем данные в таблице  
                            response.Error = "";
                            ds.Dispose();
                            return response;
                        }
                        catch (Exception ex)
                        {
                            response.DataTable = null;
                            response.Error = Convert.ToString(ex);
                            return response;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as RequestForDelete with insert wording; e.g. 2 inserted rows gives
        /// "Добавлено 2 записей".
        /// </summary>
        public OracleResponseText RequestForInsert(string query)
        {
            OracleResponseText response = new OracleResponseText();
            using (var cmd = connectOracle.CreateCommand())
                try
                {
                    cmd.CommandText = query;
                    int result = cmd.ExecuteNonQuery();
                    response.Message = "Добавлено " + result.ToString() + " записей";
                }
                catch (Exception ex)
                {
                    response.Error = "Ошибка добавления: " + ex.Message;
                }
            return response;
        }

        /// <summary>
        /// Runs a statement without reporting a row count: success sets Message to "Success",
        /// failure sets Error, and the other field stays empty.
        /// </summary>
        public OracleResponseText Request(string query)
        {
            OracleResponseText response = new OracleResponseText();
            using (var cmd = connectOracle.CreateCommand())
                try
                {
                    cmd.CommandText = query;
                    cmd.ExecuteNonQuery();
                    response.Message = "Success";
                }
                catch (Exception ex)
                {
                    response.Error = "Ошибка: " + ex.Message;
                }
            return response;
        }

        /// <summary>
        /// Same pattern as RequestForDelete; Message reports the affected row count that
        /// ExecuteNonQuery returns.
        /// </summary>
        public OracleResponseText RequestForUpdate(string query)
        {
            OracleResponseText response = new OracleResponseText();
            using (var cmd = connectOracle.CreateCommand())
                try
                {
                    cmd.CommandText = query;
                    int result = cmd.ExecuteNonQuery();
                    response.Message = "Обновленно " + result.ToString() + " записей";
                }
                catch (Exception ex)
                {
                    response.Error = "Ошибка обновления: " + ex.Message;
                }
            return response;
        }

        /// <summary>
        /// Only closes the connection and leaves the transaction field and Connected as they are;
        /// calling it before any connect does nothing.
        /// </summary>
        public void Dispose()
        {
            connectOracle?.Close();
        }
    }

    /// <summary>
    /// Result of a select: DataTable on success, or null with Error text on failure; both select
    /// methods set Error to empty on success.
    /// </summary>
    public class OracleResponse
    {
        public System.Data.DataTable DataTable { get; set; }
        public string Error { get; set; }
        public OracleResponse() { }
    }

    /// <summary>
    /// Result of a non-query request. Both fields start empty, so an empty Error after a request
    /// means the statement ran without an exception.
    /// </summary>
    public class OracleResponseText
    {
        public OracleResponseText()
        {
            Message = "";
            Error = "";
        }
        public string Message { get; set; }
        public string Error { get; set; }
    }
}
