using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
public sealed class CheckBoxHost : ToolStripControlHost
{
    FlowLayoutPanel panel;

    /// <summary>
    /// Both start checked; the click handlers keep at least one of them checked.
    /// </summary>
    CheckBox stopOnFull = new CheckBox(), startInProject = new CheckBox();

    event System.EventHandler OptionsChanged;
    event System.EventHandler OkClick;

    public CheckBoxHost()
        : base(new System.Windows.Forms.FlowLayoutPanel())
    {
        panel = (System.Windows.Forms.FlowLayoutPanel)Control;
        panel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
        System.Windows.Forms.Padding no = new Padding() { All = 0 };
        int w = 110;
        int min = 110;

        panel.Width = min;
        stopOnFull.Width = min;
        startInProject.Width = w;
        stopOnFull.Font = startInProject.Font = new System.Drawing.Font("Segoe UI", 8.25F);
        stopOnFull.Height = startInProject.Height = 17;
        stopOnFull.Margin = startInProject.Margin = no;
        stopOnFull.Padding = startInProject.Padding = no;
        stopOnFull.Checked = startInProject.Checked = true;
        stopOnFull.Text = "Stop On Full";
        startInProject.Text = "Start In Project";

        panel.Margin = no;
        no = new Padding { Left = 5, Right = 5 };
        panel.Padding = no;

        panel.BackColor = System.Drawing.Color.Transparent;
        panel.Controls.Add(stopOnFull);
        panel.Controls.Add(startInProject);

        stopOnFull.MouseHover += StopOnFull_MouseHover;
        stopOnFull.Click += StopOnFull_Click;
        // Both boxes forward hover to the host item's own MouseHover.
        startInProject.MouseHover += StopOnFull_MouseHover;
        startInProject.Click += StartInProject_Click;
    }

    public void AddHoverHandler(System.EventHandler handler)
    {
        // Despite the name, this subscribes to the event raised when Stop On Full is clicked.
        OptionsChanged += handler;
    }

    public void RemoveHoverHandler(System.EventHandler handler)
    {
        OptionsChanged -= handler;
    }

    public void AddClickHandler(System.EventHandler handler)
    {
        // Subscribes to the event raised when Start In Project is clicked.
        OkClick += handler;
    }

    public void RemoveClickHandler(System.EventHandler handler)
    {
        OkClick -= handler;
    }

    public bool IsFirstChecked()
    {
        return stopOnFull.Checked;
    }

    public void SetFirstChecked(bool val)
    {
        stopOnFull.Checked = val;
    }

    public bool IsSecondChecked()
    {
        return startInProject.Checked;
    }

    public void SetSecondChecked(bool val)
    {
        startInProject.Checked = val;
    }

    #region Private Methods

    private void StartInProject_Click(object sender, EventArgs e)
    {
        // Unchecking this box when the other is clear re-checks Stop On Full, so both are never
        // clear together.
        if (!stopOnFull.Checked && !startInProject.Checked) { stopOnFull.Checked = true; }
        CancelButton_Click(sender, e);
    }


    private void StopOnFull_Click(object sender, EventArgs e)
    {
        // Mirror rule: clearing both re-checks Start In Project.
        if (!stopOnFull.Checked && !startInProject.Checked) { startInProject.Checked = true; }
        OkButton_Click(sender, e);
    }

    private void StopOnFull_MouseHover(object sender, EventArgs e)
    {
        OnMouseHover(e);
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
        OptionsChanged?.Invoke(sender, e);
    }

    private void CancelButton_Click(object sender, EventArgs e)
    {
        OkClick?.Invoke(sender, e);
    }

    #endregion Private Methods
}
