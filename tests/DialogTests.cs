/*
 * Checks standalone dialogs and one file writer: the About window with and without a station, the
 * confirm dialog, the timed progress window and the XML file written for a pocket PC. Dialog tests
 * open each window through the code under test and answer it with TestSupport.Answering. The XML
 * test writes into a new temporary folder and reads the result back both as XML and through
 * XmlSerializer.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Xunit;

public class DialogTests
{
    [Fact]
    public void AboutShowsTheStationAndChecksFiles()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            string[] shown = null;
            bool viewer = false;
            // The label texts are read inside the answer, while About is still open, and compared
            // only after it closes.
            TestSupport.Answering(() => TestSupport.Get<ToolStripMenuItem>(main.Form, "aboutMenuItem").PerformClick(), about =>
            {
                Assert.True(TestSupport.Get<Panel>(about, "gbMiWi").Visible);
                shown = new[] { "lblProductVersion", "lblDLLVersion", "lblDriverVersion", "lblMiWiMacAddress", "lblRevision", "lblNumberNetworkBeacons" }
                    .Select(label => TestSupport.Get<Label>(about, label).Text).ToArray();
                Assert.True(TestSupport.Get<Label>(about, "lblNumberNetworkBeacons").Visible);
                // A nested Answering handles the viewer that btnCheckExe opens while About is
                // showing; the viewer must be owned by About.
                TestSupport.Answering(() => TestSupport.Get<Button>(about, "btnCheckExe").PerformClick(), text =>
                {
                    viewer = text is TextViewerForm && text.Owner == about;
                    text.Close();
                });
                about.Close();
            });
            // The expected texts follow the test station's values, with the DLL and driver
            // reported as not installed.
            Assert.Equal(new[] { typeof(MainForm).Assembly.GetName().Version.ToString(), "DLL Version\r\nDLL: Not Installed", "Driver Version\r\nDriver: Not Installed",
                "Mac Address\r\n02:00:00:00:00:00:10:01", "Stack Revision: N/A\r\n1.2", "# Beacons: N/A\r\n2" }, shown);
            Assert.True(viewer);
        }

        // Without a station the station's panel is hidden.
        using (MainFormHarness main = new MainFormHarness(withStation: false))
            TestSupport.Answering(() => main.Click("About_Click"), about =>
            {
                Assert.False(TestSupport.Get<Panel>(about, "gbMiWi").Visible);
                about.Close();
            });
    }

    [Fact]
    public void ConfirmDialogShowsTheVersionAndReturnsTheTick()
    {
        string text = null;
        bool result = false;
        // ShowConfirm returns the tick box's state after OK, here true.
        TestSupport.Answering(() => result = ConfirmDialog.ShowConfirm(null, "New files are ready.", "2.5"), dialog =>
        {
            text = TestSupport.Get<Label>(dialog, "lblMessage").Text;
            TestSupport.Get<CheckBox>(dialog, "chkUpdate").Checked = true;
            TestSupport.Get<Button>(dialog, "btnOk").PerformClick();
        });
        Assert.Equal("New files are ready." + Environment.NewLine + "2.5", text);
        Assert.True(result);
    }

    [Fact]
    public void TimedProgressFillsAndCloses()
    {
        DateTime started = DateTime.Now;
        TimedProgressForm.ShowProgress2("Refreshing", 100);
        // Twenty steps of 250 ms; the last one closes the window.
        Assert.InRange((DateTime.Now - started).TotalMilliseconds, 4500, 8000);
        // The value stays readable at 100 after the window has closed.
        Assert.Equal(100, ProgressForm.GetValue());
        Assert.False(Application.OpenForms.OfType<ProgressForm>().Any());
    }

    [Fact]
    public void PocketPCXmlHoldsTheBlocksTheirLengthsAndChecksums()
    {
        string path = Path.Combine(TestSupport.NewTempDirectory(), "logger.xml");
        // Model bytes 1,2, configuration bytes 200,100,10 and one packet of data bytes 255,255,7.
        CalvaRa.PocketPCXML.SerializeToXML(new byte[] { 1, 2 }, new byte[] { 200, 100, 10 }, new byte[] { 255, 255, 7 }, path);

        XElement root = XDocument.Load(path).Root;
        Assert.Equal("VelleNix_PocketPC", root.Name.LocalName);
        Assert.Empty(root.Attributes());
        // Byte lists are written as decimals, each followed by a comma; checks keep the low 8 bits
        // of the sum, so 1 + 2 gives 3 and 200 + 100 + 10 = 310 gives 310 − 256 = 54.
        Assert.Equal(new[] { "1,2,", "2", "3", "200,100,10,", "3", "54", "3", "3", "1" },
            new[] { "ModelInfoBytes", "ModelLength", "ModelCheck", "ConfigurationBytes", "ConfigLength", "ConfigCheck", "TotalDataLength", "DataLengthPerPack", "TotalPacks" }.Select(name => (string)root.Element(name)));
        // One packet: its number, bytes and checksum (517 kept to its low 8 bits); the stream's
        // checksum is that packet's.
        XElement packet = root.Elements("Packets").Single();
        Assert.Equal(new[] { "1", "255,255,7,", "5" }, new[] { "PackNumber", "PackData", "PackDataCheck" }.Select(name => (string)packet.Element(name)));
        Assert.Equal("5", (string)root.Element("DataStreamCheck"));

        using (StreamReader reader = new StreamReader(path))
        {
            // The file must also read back through XmlSerializer into the same class.
            CalvaRa.PocketPCXML read = (CalvaRa.PocketPCXML)new XmlSerializer(typeof(CalvaRa.PocketPCXML)).Deserialize(reader);
            Assert.Equal("200,100,10,", read.ConfigurationBytes);
            Assert.Equal("255,255,7,", read.Packets.Single().PackData);
        }
    }
}
