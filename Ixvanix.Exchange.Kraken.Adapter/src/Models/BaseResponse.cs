/*
 * Base response type holding the JSON "error" array as strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Kraken.Models
{
    internal class BaseResponse
    {
        [JsonProperty("error")]
        public IList<string> Error { get; set; }
    }
}
