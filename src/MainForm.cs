/*
 * Shows the wireless loggers reached through a USB-attached station in a sortable grid and runs
 * claim, release, start, stop, download and rename commands on the selected rows. Communication
 * and device events arrive on other threads and are passed to the UI thread with BeginInvoke
 * before they touch controls. When the first station attaches, its logger events are hooked. Each
 * logger found goes into allMiWiDevicesFound, and ApplyFilter moves the loggers that match into
 * BindList, which feeds the grid. A removed logger waits in missingDevices until the one-second
 * timer drops it. Button and menu states come from a flag set computed over the grid rows, and
 * settings are upgraded at startup and saved and backed up on close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

using MTCommon.Extensions;
using CalvaRa;
using VelleNix;
using VelleNix.Channels;
using VelleNix.Communications;
using VelleNix.Communications.MiWi;
using VelleNix.Communications.USB;
using VelleNix.Configuration;
using VelleNix.Helpers;
using VelleNix.ModelInformation;
using VelleNix.Units;
using NSPlugin;

public sealed partial class MainForm : Form
{

    #region Variables

    private System.ComponentModel.IContainer components;
    private SelectionAwareGrid deviceDataGridView;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem FileSubmenu;
    private ToolStripMenuItem exitMenuItem;
    private ToolStripMenuItem ToolsSubmenu;
    private BindingSource bindingSource;
    private ToolStripMenuItem resetRadiosMenuItem;
    private ToolStripMenuItem GraphWhileOffline;
    private ToolStripMenuItem networkDiagnosticsMenuItem;
    private ToolStripMenuItem settingsMenuItem;
    private ContextMenuStrip deviceContextMenu;
    private ToolStripMenuItem contextClaim;
    private ToolStripMenuItem contextStart;
    private ToolStripMenuItem contextStop;
    private ToolStripMenuItem contextDownload;
    private ToolStripMenuItem contextKeepDevice;
    private ToolStripButton startButton;
    private ToolStripButton stopButton;
    private ToolStripButton downloadButton;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStrip ToolStrip;
    private ToolStripMenuItem LoggerSubmenu;
    private ToolStripMenuItem claimMenuItem;
    private ToolStripMenuItem startMenuItem;
    private ToolStripMenuItem stopMenuItem;
    private ToolStripMenuItem downloadMenuItem;
    private ToolStripMenuItem ViewSubmenu;
    private ToolStripMenuItem HideNotMine;
    private ToolStripMenuItem refreshMenuItem;
    private ToolStripMenuItem clearOfflineMenuItem;
    private ToolStripButton claimButton;
    private ToolStripButton clearOfflineButton;
    private ToolStripButton refreshButton;
    private ToolStripTextBox filterTextBox;
    private CheckBoxHost searchOptions;
    private ToolStripMenuItem adminModeMenuItem;
    private ToolStripButton releaseButton;
    private ToolStripButton forceOfflineButton;
    private ToolStripButton killAllButton;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem releaseMenuItem;
    private ToolStripMenuItem forceOfflineMenuItem;
    private ToolStripButton launchSoftwareButton;
    private ToolStripMenuItem launchSoftwareMenuItem;
    private ToolStripButton HideNotMineToolbar;
    private ToolStripMenuItem debugLogMenuItem;
    private ToolStripButton GraphWhileOfflineToolBar;
    private ToolStripMenuItem changePasswordMenuItem;
    private ToolStripMenuItem clearPasswordMenuItem;
    private ToolStripSeparator contextSeparator;
    private ToolStripMenuItem contextRelease;
    private ToolStripMenuItem contextForceOffline;
    private ToolStripMenuItem DumpStreamAS;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripMenuItem contextChangeId;
    private ToolStripMenuItem updateFirmwareMenuItem;
    private ToolStripMenuItem deviceInfoMenuItem;
    private ToolStripMenuItem setPasswordMenuItem;
    private ToolStripSeparator toolStripSeparator4;
    private ToolStripSeparator passwordSeparator;
    private ToolStripMenuItem HelpSubmenu;
    private ToolStripMenuItem aboutMenuItem;
    private ToolStripMenuItem exportDebugMenuItem;
    private ToolStripMenuItem helpMenuItem;
    private ToolStripSeparator toolStripSeparator5;
    private HelpProvider helpProvider;
    private DataGridViewTextBoxColumn hiddenColumn;
    private DataGridViewImageColumn iconColumn;
    private DataGridViewTextBoxColumn ID;
    private DataGridViewTextBoxColumn textColumn1;
    private DataGridViewTextBoxColumn textColumn2;
    private DataGridViewTextBoxColumn textColumn3;
    private DataGridViewTextBoxColumn textColumn4;
    private DataGridViewImageColumn imageColumn1;
    private DataGridViewImageColumn imageColumn2;
    private DataGridViewTextBoxColumn textColumn5;
    private ToolStripMenuItem deviceAliasesMenuItem;
    private ToolStripSeparator toolStripSeparator6;
    private ToolStripMenuItem RecordDebug;

    /// <summary>
    /// Stations in use. Only RegisterManager adds to it, and AttachProvider calls that only while
    /// the list is empty, so the list holds at most one station and much of the form reads index 0.
    /// </summary>
    BindingList<MiWiManager> ManagerList = new BindingList<MiWiManager>();
    /// <summary>
    /// The loggers shown in the grid, bound through bindingSource. ApplyFilter moves loggers
    /// between this list and allMiWiDevicesFound.
    /// </summary>
    SortableBindingList<MiWiDevice> BindList;
    /// <summary>
    /// Loggers not in the grid: new arrivals wait here until ApplyFilter moves the matching ones
    /// into BindList, and loggers filtered out are moved back here. Manager_LoggerAttached removes
    /// a logger from both lists before adding it here.
    /// </summary>
    List<MiWiDevice> allMiWiDevicesFound = new List<MiWiDevice>();
    NetworkDiagnosticsForm networkDiagnosticsForm;
    /// <summary>
    /// Serial numbers already reported as unsupported, so each one reaches the device log once.
    /// </summary>
    List<string> deviceNotSupportedList = new List<string>();
    /// <summary>
    /// One-second UI timer that drops loggers whose offline timeout has passed.
    /// </summary>
    System.Windows.Forms.Timer refreshTimer;
    /// <summary>
    /// Set when the device context menu opens and cleared in its Closed handler; while it is set,
    /// the grid's Scroll handler holds the scroll position.
    /// </summary>
    bool contextMenuOpen;
    /// <summary>
    /// True once a station has registered without a timeout; DetachManager clears it. The timer and
    /// the exception handler read it to decide whether a station is still being served.
    /// </summary>
    bool mManagerConnected;
    /// <summary>
    /// Records whether the window is in its connected layout, so UpdateConnectionState switches
    /// controls only when the station count crosses zero.
    /// </summary>
    bool DeviceListLoaded;
    /// <summary>
    /// Developer mode shows the diagnostics tools on top of the admin tools; UpdateAdminMode reads
    /// these flags.
    /// </summary>
    bool mIsDeveloper;
    bool mIsAdmin;
    /// <summary>
    /// Set only in the constructor; while it is set, the admin menu item toggles developer mode
    /// directly, without prompts.
    /// </summary>
    bool mDeveloperLocked;
    DeviceLogForm deviceLogForm;
    DebugLogForm debugLogForm;
    DataGridView.HitTestInfo mouseLocation;
    /// <summary>
    /// Loggers reported removed, mapped to the local time of removal. The timer, the removal
    /// handler and KeepDevice_Click lock it before they use it.
    /// </summary>
    Dictionary<MiWiDevice, DateTime> missingDevices = new Dictionary<MiWiDevice, DateTime>();

    /// <summary>
    /// Flags describing what can be done with the devices in the grid
    /// </summary>
    [Flags]
    private enum DeviceState
    {
        /// <summary>
        /// GetDeviceState ORs these bits together. For example, one selected ready logger that is
        /// stopped and holds data gives CanBeReleased | CanBeStarted | CanBeDownloaded = 32 + 4 +
        /// 16 = 52.
        /// </summary>
        None = 0,
        CanBeClaimed = 1,
        HasOffline = 2,
        CanBeStarted = 4,
        CanBeStopped = 8,
        CanBeDownloaded = 16,
        CanBeReleased = 32,
        /// <summary>
        /// Set only when more than one row is selected and every selected row is ready; it shows
        /// the context menu's change-ID item.
        /// </summary>
        MultipleReady = 128
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public MainForm()
    {
        // Builds every control; all later steps read or set these controls, so this runs first.
        this.InitializeComponent();
        // Runs after InitializeComponent because it reads the width the designer set.
        this.SetWindowSize();

        BindList = new SortableBindingList<MiWiDevice>(this);

        // The upgrade runs before any setting is read, so the reads below see values carried over
        // from an earlier settings version.
        this.UpgradeSettings();
        this.ApplyBranding();
        // Runs before the admin password is tested below, so a password carried over from another
        // machine is already cleared.
        this.CheckMachineHash();

        // The saved search options replace the designer's default of both checked.
        this.searchOptions.SetFirstChecked(CalvaRa.Properties.Settings.Default.SearchID);
        this.searchOptions.SetSecondChecked(CalvaRa.Properties.Settings.Default.SearchSerial);

        bool streamData = CalvaRa.Properties.Settings.Default.StreamData;
        // The menu item and the toolbar button mirror one setting and start in the same state.
        this.GraphWhileOffline.Checked = this.GraphWhileOfflineToolBar.Checked = streamData;
        this.DumpStreamAS.Enabled = CalvaRa.Properties.Settings.Default.ASSaveDataset;
        // A saved height is used only when it is taller than the minimum. For example, with a
        // minimum of 448 a saved 600 gives a 600-pixel window, and a saved 0 keeps the designer
        // height.
        int height = CalvaRa.Properties.Settings.Default.FormHeight;
        if (height > this.MinimumSize.Height)
            this.Height = CalvaRa.Properties.Settings.Default.FormHeight;

        this.mIsDeveloper = false;
        try
        {
            // When the user's domain matches a stored name, an attached debugger turns developer
            // mode on and locks it. Without a debugger, the same domain gets admin mode with no
            // password prompt.
            if (Environment.UserDomainName.CompareTo(ResourceStrings.LookupString(843908408)) == 0)
            {
                if (Debugger.IsAttached)
                    this.mIsDeveloper = this.mDeveloperLocked = this.adminModeMenuItem.Checked = true;
                this.mIsAdmin = !this.mIsDeveloper;
                this.UpdateAdminMode();
            }
        }
        catch (SystemException)
        {
            Debugger.Break();
        }

        // With no admin password set, admin mode starts enabled; otherwise its tools start hidden.
        if (!this.mIsDeveloper && CalvaRa.Properties.Settings.Default.AdminPassword == string.Empty)
        {
            // With no developer mode and no admin password, admin mode starts checked and enabled.
            this.adminModeMenuItem.Checked = this.mIsAdmin = true;
            this.UpdateAdminMode();
        }
        else
        {
            // This branch keeps whatever the domain check set, so a matching domain stays in admin
            // mode even when a password exists.
            this.UpdateAdminMode();
        }

        // The wireless update interval comes from a percentage setting; Settings_Click applies it
        // again after the settings dialog closes.
        MiWiManager.DefaultWirelessUpdateInterval = MiWiDevice.ConvertUpdatePercentageToSeconds(CalvaRa.Properties.Settings.Default.UpdateRatePercentOptions);

        // The communication events are hooked before StartCOMSearch runs at the end, so no attach
        // or removal is missed.
        CommManager.InterfaceAttached += new DeviceProviderChangedDelegate(this.CommManager_InterfaceAttached);
        CommManager.InterfaceRemoved += new DeviceProviderChangedDelegate(this.CommManager_InterfaceRemoved);
        CommManager.ExceptionThrown += new IDeviceProviderExceptionEventHandler(this.CommManager_ExceptionThrown);

        // With auto-generation off, only the designer columns appear, each bound through its
        // DataPropertyName.
        this.deviceDataGridView.AutoGenerateColumns = false;
        this.bindingSource.DataSource = this.BindList;
        this.deviceDataGridView.DataSource = this.bindingSource;
        // The saved column index is used only when it falls inside the column list. For example,
        // with ten columns an index of 10 is ignored and the grid stays unsorted.
        if (CalvaRa.Properties.Settings.Default.SortColumn < this.deviceDataGridView.Columns.Count)
            this.deviceDataGridView.Sort(this.deviceDataGridView.Columns[CalvaRa.Properties.Settings.Default.SortColumn], CalvaRa.Properties.Settings.Default.SortDirection == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
        // Set to true before RefreshConnectionState, so with no station yet the first call takes
        // the disconnected branch and disables the window.
        this.DeviceListLoaded = true;

        this.RefreshConnectionState();

        base.Select();

        // The toolbar button is assigned first. When the menu item's CheckStateChanged handler
        // runs, the two already match, so it returns without filtering.
        this.HideNotMine.Checked = this.HideNotMineToolbar.Checked = CalvaRa.Properties.Settings.Default.HideNotMine;
        this.RecordDebug.Checked = CalvaRa.Properties.Settings.Default.RecordDebug;

        // Every tick calls RefreshTimer_Tick, which applies the offline timeout to missingDevices.
        this.refreshTimer = new System.Windows.Forms.Timer();
        this.refreshTimer.Interval = 1000;
        this.refreshTimer.Tick += new EventHandler(this.RefreshTimer_Tick);
        this.refreshTimer.Start();

        // Only debug lines from the two class names registered here are forwarded to the logger by
        // DebugOut_DebugStringOut.
        DebugOut.DebugStringOut += new DebugOut.GenericStringDelegate(this.DebugOut_DebugStringOut);
        DebugOut.AddDebugFilter(ResourceStrings.LookupString(843908296), true);
        DebugOut.AddDebugFilter(ResourceStrings.LookupString(843908327), true);

        // The form is set as the sync token before the search starts.
        CommManager.SyncToken = this;
        // Started last, so attach events handled through BeginInvoke find the form, the grid
        // binding and the timer already set up.
        CommManager.StartCOMSearch();
    }

    /// <summary>
    /// Destructor
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        // Only managed disposal releases the designer container; the base class disposes the form
        // in both cases.
        if (disposing)
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Designer

    /// <summary>
    /// Builds the menus, the toolbar, the context menu and the grid, and wires their handlers.
    /// Menu, toolbar and context items for the same action share one handler. Logger command items
    /// start disabled until UpdateButtonStates enables them, and several admin items start hidden
    /// until UpdateAdminMode shows them. Minimum and maximum size are both 856 by 448 here;
    /// SetWindowSize widens the height range afterwards.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
        DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
        DataGridViewCellStyle hiddenColumnStyle = new DataGridViewCellStyle();
        this.menuStrip1 = new MenuStrip();
        this.FileSubmenu = new ToolStripMenuItem();
        this.DumpStreamAS = new ToolStripMenuItem();
        this.toolStripSeparator3 = new ToolStripSeparator();
        this.exitMenuItem = new ToolStripMenuItem();
        this.ViewSubmenu = new ToolStripMenuItem();
        this.refreshMenuItem = new ToolStripMenuItem();
        this.HideNotMine = new ToolStripMenuItem();
        this.clearOfflineMenuItem = new ToolStripMenuItem();
        this.LoggerSubmenu = new ToolStripMenuItem();
        this.startMenuItem = new ToolStripMenuItem();
        this.stopMenuItem = new ToolStripMenuItem();
        this.downloadMenuItem = new ToolStripMenuItem();
        this.toolStripSeparator6 = new ToolStripSeparator();
        this.claimMenuItem = new ToolStripMenuItem();
        this.releaseMenuItem = new ToolStripMenuItem();
        this.forceOfflineMenuItem = new ToolStripMenuItem();
        this.ToolsSubmenu = new ToolStripMenuItem();
        this.GraphWhileOffline = new ToolStripMenuItem();
        this.launchSoftwareMenuItem = new ToolStripMenuItem();
        this.toolStripSeparator2 = new ToolStripSeparator();
        this.adminModeMenuItem = new ToolStripMenuItem();
        this.setPasswordMenuItem = new ToolStripMenuItem();
        this.changePasswordMenuItem = new ToolStripMenuItem();
        this.clearPasswordMenuItem = new ToolStripMenuItem();
        this.passwordSeparator = new ToolStripSeparator();
        this.deviceAliasesMenuItem = new ToolStripMenuItem();
        this.debugLogMenuItem = new ToolStripMenuItem();
        this.resetRadiosMenuItem = new ToolStripMenuItem();
        this.RecordDebug = new ToolStripMenuItem();
        this.networkDiagnosticsMenuItem = new ToolStripMenuItem();
        this.deviceInfoMenuItem = new ToolStripMenuItem();
        this.toolStripSeparator4 = new ToolStripSeparator();
        this.updateFirmwareMenuItem = new ToolStripMenuItem();
        this.settingsMenuItem = new ToolStripMenuItem();
        this.HelpSubmenu = new ToolStripMenuItem();
        this.helpMenuItem = new ToolStripMenuItem();
        this.toolStripSeparator5 = new ToolStripSeparator();
        this.exportDebugMenuItem = new ToolStripMenuItem();
        this.aboutMenuItem = new ToolStripMenuItem();
        this.bindingSource = new BindingSource(this.components);
        this.deviceContextMenu = new ContextMenuStrip(this.components);
        this.contextDownload = new ToolStripMenuItem();
        this.contextStop = new ToolStripMenuItem();
        this.contextStart = new ToolStripMenuItem();
        this.contextSeparator = new ToolStripSeparator();
        this.contextClaim = new ToolStripMenuItem();
        this.contextRelease = new ToolStripMenuItem();
        this.contextForceOffline = new ToolStripMenuItem();
        this.contextKeepDevice = new ToolStripMenuItem();
        this.contextChangeId = new ToolStripMenuItem();
        this.startButton = new ToolStripButton();
        this.stopButton = new ToolStripButton();
        this.downloadButton = new ToolStripButton();
        this.toolStripSeparator1 = new ToolStripSeparator();
        this.ToolStrip = new ToolStrip();
        this.claimButton = new ToolStripButton();
        this.releaseButton = new ToolStripButton();
        this.forceOfflineButton = new ToolStripButton();
        this.HideNotMineToolbar = new ToolStripButton();
        this.clearOfflineButton = new ToolStripButton();
        this.refreshButton = new ToolStripButton();
        this.filterTextBox = new ToolStripTextBox();
        this.searchOptions = new CheckBoxHost();
        this.killAllButton = new ToolStripButton();
        this.GraphWhileOfflineToolBar = new ToolStripButton();
        this.launchSoftwareButton = new ToolStripButton();
        this.deviceDataGridView = new SelectionAwareGrid();
        this.hiddenColumn = new DataGridViewTextBoxColumn();
        this.iconColumn = new DataGridViewImageColumn();
        this.ID = new DataGridViewTextBoxColumn();
        this.textColumn1 = new DataGridViewTextBoxColumn();
        this.textColumn2 = new DataGridViewTextBoxColumn();
        this.textColumn3 = new DataGridViewTextBoxColumn();
        this.textColumn4 = new DataGridViewTextBoxColumn();
        this.imageColumn1 = new DataGridViewImageColumn();
        this.imageColumn2 = new DataGridViewImageColumn();
        this.textColumn5 = new DataGridViewTextBoxColumn();
        this.helpProvider = new HelpProvider();
        this.menuStrip1.SuspendLayout();
        ((ISupportInitialize)this.bindingSource).BeginInit();
        this.deviceContextMenu.SuspendLayout();
        this.ToolStrip.SuspendLayout();
        ((ISupportInitialize)this.deviceDataGridView).BeginInit();
        this.SuspendLayout();
        //
        // menuStrip1
        //
        this.menuStrip1.BackColor = SystemColors.Control;
        this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.FileSubmenu,
            this.ViewSubmenu,
            this.LoggerSubmenu,
            this.ToolsSubmenu,
            this.HelpSubmenu});
        this.menuStrip1.Location = new Point(0, 0);
        this.menuStrip1.Name = ResourceStrings.LookupString(843908348);
        this.menuStrip1.RenderMode = ToolStripRenderMode.Professional;
        this.menuStrip1.Size = new Size(840, 24);
        this.menuStrip1.TabIndex = 2;
        //
        // FileSubmenu
        //
        this.FileSubmenu.DropDownItems.AddRange(new ToolStripItem[] {
            this.DumpStreamAS,
            this.toolStripSeparator3,
            this.exitMenuItem});
        this.FileSubmenu.Name = ResourceStrings.LookupString(843908237);
        this.FileSubmenu.Size = new Size(37, 20);
        this.FileSubmenu.Text = ResourceStrings.LookupString(843908250);
        //
        // DumpStreamAS
        //
        this.DumpStreamAS.Name = ResourceStrings.LookupString(843908270);
        this.DumpStreamAS.ShortcutKeys = Keys.S | Keys.Shift | Keys.Control;
        this.DumpStreamAS.Size = new Size(234, 22);
        this.DumpStreamAS.Text = ResourceStrings.LookupString(843908166);
        this.DumpStreamAS.Click += new EventHandler(this.DumpStreamAS_Click);
        //
        // toolStripSeparator3
        //
        this.toolStripSeparator3.Name = ResourceStrings.LookupString(843908191);
        this.toolStripSeparator3.Size = new Size(231, 6);
        //
        // exitMenuItem
        //
        this.exitMenuItem.Name = ResourceStrings.LookupString(843908213);
        this.exitMenuItem.ShortcutKeyDisplayString = string.Empty;
        this.exitMenuItem.ShortcutKeys = Keys.X | Keys.Alt;
        this.exitMenuItem.Size = new Size(234, 22);
        this.exitMenuItem.Text = ResourceStrings.LookupString(843908102);
        this.exitMenuItem.Click += new EventHandler(this.ClickExit_OnClick);
        //
        // ViewSubmenu
        //
        this.ViewSubmenu.DropDownItems.AddRange(new ToolStripItem[] {
            this.refreshMenuItem,
            this.HideNotMine,
            this.clearOfflineMenuItem});
        this.ViewSubmenu.Name = ResourceStrings.LookupString(843908106);
        this.ViewSubmenu.Size = new Size(44, 20);
        this.ViewSubmenu.Text = ResourceStrings.LookupString(843908123);
        //
        // refreshMenuItem
        //
        this.refreshMenuItem.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843908143));
        this.refreshMenuItem.Name = ResourceStrings.LookupString(843908153);
        this.refreshMenuItem.ShortcutKeys = Keys.F5;
        this.refreshMenuItem.Size = new Size(257, 22);
        this.refreshMenuItem.Text = ResourceStrings.LookupString(843908041);
        this.refreshMenuItem.Click += new EventHandler(this.Refresh_Click);
        //
        // HideNotMine
        //
        this.HideNotMine.CheckOnClick = true;
        this.HideNotMine.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843908069));
        this.HideNotMine.Name = ResourceStrings.LookupString(843908091);
        this.HideNotMine.ShortcutKeys = Keys.M | Keys.Alt;
        this.HideNotMine.Size = new Size(257, 22);
        this.HideNotMine.Text = ResourceStrings.LookupString(843907991);
        this.HideNotMine.CheckStateChanged += new EventHandler(this.HideNotMine_ToolbarClick);
        //
        // clearOfflineMenuItem
        //
        this.clearOfflineMenuItem.Enabled = false;
        this.clearOfflineMenuItem.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843908011));
        this.clearOfflineMenuItem.Name = ResourceStrings.LookupString(843907919);
        this.clearOfflineMenuItem.ShortcutKeys = Keys.R | Keys.Control;
        this.clearOfflineMenuItem.Size = new Size(257, 22);
        this.clearOfflineMenuItem.Text = ResourceStrings.LookupString(843907929);
        this.clearOfflineMenuItem.Click += new EventHandler(this.ClearOffline_Click);
        //
        // LoggerSubmenu
        //
        this.LoggerSubmenu.DropDownItems.AddRange(new ToolStripItem[] {
            this.startMenuItem,
            this.stopMenuItem,
            this.downloadMenuItem,
            this.toolStripSeparator6,
            this.claimMenuItem,
            this.releaseMenuItem,
            this.forceOfflineMenuItem});
        this.LoggerSubmenu.Name = ResourceStrings.LookupString(843907847);
        this.LoggerSubmenu.Size = new Size(56, 20);
        this.LoggerSubmenu.Text = ResourceStrings.LookupString(843907858);
        //
        // startMenuItem
        //
        this.startMenuItem.Enabled = false;
        this.startMenuItem.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843907876));
        this.startMenuItem.Name = ResourceStrings.LookupString(843907888);
        this.startMenuItem.ShortcutKeys = Keys.T | Keys.Control;
        this.startMenuItem.Size = new Size(171, 22);
        this.startMenuItem.Text = ResourceStrings.LookupString(843907778);
        this.startMenuItem.Click += new EventHandler(this.Start_Click);
        //
        // stopMenuItem
        //
        this.stopMenuItem.Enabled = false;
        this.stopMenuItem.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843907799));
        this.stopMenuItem.Name = ResourceStrings.LookupString(843907810);
        this.stopMenuItem.ShortcutKeys = Keys.P | Keys.Control;
        this.stopMenuItem.Size = new Size(171, 22);
        this.stopMenuItem.Text = ResourceStrings.LookupString(843907831);
        this.stopMenuItem.Click += new EventHandler(this.StopSelected_Click);
        //
        // downloadMenuItem
        //
        this.downloadMenuItem.Enabled = false;
        this.downloadMenuItem.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843907835));
        this.downloadMenuItem.Name = ResourceStrings.LookupString(843907730);
        this.downloadMenuItem.ShortcutKeys = Keys.D | Keys.Control;
        this.downloadMenuItem.Size = new Size(171, 22);
        this.downloadMenuItem.Text = ResourceStrings.LookupString(843907747);
        this.downloadMenuItem.Click += new EventHandler(this.Download_Click);
        //
        // toolStripSeparator6
        //
        this.toolStripSeparator6.Name = ResourceStrings.LookupString(843907763);
        this.toolStripSeparator6.Size = new Size(168, 6);
        //
        // claimMenuItem
        //
        this.claimMenuItem.Enabled = false;
        this.claimMenuItem.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843907657));
        this.claimMenuItem.Name = ResourceStrings.LookupString(843907685);
        this.claimMenuItem.ShortcutKeys = Keys.M | Keys.Control;
        this.claimMenuItem.Size = new Size(171, 22);
        this.claimMenuItem.Text = ResourceStrings.LookupString(843907703);
        this.claimMenuItem.Click += new EventHandler(this.Claim_Click);
        //
        // releaseMenuItem
        //
        this.releaseMenuItem.Enabled = false;
        this.releaseMenuItem.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843907704));
        this.releaseMenuItem.Name = ResourceStrings.LookupString(843907602);
        this.releaseMenuItem.ShortcutKeys = Keys.R | Keys.Alt;
        this.releaseMenuItem.Size = new Size(171, 22);
        this.releaseMenuItem.Text = ResourceStrings.LookupString(843907618);
        this.releaseMenuItem.Click += new EventHandler(this.Release_Click);
        //
        // forceOfflineMenuItem
        //
        this.forceOfflineMenuItem.Enabled = false;
        this.forceOfflineMenuItem.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843907637));
        this.forceOfflineMenuItem.Name = ResourceStrings.LookupString(843907532);
        this.forceOfflineMenuItem.ShortcutKeys = Keys.N | Keys.Alt;
        this.forceOfflineMenuItem.Size = new Size(171, 22);
        this.forceOfflineMenuItem.Text = ResourceStrings.LookupString(843907549);
        this.forceOfflineMenuItem.Click += new EventHandler(this.MiWiDeviceOffline_Click);
        //
        // ToolsSubmenu
        //
        this.ToolsSubmenu.DropDownItems.AddRange(new ToolStripItem[] {
            this.GraphWhileOffline,
            this.launchSoftwareMenuItem,
            this.toolStripSeparator2,
            this.adminModeMenuItem,
            this.setPasswordMenuItem,
            this.changePasswordMenuItem,
            this.clearPasswordMenuItem,
            this.passwordSeparator,
            this.deviceAliasesMenuItem,
            this.debugLogMenuItem,
            this.resetRadiosMenuItem,
            this.RecordDebug,
            this.networkDiagnosticsMenuItem,
            this.deviceInfoMenuItem,
            this.toolStripSeparator4,
            this.updateFirmwareMenuItem,
            this.settingsMenuItem});
        this.ToolsSubmenu.Name = ResourceStrings.LookupString(843907562);
        this.ToolsSubmenu.Size = new Size(48, 20);
        this.ToolsSubmenu.Text = ResourceStrings.LookupString(843907576);
        //
        // GraphWhileOffline
        //
        this.GraphWhileOffline.CheckOnClick = true;
        this.GraphWhileOffline.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843907469));
        this.GraphWhileOffline.Name = ResourceStrings.LookupString(843907490);
        this.GraphWhileOffline.ShortcutKeyDisplayString = string.Empty;
        this.GraphWhileOffline.ShortcutKeys = Keys.S | Keys.Alt;
        this.GraphWhileOffline.Size = new Size(295, 22);
        this.GraphWhileOffline.Text = ResourceStrings.LookupString(843907505);
        this.GraphWhileOffline.TextAlign = ContentAlignment.MiddleLeft;
        this.GraphWhileOffline.Click += new EventHandler(this.StreamData_Click);
        //
        // launchSoftwareMenuItem
        //
        this.launchSoftwareMenuItem.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843907430));
        this.launchSoftwareMenuItem.Name = ResourceStrings.LookupString(843907451);
        this.launchSoftwareMenuItem.ShortcutKeys = Keys.L | Keys.Control;
        this.launchSoftwareMenuItem.Size = new Size(295, 22);
        this.launchSoftwareMenuItem.Text = ResourceStrings.LookupString(843907346);
        this.launchSoftwareMenuItem.Click += new EventHandler(this.LaunchSoftware_Click);
        //
        // toolStripSeparator2
        //
        this.toolStripSeparator2.Name = ResourceStrings.LookupString(843907378);
        this.toolStripSeparator2.Size = new Size(292, 6);
        //
        // adminModeMenuItem
        //
        this.adminModeMenuItem.CheckOnClick = true;
        this.adminModeMenuItem.Name = ResourceStrings.LookupString(843907279);
        this.adminModeMenuItem.ShortcutKeys = Keys.D | Keys.Alt;
        this.adminModeMenuItem.Size = new Size(295, 22);
        this.adminModeMenuItem.Tag = ResourceStrings.LookupString(843907295);
        this.adminModeMenuItem.Text = ResourceStrings.LookupString(843907298);
        this.adminModeMenuItem.TextAlign = ContentAlignment.MiddleLeft;
        this.adminModeMenuItem.Click += new EventHandler(this.AdminMode_Click);
        //
        // setPasswordMenuItem
        //
        this.setPasswordMenuItem.Name = ResourceStrings.LookupString(843907327);
        this.setPasswordMenuItem.Size = new Size(295, 22);
        this.setPasswordMenuItem.Text = ResourceStrings.LookupString(843907211);
        this.setPasswordMenuItem.Visible = false;
        this.setPasswordMenuItem.Click += new EventHandler(this.SetPassword_Click);
        //
        // changePasswordMenuItem
        //
        this.changePasswordMenuItem.Name = ResourceStrings.LookupString(843907239);
        this.changePasswordMenuItem.Size = new Size(295, 22);
        this.changePasswordMenuItem.Text = ResourceStrings.LookupString(843907262);
        this.changePasswordMenuItem.Visible = false;
        this.changePasswordMenuItem.Click += new EventHandler(this.ChangePassword_Click);
        //
        // clearPasswordMenuItem
        //
        this.clearPasswordMenuItem.Name = ResourceStrings.LookupString(843907145);
        this.clearPasswordMenuItem.Size = new Size(295, 22);
        this.clearPasswordMenuItem.Text = ResourceStrings.LookupString(843907171);
        this.clearPasswordMenuItem.Visible = false;
        this.clearPasswordMenuItem.Click += new EventHandler(this.ClearPassword_Click);
        //
        // passwordSeparator
        //
        this.passwordSeparator.Name = ResourceStrings.LookupString(843907197);
        this.passwordSeparator.Size = new Size(292, 6);
        //
        // deviceAliasesMenuItem
        //
        this.deviceAliasesMenuItem.Name = ResourceStrings.LookupString(843907083);
        this.deviceAliasesMenuItem.Size = new Size(295, 22);
        this.deviceAliasesMenuItem.Text = ResourceStrings.LookupString(843907099);
        this.deviceAliasesMenuItem.Click += new EventHandler(this.DeviceAliases_Click);
        //
        // debugLogMenuItem
        //
        this.debugLogMenuItem.Name = ResourceStrings.LookupString(843907124);
        this.debugLogMenuItem.Size = new Size(295, 22);
        this.debugLogMenuItem.Text = ResourceStrings.LookupString(843911108);
        this.debugLogMenuItem.Visible = false;
        this.debugLogMenuItem.Click += new EventHandler(this.OnClick_DebugMenuItem);
        //
        // resetRadiosMenuItem
        //
        this.resetRadiosMenuItem.Name = ResourceStrings.LookupString(843911127);
        this.resetRadiosMenuItem.ShortcutKeyDisplayString = string.Empty;
        this.resetRadiosMenuItem.Size = new Size(295, 22);
        this.resetRadiosMenuItem.Text = ResourceStrings.LookupString(843911129);
        this.resetRadiosMenuItem.TextAlign = ContentAlignment.MiddleLeft;
        this.resetRadiosMenuItem.Visible = false;
        this.resetRadiosMenuItem.Click += new EventHandler(this.ResetRadios_Clicked);
        //
        // RecordDebug
        //
        this.RecordDebug.CheckOnClick = true;
        this.RecordDebug.Name = ResourceStrings.LookupString(843911158);
        this.RecordDebug.Size = new Size(295, 22);
        this.RecordDebug.Text = ResourceStrings.LookupString(843911057);
        this.RecordDebug.Click += new EventHandler(this.RecordDebug_Click);
        //
        // networkDiagnosticsMenuItem
        //
        this.networkDiagnosticsMenuItem.Name = ResourceStrings.LookupString(843911080);
        this.networkDiagnosticsMenuItem.ShortcutKeyDisplayString = string.Empty;
        this.networkDiagnosticsMenuItem.Size = new Size(295, 22);
        this.networkDiagnosticsMenuItem.Text = ResourceStrings.LookupString(843910980);
        this.networkDiagnosticsMenuItem.TextAlign = ContentAlignment.MiddleLeft;
        this.networkDiagnosticsMenuItem.Visible = false;
        this.networkDiagnosticsMenuItem.Click += new EventHandler(this.NetworkDiagnostics_Click);
        //
        // deviceInfoMenuItem
        //
        this.deviceInfoMenuItem.Name = ResourceStrings.LookupString(843911003);
        this.deviceInfoMenuItem.Size = new Size(295, 22);
        this.deviceInfoMenuItem.Text = ResourceStrings.LookupString(843911033);
        this.deviceInfoMenuItem.Visible = false;
        this.deviceInfoMenuItem.Click += new EventHandler(this.DeviceInfo_Click);
        //
        // toolStripSeparator4
        //
        this.toolStripSeparator4.Name = ResourceStrings.LookupString(843910934);
        this.toolStripSeparator4.Size = new Size(292, 6);
        //
        // updateFirmwareMenuItem
        //
        this.updateFirmwareMenuItem.Name = ResourceStrings.LookupString(843910956);
        this.updateFirmwareMenuItem.Size = new Size(295, 22);
        this.updateFirmwareMenuItem.Text = ResourceStrings.LookupString(843910871);
        this.updateFirmwareMenuItem.Click += new EventHandler(this.UpdateFirmware_Click);
        //
        // settingsMenuItem
        //
        this.settingsMenuItem.Name = ResourceStrings.LookupString(843910894);
        this.settingsMenuItem.ShortcutKeyDisplayString = string.Empty;
        this.settingsMenuItem.ShortcutKeys = Keys.O | Keys.Alt;
        this.settingsMenuItem.Size = new Size(295, 22);
        this.settingsMenuItem.Text = ResourceStrings.LookupString(843910910);
        this.settingsMenuItem.TextAlign = ContentAlignment.MiddleLeft;
        this.settingsMenuItem.Click += new EventHandler(this.Settings_Click);
        //
        // HelpSubmenu
        //
        this.HelpSubmenu.DropDownItems.AddRange(new ToolStripItem[] {
            this.helpMenuItem,
            this.toolStripSeparator5,
            this.exportDebugMenuItem,
            this.aboutMenuItem});
        this.HelpSubmenu.Name = ResourceStrings.LookupString(843910785);
        this.HelpSubmenu.Size = new Size(44, 20);
        this.HelpSubmenu.Text = ResourceStrings.LookupString(843910821);
        //
        // helpMenuItem
        //
        this.helpMenuItem.Name = ResourceStrings.LookupString(843910824);
        this.helpMenuItem.ShortcutKeys = Keys.F1;
        this.helpMenuItem.Size = new Size(173, 22);
        this.helpMenuItem.Text = ResourceStrings.LookupString(843910843);
        this.helpMenuItem.Click += new EventHandler(this.ClickHelpMenuItem_Click);
        //
        // toolStripSeparator5
        //
        this.toolStripSeparator5.Name = ResourceStrings.LookupString(843910730);
        this.toolStripSeparator5.Size = new Size(170, 6);
        //
        // exportDebugMenuItem
        //
        this.exportDebugMenuItem.Name = ResourceStrings.LookupString(843910752);
        this.exportDebugMenuItem.Size = new Size(173, 22);
        this.exportDebugMenuItem.Text = ResourceStrings.LookupString(843910778);
        this.exportDebugMenuItem.Visible = false;
        this.exportDebugMenuItem.Click += new EventHandler(this.ExportDebugInformation_Click);
        //
        // aboutMenuItem
        //
        this.aboutMenuItem.Name = ResourceStrings.LookupString(843910675);
        this.aboutMenuItem.Size = new Size(173, 22);
        this.aboutMenuItem.Text = ResourceStrings.LookupString(843910708);
        this.aboutMenuItem.Click += new EventHandler(this.About_Click);
        //
        // deviceContextMenu
        //
        this.deviceContextMenu.Items.AddRange(new ToolStripItem[] {
            this.contextDownload,
            this.contextStop,
            this.contextStart,
            this.contextSeparator,
            this.contextClaim,
            this.contextRelease,
            this.contextForceOffline,
            this.contextKeepDevice,
            this.contextChangeId});
        this.deviceContextMenu.Name = ResourceStrings.LookupString(843910712);
        this.deviceContextMenu.Size = new Size(153, 208);
        this.deviceContextMenu.Closed += new ToolStripDropDownClosedEventHandler(this.deviceContextMenu_Closed);
        this.deviceContextMenu.Closing += new ToolStripDropDownClosingEventHandler(this.deviceContextMenu_Closing);
        //
        // contextDownload
        //
        this.contextDownload.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910602));
        this.contextDownload.Name = ResourceStrings.LookupString(843910626);
        this.contextDownload.Size = new Size(152, 22);
        this.contextDownload.Text = ResourceStrings.LookupString(843910640);
        this.contextDownload.Click += new EventHandler(this.Download_Click);
        //
        // contextStop
        //
        this.contextStop.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910531));
        this.contextStop.Name = ResourceStrings.LookupString(843910559);
        this.contextStop.Size = new Size(152, 22);
        this.contextStop.Text = ResourceStrings.LookupString(843910561);
        this.contextStop.Click += new EventHandler(this.StopSelected_Click);
        //
        // contextStart
        //
        this.contextStart.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910580));
        this.contextStart.Name = ResourceStrings.LookupString(843910465);
        this.contextStart.Size = new Size(152, 22);
        this.contextStart.Text = ResourceStrings.LookupString(843910480);
        this.contextStart.Click += new EventHandler(this.Start_Click);
        //
        // contextSeparator
        //
        this.contextSeparator.Name = ResourceStrings.LookupString(843910500);
        this.contextSeparator.Size = new Size(149, 6);
        //
        // contextClaim
        //
        this.contextClaim.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910505));
        this.contextClaim.Name = ResourceStrings.LookupString(843910402);
        this.contextClaim.Size = new Size(152, 22);
        this.contextClaim.Text = ResourceStrings.LookupString(843910421);
        this.contextClaim.Click += new EventHandler(this.Claim_Click);
        //
        // contextRelease
        //
        this.contextRelease.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910425));
        this.contextRelease.Name = ResourceStrings.LookupString(843910448);
        this.contextRelease.Size = new Size(152, 22);
        this.contextRelease.Text = ResourceStrings.LookupString(843910337);
        this.contextRelease.Click += new EventHandler(this.Release_Click);
        //
        // contextForceOffline
        //
        this.contextForceOffline.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910355));
        this.contextForceOffline.Name = ResourceStrings.LookupString(843910379);
        this.contextForceOffline.Size = new Size(152, 22);
        this.contextForceOffline.Text = ResourceStrings.LookupString(843910393);
        this.contextForceOffline.Click += new EventHandler(this.MiWiDeviceOffline_Click);
        //
        // contextKeepDevice
        //
        this.contextKeepDevice.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910281));
        this.contextKeepDevice.Name = ResourceStrings.LookupString(843910307);
        this.contextKeepDevice.Size = new Size(152, 22);
        this.contextKeepDevice.Text = ResourceStrings.LookupString(843910323);
        this.contextKeepDevice.Click += new EventHandler(this.KeepDevice_Click);
        //
        // contextChangeId
        //
        this.contextChangeId.Name = ResourceStrings.LookupString(843910212);
        this.contextChangeId.Size = new Size(152, 22);
        this.contextChangeId.Text = ResourceStrings.LookupString(843910225);
        this.contextChangeId.Click += new EventHandler(this.ChangeId_Click);
        //
        // startButton
        //
        this.startButton.AutoSize = false;
        this.startButton.Enabled = false;
        this.startButton.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910252));
        this.startButton.ImageTransparentColor = Color.Magenta;
        this.startButton.Name = ResourceStrings.LookupString(843910265);
        this.startButton.Size = new Size(41, 34);
        this.startButton.ToolTipText = ResourceStrings.LookupString(843910480);
        this.startButton.Click += new EventHandler(this.Start_Click);
        //
        // stopButton
        //
        this.stopButton.AutoSize = false;
        this.stopButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.stopButton.Enabled = false;
        this.stopButton.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910152));
        this.stopButton.ImageTransparentColor = Color.Magenta;
        this.stopButton.Name = ResourceStrings.LookupString(843910180);
        this.stopButton.Size = new Size(41, 34);
        this.stopButton.Text = ResourceStrings.LookupString(843910561);
        this.stopButton.Click += new EventHandler(this.StopSelected_Click);
        //
        // downloadButton
        //
        this.downloadButton.AutoSize = false;
        this.downloadButton.BackColor = SystemColors.Control;
        this.downloadButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.downloadButton.Enabled = false;
        this.downloadButton.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910198));
        this.downloadButton.ImageTransparentColor = Color.Magenta;
        this.downloadButton.Name = ResourceStrings.LookupString(843910094);
        this.downloadButton.Size = new Size(41, 34);
        this.downloadButton.ToolTipText = ResourceStrings.LookupString(843910640);
        this.downloadButton.Click += new EventHandler(this.Download_Click);
        //
        // toolStripSeparator1
        //
        this.toolStripSeparator1.AutoSize = false;
        this.toolStripSeparator1.Margin = new Padding(3, 0, 3, 0);
        this.toolStripSeparator1.Name = ResourceStrings.LookupString(843910108);
        this.toolStripSeparator1.Size = new Size(6, 34);
        //
        // ToolStrip
        //
        this.ToolStrip.GripStyle = ToolStripGripStyle.Hidden;
        this.ToolStrip.ImageScalingSize = new Size(41, 34);
        this.ToolStrip.Items.AddRange(new ToolStripItem[] {
            this.claimButton,
            this.releaseButton,
            this.forceOfflineButton,
            this.startButton,
            this.stopButton,
            this.downloadButton,
            this.toolStripSeparator1,
            this.HideNotMineToolbar,
            this.clearOfflineButton,
            this.refreshButton,
            this.filterTextBox,
            this.searchOptions,
            this.killAllButton,
            this.GraphWhileOfflineToolBar,
            this.launchSoftwareButton});
        this.ToolStrip.Location = new Point(0, 24);
        this.ToolStrip.Name = ResourceStrings.LookupString(843910122);
        this.ToolStrip.Padding = new Padding(5, 0, 5, 0);
        this.ToolStrip.RenderMode = ToolStripRenderMode.System;
        this.ToolStrip.Size = new Size(840, 41);
        this.ToolStrip.TabIndex = 22;
        //
        // claimButton
        //
        this.claimButton.AutoSize = false;
        this.claimButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.claimButton.Enabled = false;
        this.claimButton.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910138));
        this.claimButton.ImageTransparentColor = Color.Magenta;
        this.claimButton.Name = ResourceStrings.LookupString(843910039);
        this.claimButton.Size = new Size(41, 34);
        this.claimButton.Text = ResourceStrings.LookupString(843910421);
        this.claimButton.Click += new EventHandler(this.Claim_Click);
        //
        // releaseButton
        //
        this.releaseButton.AutoSize = false;
        this.releaseButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.releaseButton.Enabled = false;
        this.releaseButton.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910054));
        this.releaseButton.ImageTransparentColor = Color.Magenta;
        this.releaseButton.Name = ResourceStrings.LookupString(843910065);
        this.releaseButton.Size = new Size(41, 34);
        this.releaseButton.Text = ResourceStrings.LookupString(843910337);
        this.releaseButton.Click += new EventHandler(this.Release_Click);
        //
        // forceOfflineButton
        //
        this.forceOfflineButton.AutoSize = false;
        this.forceOfflineButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.forceOfflineButton.Enabled = false;
        this.forceOfflineButton.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843909966));
        this.forceOfflineButton.ImageTransparentColor = Color.Magenta;
        this.forceOfflineButton.Name = ResourceStrings.LookupString(843909986);
        this.forceOfflineButton.Size = new Size(41, 34);
        this.forceOfflineButton.Text = ResourceStrings.LookupString(843910393);
        this.forceOfflineButton.Visible = false;
        this.forceOfflineButton.Click += new EventHandler(this.MiWiDeviceOffline_Click);
        //
        // HideNotMineToolbar
        //
        this.HideNotMineToolbar.AutoSize = false;
        this.HideNotMineToolbar.CheckOnClick = true;
        this.HideNotMineToolbar.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.HideNotMineToolbar.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843910012));
        this.HideNotMineToolbar.ImageTransparentColor = Color.Magenta;
        this.HideNotMineToolbar.Name = ResourceStrings.LookupString(843909907);
        this.HideNotMineToolbar.Size = new Size(41, 34);
        this.HideNotMineToolbar.Text = ResourceStrings.LookupString(843909932);
        this.HideNotMineToolbar.ToolTipText = ResourceStrings.LookupString(843909939);
        this.HideNotMineToolbar.Click += new EventHandler(this.HideNotMine_ToolbarClick);
        //
        // clearOfflineButton
        //
        this.clearOfflineButton.AutoSize = false;
        this.clearOfflineButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.clearOfflineButton.Enabled = false;
        this.clearOfflineButton.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843909846));
        this.clearOfflineButton.ImageTransparentColor = Color.Magenta;
        this.clearOfflineButton.Name = ResourceStrings.LookupString(843909867);
        this.clearOfflineButton.Size = new Size(41, 34);
        this.clearOfflineButton.Text = ResourceStrings.LookupString(843910323);
        this.clearOfflineButton.ToolTipText = ResourceStrings.LookupString(843909762);
        this.clearOfflineButton.Click += new EventHandler(this.ClearOffline_Click);
        //
        // refreshButton
        //
        this.refreshButton.AutoSize = false;
        this.refreshButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.refreshButton.Enabled = false;
        this.refreshButton.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843909795));
        this.refreshButton.ImageTransparentColor = Color.Magenta;
        this.refreshButton.Name = ResourceStrings.LookupString(843909818);
        this.refreshButton.Size = new Size(41, 34);
        this.refreshButton.Text = ResourceStrings.LookupString(843909707);
        this.refreshButton.ToolTipText = ResourceStrings.LookupString(843909725);
        this.refreshButton.Click += new EventHandler(this.Refresh_Click);
        //
        // filterTextBox
        //
        this.filterTextBox.Margin = new Padding(3, 0, 3, 0);
        this.filterTextBox.Name = ResourceStrings.LookupString(843909736);
        this.filterTextBox.Size = new Size(100, 41);
        // Mono sizes a tool strip text box by its text, so an empty one is zero wide; .NET keeps the
        // width above.
        this.filterTextBox.TextBox.MinimumSize = new Size(100, 0);
        this.filterTextBox.ToolTipText = ResourceStrings.LookupString(843909638);
        this.filterTextBox.TextChanged += new EventHandler(this.filterTextBox_TextChanged);
        //
        // searchOptions
        //
        this.searchOptions.AutoSize = false;
        this.searchOptions.BackColor = Color.Transparent;
        this.searchOptions.Font = new Font(ResourceStrings.LookupString(843913256), 8.25f);
        this.searchOptions.SetFirstChecked(true);
        this.searchOptions.Name = ResourceStrings.LookupString(843909643);
        this.searchOptions.SetSecondChecked(true);
        this.searchOptions.Size = new Size(110, 34);
        this.searchOptions.AddFirstClickHandler(new EventHandler(this.SearchOptions_Changed));
        this.searchOptions.AddSecondClickHandler(new EventHandler(this.SearchOptions_Changed));
        //
        // killAllButton
        //
        this.killAllButton.AutoSize = false;
        this.killAllButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.killAllButton.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843909656));
        this.killAllButton.ImageTransparentColor = Color.Magenta;
        this.killAllButton.Name = ResourceStrings.LookupString(843909683);
        this.killAllButton.Size = new Size(41, 34);
        this.killAllButton.Text = ResourceStrings.LookupString(843909568);
        this.killAllButton.Visible = false;
        this.killAllButton.Click += new EventHandler(this.KillAll_Click);
        //
        // GraphWhileOfflineToolBar
        //
        this.GraphWhileOfflineToolBar.CheckOnClick = true;
        this.GraphWhileOfflineToolBar.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.GraphWhileOfflineToolBar.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843909596));
        this.GraphWhileOfflineToolBar.ImageTransparentColor = Color.Magenta;
        this.GraphWhileOfflineToolBar.Name = ResourceStrings.LookupString(843909618);
        this.GraphWhileOfflineToolBar.Size = new Size(45, 38);
        this.GraphWhileOfflineToolBar.Text = ResourceStrings.LookupString(843909518);
        this.GraphWhileOfflineToolBar.ToolTipText = ResourceStrings.LookupString(843909523);
        this.GraphWhileOfflineToolBar.Click += new EventHandler(this.StreamData_Click);
        //
        // launchSoftwareButton
        //
        this.launchSoftwareButton.AutoSize = false;
        this.launchSoftwareButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.launchSoftwareButton.Image = (Image)resources.GetObject(ResourceStrings.LookupString(843909563));
        this.launchSoftwareButton.ImageTransparentColor = Color.Magenta;
        this.launchSoftwareButton.Name = ResourceStrings.LookupString(843909469);
        this.launchSoftwareButton.Size = new Size(45, 38);
        this.launchSoftwareButton.Text = ResourceStrings.LookupString(843909493);
        this.launchSoftwareButton.Click += new EventHandler(this.LaunchSoftware_Click);
        //
        // deviceDataGridView
        //
        this.deviceDataGridView.AllowUserToAddRows = false;
        this.deviceDataGridView.AllowUserToDeleteRows = false;
        this.deviceDataGridView.AllowUserToResizeColumns = false;
        this.deviceDataGridView.AllowUserToResizeRows = false;
        this.deviceDataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
        this.deviceDataGridView.BackgroundColor = SystemColors.Window;
        this.deviceDataGridView.CausesValidation = false;
        this.deviceDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
        headerStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        headerStyle.BackColor = SystemColors.Control;
        headerStyle.Font = new Font(ResourceStrings.LookupString(843913256), 8.25f);
        headerStyle.ForeColor = SystemColors.WindowText;
        headerStyle.SelectionBackColor = SystemColors.Highlight;
        headerStyle.SelectionForeColor = SystemColors.HighlightText;
        headerStyle.WrapMode = DataGridViewTriState.True;
        this.deviceDataGridView.ColumnHeadersDefaultCellStyle = headerStyle;
        this.deviceDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.deviceDataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this.hiddenColumn,
            this.iconColumn,
            this.ID,
            this.textColumn1,
            this.textColumn2,
            this.textColumn3,
            this.textColumn4,
            this.imageColumn1,
            this.imageColumn2,
            this.textColumn5});
        cellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        cellStyle.BackColor = SystemColors.Window;
        cellStyle.Font = new Font(ResourceStrings.LookupString(843913256), 8.25f);
        cellStyle.ForeColor = SystemColors.ControlText;
        cellStyle.SelectionBackColor = SystemColors.Highlight;
        cellStyle.SelectionForeColor = SystemColors.HighlightText;
        cellStyle.WrapMode = DataGridViewTriState.False;
        this.deviceDataGridView.DefaultCellStyle = cellStyle;
        this.deviceDataGridView.EditMode = DataGridViewEditMode.EditOnKeystroke;
        this.deviceDataGridView.Location = new Point(6, 65);
        this.deviceDataGridView.Name = ResourceStrings.LookupString(843909396);
        this.deviceDataGridView.RowHeadersVisible = false;
        this.deviceDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
        this.deviceDataGridView.RowTemplate.Height = 35;
        this.deviceDataGridView.RowTemplate.ReadOnly = true;
        this.deviceDataGridView.ScrollBars = ScrollBars.Vertical;
        this.deviceDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        this.deviceDataGridView.Size = new Size(829, 339);
        this.deviceDataGridView.TabIndex = 1;
        this.deviceDataGridView.AddMouseSelectionHandler(new SelectionAwareGrid.MouseSelectionHandler(this.deviceDataGridView_MouseSelection));
        this.deviceDataGridView.CellDoubleClick += new DataGridViewCellEventHandler(this.deviceDataGridView_CellDoubleClick);
        this.deviceDataGridView.CellEndEdit += new DataGridViewCellEventHandler(this.deviceDataGridView_CellEndEdit);
        this.deviceDataGridView.CellValidating += new DataGridViewCellValidatingEventHandler(this.deviceDataGridView_CellValidating);
        this.deviceDataGridView.CellValueChanged += new DataGridViewCellEventHandler(this.deviceDataGridView_CellValueChanged);
        this.deviceDataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.deviceDataGridView_RowsAdded);
        this.deviceDataGridView.Scroll += new ScrollEventHandler(this.deviceDataGridView_Scroll);
        this.deviceDataGridView.SelectionChanged += new EventHandler(this.deviceDataGridView_SelectionChanged);
        //
        // hiddenColumn
        //
        this.hiddenColumn.DataPropertyName = ResourceStrings.LookupString(843909413);
        hiddenColumnStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        this.hiddenColumn.DefaultCellStyle = hiddenColumnStyle;
        this.hiddenColumn.HeaderText = ResourceStrings.LookupString(843909427);
        this.hiddenColumn.Name = ResourceStrings.LookupString(843909326);
        this.hiddenColumn.ReadOnly = true;
        this.hiddenColumn.Visible = false;
        //
        // iconColumn
        //
        this.iconColumn.DataPropertyName = ResourceStrings.LookupString(843909339);
        this.iconColumn.HeaderText = ResourceStrings.LookupString(843909339);
        this.iconColumn.Name = ResourceStrings.LookupString(843909358);
        this.iconColumn.ReadOnly = true;
        this.iconColumn.Resizable = DataGridViewTriState.False;
        this.iconColumn.Width = 35;
        //
        // ID
        //
        this.ID.DataPropertyName = ResourceStrings.LookupString(843909360);
        this.ID.HeaderText = ResourceStrings.LookupString(843909360);
        this.ID.MaxInputLength = 16;
        this.ID.Name = ResourceStrings.LookupString(843909369);
        //
        // textColumn1
        //
        this.textColumn1.DataPropertyName = ResourceStrings.LookupString(843909271);
        this.textColumn1.HeaderText = ResourceStrings.LookupString(843909274);
        this.textColumn1.Name = ResourceStrings.LookupString(843912726);
        this.textColumn1.ReadOnly = true;
        //
        // textColumn2
        //
        this.textColumn2.DataPropertyName = ResourceStrings.LookupString(843912844);
        this.textColumn2.HeaderText = ResourceStrings.LookupString(843909281);
        this.textColumn2.Name = ResourceStrings.LookupString(843909296);
        this.textColumn2.ReadOnly = true;
        //
        // textColumn3
        //
        this.textColumn3.DataPropertyName = ResourceStrings.LookupString(843909194);
        this.textColumn3.HeaderText = ResourceStrings.LookupString(843909212);
        this.textColumn3.Name = ResourceStrings.LookupString(843909216);
        this.textColumn3.ReadOnly = true;
        this.textColumn3.Width = 90;
        //
        // textColumn4
        //
        this.textColumn4.DataPropertyName = ResourceStrings.LookupString(843909235);
        this.textColumn4.HeaderText = ResourceStrings.LookupString(843909235);
        this.textColumn4.Name = ResourceStrings.LookupString(843909124);
        this.textColumn4.ReadOnly = true;
        this.textColumn4.Width = 135;
        //
        // imageColumn1
        //
        this.imageColumn1.DataPropertyName = ResourceStrings.LookupString(843909140);
        this.imageColumn1.FillWeight = 50f;
        this.imageColumn1.HeaderText = ResourceStrings.LookupString(843909153);
        this.imageColumn1.Name = ResourceStrings.LookupString(843909170);
        this.imageColumn1.ReadOnly = true;
        this.imageColumn1.Resizable = DataGridViewTriState.False;
        this.imageColumn1.Width = 75;
        //
        // imageColumn2
        //
        this.imageColumn2.DataPropertyName = ResourceStrings.LookupString(843921346);
        this.imageColumn2.HeaderText = ResourceStrings.LookupString(843921374);
        this.imageColumn2.Name = ResourceStrings.LookupString(843921376);
        this.imageColumn2.ReadOnly = true;
        this.imageColumn2.Resizable = DataGridViewTriState.False;
        this.imageColumn2.Width = 75;
        //
        // textColumn5
        //
        this.textColumn5.DataPropertyName = ResourceStrings.LookupString(843921403);
        this.textColumn5.HeaderText = ResourceStrings.LookupString(843921289);
        this.textColumn5.Name = ResourceStrings.LookupString(843921316);
        this.textColumn5.ReadOnly = true;
        //
        // MainForm
        //
        this.AllowDrop = true;
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CausesValidation = false;
        this.ClientSize = new Size(840, 410);
        this.Controls.Add(this.ToolStrip);
        this.Controls.Add(this.menuStrip1);
        this.Controls.Add(this.deviceDataGridView);
        this.Cursor = Cursors.Default;
        this.DoubleBuffered = true;
        this.Font = new Font(ResourceStrings.LookupString(843913256), 8.25f);
        this.HelpButton = true;
        this.helpProvider.SetHelpNavigator(this, HelpNavigator.TableOfContents);
        this.Icon = (Icon)resources.GetObject(ResourceStrings.LookupString(843921329));
        this.KeyPreview = true;
        this.MainMenuStrip = this.menuStrip1;
        this.MaximizeBox = false;
        this.MaximumSize = new Size(856, 448);
        this.MinimumSize = new Size(856, 448);
        this.Name = ResourceStrings.LookupString(843921230);
        this.helpProvider.SetShowHelp(this, true);
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = ResourceStrings.LookupString(843921244);
        this.FormClosing += new FormClosingEventHandler(this.Exit_Confirm);
        this.KeyDown += new KeyEventHandler(this.MainForm_KeyDown);
        this.menuStrip1.ResumeLayout(false);
        this.menuStrip1.PerformLayout();
        ((ISupportInitialize)this.bindingSource).EndInit();
        this.deviceContextMenu.ResumeLayout(false);
        this.ToolStrip.ResumeLayout(false);
        this.ToolStrip.PerformLayout();
        ((ISupportInitialize)this.deviceDataGridView).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    #region Startup

    /// <summary>
    /// Locks the window width and lets it grow to the screen height
    /// </summary>
    private void SetWindowSize()
    {
        // Equal minimum and maximum widths lock the width, while the height may range from the
        // designer minimum up to the primary screen height. For example, with a width of 856 on a
        // 1080-pixel screen the height can range from 448 to 1080.
        this.MinimumSize = new Size(this.Width, this.MinimumSize.Height);
        this.MaximumSize = new Size(this.Width, Screen.PrimaryScreen.Bounds.Height);
    }

    /// <summary>
    /// Upgrades the user settings and recovers from a corrupt configuration file
    /// </summary>
    private void UpgradeSettings()
    {
        // The finally block runs the settings upgrade even after a corrupt file has been
        // recovered.
        try
        {
            try
            {
                // Opening the per-user configuration here makes a corrupt file raise
                // ConfigurationErrorsException before any setting is read.
                System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
                // CallUpgrade is true in a fresh settings version. Upgrade copies earlier values
                // across, and clearing and saving the flag makes this happen once.
                if (CalvaRa.Properties.Settings.Default.CallUpgrade)
                {
                    CalvaRa.Properties.Settings.Default.Upgrade();
                    CalvaRa.Properties.Settings.Default.CallUpgrade = false;
                    CalvaRa.Properties.Settings.Default.Save();
                }
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                // An XML parse failure names the file on the outer exception; otherwise the name
                // comes from the inner configuration exception.
                string fileName = string.Empty;
                if (ex.InnerException is XmlException)
                    fileName = ex.Filename;
                else
                    fileName = ((System.Configuration.ConfigurationErrorsException)ex.InnerException).Filename;

                // The corrupt file is renamed by inserting a marker before the last occurrence of
                // a separator string. The backup name adds the same suffix that Exit_Confirm uses
                // when it writes the backup copy.
                string corruptPath = fileName.Insert(fileName.LastIndexOf(ResourceStrings.LookupString(843921176)), ResourceStrings.LookupString(843921184));
                string backupPath = fileName + ResourceStrings.LookupString(843921203);
                // An older corrupt copy is deleted first, because File.Move fails when the target
                // already exists.
                if (File.Exists(corruptPath))
                    File.Delete(corruptPath);
                File.Move(fileName, corruptPath);

                string productName = ProviderRegistry.GetProvider().GetProductName();
                // A backup from the last clean exit is copied over the broken file. Without one,
                // the message tells the user where the corrupt file was moved.
                if (File.Exists(backupPath))
                {
                    File.Copy(backupPath, fileName, true);
                    MessageBox.Show(ResourceStrings.LookupString(843921094) + productName + ResourceStrings.LookupString(843921098), ResourceStrings.LookupString(843920897), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    MessageBox.Show(ResourceStrings.LookupString(843921094) + productName + ResourceStrings.LookupString(843920921) + corruptPath, ResourceStrings.LookupString(843920726), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
        finally
        {
            // The upgrade check is repeated here because the recovery path skips the same check in
            // the try block.
            if (CalvaRa.Properties.Settings.Default.CallUpgrade)
            {
                CalvaRa.Properties.Settings.Default.Upgrade();
                CalvaRa.Properties.Settings.Default.CallUpgrade = false;
                CalvaRa.Properties.Settings.Default.Save();
            }
        }
    }

    /// <summary>
    /// Applies the product title and icon
    /// </summary>
    private void ApplyBranding()
    {
        // The title and icon come from the provider. Only non-OEM builds look for the companion
        // software.
        this.Text = ProviderRegistry.GetProvider().GetProductName();
        this.Icon = ProviderRegistry.GetProvider().GetIcon();
        if (!ProviderRegistry.GetProvider().IsOemBuild())
            this.LocateSoftware();
    }

    /// <summary>
    /// Clears the admin password when the settings come from another machine
    /// </summary>
    private void CheckMachineHash()
    {
        // The machine name hash ties the admin password to this machine. On first run the hash is
        // stored. On a mismatch the password is cleared, admin access is open and this machine's
        // hash is stored, so a password set afterwards is kept.
        string hash = Environment.MachineName.GetMD5Hash();
        // On first run the hash is only set in memory; it is persisted with the next save of the
        // settings, such as the one on close.
        if (CalvaRa.Properties.Settings.Default.HashCheck == string.Empty)
        {
            CalvaRa.Properties.Settings.Default.HashCheck = hash;
            return;
        }

        if (string.Compare(CalvaRa.Properties.Settings.Default.HashCheck, hash) != 0)
        {
            CalvaRa.Properties.Settings.Default.AdminPassword = string.Empty;
            CalvaRa.Properties.Settings.Default.HashCheck = hash;
        }
    }

    /// <summary>
    /// Finds the companion software on this machine
    /// </summary>
    private void LocateSoftware()
    {
        try
        {
            // A blank saved location starts a search: first Program Files, then two registry
            // paths.
            string location = CalvaRa.Properties.Settings.Default.SoftwareLocation.Trim();
            if (location == string.Empty)
            {
                DirectoryInfo programFiles = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                // Looks for a matching file name, compared in lower case, directly inside each
                // top-level Program Files folder. When several match, the last one found wins.
                FileInfo found = programFiles.GetDirectories()
                    .SelectMany(directory => directory.GetFiles().Where(file => file.Name.ToLower() == ResourceStrings.LookupString(843915849)))
                    .LastOrDefault();
                if (found != null)
                {
                    CalvaRa.Properties.Settings.Default.SoftwareLocation = found.FullName;
                    return;
                }

                // The registry path gets an extra segment on systems whose major OS version is
                // above 5. For example, version 6 adds it and version 5 does not.
                string keyPath = ResourceStrings.LookupString(843916620);
                int major = Environment.OSVersion.Version.Major;
                if (major > 5)
                    keyPath += ResourceStrings.LookupString(843916639);
                keyPath += ResourceStrings.LookupString(843916650);
                // The alternate path shares the prefix built so far but ends differently; the main
                // path is finished on the next line.
                string alternatePath = keyPath + ResourceStrings.LookupString(843916562);
                keyPath += ResourceStrings.LookupString(843916579);

                // Under the main path, the newest versioned sub key holds the full location in one
                // value. Under the alternate path, its value gets a suffix appended.
                RegistryKey key = this.FindNewestKey(keyPath);
                if (key != null)
                {
                    using (key)
                        CalvaRa.Properties.Settings.Default.SoftwareLocation = key.GetValue(ResourceStrings.LookupString(843916592)).ToString();
                    return;
                }

                key = this.FindNewestKey(alternatePath);
                if (key != null)
                {
                    using (key)
                        CalvaRa.Properties.Settings.Default.SoftwareLocation = key.GetValue(ResourceStrings.LookupString(843916494)).ToString() + ResourceStrings.LookupString(843916501);
                    return;
                }

                MessageBox.Show(ResourceStrings.LookupString(843916527), ResourceStrings.LookupString(843916412));
            }
            else if (!File.Exists(location))
            {
                // A saved location that no longer exists is reported and cleared, so the next
                // start searches again.
                MessageBox.Show(ResourceStrings.LookupString(843916297), ResourceStrings.LookupString(843908360));
                CalvaRa.Properties.Settings.Default.SoftwareLocation = string.Empty;
            }
        }
        catch (SecurityException)
        {
        }
        catch
        {
            // Security exceptions, such as denied registry or folder access, are ignored without a
            // message; any other failure in the search shows this message.
            MessageBox.Show(ResourceStrings.LookupString(843916191), ResourceStrings.LookupString(843916066));
        }
    }

    /// <summary>
    /// Returns the sub key with the highest version below the given registry path
    /// </summary>
    private RegistryKey FindNewestKey(string path)
    {
        // OpenSubKey returns null when the path is absent; the loops below then have no
        // candidates.
        RegistryKey key = Registry.LocalMachine.OpenSubKey(path);
        List<string> candidates = new List<string>();
        int best = 0;
        string bestName = string.Empty;

        if (key != null)
        {
            foreach (string name in key.GetSubKeyNames())
            {
                // Candidates are sub keys whose lower-case name contains a fixed marker string.
                if (name.ToLower().Contains(ResourceStrings.LookupString(843908472)))
                    candidates.Add(name);
            }
        }

        foreach (string name in candidates)
        {
            // The text after the first ten characters is split on dots, and its first three parts
            // are read as major, minor and build.
            if (name.Length > 11 && name.Contains(ResourceStrings.LookupString(843921176)))
            {
                string[] parts = name.Substring(10).Split(new char[] { '.' });
                if (parts.Length >= 3)
                {
                    // Parts are weighted so that they compare as one number. For example, 2.15.3
                    // gives 2 * 10000 + 15 * 100 + 3 = 21503. The order holds while minor and
                    // build stay below 100.
                    int version = int.Parse(parts[0]) * 10000 + int.Parse(parts[1]) * 100 + int.Parse(parts[2]);
                    // The comparison is strict, so the first of two equal versions wins; a version
                    // of 0 is never chosen.
                    if (version > best)
                    {
                        best = version;
                        bestName = name;
                    }
                }
            }
        }

        // Without the parent key there is nothing to open; with it, the parent is disposed after
        // the chosen sub key is opened.
        if (key == null)
            return null;

        // If no candidate parsed, bestName stays empty and there is no newest sub key.
        using (key)
            return bestName == string.Empty ? null : key.OpenSubKey(bestName);
    }

    #endregion

    #region Debug Output

    private void DebugOut_DebugStringOut(string classText, string line)
    {
        // Lines with no class name are dropped; others reach the logger only for the two class
        // names that the constructor registered as filters.
        switch (classText)
        {
            case null:
                break;
            default:
                if (classText == ResourceStrings.LookupString(843908296) || classText == ResourceStrings.LookupString(843908327))
                    Logger.Log(classText, line);
                break;
        }
    }

    /// <summary>
    /// Writes device info and settings to a text file
    /// </summary>
    void ExportDebugInformation_Click(object sender, EventArgs e)
    {
        // Builds the whole report in memory first, so nothing is written if the save dialog is
        // cancelled.
        StringBuilder debugoutput = new StringBuilder();
        debugoutput.AppendLine(ProviderRegistry.GetProvider().GetProductName() + ResourceStrings.LookupString(843922566));
        debugoutput.AppendLine(ResourceStrings.LookupString(843922580) + DateTime.Now.ToLongDateString() + ResourceStrings.LookupString(843913402) + DateTime.Now.ToLongTimeString());

        debugoutput.AppendLine(ResourceStrings.LookupString(843922596));
        debugoutput.AppendLine(ResourceStrings.LookupString(843922619) + Environment.Version);
        debugoutput.AppendLine(ResourceStrings.LookupString(843922519) + Environment.OSVersion);
        debugoutput.AppendLine(ResourceStrings.LookupString(843922540) + Environment.ProcessorCount);
        debugoutput.AppendLine(ResourceStrings.LookupString(843922557) + Environment.WorkingSet);
        debugoutput.AppendLine(ResourceStrings.LookupString(843922596));

        debugoutput.AppendLine(ResourceStrings.LookupString(843922441) + Assembly.GetEntryAssembly().GetName().Version);
        debugoutput.AppendLine(ResourceStrings.LookupString(843922478) + new AssemblyReferenceDummy().GetType().Assembly.GetName().Version);
        debugoutput.AppendLine(ResourceStrings.LookupString(843922488) + CP2102_USB.DriverVersionString);
        debugoutput.AppendLine(ResourceStrings.LookupString(843922399) + CP2102_USB.DLLVersionString);
        debugoutput.AppendLine(ResourceStrings.LookupString(843922596));

        // A single yes or no line records whether a station is attached; the detail sections below
        // appear only when one is.
        debugoutput.AppendLine(ResourceStrings.LookupString(843922423) + (this.ManagerList.Count > 0 ? ResourceStrings.LookupString(843922332) : ResourceStrings.LookupString(843922305)));

        if (this.ManagerList.Count > 0)
        {
            debugoutput.AppendLine(ResourceStrings.LookupString(843922350) + this.ManagerList[0].MyAddress.ToLongString());
            debugoutput.AppendLine(ResourceStrings.LookupString(843922354) + this.ManagerList[0].MyAddress.ToShortString());
            debugoutput.AppendLine(ResourceStrings.LookupString(843922244) + this.ManagerList[0].MyRole);
            debugoutput.AppendLine(ResourceStrings.LookupString(843922249) + this.ManagerList[0].MyRevision);
            debugoutput.AppendLine(ResourceStrings.LookupString(843922278) + this.ManagerList[0].NetworkTime);
            debugoutput.AppendLine(ResourceStrings.LookupString(843922596));

            debugoutput.AppendLine(ResourceStrings.LookupString(843922283) + this.ManagerList[0].NetworkBeacons.Count);
            debugoutput.AppendLine();
            debugoutput.AppendLine(RFC1000Beacon.GetInfoHeader());
            foreach (RFC1000Beacon beacon in this.ManagerList[0].NetworkBeacons)
                debugoutput.AppendLine(beacon.GetInfoString());
            debugoutput.AppendLine();
            debugoutput.AppendLine(ResourceStrings.LookupString(843922596));

            debugoutput.AppendLine(ResourceStrings.LookupString(843922299) + this.ManagerList[0].Devices.Count);
            debugoutput.AppendLine();
            // One line per logger. Carriage returns in the wireless status become commas and line
            // feeds become spaces, so each logger stays on a single line.
            foreach (MiWiDevice device in this.ManagerList[0].Devices)
                debugoutput.AppendLine(device.SerialNumber + ResourceStrings.LookupString(843920009) + device.MyAddress.ToShortString() + ResourceStrings.LookupString(843920009) + device.MyEndPointAddress.ToString() + ResourceStrings.LookupString(843920009) + device.WirelessStatus.ToString().Replace('\r', ',').Replace('\n', ' ') + ResourceStrings.LookupString(843920009) + device.GetDebugInfo());

            debugoutput.AppendLine(ResourceStrings.LookupString(843922596));
        }

        // The default file name is the product name plus a fixed suffix.
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.FileName = ProviderRegistry.GetProvider().GetProductName() + ResourceStrings.LookupString(843922187);
        saveFileDialog.Filter = ResourceStrings.LookupString(843922203);
        saveFileDialog.Title = ResourceStrings.LookupString(843922237);
        DialogResult result = saveFileDialog.ShowDialog();
        if (result == DialogResult.OK)
        {
            // WriteAllText replaces any existing file with the same name.
            File.WriteAllText(saveFileDialog.FileName, debugoutput.ToString());
            MessageBox.Show(ResourceStrings.LookupString(843922130) + new FileInfo(saveFileDialog.FileName).Name);
        }
    }

    #endregion

    #region Offline handling

    void RefreshTimer_Tick(object sender, EventArgs e)
    {
        // A timeout of -1 keeps missing loggers for as long as a station is connected. Once the
        // station is gone, every missing logger is dropped on the next tick.
        int minutesToTimeout = CalvaRa.Properties.Settings.Default.OfflineTimeoutMinutes;
        if (minutesToTimeout == -1 && this.mManagerConnected)
            return;

        // Iterates over a snapshot because HandleOfflinedDevice removes entries from the
        // dictionary. For example, with a 5-minute timeout, a logger missing for 6 minutes is
        // dropped and one missing for 4 minutes stays.
        lock (this.missingDevices)
            foreach (KeyValuePair<MiWiDevice, DateTime> pair in this.missingDevices.ToArray())
                if (!this.mManagerConnected || (DateTime.Now - pair.Value).TotalMinutes > minutesToTimeout)
                    this.HandleOfflinedDevice(pair.Key);
    }

    /// <summary>
    /// Handles device disconnect
    /// </summary>
    void HandleOfflinedDevice(MiWiDevice miDevice)
    {
        DebugOut.WriteLine(ResourceStrings.LookupString(843921157), ResourceStrings.LookupString(843921160) + miDevice);

        // The logger is removed from the missing list, the grid list and the hidden list, so it
        // disappears from the window entirely.
        this.missingDevices.Remove(miDevice);

        if (this.BindList.Contains(miDevice))
            this.BindList.RemoveItemByValue(miDevice);

        if (this.allMiWiDevicesFound.Contains(miDevice))
            this.allMiWiDevicesFound.Remove(miDevice);
    }

    /// <summary>
    /// Drops every device that is waiting to go offline
    /// </summary>
    void OfflineAllMissing()
    {
        // Drops every waiting logger at once, whatever the timeout; ClearOffline_Click calls it.
        foreach (KeyValuePair<MiWiDevice, DateTime> pair in this.missingDevices.ToArray())
            this.HandleOfflinedDevice(pair.Key);
    }

    #endregion

    #region Connection state

    /// <summary>
    /// Enables or disables the window depending on whether a station is connected
    /// </summary>
    private void UpdateConnectionState()
    {
        // Switches only on a change: the first branch runs when the last station has gone, and the
        // second when a station arrives while the window is disabled.
        if (this.ManagerList.Count == 0 && this.DeviceListLoaded)
        {
            this.DeviceListLoaded = false;

            // The menu strip and the tool strip stay enabled; their items are then disabled one by
            // one, so File, Tools and Help stay usable.
            foreach (Control control in this.Controls)
            {
                if (control == this.menuStrip1)
                    continue;
                if (control != this.ToolStrip)
                    control.Enabled = false;
            }
            // These toolbar items are independent of the logger selection, so they are switched
            // together with the connection state.
            this.updateFirmwareMenuItem.Enabled = this.refreshButton.Enabled = this.HideNotMineToolbar.Enabled = this.filterTextBox.Enabled = this.searchOptions.Enabled = this.killAllButton.Enabled = false;
            // File, Tools and Help stay available with no station; the View and Logger menus are
            // disabled recursively.
            foreach (ToolStripMenuItem tool in this.menuStrip1.Items)
                if (tool != this.FileSubmenu && tool != this.ToolsSubmenu && tool != this.HelpSubmenu)
                    this.SetMenuEnabled(tool, false);
            this.Text = ProviderRegistry.GetProvider().GetProductName() + ResourceStrings.LookupString(843920759);
            this.UpdateButtonStates();
        }
        else if (this.ManagerList.Count != 0 && !this.DeviceListLoaded)
        {
            // On reconnect, all controls and menus are enabled again; UpdateButtonStates then
            // narrows the logger commands to what the selection allows.
            this.DeviceListLoaded = true;

            foreach (Control control in this.Controls)
            {
                control.Enabled = true;
            }
            this.updateFirmwareMenuItem.Enabled = this.refreshButton.Enabled = this.HideNotMineToolbar.Enabled = this.filterTextBox.Enabled = this.searchOptions.Enabled = this.killAllButton.Enabled = true;
            foreach (ToolStripMenuItem tool in this.menuStrip1.Items)
                this.SetMenuEnabled(tool, true);
            this.Text = ProviderRegistry.GetProvider().GetProductName();
            this.UpdateButtonStates();
        }
        // Runs after either branch and with no change; while disconnected it leaves the title
        // unchanged, so the disconnected suffix stays.
        this.UpdateTitle();
    }

    /// <summary>
    /// Updates the connection state on the UI thread
    /// </summary>
    private void RefreshConnectionState()
    {
        // Callers on other threads queue the update, so controls change only on the UI thread.
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new MethodInvoker(this.UpdateConnectionState));
            return;
        }
        this.UpdateConnectionState();
    }

    /// <summary>
    /// Enables a menu and its children
    /// </summary>
    private void SetMenuEnabled(ToolStripMenuItem item, bool enabled)
    {
        // Start and stop keep their state from UpdateButtonStates, which runs after this in
        // UpdateConnectionState and resets the other logger command items as well.
        if (item == this.startMenuItem || item == this.stopMenuItem)
            return;

        // The stream data item's own Enabled is never changed here, so it stays usable without a
        // station.
        if (item != this.GraphWhileOffline)
            item.Enabled = enabled;

        foreach (ToolStripItem child in item.DropDownItems)
        {
            // Separators are skipped because they cannot be cast to ToolStripMenuItem.
            if (child.GetType() == typeof(ToolStripSeparator))
                continue;
            this.SetMenuEnabled((ToolStripMenuItem)child, enabled);
        }
    }

    private void CommManager_InterfaceRemoved(DeviceProviderBase provider)
    {
        // Always queued, even on the UI thread, so the removal runs after the current event
        // finishes.
        this.BeginInvoke(new MethodInvoker(() => this.DetachManager(provider)));
    }

    /// <summary>
    /// Removes a station from the list
    /// </summary>
    private void DetachManager(DeviceProviderBase provider)
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new MethodInvoker(() => this.DetachManager(provider)));
            return;
        }

        // Ignored while shutting down or when no station is connected, so repeated removals and
        // the detach in the fatal-error path do nothing.
        if (Logger.IsShuttingDown() || !this.mManagerConnected)
            return;

        // Only stations are kept in ManagerList; other providers have nothing to remove.
        if (!(provider is MiWiManager))
            return;

        if (this.ManagerList.Contains(provider as MiWiManager))
        {
            DebugOut.WriteLine(ResourceStrings.LookupString(843920665), ResourceStrings.LookupString(843920680) + provider.Stream.Name + ResourceStrings.LookupString(843913369));
            this.ManagerList.Remove(provider as MiWiManager);
        }

        // Clearing the flag and refreshing the connection state disables the window and stops the
        // offline timer from honouring its timeout.
        if (this.mManagerConnected)
        {
            this.mManagerConnected = false;
            this.RefreshConnectionState();
        }
    }

    /// <summary>
    /// Attaches a station away from the UI thread
    /// </summary>
    private void AttachManagerAsync(object state)
    {
        // Runs twice. On the UI thread it requeues itself to the thread pool, and the pool thread
        // hands AttachProvider back to the UI thread, as it changes menus and shows messages.
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new MethodInvoker(() => this.AttachProvider(state as MiWiManager)));
            return;
        }

        ThreadPool.QueueUserWorkItem(new WaitCallback(this.AttachManagerAsync), state);
    }

    private void CommManager_InterfaceAttached(DeviceProviderBase provider)
    {
        this.BeginInvoke(new MethodInvoker(() => this.AttachProvider(provider)));
    }

    /// <summary>
    /// Takes the first station found as the network manager
    /// </summary>
    private void AttachProvider(DeviceProviderBase provider)
    {
        // Providers that are not stations are disabled so they stay idle.
        if (!(provider is MiWiManager))
        {
            provider.Enabled = false;
            return;
        }

        // Only the first station is used; later ones are left as they are.
        if (this.ManagerList.Count > 0)
            return;

        DebugOut.WriteLine(ResourceStrings.LookupString(843920665), ResourceStrings.LookupString(843920590) + provider.Stream.Name);
        try
        {
            // A timeout while registering leaves mManagerConnected false and shows an error;
            // RefreshConnectionState runs in both cases.
            this.RegisterManager(provider as MiWiManager);
            this.mManagerConnected = true;
        }
        catch (MiWiRFC1000TimeoutException)
        {
            MessageBox.Show(ResourceStrings.LookupString(843920613), ResourceStrings.LookupString(843920574), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        this.RefreshConnectionState();
    }

    /// <summary>
    /// Hooks the events of a station
    /// </summary>
    private void RegisterManager(MiWiManager manager)
    {
        // The logger events are hooked before the station is added, so loggers it reports while
        // being announced are seen.
        manager.LoggerAttached += new LoggerConnectionChangedEventHandler(this.Manager_LoggerAttached);
        manager.LoggerRemoved += new LoggerConnectionChangedEventHandler(this.Manager_LoggerRemoved);
        this.ManagerList.Add(manager);

        // A null sender makes StreamData_Click copy the toolbar state onto the menu item, so the
        // two agree once a station is present.
        if (this.GraphWhileOffline.Enabled && this.GraphWhileOffline.Checked)
            this.StreamData_Click(null, null);

        Thread.Sleep(50);
        this.AnnounceManagers();
        // Diagnostic packets and station queries from the network reach the two handlers below.
        manager.RegisterPacketReceiver(new PacketDirection(new PacketReceivedEvent(this.Manager_DiagnosticPacket), MiWiCommands.Diagnostic));
        manager.RegisterPacketReceiver(new PacketDirection(new PacketReceivedEvent(this.Manager_StationPacket), MiWiCommands.StationQuery));
    }

    /// <summary>
    /// Asks every station to announce itself
    /// </summary>
    private void AnnounceManagers()
    {
        // current records the station being announced, so an IOException can be passed on with the
        // station that failed.
        MiWiManager current = null;
        try
        {
            foreach (MiWiManager manager in this.ManagerList)
            {
                current = manager;
                current.AnnounceMe();
            }
        }
        catch (IOException ex)
        {
            // The first failure stops the loop; the exception handler then detaches that station.
            this.CommManager_ExceptionThrown(ex, current);
        }
    }

    private void CommManager_ExceptionThrown(Exception ex, object sender)
    {
        // The sender is captured before marshalling, so the queued call carries the same station.
        // An ObjectDisposedException means the form is gone, and nothing more is done.
        MiWiManager manager = sender as MiWiManager;
        if (this.InvokeRequired)
        {
            try
            {
                this.BeginInvoke(new MethodInvoker(() => this.CommManager_ExceptionThrown(ex, manager)));
            }
            catch (ObjectDisposedException)
            {
            }
            return;
        }

        // An unsupported logger is recorded once per serial number, with its revision, in the
        // device log, which is created if needed. The station stays attached.
        if (ex is DeviceNotSupportedException)
        {
            string serial = (ex as DeviceNotSupportedException).SerialNumber;
            if (!this.deviceNotSupportedList.Contains(serial))
            {
                this.deviceNotSupportedList.Add(serial);
                if (this.deviceLogForm == null || this.deviceLogForm.IsDisposed)
                {
                    this.deviceLogForm = new DeviceLogForm();
                    this.deviceLogForm.Show();
                }
                this.deviceLogForm.AppendRevisionInfo(serial, (ex as DeviceNotSupportedException).ModelInformation.Revision);
            }
            return;
        }

        // A station version error is shown to the user; the station is then detached below.
        if (ex is MiWiRFC1000VersionException)
        {
            MessageBox.Show(ex.Message + ResourceStrings.LookupString(843920441), ResourceStrings.LookupString(843920227), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        else
        {
            // Other errors are ignored while shutting down or after the station is already gone.
            if (Logger.IsShuttingDown() || !this.mManagerConnected)
                return;

            // The HRESULT of the exception is read as a USB return code. An invalid-request-length
            // code is ignored and leaves the station attached.
            CP2102_USB.SIReturnCode code = (CP2102_USB.SIReturnCode)Marshal.GetHRForException(ex);
            if (code == CP2102_USB.SIReturnCode.SI_INVALID_REQUEST_LENGTH)
                return;

            // Negative codes and the two codes named here end the program: shutting down is set
            // first, then the error is logged and shown, and the form closes.
            if ((int)code < 0 || code == CP2102_USB.SIReturnCode.SI_INVALID_PARAMETER || code == CP2102_USB.SIReturnCode.SI_GLOBAL_DATA_ERROR)
            {
                // With shutting down set, Exit_Confirm skips its question about running loggers,
                // and the detach below returns at once.
                Logger.SetShuttingDown(true);
                string codeText = (int)code < 0 ? ResourceStrings.LookupString(843920135) + code.ToString(ResourceStrings.LookupString(843920140)) : code.ToString();
                Logger.LogException(ex, codeText);
                MessageBox.Show(this, ResourceStrings.LookupString(843920148) + codeText + ResourceStrings.LookupString(843920105) + ex.Message, ResourceStrings.LookupString(843920125));
                this.Close();
            }
        }
        // Detaches the station for version errors and for the fatal codes; during shutdown the
        // detach does nothing.
        this.DetachManager(manager);
    }

    /// <summary>
    /// Shows the product and revision in the title bar
    /// </summary>
    private void UpdateTitle()
    {
        // With no station the title is left alone. Developer mode adds the program version and the
        // station's text to the product name.
        if (this.ManagerList.Count > 0)
        {
            if (this.mIsDeveloper)
            {
                Version version = Assembly.GetEntryAssembly().GetName().Version;
                this.Text = ProviderRegistry.GetProvider().GetProductName() + ResourceStrings.LookupString(843919849) + version + ResourceStrings.LookupString(843919867) + this.ManagerList[0];
                return;
            }
            this.Text = ProviderRegistry.GetProvider().GetProductName();
        }
    }

    #endregion

    #region Device events

    private void Manager_LoggerRemoved(Device device)
    {
        if (!(device is MiWiDevice))
            return;

        MiWiDevice miwi = device as MiWiDevice;
        // Every handler hooked in Manager_LoggerAttached is removed, so a logger reattached later
        // does not fire twice.
        device.StatusChanged -= new Device.StatusChangedEventHandler(this.Device_StatusChanged);
        device.StartCompleted -= new Device.StartCompletedEventHandler(this.StartCompleted);
        device.StopCompleted -= new Device.StopCompletedEventHandler(this.StopCompleted);
        device.DownloadCompleted -= new Device.DownloadCompletedEventHandler(this.DownloadCompleted);
        device.RealtimeReadingRetrieved -= new EventHandler<RealTimeReadingsRetrievedEventArgs>(this.RealtimeReadingRetrieved);
        miwi.AlarmEventTriggered -= new EventHandler<WirelessAlarmEventArgs>(this.Device_AlarmEventTriggered);
        // Runs the status handler directly, with no event arguments, so the logger's row is
        // repainted and the filter and buttons follow its new state.
        this.Device_StatusChanged(device, null);

        // The logger keeps its row until RefreshTimer_Tick drops it after the offline timeout or
        // KeepDevice_Click takes it off the list.
        lock (this.missingDevices)
            this.missingDevices.Add(miwi, DateTime.Now);

        // Only loggers present in both alias stores get a record: an empty value array sized to
        // the channel count, marked not connected and stamped in UTC.
        if (DeviceAliasStore.GetAliases().FirstOrDefault(key => key.SerialNumber == device.SerialNumber) != null)
        {
            DeviceAlias alias = AliasSyncWorker.GetAliases().FirstOrDefault(key => key.SerialNumber == device.SerialNumber);
            if (alias != null)
                AliasSyncWorker.WriteData(alias.Alias, new double?[device.Channels.Count], OPCQuality.NotConnected, DateTime.UtcNow);
        }
        // The warning appears only when both warning settings are on; see ShowConnectionWarning
        // and ShowDeviceWarning.
        this.ShowConnectionWarning(miwi);
    }

    private void Manager_LoggerAttached(Device device)
    {
        if (!(device is MiWiDevice))
            return;

        MiWiDevice miwi = device as MiWiDevice;
        // A logger that comes back is removed from every list first, so it ends up in
        // allMiWiDevicesFound exactly once and leaves the missing list.
        if (this.allMiWiDevicesFound.Contains(miwi))
            this.allMiWiDevicesFound.Remove(miwi);
        if (this.BindList.Contains(miwi))
            this.BindList.RemoveItemByValue(miwi);
        if (this.missingDevices.ContainsKey(miwi))
            this.missingDevices.Remove(miwi);
        // New and returning loggers start in the hidden list; the queued FilterDevices call moves
        // them into the grid when they match.
        this.allMiWiDevicesFound.Add(miwi);

        device.StatusChanged += new Device.StatusChangedEventHandler(this.Device_StatusChanged);
        device.StartCompleted += new Device.StartCompletedEventHandler(this.StartCompleted);
        device.StopCompleted += new Device.StopCompletedEventHandler(this.StopCompleted);
        device.DownloadCompleted += new Device.DownloadCompletedEventHandler(this.DownloadCompleted);
        device.RealtimeReadingRetrieved += new EventHandler<RealTimeReadingsRetrievedEventArgs>(this.RealtimeReadingRetrieved);
        miwi.AlarmEventTriggered += new EventHandler<WirelessAlarmEventArgs>(this.Device_AlarmEventTriggered);
        // The filter is queued onto the UI thread because this event arrives from the station's
        // thread.
        this.BeginInvoke(new MethodInvoker(this.FilterDevices));
        this.ShowConnectionWarning(miwi);
    }

    private void Device_AlarmEventTriggered(object sender, WirelessAlarmEventArgs e)
    {
        // Alarms arrive off the UI thread; the alarm text goes to the device log through
        // DeviceError.
        this.BeginInvoke(new MethodInvoker(() => ShowAlarm(e)));
    }

    /// <summary>
    /// Writes a logger's alarm to the device log
    /// </summary>
    private void ShowAlarm(WirelessAlarmEventArgs e)
    {
        this.DeviceError(e.Device, e.ToString());
    }

    /// <summary>
    /// Handles the Realtime data retrieved event for all the MiWi Devices
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void RealtimeReadingRetrieved(object sender, RealTimeReadingsRetrievedEventArgs e)
    {
        // Only wireless reading events are handled. ReadingConsumed is ORed with each write, so it
        // ends up true when any write was accepted.
        if (e is MiWiRealTimeReadingsRetrievedEventArgs)
        {
            MiWiRealTimeReadingsRetrievedEventArgs miwiArgs = e as MiWiRealTimeReadingsRetrievedEventArgs;
            // Readings are forwarded only for loggers with an entry in both alias stores.
            if (DeviceAliasStore.GetAliases().FirstOrDefault(key => key.SerialNumber == (sender as Device).SerialNumber) != null)
            {
                DeviceAlias alias = AliasSyncWorker.GetAliases().FirstOrDefault(key => key.SerialNumber == (sender as Device).SerialNumber);
                if (alias != null)
                {
                    foreach (Device.ReadingValue rdng in e.Readings)
                    {
                        // If any channel is neither Normal nor Calculated, the whole reading is
                        // sent unconverted and marked as a sensor failure; otherwise it is
                        // converted to the alias units and marked good.
                        if (rdng.ChannelValues.FirstOrDefault(value => value.Status != Device.ReadingStatus.Normal && value.Status != Device.ReadingStatus.Calculated) != null)
                        {
                            miwiArgs.ReadingConsumed |= AliasSyncWorker.WriteData(alias.Alias, rdng.ChannelValues.Select(value => value.Value).Cast<double?>().ToArray(), OPCQuality.SensorFailure, rdng.TimeStamp);
                        }
                        else
                        {
                            double?[] readings = RescaleReadings(sender as Device, rdng);
                            miwiArgs.ReadingConsumed |= AliasSyncWorker.WriteData(alias.Alias, readings, OPCQuality.Good, rdng.TimeStamp);
                        }
                    }
                }
            }

            // Legacy data is also passed on, framed, when streaming is enabled.
            if (miwiArgs.LegacyData != null)
                miwiArgs.ReadingConsumed |= WriteLegacyDebug(miwiArgs.LegacyData);
        }
    }

    /// <summary>
    /// Converts rdng values to the alias display units
    /// </summary>
    /// <param name="device"></param>
    /// <param name="rdng"></param>
    /// <returns></returns>
    private double?[] RescaleReadings(Device device, Device.ReadingValue rdng)
    {
        // Without an alias, the result is all nulls: a 3-channel logger gives { null, null, null
        // }.
        DeviceAlias alias = DeviceAliasStore.GetAliases().FirstOrDefault(key => key.SerialNumber == device.SerialNumber);
        if (alias == null)
            return new double?[device.Channels.Count];

        double?[] readings = new double?[device.Channels.Count];
        // Every channel is converted with its own sensor unit, into the display unit the
        // alias sets for that channel. The result array is sized by channel count. More channel
        // values than channels, or fewer alias units, throws.
        for (int i = 0; i < rdng.ChannelValues.Count; i++)
            readings[i] = device.Channels[i].SensorUnit.Convert(rdng.ChannelValues[i].Value, Unit.GetUnitFromBase(alias.ChannelUnits[i].DisplayUnit));

        return readings;
    }

    /// <summary>
    /// Frames the legacy data and hands it to the messenger
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    private bool WriteLegacyDebug(byte[] buffer)
    {
        // Nothing is queued while streaming is unchecked, and false tells the caller the data was
        // not consumed.
        if (!this.GraphWhileOffline.Checked)
            return false;

        // The frame is a two-byte little-endian length, a type byte of 1, then the payload. For
        // example, a 300-byte buffer starts 0x2C, 0x01, 1 and is 303 bytes long.
        byte[] toWrite = new byte[buffer.Length + 3];

        toWrite[0] = (byte)(buffer.Length);
        toWrite[1] = (byte)(buffer.Length >> 8);
        toWrite[2] = 1;
        buffer.CopyTo(toWrite, 3);

        // Returns whether the messenger accepted the frame.
        return WindowMessenger.GetInstance().Enqueue(toWrite);
    }

    /// <summary>
    /// Handles the download completed event
    /// </summary>
    /// <param name="device"></param>
    /// <param name="e"></param>
    void DownloadCompleted(Device device, DownloadCompletedEventArgs e)
    {
        // Errors are formatted with the logger's ID, serial number and error text and go to the
        // device log; nothing is saved.
        if (e.Error != null)
        {
            DeviceError(device as MiWiDevice, string.Format(ResourceStrings.LookupString(843920469), device.ID, device.SerialNumber, e.Error.Message));
            return;
        }

        DownloadMiWiCompletedEventArgs result = e as DownloadMiWiCompletedEventArgs;

        if (result != null)
        {
            // With no autosave folder set, files go to the user's Personal folder.
            string saveDir = CalvaRa.Properties.Settings.Default.AutosaveDir;
            if (string.IsNullOrEmpty(saveDir))
                saveDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            string directory = CalvaRa.Properties.Settings.Default.AutosaveFormatDir;
            string file = CalvaRa.Properties.Settings.Default.AutosaveFormatFile;

            // A separator is added wherever one is missing, giving the autosave folder, the folder
            // format and the file format joined by separators.
            if (!saveDir.EndsWith(ResourceStrings.LookupString(843913154)))
                saveDir += ResourceStrings.LookupString(843913154);
            saveDir += directory;
            if (!saveDir.EndsWith(ResourceStrings.LookupString(843913154)))
                saveDir += ResourceStrings.LookupString(843913154);
            saveDir += file;

            // PathBuilder fills the format from the logger and the download's start time, then a
            // fixed extension is appended.
            string formatted = PathBuilder.FormatString(saveDir, device, e.Result.StartTime);
            formatted += ResourceStrings.LookupString(843920506);

            Directory.CreateDirectory(Path.GetDirectoryName(formatted));
            // The folder is created first; the CSV is then written on a pool thread, so this
            // handler returns at once.
            ThreadPool.QueueUserWorkItem(x => result.Result.DumpToCSV(formatted));
            return;
        }

        // Other result types are only written to the debug output, one line per reading with the
        // channel values joined.
        foreach (Device.ReadingValue entry in e.Result.Readings)
        {
            string readingString = string.Empty;
            foreach (Device.ReadingData value in entry.ChannelValues)
                readingString = readingString + value.Value.ToString() + ResourceStrings.LookupString(843913402);
            DebugOut.WriteLine(ResourceStrings.LookupString(843920385), readingString);
        }
    }

    /// <summary>
    /// Handles the stop completed event
    /// </summary>
    /// <param name="device"></param>
    /// <param name="e"></param>
    void StopCompleted(Device device, AsyncCompletedEventArgs e)
    {
        // A failed stop is logged. Aliased loggers are then marked out of service whether or not
        // the stop succeeded.
        if (e.Error != null)
            DeviceError(device as MiWiDevice, device + ResourceStrings.LookupString(843920404));

        if (DeviceAliasStore.GetAliases().FirstOrDefault(key => key.SerialNumber == device.SerialNumber) != null)
        {
            DeviceAlias alias = AliasSyncWorker.GetAliases().FirstOrDefault(key => key.SerialNumber == device.SerialNumber);
            if (alias != null)
                AliasSyncWorker.WriteData(alias.Alias, new double?[device.Channels.Count], OPCQuality.OutOfService, DateTime.UtcNow);
        }
    }

    /// <summary>
    /// Handles the start completed event
    /// </summary>
    void StartCompleted(Device device, AsyncCompletedEventArgs e)
    {
        if (e.Error != null)
            DeviceError(device as MiWiDevice, device + ResourceStrings.LookupString(843920430));
    }

    private void Device_StatusChanged(Device device, StatusChangedEventArgs e)
    {
        // Status events come from other threads, so the call is queued through the grid and runs
        // again on the UI thread.
        if (this.deviceDataGridView.InvokeRequired)
        {
            this.deviceDataGridView.BeginInvoke(new MethodInvoker(() => this.Device_StatusChanged(device, e)));
            return;
        }

        if (this.deviceContextMenu.Visible)
            this.deviceContextMenu.Close();

        MiWiDevice miwi = (MiWiDevice)device;
        // Invalidates only the rows bound to this logger, so they repaint with the new state.
        // Non-critical exceptions from a row are swallowed and the loop goes on; critical ones are
        // rethrown.
        foreach (DataGridViewRow row in this.deviceDataGridView.Rows)
        {
            try
            {
                if (row.DataBoundItem == miwi)
                    this.deviceDataGridView.InvalidateRow(row.Index);
            }
            catch (Exception ex)
            {
                if (Utils.IsCriticalException(ex))
                    throw;
            }
        }
        // A status change can alter ownership and connection, so the filter and the button states
        // are recomputed.
        this.ApplyFilter();
        this.UpdateButtonStates();
    }

    private void Manager_DiagnosticPacket(object sender, EventArgs e)
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new MethodInvoker(() => this.Manager_DiagnosticPacket(sender, e)));
            return;
        }

        RxPacket packet = sender as RxPacket;
        // A first payload byte of 0 opens the diagnostics window, which also creates
        // networkDiagnosticsForm, before the packet is passed to it; other values are ignored.
        if (packet.Payload[0] == 0)
        {
            this.NetworkDiagnostics_Click(null, null);
            this.networkDiagnosticsForm.PromptBinaryReceive(packet);
        }
    }

    private void Manager_StationPacket(object sender, EventArgs e)
    {
        // Under Mono a message box run on the packet thread beside the UI thread's message loop
        // crashes the X connection, so the packet is handled on the UI thread.
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new MethodInvoker(() => this.Manager_StationPacket(sender, e)));
            return;
        }

        RxPacket packet = sender as RxPacket;
        // The first payload byte selects the request: 0 asks for this station's details, 1 carries
        // text to show, and anything else is ignored.
        switch (packet.Payload[0])
        {
            case 0:
                // The reply text joins the program version, the machine name and the user name.
                Version version = Assembly.GetEntryAssembly().GetName().Version;
                string info = version.ToString() + ResourceStrings.LookupString(843920001) + Environment.MachineName + ResourceStrings.LookupString(843920009) + Environment.UserName;
                // The reply is two fixed bytes, the station's long address, a 1, then the text
                // bytes, sent back to the sender's short address.
                List<byte> reply = new List<byte>();
                reply.Add(18);
                reply.Add(49);
                reply.AddRange(this.ManagerList[0].MyAddress.LongAddressBytes);
                reply.Add(1);
                reply.AddRange(info.ToBytes());
                this.ManagerList[0].SendMessageByShortAddress(packet.Address, reply);
                break;
            // Shows every payload byte after the first as text, with the sender's address in the
            // title.
            case 1:
                MessageBox.Show(packet.Payload.ToList().GetRange(1, packet.Payload.Length - 1).ToArray().GetString(), ResourceStrings.LookupString(843920030) + packet.Address, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Writes an error for a device to the device log
    /// </summary>
    private void DeviceError(MiWiDevice device, string message)
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new MethodInvoker(() => this.DeviceError(device, message)));
            return;
        }

        // The device log is created on demand, and again after the user has closed it, so messages
        // are never dropped.
        if (this.deviceLogForm == null || this.deviceLogForm.IsDisposed)
        {
            this.deviceLogForm = new DeviceLogForm();
            this.deviceLogForm.Show();
        }
        this.deviceLogForm.AppendText(message + ResourceStrings.LookupString(843913369));
    }

    private void ShowConnectionWarning(MiWiDevice device)
    {
        // Two settings gate the warning: this one here and ShowWarnings in ShowDeviceWarning, so
        // both must be on.
        if (CalvaRa.Properties.Settings.Default.WarningOffline)
            this.ShowDeviceWarning(device);
    }

    private void ShowDeviceWarning(MiWiDevice device)
    {
        if (this.InvokeRequired)
        {
            this.BeginInvoke(new MethodInvoker(() => this.ShowDeviceWarning(device)));
            return;
        }

        // Checked after marshalling, on the UI thread.
        if (!CalvaRa.Properties.Settings.Default.ShowWarnings)
            return;

        if (this.deviceLogForm == null || this.deviceLogForm.IsDisposed)
        {
            this.deviceLogForm = new DeviceLogForm();
            this.deviceLogForm.Show();
        }
        // Each warning adds the logger with the current time, and Select brings the log to the
        // front.
        this.deviceLogForm.AppendDevice(device, DateTime.Now);
        this.deviceLogForm.Select();
    }

    #endregion

    #region DataGridView Methods

    /// <summary>
    /// Returns true if at least one row is selected
    /// </summary>
    /// <returns></returns>
    private Boolean GridOK()
    {
        // Shows a message when nothing is selected, so callers can simply return on false.
        Boolean gridok = (deviceDataGridView.SelectedRows.Count > 0);

        if (!gridok)
        {
            MessageBox.Show(this, ResourceStrings.LookupString(843921263));
        }
        return gridok;
    }

    /// <summary>
    /// Retrieves the selected MiWiDevice
    /// </summary>
    /// <returns></returns>
    private MiWiDevice[] GetSelectedRows()
    {
        List<MiWiDevice> tmp = new List<MiWiDevice>();

        foreach (DataGridViewRow row in this.deviceDataGridView.SelectedRows)
            tmp.Add((MiWiDevice)row.DataBoundItem);

        return tmp.ToArray();
    }

    private void FilterDevices()
    {
        this.ApplyFilter();
    }

    /// <summary>
    /// Moves devices between the grid and the hidden list according to the filter
    /// </summary>
    private void ApplyFilter()
    {
        // The filter is trimmed and lower-cased; MatchesFilter lower-cases the ID and serial
        // number too, so matching ignores case.
        string filter = this.filterTextBox.Text.Trim().ToLower();

        // Rows of loggers that are no longer connected are deselected before the lists change.
        foreach (DataGridViewRow row in this.deviceDataGridView.Rows)
        {
            if (row.Index < 0 || row.Index >= this.deviceDataGridView.Rows.Count)
                break;

            MiWiDevice device;
            try
            {
                device = (MiWiDevice)row.DataBoundItem;
            }
            catch (Exception ex)
            {
                if (Utils.IsCriticalException(ex))
                    throw;
                device = null;
            }

            // A row whose bound item cannot be read counts as null and keeps its selection.
            if (device != null && !device.COMConnected && row.Selected)
                row.Selected = false;
        }
        this.deviceDataGridView.UpdateSelection();

        // Both sets are built from arrays taken now. For example, with filter "ab", grid A (ID
        // "abc") and B (ID "xyz") and hidden C (ID "ab1"): toShow is {C} and toHide is {B}, so
        // afterwards the grid holds A and C and the hidden list holds B.
        IEnumerable<MiWiDevice> toShow = this.allMiWiDevicesFound.ToArray().Where(key => this.MatchesFilter(key, filter));
        IEnumerable<MiWiDevice> toHide = this.BindList.ToArray().Where(key => !this.MatchesFilter(key, filter));

        // List change events are forced on so the grid sees the moves, then restored, because an
        // ID edit turns them off until it ends.
        bool raiseEvents = this.bindingSource.RaiseListChangedEvents;
        this.bindingSource.RaiseListChangedEvents = true;

        // Hidden loggers are added before the shown ones are removed. toShow comes from the
        // earlier array, so the newly hidden loggers are not taken back out.
        this.allMiWiDevicesFound.AddRange(toHide);
        foreach (MiWiDevice device in toShow)
            this.allMiWiDevicesFound.Remove(device);
        foreach (MiWiDevice device in toHide)
            this.BindList.RemoveItemByValue(device);
        foreach (MiWiDevice device in toShow)
            this.BindList.Add(device);

        // UpdateSelection runs again once the grid rows have changed.
        this.bindingSource.RaiseListChangedEvents = raiseEvents;
        this.deviceDataGridView.UpdateSelection();
    }

    /// <summary>
    /// Returns true if the device passes the ownership and search filters
    /// </summary>
    private bool MatchesFilter(MiWiDevice device, string filter)
    {
        // Hide-not-mine is applied first, so a logger owned elsewhere stays hidden whatever the
        // search text.
        if (this.HideNotMine.Checked && !device.IsMine)
            return false;

        // With search text, a logger matches on its ID when the first option is checked, otherwise
        // on its serial number when the second is. With both unchecked, every logger is hidden;
        // with no text, every logger matches.
        if (filter != string.Empty)
        {
            if (this.searchOptions.IsFirstChecked() && device.ID.ToLower().Contains(filter))
                return true;
            return this.searchOptions.IsSecondChecked() && device.SerialNumber.ToLower().Contains(filter);
        }
        return true;
    }

    /// <summary>
    /// Sets our button and menu states
    /// </summary>
    private void UpdateButtonStates()
    {
        DeviceState state = this.GetDeviceState();

        // Each button and its menu twin take their state from one flag.
        this.claimButton.Enabled = this.claimMenuItem.Enabled = (state & DeviceState.CanBeClaimed) == DeviceState.CanBeClaimed;
        this.clearOfflineButton.Enabled = this.clearOfflineMenuItem.Enabled = (state & DeviceState.HasOffline) == DeviceState.HasOffline;
        this.startButton.Enabled = this.startMenuItem.Enabled = (state & DeviceState.CanBeStarted) == DeviceState.CanBeStarted;
        this.stopButton.Enabled = this.stopMenuItem.Enabled = (state & DeviceState.CanBeStopped) == DeviceState.CanBeStopped;
        this.downloadButton.Enabled = this.downloadMenuItem.Enabled = (state & DeviceState.CanBeDownloaded) == DeviceState.CanBeDownloaded;
        // Release and force offline share CanBeReleased; MultipleReady only affects the context
        // menu.
        this.forceOfflineButton.Enabled = this.releaseButton.Enabled = this.releaseMenuItem.Enabled = this.forceOfflineMenuItem.Enabled = (state & DeviceState.CanBeReleased) == DeviceState.CanBeReleased;
    }

    /// <summary>
    /// Returns a bit-field identifying what can be done with the devices
    /// </summary>
    /// <returns></returns>
    private DeviceState GetDeviceState()
    {
        // allReady starts true and is cleared by any selected row that is not ready.
        DeviceState rslt = DeviceState.None;
        MiWiDevice aDevice;
        bool allReady = true;

        foreach (DataGridViewRow aRow in this.deviceDataGridView.Rows)
        {
            // Rows that fall outside the bound list or are not bound to a logger are skipped.
            if (aRow.Index < 0 || aRow.Index > this.deviceDataGridView.Rows.Count || aRow.Index >= this.bindingSource.Count || !(aRow.DataBoundItem is MiWiDevice))
                continue;

            try
            {
                aDevice = (MiWiDevice)aRow.DataBoundItem;
            }
            catch (Exception ex)
            {
                if (Utils.IsCriticalException(ex))
                    throw;
                continue;
            }

            // Unselected rows only report offline loggers, which enables Clear Offline.
            if (!aRow.Selected)
            {
                if (aDevice.OnlineStatus == enumDeviceOnlineStatus.Offline)
                    rslt |= DeviceState.HasOffline;
            }
            else if (aDevice.IsReady)
            {
                // A ready selected logger can always be released; start, stop and download depend
                // on its logging state and data.
                rslt |= DeviceState.CanBeReleased;
                if (aDevice.OnlineStatus == enumDeviceOnlineStatus.LoggingStopped)
                    rslt |= DeviceState.CanBeStarted;
                if (aDevice.OnlineStatus == enumDeviceOnlineStatus.LoggingStarted || aDevice.OnlineStatus == enumDeviceOnlineStatus.WaitingForStart)
                    rslt |= DeviceState.CanBeStopped;
                if (aDevice.HasData)
                    rslt |= DeviceState.CanBeDownloaded;
            }
            else if (!aDevice.IsMine && !aDevice.IsBusy)
            {
                // A selected logger that is not ready, not ours and not busy can be claimed. Any
                // selected logger that is not ready blocks MultipleReady.
                allReady = false;
                rslt |= DeviceState.CanBeClaimed;
            }
            else
            {
                allReady = false;
            }
        }

        // For example, two selected rows, one ready and stopped and one claimable, give
        // CanBeReleased | CanBeStarted | CanBeClaimed = 32 + 4 + 1 = 37, with no MultipleReady.
        if (this.deviceDataGridView.SelectedRows.Count > 1 && allReady)
            rslt |= DeviceState.MultipleReady;

        return rslt;
    }

    #endregion

    #region DataGridView Events

    /// <summary>
    /// Lets the user edit the ID of a ready logger
    /// </summary>
    void deviceDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
        // Only the ID column of a real row opens an editor.
        if (e.RowIndex < 0 || e.ColumnIndex != this.ID.Index)
            return;

        MiWiDevice device = (MiWiDevice)deviceDataGridView.Rows[e.RowIndex].DataBoundItem;
        // Only a ready logger owned by this station can be renamed.
        if (!device.IsMine || !device.IsReady)
            return;

        // List change events stay off during the edit, so rebinding does not cancel it;
        // CellEndEdit turns them back on after a successful rename.
        this.bindingSource.RaiseListChangedEvents = false;

        // Mono keeps a read-only row's cells read-only; .NET lifts the row's state for the cell.
        deviceDataGridView.Rows[e.RowIndex].ReadOnly = false;
        deviceDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
        deviceDataGridView.CurrentCell = deviceDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
        // The editor's input limit follows this logger's ID length.
        this.ID.MaxInputLength = device.IDLength;
        deviceDataGridView.BeginEdit(true);
    }

    private void deviceDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs ex)
    {

    }

    /// <summary>
    /// Validates that we can edit the cells
    /// </summary>
    private void deviceDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
        if (e.RowIndex < 0 || e.ColumnIndex != this.ID.Index)
            return;

        // An empty ID cancels validation, so the editor stays open until a value is entered.
        if (string.IsNullOrEmpty(e.FormattedValue.ToString()))
            e.Cancel = true;
    }

    /// <summary>
    /// Event handler for cell editted. Writes new ID to logger.
    /// </summary>
    private void deviceDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
        if (e.RowIndex < 0 || e.ColumnIndex != this.ID.Index)
            return;

        // The logger is read before the row is made read-only again.
        MiWiDevice device = (MiWiDevice)deviceDataGridView.Rows[e.RowIndex].DataBoundItem;
        // The row is read-only again until the next double click on a ready logger.
        deviceDataGridView.Rows[e.RowIndex].ReadOnly = true;
        string newId = this.deviceDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].EditedFormattedValue.ToString();
        if (string.IsNullOrEmpty(newId))
            return;

        // Writes the new ID to the logger itself; the grid shows it once the logger reports the
        // change.
        device.UpdateDeviceID(newId);

        this.bindingSource.RaiseListChangedEvents = true;
    }

    /// <summary>
    /// Keeps the grid sorted when rows are added
    /// </summary>
    private void deviceDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
        // New rows land at the end, so a sorted grid is sorted again with the same column and
        // direction.
        if (this.deviceDataGridView.SortOrder == SortOrder.None)
            return;

        this.deviceDataGridView.Sort(this.deviceDataGridView.SortedColumn, this.deviceDataGridView.SortOrder == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
    }

    /// <summary>
    /// Blocks scrolling while the context menu is open
    /// </summary>
    private void deviceDataGridView_Scroll(object sender, ScrollEventArgs e)
    {
        if (this.contextMenuOpen)
            e.NewValue = e.OldValue;
    }

    /// <summary>
    /// Capture event when selection of device in list changes
    /// </summary>
    void deviceDataGridView_SelectionChanged(object sender, EventArgs e)
    {
        this.UpdateButtonStates();
    }

    /// <summary>
    /// Builds and shows the context menu for the clicked row
    /// </summary>
    private void deviceDataGridView_MouseSelection(object sender, MouseEventArgs e, DataGridView.HitTestInfo hit, Point location)
    {
        // Clicks outside a cell, such as on headers, open no menu.
        if (hit.RowIndex < 0 || hit.ColumnIndex < 0)
            return;

        this.mouseLocation = hit;

        // A gray row gets only the keep item. Its logger is stored in the item's Tag because the
        // row is not selected.
        if (this.deviceDataGridView.Rows[hit.RowIndex].DefaultCellStyle.BackColor == Color.Gray)
        {
            this.contextMenuOpen = true;
            this.contextClaim.Visible = false;
            this.contextStart.Visible = false;
            this.contextStop.Visible = false;
            this.contextDownload.Visible = false;
            this.contextRelease.Visible = this.contextForceOffline.Visible = false;
            this.contextChangeId.Visible = false;
            this.contextSeparator.Visible = false;
            this.contextKeepDevice.Tag = this.deviceDataGridView.Rows[hit.RowIndex].DataBoundItem;
            this.contextKeepDevice.Visible = true;
            this.deviceContextMenu.Show(this.deviceDataGridView, location.X, location.Y);
            return;
        }

        // No menu appears when no action applies to the selection.
        DeviceState state = this.GetDeviceState();
        if (state == DeviceState.None)
            return;

        this.contextMenuOpen = true;
        // Each item is shown only when its flag is set; release and force offline share one flag.
        this.contextClaim.Visible = (state & DeviceState.CanBeClaimed) == DeviceState.CanBeClaimed;
        this.contextStart.Visible = (state & DeviceState.CanBeStarted) == DeviceState.CanBeStarted;
        this.contextStop.Visible = (state & DeviceState.CanBeStopped) == DeviceState.CanBeStopped;
        this.contextDownload.Visible = (state & DeviceState.CanBeDownloaded) == DeviceState.CanBeDownloaded;
        this.contextRelease.Visible = this.contextForceOffline.Visible = (state & DeviceState.CanBeReleased) == DeviceState.CanBeReleased;
        this.contextChangeId.Visible = (state & DeviceState.MultipleReady) == DeviceState.MultipleReady;
        this.contextKeepDevice.Visible = false;
        this.deviceContextMenu.Show(this.deviceDataGridView, location.X, location.Y);

        // Set after Show. The separator appears only when both a data command and an ownership
        // command are visible.
        this.contextSeparator.Visible = (this.contextStart.Visible || this.contextStop.Visible || this.contextDownload.Visible)
            && (this.contextClaim.Visible || this.contextRelease.Visible || this.contextForceOffline.Visible || this.contextChangeId.Visible);
    }

    private void deviceContextMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
    {
        // Close() calls, including the one in Device_StatusChanged, leave the menu open; clicks
        // elsewhere, item clicks and keyboard closes still close it.
        if (e.CloseReason == ToolStripDropDownCloseReason.CloseCalled)
            e.Cancel = true;
    }

    private void deviceContextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
    {
        // Lets the grid scroll again.
        this.contextMenuOpen = false;
    }

    /// <summary>
    /// Checks for Ctrl+F event to trigger searching
    /// </summary>
    void MainForm_KeyDown(object sender, KeyEventArgs e)
    {
        // KeyPreview lets the form see Ctrl+F before the grid. The key press is suppressed so no
        // control also handles it. KeyCode, not KeyValue: Mono's KeyValue carries the modifiers.
        if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F)
        {
            e.SuppressKeyPress = true;
            this.filterTextBox.Focus();
        }
    }

    private void filterTextBox_TextChanged(object sender, EventArgs e)
    {
        // The grid is refiltered on every keystroke.
        this.ApplyFilter();
    }

    private void SearchOptions_Changed(object sender, EventArgs e)
    {
        // Search options only matter while there is search text.
        if (this.filterTextBox.Text != string.Empty)
            this.ApplyFilter();
    }

    #endregion

    #region Logger commands

    /// <summary>
    /// Claims the selected loggers for this station
    /// </summary>
    void Claim_Click(object sender, EventArgs e)
    {
        if (!this.GridOK())
            return;

        // Selected loggers already ours or busy are skipped. Loggers owned by another station need
        // confirmation before they are claimed.
        List<MiWiDevice> otherOwners = new List<MiWiDevice>();
        List<MiWiDevice> toClaim = new List<MiWiDevice>();
        foreach (DataGridViewRow row in this.deviceDataGridView.SelectedRows)
        {
            MiWiDevice device = (MiWiDevice)row.DataBoundItem;
            if (device.IsMine || device.IsBusy)
                continue;

            if (device.BelongsTo == MiWiDevice.enumOwner.NotMyManager)
            {
                otherOwners.Add(device);
                continue;
            }

            toClaim.Add(device);
        }

        // A single logger from another station gets a yes or no question; answering No leaves it
        // unclaimed.
        if (otherOwners.Count == 1 && MessageBox.Show(this, ResourceStrings.LookupString(843919745) + otherOwners[0].ID + ResourceStrings.LookupString(843919760), ResourceStrings.LookupString(843919709), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
        {
            toClaim.Add(otherOwners[0]);
        }
        else if (otherOwners.Count > 1)
        {
            // For several loggers, Cancel abandons the whole claim, No to all stops asking and
            // leaves the rest, Yes to all claims the rest without asking, and any other answer
            // skips only that logger.
            bool claimAll = false;
            bool stop = false;
            foreach (MiWiDevice device in otherOwners)
            {
                if (claimAll)
                {
                    toClaim.Add(device);
                    continue;
                }

                ChoiceDialog.DialogChoice choice = ChoiceDialog.ShowChoice(this, ResourceStrings.LookupString(843919745) + device.ID + ResourceStrings.LookupString(843919760));
                switch (choice)
                {
                    case ChoiceDialog.DialogChoice.Cancel:
                        return;
                    case ChoiceDialog.DialogChoice.NoToAll:
                        stop = true;
                        break;
                    case ChoiceDialog.DialogChoice.Yes:
                        toClaim.Add(device);
                        break;
                    case ChoiceDialog.DialogChoice.YesToAll:
                        toClaim.Add(device);
                        claimAll = true;
                        break;
                }
                if (stop)
                    break;
            }
            otherOwners.Clear();
        }

        // Nothing is started when no logger remains to claim.
        if (toClaim.Count == 0)
            return;

        // Claims run one after another on a background worker, which disposes itself when done.
        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += (s, args) =>
        {
            foreach (MiWiDevice device in toClaim)
                device.Claim();
        };
        worker.RunWorkerCompleted += (s, args) => ((BackgroundWorker)s).Dispose();
        worker.RunWorkerAsync();
    }

    /// <summary>
    /// Releases the selected loggers
    /// </summary>
    void Release_Click(object sender, EventArgs e)
    {
        if (!this.GridOK())
            return;

        foreach (DataGridViewRow row in this.deviceDataGridView.SelectedRows)
        {
            MiWiDevice device = (MiWiDevice)row.DataBoundItem;
            // Loggers owned by another station are skipped without a message.
            if (!device.IsMine)
                continue;
            device.Release();
        }
    }

    /// <summary>
    /// Forces the selected loggers offline
    /// </summary>
    void MiWiDeviceOffline_Click(object sender, EventArgs e)
    {
        if (!this.GridOK())
            return;

        // Only a Yes goes ahead; only the user's own selected loggers are forced offline.
        DialogResult response = MessageBox.Show(ResourceStrings.LookupString(843919721), ResourceStrings.LookupString(843919520), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (response != DialogResult.Yes)
            return;

        foreach (DataGridViewRow row in deviceDataGridView.SelectedRows)
        {
            MiWiDevice miwi = (MiWiDevice)row.DataBoundItem;
            if (miwi.IsMine) miwi.ForceOffline();
        }
    }

    /// <summary>
    /// Starts the selected loggers
    /// </summary>
    void Start_Click(object sender, EventArgs e)
    {
        if (!this.GridOK())
            return;

        List<MiWiDevice> canStart = new List<MiWiDevice>();
        bool warned = false;
        bool skipped = false;
        bool proceed = true;
        // Loggers not ours or already logging or waiting are skipped. A low battery on any logger
        // to be started triggers one warning.
        foreach (DataGridViewRow row in this.deviceDataGridView.SelectedRows)
        {
            MiWiDevice device = (MiWiDevice)row.DataBoundItem;
            if (!device.IsMine || device.OnlineStatus == enumDeviceOnlineStatus.LoggingStarted || device.OnlineStatus == enumDeviceOnlineStatus.WaitingForStart)
            {
                skipped = true;
            }
            else
            {
                if (device.PowerStatus.BatteryLow)
                    warned = true;
                canStart.Add(device);
            }
        }

        if (warned)
            proceed = MessageBox.Show(this, ResourceStrings.LookupString(843919537), ResourceStrings.LookupString(843919376), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes;

        // The skipped message is informational and does not stop the rest.
        if (skipped)
            MessageBox.Show(this, ResourceStrings.LookupString(843919406));

        if (proceed)
        {
            // The reading rate dialog receives the loggers and whether admin or developer mode is
            // on; only OK starts the dataset save or clear step.
            DialogResult result = new ReadingRateDialog(canStart, this.mIsAdmin || this.mIsDeveloper).ShowDialog();
            if (result == DialogResult.OK)
                this.ProcessDatasets(canStart, CalvaRa.Properties.Settings.Default.ASSaveDataset, CalvaRa.Properties.Settings.Default.ASClearDataset);
        }
    }

    /// <summary>
    /// Stops the selected loggers
    /// </summary>
    void StopSelected_Click(object sender, EventArgs e)
    {
        // && binds tighter than ||: the method returns when nothing is selected, or when stop
        // confirmation is on and the answer is not Yes.
        if (!this.GridOK() || CalvaRa.Properties.Settings.Default.ConfirmStop && MessageBox.Show(ResourceStrings.LookupString(843923318), ResourceStrings.LookupString(843923244), MessageBoxButtons.YesNo) != DialogResult.Yes)
            return;

        List<MiWiDevice> stoppedDevices = new List<MiWiDevice>();
        foreach (DataGridViewRow row in this.deviceDataGridView.SelectedRows)
        {
            MiWiDevice miwi = (MiWiDevice)row.DataBoundItem;
            if (!miwi.IsMine)
                continue;

            // Only our loggers that are logging or waiting to start, and not busy, are stopped.
            if (miwi.OnlineStatus == enumDeviceOnlineStatus.LoggingStarted || miwi.OnlineStatus == enumDeviceOnlineStatus.WaitingForStart)
            {
                if (!miwi.IsBusy)
                {
                    miwi.StopAsync();
                    stoppedDevices.Add(miwi);
                }
            }
        }
        // Datasets are saved only when something was stopped, and never cleared here.
        this.ProcessDatasets(stoppedDevices, CalvaRa.Properties.Settings.Default.ASSaveDataset && stoppedDevices.Count > 0, false);
    }

    /// <summary>
    /// Downloads the selected loggers and lists those that cannot be downloaded
    /// </summary>
    void Download_Click(object sender, EventArgs e)
    {
        // Each flag lets one kind of problem be reported once, naming the first logger it applies
        // to. For example, three selected loggers owned elsewhere give one message.
        bool noData = false;
        bool wrapping = false;
        bool notReady = false;
        bool notMine = false;
        List<string> messages = new List<string>();

        // The checks run in order: not ours, not ready, no data, then wrapping while running. Only
        // a logger that passes all four is downloaded.
        foreach (DataGridViewRow row in this.deviceDataGridView.SelectedRows)
        {
            MiWiDevice device = row.DataBoundItem as MiWiDevice;
            if (!device.IsMine)
            {
                if (!notMine)
                {
                    messages.Add(ResourceStrings.LookupString(843922944) + device.SerialNumber + ResourceStrings.LookupString(843922992));
                    notMine = true;
                }
            }
            else if (!device.IsReady)
            {
                if (!notReady)
                {
                    messages.Add(ResourceStrings.LookupString(843923000) + device.SerialNumber + ResourceStrings.LookupString(843922992));
                    notReady = true;
                }
            }
            else if (!device.HasData)
            {
                if (!noData)
                {
                    messages.Add(ResourceStrings.LookupString(843922851) + device.SerialNumber + ResourceStrings.LookupString(843922992));
                    noData = true;
                }
            }
            else if (device.IsWrapEnabled && device.IsRunning)
            {
                if (!wrapping)
                {
                    messages.Add(ResourceStrings.LookupString(843922773) + device.SerialNumber + ResourceStrings.LookupString(843922992));
                    wrapping = true;
                }
            }
            else
            {
                // The download runs asynchronously, and DownloadCompleted handles the result.
                device.DownloadAsync();
            }
        }

        if (messages.Count > 0)
        {
            string text = string.Empty;
            // Messages are numbered from 1, one per line.
            for (int i = 0; i < messages.Count; i++)
                text = text + (i + 1).ToString() + ResourceStrings.LookupString(843922704) + messages[i] + ResourceStrings.LookupString(843913369);
            MessageBox.Show(ResourceStrings.LookupString(843922726) + text, ResourceStrings.LookupString(843922633), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }

    /// <summary>
    /// Gives all selected loggers the same ID
    /// </summary>
    void ChangeId_Click(object sender, EventArgs e)
    {
        // List change events are off while the dialog is open and the IDs are written, and are
        // turned on again on every exit path.
        this.bindingSource.RaiseListChangedEvents = false;
        TextInputDialog dialog = new TextInputDialog(ResourceStrings.LookupString(843923351), ResourceStrings.LookupString(843923266));
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            string id = dialog.GetInputText();
            // An empty ID is refused and no logger is changed.
            if (id == string.Empty)
            {
                MessageBox.Show(ResourceStrings.LookupString(843923283));
                this.bindingSource.RaiseListChangedEvents = true;
                return;
            }

            // Every selected logger gets the same ID.
            foreach (DataGridViewRow row in this.deviceDataGridView.SelectedRows)
                (row.DataBoundItem as MiWiDevice).UpdateDeviceID(id);
        }
        this.bindingSource.RaiseListChangedEvents = true;
    }

    /// <summary>
    /// Keeps the device of the gray row the menu was opened on from being dropped as offline; a
    /// gray row is never selected, so the device comes from the item's Tag
    /// </summary>
    void KeepDevice_Click(object sender, EventArgs e)
    {
        lock (this.missingDevices)
            this.missingDevices.Remove((MiWiDevice)this.contextKeepDevice.Tag);
    }

    void ClearOffline_Click(object sender, EventArgs e)
    {
        // Drops every missing logger now, whatever the timeout.
        this.OfflineAllMissing();
    }

    /// <summary>
    /// Toggles hiding devices not belonging to our station
    /// </summary>
    void HideNotMine_ToolbarClick(object sender, EventArgs e)
    {
        // The menu item calls this through CheckStateChanged and the toolbar button through Click.
        // Matching states mean the other control has already been synced, so the call returns.
        if (this.HideNotMine.Checked == this.HideNotMineToolbar.Checked)
            return;

        // For example, a toolbar click makes the button checked while the menu is not. Setting the
        // menu re-enters this method, which finds the two equal and returns, so the outer call
        // filters once.
        if (sender == this.HideNotMineToolbar)
            this.HideNotMine.Checked = this.HideNotMineToolbar.Checked;
        else
            this.HideNotMineToolbar.Checked = this.HideNotMine.Checked;

        this.ApplyFilter();
    }

    /// <summary>
    /// Keeps the stream data menu item and toolbar button in step
    /// </summary>
    void StreamData_Click(object sender, EventArgs e)
    {
        // A click on the menu item copies its state to the toolbar button.
        if (sender == this.GraphWhileOffline)
        {
            this.GraphWhileOfflineToolBar.Checked = this.GraphWhileOffline.Checked;
            return;
        }
        // Any other sender, including the null from RegisterManager, copies the toolbar state to
        // the menu item.
        this.GraphWhileOffline.Checked = this.GraphWhileOfflineToolBar.Checked;
    }

    /// <summary>
    /// Asks the stations to announce again and refreshes the grid
    /// </summary>
    void Refresh_Click(object sender, EventArgs e)
    {
        // The grid is disabled while the stations announce themselves and the timed progress
        // window runs, then redrawn with ResetView.
        this.deviceDataGridView.Enabled = false;
        this.AnnounceManagers();
        TimedProgressForm.ShowProgress(ResourceStrings.LookupString(843923256), 100, 5000);
        this.deviceDataGridView.Enabled = true;
        this.deviceDataGridView.ResetView();
        this.deviceDataGridView.Select();
    }

    /// <summary>
    /// Foreach manager sends the kill all message
    /// </summary>
    void KillAll_Click(object sender, EventArgs e)
    {
        // Answering No cancels; otherwise every station receives the kill-all command.
        if (MessageBox.Show(ResourceStrings.LookupString(843922161), ResourceStrings.LookupString(843922025), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            return;

        foreach (MiWiManager manager in ManagerList)
            manager.KillAll();
    }

    #endregion

    #region Datasets

    void DumpStreamAS_Click(object sender, EventArgs e)
    {
        // An empty serial number sends a save request with a zero-length serial field.
        this.SaveDataset(string.Empty);
    }

    /// <summary>
    /// Asks the data window to save the dataset of a logger
    /// </summary>
    private void SaveDataset(string serialNumber)
    {
        string path = CalvaRa.Properties.Settings.Default.AutosaveDir;
        string directory = CalvaRa.Properties.Settings.Default.AutosaveFormatDir;
        string file = CalvaRa.Properties.Settings.Default.AutosaveFormatFile;

        // The autosave folder must already exist; it is not created here.
        if (!Directory.Exists(path))
        {
            MessageBox.Show(ResourceStrings.LookupString(843916092));
            return;
        }

        // The path is assembled the same way as in DownloadCompleted, adding a separator wherever
        // one is missing.
        if (!path.EndsWith(ResourceStrings.LookupString(843913154)))
            path += ResourceStrings.LookupString(843913154);
        path += directory;
        if (!path.EndsWith(ResourceStrings.LookupString(843913154)))
            path += ResourceStrings.LookupString(843913154);
        path += file;

        List<byte> message = new List<byte>();
        // Serial numbers longer than 256 characters are not sent.
        if (serialNumber.Length > 256)
            return;

        // The message is the serial length as one byte, the path length as two little-endian
        // bytes, the serial bytes, then the path bytes. For example, an 8-character serial and a
        // 300-character path start 8, 0x2C, 0x01.
        message.Add((byte)serialNumber.Length);
        message.Add((byte)path.Length);
        message.Add((byte)(path.Length >> 8));
        message.AddRange(serialNumber.ToBytes());
        message.AddRange(path.ToBytes());
        WindowMessenger.GetInstance().Send(WindowMessenger.MessageKind.SaveDataset, message.ToArray());
    }

    /// <summary>
    /// Asks the data window to clear the dataset of a logger
    /// </summary>
    private void ClearDataset(string serialNumber)
    {
        List<byte> message = new List<byte>();
        // Unlike SaveDataset, an empty serial number is also refused here.
        if (serialNumber.Length < 1 || serialNumber.Length > 256)
            return;

        // The message is the serial length as one byte followed by the serial bytes.
        message.Add((byte)serialNumber.Length);
        message.AddRange(serialNumber.ToBytes());
        WindowMessenger.GetInstance().Send(WindowMessenger.MessageKind.ClearDataset, message.ToArray());
    }

    /// <summary>
    /// Saves and/or clears the datasets of the given loggers in the background
    /// </summary>
    private void ProcessDatasets(List<MiWiDevice> devices, bool save, bool clear)
    {
        // Returns without a message when the data window is not connected, when neither action is
        // wanted or when there are no loggers.
        if (!WindowMessenger.GetInstance().IsConnected())
            return;

        if (!save && !clear)
            return;

        if (devices.Count == 0)
            return;

        // Unlike the other checks, a missing autosave folder is reported to the user.
        string directory = CalvaRa.Properties.Settings.Default.AutosaveDir;
        if (directory == string.Empty || !Directory.Exists(directory))
        {
            MessageBox.Show(ResourceStrings.LookupString(843915918));
            return;
        }

        // One progress step per action per logger. For example, 3 loggers with save and clear give
        // 6 steps.
        int steps = devices.Count;
        if (save && clear)
            steps *= 2;

        // The arguments are packed in an object array in the order the worker unpacks them.
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.ProcessDatasetsWorker), new object[] { devices, save, clear, steps });
    }

    private void ProcessDatasetsWorker(object state)
    {
        // Unpacks in the order that ProcessDatasets packed: loggers, save, clear, steps.
        object[] args = state as object[];
        List<MiWiDevice> devices = args[0] as List<MiWiDevice>;
        bool save = (bool)args[1];
        bool clear = (bool)args[2];
        int steps = (int)args[3];

        // The progress window is created on the UI thread.
        this.BeginInvoke(new MethodInvoker(() => ProgressForm.ShowProgress(ResourceStrings.LookupString(843908391), steps)));
        while (!ProgressForm.IsRunning())
        {
        }

        // Each save or clear advances the progress by one, so it ends at the step count computed
        // by the caller.
        foreach (Device device in devices)
        {
            if (save)
            {
                this.SaveDataset(device.SerialNumber);
                ProgressForm.SetProgress(ProgressForm.GetValue() + 1);
            }
            if (clear)
            {
                this.ClearDataset(device.SerialNumber);
                ProgressForm.SetProgress(ProgressForm.GetValue() + 1);
            }
        }
    }

    #endregion

    #region Tools menu events

    /// <summary>
    /// Opens the companion software, asking for its location when unknown
    /// </summary>
    void LaunchSoftware_Click(object sender, EventArgs e)
    {
        try
        {
            // A saved location that still exists is run directly.
            string location = CalvaRa.Properties.Settings.Default.SoftwareLocation;
            if (location.Trim() != string.Empty && File.Exists(location))
            {
                Process.Start(new ProcessStartInfo(location));
                return;
            }

            // Otherwise the user picks the program, starting in Program Files.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            dialog.Multiselect = false;
            dialog.AutoUpgradeEnabled = false;
            dialog.Filter = ResourceStrings.LookupString(843923153);
            dialog.FileOk += (s, args) =>
            {
                // The part of the name after the last separator must contain the marker string.
                // Otherwise Cancel keeps the dialog open for another choice.
                if (!dialog.FileName.Substring(dialog.FileName.LastIndexOf(ResourceStrings.LookupString(843913154))).ToLower().Contains(ResourceStrings.LookupString(843908472)))
                {
                    MessageBox.Show(ResourceStrings.LookupString(843908360));
                    args.Cancel = true;
                    return;
                }

                // An accepted file is stored and started; the setting is persisted with the next
                // save, such as the one on close.
                CalvaRa.Properties.Settings.Default.SoftwareLocation = dialog.FileName;
                Process.Start(new ProcessStartInfo(dialog.FileName));
            };
            dialog.ShowDialog();
        }
        catch
        {
            MessageBox.Show(ResourceStrings.LookupString(843923076), ResourceStrings.LookupString(843923049));
        }
    }

    /// <summary>
    /// Switches admin or developer mode on and off
    /// </summary>
    void AdminMode_Click(object sender, EventArgs e)
    {
        // A locked developer toggles developer mode with no prompt.
        if (this.mDeveloperLocked)
        {
            this.mIsDeveloper = this.adminModeMenuItem.Checked;
            this.UpdateAdminMode();
            return;
        }

        // Both modes are cleared first, so unchecking the item leaves the user with neither.
        this.mIsAdmin = false;
        this.mIsDeveloper = false;
        if (this.adminModeMenuItem.Checked)
        {
            // Holding Ctrl+Shift while checking the item asks for developer access instead of
            // admin.
            if (Control.ModifierKeys == (Keys.Shift | Keys.Control))
            {
                TextInputDialog dialog = new TextInputDialog(ResourceStrings.LookupString(843919890), ResourceStrings.LookupString(843919924), ResourceStrings.LookupString(843919809));
                if (dialog.ShowDialog() == DialogResult.OK)
                    this.mIsDeveloper = true;
                else
                    this.adminModeMenuItem.Checked = false;
            }
            else if (CalvaRa.Properties.Settings.Default.AdminPassword == string.Empty)
            {
                // With no password set, admin mode is granted at once.
                this.mIsAdmin = true;
            }
            else
            {
                // A password prompt; cancelling it unchecks the item again.
                TextInputDialog dialog = new TextInputDialog(ResourceStrings.LookupString(843919924), ResourceStrings.LookupString(843919825), true);
                if (dialog.ShowDialog() == DialogResult.OK)
                    this.mIsAdmin = true;
                else
                    this.adminModeMenuItem.Checked = false;
            }
        }
        this.UpdateAdminMode();
    }

    /// <summary>
    /// Shows or hides the admin and developer tools
    /// </summary>
    private void UpdateAdminMode()
    {
        // Diagnostics, radio reset and the debug log are for developers only; the next lines open
        // the other tools to admins as well.
        this.networkDiagnosticsMenuItem.Visible = this.resetRadiosMenuItem.Visible = this.debugLogMenuItem.Visible = this.mIsDeveloper;
        this.killAllButton.Visible = this.exportDebugMenuItem.Visible = this.forceOfflineMenuItem.Visible = this.deviceAliasesMenuItem.Visible = this.forceOfflineButton.Visible = this.mIsDeveloper || this.mIsAdmin;
        this.updateFirmwareMenuItem.Visible = this.mIsDeveloper || this.mIsAdmin;
        this.RecordDebug.Visible = this.mIsDeveloper || this.mIsAdmin;
        // Device info also needs an attached debugger.
        this.deviceInfoMenuItem.Visible = Debugger.IsAttached && this.mIsDeveloper;
        // Set Password appears only for an admin while no password exists, so developers do not
        // see it.
        this.setPasswordMenuItem.Visible = this.mIsAdmin && CalvaRa.Properties.Settings.Default.AdminPassword == string.Empty;
        // Change and Clear appear, with their separator, only once a password exists and the user
        // is admin or developer.
        this.passwordSeparator.Visible = this.changePasswordMenuItem.Visible = this.clearPasswordMenuItem.Visible = CalvaRa.Properties.Settings.Default.AdminPassword != string.Empty && (this.mIsAdmin || this.mIsDeveloper);
        this.UpdateTitle();
    }

    void SetPassword_Click(object sender, EventArgs e)
    {
        CompactInputForm form = new CompactInputForm(true);
        form.ShowDialog();
        // The menu is refreshed because a password may now exist, which swaps Set for Change and
        // Clear.
        this.UpdateAdminMode();
    }

    void ChangePassword_Click(object sender, EventArgs e)
    {
        CompactInputForm form = new CompactInputForm(false);
        form.ShowDialog();
    }

    void ClearPassword_Click(object sender, EventArgs e)
    {
        if (MessageBox.Show(ResourceStrings.LookupString(843922040), ResourceStrings.LookupString(843921859), MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.Yes)
        {
            // Clearing the password brings Set Password back; it is persisted with the next save
            // of the settings.
            CalvaRa.Properties.Settings.Default.AdminPassword = string.Empty;
            this.UpdateAdminMode();
        }
    }

    void DeviceAliases_Click(object sender, EventArgs e)
    {
        DeviceAliasEditorForm form = new DeviceAliasEditorForm();
        // Only the loggers in the grid are offered; hidden ones are not.
        form.SetDevices(this.BindList);
        form.ShowDialog();
    }

    /// <summary>
    /// Launches the debug log window
    /// </summary>
    void OnClick_DebugMenuItem(object sender, EventArgs e)
    {
        // One window at a time: a closed one is replaced and an open one is brought to the front.
        if (this.debugLogForm == null || this.debugLogForm.IsDisposed)
        {
            this.debugLogForm = new DebugLogForm();
            this.debugLogForm.Show();
            return;
        }
        this.debugLogForm.BringToFront();
    }

    /// <summary>
    /// Resets the station radios
    /// </summary>
    void ResetRadios_Clicked(object sender, EventArgs e)
    {
        // Sends the radio reset to every station in the list.
        foreach (MiWiManager manager in this.ManagerList)
            manager.ResetRFC101A();
    }

    void RecordDebug_Click(object sender, EventArgs e)
    {
        // CheckOnClick has already toggled the item; the setting is flipped and written back to
        // it, so the two stay in step, and saved at once.
        this.RecordDebug.Checked = CalvaRa.Properties.Settings.Default.RecordDebug = !CalvaRa.Properties.Settings.Default.RecordDebug;
        CalvaRa.Properties.Settings.Default.Save();
    }

    /// <summary>
    /// Shows the network diagnostics window
    /// </summary>
    void NetworkDiagnostics_Click(object sender, EventArgs e)
    {
        // Keeps one window; Manager_DiagnosticPacket relies on this call to create the form before
        // it passes a packet to it.
        if (this.networkDiagnosticsForm == null || this.networkDiagnosticsForm.IsDisposed)
        {
            this.networkDiagnosticsForm = new NetworkDiagnosticsForm(this.ManagerList);
            this.networkDiagnosticsForm.Show();
        }
        this.networkDiagnosticsForm.Select();
    }

    void DeviceInfo_Click(object sender, EventArgs e)
    {
        // Shows only the first selected logger, formatting dates in the current culture.
        if (this.deviceDataGridView.SelectedRows.Count > 0)
            this.ShowDeviceInfo(this.deviceDataGridView.SelectedRows[0].DataBoundItem as Device, Thread.CurrentThread.CurrentCulture.DateTimeFormat);
    }

    /// <summary>
    /// Shows the details of a logger in a text window
    /// </summary>
    private void ShowDeviceInfo(Device device, DateTimeFormatInfo format)
    {
        // The logger is refreshed first so the text shows current values.
        device.Refresh();
        string info = string.Empty;
        info = info + device.Name + ResourceStrings.LookupString(843913402) + device.ModelRevision + ResourceStrings.LookupString(843917160) + device.Description + ResourceStrings.LookupString(843917168);
        info = info + ResourceStrings.LookupString(843917078) + device.SerialNumber + ResourceStrings.LookupString(843917160);
        info = info + ResourceStrings.LookupString(843917081) + device.CalibrationDate.ToString(format.ShortDatePattern) + ResourceStrings.LookupString(843917160);
        info = info + ResourceStrings.LookupString(843917105) + device.ReadingRate + ResourceStrings.LookupString(843917160);

        // Start dates on or before 1 January 2000 are treated as unset and replaced by fixed text.
        if (device.StartDate > new DateTime(2000, 1, 1))
            info = info + ResourceStrings.LookupString(843917002) + device.StartDate.ToString(format) + ResourceStrings.LookupString(843913402) + device.TimeZone + ResourceStrings.LookupString(843917160);
        else
            info += ResourceStrings.LookupString(843917017);

        info = info + ResourceStrings.LookupString(843917054) + device.Status + ResourceStrings.LookupString(843917160);
        info = info + ResourceStrings.LookupString(843916929) + device.Readings + ResourceStrings.LookupString(843917160);
        info = info + ResourceStrings.LookupString(843916958) + device.TriggerCount + ResourceStrings.LookupString(843916968);
        info += ResourceStrings.LookupString(843916977);

        foreach (Channel channel in device.Channels)
        {
            info = info + channel.Name + ResourceStrings.LookupString(843917160);
            info = info + ResourceStrings.LookupString(843916878) + channel.AbsoluteRange.Minimum + ResourceStrings.LookupString(843916880) + channel.AbsoluteRange.Maximum + ResourceStrings.LookupString(843913402) + channel.DisplayUnit.Label + ResourceStrings.LookupString(843917160);
            info = info + ResourceStrings.LookupString(843916903) + channel.Resolution + ResourceStrings.LookupString(843917160);

            // Up to two calibration entries are shown per channel.
            CalibrationInfo calibration = channel.Calibration;
            if (calibration != null)
            {
                if (calibration.Count > 0)
                    info = info + ResourceStrings.LookupString(843916914) + calibration[0];
                if (calibration.Count > 1)
                    info = info + ResourceStrings.LookupString(843916805) + calibration[1] + ResourceStrings.LookupString(843916968);
            }
        }

        // The power section appears only for loggers that report power status.
        if (device.Features.HasPowerStatus)
        {
            PowerStatusConfigParameter power = device.PowerStatus;
            info += ResourceStrings.LookupString(843916823);
            info = info + ResourceStrings.LookupString(843916833) + power.BatteryChemistry.ToString() + ResourceStrings.LookupString(843917160);
            info = info + ResourceStrings.LookupString(843916743) + power.BatteryLife + ResourceStrings.LookupString(843917160);
            info = info + ResourceStrings.LookupString(843916759) + power.ErrorCode + ResourceStrings.LookupString(843917160);
            info = info + ResourceStrings.LookupString(843916770) + (power.ResetWhileDelayStart ? ResourceStrings.LookupString(843916679) : ResourceStrings.LookupString(843916798)) + ResourceStrings.LookupString(843917160);
            info = info + ResourceStrings.LookupString(843916685) + (power.ResetWhileLogging ? ResourceStrings.LookupString(843916679) : ResourceStrings.LookupString(843916798)) + ResourceStrings.LookupString(843917160);
            info = info + ResourceStrings.LookupString(843916711) + (power.ResetWhileStopped ? ResourceStrings.LookupString(843916679) : ResourceStrings.LookupString(843916798)) + ResourceStrings.LookupString(843917160);
            info = info + ResourceStrings.LookupString(843916721) + (power.WallPower ? ResourceStrings.LookupString(843916679) : ResourceStrings.LookupString(843916798)) + ResourceStrings.LookupString(843917160);
        }

        // A plain 500 by 500 modal window holds the read-only text.
        Form form = new Form();
        form.Size = new Size(500, 500);
        RichTextBox textBox = new RichTextBox();
        textBox.Size = new Size(480, 480);
        textBox.ReadOnly = true;
        textBox.Text = info;
        form.Controls.Add(textBox);
        form.StartPosition = FormStartPosition.CenterScreen;
        form.ShowDialog();
    }

    /// <summary>
    /// Flashes new firmware into the station
    /// </summary>
    void UpdateFirmware_Click(object sender, EventArgs e)
    {
        // Uses the only station; this menu item is disabled while none is attached.
        MiWiManager manager = this.ManagerList[0];
        Bootloader bootloader = new BootloaderRFC1000(manager.Stream);
        // The second button, Cancel, is the default, so pressing Enter does not start flashing.
        DialogResult result = MessageBox.Show(ResourceStrings.LookupString(843921887), ResourceStrings.LookupString(843921719), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
        if (result == DialogResult.Cancel)
            return;

        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Title = ResourceStrings.LookupString(843921622);
        dialog.DereferenceLinks = true;
        dialog.Filter = ResourceStrings.LookupString(843921651);
        // Developers get an extra file type in the filter.
        if (this.mIsDeveloper)
            dialog.Filter += ResourceStrings.LookupString(843921577);

        if (dialog.ShowDialog() == DialogResult.OK)
        {
            try
            {
                // Outside developer mode, files with one particular extension are refused; the
                // catch below shows the reason.
                if (!this.mIsDeveloper && dialog.FileName.EndsWith(ResourceStrings.LookupString(843921480), StringComparison.CurrentCultureIgnoreCase))
                    throw new FileFormatException(ResourceStrings.LookupString(843921502));

                // Any failure while loading, checking or flashing is reported in the same message
                // box.
                this.FlashFirmware(manager, bootloader, dialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ResourceStrings.LookupString(843921533) + ex.Message, ResourceStrings.LookupString(843913443), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }

    private void FlashFirmware(MiWiManager manager, Bootloader bootloader, string fileName)
    {
        // The file is loaded and checked against the station's model and revision before the
        // station is detached, so a bad file leaves it attached.
        bootloader.LoadHEX(fileName);
        bootloader.CheckImageCompatibility(Device.DeviceModel.RFC1000, DeviceProtocols.All, manager.MyRevision, false);
        bootloader.ProgressChanged += new Bootloader.BootloaderProgressChangedEventHandler(this.Bootloader_ProgressChanged);
        // The station is detached before flashing; the short pause that follows comes before the
        // stream is reopened.
        this.DetachManager(manager);
        Thread.Sleep(250);

        BackgroundWorker worker = new BackgroundWorker();
        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.Bootloader_RunWorkerCompleted);
        worker.DoWork += new DoWorkEventHandler(this.Bootloader_DoWork);

        // The stream is opened, the radio reset and the stream opened again; wireless sending is
        // then blocked during the transfer.
        CommStream stream = manager.Stream;
        stream.Open();
        manager.ResetRFC101A();
        stream.Open();
        (stream as RFC1000Stream).BlockMiWiSending = true;
        try
        {
            // The transfer runs on the worker while the progress window is shown. The finally
            // block unblocks sending and unhooks the progress handler even if showing the progress
            // fails.
            worker.RunWorkerAsync(bootloader);
            ProgressForm.ShowProgress(ResourceStrings.LookupString(843921448), 100);
            Thread.Sleep(1000);
        }
        finally
        {
            (stream as RFC1000Stream).BlockMiWiSending = false;
            bootloader.ProgressChanged -= new Bootloader.BootloaderProgressChangedEventHandler(this.Bootloader_ProgressChanged);
        }
        // Reattaching goes through AttachManagerAsync, which queues itself to the thread pool and
        // then hands AttachProvider back to the UI thread.
        this.AttachManagerAsync(manager);
    }

    private void Bootloader_DoWork(object sender, DoWorkEventArgs e)
    {
        // Waits a quarter second, then sends the image; the bootloader is returned as the result
        // for the completion handler.
        Thread.Sleep(250);
        (e.Argument as Bootloader).SendHEX();
        e.Result = e.Argument;
    }

    private void Bootloader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (e.Error == null)
        {
            Bootloader bootloader = e.Result as Bootloader;
            // When the bootloader identified the model, its revision is shown; otherwise a general
            // success message appears.
            if (bootloader.SupportedModel != null)
            {
                MessageBox.Show(ResourceStrings.LookupString(843917249) + bootloader.SupportedModel.Revision + ResourceStrings.LookupString(843921176), ResourceStrings.LookupString(843917205), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            MessageBox.Show(ResourceStrings.LookupString(843917220), ResourceStrings.LookupString(843917205), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }
        MessageBox.Show(ResourceStrings.LookupString(843921533) + e.Error.Message, ResourceStrings.LookupString(843917142), MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    private void Bootloader_ProgressChanged(int step, int maximum, int value)
    {
        // The step number is not used; only the maximum and the current value reach the progress
        // window.
        ProgressForm.SetMaximum(maximum);
        ProgressForm.SetProgress(value);
    }

    /// <summary>
    /// Opens the settings dialog
    /// </summary>
    void Settings_Click(object sender, EventArgs e)
    {
        new SettingsForm(this.mIsAdmin || this.mIsDeveloper).ShowDialog();
        // These two settings are applied again straight after the dialog, because other parts of
        // the form read them directly.
        this.DumpStreamAS.Enabled = CalvaRa.Properties.Settings.Default.ASSaveDataset;
        MiWiManager.DefaultWirelessUpdateInterval = MiWiDevice.ConvertUpdatePercentageToSeconds(CalvaRa.Properties.Settings.Default.UpdateRatePercentOptions);
    }

    #endregion

    #region Help menu events

    /// <summary>
    /// Opens the help file
    /// </summary>
    void ClickHelpMenuItem_Click(object sender, EventArgs e)
    {
        // Opens the help file at its table of contents.
        Help.ShowHelp(this, ResourceStrings.LookupString(843922667), HelpNavigator.TableOfContents);
    }

    void About_Click(object sender, EventArgs e)
    {
        if (ProviderRegistry.GetProvider().IsOemBuild())
        {
            AboutDialog about = new AboutDialog(this.ManagerList);
            about.Owner = this;
            about.ShowDialog();
            return;
        }

        AboutDialog dialog = new AboutDialog(this.ManagerList);
        dialog.Owner = this;
        dialog.ShowDialog();
    }

    #endregion

    #region Closing

    /// <summary>
    /// Exit program
    /// </summary>
    void ClickExit_OnClick(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Confirms user wants to exit and saves the settings
    /// </summary>
    void Exit_Confirm(object sender, FormClosingEventArgs e)
    {
        // The close goes ahead unless a logger is logging. The first one found triggers a single
        // question, which is skipped while shutting down.
        DialogResult result = DialogResult.Yes;
        if (!Logger.IsShuttingDown())
        {
            foreach (MiWiDevice device in this.BindList)
            {
                if (device.OnlineStatus != enumDeviceOnlineStatus.LoggingStarted)
                    continue;

                result = MessageBox.Show(this, ResourceStrings.LookupString(843920043), ResourceStrings.LookupString(843919992), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                break;
            }
        }

        if (result != DialogResult.Yes)
        {
            e.Cancel = true;
            return;
        }

        // The window is disabled and the grid unbound before anything is saved, so clearing the
        // lists later does not update the grid.
        this.Enabled = false;
        this.deviceDataGridView.DataSource = null;

        // Streaming is remembered only when its menu item is both enabled and checked.
        CalvaRa.Properties.Settings.Default.StreamData = this.GraphWhileOffline.Enabled && this.GraphWhileOffline.Checked;
        CalvaRa.Properties.Settings.Default.SearchID = this.searchOptions.IsFirstChecked();
        CalvaRa.Properties.Settings.Default.SearchSerial = this.searchOptions.IsSecondChecked();
        CalvaRa.Properties.Settings.Default.HideNotMine = this.HideNotMine.Checked;
        CalvaRa.Properties.Settings.Default.FormHeight = this.Height;
        CalvaRa.Properties.Settings.Default.Save();

        System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
        // The saved configuration is copied to a backup that UpgradeSettings restores if the file
        // becomes corrupt. Mono saves elsewhere than the path it reports here: nothing to copy then.
        if (File.Exists(configuration.FilePath))
            File.Copy(configuration.FilePath, configuration.FilePath + ResourceStrings.LookupString(843921203), true);

        // The binding source is disposed and both lists are emptied last, after settings and
        // backup are written.
        this.bindingSource.Dispose();
        this.ManagerList.Clear();
        this.BindList.Clear();
    }

    #endregion
}
