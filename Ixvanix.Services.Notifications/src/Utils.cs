/*
 * Reads an embedded resource from this assembly and returns it as text.
 */
using System.IO;
using System.Reflection;

namespace Ixvanix.Services.Notifications
{
    public static class Utils
    {
        /// <summary>
        /// Takes the full manifest resource name. Returns null when the assembly containing this
        /// class has no such resource; otherwise returns the whole content as one string.
        /// </summary>
        public static string GetHtmlTemplate(string resourceName)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var stream = assembly.GetManifestResourceStream(resourceName);

            if (stream != null)
            {
                string result = new StreamReader(stream).ReadToEnd();
                stream.Close();
                return result;
            }

            return null;
        }
    }
}
