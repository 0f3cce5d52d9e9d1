using Ixvanix.Common.Misc;
using Ixvanix.Models.Models;

namespace Ixvanix.Common
{
    /// <summary>
    /// Provides all settings in one place
    /// </summary>
    public interface ISettingService
    {
        /// <summary>
        /// Gets the settings.
        /// </summary>
        T GetSettings<T>() where T : SettingsBase;

        /// <summary>
        /// Resets the settings.
        /// </summary>
        void ResetSettings();
    }
}
