// Stand-in for Oracle's driver (Oracle.ManagedDataAccess) and for the Oracle server behind it,
// which can't be had here: only the members and statements that PortretUnlocker2 uses.
// A database is the file <alias>.xml, a DataSet's XML, in the folder that TNS_ADMIN names, else in
// the running program's folder; each change is written back to it. SYS.USER$ keeps the password
// itself where a server keeps its hash.
namespace Oracle.ManagedDataAccess.Client {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class OracleConnectionStringBuilder : DbConnectionStringBuilder {
        public string DataSource { get { return get("Data Source"); } set { this["Data Source"] = value; } }
        public string UserID { get { return get("User Id"); } set { this["User Id"] = value; } }
        public string Password { get { return get("Password"); } set { this["Password"] = value; } }
        public string DBAPrivilege { get { return get("DBA Privilege"); } set { this["DBA Privilege"] = value; } }

        private string get(string keyword) {
            object value;
            return TryGetValue(keyword, out value) ? (string) value : null;
        }
    }

    public class OracleDataSourceEnumerator {
        /// <summary>
        /// Gives only an InstanceName column, one row per .xml file, in this stub; Oracle's
        /// enumerator also returns server, service, protocol and port columns.
        /// </summary>
        public DataTable GetDataSources() {
            DataTable dataSources = new DataTable();
            dataSources.Columns.Add("InstanceName");
            foreach (string file in Directory.GetFiles(OracleConnection.folder(), "*.xml")) {
                dataSources.Rows.Add(Path.GetFileNameWithoutExtension(file));
            }
            return dataSources;
        }
    }

    public class OracleException : DbException {
        public OracleException(string message) : base(message) {
        }
    }

    public class OracleParameterCollection : Dictionary<string, object> {
    }

    public class OracleConnection : IDisposable {
        private static readonly string[] TABLES = {
            "DBA_USERS USERNAME ACCOUNT_STATUS", "SYS.USER$ NAME PASSWORD", "DBA_DATA_FILES FILE_ID TABLESPACE_NAME FILE_NAME"
        };
        private readonly OracleConnectionStringBuilder settings;
        private string path;
        internal DataSet database;

        public OracleConnection(string connectionString) {
            settings = new OracleConnectionStringBuilder { ConnectionString = connectionString };
        }

        internal static string folder() {
            return Environment.GetEnvironmentVariable("TNS_ADMIN") ?? AppDomain.CurrentDomain.BaseDirectory;
        }

        public void Open() {
            path = Path.Combine(folder(), settings.DataSource + ".xml");
            if (!File.Exists(path)) {
                throw new OracleException("ORA-12154: TNS:could not resolve the connect identifier specified");
            }
            database = new DataSet("DATABASE");
            foreach (string[] names in TABLES.Select(table => table.Split(' '))) {
                DataTable table = database.Tables.Add(names[0]);
                foreach (string column in names.Skip(1)) {
                    table.Columns.Add(column, column == "FILE_ID" ? typeof(int) : typeof(string));
                }
            }
            database.ReadXml(path, XmlReadMode.IgnoreSchema);
            // The DBA Privilege setting is ignored in this stub, while Oracle opens the session AS
            // SYSDBA when it is set.
            DataRow user = find("SYS.USER$", "NAME", settings.UserID.ToUpper());
            if (user == null || !user["PASSWORD"].Equals(settings.Password)) {
                throw new OracleException("ORA-01017: invalid username/password; logon denied");
            }
        }

        internal DataRow find(string table, string column, string value) {
            return database.Tables[table].Rows.Cast<DataRow>().FirstOrDefault(row => row[column].Equals(value));
        }

        internal void save() {
            database.WriteXml(path);
        }

        public OracleCommand CreateCommand() {
            return new OracleCommand(this);
        }

        /// <summary>
        /// Only drops the loaded tables in this stub; Oracle's connection closes its session here.
        /// </summary>
        public void Dispose() {
            database = null;
        }
    }

    public class OracleCommand : IDisposable {
        private const RegexOptions SQL = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Regex SELECT = new Regex(@"^\s*select\s+(?<columns>.+?)\s+from\s+(?<table>\S+)" +
            @"(\s+where\s+(?<column>\w+)\s*=\s*:(?<param>\w+))?(\s+order\s+by\s+(?<order>.+?))?\s*$", SQL);
        private static readonly Regex ALTER_USER = new Regex(@"^\s*alter\s+user\s+""(?<user>[^""]+)""\s+" +
            @"identified\s+by\s+values\s+'(?<hash>([^']|'')*)'\s+account\s+unlock\s*$", SQL);
        private static readonly Regex TABLESPACE = new Regex(@"^\s*(alter\s+tablespace\s+(?<name>[a-z][\w$#]*)\s+add|" +
            @"(?<create>create)\s+tablespace\s+(?<name>[a-z][\w$#]*))\s+datafile\s+'(?<path>([^']|'')*)'\s+size\s.*$", SQL);
        private readonly OracleConnection connection;

        internal OracleCommand(OracleConnection connection) {
            this.connection = connection;
            Parameters = new OracleParameterCollection();
        }

        public string CommandText { get; set; }

        public OracleParameterCollection Parameters { get; private set; }

        public OracleDataReader ExecuteReader() {
            return new OracleDataReader(query());
        }

        public object ExecuteScalar() {
            DataTable rows = query();
            return rows.Rows.Count > 0 ? rows.Rows[0][0] : null;
        }

        private DataTable query() {
            Match select = SELECT.Match(CommandText);
            if (!select.Success) {
                throw new OracleException("ORA-00900: invalid SQL statement");
            }
            DataTable table = connection.database.Tables[select.Groups["table"].Value];
            if (table == null) {
                throw new OracleException("ORA-00942: table or view does not exist");
            }
            string filter = select.Groups["column"].Success
                ? select.Groups["column"].Value + " = '" + Convert.ToString(Parameters[select.Groups["param"].Value]).Replace("'", "''") + "'"
                : "";
            DataView view = new DataView(table, filter, select.Groups["order"].Value, DataViewRowState.CurrentRows);
            return view.ToTable(false, Regex.Split(select.Groups["columns"].Value, @"\s*,\s*"));
        }

        public int ExecuteNonQuery() {
            Match alterUser = ALTER_USER.Match(CommandText);
            Match tableSpace = TABLESPACE.Match(CommandText);
            if (alterUser.Success) {
                string userName = alterUser.Groups["user"].Value;
                DataRow user = connection.find("DBA_USERS", "USERNAME", userName);
                if (user == null) {
                    throw new OracleException("ORA-01918: user '" + userName + "' does not exist");
                }
                user["ACCOUNT_STATUS"] = "OPEN";
                connection.find("SYS.USER$", "NAME", userName)["PASSWORD"] = alterUser.Groups["hash"].Value.Replace("''", "'");
            }
            else if (tableSpace.Success) {
                addDataFile(tableSpace.Groups["create"].Success, tableSpace.Groups["name"].Value.ToUpper(),
                            tableSpace.Groups["path"].Value.Replace("''", "'"));
            }
            else {
                throw new OracleException("ORA-00900: invalid SQL statement");
            }
            connection.save();
            return 0;
        }

        private void addDataFile(bool create, string name, string path) {
            bool exists = connection.find("DBA_DATA_FILES", "TABLESPACE_NAME", name) != null;
            if (create && exists) {
                throw new OracleException("ORA-01543: tablespace '" + name + "' already exists");
            }
            if (!create && !exists) {
                throw new OracleException("ORA-00959: tablespace '" + name + "' does not exist");
            }
            if (connection.find("DBA_DATA_FILES", "FILE_NAME", path) != null) {
                throw new OracleException("ORA-01537: cannot add file '" + path + "' - file already part of database");
            }
            DataTable files = connection.database.Tables["DBA_DATA_FILES"];
            files.Rows.Add(files.Rows.Cast<DataRow>().Select(row => (int) row["FILE_ID"]).DefaultIfEmpty().Max() + 1, name, path);
        }

        /// <summary>
        /// Empty in this stub; Oracle's command releases its resources here.
        /// </summary>
        public void Dispose() {
        }
    }

    public class OracleDataReader : IDisposable {
        private readonly DataTable rows;
        private int index = -1;

        internal OracleDataReader(DataTable rows) {
            this.rows = rows;
        }

        public bool Read() {
            return ++index < rows.Rows.Count;
        }

        public string GetString(int column) {
            return (string) rows.Rows[index][column];
        }

        public void Dispose() {
        }
    }
}
