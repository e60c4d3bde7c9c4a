using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VelleNix;
using VelleNix.Communications;

/// <summary>
/// The harness's main window for the status, tools and dialogs tests: it selects rows as a mouse
/// would, and on closing takes the window off the SDK's static events, so that the next window
/// hears of its station
/// </summary>
internal sealed class StationWindow : IDisposable
{
    internal readonly MainFormHarness Main;

    internal StationWindow(bool withStation = true, bool withPackets = false)
    {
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
        Select();
        Main.Dispose();
        CommManager.InterfaceAttached -= Handler<DeviceProviderChangedDelegate>("CommManager_InterfaceAttached");
        CommManager.ExceptionThrown -= Handler<IDeviceProviderExceptionEventHandler>("CommManager_ExceptionThrown");
        DebugOut.DebugStringOut -= Handler<DebugOut.GenericStringDelegate>("DebugOut_DebugStringOut");
    }

    private T Handler<T>(string method) where T : class
    {
        return Delegate.CreateDelegate(typeof(T), Form, typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)) as T;
    }
}
