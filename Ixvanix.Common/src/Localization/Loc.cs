using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ixvanix.Common.Localization;

/// <summary>
/// A static facade over the application's localization service, so code
/// can translate text without threading a service instance through every
/// constructor or call site.
///
/// Typical use:
///
/// <code>
/// string msg = Loc.Get("File.CreateText");
/// </code>
///
/// <para><b>Startup wiring.</b> <see cref="Set"/> installs the real
/// localization service. Until then, <see cref="Current"/> forwards to a
/// default service, so the class never lacks one.</para>
/// </summary>
public static partial class Loc
{
    // Forwarding service whose inner service is replaceable via Set.
    private static readonly ILocalizationService Active = new SwappableLocalization();

    /// <summary>The OS UI culture, captured once before any language is applied.</summary>
    private static System.Globalization.CultureInfo s_osCulture;

    /// <summary>
    /// Captures the operating system's UI culture. Call this before any language
    /// is applied, so <see cref="DetectOsLanguage"/> can match against the
    /// original OS language rather than a dynamically changed culture.
    /// </summary>
    public static void CaptureOsCulture() =>
        s_osCulture = System.Globalization.CultureInfo.CurrentUICulture;

    /// <summary>
    /// The active localization service.
    /// </summary>
    public static ILocalizationService Current => Active;

    /// <summary>
    /// Installs the application's localization service. Call this once at
    /// startup, after <c>ILocalizationService</c> has been created and its
    /// user language has been applied. Passing <c>null</c> installs the
    /// default service again.
    /// </summary>
    public static void Set(ILocalizationService service) => ((SwappableLocalization)Active).Inner = service;

    /// <summary>
    /// Returns the translation for <paramref name="key"/> in the active
    /// language.
    /// </summary>
    public static string Get(string key) => Active[key];

    /// <summary>
    /// Same as <see cref="Get(string)"/>, but the translation has
    /// <c>{0}</c>, <c>{1}</c>… placeholders filled in from
    /// <paramref name="args"/>.
    /// </summary>
    public static string Get(string key, params object[] args) => Active.Get(key, args);

    /// <summary>
    /// Looks up the plural form of <paramref name="key"/> for
    /// <paramref name="count"/>, using the <em>current</em> language and its
    /// specific rules:
    ///
    /// <code>
    /// Log.Information(Loc.GetCount("Copy.Directories", count), count);
    /// </code>
    ///
    /// The key here is the <em>base</em> name, without the <c>_one</c> /
    /// <c>_few</c> / <c>_many</c> suffix. {0} is filled in with
    /// <paramref name="count"/>.
    ///
    /// <para>When the language has a form for the count and a translation
    /// exists for the suffixed key, that translation is used; otherwise the
    /// plain key is.</para>
    /// </summary>
    public static string GetCount(string key, int count)
    {
        // Null means this language has no plural form for the count, so the plain key is used.
        string form = PluralForm(Active.CurrentLanguage, count);

        if (form is not null)
        {
            string translation = Active[key + $"_{form}"];

            // An unresolved key comes back as "[key]". In that case the plain key is used instead
            // of showing the bracketed suffixed name.
            if (!(translation.StartsWith("[", StringComparison.Ordinal) && translation.EndsWith("]", StringComparison.Ordinal)))
                return string.Format(translation, count);
        }

        return Active.Get(key, count);
    }

    /// <summary>
    /// Which plural form the <paramref name="language"/> uses for
    /// <paramref name="n"/>, returned as the key suffix. <c>null</c> means
    /// the plain key applies.
    /// </summary>
    public static string PluralForm(string language, int n)
    {
        // Slavic word forms depend on the last two digits as well as the
        // last one: 2–4 and 22–24 are the "few" form, but 12–14 are not.
        int mod10 = n % 10, mod100 = n % 100;
        // Worked example: 23 gives mod10 3 and mod100 23, so few is true. 13 gives mod100 13, so
        // few is false. The `or` combines the two mod100 patterns only.
        bool few = mod10 is >= 2 and <= 4 && mod100 is < 12 or > 14;

        switch (language)
        {
            // Russian, Ukrainian, Croatian: one / few / other.
            case "ru" or
                 "uk" or
                 "hr":
                if (mod10 == 1 && mod100 != 11) return "one";
                // Examples: 1, 21 and 101 are "one", while 11 is not. 22 is "few". 5, 11 and 12
                // use the plain key.
                return few ? "few" : null;

            // Polish: one / few / other.
            case "pl":
                // Only exactly 1 is "one" in Polish, so 21 falls through to the few/other test.
                if (n == 1) return "one";
                if (few) return "few";
                return null;

            // Czech, Slovak: one / few (2–4) / other.
            case "cs" or
                 "sk":
                if (n == 1) return "one";
                // Only the counts 2, 3 and 4 are "few"; 22 uses the plain key here, unlike Polish.
                if (n < 2 || n > 4) return null;
                return "few";

            // Lithuanian: one / few / other.
            case "lt":
                // The teens 11–19, including 111–119, always take the plain key, before the last
                // digit is tested.
                if (mod100 is >= 11 and <= 19) return null;
                if (mod10 == 1) return "one";
                // A last digit of 0 gives the plain key, and 2–9 give "few". Example: 10 uses the
                // plain key and 25 is "few".
                if (mod10 < 2) return null;
                return "few";

            // Romanian: 0 and 2–19 are "few", 20 and up are the plain key.
            case "ro":

                if (n == 1) return "one";
                // The test uses the last two digits, so 105 also counts as "few".
                if (n == 0 || mod100 is >= 2 and <= 19) return "few";

                return null;

            // Arabic: zero / one / two / few / many / other.
            case "ar":
                if (n == 0) return "zero";
                if (n == 1) return "one";
                if (n == 2) return "two";
                // Examples: 103 is "few", 111 is "many", and 100 or 101 use the plain key.
                if (mod100 is >= 3 and <= 10) return "few";
                if (mod100 < 11) return null;
                return "many";
        }

        return null;
    }

    /// <summary>Returns <paramref name="text"/> uppercased using the current language's casing rules. Returns
    /// <paramref name="text"/> unchanged when it is null or empty.</summary>
    public static string ToUpper(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        // Culture-specific casing can differ from invariant casing, for example Turkish dotted i.
        return text.ToUpper(CultureFor(Active.CurrentLanguage));
    }

    private static System.Globalization.CultureInfo CultureFor(string language)
    {
        if (string.IsNullOrEmpty(language)) return System.Globalization.CultureInfo.InvariantCulture;
        // A code that is not a known culture makes the text uppercase with invariant rules instead
        // of throwing.
        try { return System.Globalization.CultureInfo.GetCultureInfo(language); }
        catch (System.Globalization.CultureNotFoundException) { return System.Globalization.CultureInfo.InvariantCulture; }
    }

    /// <summary>
    /// Maps the captured OS UI culture to the first exact match in
    /// <see cref="ILocalizationService.AvailableLanguages"/>; falls back to the
    /// two-letter language (e.g. <c>en-US</c> → <c>en</c>), then to the single
    /// available language whose country code matches. Returns <c>null</c> when
    /// no culture was captured, the OS language is English, or there is no
    /// match, so the caller can stay on its default.
    /// </summary>
    public static string DetectOsLanguage()
    {
        // This uses the culture captured before any language switch, because SetLanguage changes
        // CurrentUICulture.
        System.Globalization.CultureInfo osCulture = s_osCulture;
        if (osCulture is null) return null;   // CaptureOsCulture was not called
        if (osCulture is null || string.IsNullOrEmpty(osCulture.Name)) return null;
        // An English OS returns null even when a regional English file such as en-US is loaded.
        if (osCulture.TwoLetterISOLanguageName == "en") return null;   // English OS — stay on the default

        System.Collections.Generic.IReadOnlyList<LanguageInfo> available = Active.AvailableLanguages;

        // 1. Exact culture code.
        LanguageInfo exact = available.FirstOrDefault(l => l.Code == osCulture.Name);
        if (exact != null) return exact.Code;

        // 2. Parent culture: en-US, en-GB → en.
        string parent = osCulture.TwoLetterISOLanguageName;
        LanguageInfo byParent = available.FirstOrDefault(l => l.Code == parent);
        if (byParent != null) return byParent.Code;

        // 3. The single available entry whose country code matches.
        var siblings = available.Where(l => string.Equals(l.CountryCode, parent, StringComparison.OrdinalIgnoreCase)).ToList();
        // With more than one match the choice would be ambiguous, so zero or several matches both
        // fall through to null.
        if (siblings.Count == 1) return siblings[0].Code;

        // 4. No match.
        return null;
    }

    /// <summary>
    /// Forwards every call to an inner service that can be swapped at runtime,
    /// so bindings made against <see cref="Current"/> keep working after
    /// <see cref="Set"/> installs another service.
    /// </summary>
    private sealed partial class SwappableLocalization : ILocalizationService, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with a working service, so Loc can be used before Set is called.
        /// </summary>
        private ILocalizationService _inner = new LocalizationService2();

        public event PropertyChangedEventHandler PropertyChanged;

        public ILocalizationService Inner
        {
            get => _inner;
            set
            {
                // Unsubscribe from the old service so that it no longer raises change events
                // through this wrapper.
                if (_inner != null) _inner.PropertyChanged -= OnInnerPropertyChanged;

                _inner = value ?? new LocalizationService2();
                _inner.PropertyChanged += OnInnerPropertyChanged;

                // A null property name tells WPF that all properties changed, so indexer bindings
                // such as "[key]" re-read through the new service.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentLanguage)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AvailableLanguages)));
            }
        }

        public string this[string key] => _inner[key];

        public string Get(string key, params object[] args) => _inner.Get(key, args);

        public IReadOnlyDictionary<string, string> GetByPrefix(string prefix) => _inner.GetByPrefix(prefix);

        public string CurrentLanguage => _inner.CurrentLanguage;

        public IReadOnlyList<LanguageInfo> AvailableLanguages => _inner.AvailableLanguages;

        public void SetLanguage(string languageCode) => _inner.SetLanguage(languageCode);
    }
}
