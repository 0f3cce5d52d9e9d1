using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace Ixvanix.Common.Localization;

/// <summary>
/// Supplies every localized string in the UI — the interface layer
/// only, not file contents. Build one instance at startup, select the
/// user's saved language, and then read strings out by key.
///
/// <para><b>Re-localizing.</b><br />
/// This class raises <see cref="PropertyChanged"/> whenever the active
/// language changes (see <see cref="SetLanguage"/>), and
/// <see cref="this[string]"/> is exposed as its own indexed property. Together
/// these let a binding against a key re-evaluate on a language switch.
/// </para>
///
/// <para><b>Resolution order.</b><br />
/// For a key in the current language, look there first; then fall
/// back to English; then to the key itself wrapped in brackets,
/// e.g. "[File.CreateText]", so a missing translation is visible
/// but never blank or a crash:
/// </para>
///
/// <list type="number">
///   <item><i>id</i> in the current language's file.</item>
///   <item><i>id</i> in <c>en</c>'s file (the fallback).</item>
///   <item>Unresolved — <c>"[<i>id</i>]"</c>.</item>
/// </list>
/// </summary>
public class LocalizationService : ILocalizationService, INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Every translation that has been loaded, keyed by language
    /// code (<c>"nl"</c>, <c>"en"</c>, <c>"en-US"</c>): each maps a
    /// translation key to its value.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, string>> _byLanguage =
        new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The code for the active language.
    /// Defaults to the built-in <c>"en"</c> fallback.
    /// </summary>
    private string _currentLanguage = "en";

    /// <summary>
    /// English always comes first, followed by the other loaded codes in case-insensitive order.
    /// </summary>
    private readonly List<LanguageInfo> _availableLanguages = new List<LanguageInfo>();

    public LocalizationService()
    {
        // Files are read once here. Languages added to the folder later are not seen until a new
        // instance is created.
        LoadAll();
    }

    /// <summary>
    /// Country codes by language code. Keyed by code so a language's
    /// regional variants can fall back to the bare language's entry.
    /// </summary>
    static readonly Dictionary<string, string> _countryCodeByLanguage =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["en"] = "gb",
            ["en-US"] = "us",
            ["en-GB"] = "gb",
            ["en-AU"] = "au",
            ["de"] = "de",
            ["fr"] = "fr",
            ["it"] = "it",
            ["sv"] = "se",
            ["sv-SE"] = "se",
            ["nl"] = "nl",
            ["nl-NL"] = "nl",
            ["nl-BE"] = "be",
            ["fr-BE"] = "be",
            ["ru"] = "ru",
            ["pl"] = "pl",
            ["uk"] = "ua",
            ["cs"] = "cz",
            ["ro"] = "ro",
            ["sk"] = "sk",
            ["hr"] = "hr",
            ["lt"] = "lt",
            ["zh-CN"] = "cn",
            ["zh-Hans"] = "cn",
            ["zh-TW"] = "tw",
            ["zh-Hant"] = "tw",
            ["zh-HK"] = "hk",
            ["zh-MO"] = "mo",
            ["ar"] = "sa",
            ["qps"] = "gb",
            ["qps-ploc"] = "gb",
            ["qps-Latg"] = "gb",
        };

    /// <summary>
    /// Gets a translation by key — supports the <c>service[key]</c>
    /// indexer syntax. A key with no translation anywhere comes back as
    /// "<c>[key]</c>" rather than blank.
    /// </summary>
    public string this[string key] => ResolveKey(key);

    /// <summary>
    /// Looks up the translation for <paramref name="key"/> and fills any
    /// <c>{0}</c>, <c>{1}</c> etc. with <paramref name="args"/>. Falls
    /// back to <em>English</em> if the key has no translation in the
    /// current language, and finally to "<c>[<paramref name="key"/>]</c>"
    /// if it has no translation anywhere. A malformed format string returns
    /// the unformatted translation.
    /// </summary>
    public string Get(string key, params object[] args)
    {
        // Even without args, the resolved text is returned as is, so literal braces in it are
        // safe.
        string text = ResolveKey(key);

        if (args == null || args.Length == 0) return text;

        // Mismatched braces or a placeholder index beyond args would throw. In that case the raw
        // text is shown instead.
        try { return string.Format(text, args); }
        catch (FormatException) { return text; }
    }

    /// <summary>
    /// Returns the translation of every key in the English table that starts
    /// with <paramref name="prefix"/>, keyed by the portion of the key
    /// <em>after</em> the prefix — so calling
    /// <c>GetByPrefix("Tabs.MainMenu.")</c> returns
    /// <c>Tabs.MainMenu.Open.First</c> as <c>Open.First</c>. Each value is
    /// resolved in the current language like <see cref="this[string]"/>.
    /// </summary>
    public IReadOnlyDictionary<string, string> GetByPrefix(string prefix)
    {
        var result = new Dictionary<string, string>(StringComparer.Ordinal);

        // Keys come only from English, so a key that exists only in another language never
        // appears. The values are still translated.
        if (!_byLanguage.TryGetValue("en", out var english)) return result;

        foreach (var key in english.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)))
            result[key.Substring(prefix.Length)] = ResolveKey(key);

        return result;
    }

    public string CurrentLanguage => _currentLanguage;

    public IReadOnlyList<LanguageInfo> AvailableLanguages => _availableLanguages;

    /// <summary>
    /// Switches to the translation whose code is
    /// <paramref name="languageCode"/>, and falls back to <c>"en"</c>
    /// if nothing was loaded under that code. Raises
    /// <see cref="PropertyChanged"/> with <c>null</c> (re-evaluate
    /// everything) and with <c>"CurrentLanguage"</c>.
    /// </summary>
    public void SetLanguage(string languageCode)
    {
        if (string.IsNullOrEmpty(languageCode)) languageCode = "en";

        // Re-selecting the active language raises no change events.
        if (string.Equals(languageCode, _currentLanguage, StringComparison.OrdinalIgnoreCase)) return;

        // An unknown code is stored as "en", so CurrentLanguage never names an unloaded table.
        // "en" is still accepted when no English file was loaded.
        if (!_byLanguage.ContainsKey(languageCode))
            languageCode = "en";

        _currentLanguage = languageCode;

        // ── Culture-aware formatting ──────────────────────────────────────
        // Drive the UI culture off the active language.
        try
        {
            CultureInfo culture = CultureInfo.GetCultureInfo(languageCode);
            // This affects only this thread and new threads. Threads that already exist keep their
            // UI culture.
            Thread.CurrentThread.CurrentUICulture = culture;

            // New threads default to the OS UI culture, not this thread's,
            // so the default for new threads is set as well.
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
        // A language code without a matching CultureInfo: keep the culture as-is.
        catch (CultureNotFoundException) { }

        // The null name makes WPF refresh every indexer binding "[key]" against the new language.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentLanguage)));
    }

    // ── PRIVATE METHODS ──────────────────────────────────────────────────────

    private string ResolveKey(string key)
    {
        // A null or empty key returns an empty string, not "[]".
        if (string.IsNullOrEmpty(key)) return string.Empty;

        // The current language's own table first.
        if (_byLanguage.TryGetValue(_currentLanguage, out var current) && current.TryGetValue(key, out var text))
            return text;

        // Then the English fallback; a key missing there as well is
        // returned bracketed: "[File.CreateText]", so a missing string is
        // still discoverable rather than blank.
        if (!string.Equals(_currentLanguage, "en", StringComparison.OrdinalIgnoreCase)
              && _byLanguage.TryGetValue("en", out var fallback)
              && fallback.TryGetValue(key, out var fallbackValue))
            return fallbackValue;

        return $"[{key}]";
    }

    /// <summary>
    /// Finds the <c>I18n</c> folder under the application's base directory,
    /// loads every translation file found there, and rebuilds the list of
    /// available languages with <c>"en"</c> first and the rest ordered by code.
    /// </summary>
    private void LoadAll()
    {
        string folder = FindI18nFolder();

        // A missing folder leaves the tables empty. Every lookup then returns "[key]", and the
        // only language listed is English.
        if (folder == null || !Directory.Exists(folder)) return;

        foreach (string file in Directory.GetFiles(folder, "*.i18n.xml"))
        {
            string baseName = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(file));
            string language = LanguageFromFileName(baseName);

            var table = LoadElementChildren(file);
            // A later file for the same code, compared case-insensitively, replaces the earlier
            // one. An unreadable file is skipped.
            if (table != null) _byLanguage[language] = table;
        }

        _availableLanguages.Clear();
        // English is always listed, even without an en file on disk.
        _availableLanguages.Add(new LanguageInfo("en", "English", CountryCodeFor("en")));

        foreach (string code in _byLanguage.Keys.OrderBy(c => c, StringComparer.OrdinalIgnoreCase))
        {
            if (string.Equals(code, "en", StringComparison.OrdinalIgnoreCase)) continue;

            _availableLanguages.Add(new LanguageInfo(code, DisplayNameOf(code), CountryCodeFor(code)));
        }
    }

    /// <summary>
    /// A language's country code: the table entry for the code, else the
    /// entry for its bare language, else the lowercased code itself.
    /// </summary>
    private static string CountryCodeFor(string code)
    {
        if (_countryCodeByLanguage.TryGetValue(code, out string countryCode)) return countryCode;

        // e.g. "nl-BE" → "nl" if only the bare language is listed.
        int dash = code.IndexOf('-');
        // dash > 0 skips codes that start with a dash. Example: "sv-FI" falls back to "sv" and
        // gives "se".
        if (dash > 0 && _countryCodeByLanguage.TryGetValue(code.Substring(0, dash), out countryCode)) return countryCode;

        // A language not in the table falls back to its code, for example "es" gives "es" and
        // "pt-BR" gives "pt-br".
        return code.ToLowerInvariant();
    }

    /// <summary>
    /// A language's own native name for its picker entry, with its first
    /// letter capitalized; the code itself when the culture is unknown.
    /// </summary>
    private static string DisplayNameOf(string code)
    {
        try
        {
            string nativeName = CultureInfo.GetCultureInfo(code).NativeName;

            if (!string.IsNullOrEmpty(nativeName))
                return char.ToUpper(nativeName[0]).ToString() + nativeName.Substring(1);
        }
        catch (CultureNotFoundException) { }

        return code;
    }

    /// <summary>
    /// Where the <c>I18n</c> folder lives at runtime: under
    /// <see cref="AppDomain.BaseDirectory"/>, or under the executing
    /// assembly's folder when that is empty.
    /// </summary>
    private static string FindI18nFolder()
    {
        string baseDir = AppDomain.CurrentDomain.BaseDirectory;

        // BaseDirectory can be empty in some hosts, so the folder of this assembly is used
        // instead.
        if (string.IsNullOrEmpty(baseDir))
            baseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        if (string.IsNullOrEmpty(baseDir)) return null;

        return Path.Combine(baseDir, "Localization", "I18n");
    }

    /// <summary>
    /// The language code of a translation file: the part of its base name
    /// after the first dot, or <c>"en"</c> when there is no dot.
    /// </summary>
    private static string LanguageFromFileName(string baseName)
    {
        int dot = baseName.IndexOf('.');
        // The base name comes without ".i18n.xml": "app.nl" gives "nl", "app" gives "en".
        return dot >= 0 ? baseName.Substring(dot + 1) : "en";
    }

    /// <summary>
    /// Parses one translation file and returns the <c>value</c> of each
    /// <c>&lt;element id="..."&gt;</c> in it, keyed by id. Elements without
    /// an id, or carrying a <c>test-page</c> or <c>input</c> attribute, are
    /// skipped. Returns <c>null</c> on an unreadable file.
    /// </summary>
    private static Dictionary<string, string> LoadElementChildren(string path)
    {
        try
        {
            var table = new Dictionary<string, string>(StringComparer.Ordinal);

            foreach (XElement node in XDocument.Load(path).Descendants("element"))
            {
                string id = (string)node.Attribute("id");

                if (string.IsNullOrEmpty(id)) continue;
                // Elements marked test-page or input are not UI strings and stay out of the table.
                if (node.Attribute("test-page") != null || node.Attribute("input") != null) continue;

                XElement value = node.Element("value");
                // A duplicate id keeps the last value in the file. An element without a value
                // child is skipped.
                if (value != null) table[id] = value.Value;
            }

            return table;
        }
        catch (Exception)
        {
            // Any parse or IO error drops the whole file instead of failing startup.
            return null;
        }
    }
}
