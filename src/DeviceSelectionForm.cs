/*
 * A dialog for editing a folder pattern and a file pattern, with a read-only table of the tokens
 * they may use and a live preview. Any change to either pattern or to the download folder rebuilds
 * the preview path from the three texts and swaps each token for its example value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

public sealed class DeviceSelectionForm : Form
{
    private string[] _items;
    private IContainer components;
    private Panel buttonPanel;
    private Button okButton;
    private Button cancelButton;
    private DataGridView tokenGrid;
    private TextBox folderPatternTextBox;
    private TextBox filePatternTextBox;
    private Label folderPatternLabel;
    private Label filePatternLabel;
    private Label downloadFolderLabel;
    private Label examplePathLabel;
    private TextBox downloadFolderTextBox;
    private Label label5;
    private Label label6;
    private Label label7;
    private TextBox examplePathTextBox;
    private Label label8;
    private TextBox textBox5;
    private Label label9;
    private Label label10;
    private TextBox textBox6;
    private Label label11;
    private Label label12;
    private TextBox textBox7;
    private Label label13;
    private DataGridViewTextBoxColumn tokenColumn;
    private DataGridViewTextBoxColumn meaningColumn;
    private DataGridViewTextBoxColumn exampleColumn;
    private CheckBox checkBox1;
    private CheckBox checkBox2;
    private CheckBox checkBox3;
    private Panel panel2;

    /// <summary>
    /// The autosave format dialog: folder and file patterns built from the tokens that
    /// PathBuilder.FormatString replaces
    /// </summary>
    public DeviceSelectionForm(Form owner)
    {
        InitializeComponent();
        Owner = owner;

        // Token, meaning and an example of what it gives.
        _items = new string[]
        {
            "%SERIAL%", "Serial number", "1000001",
            "%ID%", "Logger ID", "Freezer",
            "%DATE%", "Start date", "2024-01-31",
            "%TIME%", "Start time", "08-30-00",
        };
        // _items is a flat list of triples, so its length must stay a multiple of three or
        // _items[i + 2] runs past the end; the preview loop reads the same layout.
        for (int i = 0; i < _items.Length; i += 3)
            tokenGrid.Rows.Add(_items[i], _items[i + 1], _items[i + 2]);
    }

    public string TemplateFormatDir
    {
        get { return folderPatternTextBox.Text; }
        set { folderPatternTextBox.Text = value; }
    }

    public string TemplateFormatFile
    {
        get { return filePatternTextBox.Text; }
        set { filePatternTextBox.Text = value; }
    }

    public string DownloadDirectory
    {
        // Write-only; setting it fires TextChanged on the read-only box and so refreshes the
        // preview.
        set { downloadFolderTextBox.Text = value; }
    }

    /// <summary>
    /// Shows the path the patterns give for the download folder, with the tokens' examples
    /// </summary>
    private void pattern_TextChanged(object sender, EventArgs e)
    {
        string path;
        try
        {
            // Path.Combine can throw ArgumentException for invalid path characters, which leaves
            // an empty preview; a rooted pattern makes it drop the parts before it.
            path = Path.Combine(downloadFolderTextBox.Text, TemplateFormatDir, TemplateFormatFile);
        }
        catch (ArgumentException)
        {
            path = string.Empty;
        }
        // Example: folder C:\Logs, folder pattern %ID% and file pattern %SERIAL%_%TIME%.csv give
        // C:\Logs\Freezer\1000001_08-30-00.csv.
        for (int i = 0; i < _items.Length; i += 3)
            path = path.Replace(_items[i], _items[i + 2]);
        examplePathTextBox.Text = path;
    }

    private void InitializeComponent()
    {
        tokenGrid = new DataGridView();
        tokenColumn = new DataGridViewTextBoxColumn();
        meaningColumn = new DataGridViewTextBoxColumn();
        exampleColumn = new DataGridViewTextBoxColumn();
        folderPatternLabel = new Label();
        folderPatternTextBox = new TextBox();
        filePatternLabel = new Label();
        filePatternTextBox = new TextBox();
        downloadFolderLabel = new Label();
        downloadFolderTextBox = new TextBox();
        examplePathLabel = new Label();
        examplePathTextBox = new TextBox();
        buttonPanel = new Panel();
        okButton = new Button();
        cancelButton = new Button();
        ((ISupportInitialize)tokenGrid).BeginInit();
        buttonPanel.SuspendLayout();
        SuspendLayout();
        // 
        // tokenGrid
        // 
        tokenGrid.AllowUserToAddRows = false;
        tokenGrid.AllowUserToDeleteRows = false;
        tokenGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        tokenGrid.Columns.AddRange(new DataGridViewColumn[] { tokenColumn, meaningColumn, exampleColumn });
        tokenGrid.Location = new Point(12, 12);
        tokenGrid.ReadOnly = true;
        tokenGrid.RowHeadersVisible = false;
        tokenGrid.Size = new Size(400, 120);
        // 
        // tokenColumn
        // 
        tokenColumn.HeaderText = "Token";
        // 
        // meaningColumn
        // 
        meaningColumn.HeaderText = "Meaning";
        // 
        // exampleColumn
        // 
        exampleColumn.HeaderText = "Example";
        // 
        // folderPatternLabel
        // 
        folderPatternLabel.AutoSize = true;
        folderPatternLabel.Location = new Point(12, 142);
        folderPatternLabel.Text = "Folder pattern:";
        // 
        // folderPatternTextBox
        // 
        folderPatternTextBox.Location = new Point(120, 139);
        folderPatternTextBox.Size = new Size(292, 20);
        folderPatternTextBox.TextChanged += pattern_TextChanged;
        // 
        // filePatternLabel
        // 
        filePatternLabel.AutoSize = true;
        filePatternLabel.Location = new Point(12, 168);
        filePatternLabel.Text = "File pattern:";
        // 
        // filePatternTextBox
        // 
        filePatternTextBox.Location = new Point(120, 165);
        filePatternTextBox.Size = new Size(292, 20);
        filePatternTextBox.TextChanged += pattern_TextChanged;
        // 
        // downloadFolderLabel
        // 
        downloadFolderLabel.AutoSize = true;
        downloadFolderLabel.Location = new Point(12, 194);
        downloadFolderLabel.Text = "Download folder:";
        // 
        // downloadFolderTextBox
        // 
        downloadFolderTextBox.Location = new Point(120, 191);
        downloadFolderTextBox.ReadOnly = true;
        downloadFolderTextBox.Size = new Size(292, 20);
        downloadFolderTextBox.TextChanged += pattern_TextChanged;
        // 
        // examplePathLabel
        // 
        examplePathLabel.AutoSize = true;
        examplePathLabel.Location = new Point(12, 220);
        examplePathLabel.Text = "Example path:";
        // 
        // examplePathTextBox
        // 
        examplePathTextBox.Location = new Point(120, 217);
        examplePathTextBox.ReadOnly = true;
        examplePathTextBox.Size = new Size(292, 20);
        // 
        // buttonPanel
        // 
        buttonPanel.Controls.Add(okButton);
        buttonPanel.Controls.Add(cancelButton);
        buttonPanel.Dock = DockStyle.Bottom;
        buttonPanel.Location = new Point(0, 246);
        buttonPanel.Size = new Size(424, 36);
        // 
        // okButton
        // 
        okButton.DialogResult = DialogResult.OK;
        okButton.Location = new Point(256, 7);
        okButton.Size = new Size(75, 23);
        okButton.Text = "OK";
        // 
        // cancelButton
        // 
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(337, 7);
        cancelButton.Size = new Size(75, 23);
        cancelButton.Text = "Cancel";
        // 
        // DeviceSelectionForm
        // 
        AcceptButton = okButton;
        CancelButton = cancelButton;
        ClientSize = new Size(424, 282);
        Controls.Add(tokenGrid);
        Controls.Add(folderPatternLabel);
        Controls.Add(folderPatternTextBox);
        Controls.Add(filePatternLabel);
        Controls.Add(filePatternTextBox);
        Controls.Add(downloadFolderLabel);
        Controls.Add(downloadFolderTextBox);
        Controls.Add(examplePathLabel);
        Controls.Add(examplePathTextBox);
        Controls.Add(buttonPanel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Autosave format";
        ((ISupportInitialize)tokenGrid).EndInit();
        buttonPanel.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
