/*
 * A fixed, read-only text viewer; its OK button both accepts and cancels.
 */
using System.Windows.Forms;

public sealed partial class TextViewerForm : Form
{
    public TextViewerForm()
    {
        InitializeComponent();
    }
}
