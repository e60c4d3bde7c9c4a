using System.ComponentModel;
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

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
