using System.Drawing;

/// <summary>
/// Supplies the product's name, title and icon
/// </summary>
internal abstract class ApplicationProvider
{
    internal abstract string ApplicationName { get; }

    internal abstract string ApplicationTitle { get; }

    internal abstract Icon ApplicationIcon { get; }

    internal abstract bool IsAvailable { get; }

    internal string GetProductName()
    {
        return ApplicationName;
    }

    internal Icon GetIcon()
    {
        return ApplicationIcon;
    }

    /// <summary>
    /// An OEM build is one whose own product branding is not available
    /// </summary>
    internal bool IsOemBuild()
    {
        return !IsAvailable;
    }
}
