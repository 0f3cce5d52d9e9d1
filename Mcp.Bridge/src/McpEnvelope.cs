/*
 * Reads named arguments out of a tool's JSON arguments and builds the failure envelope that tools
 * return. Every reader goes through Get, so a missing property, a JSON null, or arguments that are
 * not an object all count as absent.
 */
using Newtonsoft.Json.Linq;

namespace Mcp.Bridge
{
    /// <summary>Argument readers and the { ok, error, message } result envelope shared by all tools.</summary>
    public static class McpEnvelope
    {
        public static string Str(JToken obj, string name)
        {
            JToken t = Get(obj, name);
            // Scalars convert with invariant culture, so 1.5 gives "1.5" on any locale; an object
            // or array comes back as compact JSON text.
            return t == null ? null : t is JValue v ? System.Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture) : t.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static bool Bool(JToken obj, string name, bool defaultValue)
        {
            // A value Value<bool> cannot convert, such as "yes", throws, and the catch returns the
            // default just as for a missing property.
            try { return Get(obj, name)?.Value<bool>() ?? defaultValue; }
            catch (System.Exception) { return defaultValue; }
        }

        public static int Int(JToken obj, string name, int defaultValue)
        {
            try { return Get(obj, name)?.Value<int>() ?? defaultValue; }
            catch (System.Exception) { return defaultValue; }
        }

        public static JObject Fail(string code, string message)
        {
            var json = new JObject { ["ok"] = false, ["error"] = code };
            if (!string.IsNullOrEmpty(message)) json["message"] = message;
            return json;
        }

        /// <summary>
        /// Only a JSON boolean true counts as success; "ok": "true" as a string, or no ok at all,
        /// is not.
        /// </summary>
        public static bool IsOk(JObject result) => result != null && result["ok"]?.Type == JTokenType.Boolean && (bool)result["ok"];

        private static JToken Get(JToken obj, string name)
        {
            JToken t = (obj as JObject)?[name];
            return t == null || t.Type == JTokenType.Null ? null : t;
        }
    }
}
