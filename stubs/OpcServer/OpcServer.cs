// Stand-in for the OPC server that takes the readings of aliased loggers (see README). It hosts
// the program's IIPCDataSent contract on the loopback address of App.config and prints one line
// per call until it is stopped.
using System;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using NSPlugin;

[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
public sealed class OpcServer : IIPCDataSent
{
    public void DeviceAppeared(string tagID, int channelCount)
    {
        Console.WriteLine("DeviceAppeared {0} channels={1}", tagID, channelCount);
    }

    public void DeviceRemoved(string tagID)
    {
        Console.WriteLine("DeviceRemoved {0}", tagID);
    }

    public bool Send(string tagID, double?[] tagValue, OPCQuality quality, DateTime arrivalTime)
    {
        string values = string.Join(";", tagValue.Select(value => value.HasValue ? value.Value.ToString("R", CultureInfo.InvariantCulture) : "null"));
        Console.WriteLine("Send {0} values={1} quality={2} time={3:o}", tagID, values, quality, arrivalTime);
        return true;
    }

    public void Ping()
    {
        Console.WriteLine("Ping");
    }

    static void Main()
    {
        using (ServiceHost host = new ServiceHost(new OpcServer()))
        {
            host.Open();
            Console.WriteLine("Listening on {0}", host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
