/*
 * Hosts two stacked check boxes as a single ToolStrip item. Both boxes start checked, and clicking
 * either one keeps at least one of them checked. Each click is then reported through its own
 * event, which callers subscribe to with the Add/Remove methods. Hovering over either box raises
 * the host item's own MouseHover event.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
public sealed class CheckBoxHost : ToolStripControlHost
{
    /// <summary>
    /// Typed reference to the panel handed to the base constructor. It holds both check boxes.
    /// </summary>
    FlowLayoutPanel panel;

    CheckBox stopOnFull = new CheckBox(), startInProject = new CheckBox();

    event System.EventHandler FirstClick;
    event System.EventHandler SecondClick;

    public CheckBoxHost()
        : base(new System.Windows.Forms.FlowLayoutPanel())
    {
        // The base class stores the hosted control as Control. The cast recovers the
        // FlowLayoutPanel created in the base call.
        panel = (System.Windows.Forms.FlowLayoutPanel)Control;
        panel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
        // One zero padding value, reused below for the margins and padding of both boxes and the
        // panel's margin.
        System.Windows.Forms.Padding noPadding = new Padding() { All = 0 };

        panel.Width = 110;
        stopOnFull.Width = 110;
        startInProject.Width = 110;
        stopOnFull.Font = startInProject.Font = new System.Drawing.Font("Segoe UI", 8.25F);
        stopOnFull.Height = startInProject.Height = 17;
        stopOnFull.Margin = startInProject.Margin = noPadding;
        stopOnFull.Padding = startInProject.Padding = noPadding;
        // Both boxes start checked, so the rule that at least one stays checked holds from the
        // start.
        stopOnFull.Checked = startInProject.Checked = true;
        stopOnFull.Text = "Stop On Full";
        startInProject.Text = "Start In Project";

        panel.Margin = noPadding;
        panel.Padding = new Padding { Left = 5, Right = 5 };

        panel.BackColor = System.Drawing.Color.Transparent;
        panel.Controls.Add(stopOnFull);
        panel.Controls.Add(startInProject);

        stopOnFull.MouseHover += CheckBox_MouseHover;
        stopOnFull.Click += StopOnFull_Click;
        startInProject.MouseHover += CheckBox_MouseHover;
        startInProject.Click += StartInProject_Click;
    }

    /// <summary>
    /// The events are private, so these Add/Remove pairs are the only way outside code can
    /// subscribe.
    /// </summary>
    public void AddFirstClickHandler(System.EventHandler handler)
    {
        FirstClick += handler;
    }

    public void RemoveFirstClickHandler(System.EventHandler handler)
    {
        FirstClick -= handler;
    }

    public void AddSecondClickHandler(System.EventHandler handler)
    {
        SecondClick += handler;
    }

    public void RemoveSecondClickHandler(System.EventHandler handler)
    {
        SecondClick -= handler;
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

    /// <summary>
    /// WinForms toggles Checked before raising Click, so the test sees the new state. For example,
    /// if Stop On Full is already off and the user clears Start In Project, Stop On Full is
    /// re-checked before SecondClick fires.
    /// </summary>
    private void StartInProject_Click(object sender, EventArgs e)
    {
        if (!stopOnFull.Checked && !startInProject.Checked) { stopOnFull.Checked = true; }
        OnSecondClick(sender, e);
    }


    private void StopOnFull_Click(object sender, EventArgs e)
    {
        // Mirror of the rule above. Clearing Stop On Full while Start In Project is off turns
        // Start In Project back on.
        if (!stopOnFull.Checked && !startInProject.Checked) { startInProject.Checked = true; }
        OnFirstClick(sender, e);
    }

    private void CheckBox_MouseHover(object sender, EventArgs e)
    {
        // Forwards hover from either child box to the ToolStripItem's MouseHover, passing the
        // child's event args.
        OnMouseHover(e);
    }

    private void OnFirstClick(object sender, EventArgs e)
    {
        // Nothing happens when there are no subscribers. The sender passed on is the clicked
        // CheckBox, not this host.
        FirstClick?.Invoke(sender, e);
    }

    private void OnSecondClick(object sender, EventArgs e)
    {
        SecondClick?.Invoke(sender, e);
    }

    #endregion Private Methods
}
