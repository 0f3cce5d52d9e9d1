/*
 * Websocket messages. SocketRequest is written with an event, a list of channels and a list of
 * symbols. KlineUpdate and KlineData read a candles push.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Poloniex.Models.WebSocket
{
    public class SocketRequest
    {
        [JsonProperty("event")] public string Event { get; set; }
        [JsonProperty("channel")] public List<string> Channel { get; set; }
        [JsonProperty("symbols")] public List<string> Symbols { get; set; }
    }

    /// <summary>
    /// A candles channel push: {"channel":"candles_minute_1","data":[{"symbol":"BTC_USDT",...}]}.
    /// </summary>
    public class KlineUpdate
    {
        public string Channel { get; set; }
        /// <summary>
        /// A list whose entries each name their own symbol, so a single push can carry more than
        /// one market.
        /// </summary>
        public List<KlineData> Data { get; set; }
    }

    public class KlineData
    {
        public string Symbol { get; set; }
        /// <summary>
        /// A long, while the prices and the amount stay strings to be parsed by the reader.
        /// </summary>
        public long StartTime { get; set; }
        public string Open { get; set; }
        public string High { get; set; }
        public string Low { get; set; }
        public string Close { get; set; }
        public string Amount { get; set; }
    }
}
