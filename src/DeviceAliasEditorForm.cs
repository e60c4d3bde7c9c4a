/*
 * Edits logger aliases. The constructor copies the store into a working list bound to the alias
 * grid, the caller supplies the known loggers through SetDevices, and the buttons add, rename or
 * remove entries in that copy. Choosing an alias lists its channels, and choosing a channel offers
 * its units. Only OK writes the working list back into the store and saves it; Cancel closes
 * through its DialogResult and the copy is dropped.
 */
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
    private Button okButton;
    private Button cancelButton;
    private DataGridView aliasGrid;
    private DataGridViewTextBoxColumn aliasColumn1;
    private DataGridViewTextBoxColumn aliasColumn2;
    private DataGridView deviceGrid;
    private Button addButton;
    private ComboBox unitComboBox;
    private Label unitLabel;
    private DataGridViewTextBoxColumn deviceColumn1;
    private DataGridViewTextBoxColumn deviceColumn2;
    private GroupBox loggerGroupBox;
    private GroupBox aliasGroupBox;
    private GroupBox unitGroupBox;
    private ListBox channelListBox;
    private Button renameButton;
    private Button removeButton;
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
        // Runs once after binding so the channel list and unit box match whichever alias row the
        // grid made current, or are empty and disabled when there is none.
        ShowChannels();
    }

    /// <summary>
    /// Lists the loggers that can be given an alias
    /// </summary>
    public void SetDevices(SortableBindingList<MiWiDevice> devices)
    {
        // The grid binds to the list itself, so later changes to it appear without calling this
        // again.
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

        // GetInputText returns trimmed text, so an alias of only spaces is refused too and a kept
        // alias has no outer spaces.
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
        // Add stays disabled while no logger row is current.
        addButton.Enabled = _selectedDevice != null;
    }

    /// <summary>
    /// Adds an alias for the selected logger, with its channels in their display units
    /// </summary>
    private void addButton_Click(object sender, EventArgs e)
    {
        if (_selectedDevice == null)
            return;

        // Serial numbers act as the key: a logger may have at most one alias in the working list.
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
        // New channels start in the base of each channel's current display unit, the same value
        // ShowUnits later matches against.
        alias.ChannelUnits = _selectedDevice.Channels.Select(channel => new ChannelUnit { ChannelName = channel.Name, DisplayUnit = channel.DisplayUnit.Base }).ToList();
        _aliases.Add(alias);
        // Making the new row current fires aliasGrid_SelectionChanged, which loads its channels.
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
        // ResetItem raises an item-changed event for that index so the bound grid redraws the new
        // name.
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
        // A null alias unbinds the list; ShowUnits then finds no selected channel and disables the
        // unit box.
        channelListBox.DataSource = alias == null ? null : alias.ChannelUnits;
        channelListBox.DisplayMember = "ChannelName";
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
        ChannelUnit channel = channelListBox.SelectedItem as ChannelUnit;
        unitComboBox.DataSource = channel == null ? null : channel.Units;
        unitComboBox.DisplayMember = "Label";
        if (channel != null)
            unitComboBox.SelectedItem = channel.Units.FirstOrDefault(unit => unit.Base == channel.DisplayUnit);
        unitComboBox.Enabled = channel != null;
    }

    private void channelListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        ShowUnits();
    }

    private void unitComboBox_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ChannelUnit channel = channelListBox.SelectedItem as ChannelUnit;
        if (channel != null && unitComboBox.SelectedItem != null)
            channel.SelectedUnit = (Unit)unitComboBox.SelectedItem;
    }

    /// <summary>
    /// Puts the edited aliases in the store and saves them
    /// </summary>
    private void okButton_Click(object sender, EventArgs e)
    {
        BindingList<DeviceAlias> store = DeviceAliasStore.GetDeviceAliases();
        // One reset after the rebuild lets the store's listeners see the whole change at once.
        store.RaiseListChangedEvents = false;
        // The store takes the working objects themselves, not copies; the next editor makes its
        // own copies in its constructor.
        store.Clear();
        foreach (DeviceAlias alias in _aliases)
            store.Add(alias);
        store.RaiseListChangedEvents = true;
        store.ResetBindings();
        DeviceAliasStore.Save();
        DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Lays out three group boxes side by side for loggers, aliases and channel units; both grids
    /// are read-only with single, full-row selection and columns bound by property name.
    /// </summary>
    private void InitializeComponent()
    {
        buttonPanel = new Panel();
        okButton = new Button();
        cancelButton = new Button();
        loggerGroupBox = new GroupBox();
        deviceGrid = new DataGridView();
        deviceColumn1 = new DataGridViewTextBoxColumn();
        deviceColumn2 = new DataGridViewTextBoxColumn();
        addButton = new Button();
        aliasGroupBox = new GroupBox();
        aliasGrid = new DataGridView();
        aliasColumn1 = new DataGridViewTextBoxColumn();
        aliasColumn2 = new DataGridViewTextBoxColumn();
        renameButton = new Button();
        removeButton = new Button();
        unitGroupBox = new GroupBox();
        channelListBox = new ListBox();
        unitLabel = new Label();
        unitComboBox = new ComboBox();
        buttonPanel.SuspendLayout();
        loggerGroupBox.SuspendLayout();
        ((ISupportInitialize)deviceGrid).BeginInit();
        aliasGroupBox.SuspendLayout();
        ((ISupportInitialize)aliasGrid).BeginInit();
        unitGroupBox.SuspendLayout();
        SuspendLayout();
        // 
        // buttonPanel
        // 
        buttonPanel.Controls.Add(okButton);
        buttonPanel.Controls.Add(cancelButton);
        buttonPanel.Dock = DockStyle.Bottom;
        buttonPanel.Location = new Point(0, 330);
        buttonPanel.Size = new Size(684, 36);
        // 
        // okButton
        // 
        okButton.Location = new Point(515, 7);
        okButton.Size = new Size(75, 23);
        okButton.Text = "OK";
        okButton.Click += okButton_Click;
        // 
        // cancelButton
        // 
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(597, 7);
        cancelButton.Size = new Size(75, 23);
        cancelButton.Text = "Cancel";
        // 
        // loggerGroupBox
        // 
        loggerGroupBox.Controls.Add(deviceGrid);
        loggerGroupBox.Controls.Add(addButton);
        loggerGroupBox.Location = new Point(12, 12);
        loggerGroupBox.Size = new Size(220, 312);
        loggerGroupBox.Text = "Loggers";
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
        // addButton
        // 
        addButton.Enabled = false;
        addButton.Location = new Point(6, 281);
        addButton.Size = new Size(208, 23);
        addButton.Text = "Add alias";
        addButton.Click += addButton_Click;
        // 
        // aliasGroupBox
        // 
        aliasGroupBox.Controls.Add(aliasGrid);
        aliasGroupBox.Controls.Add(renameButton);
        aliasGroupBox.Controls.Add(removeButton);
        aliasGroupBox.Location = new Point(238, 12);
        aliasGroupBox.Size = new Size(220, 312);
        aliasGroupBox.Text = "Aliases";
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
        // renameButton
        // 
        renameButton.Location = new Point(6, 281);
        renameButton.Size = new Size(100, 23);
        renameButton.Text = "Rename";
        renameButton.Click += renameButton_Click;
        // 
        // removeButton
        // 
        removeButton.Location = new Point(114, 281);
        removeButton.Size = new Size(100, 23);
        removeButton.Text = "Remove";
        removeButton.Click += removeButton_Click;
        // 
        // unitGroupBox
        // 
        unitGroupBox.Controls.Add(channelListBox);
        unitGroupBox.Controls.Add(unitLabel);
        unitGroupBox.Controls.Add(unitComboBox);
        unitGroupBox.Location = new Point(464, 12);
        unitGroupBox.Size = new Size(208, 312);
        unitGroupBox.Text = "Channel units";
        // 
        // channelListBox
        // 
        channelListBox.Location = new Point(6, 19);
        channelListBox.Size = new Size(196, 225);
        channelListBox.SelectedIndexChanged += channelListBox_SelectedIndexChanged;
        // 
        // unitLabel
        // 
        unitLabel.AutoSize = true;
        unitLabel.Location = new Point(6, 258);
        unitLabel.Text = "Display unit:";
        // 
        // unitComboBox
        // 
        unitComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        unitComboBox.Location = new Point(6, 281);
        unitComboBox.Size = new Size(196, 21);
        unitComboBox.SelectionChangeCommitted += unitComboBox_SelectionChangeCommitted;
        // 
        // DeviceAliasEditorForm
        // 
        AcceptButton = okButton;
        CancelButton = cancelButton;
        ClientSize = new Size(684, 366);
        Controls.Add(loggerGroupBox);
        Controls.Add(aliasGroupBox);
        Controls.Add(unitGroupBox);
        Controls.Add(buttonPanel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Device aliases";
        buttonPanel.ResumeLayout(false);
        loggerGroupBox.ResumeLayout(false);
        ((ISupportInitialize)deviceGrid).EndInit();
        aliasGroupBox.ResumeLayout(false);
        ((ISupportInitialize)aliasGrid).EndInit();
        unitGroupBox.ResumeLayout(false);
        unitGroupBox.PerformLayout();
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
