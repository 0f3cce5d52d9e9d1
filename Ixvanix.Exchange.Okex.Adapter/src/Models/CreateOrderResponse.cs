/*
 * Deserialized reply to order creation. Code and Msg carry the status that IsRequestFailed checks,
 * and Data holds the per-order result entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Okex.Models;

internal class CreateOrderResponse
{
    //Constructor
    public CreateOrderResponse() { }
    

    //Property
    [JsonProperty("code")] public string Code { get; set; }
    [JsonProperty("msg")] public string Msg { get; set; }
    [JsonProperty("data")] public List<CreateOrderResponseBody> Data { get; set; }
}
