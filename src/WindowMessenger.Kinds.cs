internal sealed partial class WindowMessenger
{
    /// <summary>
    /// The command carried in the Kind field of a message to the status window
    /// </summary>
    internal enum MessageKind : uint
    {
        CmdHello,
        CmdUpdateAll,
        CmdAttachAccessoryAll,
        SaveDataset,
        ClearDataset,
    }

    /// <summary>
    /// Flags of SendMessageTimeout; no caller passes any
    /// </summary>
    [System.Flags]
    private enum SendMessageTimeoutFlags : uint
    {
    }
}
