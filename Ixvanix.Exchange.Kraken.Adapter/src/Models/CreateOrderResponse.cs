/*
 * Order-creation reply: inherits the error list and adds the "result" payload.
 */
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Kraken.Models
{
    internal class CreateOrderResponse : BaseResponse
    {
        [JsonProperty("result")]
        public Result Result { get; set; }
    }
}
