/*
 * Maps a ticker entry whose one-letter keys "c", "v", "p", "l" and "h" each hold an array of
 * strings. Callers pick elements by index and parse them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Kraken.Models
{
    internal class TickerObject
    {
        [JsonProperty("c")]
        public IList<string> LastTrade { get; set; }

        [JsonProperty("v")]
        public IList<string> Volume { get; set; }

        [JsonProperty("p")]
        public IList<string> AveragePrice { get; set; }

        [JsonProperty("l")]
        public IList<string> Low { get; set; }

        [JsonProperty("h")]
        public IList<string> High { get; set; }
    }
}
