/// <summary>
/// Returns one shared ApplicationMetadata instance, created at type initialization.
/// </summary>
internal static class ProviderRegistry
{
    private static ApplicationProvider _provider = new ApplicationMetadata();

    public static ApplicationProvider GetProvider()
    {
        return _provider;
    }
}
