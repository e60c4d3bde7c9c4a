/*
 * A Windows Forms window that lists the beacons known to a chosen MiWiManager in a grid and sends
 * commands to them from a context menu and buttons. Choosing a manager in the combo box rebinds
 * the grid to that manager's NetworkBeacons and moves the packet receiver registration from the
 * previously chosen manager to the new one. Choosing a single grid row fills the info box with
 * devices on the same network and shows the per-beacon tab with that beacon's stored routes.
 * Helpers such as Pinger, TraceRouter, RREPGetter, NetBootloader, BinaryTx and BinaryRx report
 * through completion handlers, which marshal to the UI thread before appending to the output box.
 * The tree scan runs on a thread-pool thread, waits on trace and ping helpers in turn, and
 * collects per-beacon results in a thread-static dictionary before printing a summary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using VelleNix;
using VelleNix.Communications;
using VelleNix.Communications.MiWi;
using MTCommon.Extensions;

/// <summary>
/// Built with a shared list of managers; the form keeps that same list instance as the combo box's
/// data source, so managers added to it later appear through data binding.
/// </summary>
public sealed class NetworkDiagnosticsForm : Form
{
    /// <summary>
    /// The constructor's list, bound directly to cbComPort.
    /// </summary>
    BindingList<MiWiManager> AvailableManagers;

    /// <summary>
    /// Second page of the tab control, the routes page in the designer code. Its title is rewritten
    /// to the selected beacon's address, and while it is removed from TabPages this field is the
    /// only reference to it.
    /// </summary>
    TabPage SpecificBeaconTab;

    #region designer fields

    /// <summary>
    /// Container that owns contextMenuStrip1, so Dispose releases the menu with it.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private ComboBox cbComPort;
    private Label label6;
    private ContextMenuStrip contextMenuStrip1;
    private ToolStripMenuItem buzzerToolStripMenuItem;
    /// <summary>
    /// Shown as "Reset Device". Its handler calls KillRFC1000 for every selected row, while
    /// killToolStripMenuItem sends a fixed byte sequence to the first selected row only.
    /// </summary>
    private ToolStripMenuItem kill;
    private Button btnGetNetworkBeacons;
    private CheckBox cbNetworkBeaconsAutoSize;
    private ToolStripMenuItem pingBeaconToolStripMenuItem;
    private GroupBox groupBox1;
    private TextBox txtBeaconText;
    private GroupBox groupBox2;
    private TextBox txtOutputText;
    private ToolStripMenuItem pingDevicesToolStripMenuItem;
    private ToolStripMenuItem traceRouteToolStripMenuItem;
    private ToolStripMenuItem sendMessageToolStripMenuItem;
    private TabControl tabControl;
    private TabPage networkBeaconsTab;
    private DataGridView dgvBeaconList;
    private TabPage routesTab;
    private Button btnGetRREP;
    private TextBox txtRoutesText1;
    private ToolStripMenuItem lEDAndBuzzerToolStripMenuItem;
    private ToolStripMenuItem bootloadToolStripMenuItem;
    /// <summary>
    /// Shares pingBeacon_Click with pingBeaconToolStripMenuItem, so both menu items do the same
    /// thing.
    /// </summary>
    private ToolStripMenuItem pingRFC1000DevicesToolStripMenuItem;
    private ToolStripMenuItem dataCollectionTypeToolStripMenuItem;
    private ToolStripMenuItem sht1xModuleToolStripMenuItem;
    private Button btnTimestamp;
    private TextBox txtTimestamp;
    /// <summary>
    /// Labelled "Presenter Mode" in the designer code, but its handler calls ResetRoutes on the
    /// selected manager.
    /// </summary>
    private Button btnClearRoutes;
    /// <summary>
    /// Broadcasts the same two bytes that btnBroadcastKillCommand_Click sends.
    /// </summary>
    private Button btnReset;
    private ToolStripMenuItem killToolStripMenuItem;
    private ToolStripMenuItem pingToolStripMenuItem;
    private Button btnTreeScan2;
    private Button button1;
    private ToolStripMenuItem sht1xTempHumidToolStripMenuItem;

    #endregion

    #region constructor

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="managers"></param>
    internal NetworkDiagnosticsForm(BindingList<MiWiManager> managers)
    {
        // Creates every control and wires the event handlers, including SelectedIndexChanged, so
        // it must run before any field below is touched.
        InitializeComponent();

        this.AvailableManagers = managers;

        // The page is captured while it is still in the control. The selection handler removes it
        // and needs this reference to add it back; binding the list below can already run it.
        SpecificBeaconTab = tabControl.TabPages[1];

        // Binding a non-empty list can select the first item and raise SelectedIndexChanged, and
        // that handler binds the grid and registers the packet receiver.
        this.cbComPort.DataSource = this.AvailableManagers;
        // With an empty list nothing gets selected and SelectedManager stays null. Many handlers
        // below call members on it without a check, so they rely on a manager being selected.
        if (cbComPort.Items.Count > 0)
            cbComPort.SelectedIndex = 0;

        // The designer leaves the box unchecked, so this raises CheckedChanged and the grid starts
        // out sizing columns to their cells.
        cbNetworkBeaconsAutoSize.Checked = true;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Null when nothing is selected or when the selected item is not a MiWiManager.
    /// </summary>
    private MiWiManager SelectedManager
    {
        get { return this.cbComPort.SelectedItem as MiWiManager; }
    }

    #endregion

    #region Beacon TAB

    /// <summary>
    /// Reads a file offer from the payload. Byte 1 holds the name length n, the next n bytes hold
    /// the name, and an Int32 length follows; byte 0 is not read. Payloads that are too short and
    /// negative lengths are dropped without any message.
    /// </summary>
    internal void PromptBinaryReceive(RxPacket packet)
    {
        byte[] payload = packet.Payload;
        // A payload of 0 or 1 bytes has no name-length byte.
        if (payload == null || payload.Length < 2)
            return;

        int nameLength = payload[1];
        // Checks for room for two leading bytes, the name and four bytes of Int32. For example, n
        // = 5 needs at least 11 bytes: the name in bytes 2 to 6 and the length in bytes 7 to 10.
        if (payload.Length < nameLength + 2 + sizeof(int))
            return;

        // Takes exactly nameLength bytes starting at offset 2 and turns them into text with the
        // GetString extension.
        string filename = payload.ToList().GetRange(2, nameLength).ToArray().GetString();
        // BitConverter reads the bytes in the machine's byte order.
        int length = BitConverter.ToInt32(payload, nameLength + 2);
        if (length < 0)
            return;

        // Asks before any transfer starts; only a Yes answer creates a receiver.
        var dr = MessageBox.Show(string.Format(Strings.BeaconCommentText, filename, length, packet.Address), Strings.BeaconCommentTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (dr == DialogResult.Yes)
        {
            // The receiver uses whichever manager is selected now. rx_Completed later saves what
            // it collected.
            BinaryRx rx = new BinaryRx(this.SelectedManager, packet.Address, filename, length, new EventHandler(rx_Completed));
            // Progress goes to the object-sender overload of DisplayOutputString, which prints the
            // sender as text when it is a string.
            rx.TextOutput += new EventHandler(DisplayOutputString);
            rx.Start();
        }
    }

    /// <summary>
    /// Rebinds only when the selection moves to a different manager or the grid has never been
    /// bound, so picking the same item again keeps the binding and the registration. _LastManager
    /// is updated on every non-null selection.
    /// </summary>
    private void cbComPort_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A null selection, as with an empty list, leaves both the grid and the registration as
        // they are.
        if (SelectedManager != null)
        {
            // On the first call _LastManager and DataSource are both null, so the grid binds.
            // Moving from manager A to B rebinds because A differs from B.
            if ((_LastManager != null && _LastManager != SelectedManager) || dgvBeaconList.DataSource == null)
            {
                dgvBeaconList.DataSource = SelectedManager.NetworkBeacons;

                if (_LastManager != null)
                    _LastManager.DeRegisterPacketReceiver(new PacketReceivedEvent(WillowTag_PacketReceivedEvent));
                // PacketDirection limits delivery to WillowTagPacket commands.
                SelectedManager.RegisterPacketReceiver(new PacketDirection(new PacketReceivedEvent(WillowTag_PacketReceivedEvent), MiWiCommands.WillowTagPacket));
            }
            _LastManager = SelectedManager;
        }
    }

    /// <summary>
    /// The manager calls this for WillowTag packets. Off the UI thread, Invoke blocks the calling
    /// thread until the UI thread has run the same method.
    /// </summary>
    void WillowTag_PacketReceivedEvent(object sender, System.EventArgs e)
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new MethodInvoker(delegate { WillowTag_PacketReceivedEvent(sender, e); }));
        }
    }

    /// <summary>
    /// When checked, columns fit their cell contents, not counting headers, and the grid grows to
    /// fit. When unchecked, columns share the grid width and AutoSize is off.
    /// </summary>
    private void cbNetworkBeaconsAutoSize_CheckedChanged(object sender, EventArgs e)
    {

        if (cbNetworkBeaconsAutoSize.Checked)
            this.dgvBeaconList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader;
        else
            this.dgvBeaconList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

        this.dgvBeaconList.AutoSize = cbNetworkBeaconsAutoSize.Checked;
    }

    /// <summary>
    /// Runs on every selection change, including changes from rebinding or from a right click.
    /// </summary>
    private void dgvNetworkBeaconList_SelectionChanged(object sender, EventArgs e)
    {
        RFC1000Beacon beaconItem = null;
        DataGridViewSelectedRowCollection selectedRows = dgvBeaconList.SelectedRows;

        // MultiSelect is off in the designer, so zero rows is the usual case that reaches this
        // branch.
        if (selectedRows.Count != 1)
        {
            tabControl.TabPages.Remove(SpecificBeaconTab);
            return;
        }

        // Rows of the bound NetworkBeacons list are expected to hold RFC1000Beacon items.
        beaconItem = selectedRows[0].DataBoundItem as RFC1000Beacon;
        MiWiAddressStruct addr = beaconItem.Address;

        txtBeaconText.Text = string.Empty;

        // A device matches when its short address has the same high byte as the beacon's and its
        // PANID is equal. For example, 0x0102 and 0x01FF share high byte 0x01, while 0x0201 does
        // not. Each match appends "serial, address, ID; ".
        foreach (VelleNix.MiWiDevice item in SelectedManager.Devices)
        {
            if ((item.MyAddress.ShortAddress & 0xFF00) == (addr.ShortAddress & 0xFF00))
            {
                // find same network
                if (item.MyAddress.PANID == addr.PANID)
                {
                    txtBeaconText.Text += item.SerialNumber + ", " + item.MyAddress.ToString() + ", " + item.ID + "; ";
                }
            }
        }

        SpecificBeaconTab.Text = beaconItem.Address.ToString() + " Beacon";

        // The check stops the page from being added twice when the selection moves from one row to
        // another.
        if (!tabControl.TabPages.Contains(SpecificBeaconTab))
            tabControl.TabPages.Add(SpecificBeaconTab);

        // Shows RREPs already stored on the beacon; nothing is sent to the network.
        ShowRoutes(beaconItem);
    }


    /// <summary>
    /// Starts one Pinger per selected row, each reporting to Ping_Completed. Rows whose bound item
    /// is not a beacon are skipped.
    /// </summary>
    private void pingBeacon_Click(object sender, EventArgs e)
    {
        foreach (DataGridViewRow row in dgvBeaconList.SelectedRows)
        {
            RFC1000Beacon bcn = row.DataBoundItem as RFC1000Beacon;
            if (bcn == null)
                continue;

            Pinger pinger = new Pinger(bcn.Address, SelectedManager, new EventHandler(Ping_Completed));
            pinger.Start();
        }
    }

      /// <summary>
      /// May be raised off the UI thread, so it re-invokes itself there and returns. On success it
      /// prints the recipient and the transit time in milliseconds; on failure it prints only the
      /// recipient.
      /// </summary>
      private void Ping_Completed(object sender, System.EventArgs e)
      {
          if (this.InvokeRequired)
          {
              this.Invoke(new MethodInvoker(delegate { Ping_Completed(sender, e); }));
              return;
          }

          Pinger ping = sender as Pinger;

          if (ping.Succeeded == true)
          {
              DisplayOutputString("Ping to " + ping.Recipient.ToString() + " succeeded.  Completed in " + ping.TransitTime.TotalMilliseconds.ToString() + "ms.");
          }
          else
          {
              DisplayOutputString("Ping to " + ping.Recipient.ToString() + " failed.\n");
          }
      }  

       /// <summary>
       /// Passes 120 as the second argument of BuzzRFC101A for every selected row, using a direct
       /// cast where the other handlers use as.
       /// </summary>
       private void Buzzer_Click(object sender, EventArgs e)
    {

        foreach (DataGridViewRow row in dgvBeaconList.SelectedRows)
        {
            RFC1000Beacon bcn = (RFC1000Beacon)row.DataBoundItem;

            SelectedManager.BuzzRFC101A(bcn.Address, 120);
        }
           
    }

    /// <summary>
    /// A right click on a data row opens the menu at the cursor and then selects that row. The menu
    /// does not block, so the row is selected before the user picks an item, and handlers that read
    /// SelectedRows see it. Header clicks, with a RowIndex of -1, are ignored.
    /// </summary>
    private void dgvNetworkBeaconList_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
         if (e.Button == MouseButtons.Right && e.RowIndex < dgvBeaconList.Rows.Count && e.RowIndex >= 0)
        {
            contextMenuStrip1.Show(Cursor.Position.X, Cursor.Position.Y);
            dgvBeaconList.Rows[e.RowIndex].Selected = true;
        }
    }

    private void Kill_Click(object sender, EventArgs e)
    {
        foreach (DataGridViewRow row in dgvBeaconList.SelectedRows)
        {
            RFC1000Beacon bcn = row.DataBoundItem as RFC1000Beacon;
            if (bcn == null)
                continue;

            SelectedManager.KillRFC1000(bcn.Address);
        }
    }

    /// <summary>
    /// Only repaints the grid from its current binding; nothing is sent to the network.
    /// </summary>
    private void btnGetNetworkBeacons_Click(object sender, System.EventArgs e)
    {
        this.dgvBeaconList.Refresh();
    }

    /// <summary>
    /// The "Ping Devices" item calls RFC1000RequestBeacon with each selected beacon's address; no
    /// Pinger is involved.
    /// </summary>
    private void pingDevicesToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (DataGridViewRow row in dgvBeaconList.SelectedRows)
        {
            RFC1000Beacon bcn = row.DataBoundItem as RFC1000Beacon;
            if (bcn == null)
                continue;

            SelectedManager.RFC1000RequestBeacon(bcn.Address);
        }
    }

    /// <summary>
    /// Traces a route between each selected beacon and the manager's own address; results go to
    /// TraceRoute_Completed.
    /// </summary>
    private void traceRouteToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (DataGridViewRow row in dgvBeaconList.SelectedRows)
        {
            RFC1000Beacon bcn = row.DataBoundItem as RFC1000Beacon;
            if (bcn == null)
                continue;

            TraceRouter tr = new TraceRouter(bcn.Address, SelectedManager.MyAddress, SelectedManager, new EventHandler(TraceRoute_Completed));
            tr.Start();
        }
    }

    /// <summary>
    /// On success it prints StartTarget and the hop count, then the hops numbered from 0, so hops A
    /// and B print "0) A" and "1) B". On failure it prints Recipient.
    /// </summary>
    private void TraceRoute_Completed(object sender, System.EventArgs e)
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new MethodInvoker(delegate { TraceRoute_Completed(sender, e); }));
            return;
        }

        TraceRouter router = sender as TraceRouter;

        if (router.Succeeded == true)
        {
            int hopNumber = 0;
            DisplayOutputString("Trace to " + router.StartTarget.ToString() + " succeeded.  " + router.AddressHops.Count + " hops:");
            foreach (MiWiAddressStruct addr in router.AddressHops)
            {
                DisplayOutputString(hopNumber++ + ") " + addr.ToShortString() + "\n");
            }
        }
        else
        {
            DisplayOutputString("Trace to " + router.Recipient.ToString() + " failed.\n");
        }
    }

    /// <summary>
    /// Returns before opening the dialog when no row is selected. On OK, the same text is pushed to
    /// every selected beacon.
    /// </summary>
    private void sendMessageToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (dgvBeaconList.SelectedRows.Count == 0)
            return;

        TextInputDialog messageDialog = new TextInputDialog("Send Command", "Send message to Beacons");
        DialogResult result = messageDialog.ShowDialog();

        if (result == DialogResult.OK)
        {
            foreach (DataGridViewRow row in dgvBeaconList.SelectedRows)
            {
                RFC1000Beacon bcn = row.DataBoundItem as RFC1000Beacon;
                if (bcn == null)
                    continue;

                SelectedManager.PushMessage(bcn.Address, messageDialog.GetInputText());
            }
        }
    }

    /// <summary>
    /// Sends the two bytes 0 and 117 by short address to each selected beacon.
    /// </summary>
    private void lEDAndBuzzerToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (dgvBeaconList.SelectedRows.Count == 0)
            return;

        foreach (DataGridViewRow row in dgvBeaconList.SelectedRows)
        {
            RFC1000Beacon bcn = row.DataBoundItem as RFC1000Beacon;
            if (bcn == null)
                continue;

            List<byte> buffer = new List<byte>();
            buffer.Add(0);
            buffer.Add(117);

            SelectedManager.SendMessageByShortAddress(bcn.Address, buffer);
        }
    }

    /// <summary>
    /// The last argument is MaxRREPs when it is above 5 and 10 otherwise. For example, MaxRREPs 8
    /// gives 8 and MaxRREPs 3 gives 10.
    /// </summary>
    private void btnGetRREP_Click(object sender, EventArgs e)
    {
        foreach (DataGridViewRow row in dgvBeaconList.SelectedRows)
        {
            RFC1000Beacon bcn = row.DataBoundItem as RFC1000Beacon;
            if (bcn == null)
                continue;

            RREPGetter getter = new RREPGetter(bcn, SelectedManager, new EventHandler(GetRoute_Completed), 0, (byte)(bcn.MaxRREPs > 5 ? bcn.MaxRREPs : 10));
            getter.Start();
        }
    }

    private void GetRoute_Completed(object sender, System.EventArgs e)
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new MethodInvoker(delegate { GetRoute_Completed(sender, e); }));
            return;
        }

        // The routes tab belongs to the selected beacon, so its routes are shown again; the queried
        // beacon's routes show when it is selected. With no row selected that tab is hidden.
        if (dgvBeaconList.SelectedRows.Count != 1)
            return;
        // The count check above guarantees exactly one row here.
        RFC1000Beacon beacon = dgvBeaconList.SelectedRows[0].DataBoundItem as RFC1000Beacon;
        ShowRoutes(beacon);
    }

    /// <summary>
    /// Rebuilds the routes text from scratch with one "key) entry" line per RREP; an empty
    /// collection clears the box.
    /// </summary>
    private void ShowRoutes(RFC1000Beacon beacon)
    {
        String hops = String.Empty;

        foreach (KeyValuePair<byte, MiWiRREPEntry> rrep in beacon.RREPs)
        {
            hops += rrep.Key + ") " + rrep.Value.ToString() + Environment.NewLine;
        }

        txtRoutesText1.Text = hops;
    }

    /// <summary>
    /// Callable from any thread. Off the UI thread it Invokes itself and blocks until the text is
    /// appended. No newline is added here, so callers supply their own.
    /// </summary>
    private void DisplayOutputString(string output)
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new MethodInvoker(delegate { DisplayOutputString(output); }));
        }
        else
        {
            this.txtOutputText.Text += output;
            // Putting the caret at the end before ScrollToCaret keeps the newest output in view.
            this.txtOutputText.SelectionStart = this.txtOutputText.Text.Length;
            this.txtOutputText.ScrollToCaret();
        }
    }

    /// <summary>
    /// For each selected beacon, loads a HEX file chosen in a dialog and starts a NetBootloader
    /// with it. Cancelling the dialog returns from the whole handler, so any remaining rows are
    /// skipped.
    /// </summary>
    private void bootloadToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (DataGridViewRow row in dgvBeaconList.SelectedRows)
        {
            RFC1000Beacon bcn = row.DataBoundItem as RFC1000Beacon;
            if (bcn == null)
                continue;

            BootloaderRFC1000 bootloader = new BootloaderRFC1000(null);

            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            bootloader.LoadHEX(openFileDialog.FileName);

            NetBootloader loader = new NetBootloader(bcn, SelectedManager, new EventHandler(Bootloader_Completed), bootloader);
            loader.Start();
        }
    }

    /// <summary>
    /// Marshals to the UI thread like the other completion handlers, then prints success or
    /// failure.
    /// </summary>
    private void Bootloader_Completed(object sender, System.EventArgs e)
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new MethodInvoker(delegate { Bootloader_Completed(sender, e); }));
            return;
        }

        NetBootloader bootloader = sender as NetBootloader;

        if (bootloader.Succeeded == true)
        {
            DisplayOutputString("Bootloader success!\n");
        }
        else
        {
            DisplayOutputString("Bootloader failure!\n");
        }
    }

    /// <summary>
    /// Broadcasts the two bytes 18 and 'N'.
    /// </summary>
    private void btnBroadcastKillCommand_Click(object sender, EventArgs e)
    {
        SelectedManager.SendMessageByBroadcast(new byte[2] { 18, (byte)'N' });
    }

    /// <summary>
    /// Refuses more than one selected row and sends a chosen file to the single selected beacon
    /// with BinaryTx.
    /// </summary>
    private void dataCollectionTypeToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (dgvBeaconList.SelectedRows.Count > 1)
        {
            MessageBox.Show(Strings.Error_OneBeaconAtTime);
            return;
        }

        RFC1000Beacon bcn = dgvBeaconList.SelectedRows[0].DataBoundItem as RFC1000Beacon;
        if (bcn == null)
            return;

        // A beacon without a PC connection only gets a warning; the transfer still goes ahead.
        if (!bcn.HasPCConnection)
            MessageBox.Show(Strings.BeaconNotConnectedToMaintenanceTools + bcn.Address + Strings.BeaconNotConnectedToMaintenanceTools_PartB);

        OpenFileDialog openFileDialog = new OpenFileDialog();
        DialogResult result = openFileDialog.ShowDialog();
        if (result == DialogResult.OK)
        {
            FileInfo fi = new FileInfo(openFileDialog.FileName);
            // The whole file is read into memory and sent under its bare file name, without the
            // directory.
            byte[] buffer = File.ReadAllBytes(fi.FullName);

            // Completion is handled by the object-sender DisplayOutputString overload, which
            // reports statistics when the sender is a BinaryTx.
            BinaryTx tx = new BinaryTx(bcn.Address, SelectedManager, new EventHandler(DisplayOutputString), fi.Name, buffer.ToList());
            tx.TextOutput += new EventHandler(DisplayOutputString);
            tx.Start();
        }
    }

    /// <summary>
    /// Chooses the output by sender type. A string is printed as is. A BinaryTx prints either
    /// success with timing statistics or failure. Any other sender prints a fixed resource string.
    /// </summary>
    void DisplayOutputString(object sender, EventArgs e)
    {
        if (sender is string)
        {
            this.DisplayOutputString(sender.ToString());
            return;
        }

        if (sender is BinaryTx)
        {
            BinaryTx tx = sender as BinaryTx;
            if (tx.Succeeded)
            {
                DisplayOutputString(ResourceStrings.LookupString(843915330) + tx.Recipient.ToShortString() + ResourceStrings.LookupString(843915354));

                // PacketSendTimes must hold at least one entry. The first interval is always 0
                // because previous starts at the first time. For example, sends at 0, 10 and 30 ms
                // give intervals 0, 10 and 20.
                DateTime previous = tx.PacketSendTimes[0];
                List<double> intervals = new List<double>();
                foreach (DateTime sendTime in tx.PacketSendTimes)
                {
                    intervals.Add((sendTime - previous).TotalMilliseconds);
                    previous = sendTime;
                }

                double average = intervals.Average();
                double max = intervals.Max();
                double min = intervals.Min();
                // Population standard deviation, computed as the square root of the mean of the
                // squares minus the square of the mean. For intervals 0, 10 and 20: 166.67 − 100 =
                // 66.67, whose square root is about 8.16.
                double deviation = Math.Sqrt(intervals.Sum(x => x * x) / intervals.Count - Math.Pow(average, 2));

                // Retries per packet is computed in floating point, so 5 retries over 20 packets
                // gives 0.25.
                DisplayOutputString(string.Format(ResourceStrings.LookupString(843915390), min, max, average, deviation, tx.Packets, tx.Retries, (double)tx.Retries / tx.Packets));
                return;
            }

            DisplayOutputString(ResourceStrings.LookupString(843919321) + tx.Recipient.ToShortString() + ResourceStrings.LookupString(843919336));
            return;
        }

        DisplayOutputString(ResourceStrings.LookupString(843919238));
    }

    /// <summary>
    /// BeginInvoke means the worker thread does not wait for the save dialog. Senders that are not
    /// a BinaryRx are ignored. On success the received name is offered as the default file name,
    /// and cancelling the dialog discards the data.
    /// </summary>
    void rx_Completed(object sender, EventArgs e)
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new MethodInvoker(delegate { rx_Completed(sender, e); }));
            return;
        }

        if (!(sender is BinaryRx))
            return;

        BinaryRx rx = sender as BinaryRx;
        if (rx.Succeeded == true)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.FileName = rx.FileName;

            DialogResult result = saveFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                File.WriteAllBytes(saveFileDialog1.FileName, rx.Buffer.ToArray());
                DisplayOutputString("Received file " + rx.FileName + ".\n");
            }
        }
        else
        {
            DisplayOutputString("Receiving " + rx.Recipient + " failed.\n");
        }
    }

    /// <summary>
    /// Refuses more than one selected row. Sends 18, 49, the manager's long address bytes, then 0
    /// to the selected beacon.
    /// </summary>
    private void sht1xModuleToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (dgvBeaconList.SelectedRows.Count > 1)
        {
            MessageBox.Show(Strings.Error_OneBeaconAtTime);
            return;
        }

        List<byte> buffer = new List<byte>();
        buffer.Add(18);
        buffer.Add(49);
        buffer.AddRange(SelectedManager.MyAddress.LongAddressBytes);
        buffer.Add(0);

        SelectedManager.SendMessageByShortAddress((dgvBeaconList.SelectedRows[0].DataBoundItem as RFC1000Beacon).Address, buffer);
    }

    /// <summary>
    /// Keeps the grid 8 pixels narrower than the tab control.
    /// </summary>
    private void tabControl_SizeChanged(object sender, EventArgs e)
    {
        this.dgvBeaconList.Width = this.tabControl.Width - 8;
    }

    /// <summary>
    /// Stores the text as the manager's DebugText, appends a timestamped line to DEBUGINFO.txt in
    /// the logger's folder, then broadcasts 18 and 'I'. CreateDirectory does nothing when the
    /// folder already exists.
    /// </summary>
    private void btnTimestamp_Click(object sender, EventArgs e)
    {
        this.SelectedManager.DebugText = txtTimestamp.Text;
        string path = Path.Combine(Path.GetDirectoryName(Logger.GetFilePath()), "DEBUGINFO.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.AppendAllText(path, DateTime.Now + @" RECV ::     :: '" + txtTimestamp.Text + "'\r\n");


        this.SelectedManager.SendMessageByBroadcast(new byte[] { 18, (byte)'I' });
    }

    private void btnClearRoutes_Click(object sender, EventArgs e)
    {
        this.SelectedManager.ResetRoutes();
    }

    private void btnReset_Click(object sender, EventArgs e)
    {
        this.SelectedManager.SendMessageByBroadcast(new byte[] { 18, (byte)'N' });
    }

    /// <summary>
    /// Sends 0, 120 and 30 to the first selected row only.
    /// </summary>
    private void killToolStripMenuItem_Click(object sender, EventArgs e)
    {
        byte[] buffer = new byte[] { 0, 120, 30 };

        this.SelectedManager.SendMessageByShortAddress((dgvBeaconList.SelectedRows[0].DataBoundItem as RFC1000Beacon).Address, buffer);
    }

    /// <summary>
    /// Hands the manager selected at click time to a thread-pool thread, so the UI stays responsive
    /// while the scan blocks that thread.
    /// </summary>
    private void StartTreeScan()
    {
        ThreadPool.QueueUserWorkItem(new WaitCallback(TreeScan_Execute), this.SelectedManager);
    }

    /// <summary>
    /// After tracing and pinging, prints one line per beacon in the dictionary: address, average
    /// latency, loss and hops. A hop found in the beacon list prints as ":-&gt;address", and any
    /// other hop as ":~&gt;address!!".
    /// </summary>
    private void TreeScan_Execute(object o)
    {
        MiWiManager manager = o as MiWiManager;

        // The dictionary is rebuilt on every scan, so results never carry over from an earlier
        // scan, and each scan thread has its own. Each beacon is traced at most once and pinged at
        // most once per scan.
        m_TreeAddressInfoDict = new Dictionary<RFC1000Beacon, BeaconStats>();

        // Iterates a copy of the list taken now.
        foreach (var item in manager.NetworkBeacons.ToArray())
            DiscoverRRepsForBeacon(item, manager);

        StringBuilder sb = new StringBuilder("Discovered Routes");
        sb.AppendLine();
        foreach (var item in m_TreeAddressInfoDict)
        {
            // The N format uses group separators and two decimals in the current culture. A beacon
            // never pinged successfully shows 0 for both values.
            sb.AppendFormat("{0} - {1:N}ms Avg Latency, {2:N}% PacketLoss", item.Key.Address, item.Value.AverageTripTime.TotalMilliseconds, item.Value.LossPercentage);
            if (item.Value.AddressHops != null)
            {
                foreach (var hop in item.Value.AddressHops)
                {
                    var match = manager.NetworkBeacons.ToArray().FirstOrDefault(beacon => beacon.Address == hop);
                    if (match != null)
                        sb.AppendFormat(":->{0}", match.Address);
                    else
                        sb.AppendFormat(":~>{0}!!", hop);
                }
            }
            sb.AppendLine();
        }

        DisplayOutputString(sb.ToString());
    }

    /// <summary>
    /// Skips the manager's own address and any beacon already traced in this scan. On a successful
    /// trace it pings every hop beacon it can find, then it pings the beacon itself whether or not
    /// the trace succeeded.
    /// </summary>
    void DiscoverRRepsForBeacon(RFC1000Beacon bcn, MiWiManager manager)
    {
        if (bcn.Address != manager.MyAddress)
        {
            BeaconStats info = GetBeaconStats(bcn);

            if (info.HasResults)
                return;

            TraceRouter trace = null;

            // Up to three attempts, stopping at the first success; trace ends up holding the last
            // attempt.
            for (int i = 0; i < 3; i++)
            {
                DebugOut.WriteLine(Strings.TreeScanLog, "About to trace address :: " + bcn.Address);

                trace = new TraceRouter(bcn.Address, manager.MyAddress, manager, null);
                // The empty loop below busy-waits on Running, keeping this pool thread busy until
                // the trace ends.
                trace.Start();
                while (trace.Running) ;

                DebugOut.WriteLine(Strings.TreeScanLog, "Done tracing address :: ");

                if (trace.Succeeded)
                    break;
            }

            // trace is not null here because the loop always runs at least once.
            if (trace.Succeeded)
            {
                // Sets HasResults, so a later call for this beacon in the same scan returns early.
                info.RecordHops(trace.AddressHops);

                foreach (MiWiAddressStruct item in trace.AddressHops)
                {
                    if (item != manager.MyAddress)
                    {
                        RFC1000Beacon beacon = null;

                        // Up to three lookups. After each miss it requests the beacon and waits
                        // 500 ms, so a hop never found costs about 1.5 s before it is skipped.
                        for (int count = 0; count < 3; count++)
                        {
                            beacon = manager.NetworkBeacons.ToArray().FirstOrDefault(n => n.Address == item);

                            if (beacon != null)
                                break;

                            DebugOut.WriteLine(Strings.TreeScanLog, "Going to send a RouteDiscovery command to " + bcn.Address);
                            manager.RFC1000RequestBeacon(item);

                            Thread.Sleep(500);
                        }

                        if (beacon != null)
                            DiscoverLQIsForBeacon(beacon, manager);
                    }
                }
            }

            DiscoverLQIsForBeacon(bcn, manager);
        }
    }

    /// <summary>
    /// IsPinged is set only after a successful ping, so a beacon whose ping failed is tried again
    /// if it is reached once more in the same scan. The MultiPinger gets 50 as its last argument.
    /// </summary>
    void DiscoverLQIsForBeacon(RFC1000Beacon bcn, MiWiManager manager)
    {
        BeaconStats info = GetBeaconStats(bcn);

        if (info.IsPinged)
            return;

        DebugOut.WriteLine(Strings.TreeScanLog, "About to check if address is reachable a particular MiWiAddress :: " + bcn.Address);

        MultiPinger ping = new MultiPinger(bcn.Address, manager, null, 50);
        ping.Start();
        while (ping.Running) ;

        if (ping.Succeeded)
        {
            DebugOut.WriteLine(Strings.TreeScanLog, "Successfully pinged a particular MiWiAddress - " + bcn.Address);
            info.RecordPingResult(ping.LossPercentage, ping.AverageTripTimeMS);
        }
        else
        {
            DebugOut.WriteLine(Strings.TreeScanLog, "Unsuccessfully pinged particular MiWiAddress - " + bcn.Address);
        }
    }

    /// <summary>
    /// Returns the beacon's entry, creating and storing an empty one on first request; lookups use
    /// RFC1000Beacon's equality.
    /// </summary>
    BeaconStats GetBeaconStats(RFC1000Beacon bcn)
    {
        BeaconStats info;
        m_TreeAddressInfoDict.TryGetValue(bcn, out info);

        if (info == null)
        {
            info = new BeaconStats();
            m_TreeAddressInfoDict.Add(bcn, info);
        }

        return info;
    }

    /// <summary>
    /// Runs a MultiPinger, with 2000 as its last argument, on the first selected beacon; results
    /// print in MultiPing_Completed.
    /// </summary>
    private void pingToolStripMenuItem_Click(object sender, EventArgs e)
    {
        MultiPinger ping = new MultiPinger((dgvBeaconList.SelectedRows[0].DataBoundItem as RFC1000Beacon).Address, SelectedManager, new EventHandler(MultiPing_Completed), 2000);
        ping.Start();
    }

    /// <summary>
    /// Has no UI-thread check of its own; DisplayOutputString does the marshalling.
    /// </summary>
    void MultiPing_Completed(object sender, EventArgs e)
    {
        MultiPinger ping = sender as MultiPinger;
        DisplayOutputString(ping.GetResultsString());
    }

    private void btnTreeScan2_Click(object sender, EventArgs e)
    {
        StartTreeScan();
    }

    private void button1_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Sends 0 and '{' to the first selected beacon.
    /// </summary>
    private void sht1xTempHumidToolStripMenuItem_Click(object sender, EventArgs e)
    {
        this.SelectedManager.SendMessageByShortAddress((dgvBeaconList.SelectedRows[0].DataBoundItem as RFC1000Beacon).Address,
            new byte[] { 0, (byte)'{' });
    }

    #endregion

    #region Misc
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        // The long-lived manager would otherwise keep delivering packets to this closed form.
        if (disposing && _LastManager != null)
            _LastManager.DeRegisterPacketReceiver(new PacketReceivedEvent(WillowTag_PacketReceivedEvent));

        base.Dispose(disposing);
    }

    #endregion

    #region designer code

    /// <summary>
    /// Designer layout. It creates the controls, sets their positions and wires every handler
    /// above, and the SuspendLayout and ResumeLayout pairs batch the layout work.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.cbComPort = new System.Windows.Forms.ComboBox();
        this.label6 = new System.Windows.Forms.Label();
        this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.buzzerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.kill = new System.Windows.Forms.ToolStripMenuItem();
        this.pingBeaconToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.pingDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.pingRFC1000DevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.traceRouteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.sendMessageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.lEDAndBuzzerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.bootloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.dataCollectionTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.sht1xModuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.killToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.pingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.btnGetNetworkBeacons = new System.Windows.Forms.Button();
        this.cbNetworkBeaconsAutoSize = new System.Windows.Forms.CheckBox();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.txtBeaconText = new System.Windows.Forms.TextBox();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.txtOutputText = new System.Windows.Forms.TextBox();
        this.tabControl = new System.Windows.Forms.TabControl();
        this.networkBeaconsTab = new System.Windows.Forms.TabPage();
        this.dgvBeaconList = new System.Windows.Forms.DataGridView();
        this.routesTab = new System.Windows.Forms.TabPage();
        this.txtRoutesText1 = new System.Windows.Forms.TextBox();
        this.btnGetRREP = new System.Windows.Forms.Button();
        this.btnTimestamp = new System.Windows.Forms.Button();
        this.txtTimestamp = new System.Windows.Forms.TextBox();
        this.btnClearRoutes = new System.Windows.Forms.Button();
        this.btnReset = new System.Windows.Forms.Button();
        this.btnTreeScan2 = new System.Windows.Forms.Button();
        this.button1 = new System.Windows.Forms.Button();
        this.sht1xTempHumidToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.contextMenuStrip1.SuspendLayout();
        this.groupBox1.SuspendLayout();
        this.groupBox2.SuspendLayout();
        this.tabControl.SuspendLayout();
        this.networkBeaconsTab.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dgvBeaconList)).BeginInit();
        this.routesTab.SuspendLayout();
        this.SuspendLayout();
        // 
        // cbComPort
        // 
        this.cbComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbComPort.FormattingEnabled = true;
        this.cbComPort.Location = new System.Drawing.Point(107, 12);
        this.cbComPort.Name = "cbComPort";
        this.cbComPort.Size = new System.Drawing.Size(273, 21);
        this.cbComPort.TabIndex = 0;
        this.cbComPort.SelectedIndexChanged += new System.EventHandler(this.cbComPort_SelectedIndexChanged);
        // 
        // label6
        // 
        this.label6.AutoSize = true;
        this.label6.Location = new System.Drawing.Point(19, 16);
        this.label6.Name = "label6";
        this.label6.Size = new System.Drawing.Size(82, 13);
        this.label6.TabIndex = 1;
        this.label6.Text = "Available COM: ";
        // 
        // contextMenuStrip1
        // 
        this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.buzzerToolStripMenuItem,
        this.kill,
        this.pingBeaconToolStripMenuItem,
        this.pingDevicesToolStripMenuItem,
        this.pingRFC1000DevicesToolStripMenuItem,
        this.traceRouteToolStripMenuItem,
        this.sendMessageToolStripMenuItem,
        this.lEDAndBuzzerToolStripMenuItem,
        this.bootloadToolStripMenuItem,
        this.dataCollectionTypeToolStripMenuItem,
        this.sht1xModuleToolStripMenuItem,
        this.killToolStripMenuItem,
        this.pingToolStripMenuItem,
        this.sht1xTempHumidToolStripMenuItem});
        this.contextMenuStrip1.Name = "contextMenuStrip1";
        this.contextMenuStrip1.Size = new System.Drawing.Size(188, 334);
        // 
        // buzzerToolStripMenuItem
        // 
        this.buzzerToolStripMenuItem.Name = "buzzerToolStripMenuItem";
        this.buzzerToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.buzzerToolStripMenuItem.Text = "Buzzer";
        this.buzzerToolStripMenuItem.Click += new System.EventHandler(this.Buzzer_Click);
        // 
        // kill
        // 
        this.kill.Name = "kill";
        this.kill.Size = new System.Drawing.Size(163, 22);
        this.kill.Text = "Reset Device";
        this.kill.Click += new System.EventHandler(this.Kill_Click);
        // 
        // pingBeaconToolStripMenuItem
        // 
        this.pingBeaconToolStripMenuItem.Name = "pingBeaconToolStripMenuItem";
        this.pingBeaconToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.pingBeaconToolStripMenuItem.Text = "Ping Beacon";
        this.pingBeaconToolStripMenuItem.Click += new System.EventHandler(this.pingBeacon_Click);
        // 
        // pingDevicesToolStripMenuItem
        // 
        this.pingDevicesToolStripMenuItem.Name = "pingDevicesToolStripMenuItem";
        this.pingDevicesToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.pingDevicesToolStripMenuItem.Text = "Ping Devices";
        this.pingDevicesToolStripMenuItem.Click += new System.EventHandler(this.pingDevicesToolStripMenuItem_Click);
        // 
        // pingRFC1000DevicesToolStripMenuItem
        // 
        this.pingRFC1000DevicesToolStripMenuItem.Name = "pingRFC1000DevicesToolStripMenuItem";
        this.pingRFC1000DevicesToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.pingRFC1000DevicesToolStripMenuItem.Text = "Ping Beacons";
        this.pingRFC1000DevicesToolStripMenuItem.Click += new System.EventHandler(this.pingBeacon_Click);
        // 
        // traceRouteToolStripMenuItem
        // 
        this.traceRouteToolStripMenuItem.Name = "traceRouteToolStripMenuItem";
        this.traceRouteToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.traceRouteToolStripMenuItem.Text = "Trace Route";
        this.traceRouteToolStripMenuItem.Click += new System.EventHandler(this.traceRouteToolStripMenuItem_Click);
        // 
        // sendMessageToolStripMenuItem
        // 
        this.sendMessageToolStripMenuItem.Name = "sendMessageToolStripMenuItem";
        this.sendMessageToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.sendMessageToolStripMenuItem.Text = "Send Message";
        this.sendMessageToolStripMenuItem.Click += new System.EventHandler(this.sendMessageToolStripMenuItem_Click);
        // 
        // lEDAndBuzzerToolStripMenuItem
        // 
        this.lEDAndBuzzerToolStripMenuItem.Name = "lEDAndBuzzerToolStripMenuItem";
        this.lEDAndBuzzerToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.lEDAndBuzzerToolStripMenuItem.Text = "LED and Buzzer";
        this.lEDAndBuzzerToolStripMenuItem.Click += new System.EventHandler(this.lEDAndBuzzerToolStripMenuItem_Click);
        // 
        // bootloadToolStripMenuItem
        // 
        this.bootloadToolStripMenuItem.Name = "bootloadToolStripMenuItem";
        this.bootloadToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.bootloadToolStripMenuItem.Text = "Bootload";
        this.bootloadToolStripMenuItem.Click += new System.EventHandler(this.bootloadToolStripMenuItem_Click);
        // 
        // dataCollectionTypeToolStripMenuItem
        // 
        this.dataCollectionTypeToolStripMenuItem.Name = "dataCollectionTypeToolStripMenuItem";
        this.dataCollectionTypeToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.dataCollectionTypeToolStripMenuItem.Text = "Data Collection Type";
        this.dataCollectionTypeToolStripMenuItem.Click += new System.EventHandler(this.dataCollectionTypeToolStripMenuItem_Click);
        // 
        // sht1xModuleToolStripMenuItem
        // 
        this.sht1xModuleToolStripMenuItem.Name = "sht1xModuleToolStripMenuItem";
        this.sht1xModuleToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.sht1xModuleToolStripMenuItem.Text = "SHT1x Module";
        this.sht1xModuleToolStripMenuItem.Click += new System.EventHandler(this.sht1xModuleToolStripMenuItem_Click);
        // 
        // killToolStripMenuItem
        // 
        this.killToolStripMenuItem.Name = "killToolStripMenuItem";
        this.killToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.killToolStripMenuItem.Text = "Kill";
        this.killToolStripMenuItem.Click += new System.EventHandler(this.killToolStripMenuItem_Click);
        // 
        // pingToolStripMenuItem
        // 
        this.pingToolStripMenuItem.Name = "pingToolStripMenuItem";
        this.pingToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
        this.pingToolStripMenuItem.Text = "Device Test";
        this.pingToolStripMenuItem.Click += new System.EventHandler(this.pingToolStripMenuItem_Click);
        // 
        // btnGetNetworkBeacons
        // 
        this.btnGetNetworkBeacons.Location = new System.Drawing.Point(386, 11);
        this.btnGetNetworkBeacons.Name = "btnGetNetworkBeacons";
        this.btnGetNetworkBeacons.Size = new System.Drawing.Size(75, 23);
        this.btnGetNetworkBeacons.TabIndex = 3;
        this.btnGetNetworkBeacons.Text = "Get Beacons";
        this.btnGetNetworkBeacons.UseVisualStyleBackColor = true;
        this.btnGetNetworkBeacons.Click += new System.EventHandler(this.btnGetNetworkBeacons_Click);
        // 
        // cbNetworkBeaconsAutoSize
        // 
        this.cbNetworkBeaconsAutoSize.AutoSize = true;
        this.cbNetworkBeaconsAutoSize.Location = new System.Drawing.Point(548, 14);
        this.cbNetworkBeaconsAutoSize.Name = "cbNetworkBeaconsAutoSize";
        this.cbNetworkBeaconsAutoSize.Size = new System.Drawing.Size(71, 17);
        this.cbNetworkBeaconsAutoSize.TabIndex = 4;
        this.cbNetworkBeaconsAutoSize.Text = "AutoSize";
        this.cbNetworkBeaconsAutoSize.UseVisualStyleBackColor = true;
        this.cbNetworkBeaconsAutoSize.CheckedChanged += new System.EventHandler(this.cbNetworkBeaconsAutoSize_CheckedChanged);
        // 
        // groupBox1
        // 
        this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.groupBox1.Controls.Add(this.txtBeaconText);
        this.groupBox1.Location = new System.Drawing.Point(12, 317);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(424, 233);
        this.groupBox1.TabIndex = 6;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = "Info";
        // 
        // txtBeaconText
        // 
        this.txtBeaconText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.txtBeaconText.Location = new System.Drawing.Point(7, 19);
        this.txtBeaconText.Multiline = true;
        this.txtBeaconText.Name = "txtBeaconText";
        this.txtBeaconText.ReadOnly = true;
        this.txtBeaconText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.txtBeaconText.Size = new System.Drawing.Size(411, 208);
        this.txtBeaconText.TabIndex = 0;
        // 
        // groupBox2
        // 
        this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
        this.groupBox2.Controls.Add(this.txtOutputText);
        this.groupBox2.Location = new System.Drawing.Point(442, 317);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.Size = new System.Drawing.Size(548, 233);
        this.groupBox2.TabIndex = 7;
        this.groupBox2.TabStop = false;
        this.groupBox2.Text = "Output";
        // 
        // txtOutputText
        // 
        this.txtOutputText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
        this.txtOutputText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.txtOutputText.Location = new System.Drawing.Point(7, 19);
        this.txtOutputText.Multiline = true;
        this.txtOutputText.Name = "txtOutputText";
        this.txtOutputText.ReadOnly = true;
        this.txtOutputText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.txtOutputText.Size = new System.Drawing.Size(535, 208);
        this.txtOutputText.TabIndex = 0;
        // 
        // tabControl
        // 
        this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
        this.tabControl.Controls.Add(this.networkBeaconsTab);
        this.tabControl.Controls.Add(this.routesTab);
        this.tabControl.Location = new System.Drawing.Point(15, 61);
        this.tabControl.Name = "tabControl";
        this.tabControl.SelectedIndex = 0;
        this.tabControl.Size = new System.Drawing.Size(972, 250);
        this.tabControl.TabIndex = 8;
        this.tabControl.SizeChanged += new System.EventHandler(this.tabControl_SizeChanged);
        // 
        // networkBeaconsTab
        // 
        this.networkBeaconsTab.Controls.Add(this.dgvBeaconList);
        this.networkBeaconsTab.Location = new System.Drawing.Point(4, 22);
        this.networkBeaconsTab.Name = "networkBeaconsTab";
        this.networkBeaconsTab.Padding = new System.Windows.Forms.Padding(3);
        this.networkBeaconsTab.Size = new System.Drawing.Size(964, 224);
        this.networkBeaconsTab.TabIndex = 0;
        this.networkBeaconsTab.Text = "Network Beacons";
        this.networkBeaconsTab.UseVisualStyleBackColor = true;
        // 
        // dgvBeaconList
        // 
        this.dgvBeaconList.AllowUserToAddRows = false;
        this.dgvBeaconList.AllowUserToDeleteRows = false;
        this.dgvBeaconList.AllowUserToOrderColumns = true;
        this.dgvBeaconList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
        this.dgvBeaconList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        this.dgvBeaconList.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
        this.dgvBeaconList.BackgroundColor = System.Drawing.SystemColors.Control;
        this.dgvBeaconList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
        this.dgvBeaconList.GridColor = System.Drawing.SystemColors.ControlLight;
        this.dgvBeaconList.Location = new System.Drawing.Point(0, 0);
        this.dgvBeaconList.MultiSelect = false;
        this.dgvBeaconList.Name = "dgvBeaconList";
        this.dgvBeaconList.ReadOnly = true;
        this.dgvBeaconList.RowHeadersVisible = false;
        this.dgvBeaconList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        this.dgvBeaconList.Size = new System.Drawing.Size(964, 224);
        this.dgvBeaconList.TabIndex = 0;
        this.dgvBeaconList.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvNetworkBeaconList_CellMouseClick);
        this.dgvBeaconList.SelectionChanged += new System.EventHandler(this.dgvNetworkBeaconList_SelectionChanged);
        // 
        // routesTab
        // 
        this.routesTab.Controls.Add(this.txtRoutesText1);
        this.routesTab.Location = new System.Drawing.Point(4, 22);
        this.routesTab.Name = "routesTab";
        this.routesTab.Padding = new System.Windows.Forms.Padding(3);
        this.routesTab.Size = new System.Drawing.Size(964, 246);
        this.routesTab.TabIndex = 1;
        this.routesTab.Text = "Routes";
        this.routesTab.UseVisualStyleBackColor = true;
        // 
        // txtRoutesText1
        // 
        this.txtRoutesText1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
        this.txtRoutesText1.Location = new System.Drawing.Point(0, 0);
        this.txtRoutesText1.Multiline = true;
        this.txtRoutesText1.Name = "txtRoutesText1";
        this.txtRoutesText1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.txtRoutesText1.Size = new System.Drawing.Size(964, 250);
        this.txtRoutesText1.TabIndex = 0;
        // 
        // btnGetRREP
        // 
        this.btnGetRREP.Location = new System.Drawing.Point(467, 12);
        this.btnGetRREP.Name = "btnGetRREP";
        this.btnGetRREP.Size = new System.Drawing.Size(75, 23);
        this.btnGetRREP.TabIndex = 9;
        this.btnGetRREP.Text = "Get RREPs";
        this.btnGetRREP.UseVisualStyleBackColor = true;
        this.btnGetRREP.Click += new System.EventHandler(this.btnGetRREP_Click);
        // 
        // btnTimestamp
        // 
        this.btnTimestamp.Location = new System.Drawing.Point(912, 10);
        this.btnTimestamp.Name = "btnTimestamp";
        this.btnTimestamp.Size = new System.Drawing.Size(75, 23);
        this.btnTimestamp.TabIndex = 10;
        this.btnTimestamp.Text = "Timestamp";
        this.btnTimestamp.UseVisualStyleBackColor = true;
        this.btnTimestamp.Click += new System.EventHandler(this.btnTimestamp_Click);
        // 
        // txtTimestamp
        // 
        this.txtTimestamp.Location = new System.Drawing.Point(806, 12);
        this.txtTimestamp.Name = "txtTimestamp";
        this.txtTimestamp.Size = new System.Drawing.Size(100, 20);
        this.txtTimestamp.TabIndex = 11;
        // 
        // btnClearRoutes
        // 
        this.btnClearRoutes.Location = new System.Drawing.Point(705, 11);
        this.btnClearRoutes.Name = "btnClearRoutes";
        this.btnClearRoutes.Size = new System.Drawing.Size(95, 23);
        this.btnClearRoutes.TabIndex = 12;
        this.btnClearRoutes.Text = "Presenter Mode";
        this.btnClearRoutes.UseVisualStyleBackColor = true;
        this.btnClearRoutes.Click += new System.EventHandler(this.btnClearRoutes_Click);
        // 
        // btnReset
        // 
        this.btnReset.Location = new System.Drawing.Point(625, 11);
        this.btnReset.Name = "btnReset";
        this.btnReset.Size = new System.Drawing.Size(75, 23);
        this.btnReset.TabIndex = 13;
        this.btnReset.Text = "Reset Connected Beacon";
        this.btnReset.UseVisualStyleBackColor = true;
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        // 
        // btnTreeScan2
        // 
        this.btnTreeScan2.Location = new System.Drawing.Point(625, 40);
        this.btnTreeScan2.Name = "btnTreeScan2";
        this.btnTreeScan2.Size = new System.Drawing.Size(75, 23);
        this.btnTreeScan2.TabIndex = 14;
        this.btnTreeScan2.Text = "Hop Count";
        this.btnTreeScan2.UseVisualStyleBackColor = true;
        this.btnTreeScan2.Click += new System.EventHandler(this.btnTreeScan2_Click);
        // 
        // button1
        // 
        this.button1.Location = new System.Drawing.Point(706, 40);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(75, 23);
        this.button1.TabIndex = 15;
        this.button1.Text = "M.Hop";
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.button1_Click);
        // 
        // sht1xTempHumidToolStripMenuItem
        // 
        this.sht1xTempHumidToolStripMenuItem.Name = "sht1xTempHumidToolStripMenuItem";
        this.sht1xTempHumidToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
        this.sht1xTempHumidToolStripMenuItem.Text = "SHT1x Temp Humid";
        this.sht1xTempHumidToolStripMenuItem.Click += new System.EventHandler(this.sht1xTempHumidToolStripMenuItem_Click);
        // 
        // NetworkDiagnosticsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(1008, 562);
        this.Controls.Add(this.btnReset);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.btnTreeScan2);
        this.Controls.Add(this.btnClearRoutes);
        this.Controls.Add(this.txtTimestamp);
        this.Controls.Add(this.btnTimestamp);
        this.Controls.Add(this.tabControl);
        this.Controls.Add(this.groupBox2);
        this.Controls.Add(this.label6);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.cbComPort);
        this.Controls.Add(this.btnGetRREP);
        this.Controls.Add(this.btnGetNetworkBeacons);
        this.Controls.Add(this.cbNetworkBeaconsAutoSize);
        this.MinimumSize = new System.Drawing.Size(800, 600);
        this.Name = "MaintenanceToolDialog";
        this.Text = "EVRERA.network Desktop App Β";
        this.contextMenuStrip1.ResumeLayout(false);
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        this.tabControl.ResumeLayout(false);
        this.networkBeaconsTab.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dgvBeaconList)).EndInit();
        this.routesTab.ResumeLayout(false);
        this.routesTab.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    /// <summary>
    /// Each thread sees its own value, null until TreeScan_Execute assigns it on that thread. The
    /// scan helpers must therefore run on the scanning thread.
    /// </summary>
    [ThreadStatic]
    static Dictionary<RFC1000Beacon, BeaconStats> m_TreeAddressInfoDict;
    /// <summary>
    /// The manager that currently holds this form's packet receiver; set by the combo selection
    /// handler and read by Dispose.
    /// </summary>
    private MiWiManager _LastManager;

    #endregion

    /// <summary>
    /// Results for one beacon in one tree scan, changed only through RecordHops and
    /// RecordPingResult.
    /// </summary>
    private sealed class BeaconStats
    {
        public bool IsPinged { get; private set; }

        public bool HasResults { get; private set; }

        public double LossPercentage { get; private set; }

        public TimeSpan AverageTripTime { get; private set; }

        public ReadOnlyCollection<MiWiAddressStruct> AddressHops { get; private set; }

        /// <summary>
        /// Wraps the given list without copying it, so later changes to that list show through.
        /// </summary>
        public void RecordHops(IList<MiWiAddressStruct> hops)
        {
            AddressHops = new ReadOnlyCollection<MiWiAddressStruct>(hops);
            HasResults = true;
        }

        /// <summary>
        /// Turns the millisecond average into a TimeSpan, so 12.5 becomes 12.5 ms.
        /// </summary>
        public void RecordPingResult(double lossPercentage, double averageTripTimeMS)
        {
            LossPercentage = lossPercentage;
            AverageTripTime = TimeSpan.FromMilliseconds(averageTripTimeMS);
            IsPinged = true;
        }
    }
}
