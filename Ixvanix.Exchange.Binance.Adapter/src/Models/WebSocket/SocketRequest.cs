/*
 * Serializes to a JSON object with method, params and id; unless Id is set, every request carries
 * id 1.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Binance.Models.WebSocket
{
    /// <summary>
    /// SUBSCRIBE / UNSUBSCRIBE command naming the streams.
    /// </summary>
    class SocketRequest
    {
        [JsonProperty("method")]
        public string Method { get; set; }
        [JsonProperty("params")]
        public List<string> Params { get; set; }
        [JsonProperty("id")]
        public int Id { get; set; } = 1;
    }
}
