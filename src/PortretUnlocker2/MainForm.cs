namespace PortretUnlocker2 {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using NLog;

    /// <summary>
    /// Главное окно: подключение AS SYSDBA, разблокировка пользователей и TableSpace.
    /// </summary>
    internal partial class MainForm : Form {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        public MainForm() {
            InitializeComponent();
            // A failure in fetchAliases goes through run, so it is logged and shown and the form
            // still opens.
            run(() => {
                dataSourceBox.Items.AddRange(OracleAdminCredentials.fetchAliases().ToArray());
                // With no aliases the box stays empty, and buildCredentials then refuses every
                // action.
                if (dataSourceBox.Items.Count > 0) {
                    dataSourceBox.SelectedIndex = 0;
                }
            });
        }

        /// <summary>
        /// Учетные данные для каждого действия берутся из полей подключения.
        /// </summary>
        internal OracleAdminCredentials buildCredentials() {
            // Text rather than SelectedItem, so a data source typed into the box is also used;
            // empty text throws AliasException, which run reports.
            if (dataSourceBox.Text.Length == 0) {
                throw new AliasException("Не выбран источник данных!");
            }

            return new OracleAdminCredentials(dataSourceBox.Text, adminNameBox.Text, adminPassBox.Text);
        }

        /// <summary>
        /// Every failure is logged at Error, so Program's rule writes it to logfile.txt, and shown;
        /// the window stays usable.
        /// </summary>
        private void run(Action action) {
            try {
                action();
            }
            catch (Exception e) {
                LOGGER.Error(e, e.Message);
                MessageBox.Show(this, e.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void showInfo(string message) {
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void statusButton_Click(object sender, EventArgs e) {
            // Credentials are built inside the lambda, so a missing data source is reported by run
            // instead of escaping the click handler.
            run(() => showInfo("Статус пользователя " + userNameBox.Text + ": " +
                               Unlocker.getUserStatus(buildCredentials(), userNameBox.Text)));
        }

        private void unlockButton_Click(object sender, EventArgs e) {
            run(() => {
                Tuple<string, string> statuses = Unlocker.unlockUser(buildCredentials(), userNameBox.Text);
                showInfo("Пользователь " + userNameBox.Text + " разблокирован." +
                         "\nСтатус до: " + statuses.Item1 + "\nСтатус после: " + statuses.Item2);
            });
        }

        private void refreshButton_Click(object sender, EventArgs e) {
            run(fillTableSpaces);
        }

        private void extendButton_Click(object sender, EventArgs e) {
            run(() => showNewFile(TableSpacer.extendTableSpace(buildCredentials(), tableSpaceNameBox.Text)));
        }

        private void createButton_Click(object sender, EventArgs e) {
            run(() => showNewFile(TableSpacer.createTableSpace(buildCredentials(), tableSpaceNameBox.Text)));
        }

        private void fillTableSpaces() {
            Dictionary<string, List<string>> tableSpaces = TableSpacer.fetchTableSpaces(buildCredentials());
            // Cleared only after the fetch has succeeded, so a failed refresh leaves the previous
            // tree in place.
            tableSpacesTree.Nodes.Clear();
            foreach (KeyValuePair<string, List<string>> tableSpace in tableSpaces) {
                TreeNode tableSpaceNode = tableSpacesTree.Nodes.Add(tableSpace.Key);
                foreach (string tableSpaceFile in tableSpace.Value) {
                    tableSpaceNode.Nodes.Add(tableSpaceFile);
                }
            }
            tableSpacesTree.ExpandAll();
        }

        private void showNewFile(string newTableSpaceFilePath) {
            // The tree is reloaded before the modal message, so it already lists the new file
            // while the message is open.
            fillTableSpaces();
            showInfo("Добавлен файл " + newTableSpaceFilePath);
        }
    }
}
