using System.ComponentModel;
using System.Windows.Forms;
using MadgeTech;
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

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
