/*
 * Json.NET shape of a tickers listing reply: a code string, plus the entries under data.
 */
namespace Ixvanix.Exchange.Okex.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Tickers listing reply.
    /// </summary>
    internal class GetTickersResponse
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Stays null if the reply has no data field.
        /// </summary>
        [JsonProperty("data")]
        public IList<TickerInfo> Data { get; set; }
    }
}
