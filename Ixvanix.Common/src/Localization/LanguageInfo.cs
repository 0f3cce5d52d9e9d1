namespace Ixvanix.Common.Localization;

/// <summary>
/// Describes one translation that is available to the application —
/// either the hardcoded <c>"en"</c> fallback or a translation file
/// loaded from <c>Localization/I18n</c> at startup.
/// </summary>
public class LanguageInfo(string code, string nativeName, string countryCode)
{
    /// <summary>
    /// The canonical language identifier, e.g. <c>"nl"</c>, <c>"en"</c>,
    /// or <c>"en-US"</c>. This is the value passed to
    /// <see cref="ILocalizationService.SetLanguage"/>.
    /// </summary>
    public string Code { get; } = code;

    /// <summary>
    /// The language's autonym — its name as written by its own
    /// speakers, not its English equivalent. <c>"Nederlands"</c>
    /// rather than <c>"Dutch"</c>, <c>"Deutsch"</c> rather than
    /// <c>"German"</c>. This is what a language picker should display.
    /// Taken from the culture's native name, with its first letter
    /// capitalized.
    /// </summary>
    public string NativeName { get; } = nativeName;

    /// <summary>
    /// The lowercase country code that represents this language, e.g.
    /// <c>"nl"</c>, <c>"fr"</c>, <c>"gb"</c>. For a language without a
    /// known country code this is the lowercased language code.
    /// </summary>
    public string CountryCode { get; } = countryCode;

    /// <summary>
    /// A picker that binds a list of these without a template shows the autonym.
    /// </summary>
    public override string ToString() => NativeName;
}
