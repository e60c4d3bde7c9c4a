/// <summary>
/// Texts of the network diagnostics window
/// </summary>
internal static class Strings
{
    /// <summary>
    /// Format: {0} file name, {1} length in bytes, {2} address of the beacon
    /// </summary>
    internal static string BeaconCommentText
    {
        get { return "Beacon {2} offers the file {0} ({1} bytes). Receive it?"; }
    }

    internal static string BeaconCommentTitle
    {
        get { return "File offered by a beacon"; }
    }

    internal static string Error_OneBeaconAtTime
    {
        get { return "Select one beacon at a time."; }
    }

    internal static string BeaconNotConnectedToMaintenanceTools
    {
        get { return "Beacon "; }
    }

    internal static string BeaconNotConnectedToMaintenanceTools_PartB
    {
        get { return " is not connected to the maintenance tools."; }
    }

    /// <summary>
    /// Debug category of the tree scan
    /// </summary>
    internal static string TreeScanLog
    {
        get { return "TreeScan"; }
    }
}
