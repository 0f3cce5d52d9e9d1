using System.Threading.Tasks;

namespace Ixvanix.App.Services;

/// <summary>
/// The <see cref="ICacheLoader"/> interface.
/// </summary>
public interface ICacheLoader
{
    /// <summary>
    /// Saves this cache instance.
    /// </summary>
    /// <returns>Task.</returns>
    Task Save();

    /// <summary>
    /// Loads this cache instance.
    /// </summary>
    /// <returns>Task.</returns>
    Task Load();
}
