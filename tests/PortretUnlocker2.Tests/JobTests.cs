namespace PortretUnlocker2.Tests {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Constants;
    using NLog;
    using Xunit;

    /// <summary>
    /// The program's actions against the stand-in's sample database ORCL; a test that changes it
    /// works on its own copy under a new alias.
    /// </summary>
    public class JobTests : IDisposable {
        /// <summary>
        /// Folder of the sample's data files; every expected file path is built from it.
        /// </summary>
        private const string DIR = "C:\\ORACLE\\ORADATA\\ORCL\\";
        private string copy;

        private static OracleAdminCredentials sample() {
            return new OracleAdminCredentials("ORCL", "SYS", "oracle");
        }

        private OracleAdminCredentials copyOfSample() {
            // A fresh alias per test keeps changing tests away from ORCL and from each other,
            // because the stub client writes each change back to the alias's file.
            string alias = "T" + Guid.NewGuid().ToString("N");
            // The stub client looks in the program's folder when TNS_ADMIN is unset, so the copy
            // must sit beside ORCL.xml.
            copy = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, alias + ".xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ORCL.xml"), copy);
            return new OracleAdminCredentials(alias, "SYS", "oracle");
        }

        public void Dispose() {
            // Null in tests that only read the sample.
            if (copy != null) {
                File.Delete(copy);
            }
        }

        [Fact]
        public void mainFormOpensWithFirstAliasChosen() {
            using (MainForm form = new MainForm()) {
                OracleAdminCredentials credentials = form.buildCredentials();
                // The form loads the same alias list, so its first entry must be the one chosen.
                Assert.Equal(OracleAdminCredentials.fetchAliases()[0], credentials.getDataSource());
                Assert.Equal("SYS", credentials.getAdminName());
            }
        }

        [Fact]
        public void aliasesListTheSampleDatabase() {
            Assert.Contains("ORCL", OracleAdminCredentials.fetchAliases());
        }

        [Fact]
        public void userStatusIsShown() {
            Assert.Equal("EXPIRED & LOCKED", Unlocker.getUserStatus(sample(), "hr"));
        }

        [Fact]
        public void unlockKeepsThePassword() {
            OracleAdminCredentials admin = copyOfSample();
            Assert.Equal(Tuple.Create("LOCKED", "OPEN"), Unlocker.unlockUser(admin, "scott"));
            // SCOTT still logs in with its own password, so it was not reset.
            OracleAdminCredentials scott = new OracleAdminCredentials(admin.getDataSource(), "SCOTT", "tiger");
            Assert.Equal("OPEN", Unlocker.getUserStatus(scott, "scott"));
        }

        [Theory]
        [InlineData("NOBODY")]
        [InlineData("OPS$ORACLE")]
        public void unknownUserOrOneWithNoPasswordIsNotUnlocked(string userName) {
            Assert.Throws<UnlockException>(() => Unlocker.unlockUser(sample(), userName));
        }

        [Fact]
        public void tableSpacesListTheirFilesInFileIdOrder() {
            Dictionary<string, List<string>> tableSpaces = TableSpacer.fetchTableSpaces(sample());
            // Assert.Equal compares the keys as a sequence, so the dictionary's order matters
            // here, not just its contents.
            Assert.Equal(new[] { "ARCH", "DATA", "SYSTEM", "USERS" }, tableSpaces.Keys);
            Assert.Equal(new[] { DIR + "DATA08.DBF", DIR + "DATA09.DBF" }, tableSpaces["DATA"]);
        }

        [Theory]
        [InlineData("DATA", "DATA10.DBF")]
        [InlineData("ARCH", "ARCH100.DBF")]
        public void extendAddsTheNextNumberedFile(string tableSpaceName, string newFile) {
            OracleAdminCredentials admin = copyOfSample();
            Assert.Equal(DIR + newFile, TableSpacer.extendTableSpace(admin, tableSpaceName));
            Assert.Equal(DIR + newFile, TableSpacer.fetchTableSpaces(admin)[tableSpaceName].Last());
        }

        [Fact]
        public void createPutsTheFirstFileBesideUsers() {
            OracleAdminCredentials admin = copyOfSample();
            Assert.Equal(DIR + "NEWTS01.DBF", TableSpacer.createTableSpace(admin, "NEWTS"));
            Assert.Equal(new[] { DIR + "NEWTS01.DBF" }, TableSpacer.fetchTableSpaces(admin)["NEWTS"]);
        }

        [Fact]
        public void tableSpaceWithNoFilesOrABadNameIsRefused() {
            OracleAdminCredentials admin = copyOfSample();
            Assert.Throws<TableSpaceException>(() => TableSpacer.extendTableSpace(admin, "NOSUCH"));
            // A name with a quote and a semicolon must be refused as a TableSpaceException.
            Assert.Throws<TableSpaceException>(() => TableSpacer.createTableSpace(admin, "X'; drop"));
            // Still the sample's four table spaces, so neither refused call added one.
            Assert.Equal(4, TableSpacer.fetchTableSpaces(admin).Count);
        }

        [Fact]
        public void warningsAndAboveGoToTheLogFile() {
            // configureLogging is private and static, so it is reached by reflection with no
            // instance and no arguments.
            typeof(Program).GetMethod("configureLogging", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            // Fresh GUIDs keep lines from an earlier run in logfile.txt from satisfying either
            // check.
            string failure = Guid.NewGuid().ToString(), info = Guid.NewGuid().ToString();
            LogManager.GetLogger("test").Error(failure);
            LogManager.GetLogger("test").Info(info);
            string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logfile.txt"));
            Assert.Contains(failure, log);
            Assert.DoesNotContain(info, log);
        }

        [Fact]
        public void noAliasChosenIsRefused() {
            using (MainForm form = new MainForm()) {
                form.Controls.OfType<ComboBox>().Single().Text = "";
                Assert.Throws<AliasException>(() => form.buildCredentials());
            }
        }

        [Fact]
        public void serialConstantsKeepTheirRules() {
            Assert.Equal(Serial.IDS_DATE_OF_COMPIL, Serial.DATE_OF_COMPIL.ToString());
            Assert.Equal(Serial.DATE_OF_COMPIL,
                         Serial.DATE_OF_COMPIL_0 + Serial.DATE_OF_COMPIL_1 + Serial.DATE_OF_COMPIL_2 + Serial.DATE_OF_COMPIL_3);
            assertSingleBits(Serial.AGREMENT_TYPE_CLIENT_LIGHT, Serial.AGREMENT_TYPE_CLIENT, Serial.AGREMENT_TYPE_BARS_SERVER,
                             Serial.AGREMENT_TYPE_CONVERT, Serial.AGREMENT_TYPE_BARS, Serial.AGREMENT_TYPE_BARS_FILTER,
                             Serial.AGREMENT_TYPE_BARS_DATA, Serial.AGREMENT_TYPE_ADV_BARS);
            assertSingleBits(Serial.AGREMENT_TYPE_Adm_ENABLE, Serial.AGREMENT_TYPE_Adm_EXPORT_CRONOS,
                             Serial.AGREMENT_TYPE_Adm_EXPORT_PHOTOUCH);
        }

        private static void assertSingleBits(params int[] flags) {
            // flag & (flag - 1) clears the lowest set bit, so it is zero only for a single bit: 8
            // & 7 is 0, while 12 & 11 is 8.
            Assert.All(flags, flag => Assert.True(flag > 0 && (flag & (flag - 1)) == 0));
            // Distinct catches two flags that use the same bit.
            Assert.Equal(flags.Length, flags.Distinct().Count());
        }
    }
}
