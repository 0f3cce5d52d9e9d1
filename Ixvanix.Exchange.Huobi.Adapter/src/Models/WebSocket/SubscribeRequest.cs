/*
 * Websocket channel requests: Json.NET writes each one as an object holding a sub or unsub channel
 * string and an id string.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Huobi.Models.WebSocket
{
    class SubscribeRequest
    {
        [JsonProperty("sub")]
        public string Sub { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }
    }

    class UnsubscribeRequest
    {
        [JsonProperty("unsub")]
        public string Unsub { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
