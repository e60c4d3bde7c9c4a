/*
 * Supplies the name and title from resource string lookups and an icon from image resources, and
 * always reports itself available, through ApplicationProvider's overridden members.
 */
using System.Drawing;

internal sealed class ApplicationMetadata : ApplicationProvider
{
    internal override string ApplicationName
    {
        get { return ResourceStrings.LookupString(843930782); }
    }

    internal override string ApplicationTitle
    {
        get { return ResourceStrings.LookupString(843930798); }
    }

    internal override Icon ApplicationIcon
    {
        get { return ImageResources.GetIcon02(); }
    }

    internal override bool IsAvailable
    {
        get { return true; }
    }
}
