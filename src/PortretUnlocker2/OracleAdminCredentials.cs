namespace PortretUnlocker2 {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using Oracle.ManagedDataAccess.Client;

    /// <summary>
    /// Класс для хранения учетных данных пользователя с привилегии SYSDBA.
    /// </summary>
    internal class OracleAdminCredentials {
        /// <summary>
        /// Connection settings are held as given and read back only through the getters below;
        /// nothing here validates them.
        /// </summary>
        private readonly string dataSource;
        private readonly string adminName;
        private readonly string adminPass;
        private static readonly string INSTANCE_COLUMN = "InstanceName";
        /// <summary>
        /// Data sources are enumerated once per process on first use and then reused, so aliases
        /// added after that first call are not seen until restart.
        /// </summary>
        private static readonly Lazy<DataTable> DATA_SOURCES = new Lazy<DataTable>(() => new OracleDataSourceEnumerator().GetDataSources());

        /// <summary>
        /// Конструктор с учетными данными пользователя с привилегии SYSDBA.
        /// </summary>
        /// <param name="dataSource">Data Source для подключения к Oracle.</param>
        /// <param name="adminName">Имя пользователя.</param>
        /// <param name="adminPass">Пароль пользователя.</param>
        public OracleAdminCredentials(string dataSource, string adminName, string adminPass) {
            this.dataSource = dataSource;
            this.adminName = adminName;
            this.adminPass = adminPass;
        }

        /// <summary>
        /// Получить строку подключения к базе данных Oracle на основе данных пользователя с привилегии SYSDBA.
        /// </summary>
        /// <returns>Строка подключения к базе данных Oracle.</returns>
        public string buildConnStr() {
            // The SYSDBA privilege is always requested, so the account must be able to connect as
            // SYSDBA or Open fails.
            DbConnectionStringBuilder dbConnStrBuilder = new OracleConnectionStringBuilder {
                DataSource = dataSource,
                UserID = adminName,
                Password = adminPass,
                DBAPrivilege = "SYSDBA"
            };

            return dbConnStrBuilder.ConnectionString;
        }

        /// <summary>
        /// Получить псевдонимы экземпляров Oracle на текущей машине.
        /// </summary>
        /// <returns>Псевдонимы экземпляров Oracle на текущей машине.</returns>
        public static List<string> fetchAliases() {
            List<string> aliases = new List<string>();

            DataTable dataSources = DATA_SOURCES.Value;
            // If the enumerator returns no InstanceName column, an empty list is returned rather
            // than an error.
            if (dataSources.Columns.Contains(INSTANCE_COLUMN)) {
                foreach (DataRow row in dataSources.Rows) {
                    // A DBNull value in this column would make the cast throw.
                    string instanceName = (string) row[INSTANCE_COLUMN];
                    // Empty names and the "<data source alias>" placeholder row are skipped.
                    if (instanceName != null && instanceName.Length > 0 && !instanceName.Equals("<data source alias>")) {
                        aliases.Add(instanceName);
                    }
                }
            }

            return aliases;
        }
        
        public string getDataSource() {
            return dataSource;
        }

        public string getAdminName() {
            return adminName;
        }

        public string getAdminPass() {
            return adminPass;
        }
    }
}
