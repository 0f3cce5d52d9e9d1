/*
 * Offers two static helpers: an MD5 hex digest of a string's UTF-8 bytes, and reading an embedded
 * text resource.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Ixvanix.Models.Utils
{
    public static class Utils
    {
        public static string CalculateMd5Hash(string input)
        {
            MD5 md5 = MD5.Create();
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            var sb = new StringBuilder();
            // Each of the 16 hash bytes becomes two uppercase hex digits, giving 32 characters.
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("X2"));
            return sb.ToString();
        }

        public static string GetTextResource(string resourceName, Assembly assembly = null)
        {
            if (assembly == null)
                assembly = Assembly.GetExecutingAssembly();

            // Returns null for a name not found in the assembly; without an assembly argument it
            // searches the assembly holding this class.
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            if (stream != null)
            {
                string content = new StreamReader(stream).ReadToEnd();
                stream.Close();
                return content;
            }
            return null;
        }
    }
}
