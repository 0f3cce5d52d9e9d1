using System.Collections.Generic;
using System.ComponentModel;

namespace Ixvanix.Common.Localization
{
    /// <summary>
    /// Provides localization functionality for the application
    /// </summary>
    public interface ILocalizationService : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a localized string by key
        /// </summary>
        /// <param name="key">The key of the string to be localized</param>
        /// <returns>Localized string</returns>
        string this[string key] { get; }
        
        /// <summary>
        /// Gets a localized string by key with optional fallback
        /// </summary>
        /// <param name="key">The key of the string to be localized</param>
        /// <param name="args">Optional format arguments for string formatting</param>
        /// <returns>Localized string or key if not found</returns>
        string Get(string key, params object[] args);
        
        /// <summary>
        /// Gets all strings with a specific prefix
        /// </summary>
        /// <param name="prefix">The prefix to filter strings</param>
        /// <returns>Dictionary of matching strings</returns>
        IReadOnlyDictionary<string, string> GetByPrefix(string prefix);
        
        /// <summary>
        /// Gets the current culture/language code (e.g., "en-US", "fa-IR")
        /// </summary>
        string CurrentLanguage { get; }
        
        /// <summary>
        /// Gets the list of available languages
        /// </summary>
        IReadOnlyList<LanguageInfo> AvailableLanguages { get; }
        
        /// <summary>
        /// Changes the current language
        /// </summary>
        /// <param name="languageCode">The language code to switch to (e.g., "en-US", "fa-IR")</param>
        void SetLanguage(string languageCode);
    }
}
