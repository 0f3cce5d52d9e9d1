/*
 * Json.NET shape of an instruments listing reply: a code string, plus the entries under data.
 */
namespace Ixvanix.Exchange.Okex.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Instruments listing reply.
    /// </summary>
    internal class GetInstrumentsResponse
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Stays null if the reply has no data field.
        /// </summary>
        [JsonProperty("data")]
        public IList<InstrumentInfo> Data { get; set; }
    }
}
