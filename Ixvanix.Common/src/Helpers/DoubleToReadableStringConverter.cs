/*
 * Turns a decimal into its plain digit string. If that string has an exponent marker, it rebuilds
 * the number without one by joining the integer and fraction digits and then padding zeros on the
 * right (positive exponent) or the left (negative exponent). The separator used to split and
 * rejoin is read once from the current thread's culture, when the type is first used, so later
 * culture changes are not seen. The nullable overload forwards to the non-null one, and GetZeros
 * supplies the padding.
 */
using System;
using System.Text;
using System.Threading;

namespace Ixvanix.Common.Helpers;

public static class DoubleToReadableStringConverter
{
    public static readonly char DecimalSeparatorChar;
    public static readonly string DecimalSeparator;

    static DoubleToReadableStringConverter()
    {
        DecimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        // Only the first character of the culture's separator is kept, because the digits are
        // split on a single char.
        DecimalSeparatorChar = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0];
    }

    /// <summary>
    ///     Convert a possible Scientific Notation string to a
    ///     Number String without Scientific notation
    ///     Convert.ToString(1.123e-5) = "1.123E-05"
    ///     DoubleToReadableStringConverter(1.123e-5) = "0.00001123"
    /// </summary>
    /// <param name="input">any number in epsilon format</param>
    /// <returns></returns>
    public static string EliminateScientificNotation(decimal? input)
    {
        if (input == null)
        {
            return null;
        }

        return EliminateScientificNotation((decimal)input);
    }
    
    public static string EliminateScientificNotation(decimal input)
    {
        var result = input.ToString(string.Empty);
        var inputStr = result.ToUpper();
        if (!inputStr.Contains("E"))
        {
            return result;
        }

        var isNegativeNumber = false;
        if (inputStr[0] == '-')
        {
            inputStr = inputStr.Remove(0, 1);
            isNegativeNumber = true;
        }

        // Worked example with "1.123E-05": the parts are "1.123" and "-05", the digits are "1" and
        // "123", the exponent is -5 and the joined digits are "1123". The negative branch then
        // pads GetZeros(-4), four zeros, to give "00001123", and the result is "0.00001123".
        var exponentParts = inputStr.Split(new[] { 'E' });
        var decimalParts = exponentParts[0].Split(new[] { DecimalSeparatorChar });
        if (decimalParts.Length == 1)
        {
            // With no separator, the fraction is treated as "0". For "5E+2" the joined digits are
            // "50", the padding is 2-1 = 1 zero, and the result is "500".
            decimalParts = new[] { exponentParts[0], "0" };
        }

        // int.Parse accepts the sign, so "+03" gives 3 and "-05" gives -5.
        var exponentValue = int.Parse(exponentParts[1]);

        var newNumber = decimalParts[0] + decimalParts[1];

        string result1;
        if (exponentValue > 0)
        {
            result1 = newNumber +
                      GetZeros(exponentValue - decimalParts[1].Length);
        }
        else // Negative exponent
        {
            var zeros = GetZeros(exponentValue + decimalParts[0].Length);
            var tmpResult = zeros + newNumber;
            // Trailing zeros are removed, including the "0" fraction added for numbers without a
            // separator.
            tmpResult = tmpResult.TrimEnd('0');

            result1 = "0" + DecimalSeparator + tmpResult;
        }

        if (isNegativeNumber)
        {
            result1 = "-" + result1;
        }

        return result1;
    }

    public static string GetZeros(int zeroCount)
    {
        // A negative count is taken by its absolute value, and the negative-exponent branch relies
        // on this: exponent -5 with one integer digit asks for -4 and gets four zeros.
        if (zeroCount < 0)
            zeroCount = Math.Abs(zeroCount);

        var sb = new StringBuilder();

        for (var i = 0; i < zeroCount; i++)
        {
            sb.Append('0');
        }

        return sb.ToString();
    }
}
