/*
 * Deserialization target for one order record: identifiers, status, timing, the nested
 * description, and volume, cost, fee and price figures. Amounts are strings that consumers parse
 * themselves. Of the times, opentm is a double and keeps fractional seconds, while starttm and
 * expiretm are ints.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Kraken.Models
{
    internal class OrderInfoObject
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Typed as object, so whatever JSON token appears, including null, is stored as is.
        /// </summary>
        [JsonProperty("refid")]
        public object Refid { get; set; }

        [JsonProperty("userref")]
        public int Userref { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("opentm")]
        public double Opentm { get; set; }

        [JsonProperty("starttm")]
        public int Starttm { get; set; }

        [JsonProperty("expiretm")]
        public int Expiretm { get; set; }

        [JsonProperty("descr")]
        public OrderDescription Descr { get; set; }

        [JsonProperty("vol")]
        public string Vol { get; set; }

        [JsonProperty("vol_exec")]
        public string VolExec { get; set; }

        [JsonProperty("cost")]
        public string Cost { get; set; }

        [JsonProperty("fee")]
        public string Fee { get; set; }

        [JsonProperty("price")]
        public string Price { get; set; }

        [JsonProperty("stopprice")]
        public string Stopprice { get; set; }

        [JsonProperty("limitprice")]
        public string Limitprice { get; set; }

        [JsonProperty("misc")]
        public string Misc { get; set; }

        [JsonProperty("oflags")]
        public string Oflags { get; set; }
    }
}
