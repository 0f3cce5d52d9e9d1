/*
 * Implements ILocalizationService with fixed answers. The indexer wraps the key between two
 * decoded strings, Get ignores its arguments, CurrentLanguage is a decoded constant and the
 * language list is empty.
 */
using Ixvanix.Common.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;

internal sealed class LocalizationService2 : ILocalizationService, INotifyPropertyChanged
{
    private static readonly IReadOnlyList<LanguageInfo> EmptyLanguages = Array.Empty<LanguageInfo>();

    public event PropertyChangedEventHandler PropertyChanged;

    public LocalizationService2()
    {
    }

    public string this[string key]
    {
        get
        {
            return StringDecoder.GetString(-613376460) + key + StringDecoder.GetString(-613376452);
        }
    }

    public string Get(string key, params object[] args)
    {
        return this[key];
    }

    public IReadOnlyDictionary<string, string> GetByPrefix(string prefix)
    {
        // Returns a new empty dictionary on each call, so a caller that changes it does not affect
        // later calls.
        return new Dictionary<string, string>();
    }

    public string CurrentLanguage
    {
        get
        {
            return StringDecoder.GetString(-613377571);
        }
    }

    public IReadOnlyList<LanguageInfo> AvailableLanguages
    {
        get
        {
            return EmptyLanguages;
        }
    }

    /// <summary>
    /// Does nothing, and PropertyChanged is never raised, so bound views are never told to refresh.
    /// </summary>
    public void SetLanguage(string language)
    {
    }
}
