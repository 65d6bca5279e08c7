using LabelsMaker.Commands;
using LabelsMaker.Models;
using LabelsMaker.Models.Base;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;

namespace LabelsMaker.ViewModel
{
    /// <summary>
    /// Сохраненное подключение к Oracle: параметры подключения, файл, в котором они хранятся, и само подключение
    /// </summary>
    internal class VMWorkerWithOracle : PropertyChangeNotifier
    {
        const string DefaultFileName = "OracleConnectionParameters.xml";

        /// <summary>
        /// Шаблон строки подключения, в который подставляются параметры подключения
        /// </summary>
        const string ConnectionStringTemplate = "Data Source=" +
                                                "(DESCRIPTION =" +
                                                "(ADDRESS = (PROTOCOL = TCP)(HOST = {'HOST'})(PORT = {'PORT'}))" +
                                                "(CONNECT_DATA = (SERVICE_NAME = {'SERVICE_NAME'})));" +
                                                "Password={'PASSWORD'};User ID={'USER ID'}";

        #region Properties
        /// <summary>
        /// Подключение к Oracle
        /// </summary>
        public WorkerWithOracle WorkerWithOracle { get; private set; }

        OracleConnectionParameters connectionParameters;
        /// <summary>
        /// Параметры подключения
        /// </summary>
        public OracleConnectionParameters ConnectionParameters
        {
            get { return connectionParameters; }
            set { Set(ref connectionParameters, value); }
        }

        bool isConnected;
        /// <summary>
        /// Подключение установлено
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set { Set(ref isConnected, value); }
        }

        string fileName;
        /// <summary>
        /// Имя файла с параметрами подключения
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { Set(ref fileName, value); }
        }

        bool useDefaultFileName;
        /// <summary>
        /// Использовать имя файла по умолчанию
        /// </summary>
        public bool UseDefaultFileName
        {
            get { return useDefaultFileName; }
            set { Set(ref useDefaultFileName, value); }
        }

        string pathToOracleConnectionParameters;
        /// <summary>
        /// Папка с файлом параметров подключения
        /// </summary>
        public string PathToOracleConnectionParameters
        {
            get { return pathToOracleConnectionParameters; }
            set { Set(ref pathToOracleConnectionParameters, value); }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Команда - Сохранить параметры подключения
        /// </summary>
        public ICommand SaveConnectionParameters_Command { get; private set; }
        private bool CanSaveConnectionParameters(object p)
        {
            return ConnectionParameters != null;
        }
        private void SaveConnectionParametersExecute(object p)
        {
            SaveConnectionParameters();
        }
        #endregion

        public VMWorkerWithOracle()
        {
            RegistryCommnads();

            WorkerWithOracle = new WorkerWithOracle();
            ConnectionParameters = new OracleConnectionParameters() { ConnectionStringDefault = ConnectionStringTemplate };
            UseDefaultFileName = true;
        }

        /// <summary>
        /// Регистрация команд
        /// </summary>
        private void RegistryCommnads()
        {
            SaveConnectionParameters_Command = new LambdaCommand(SaveConnectionParametersExecute, CanSaveConnectionParameters);
        }

        /// <summary>
        /// Подключается к Oracle, ничего не показывая
        /// </summary>
        /// <returns>true и сообщение - если подключение установлено, false и сообщение об ошибке - если нет</returns>
        public (bool, string) TryConnectToOracle()
        {
            var result = WorkerWithOracle.ConnectToOracle(ConnectionParameters);
            IsConnected = result.Code == 0;
            return (IsConnected, result.Message);
        }

        /// <summary>
        /// Подключается к Oracle и показывает сообщение, если подключиться не удалось
        /// </summary>
        public void ConnectToOracle()
        {
            var result = TryConnectToOracle();
            if (!result.Item1)
                MessageBox.Show(result.Item2, "Ошибка подключения к базе Oracle");
        }

        /// <summary>
        /// Полный путь к файлу с параметрами подключения
        /// </summary>
        public string GetCurrentFullPath()
        {
            return Path.Combine(PathToOracleConnectionParameters, UseDefaultFileName ? DefaultFileName : FileName);
        }

        /// <summary>
        /// Загружает параметры подключения из файла
        /// </summary>
        /// <returns>false - если файл не содержит параметров подключения</returns>
        public bool LoadConnectionParameters(string path)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    ConnectionParameters = (OracleConnectionParameters)new XmlSerializer(typeof(OracleConnectionParameters)).Deserialize(stream);
                }
            }
            catch (System.InvalidOperationException)
            {
                return false;
            }
            FileName = Path.GetFileName(path);
            PathToOracleConnectionParameters = Path.GetDirectoryName(path);
            UseDefaultFileName = false;
            return true;
        }

        /// <summary>
        /// Сохраняет параметры подключения в файл
        /// </summary>
        private void SaveConnectionParameters()
        {
            Directory.CreateDirectory(PathToOracleConnectionParameters);
            using (var stream = File.Create(GetCurrentFullPath()))
            {
                new XmlSerializer(typeof(OracleConnectionParameters)).Serialize(stream, ConnectionParameters);
            }
        }
    }
}
