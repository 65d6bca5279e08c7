/*
 * Exercises saved Oracle connections end to end. A named connection is added, its parameters are
 * saved to an XML file in a temp directory, the directory is reloaded, and the connection is
 * removed along with its file. A second test covers three ways TryConnectToOracle fails while the
 * worker stays disconnected.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using LabelsMaker.ViewModel;
using LabelsMaker.ViewModels;
using Xunit;

namespace LabelsMaker.Tests
{
    public class OracleConnectionsTests
    {
        [Fact]
        public void ConnectionIsAddedSavedReloadedAndRemoved()
        {
            // Each run gets a fresh temp directory, and the finally block deletes it even when an
            // assertion fails.
            var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                var connections = new VMOracleConnections { DirectoryWithConnectParam = directory };
                // The add command stays disabled while no name is set, and is disabled again right
                // after "main" is added.
                Assert.False(connections.AddNewOracleConnection_Command.CanExecute(null));
                connections.NameOfNewOracleConnection = "main";
                connections.AddNewOracleConnection_Command.Execute(null);
                Assert.False(connections.AddNewOracleConnection_Command.CanExecute(null));

                var worker = Assert.Single(connections.VmWorkerWithOracles);
                worker.ConnectionParameters.Host = "db.example";
                worker.ConnectionParameters.Port = 1521;
                worker.ConnectionParameters.ServiceName = "ORCL";
                worker.ConnectionParameters.IsNeedWallet = true;
                worker.SaveConnectionParameters_Command.Execute(null);
                // The saved file is named after the connection plus .xml inside
                // DirectoryWithConnectParam.
                var file = Path.Combine(directory, "main.xml");
                Assert.True(File.Exists(file));
                // This file does not hold OracleConnectionParameters, so deserializing it throws
                // InvalidOperationException and LoadConnectionParameters returns false.
                // Assert.Single below proves the reload skips it.
                File.WriteAllText(Path.Combine(directory, "notes.xml"), "<Notes/>");

                var reloaded = new VMOracleConnections();
                reloaded.LoadConnectionParammetrsFromDirectory(directory);
                var loaded = Assert.Single(reloaded.VmWorkerWithOracles);
                Assert.Equal("main.xml", loaded.FileName);
                Assert.Equal(("db.example", 1521, "ORCL", true),
                    (loaded.ConnectionParameters.Host, loaded.ConnectionParameters.Port,
                     loaded.ConnectionParameters.ServiceName, loaded.ConnectionParameters.IsNeedWallet));

                reloaded.SelectedVmWorkerWithOracle = loaded;
                reloaded.RemoveOracleConnection_Command.Execute(null);
                Assert.False(File.Exists(file));
                Assert.Empty(reloaded.VmWorkerWithOracles);
            }
            finally
            {
                if (Directory.Exists(directory)) Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void FailedConnectionsLeaveWorkerDisconnected()
        {
            var worker = new VMWorkerWithOracle();
            // A null default connection string must fail before any network attempt, with its own
            // message.
            worker.ConnectionParameters.ConnectionStringDefault = null;
            Assert.Equal((false, "Пустая стандартная строка подключения"), worker.TryConnectToOracle());

            worker = new VMWorkerWithOracle();
            worker.ConnectionParameters.IsNeedWallet = true;
            // The wallet path points into a directory that was never created, so the wallet file
            // cannot exist.
            worker.ConnectionParameters.PathToWallet = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "cwallet.sso");
            Assert.Equal((false, "Не найден файл Wallet"), worker.TryConnectToOracle());

            // Port 0 makes the system pick a free port. Once the listener stops, nothing should be
            // listening there, so the connection attempt fails and the Oracle client reports an
            // ORA- error.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            worker = new VMWorkerWithOracle();
            worker.ConnectionParameters.Host = "127.0.0.1";
            worker.ConnectionParameters.Port = closedPort;
            worker.ConnectionParameters.ServiceName = "ORCL";
            worker.ConnectionParameters.User = "labels";
            worker.ConnectionParameters.Password = "secret";
            var (connected, message) = worker.TryConnectToOracle();
            Assert.False(connected);
            Assert.False(worker.IsConnected);
            Assert.Contains("ORA-", message);
        }
    }
}
