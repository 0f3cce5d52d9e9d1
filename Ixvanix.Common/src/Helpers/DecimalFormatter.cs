/*
 * Formats a nullable decimal as text without scientific notation. It reformats the integer part of
 * values above 1000 and pads or cuts the fraction to a requested precision.
 */
namespace Ixvanix.Common.Helpers
{
    public static class DecimalFormatter
    {
        public static string Format(decimal? number, int? precision = null)
        {
            int groupingThreshold = 1000;
            if (!number.HasValue)
            {
                return string.Empty;
            }

            string text = DoubleToReadableStringConverter.EliminateScientificNotation(number.Value);
            string integerPart = null;
            string fractionalPart = null;
            string[] parts = text.Split(DoubleToReadableStringConverter.DecimalSeparatorChar);
            if (parts.Length == 2)
            {
                integerPart = parts[0];
                fractionalPart = parts[1];
            }
            else if (parts.Length == 1)
            {
                integerPart = parts[0];
            }

            // The test is strictly above 1000, so 1000 itself and every negative value keep the
            // integer part from the split text. The cast truncates toward zero.
            if (number > groupingThreshold)
            {
                integerPart = ((long)number.Value).ToString(StringDecoder.GetString(-613376161));
            }

            if (precision.HasValue)
            {
                // Precision 0 drops the fraction. With precision 3, 1.5 pads "5" with two zeros,
                // and with precision 2, 1.2345 cuts to "23" without rounding. A negative precision
                // with a fraction present reaches Substring, which throws.
                int length = fractionalPart?.Length ?? 0;
                if (precision == 0)
                {
                    fractionalPart = null;
                }
                else if (precision > length)
                {
                    fractionalPart += DoubleToReadableStringConverter.GetZeros(precision.Value - length);
                }
                else if (precision < length)
                {
                    fractionalPart = fractionalPart?.Substring(0, precision.Value);
                }
            }

            if (fractionalPart == null)
            {
                return integerPart;
            }

            return string.Concat(integerPart, DoubleToReadableStringConverter.DecimalSeparatorChar.ToString(), fractionalPart);
        }
    }
}
