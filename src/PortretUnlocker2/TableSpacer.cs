/*
 * Reads and grows Oracle tablespaces through a SYSDBA connection built from the given credentials.
 * Each public method opens its own connection and one command, and the private helpers reuse that
 * command in turn, clearing bind parameters after each query. An added data file takes the last
 * file's number plus one. A new tablespace's file goes into the directory of the USERS
 * tablespace's last file. Every file starts at 1G, grows in 1G steps and is capped at 30G.
 */
namespace PortretUnlocker2 {
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Text.RegularExpressions;
    using Oracle.ManagedDataAccess.Client;

    internal static class TableSpacer {
        private static readonly string DBF_EXTENSION = ".DBF";
        private static readonly string USERS_TABLESPACE = "USERS";

        private static readonly string TS_FILE_SIZE = "1G";
        private static readonly string TS_EXTEND_ON_SIZE = "1G";
        private static readonly string TS_MAX_FILE_SIZE = "30G";

        /// <summary>
        /// Accepts only names that begin with a letter followed by letters, digits, _, $ or #.
        /// Spaces, quotes and dots do not match, so an accepted name is a single bare identifier in
        /// the statement text.
        /// </summary>
        private static readonly Regex IDENTIFIER_PATTERN = new Regex("^[A-Za-z][A-Za-z0-9_$#]*$");

        /// <summary>
        /// Groups data file names by tablespace. The rows are ordered by FILE_ID, so each list
        /// holds its files in FILE_ID order. A tablespace with no data files does not appear, and
        /// the dictionary is empty if the query returns no rows.
        /// </summary>
        public static Dictionary<string, List<string>> fetchTableSpaces(OracleAdminCredentials adminCredentials) {
            Dictionary<string, List<string>> tableSpaces = new Dictionary<string, List<string>>();
            using (OracleConnection oraConn = new OracleConnection(adminCredentials.buildConnStr())) {
                oraConn.Open();
                using (OracleCommand oraCommand = oraConn.CreateCommand()) {
                    oraCommand.CommandText = " select TABLESPACE_NAME, FILE_NAME " +
                                             " from DBA_DATA_FILES " +
                                             " order by TABLESPACE_NAME, FILE_ID ";
                    using (OracleDataReader oraReader = oraCommand.ExecuteReader()) {
                        while (oraReader.Read()) {
                            string tableSpaceName = oraReader.GetString(0);
                            string tableSpaceFile = oraReader.GetString(1);

                            if (!tableSpaces.ContainsKey(tableSpaceName)) {
                                tableSpaces.Add(tableSpaceName, new List<string>());
                            }

                            tableSpaces[tableSpaceName].Add(tableSpaceFile);
                        }
                    }
                }
            }

            return tableSpaces;
        }

        /// <summary>
        /// Finds the tablespace's newest file, then adds a file with the next number beside it,
        /// using one command on one connection, and returns the new path. Throws
        /// TableSpaceException if the tablespace has no files.
        /// </summary>
        public static string extendTableSpace(OracleAdminCredentials adminCredentials, string tableSpaceName) {
            using (OracleConnection oraConn = new OracleConnection(adminCredentials.buildConnStr())) {
                oraConn.Open();
                using (OracleCommand oraCommand = oraConn.CreateCommand()) {
                    string tableSpaceLastFilePath = fetchTableSpaceLastFilePath(oraCommand, tableSpaceName);
                    return extendTableSpace(oraCommand, tableSpaceName, tableSpaceLastFilePath);
                }
            }
        }

        /// <summary>
        /// The rows are sorted by FILE_ID descending, so the first row read is the file with the
        /// highest FILE_ID.
        /// </summary>
        private static string fetchTableSpaceLastFilePath(OracleCommand oraCommand, string tableSpaceName) {
            oraCommand.CommandText = " select FILE_NAME " +
                                     " from DBA_DATA_FILES " +
                                     " where TABLESPACE_NAME = :TABLESPACE_NAME " +
                                     " order by FILE_ID desc ";
            oraCommand.Parameters.Add("TABLESPACE_NAME", tableSpaceName);
            string tableSpaceLastFilePath;
            using (OracleDataReader oraReader = oraCommand.ExecuteReader()) {
                if (oraReader.Read()) {
                    tableSpaceLastFilePath = oraReader.GetString(0);
                }
                else {
                    throw new TableSpaceException("TableSpace " + tableSpaceName + " не имеет ни одного файла!");
                }
            }
            // Clearing lets the caller reuse the same command for its next statement without this
            // bind carried along.
            oraCommand.Parameters.Clear();
            return tableSpaceLastFilePath;
        }

        private static string extendTableSpace(OracleCommand oraCommand, string tableSpaceName,
                                               string tableSpaceLastFilePath) {
            string newTableSpaceFilePath = generateNextFilePath(tableSpaceName, tableSpaceLastFilePath);
            // Oracle DDL takes no bind variables, so the name is checked and the path literal is
            // escaped before both are concatenated in.
            oraCommand.CommandText = " alter tablespace " + checkTableSpaceName(tableSpaceName) +
                                     " add datafile " +
                                     "'" + escapeLiteral(newTableSpaceFilePath) + "'" +
                                     " size " + TS_FILE_SIZE +
                                     " autoextend on next " + TS_EXTEND_ON_SIZE +
                                     " maxsize " + TS_MAX_FILE_SIZE;
            oraCommand.ExecuteNonQuery();

            return newTableSpaceFilePath;
        }

        /// <summary>
        /// Takes the text between the last occurrence of the tablespace name and the last ".DBF",
        /// adds one and keeps the zero padding. For "D:\ORADATA\USERS01.DBF" and USERS the text is
        /// "01", which gives "D:\ORADATA\USERS02.DBF". Text there that is not a number, or no text
        /// at all, makes int.Parse throw.
        /// </summary>
        private static string generateNextFilePath(string tableSpaceName, string tableSpaceLastFilePath) {
            int idxStart = tableSpaceLastFilePath.LastIndexOf(tableSpaceName) + tableSpaceName.Length;
            int idxEnd = tableSpaceLastFilePath.LastIndexOf(DBF_EXTENSION);

            string tsNumberText = tableSpaceLastFilePath.Substring(idxStart, idxEnd - idxStart);
            int tsNumberIncremented = int.Parse(tsNumberText) + 1;

            // The width is the old digit count, or one more when the number gains a digit: "09"
            // gives "10", and "99" gives 100 formatted with D3.
            string tsNumberIncrementedFormatted =
                tsNumberIncremented.ToString("D" + (tsNumberIncremented.ToString().Length > tsNumberText.Length
                                                        ? tsNumberText.Length + 1
                                                        : tsNumberText.Length));

            return tableSpaceLastFilePath.Substring(0, idxStart) + tsNumberIncrementedFormatted + DBF_EXTENSION;
        }

        /// <summary>
        /// Creates the tablespace with one data file in the USERS tablespace's directory and
        /// returns that file's path. Throws TableSpaceException if USERS has no files or the name
        /// fails the identifier check.
        /// </summary>
        public static string createTableSpace(OracleAdminCredentials adminCredentials, string tableSpaceName) {
            using (OracleConnection oraConn = new OracleConnection(adminCredentials.buildConnStr())) {
                oraConn.Open();
                using (OracleCommand oraCommand = oraConn.CreateCommand()) {
                    string newTableSpaceFilePath = generateNewTableSpaceFilePath(oraCommand, tableSpaceName);
                    oraCommand.CommandText = " create tablespace " + checkTableSpaceName(tableSpaceName) +
                                             " datafile " +
                                             "'" + escapeLiteral(newTableSpaceFilePath) + "'" +
                                             " size " + TS_FILE_SIZE +
                                             " autoextend on next " + TS_EXTEND_ON_SIZE +
                                             " maxsize " + TS_MAX_FILE_SIZE;
                    oraCommand.ExecuteNonQuery();

                    return newTableSpaceFilePath;
                }
            }
        }

        /// <summary>
        /// Cuts the USERS tablespace's last file path after its final backslash and appends the
        /// name with the number 01. For example, "D:\ORADATA\USERS01.DBF" and SALES give
        /// "D:\ORADATA\SALES01.DBF". With no backslash, the base is empty and only the file name is
        /// returned.
        /// </summary>
        private static string generateNewTableSpaceFilePath(OracleCommand oraCommand, string tableSpaceName) {
            string usersPath = fetchTableSpaceLastFilePath(oraCommand, USERS_TABLESPACE);
            int idx = usersPath.LastIndexOf('\\') + 1;
            string basePath = usersPath.Substring(0, idx);
            return basePath + tableSpaceName + "01" + DBF_EXTENSION;
        }

        /// <summary>
        /// Returns the name unchanged so it can be used inline in the statement text; a null or
        /// non-matching name throws.
        /// </summary>
        private static string checkTableSpaceName(string tableSpaceName) {
            if (tableSpaceName == null || !IDENTIFIER_PATTERN.IsMatch(tableSpaceName)) {
                throw new TableSpaceException("Недопустимое имя TableSpace: " + tableSpaceName);
            }

            return tableSpaceName;
        }

        /// <summary>
        /// Doubling single quotes keeps any apostrophe in the path inside the SQL string literal.
        /// </summary>
        private static string escapeLiteral(string value) {
            return value.Replace("'", "''");
        }
    }
}
