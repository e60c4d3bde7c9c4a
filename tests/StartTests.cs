using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainWindowListsTheSupportedLoggersOfTheStation()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            Assert.Equal(new[] { "100101", "100102", "100103", "100104", "100105" }, main.Devices.Select(device => device.SerialNumber).OrderBy(serial => serial));
            Assert.True(main.Grid.Enabled);
        }
    }
}
