/*
 * Keeps the list of Oracle connections offered to the user, each a VMWorkerWithOracle backed by an
 * XML file in an OracleConnections folder beside the entry assembly. The constructor registers the
 * commands, creates the list and fills it from that folder. The commands then add a new entry by
 * name, delete the selected entry's file and drop it from the list, or connect every entry.
 */
using LabelsMaker.Commands;
using LabelsMaker.Models.Base;
using LabelsMaker.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace LabelsMaker.ViewModels
{
    internal class VMOracleConnections:PropertyChangeNotifier
    {
        ObservableCollection<VMWorkerWithOracle> vmWorkerWithOracles;

        /// <summary>
        /// Подключения к Oracle
        /// </summary>
        public ObservableCollection<VMWorkerWithOracle> VmWorkerWithOracles
        {
            get { return vmWorkerWithOracles; }
            set { Set(ref vmWorkerWithOracles, value); }
        }

        string directoryWithConnectParam;

        /// <summary>
        /// Директория, где храняться настройки подключений к Oracle
        /// </summary>
        public string DirectoryWithConnectParam
        {
            get { return directoryWithConnectParam; }
            set 
            { 
                Set(ref directoryWithConnectParam, value);
            }
        }

        VMWorkerWithOracle selectedVmWorkerWithOracle;

        /// <summary>
        /// Выбор подключения к Oracle
        /// </summary>
        public VMWorkerWithOracle SelectedVmWorkerWithOracle
        {
            get { return selectedVmWorkerWithOracle; }
            set
            {
                Set(ref selectedVmWorkerWithOracle, value);
            }
        }

        string nameOfNewOracleConnection;
        /// <summary>
        /// Имя нового подключения к Oracle
        /// </summary>
        public string NameOfNewOracleConnection
        {
            get { return nameOfNewOracleConnection; }
            set { Set(ref nameOfNewOracleConnection, value); }
        }
        /// <summary>
        /// Команда - Добавить новое подключение к Oracle
        /// </summary>
        public ICommand AddNewOracleConnection_Command { get; private set; }
        private bool CanAddNewOracleConnection(object p)
        {
            // Blocks empty names and names whose file is already listed; for example, "Main" is
            // refused when an entry with FileName "Main.xml" exists. The comparison is
            // case-sensitive.
            if (VmWorkerWithOracles == null || string.IsNullOrEmpty(NameOfNewOracleConnection))
            {
                return false;
            }
            if(VmWorkerWithOracles.FirstOrDefault(oc => oc.FileName == (NameOfNewOracleConnection + ".xml")) != null)
            {
                return false;
            }
            return true;
        }
        private void AddNewOracleConnectionExecute(object p)
        {
            AddNewOracleConnection();
        }

        /// <summary>
        /// Команда - Удалить подключение Oracle
        /// </summary>
        public ICommand RemoveOracleConnection_Command { get; private set; }
        private bool CanRemoveOracleConnection(object p)
        {
            if (SelectedVmWorkerWithOracle == null)
            {
                return false;
            }
            return true;
        }
        private void RemoveOracleConnectionExecute(object p)
        {
            RemoveOracleConnection();
        }


        /// <summary>
        /// Команда - Подключить все Oracle подключения
        /// </summary>
        public ICommand ConnectAllWorkerWithOacle_Command { get; private set; }
        private bool CanConnectAllWorkerWithOacle(object p)
        {
            if (VmWorkerWithOracles == null || VmWorkerWithOracles.Count == 0)
            {
                return false;
            }
            return true;
        }
        private void ConnectAllWorkerWithOacleExecute(object p)
        {
            ConnectAllWorkerWithOacle();
        }

        /// <summary>
        /// Пытается подключиться ко всем подключениям
        /// </summary>
        private void ConnectAllWorkerWithOacle()
        {
            // Connects each entry in list order; this method does not catch errors.
            foreach(var w in VmWorkerWithOracles)
            {
                w.ConnectToOracle();
            }
        }

        public VMOracleConnections()
        {
            RegistryCommnads();

            // The list must exist before loading, because LoadConnectionParammetrsFromDirectory
            // adds into it.
            VmWorkerWithOracles = new ObservableCollection<VMWorkerWithOracle>();
            // The folder is resolved from the entry assembly's location, not from the working
            // directory.
            DirectoryWithConnectParam = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                "OracleConnections");
            LoadConnectionParammetrsFromDirectory();
        }
        /// <summary>
        /// Регистрация команд
        /// </summary>
        private void RegistryCommnads()
        {
            AddNewOracleConnection_Command = new LambdaCommand(AddNewOracleConnectionExecute, CanAddNewOracleConnection);
            RemoveOracleConnection_Command = new LambdaCommand(RemoveOracleConnectionExecute, CanRemoveOracleConnection);
            ConnectAllWorkerWithOacle_Command = new LambdaCommand(ConnectAllWorkerWithOacleExecute, CanConnectAllWorkerWithOacle);
        }

        /// <summary>
        /// Загружает параметры подеключения к Oracle из указанной папки 
        /// </summary>
        /// <param name="path"></param>
        public void LoadConnectionParammetrsFromDirectory(string path = "")
        {
            // An empty path falls back to the default folder, and a missing folder leaves the list
            // as it is. Entries are appended, so a second call adds them again.
            if (string.IsNullOrEmpty(path))
                path = DirectoryWithConnectParam;
            
            if (!Directory.Exists(path))
                return;

            var files = Directory.GetFiles(path, "*.xml");
            foreach (var file in files)
            {
                VMWorkerWithOracle vmWorkerWithOracle = new VMWorkerWithOracle();
                // Only files that VMWorkerWithOracle reports as loaded make it into the list.
                if (vmWorkerWithOracle.LoadConnectionParameters(file))
                    VmWorkerWithOracles.Add(vmWorkerWithOracle);
            }
        }
        /// <summary>
        /// Добавление в список подключения к Oracle нового подключения с введеным именем
        /// </summary>
        private void AddNewOracleConnection()
        {
            // The entry exists only in memory here; it is given its file name and folder, but
            // nothing is written to disk.
            VMWorkerWithOracle worker = new VMWorkerWithOracle();
            worker.UseDefaultFileName = false;
            worker.FileName = NameOfNewOracleConnection + ".xml";
            worker.PathToOracleConnectionParameters = DirectoryWithConnectParam;
            VmWorkerWithOracles.Add(worker);
        }

        /// <summary>
        /// Удаление выбранного подключения к Oracle из списка
        /// </summary>
        private void RemoveOracleConnection()
        {
            // If the file does not exist, the entry is removed from the list without touching the
            // disk.
            if (File.Exists(SelectedVmWorkerWithOracle.GetCurrentFullPath()))
            {
                try
                {
                    File.Delete(SelectedVmWorkerWithOracle.GetCurrentFullPath());
                }
                catch (Exception)
                {
                    // Файл не удален - подключение остается в списке, как и на диске
                    return;
                }

            }
            VmWorkerWithOracles.Remove(SelectedVmWorkerWithOracle);
        }

    }
}
