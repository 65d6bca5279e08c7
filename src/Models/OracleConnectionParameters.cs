/*
 * Holds the settings for an Oracle database connection as notifying properties. They cover host,
 * port and service name, user and password, a flag with a whole connection string and a default
 * one, two table names, and a wallet flag with a wallet path. Each setter only stores its value
 * through the base class's Set. Nothing is checked or derived, and no property depends on another.
 */
using System;
using LabelsMaker.Models.Base;
using Oracle.ManagedDataAccess.Client;

namespace LabelsMaker.Models
{
    /// <summary>
    /// Marks the type for runtime serializers that honour this attribute; those serializers work on
    /// the private backing fields.
    /// </summary>
    [Serializable]
    public class OracleConnectionParameters : PropertyChangeNotifier
    {
        string host;
        public string Host
        {
            get { return this.host; }
            set { this.Set(ref host, value); }
        }
        /// <summary>
        /// Zero until assigned.
        /// </summary>
        int port;
        public int Port
        {
            get { return this.port; }
            set { this.Set(ref port, value); }
        }
        string serviceName;
        public string ServiceName
        {
            get { return this.serviceName; }
            set { this.Set(ref serviceName, value); }
        }
        string user;
        public string User
        {
            get { return this.user; }
            set { this.Set(ref user, value); }
        }
        string password;
        public string Password
        {
            get { return this.password; }
            set { this.Set(ref password, value); }
        }
        /// <summary>
        /// A plain stored flag; this class does not switch between the separate fields and
        /// ConnectionString on its value.
        /// </summary>
        bool isConnectWithConString;
        public bool IsConnectWithConString
        {
            get { return this.isConnectWithConString; }
            set { this.Set(ref isConnectWithConString, value); }
        }
        string connectionString;
        public string ConnectionString
        {
            get { return this.connectionString; }
            set { this.Set(ref connectionString, value); }
        }
        string connectionStringDefault;
        public string ConnectionStringDefault
        {
            get { return this.connectionStringDefault; }
            set { this.Set(ref connectionStringDefault, value); }
        }
        string nameOfTableWithProductsExp;
        public string NameOfTableWithProductsExp
        {
            get { return this.nameOfTableWithProductsExp; }
            set { this.Set(ref nameOfTableWithProductsExp, value); }
        }
        string nameOfTableWithProductsEtalon;
        public string NameOfTableWithProductsEtalon
        {
            get { return this.nameOfTableWithProductsEtalon; }
            set { this.Set(ref nameOfTableWithProductsEtalon, value); }
        }
        bool isNeedWallet;
        public bool IsNeedWallet
        {
            get { return this.isNeedWallet; }
            set { this.Set(ref isNeedWallet, value);  }
        }
        string pathToWallet;
        public string PathToWallet
        {
            get { return this.pathToWallet; }
            set { this.Set(ref pathToWallet, value); }
        }
    }
}
