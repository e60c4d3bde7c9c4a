using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

public sealed class DeviceSelectionForm : Form
{
    private string[] _items;
    private IContainer components;
    private Panel panel1;
    private Button button1;
    private Button button2;
    private DataGridView dataGridView1;
    private TextBox textBox1;
    private TextBox textBox2;
    private Label label1;
    private Label label2;
    private Label label3;
    private Label label4;
    private TextBox textBox3;
    private Label label5;
    private Label label6;
    private Label label7;
    private TextBox textBox4;
    private Label label8;
    private TextBox textBox5;
    private Label label9;
    private Label label10;
    private TextBox textBox6;
    private Label label11;
    private Label label12;
    private TextBox textBox7;
    private Label label13;
    private DataGridViewTextBoxColumn column1;
    private DataGridViewTextBoxColumn column2;
    private DataGridViewTextBoxColumn column3;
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
        for (int i = 0; i < _items.Length; i += 3)
            dataGridView1.Rows.Add(_items[i], _items[i + 1], _items[i + 2]);
    }

    public string TemplateFormatDir
    {
        get { return textBox1.Text; }
        set { textBox1.Text = value; }
    }

    public string TemplateFormatFile
    {
        get { return textBox2.Text; }
        set { textBox2.Text = value; }
    }

    public string DownloadDirectory
    {
        set { textBox3.Text = value; }
    }

    /// <summary>
    /// Shows the path the patterns give for the download folder, with the tokens' examples
    /// </summary>
    private void pattern_TextChanged(object sender, EventArgs e)
    {
        string path;
        try
        {
            path = Path.Combine(textBox3.Text, TemplateFormatDir, TemplateFormatFile);
        }
        catch (ArgumentException)
        {
            path = string.Empty;
        }
        for (int i = 0; i < _items.Length; i += 3)
            path = path.Replace(_items[i], _items[i + 2]);
        textBox4.Text = path;
    }

    private void InitializeComponent()
    {
        dataGridView1 = new DataGridView();
        column1 = new DataGridViewTextBoxColumn();
        column2 = new DataGridViewTextBoxColumn();
        column3 = new DataGridViewTextBoxColumn();
        label1 = new Label();
        textBox1 = new TextBox();
        label2 = new Label();
        textBox2 = new TextBox();
        label3 = new Label();
        textBox3 = new TextBox();
        label4 = new Label();
        textBox4 = new TextBox();
        panel1 = new Panel();
        button1 = new Button();
        button2 = new Button();
        ((ISupportInitialize)dataGridView1).BeginInit();
        panel1.SuspendLayout();
        SuspendLayout();
        // 
        // dataGridView1
        // 
        dataGridView1.AllowUserToAddRows = false;
        dataGridView1.AllowUserToDeleteRows = false;
        dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dataGridView1.Columns.AddRange(new DataGridViewColumn[] { column1, column2, column3 });
        dataGridView1.Location = new Point(12, 12);
        dataGridView1.ReadOnly = true;
        dataGridView1.RowHeadersVisible = false;
        dataGridView1.Size = new Size(400, 120);
        // 
        // column1
        // 
        column1.HeaderText = "Token";
        // 
        // column2
        // 
        column2.HeaderText = "Meaning";
        // 
        // column3
        // 
        column3.HeaderText = "Example";
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(12, 142);
        label1.Text = "Folder pattern:";
        // 
        // textBox1
        // 
        textBox1.Location = new Point(120, 139);
        textBox1.Size = new Size(292, 20);
        textBox1.TextChanged += pattern_TextChanged;
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new Point(12, 168);
        label2.Text = "File pattern:";
        // 
        // textBox2
        // 
        textBox2.Location = new Point(120, 165);
        textBox2.Size = new Size(292, 20);
        textBox2.TextChanged += pattern_TextChanged;
        // 
        // label3
        // 
        label3.AutoSize = true;
        label3.Location = new Point(12, 194);
        label3.Text = "Download folder:";
        // 
        // textBox3
        // 
        textBox3.Location = new Point(120, 191);
        textBox3.ReadOnly = true;
        textBox3.Size = new Size(292, 20);
        textBox3.TextChanged += pattern_TextChanged;
        // 
        // label4
        // 
        label4.AutoSize = true;
        label4.Location = new Point(12, 220);
        label4.Text = "Example path:";
        // 
        // textBox4
        // 
        textBox4.Location = new Point(120, 217);
        textBox4.ReadOnly = true;
        textBox4.Size = new Size(292, 20);
        // 
        // panel1
        // 
        panel1.Controls.Add(button1);
        panel1.Controls.Add(button2);
        panel1.Dock = DockStyle.Bottom;
        panel1.Location = new Point(0, 246);
        panel1.Size = new Size(424, 36);
        // 
        // button1
        // 
        button1.DialogResult = DialogResult.OK;
        button1.Location = new Point(256, 7);
        button1.Size = new Size(75, 23);
        button1.Text = "OK";
        // 
        // button2
        // 
        button2.DialogResult = DialogResult.Cancel;
        button2.Location = new Point(337, 7);
        button2.Size = new Size(75, 23);
        button2.Text = "Cancel";
        // 
        // DeviceSelectionForm
        // 
        AcceptButton = button1;
        CancelButton = button2;
        ClientSize = new Size(424, 282);
        Controls.Add(dataGridView1);
        Controls.Add(label1);
        Controls.Add(textBox1);
        Controls.Add(label2);
        Controls.Add(textBox2);
        Controls.Add(label3);
        Controls.Add(textBox3);
        Controls.Add(label4);
        Controls.Add(textBox4);
        Controls.Add(panel1);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Autosave format";
        ((ISupportInitialize)dataGridView1).EndInit();
        panel1.ResumeLayout(false);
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
