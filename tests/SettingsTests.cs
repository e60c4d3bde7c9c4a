/*
 * Drives the settings, autosave-pattern and password windows of a MainFormHarness through
 * TestSupport.Answering, whose answers are listed in the order the windows and message boxes come
 * up, and then checks Settings.Default both in memory and after Reload. The harness resets the
 * settings and points the program location and autosave folder at its own folder, so assertions
 * about refused input compare against those starting values. Several handlers are called directly
 * by name rather than through their menu items. The last test starts a shell script through the
 * launch handler and waits for the file that script creates.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalvaRa.Properties;
using MTCommon.Extensions;
using VelleNix;
using VelleNix.Communications;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SettingsChangedInTheWindowAreThereAfterARestart()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // Any existing file is taken as the program, so an empty file is enough; a missing
            // path is refused, as the next test shows.
            string software = Path.Combine(main.Folder, "software.exe");
            File.WriteAllText(software, string.Empty);
            // The folder must exist, or OK first asks whether to go on without autosave.
            string autosave = Directory.CreateDirectory(Path.Combine(main.Folder, "autosave")).FullName;
            TestSupport.Answering(() => TestSupport.Call(main.Form, "Settings_Click", null, EventArgs.Empty),
                settings =>
                {
                    TestSupport.Get<TextBox>(settings, "txtSoftwareLocation").Text = software;
                    TestSupport.Get<TextBox>(settings, "txtAutosaveDir").Text = autosave;
                    // An unticked timeout box is saved as -1 minutes, which is checked after the
                    // reload below.
                    TestSupport.Get<CheckBox>(settings, "cbTimeout").Checked = false;
                    TestSupport.Get<TrackBar>(settings, "tbUpdateRate").Value = 80;
                    TestSupport.Get<CheckBox>(settings, "cbBattery").Checked = true;
                    // An int is set here; the reopened window shows it as the text "20".
                    TestSupport.Get<DomainUpDown>(settings, "cmbBattery").SelectedItem = 20;
                    TestSupport.Get<CheckBox>(settings, "cbConfirmStop").Checked = true;
                    TestSupport.Get<Button>(settings, "btnOk").PerformClick();
                });
            // OK applies the update rate to the wireless managers at once: 80 percent becomes the
            // seconds ConvertUpdatePercentageToSeconds gives, without a restart.
            Assert.Equal(MiWiDevice.ConvertUpdatePercentageToSeconds(80), MiWiManager.DefaultWirelessUpdateInterval);

            // A new start reads the saved file; a save with settings not read since then keeps them
            // (Mono writes those empty, which takes the autosave patterns' defaults away).
            Settings.Default.Reload();
            Settings.Default.HideNotMine = true;
            Settings.Default.Save();
            // The second Reload makes the assertions read what the file holds, not what is in
            // memory.
            Settings.Default.Reload();
            Assert.Equal(software, Settings.Default.SoftwareLocation);
            Assert.Equal(autosave, Settings.Default.AutosaveDir);
            Assert.Equal(-1, Settings.Default.OfflineTimeoutMinutes);
            Assert.Equal(80, Settings.Default.UpdateRatePercentOptions);
            Assert.Equal(20, Settings.Default.WarningLowBatteryPercent);
            // ShowWarnings comes from the battery box ticked above.
            Assert.True(Settings.Default.ShowWarnings && Settings.Default.ConfirmStop && Settings.Default.HideNotMine);
            // The folder pattern was never edited, so its default must still be there after the
            // save.
            Assert.Equal("%SERIAL%", Settings.Default.AutosaveFormatDir);

            // Reopening checks that the window fills its controls from the saved settings; Cancel
            // then closes it without writing.
            TestSupport.Answering(() => TestSupport.Call(main.Form, "Settings_Click", null, EventArgs.Empty),
                settings =>
                {
                    Assert.Equal(software, TestSupport.Get<TextBox>(settings, "txtSoftwareLocation").Text);
                    Assert.Equal(autosave, TestSupport.Get<TextBox>(settings, "txtAutosaveDir").Text);
                    Assert.False(TestSupport.Get<CheckBox>(settings, "cbTimeout").Checked);
                    Assert.Equal(80, TestSupport.Get<TrackBar>(settings, "tbUpdateRate").Value);
                    Assert.Equal("20", TestSupport.Get<DomainUpDown>(settings, "cmbBattery").Text);
                    Assert.True(TestSupport.Get<CheckBox>(settings, "cbConfirmStop").Checked);
                    TestSupport.Get<Button>(settings, "btnCancel").PerformClick();
                });
        }
    }

    [Fact]
    public void SettingsWindowRefusesWhatCannotBeUsedAndCancelKeepsTheSettings()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // Never created, so it is refused both as the program and as the autosave folder.
            string missing = Path.Combine(main.Folder, "missing");
            TestSupport.Answering(() => TestSupport.Call(main.Form, "Settings_Click", null, EventArgs.Empty),
                settings =>
                {
                    TestSupport.Get<TextBox>(settings, "txtSoftwareLocation").Text = missing;
                    TestSupport.Get<TextBox>(settings, "txtAutosaveDir").Text = missing;
                    TestSupport.Get<CheckBox>(settings, "cbBattery").Checked = true;
                    // Not a number, so the battery threshold is refused as well.
                    TestSupport.Get<DomainUpDown>(settings, "cmbBattery").Text = "many";
                    // Apply refuses the three values with one box each, answered by the three OK
                    // replies, and the settings window then goes to the next answer still open.
                    TestSupport.ClickLater(settings, "btnApply");
                },
                TestSupport.Reply(DialogResult.OK), TestSupport.Reply(DialogResult.OK), TestSupport.Reply(DialogResult.OK),
                settings =>
                {
                    // None of the refused values was stored: both paths keep the harness's values
                    // and the threshold stays 0.
                    Assert.Equal(typeof(MainFormHarness).Assembly.Location, Settings.Default.SoftwareLocation);
                    Assert.Equal(main.Folder, Settings.Default.AutosaveDir);
                    Assert.Equal(0, Settings.Default.WarningLowBatteryPercent);

                    // OK with the folder still missing asks whether to go on without autosave:
                    // No keeps the window open (the next answer finds it), Yes closes it with
                    // autosave off.
                    TestSupport.Get<TextBox>(settings, "txtSoftwareLocation").Text = string.Empty;
                    // With an empty program path and a valid threshold, only the autosave question
                    // follows OK; the empty path raises no box.
                    TestSupport.Get<DomainUpDown>(settings, "cmbBattery").Text = "30";
                    TestSupport.Get<CheckBox>(settings, "cbSaveDataset").Checked = true;
                    TestSupport.ClickLater(settings, "btnOk");
                },
                TestSupport.Reply(DialogResult.No), settings => TestSupport.ClickLater(settings, "btnOk"), TestSupport.Reply(DialogResult.Yes));
            // Yes closed the window with saving off even though its box was ticked, and the
            // missing folder was not stored.
            Assert.False(Settings.Default.ASSaveDataset);
            Assert.Equal(30, Settings.Default.WarningLowBatteryPercent);
            Assert.Equal(main.Folder, Settings.Default.AutosaveDir);

            // Saving is switched on outside the window so the cancelled visit below can be shown
            // to leave it on.
            Settings.Default.ASSaveDataset = true;
            Settings.Default.Save();
            TestSupport.Answering(() => TestSupport.Call(main.Form, "Settings_Click", null, EventArgs.Empty),
                settings =>
                {
                    TestSupport.Get<TextBox>(settings, "txtAutosaveDir").Text = missing;
                    TestSupport.Get<TextBox>(settings, "txtAutosaveFormatDir").Text = "%ID%";
                    TestSupport.Get<DomainUpDown>(settings, "cmbBattery").Text = "40";
                    TestSupport.Get<Button>(settings, "btnCancel").PerformClick();
                });
            // Reload reads the file, so any value the cancelled window had written would show
            // here.
            Settings.Default.Reload();
            Assert.Equal("%SERIAL%", Settings.Default.AutosaveFormatDir);
            Assert.Equal(30, Settings.Default.WarningLowBatteryPercent);
            Assert.True(Settings.Default.ASSaveDataset);
        }
    }

    [Fact]
    public void FormatPatternsFromTheDialogNameTheNextDownload()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            string autosave = Directory.CreateDirectory(Path.Combine(main.Folder, "autosave")).FullName;
            TestSupport.Answering(() => TestSupport.Call(main.Form, "Settings_Click", null, EventArgs.Empty),
                settings =>
                {
                    TestSupport.Get<TextBox>(settings, "txtAutosaveDir").Text = autosave;
                    // The pattern button opens its own window from inside the settings window; the
                    // next answer receives it.
                    TestSupport.ClickLater(settings, "btnConfigAS");
                },
                format =>
                {
                    // The example path is made of the tokens' examples.
                    Assert.Equal(Path.Combine(autosave, "1000001", "Freezer 2024-01-31 08-30-00"), TestSupport.Get<TextBox>(format, "examplePathTextBox").Text);
                    TestSupport.Get<TextBox>(format, "folderPatternTextBox").Text = "%ID%";
                    // Cancel drops the edited folder pattern, which the settings window's text box
                    // then confirms.
                    TestSupport.Get<Button>(format, "cancelButton").PerformClick();
                },
                settings =>
                {
                    Assert.Equal("%SERIAL%", TestSupport.Get<TextBox>(settings, "txtAutosaveFormatDir").Text);
                    TestSupport.ClickLater(settings, "btnConfigAS");
                },
                format =>
                {
                    TestSupport.Get<TextBox>(format, "folderPatternTextBox").Text = "%SERIAL%-%DATE%";
                    TestSupport.Get<TextBox>(format, "filePatternTextBox").Text = "%ID%";
                    TestSupport.Get<Button>(format, "okButton").PerformClick();
                },
                TestSupport.Click("btnOk"));
            Assert.Equal("%SERIAL%-%DATE%", Settings.Default.AutosaveFormatDir);
            Assert.Equal("%ID%", Settings.Default.AutosaveFormatFile);

            // The separator and the extension are hidden strings: their key texts stay in the name.
            main.Select("100102");
            // Downloads the one selected logger, whose file name is built from the saved patterns.
            TestSupport.Call(main.Form, "Download_Click", null, EventArgs.Empty);
            string separator = ResourceStrings.LookupString(843913154);
            // The separator is not a real directory separator, so the autosave folder, the
            // %SERIAL%-%DATE% folder and the %ID% file name all end up in one file name directly
            // in the harness folder; the date varies, so only the start and end are matched.
            string prefix = "autosave" + separator + "100102-";
            // The expected end takes %ID% for logger 100102 to give Lab.
            string suffix = separator + "Lab" + ResourceStrings.LookupString(843920506);
            // A match of zero length would be a file that was created but not yet written, so the
            // wait also requires content.
            TestSupport.PumpUntil(() => Directory.GetFiles(main.Folder).Select(Path.GetFileName).Any(name => name.StartsWith(prefix) && name.EndsWith(suffix) && new FileInfo(Path.Combine(main.Folder, name)).Length > 0));
        }
    }

    [Fact]
    public void PasswordSetInTheWindowIsAskedForByAdminModeAndCanBeChangedAndCleared()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            ToolStripMenuItem adminMode = TestSupport.Get<ToolStripMenuItem>(main.Form, "adminModeMenuItem");
            // No password is set yet, so the window starts in admin mode.
            Assert.True(TestSupport.Get<bool>(main.Form, "mIsAdmin"));
            // Settings from another machine: their password is dropped, one set here is kept.
            Settings.Default.HashCheck = "another machine";
            Settings.Default.AdminPassword = "theirs".GetMD5Hash();
            TestSupport.Call(main.Form, "CheckMachineHash");
            Assert.Equal(string.Empty, Settings.Default.AdminPassword);
            // The first try has a confirmation that differs and is refused with a box; the second
            // is taken.
            TestSupport.Answering(() => TestSupport.Call(main.Form, "SetPassword_Click", null, EventArgs.Empty),
                Password(null, "secret", "other"), TestSupport.Reply(DialogResult.OK), Password(null, "secret", "secret"));
            Settings.Default.Reload();
            // A password set on this machine passes the check after a reload and is kept.
            TestSupport.Call(main.Form, "CheckMachineHash");
            // Only the MD5 hash of the password is stored.
            Assert.Equal("secret".GetMD5Hash(), Settings.Default.AdminPassword);

            // Switching admin mode off asks nothing.
            SwitchAdminMode(main, false);
            Assert.False(TestSupport.Get<bool>(main.Form, "mIsAdmin"));
            // A wrong password gives a box, after which the prompt comes back and is cancelled.
            SwitchAdminMode(main, true, TestSupport.Type("wrong"), TestSupport.Reply(DialogResult.OK), TestSupport.Click("cancelButton"));
            // A refused switch leaves both the flag and the menu tick off.
            Assert.False(TestSupport.Get<bool>(main.Form, "mIsAdmin") || adminMode.Checked);
            SwitchAdminMode(main, true, TestSupport.Type("secret"));
            Assert.True(TestSupport.Get<bool>(main.Form, "mIsAdmin"));

            // A wrong old password is refused with a box before the right one is taken.
            TestSupport.Answering(() => TestSupport.Call(main.Form, "ChangePassword_Click", null, EventArgs.Empty),
                Password("other", "new", "new"), TestSupport.Reply(DialogResult.OK), Password("secret", "new", "new"));
            Assert.Equal("new".GetMD5Hash(), Settings.Default.AdminPassword);

            TestSupport.Answering(() => TestSupport.Call(main.Form, "ClearPassword_Click", null, EventArgs.Empty), TestSupport.Reply(DialogResult.Yes));
            Assert.Equal(string.Empty, Settings.Default.AdminPassword);
            // With the password cleared, switching admin mode on asks nothing, so no answers are
            // given.
            SwitchAdminMode(main, false);
            SwitchAdminMode(main, true);
            Assert.True(TestSupport.Get<bool>(main.Form, "mIsAdmin"));
        }
    }

    /// <summary>
    /// The first row is the compact window, filled without an old password, whose blank entries
    /// trim to nothing and are refused; the second row's old password trims to secret and " a" and
    /// "a " both trim to a, so it is taken.
    /// </summary>
    [Theory]
    [InlineData(true, null, " ", " ", false)]
    [InlineData(false, " secret ", " a", "a ", true)]
    public void PasswordWindowRefusesAnEmptyPasswordAndTrimsEntries(bool compact, string old, string password, string confirm, bool taken)
    {
        // A stored password makes the full window check the old one.
        Settings.Default.AdminPassword = "secret".GetMD5Hash();
        using (CompactInputForm form = new CompactInputForm(compact))
        {
            if (taken)
                TestSupport.Answering(() => form.ShowDialog(), Password(old, password, confirm));
            else
                TestSupport.Answering(() => form.ShowDialog(), Password(old, password, confirm), TestSupport.Reply(DialogResult.OK), TestSupport.Click("cancelButton"));
        }
        // A refused entry leaves the stored hash as it was.
        Assert.Equal((taken ? "a" : "secret").GetMD5Hash(), Settings.Default.AdminPassword);
        // This test uses no harness, so it puts the settings back itself.
        TestSupport.ResetSettings();
    }

    [Fact]
    public void LaunchStartsTheStoredProgram()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            string marker = Path.Combine(main.Folder, "started");
            string program = Path.Combine(main.Folder, "companion.sh");
            File.WriteAllText(program, "#!/bin/sh\ntouch '" + marker + "'\n");
            // A script can only be started once it is executable.
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            // Set directly, without the settings window's check of the path.
            Settings.Default.SoftwareLocation = program;
            TestSupport.Call(main.Form, "LaunchSoftware_Click", null, EventArgs.Empty);
            // The marker only appears once the script has actually run.
            TestSupport.PumpUntil(() => File.Exists(marker));
        }
    }

    /// <summary>
    /// Fills the password window (the old password only when it shows) and clicks OK
    /// </summary>
    private static Action<Form> Password(string old, string password, string confirm)
    {
        // OK is clicked through ClickLater, as elsewhere where the click may open a box that a
        // later answer must handle.
        return form =>
        {
            if (old != null)
                TestSupport.Get<TextBox>(form, "oldPasswordTextBox").Text = old;
            TestSupport.Get<TextBox>(form, "newPasswordTextBox").Text = password;
            TestSupport.Get<TextBox>(form, "confirmPasswordTextBox").Text = confirm;
            TestSupport.ClickLater(form, "okButton");
        };
    }

    /// <summary>
    /// Ticks or unticks Tools > Admin mode as a click does, answering what it asks
    /// </summary>
    private static void SwitchAdminMode(MainFormHarness main, bool on, params Action<Form>[] answers)
    {
        // The handler is called directly, so the tick a real click would make is set first for it
        // to read.
        TestSupport.Get<ToolStripMenuItem>(main.Form, "adminModeMenuItem").Checked = on;
        TestSupport.Answering(() => TestSupport.Call(main.Form, "AdminMode_Click", null, EventArgs.Empty), answers);
    }
}
