using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Ixvanix.Models.Models.Misc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixvanix.Common.Helpers;

public static class Utils
{
    /// <summary>
    /// Shared unsynchronised Random; concurrent callers can corrupt its state.
    /// </summary>
    private static readonly Random Rnd = new((int)DateTime.Now.Ticks);

    public static void SetProperty(this object obj, string propName, string propValue)
    {
        var type = obj.GetType();
        var prop = type.GetProperty(propName);
        // Throws when the property does not exist or is not a string property.
        prop.SetValue(obj, propValue, null);
    }

    /// <summary>
    ///     ParseClass
    /// </summary>
    /// <typeparam name="T">Class</typeparam>
    /// <param name="json">Json</param>
    /// <returns>New Instance</returns>
    public static T ParseJsonObject<T>(this string json) where T : class
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }

        // Parse the new JObject
        var obj = JObject.Parse(json);

        // Create a serialized version of the JObject
        var str = obj.ToString();

        // And now, finally, deserialize the clone of the original thing.
        return JsonConvert.DeserializeObject<T>(str);
    }

    /// <summary>
    ///     ParseClass
    ///     In case the values retrieved are null data.
    /// </summary>
    /// <typeparam name="T">Class</typeparam>
    /// <param name="json">Json</param>
    /// <returns>New Instance</returns>
    public static T ParseJsonObjectWithIgnoringError<T>(string json) where T : class
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }

        // Parse the new JObject
        var obj = JObject.Parse(json);

        var errorSettings = new JsonSerializerSettings();
        errorSettings.Error += (sender, args) =>
        {
            // Every deserialisation error is marked handled, so bad members are skipped and left
            // at their defaults.
            args.ErrorContext.Handled = true;
        };

        // Create a serialized version of the JObject
        var str = obj.ToString();

        // And now, finally, deserialize the clone of the original thing.
        return JsonConvert.DeserializeObject<T>(str, errorSettings);
    }

    /// <summary>
    /// Type names are written and read back, so the clone and its nested members keep their
    /// runtime types.
    /// </summary>
    public static T DeepClone<T>(this T obj) where T : class
    {
        // Create some new settings specifically for serializing to and from JSON
        var settings = new JsonSerializerSettings
        {
            // This will instruct the serializer to track types when it serializes things
            TypeNameHandling = TypeNameHandling.All
        };

        // Parse the new JObject
        var newObj = JObject.Parse(JsonConvert.SerializeObject(obj, settings));

        // Create a serialized version of the JObject
        var str = newObj.ToString();

        // And now, finally, deserialize the clone of the original thing.
        return JsonConvert.DeserializeObject(str, obj.GetType(), settings) as T;
    }

    /// <summary>
    /// Throws on null, empty or non-array JSON, unlike the object parsers above.
    /// </summary>
    public static List<T> ParseJsonArray<T>(this string json) where T : class, new()
    {
        // Parse the new JObject
        var obj = JArray.Parse(json);

        // Create a serialized version of the JObject
        var str = obj.ToString();

        // And now, finally, deserialize the clone of the original thing.
        return JsonConvert.DeserializeObject<List<T>>(str);
    }

    public static T Instantiate<T>(Type type, params object[] par)
        where T : class
    {
        var constructorFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        // Non-public constructors are included; returns null when the created object is not a T.
        return Activator.CreateInstance(type, constructorFlags, null, par, null) as T;
    }

    /// <summary>
    /// Smallest step for a precision, e.g. 3 gives 0.001; zero or negative gives 1.
    /// </summary>
    public static decimal? GetDoubleMinValueFromPrecision(int? precision)
    {
        if (precision == null)
            return null;

        var res = 1.0m;
        for (var i = 0; i < precision; ++i)
            res /= 10;

        return res;
    }

    public static bool IsAnyNull(params object[] values)
    {
        return values.Any(value => value == null);
    }

    // Pass in formatting = Formatting.Indented to get a easier to read json.
    public static string ToJsonString(this object o, Formatting formatting = Formatting.None)
    {
        var settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = formatting
        };
        return JsonConvert.SerializeObject(o, settings);
    }

    public static string RandomString(int size)
    {
        // Builder to create a string
        var builder = new StringBuilder();
        for (var i = 0; i < size; i++)
        {
            // Uppercase A–Z only: 65 is 'A' and the range spans 26 letters.
            var ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * Rnd.NextDouble() + 65)));
            builder.Append(ch);
        }

        return builder.ToString();
    }

    public static int RandomInt(int maxValue)
    {
        return Rnd.Next(maxValue);
    }

    public static bool IsUnitTest()
    {
        return AppDomain.CurrentDomain.GetAssemblies().Any(r => r.FullName.Contains("xunit"));
    }

    public static int? GetPrecision(this decimal? num)
    {
        if (num == null)
            return null;

        // Trailing zeros are ignored, so 1.2300 gives 2; integers give 0. Splits on the currency
        // separator of the current culture.
        return (num.ToString().Split(
            Convert.ToChar(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator)).ElementAtOrDefault(1) ?? string.Empty).TrimEnd('0').Length;
    }

    public static int? GetPrecision(this double? num)
    {
        if (num == null)
            return null;

        return GetFractionDigits(num.ToString());
    }

    private static int GetFractionDigits(string text)
    {
        var parts = text.Split('E', 'e');
        var fraction = (parts[0].Split(
            Convert.ToChar(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator)).ElementAtOrDefault(1) ?? string.Empty).TrimEnd('0').Length;
        var exponent = parts.Length > 1 ? int.Parse(parts[1]) : 0;
        return Math.Max(0, fraction - exponent);
    }

    public static async Task IgnoreAllErrors(this Task task)
    {
        try
        {
            // Cancellation is also swallowed along with every fault.
            await task;
        }
        catch (Exception)
        {
        }
    }

    public static bool IgnoreExceptions(Action act)
    {
        try
        {
            act.Invoke();
            return true;
        }
        catch
        {
            return false;
        }
    }

    public static void Copy(string sourceDir, string targetDir)
    {
        Directory.CreateDirectory(targetDir);

        foreach (var file in Directory.GetFiles(sourceDir))
        {
            var target = Path.Combine(targetDir, Path.GetFileName(file));

            // Existing target files are kept, never overwritten.
            if (!File.Exists(target))
                File.Copy(file, target);
        }

        foreach (var directory in Directory.GetDirectories(sourceDir))
        {
            Copy(directory, Path.Combine(targetDir, Path.GetFileName(directory)));
        }
    }
}
