/*
 * Payload of an order-creation reply: the order description and the "txid" list of strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Kraken.Models
{
    internal class Result
    {
        [JsonProperty("descr")]
        public Descr Descr { get; set; }

        [JsonProperty("txid")]
        public IList<string> Txid { get; set; }
    }
}
