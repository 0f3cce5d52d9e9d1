/*
 * Holds the single "order" string from a result's "descr" object.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Kraken.Models
{
    internal class Descr
    {
        [JsonProperty("order")]
        public string Order { get; set; }
    }
}
