// Stand-in for the program's hidden string table (see README). The real LookupString read an
// encrypted table that is not in the source; this one returns the key itself as text and decodes
// nothing.
using System.Globalization;

internal static class ResourceStrings
{
    internal static string LookupString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
