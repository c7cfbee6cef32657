/*
 * Unlocks Oracle user accounts over a SYSDBA connection and reports their ACCOUNT_STATUS. To
 * unlock, it reads the status, fetches the stored password hash from SYS.USER$ and reissues that
 * hash through ALTER USER ... IDENTIFIED BY VALUES together with ACCOUNT UNLOCK. It then reads the
 * status again. All of these steps share one command, and its bind parameters are cleared after
 * each query.
 */
namespace PortretUnlocker2 {
    using System;
    using System.Data.Common;
    using System.Windows.Forms;
    using Oracle.ManagedDataAccess.Client;

    internal static class Unlocker {
        /// <summary>
        /// Returns the status before and after the change, for example ("LOCKED", "OPEN"). An
        /// unknown user throws UnlockException at the first status read, before any change is made.
        /// </summary>
        public static Tuple<string, string> unlockUser(OracleAdminCredentials adminCredentials, string userToUnlock) {
            using (OracleConnection oraConn = new OracleConnection(adminCredentials.buildConnStr())) {
                oraConn.Open();

                // Обращение к системным таблицам Oracle для разблокировки пользователя.
                // Этот метод разблокировки не приводит к сбросу пароля.
                using (OracleCommand oraCommand = oraConn.CreateCommand()) {
                    string userStatusBefore = fetchUserStatus(oraCommand, userToUnlock);
                    string userPassHash = fetchPassHash(oraCommand, userToUnlock);
                    if (userPassHash != null) {
                        alterUser(oraCommand, userToUnlock, userPassHash);
                    }
                    else {
                        throw new UnlockException("Для пользователя " + userToUnlock +
                                                  " не было найдено данных в таблице [SYS.USER$]!");
                    }

                    // Read after the ALTER so the caller can see whether the account actually
                    // changed state.
                    string userStatusAfter = fetchUserStatus(oraCommand, userToUnlock);

                    return new Tuple<string, string>(userStatusBefore, userStatusAfter);
                }
            }
        }

        public static string getUserStatus(OracleAdminCredentials adminCredentials, string userName) {
            using (OracleConnection oraConn = new OracleConnection(adminCredentials.buildConnStr())) {
                oraConn.Open();
                using (OracleCommand oraCommand = oraConn.CreateCommand()) {
                    return fetchUserStatus(oraCommand, userName);
                }
            }
        }

        /// <summary>
        /// The name is uppercased to match how Oracle stores unquoted user names in the dictionary.
        /// </summary>
        private static string fetchPassHash(OracleCommand oraCommand, string userToUnlock) {
            oraCommand.CommandText = " select PASSWORD " +
                                     " from SYS.USER$ " +
                                     " where NAME = :NAME ";
            oraCommand.Parameters.Add("NAME", userToUnlock.ToUpper());
            object passHash = oraCommand.ExecuteScalar();
            oraCommand.Parameters.Clear();
            // A missing row gives null and a NULL PASSWORD column DBNull; both come back as null here.
            return passHash as string;
        }

        private static void alterUser(OracleCommand oraCommand, string userToUnlock, string passHash) {
            // DDL cannot bind these values, so the uppercased name is wrapped in double quotes
            // with any quote characters removed, and the hash has its single quotes doubled.
            oraCommand.CommandText = " alter user \"" + userToUnlock.ToUpper().Replace("\"", "") + "\"" +
                                     " identified by values '" + passHash.Replace("'", "''") + "' account unlock";
            oraCommand.ExecuteNonQuery();
        }

        private static string fetchUserStatus(OracleCommand oraCommand, string userName) {
            oraCommand.CommandText = " select ACCOUNT_STATUS " +
                                     " from DBA_USERS " +
                                     " where USERNAME = :USERNAME ";
            oraCommand.Parameters.Add("USERNAME", userName.ToUpper());
            string userStatus = (string) oraCommand.ExecuteScalar();
            oraCommand.Parameters.Clear();

            // ExecuteScalar gives null when no DBA_USERS row matches, and that becomes an
            // UnlockException naming the user.
            if (userStatus == null) {
                throw new UnlockException("Пользователь с именем " + userName + " не существует!");
            }

            return userStatus;
        }
    }
}
