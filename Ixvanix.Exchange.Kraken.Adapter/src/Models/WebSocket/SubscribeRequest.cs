/*
 * Websocket subscribe message that Json.NET writes as an event name, a list of pairs, and a
 * subscription object holding a channel name and an interval.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Kraken.Models.WebSocket
{
    public class SubscribeRequest
    {
        [JsonProperty("event")] public string Event { get; set; }
        [JsonProperty("pair")] public List<string> Pair { get; set; }
        [JsonProperty("subscription")] public Subscription Subscription { get; set; }
    }

    public class Subscription
    {
        [JsonProperty("name")] public string Name { get; set; }
        /// <summary>
        /// A plain int, so it is written as 0 when left unset.
        /// </summary>
        [JsonProperty("interval")] public int Interval { get; set; }
    }
}
