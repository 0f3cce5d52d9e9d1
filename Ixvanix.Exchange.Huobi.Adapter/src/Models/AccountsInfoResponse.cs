/*
 * JSON envelope of an accounts listing: the status string plus the list of AccountInfo entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Huobi.Models
{
    class AccountsInfoResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public IList<AccountInfo> Data { get; set; }
    }
}
