/*
 * Formats prices into lists of TextToken segments and compares, flattens and diffs those lists.
 * ToSegments yields one token per character of a grouped invariant-culture number. For tiny
 * positive values it yields a compressed form instead, whose Count token holds the number of
 * leading fractional zeros, and ToText expands that form back into a plain string. SegmentsEqual
 * and FirstDifferenceIndex compare two segment lists position by position, while PercentChange and
 * Change compute and display a signed percentage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public static class PriceFormatter
{
    /// <summary>
    /// Positive values strictly below this use the compressed leading-zeros form. The threshold
    /// itself and anything above it are formatted normally.
    /// </summary>
    private static readonly decimal SubUnitNumericThreshold = 0.0001m;

    public static List<TextToken> ToSegments(decimal value, int decimalPlaces)
    {
        // Clamped to 0..18, so 25 becomes 18 and -2 becomes 0.
        decimalPlaces = Math.Max(0, Math.Min(decimalPlaces, 18));
        var list = new List<TextToken>(16);

        if (value > 0m && value < SubUnitNumericThreshold)
        {
            var rounded = decimal.Round(value, decimalPlaces, MidpointRounding.AwayFromZero);
            var full = rounded.ToString("F" + decimalPlaces.ToString(), CultureInfo.InvariantCulture);
            var dot = full.IndexOf('.');
            var afterDot = dot >= 0 ? full.Substring(dot + 1) : string.Empty;
            var trimmed = afterDot.TrimStart('0');
            // If rounding leaves only zeros, as with 0.00001 at 2 places giving "0.00", the value
            // falls through to the normal path below.
            if (trimmed.Length > 0)
            {
                // Example: 0.0000012 at 8 places gives afterDot "00000120", trimmed "120" and
                // zerosOut 5, producing the tokens 0 . 0 [5] 1 2 0.
                var zerosOut = afterDot.Length - trimmed.Length;
                list.Add(new TextToken(SegmentKind.Digit, "0"));
                list.Add(new TextToken(SegmentKind.Decimal, "."));
                list.Add(new TextToken(SegmentKind.Digit, "0"));
                list.Add(new TextToken(SegmentKind.Count, zerosOut.ToString(CultureInfo.InvariantCulture)));
                foreach (var c in trimmed)
                {
                    list.Add(new TextToken(SegmentKind.Digit, c.ToString()));
                }

                return list;
            }
        }

        // The N format adds comma group separators, so 1234.5 at 2 places gives "1,234.50".
        // Commas, the point and a minus sign all become Decimal tokens.
        var formatted = decimal.Round(value, decimalPlaces, MidpointRounding.AwayFromZero).ToString("N" + decimalPlaces.ToString(), CultureInfo.InvariantCulture);
        foreach (var ch in formatted)
        {
            list.Add(new TextToken(char.IsDigit(ch) ? SegmentKind.Digit : SegmentKind.Decimal, ch.ToString()));
        }

        return list;
    }

    public static string ToText(IReadOnlyList<TextToken> segments)
    {
        var sb = new StringBuilder();
        foreach (var s in segments)
        {
            if (s.GetCategory() == SegmentKind.Count)
            {
                // A Count token stands for that many zeros minus one, because a literal 0 digit
                // token already precedes it. So 0 . 0 [5] 1 2 0 expands to "0.00000120".
                sb.Append('0', Math.Max(0, int.Parse(s.Text, CultureInfo.InvariantCulture) - 1));
            }
            else
            {
                sb.Append(s.Text);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Checks layout equality: kinds must match at each position, and non-digit text must match
    /// too. Digit characters are ignored, so "1.23" and "4.56" compare equal while "1.23" and
    /// "1,23" do not.
    /// </summary>
    public static bool SegmentsEqual(IReadOnlyList<TextToken> left, IReadOnlyList<TextToken> right)
    {
        if (left == null || right == null || left.Count != right.Count)
        {
            return false;
        }

        for (var i = 0; i < left.Count; i++)
        {
            if (left[i].GetCategory() != right[i].GetCategory())
            {
                return false;
            }

            if (left[i].GetCategory() != SegmentKind.Digit && left[i].Text != right[i].Text)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Compares positions with TextToken.Equals and returns the first mismatching index. It returns
    /// -1 when both lists have the same length and no mismatch, the shorter length when one list is
    /// a prefix of the other, and 0 when left is null.
    /// </summary>
    public static int FirstDifferenceIndex(IReadOnlyList<TextToken> left, IReadOnlyList<TextToken> right)
    {
        if (left == null)
        {
            return 0;
        }

        var n = Math.Min(left.Count, right.Count);
        for (var i = 0; i < n; i++)
        {
            if (!left[i].Equals(right[i]))
            {
                return i;
            }
        }

        return left.Count == right.Count ? -1 : n;
    }

    /// <summary>Percent change: <c>((screenerRate - comparisonPrice) / comparisonPrice) * 100</c>. <see langword="null"/> if <paramref name="comparisonPrice"/> is not &gt; 0.</summary>
    public static decimal? PercentChange(decimal screenerRate, decimal comparisonPrice)
    {
        // Example: 110 against 100 gives (110 - 100) / 100 * 100 = 10. A zero or negative base
        // returns null instead of dividing.
        if (comparisonPrice <= decimal.Zero)
        {
            return null;
        }

        return (screenerRate - comparisonPrice) / comparisonPrice * 100m;
    }

    /// <summary>
    /// Formats percent change with two decimal places, a plus sign for positive values and a unicode minus for negative values.
    /// </summary>
    public static string Change(decimal? value)
    {
        if (!value.HasValue)
        {
            return string.Empty;
        }

        // The magnitude is rounded before the sign check, so -0.004 becomes 0.00 and prints
        // "0.00%" with no sign, while 1.234 prints "+1.23%".
        var magnitude = decimal.Round(Math.Abs(value.Value), 2, MidpointRounding.AwayFromZero);
        var body = magnitude.ToString("F2", CultureInfo.InvariantCulture) + "%";
        if (magnitude == decimal.Zero)
        {
            return body;
        }

        return value.Value > decimal.Zero ? "+" + body : "−" + body;
    }
}
