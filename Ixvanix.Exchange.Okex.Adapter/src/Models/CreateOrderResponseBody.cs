/*
 * Holds one entry of an order-creation reply as read by Newtonsoft.Json; each property is bound to
 * its JSON key by JsonProperty, and every value, status codes included, stays a string.
 */
namespace Ixvanix.Exchange.Okex.Models
{
	using Newtonsoft.Json;

	internal class CreateOrderResponseBody
    {
		public CreateOrderResponseBody()
        {
        }

		[JsonProperty("clOrdId")]
		public string ClOrdId { get; set; }

		[JsonProperty("ordId")]
		public string OrdId { get; set; }

		[JsonProperty("tag")]
		public string Tag { get; set; }

		/// <summary>
		/// SCode is text, so any check of it compares strings rather than integers.
		/// </summary>
		[JsonProperty("sCode")]
		public string SCode { get; set; }

		[JsonProperty("sMsg")]
		public string SMsg { get; set; }
	}
}
