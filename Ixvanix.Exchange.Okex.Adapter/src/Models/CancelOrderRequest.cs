/*
 * Serialized body for cancelling an order, which names the order id and the instrument id.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Okex.Models;

internal class CancelOrderRequest
{
    //Constructor
    public CancelOrderRequest() { }


    //Property
    [JsonProperty("ordId")] public string OrdId { get; set; }
    [JsonProperty("instId")] public string InstId { get; set; }
}
