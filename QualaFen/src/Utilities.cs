/*
 * Small shared helpers: JSON serialisation that leaves out null properties, random uppercase
 * strings, host extraction from URLs, reading embedded resources and counting running QualaFen
 * processes.
 */
using Ixvanix.Common.Extensions;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal static class Utilities
{
    /// <summary>
    /// Seeded from the current clock ticks, with one instance shared by every RandomLetters call.
    /// </summary>
    private static readonly Random Random = new((int)DateTime.Now.Ticks);

    public static string Serialize(object o)
    {
        var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
        return JsonConvert.SerializeObject(o, settings);
    }

    public static T Deserialize<T>(string o) where T : class
    {
        if (string.IsNullOrEmpty(o))
        {
            return null;
        }

        // The text is parsed as a JObject first, so JSON whose root is not an object throws before
        // deserialising.
        return JsonConvert.DeserializeObject<T>(JObject.Parse(o).ToString());
    }

    public static string RandomLetters(int length)
    {
        var sb = new StringBuilder();

        for (var i = 0; i < length; i++)
        {
            // Maps NextDouble into 65..90, the codes of A to Z: 0.5 gives floor(13 + 65) = 78,
            // which is N.
            var ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * Random.NextDouble() + 65)));
            sb.Append(ch);
        }

        return sb.ToString();
    }

    public static string GetDomain(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }

        // The Uri constructor throws on a relative or malformed URL.
        var myUri = new Uri(url);

        var host = myUri.Host;

        //remove the www
        if (host.StartsWith("www."))
        {
            host = host.Substring(4);
        }

        return host;
    }

    public static string ReadEmbeddedResource(string resourceName, Assembly assembly)
    {
        if (assembly == null)
        {
            assembly = Assembly.GetExecutingAssembly();
        }

        var stream = assembly.GetManifestResourceStream(resourceName);

        if (stream != null)
        {
            var content = new StreamReader(stream).ReadToEnd();

            stream.Close();

            return content;
        }

        return null;
    }

    public static int CountRunningQualaFens()
    {
        try
        {
            // Counts every process named QualaFen, including this one; any failure reports zero.
            return Process.GetProcessesByName("QualaFen").Length;
        }
        catch (Exception)
        {
            return 0;
        }
    }
}
