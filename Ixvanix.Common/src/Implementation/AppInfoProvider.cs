/*
 * Holds one process-wide IAppInfoService in a static field. Set replaces it and Instance reads it,
 * returning null until Set has been called. There is no locking, so the last Set wins.
 */
namespace Ixvanix.Common.Implementation;

public static class AppInfoProvider
{
    private static IAppInfoService _instance;

    public static IAppInfoService Instance { get { return _instance; } }

    private static void BaseSet(IAppInfoService appInfoService)
    {
        _instance = appInfoService;
    }

    public static void Set(IAppInfoService appInfoService)
    {
        BaseSet(appInfoService);
    }
}
