using System;
using System.IO;

/// <summary>
/// Writes the debug record and keeps the shutting-down flag
/// </summary>
internal static class Logger
{
    private static object _locker = new object();
    private static bool _shuttingDown;

    /// <summary>
    /// The log file in the user's application data folder
    /// </summary>
    internal static string GetFilePath()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CalvaRa", "Debug.log");
    }

    /// <summary>
    /// Writes a debug line while Record debug is on
    /// </summary>
    internal static void Log(string category, string line)
    {
        if (CalvaRa.Properties.Settings.Default.RecordDebug)
            Write(category + ": " + line);
    }

    /// <summary>
    /// Writes an exception with the text that explains it
    /// </summary>
    internal static void LogException(Exception ex, string text)
    {
        Write(text + Environment.NewLine + ex);
    }

    private static void Write(string text)
    {
        lock (_locker)
        {
            string path = GetFilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
        }
    }

    internal static bool IsShuttingDown()
    {
        return _shuttingDown;
    }

    internal static void SetShuttingDown(bool value)
    {
        _shuttingDown = value;
    }
}
