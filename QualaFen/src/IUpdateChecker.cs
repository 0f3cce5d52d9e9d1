using System.Threading.Tasks;

public interface IUpdateChecker
{
    /// <summary>
    /// IsNewVersionApplied reports whether applying has already been done.
    /// </summary>
    Task ApplyUpdateAsync();

    bool IsNewVersionApplied { get; }

    /// <summary>The version the last new-version notice (TextNotification) named; null when none came.</summary>
    string NewAvailableVersion();
}
