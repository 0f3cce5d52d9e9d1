/*
 * Estimates the width of numeric text drawn in the semibold font without laying it out each time.
 * The static constructor measures the widest digit and the comma and period once. Token
 * measurement then adds up those cached values, so every digit token takes the same width.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

internal static class TextMeasurer
{
    public static readonly FontFamily fontFamily;
    public static readonly Typeface boldTypeface;
    public static readonly Typeface mediumTypeface;

    private static readonly Dictionary<string, double> _separatorWidths;
    private static readonly double _maxDigitWidth;

    static TextMeasurer()
    {
        // Barlow Semi Condensed is loaded from the application's resources, and the system fonts
        // listed after it are fallbacks for glyphs it lacks.
        fontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/Fonts/#Barlow Semi Condensed, Segoe UI, Leelawadee UI, Yu Gothic UI, Malgun Gothic, Microsoft YaHei, Segoe UI Emoji");
        boldTypeface = new Typeface(fontFamily, FontStyles.Normal, FontWeights.SemiBold, FontStretches.Normal);
        mediumTypeface = new Typeface(fontFamily, FontStyles.Normal, FontWeights.Medium, FontStretches.Normal);
        _separatorWidths = new Dictionary<string, double>();

        // This must run after the typefaces are assigned, because MeasureText reads boldTypeface.
        var widest = 0d;
        for (var digit = '0'; digit <= '9'; digit++)
        {
            widest = Math.Max(widest, MeasureText(digit.ToString()));
        }

        _maxDigitWidth = widest;
        _separatorWidths[","] = MeasureText(",");
        _separatorWidths["."] = MeasureText(".");
    }

    public static double MaxDigitWidth() => _maxDigitWidth;

    /// <summary>
    /// Checks the glyph typeface's family names to tell whether the font actually resolved to
    /// Barlow. It returns false when no glyph typeface can be obtained.
    /// </summary>
    public static bool IsBarlowAvailable()
    {
        if (boldTypeface.TryGetGlyphTypeface(out var glyphTypeface))
        {
            var familyNames = glyphTypeface.FamilyNames.Values;
            if (familyNames != null)
            {
                return string.Join(",", familyNames).IndexOf("Barlow", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        return false;
    }

    public static double MeasureToken(TextToken token)
    {
        switch (token.GetCategory())
        {
            case SegmentKind.Digit:
                return MaxDigitWidth();
            case SegmentKind.Count:
                // The count of leading zeros, drawn as subscript digits at 0.56 of the digit width: with
                // a digit width of 0.5, "12" gives 0.5 × 0.56 × 2 = 0.56.
                return MaxDigitWidth() * 0.56 * token.Text.Length;
            default:
                // Comma and period use their measured widths, and any other text gets a fixed
                // 0.25.
                return _separatorWidths.TryGetValue(token.Text, out var width) ? width : 0.25;
        }
    }

    public static double MeasureTokens(IReadOnlyList<TextToken> tokens)
    {
        var total = 0d;
        foreach (var token in tokens)
        {
            total += MeasureToken(token);
        }

        return total;
    }

    private static double MeasureText(string text)
    {
        // Measures at size 100 and divides by 100, giving a width per unit of font size: 55 units
        // at size 100 becomes 0.55.
        var formattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, boldTypeface, 100d, Brushes.Black, 1d);
        return formattedText.WidthIncludingTrailingWhitespace / 100d;
    }
}
