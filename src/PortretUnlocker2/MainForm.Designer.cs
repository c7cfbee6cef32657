namespace PortretUnlocker2 {
    using System.Drawing;
    using System.Windows.Forms;

    internal partial class MainForm {
        private void InitializeComponent() {
            this.dataSourceBox = new ComboBox();
            this.adminNameBox = new TextBox();
            this.adminPassBox = new TextBox();
            this.userNameBox = new TextBox();
            this.statusButton = new Button();
            this.unlockButton = new Button();
            this.tableSpaceNameBox = new TextBox();
            this.extendButton = new Button();
            this.createButton = new Button();
            this.tableSpacesTree = new TreeView();
            this.refreshButton = new Button();
            this.SuspendLayout();
            //
            // Подключение
            //
            this.addLabel("Источник данных:", 15);
            this.dataSourceBox.Location = new Point(150, 12);
            this.dataSourceBox.Size = new Size(200, 21);
            this.addLabel("Администратор:", 42);
            this.adminNameBox.Location = new Point(150, 39);
            this.adminNameBox.Size = new Size(200, 20);
            this.adminNameBox.Text = "SYS";
            this.addLabel("Пароль:", 69);
            this.adminPassBox.Location = new Point(150, 66);
            this.adminPassBox.Size = new Size(200, 20);
            this.adminPassBox.UseSystemPasswordChar = true;
            //
            // Пользователь
            //
            this.addLabel("Пользователь:", 106);
            this.userNameBox.Location = new Point(150, 103);
            this.userNameBox.Size = new Size(200, 20);
            this.statusButton.Location = new Point(360, 101);
            this.statusButton.Size = new Size(90, 24);
            this.statusButton.Text = "Статус";
            this.statusButton.Click += new System.EventHandler(this.statusButton_Click);
            this.unlockButton.Location = new Point(455, 101);
            this.unlockButton.Size = new Size(130, 24);
            this.unlockButton.Text = "Разблокировать";
            this.unlockButton.Click += new System.EventHandler(this.unlockButton_Click);
            //
            // TableSpace
            //
            this.addLabel("TableSpace:", 143);
            this.tableSpaceNameBox.Location = new Point(150, 140);
            this.tableSpaceNameBox.Size = new Size(200, 20);
            this.extendButton.Location = new Point(360, 138);
            this.extendButton.Size = new Size(120, 24);
            this.extendButton.Text = "Добавить файл";
            this.extendButton.Click += new System.EventHandler(this.extendButton_Click);
            this.createButton.Location = new Point(485, 138);
            this.createButton.Size = new Size(100, 24);
            this.createButton.Text = "Создать";
            this.createButton.Click += new System.EventHandler(this.createButton_Click);
            this.tableSpacesTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tableSpacesTree.Location = new Point(12, 175);
            this.tableSpacesTree.Size = new Size(573, 250);
            this.refreshButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.refreshButton.Location = new Point(12, 433);
            this.refreshButton.Size = new Size(180, 24);
            this.refreshButton.Text = "Обновить список";
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            //
            // MainForm
            //
            this.ClientSize = new Size(597, 469);
            this.Controls.AddRange(new Control[] {
                this.dataSourceBox, this.adminNameBox, this.adminPassBox, this.userNameBox, this.statusButton,
                this.unlockButton, this.tableSpaceNameBox, this.extendButton, this.createButton,
                this.tableSpacesTree, this.refreshButton
            });
            this.Text = "PortretUnlocker2";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void addLabel(string text, int top) {
            this.Controls.Add(new Label { Text = text, Location = new Point(12, top), AutoSize = true });
        }

        private ComboBox dataSourceBox;
        private TextBox adminNameBox;
        private TextBox adminPassBox;
        private TextBox userNameBox;
        private Button statusButton;
        private Button unlockButton;
        private TextBox tableSpaceNameBox;
        private Button extendButton;
        private Button createButton;
        private TreeView tableSpacesTree;
        private Button refreshButton;
    }
}
