using System;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mcp.Bridge
{
    /// <summary>
    /// The files through which a running host is found: the discovery file (where its bridge listens and
    /// the token to send) and the tools cache (its last tool list, so a proxy can list tools while the
    /// host is not running). Both live in the host's data folder.
    /// </summary>
    public class BridgeDiscovery
    {
        public const string DiscoveryFileName = "mcp-discovery.json";
        public const string ToolsCacheFileName = "mcp-tools.json";
        private readonly IMcpHost host;

        public BridgeDiscovery(IMcpHost host)
        {
            this.host = host;
            RotateToken();
        }

        /// <summary>Bearer token the bridge accepts; the same until rotated.</summary>
        public string Token { get; private set; }

        public void RotateToken()
        {
            var bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            Token = BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }

        /// <summary>Writes port, URL, handler id and token, plus any extra properties.</summary>
        public void WriteDiscoveryFile(int port, string url, string handlerId, JObject extra = null)
        {
            var json = new JObject { ["Port"] = port, ["Url"] = url, ["HandlerId"] = handlerId, ["Token"] = Token };
            if (extra != null) json.Merge(extra);
            Write(DiscoveryFileName, () => json);
        }

        public void WriteToolsCache(IMcpToolSet tools) => Write(ToolsCacheFileName, () => tools.Schemas);

        public void DeleteDiscoveryFile()
        {
            try { File.Delete(Path.Combine(host.DataDir, DiscoveryFileName)); }
            catch (Exception ex) { host.Log("MCP: could not delete the discovery file", ex); }
        }

        /// <summary>True for an Authorization header value "Bearer &lt;token&gt;" carrying the current token.</summary>
        public bool IsAuthorized(string authorizationHeaderValue)
        {
            const string scheme = "Bearer ";
            return authorizationHeaderValue != null && authorizationHeaderValue.StartsWith(scheme, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(authorizationHeaderValue.Substring(scheme.Length).Trim(), Token, StringComparison.Ordinal);
        }

        /// <summary>Reads a file written here from a data folder; null when it is missing or unreadable.</summary>
        public static T Read<T>(string dataDir, string fileName) where T : JToken
        {
            try { return JToken.Parse(File.ReadAllText(Path.Combine(dataDir, fileName))) as T; }
            catch (Exception) { return null; }
        }

        private void Write(string fileName, Func<JToken> content)
        {
            try
            {
                string dir = host.DataDir;
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, fileName), content().ToString(Formatting.Indented));
            }
            catch (Exception ex)
            {
                host.Log("MCP: could not write " + fileName, ex);
            }
        }
    }
}
