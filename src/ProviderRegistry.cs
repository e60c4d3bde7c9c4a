internal static class ProviderRegistry
{
    private static ApplicationProvider _provider = new DefaultApplicationProvider();

    public static ApplicationProvider GetProvider()
    {
        return _provider;
    }
}
