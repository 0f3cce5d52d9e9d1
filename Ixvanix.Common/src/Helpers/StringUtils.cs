/*
 * Independent string helpers: hashing to hex or to bytes, truncating fraction digits, URL encoding
 * with upper-case escapes, character filtering, case checks, HTML-to-text and lenient parsing into
 * nullable value types. The decimal LimitDecimals formats with the invariant culture so that the
 * string overload, which splits on '.', can process it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web;
using HtmlAgilityPack;

namespace Ixvanix.Common.Helpers;

public static class StringUtils
{
    public static string CreateMd5(string input)
    {
        using var md5 = System.Security.Cryptography.MD5.Create();
        // ASCII encoding turns any non-ASCII character into '?' before hashing. The output is 32
        // upper-case hex characters.
        var inputBytes = Encoding.ASCII.GetBytes(input);
        var hash = md5.ComputeHash(inputBytes);
        var sb = new StringBuilder();
        for (var i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }

        return sb.ToString();
    }

    public static byte[] Sha256Hash(this string value)
    {
        using var hash = System.Security.Cryptography.SHA256.Create();
        return hash.ComputeHash(Encoding.UTF8.GetBytes(value));
    }

    public static string LimitDecimals(string value, int? decimalPlaces)
    {
        if (decimalPlaces == null)
            return value;

        if (string.IsNullOrEmpty(value) || !value.Contains("."))
        {
            return value;
        }

        // Truncates rather than rounds: "12.3456" with 2 places gives "12.34", and with 0 places
        // gives "12.", which is trimmed to "12". A null place count, a null or empty value, or a
        // value without '.' is returned unchanged.
        var pricePieces = value.Split('.');
        var precisionLength = pricePieces[1].Length;

        if (precisionLength <= (int)decimalPlaces)
        { 
            return value;
        }

        var newValue = pricePieces[0] + "." + pricePieces[1].Substring(0, (int) decimalPlaces);
        newValue = newValue.TrimEnd('.');
        return newValue;
    }

    public static decimal LimitDecimals(decimal value, int? decimalPlaces)
    {
        return decimal.Parse(LimitDecimals(value.ToString(System.Globalization.CultureInfo.InvariantCulture), decimalPlaces));
    }

    public static string UpperCaseUrlEncode(this string s)
    {
        // UrlEncode writes spaces as '+' and escapes in lower-case hex. The loop upper-cases the
        // two characters after each '%', and it stops two short of the end so that i+2 stays in
        // range.
        var temp = HttpUtility.UrlEncode(s).ToCharArray();
        for (var i = 0; i < temp.Length - 2; i++)
        {
            if (temp[i] == '%')
            {
                temp[i + 1] = char.ToUpper(temp[i + 1]);
                temp[i + 2] = char.ToUpper(temp[i + 2]);
            }
        }

        var dict = new Dictionary<string, string>
        {
            { "%2B", "+" },
            { "%2f", "%2F" },
            { "%3d", "%3D" },
            { "%2c", "%2C" }
        };

        // After the loop, an encoded plus sign reads "%2B", and the first replacement writes it
        // back as a literal '+'.
        var finalString = new StringBuilder(new string(temp));

        foreach (var k in dict.Keys)
        {
            finalString.Replace(k, dict[k]);
        }

        return finalString.ToString();
    }

    public static string RemoveSpecialCharacters(this string str)
    {
        var sb = new StringBuilder();
        foreach (var c in str)
        {
            // Keeps only ASCII letters and digits plus '.', '_' and '-', so "a b/c" becomes "abc".
            if (c is >= '0' and <= '9' or >= 'A' and <= 'Z' or >= 'a' and <= 'z' or '.' or '_' or '-')
                sb.Append(c);
        }

        return sb.ToString();
    }

    public static bool IsAllUpper(this string input)
    {
        for (var i = 0; i < input.Length; i++)
        {
            // Non-letters are skipped, so "ABC-1" and the empty string both return true.
            if (char.IsLetter(input[i]) && !char.IsUpper(input[i]))
                return false;
        }

        return true;
    }

    public static bool EqualsCaseInsensitive(this string thisString, string compareString)
    {
        return string.Equals(thisString, compareString, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool ContainsCaseInsensitive(this string source, string toCheck)
    {
        // A null source yields false, because the lifted comparison null >= 0 is false.
        return source?.IndexOf(toCheck, StringComparison.InvariantCultureIgnoreCase) >= 0;
    }

    public static bool IsJsonArray(this string input)
    {
        // Only the first and last characters are checked, not whether the content parses.
        return input.StartsWith("[") && input.EndsWith("]");
    }
    
    public static string GetHtmlSafeString(this string input)
    {
        // Null or empty input gives null, not an empty string.
        if (string.IsNullOrEmpty(input))
        {
            return null;
        }

        // Wrapping in a paragraph makes the parser treat the text as element content; tags are
        // stripped and entities are kept as written, so encoded markup stays encoded.
        var htmlInput = "<p>" + input + "</p>";
        var htmlDocument = new HtmlDocument();
        htmlDocument.LoadHtml(htmlInput);
        return htmlDocument.DocumentNode.InnerText;
    }

    public static T? ToNullable<T>(this string s) where T : struct
    {
        // Starts as null and stays null for blank input or when conversion throws, because the
        // catch discards the error. For example, "abc" as int gives null.
        T? result = new T?();
        try
        {
            if (!string.IsNullOrEmpty(s) && s.Trim().Length > 0)
            {
                var conv = TypeDescriptor.GetConverter(typeof(T));
                result = (T?)conv.ConvertFrom(s);
            }
        }
        catch
        {
        }
        return result;
    }
}
