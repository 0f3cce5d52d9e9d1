/*
 * Outgoing websocket message made of a numeric id, a type such as ping, and an optional topic.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.KuCoin.Models.WebSocket
{
    public class SocketRequest
    {
        [JsonProperty("id")] public long Id { get; set; }
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("topic")] public string Topic { get; set; }
    }
}
