using System;
using System.ServiceModel;

/// <summary>
/// The OPC server's contract for the readings of aliased loggers
/// </summary>
[ServiceContract]
public interface IIPCDataSent
{
    [OperationContract]
    void DeviceAppeared(string tagID, int channelCount);

    [OperationContract]
    void DeviceRemoved(string tagID);

    [OperationContract]
    bool Send(string tagID, double?[] tagValue, NSPlugin.OPCQuality quality, DateTime arrivalTime);

    [OperationContract]
    void Ping();
}
