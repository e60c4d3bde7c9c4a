using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VelleNix;
using VelleNix.Communications;

/// <summary>
/// The harness's main window for the status, tools and dialogs tests: it selects rows as a mouse
/// would, and takes closed windows off the SDK's static events, so that a new window hears of its
/// station (a closed one that throws first keeps the others from hearing)
/// </summary>
internal sealed class StationWindow : IDisposable
{
    internal readonly MainFormHarness Main;

    internal StationWindow(bool withStation = true, bool withPackets = false)
    {
        DropClosedWindows();
        Main = new MainFormHarness(withStation, withPackets);
    }

    internal MainForm Form
    {
        get { return Main.Form; }
    }

    /// <summary>
    /// Selects the rows of the given loggers with the left button down, so the grid keeps them
    /// </summary>
    internal void Select(params string[] serialNumbers)
    {
        FieldInfo leftMouseDown = typeof(SelectionAwareGrid).GetField("_leftMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
        leftMouseDown.SetValue(Main.Grid, true);
        Main.Grid.ClearSelection();
        foreach (DataGridViewRow row in Main.Grid.Rows)
            row.Selected = serialNumbers.Contains(((MiWiDevice)row.DataBoundItem).SerialNumber);
        leftMouseDown.SetValue(Main.Grid, false);
    }

    /// <summary>
    /// Calls a private handler of the main window
    /// </summary>
    internal object Click(string handler)
    {
        return TestSupport.Call(Form, handler, null, EventArgs.Empty);
    }

    public void Dispose()
    {
        // Mono keeps a selected row in the grid's selection after the row is gone: closing with
        // a selection throws.
        if (!Form.IsDisposed)
            Select();
        Main.Dispose();
        DropClosedWindows();
    }

    private static void DropClosedWindows()
    {
        foreach (FieldInfo field in new[] { typeof(CommManager).GetField("InterfaceAttached", BindingFlags.Static | BindingFlags.NonPublic),
            typeof(CommManager).GetField("ExceptionThrown", BindingFlags.Static | BindingFlags.NonPublic), typeof(DebugOut).GetField("DebugStringOut", BindingFlags.Static | BindingFlags.NonPublic) })
        {
            Delegate handlers = (Delegate)field.GetValue(null);
            foreach (Delegate handler in handlers == null ? new Delegate[0] : handlers.GetInvocationList())
                if (handler.Target is Form && ((Form)handler.Target).IsDisposed)
                    handlers = Delegate.Remove(handlers, handler);
            field.SetValue(null, handlers);
        }
    }
}
