using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Mcp.Bridge
{
    /// <summary>What the bridged application tells the MCP layer about itself.</summary>
    public interface IMcpHost
    {
        string DataDir { get; }
        string AppVersion { get; }
        string ServerName { get; }
        bool Enabled { get; }
        bool WriteEnabled { get; }
        bool AutomationEnabled { get; }
        void Log(string message, Exception exception = null);
    }

    /// <summary>The tools a host exposes: their schemas and a dispatcher returning a result envelope.</summary>
    public interface IMcpToolSet
    {
        JArray Schemas { get; }
        Task<JObject> Invoke(string methodName, JToken args);
    }
}
