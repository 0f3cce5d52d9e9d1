namespace Ixvanix.Exchange.Okex.Models
{
	using Newtonsoft.Json;

	/// <summary>
	/// Order body sent to the exchange; members left null are still written unless the serializer
	/// is set to skip nulls.
	/// </summary>
	internal class OrderRequest
    {
		public OrderRequest()
        {
        }

		/// <summary>
		/// Instrument ID, e.g. BTC-USDT
		/// </summary>
		[JsonProperty("instId")]
		public string InstId { get; set; }

		/// <summary>
		/// Trade mode cross: cross isolated: isolated cash: cash
		/// </summary>
		[JsonProperty("tdMode")]
		public string TdMode { get; set; }

		/// <summary>
		/// Client Order ID as assigned by the client, A combination of case-sensitive alphanumerics,
		/// all numbers, or all letters of up to 32 characters.
		/// </summary>
		[JsonProperty("clOrdId")]
		public string ClOrdId { get; set; }

		/// <summary>
		/// order side, buy sell
		/// </summary>
		[JsonProperty("side")]
		public string Side { get; set; }

		/// <summary>
		/// Order type market: market order limit: limit order post_only: Post-only order fok: Fill-or-
		/// kill order ioc: Immediate-or-cancel order optimal_limit_ioc: Market order with immediate-or-
		/// cancel order (applicable to expiration futures and perpetual swaps)
		/// </summary>
		[JsonProperty("ordType")]
		public string OrdType { get; set; }

		/// <summary>
		/// order price.When ordType is market ,px is not required
		/// </summary>
		[JsonProperty("px")]
		public string Px { get; set; }

		/// <summary>
		/// Quantity to buy or sell
		/// </summary>
		[JsonProperty("sz")]
		public string Sz { get; set; }

		/// <summary>
		/// Order quantity unit setting for sz, only applicable to spot market orders:
		/// quote_ccy: Quote currency base_ccy: Base currency
		/// default is quote_ccy for buy, base currency for sell
		/// </summary>
		[JsonProperty("tgtCcy")]
		public string TgtCcy { get; set; }
	}
}
