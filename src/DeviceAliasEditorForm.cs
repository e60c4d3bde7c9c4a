using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VelleNix;
using VelleNix.Units;
using CalvaRa;

public sealed class DeviceAliasEditorForm : Form
{
    private IContainer components;
    private Panel buttonPanel;
    private Button button1;
    private Button button2;
    private DataGridView aliasGrid;
    private DataGridViewTextBoxColumn aliasColumn1;
    private DataGridViewTextBoxColumn aliasColumn2;
    private DataGridView deviceGrid;
    private Button button3;
    private ComboBox comboBox1;
    private Label label1;
    private DataGridViewTextBoxColumn deviceColumn1;
    private DataGridViewTextBoxColumn deviceColumn2;
    private GroupBox groupBox1;
    private GroupBox groupBox2;
    private GroupBox groupBox3;
    private ListBox listBox1;
    private Button button4;
    private Button button5;
    private MiWiDevice _selectedDevice;
    private BindingList<DeviceAlias> _aliases;
    private SortableBindingList<MiWiDevice> _devices;

    /// <summary>
    /// Edits a working copy of the stored aliases; OK puts it in the store
    /// </summary>
    public DeviceAliasEditorForm()
    {
        InitializeComponent();

        _aliases = new BindingList<DeviceAlias>();
        foreach (DeviceAlias alias in DeviceAliasStore.GetAliases())
        {
            DeviceAlias copy = alias.Clone();
            // Clone shares the channel units; the copy gets its own so Cancel drops unit changes.
            copy.ChannelUnits = alias.ChannelUnits.Select(unit => new ChannelUnit { ChannelName = unit.ChannelName, DisplayUnit = unit.DisplayUnit }).ToList();
            _aliases.Add(copy);
        }
        aliasGrid.DataSource = _aliases;
        ShowChannels();
    }

    /// <summary>
    /// Lists the loggers that can be given an alias
    /// </summary>
    public void SetDevices(SortableBindingList<MiWiDevice> devices)
    {
        _devices = devices;
        deviceGrid.DataSource = _devices;
    }

    private DeviceAlias GetSelectedAlias()
    {
        return aliasGrid.CurrentRow == null ? null : aliasGrid.CurrentRow.DataBoundItem as DeviceAlias;
    }

    /// <summary>
    /// Asks for an alias; an empty one is refused
    /// </summary>
    private string AskAlias(string title)
    {
        TextInputDialog dialog = new TextInputDialog("Alias:", title);
        if (dialog.ShowDialog(this) != DialogResult.OK)
            return null;

        if (dialog.GetInputText() == string.Empty)
        {
            MessageBox.Show(this, "An alias cannot be empty.", title);
            return null;
        }
        return dialog.GetInputText();
    }

    private void deviceGrid_SelectionChanged(object sender, EventArgs e)
    {
        _selectedDevice = deviceGrid.CurrentRow == null ? null : deviceGrid.CurrentRow.DataBoundItem as MiWiDevice;
        button3.Enabled = _selectedDevice != null;
    }

    /// <summary>
    /// Adds an alias for the selected logger, with its channels in their display units
    /// </summary>
    private void addButton_Click(object sender, EventArgs e)
    {
        if (_selectedDevice == null)
            return;

        if (_aliases.Any(item => item.SerialNumber == _selectedDevice.SerialNumber))
        {
            MessageBox.Show(this, "This logger already has an alias.", Text);
            return;
        }

        string text = AskAlias("Add alias");
        if (text == null)
            return;

        DeviceAlias alias = new DeviceAlias();
        alias.SerialNumber = _selectedDevice.SerialNumber;
        alias.Alias = text;
        alias.ChannelUnits = _selectedDevice.Channels.Select(channel => new ChannelUnit { ChannelName = channel.Name, DisplayUnit = channel.DisplayUnit.Base }).ToList();
        _aliases.Add(alias);
        aliasGrid.CurrentCell = aliasGrid.Rows[_aliases.IndexOf(alias)].Cells[0];
    }

    private void renameButton_Click(object sender, EventArgs e)
    {
        DeviceAlias alias = GetSelectedAlias();
        if (alias == null)
            return;

        string text = AskAlias("Rename alias");
        if (text == null)
            return;

        alias.Alias = text;
        _aliases.ResetItem(_aliases.IndexOf(alias));
    }

    private void removeButton_Click(object sender, EventArgs e)
    {
        DeviceAlias alias = GetSelectedAlias();
        if (alias != null)
            _aliases.Remove(alias);
    }

    /// <summary>
    /// Lists the channels of the selected alias
    /// </summary>
    private void ShowChannels()
    {
        DeviceAlias alias = GetSelectedAlias();
        listBox1.DataSource = alias == null ? null : alias.ChannelUnits;
        listBox1.DisplayMember = "ChannelName";
        ShowUnits();
    }

    private void aliasGrid_SelectionChanged(object sender, EventArgs e)
    {
        ShowChannels();
    }

    /// <summary>
    /// Offers the units the selected channel converts to
    /// </summary>
    private void ShowUnits()
    {
        ChannelUnit channel = listBox1.SelectedItem as ChannelUnit;
        comboBox1.DataSource = channel == null ? null : channel.Units;
        comboBox1.DisplayMember = "Label";
        if (channel != null)
            comboBox1.SelectedItem = channel.Units.FirstOrDefault(unit => unit.Base == channel.DisplayUnit);
        comboBox1.Enabled = channel != null;
    }

    private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
        ShowUnits();
    }

    private void comboBox1_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ChannelUnit channel = listBox1.SelectedItem as ChannelUnit;
        if (channel != null && comboBox1.SelectedItem != null)
            channel.SelectedUnit = (Unit)comboBox1.SelectedItem;
    }

    /// <summary>
    /// Puts the edited aliases in the store and saves them
    /// </summary>
    private void okButton_Click(object sender, EventArgs e)
    {
        BindingList<DeviceAlias> store = DeviceAliasStore.GetDeviceAliases();
        // One reset after the rebuild lets the store's listeners see the whole change at once.
        store.RaiseListChangedEvents = false;
        store.Clear();
        foreach (DeviceAlias alias in _aliases)
            store.Add(alias);
        store.RaiseListChangedEvents = true;
        store.ResetBindings();
        DeviceAliasStore.Save();
        DialogResult = DialogResult.OK;
    }

    private void InitializeComponent()
    {
        buttonPanel = new Panel();
        button1 = new Button();
        button2 = new Button();
        groupBox1 = new GroupBox();
        deviceGrid = new DataGridView();
        deviceColumn1 = new DataGridViewTextBoxColumn();
        deviceColumn2 = new DataGridViewTextBoxColumn();
        button3 = new Button();
        groupBox2 = new GroupBox();
        aliasGrid = new DataGridView();
        aliasColumn1 = new DataGridViewTextBoxColumn();
        aliasColumn2 = new DataGridViewTextBoxColumn();
        button4 = new Button();
        button5 = new Button();
        groupBox3 = new GroupBox();
        listBox1 = new ListBox();
        label1 = new Label();
        comboBox1 = new ComboBox();
        buttonPanel.SuspendLayout();
        groupBox1.SuspendLayout();
        ((ISupportInitialize)deviceGrid).BeginInit();
        groupBox2.SuspendLayout();
        ((ISupportInitialize)aliasGrid).BeginInit();
        groupBox3.SuspendLayout();
        SuspendLayout();
        // 
        // buttonPanel
        // 
        buttonPanel.Controls.Add(button1);
        buttonPanel.Controls.Add(button2);
        buttonPanel.Dock = DockStyle.Bottom;
        buttonPanel.Location = new Point(0, 330);
        buttonPanel.Size = new Size(684, 36);
        // 
        // button1
        // 
        button1.Location = new Point(515, 7);
        button1.Size = new Size(75, 23);
        button1.Text = "OK";
        button1.Click += okButton_Click;
        // 
        // button2
        // 
        button2.DialogResult = DialogResult.Cancel;
        button2.Location = new Point(597, 7);
        button2.Size = new Size(75, 23);
        button2.Text = "Cancel";
        // 
        // groupBox1
        // 
        groupBox1.Controls.Add(deviceGrid);
        groupBox1.Controls.Add(button3);
        groupBox1.Location = new Point(12, 12);
        groupBox1.Size = new Size(220, 312);
        groupBox1.Text = "Loggers";
        // 
        // deviceGrid
        // 
        deviceGrid.AllowUserToAddRows = false;
        deviceGrid.AllowUserToDeleteRows = false;
        deviceGrid.AutoGenerateColumns = false;
        deviceGrid.Columns.AddRange(new DataGridViewColumn[] { deviceColumn1, deviceColumn2 });
        deviceGrid.Location = new Point(6, 19);
        deviceGrid.MultiSelect = false;
        deviceGrid.ReadOnly = true;
        deviceGrid.RowHeadersVisible = false;
        deviceGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        deviceGrid.Size = new Size(208, 256);
        deviceGrid.SelectionChanged += deviceGrid_SelectionChanged;
        // 
        // deviceColumn1
        // 
        deviceColumn1.DataPropertyName = "ID";
        deviceColumn1.HeaderText = "ID";
        // 
        // deviceColumn2
        // 
        deviceColumn2.DataPropertyName = "SerialNumber";
        deviceColumn2.HeaderText = "Serial";
        // 
        // button3
        // 
        button3.Enabled = false;
        button3.Location = new Point(6, 281);
        button3.Size = new Size(208, 23);
        button3.Text = "Add alias";
        button3.Click += addButton_Click;
        // 
        // groupBox2
        // 
        groupBox2.Controls.Add(aliasGrid);
        groupBox2.Controls.Add(button4);
        groupBox2.Controls.Add(button5);
        groupBox2.Location = new Point(238, 12);
        groupBox2.Size = new Size(220, 312);
        groupBox2.Text = "Aliases";
        // 
        // aliasGrid
        // 
        aliasGrid.AllowUserToAddRows = false;
        aliasGrid.AllowUserToDeleteRows = false;
        aliasGrid.AutoGenerateColumns = false;
        aliasGrid.Columns.AddRange(new DataGridViewColumn[] { aliasColumn1, aliasColumn2 });
        aliasGrid.Location = new Point(6, 19);
        aliasGrid.MultiSelect = false;
        aliasGrid.ReadOnly = true;
        aliasGrid.RowHeadersVisible = false;
        aliasGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        aliasGrid.Size = new Size(208, 256);
        aliasGrid.SelectionChanged += aliasGrid_SelectionChanged;
        // 
        // aliasColumn1
        // 
        aliasColumn1.DataPropertyName = "SerialNumber";
        aliasColumn1.HeaderText = "Serial";
        // 
        // aliasColumn2
        // 
        aliasColumn2.DataPropertyName = "Alias";
        aliasColumn2.HeaderText = "Alias";
        // 
        // button4
        // 
        button4.Location = new Point(6, 281);
        button4.Size = new Size(100, 23);
        button4.Text = "Rename";
        button4.Click += renameButton_Click;
        // 
        // button5
        // 
        button5.Location = new Point(114, 281);
        button5.Size = new Size(100, 23);
        button5.Text = "Remove";
        button5.Click += removeButton_Click;
        // 
        // groupBox3
        // 
        groupBox3.Controls.Add(listBox1);
        groupBox3.Controls.Add(label1);
        groupBox3.Controls.Add(comboBox1);
        groupBox3.Location = new Point(464, 12);
        groupBox3.Size = new Size(208, 312);
        groupBox3.Text = "Channel units";
        // 
        // listBox1
        // 
        listBox1.Location = new Point(6, 19);
        listBox1.Size = new Size(196, 225);
        listBox1.SelectedIndexChanged += listBox1_SelectedIndexChanged;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(6, 258);
        label1.Text = "Display unit:";
        // 
        // comboBox1
        // 
        comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBox1.Location = new Point(6, 281);
        comboBox1.Size = new Size(196, 21);
        comboBox1.SelectionChangeCommitted += comboBox1_SelectionChangeCommitted;
        // 
        // DeviceAliasEditorForm
        // 
        AcceptButton = button1;
        CancelButton = button2;
        ClientSize = new Size(684, 366);
        Controls.Add(groupBox1);
        Controls.Add(groupBox2);
        Controls.Add(groupBox3);
        Controls.Add(buttonPanel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Device aliases";
        buttonPanel.ResumeLayout(false);
        groupBox1.ResumeLayout(false);
        ((ISupportInitialize)deviceGrid).EndInit();
        groupBox2.ResumeLayout(false);
        ((ISupportInitialize)aliasGrid).EndInit();
        groupBox3.ResumeLayout(false);
        groupBox3.PerformLayout();
        ResumeLayout(false);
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
