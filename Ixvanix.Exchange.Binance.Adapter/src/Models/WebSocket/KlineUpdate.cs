using Newtonsoft.Json;

namespace Ixvanix.Exchange.Binance.Models.WebSocket
{
    /// <summary>
    /// Kline stream event; the candle sits under "k" with the exchange's one-letter names.
    /// </summary>
    class KlineUpdate
    {
        [JsonProperty("k")]
        public Kline Kline { get; set; }
    }

    class Kline
    {
        public long t { get; set; }
        public string s { get; set; }
        public string i { get; set; }
        public string o { get; set; }
        public string c { get; set; }
        public string h { get; set; }
        public string l { get; set; }
        public string v { get; set; }

        // The event also carries T, L and V; Json.NET would match them to t, l and v (case-insensitive
        // fallback) and overwrite those, so they get members of their own.
        public long T { get; set; }
        public long L { get; set; }
        public string V { get; set; }
    }
}
