/*
 * Receives one order record from a JSON reply through Newtonsoft.Json, with each property bound to
 * the key in its JsonProperty attribute. All properties are strings, so prices, sizes, fees and
 * both timestamps keep the server's text and must be parsed where used. A key missing from the
 * record leaves its property null.
 */
namespace Ixvanix.Exchange.Okex.Models
{
    using Newtonsoft.Json;

	/// <summary>
	/// https://www.okex.com/docs/en/#spot_orderinfo
	/// </summary>
	internal class OpenOrderInfo
    {
		public OpenOrderInfo()
		{
		}

		[JsonProperty("instType")]
		public string InstType { get; set; }

		[JsonProperty("instId")]
		public string InstId { get; set; }

		[JsonProperty("ccy")]
		public string Ccy { get; set; }

		[JsonProperty("ordId")]
		public string OrdId { get; set; }

		[JsonProperty("clOrdId")]
		public string ClOrdId { get; set; }

		[JsonProperty("tag")]
		public string Tag { get; set; }

		/// <summary>
		/// Px and the Sz value below are text; for example "0.5" becomes 0.5m only after decimal
		/// parsing with an invariant culture.
		/// </summary>
		[JsonProperty("px")]
		public string Px { get; set; }

		[JsonProperty("sz")]
		public string Sz { get; set; }

		[JsonProperty("pnl")]
		public string Pnl { get; set; }

		[JsonProperty("ordType")]
		public string OrdType { get; set; }

		[JsonProperty("side")]
		public string Side { get; set; }

		[JsonProperty("posSide")]
		public string PosSide { get; set; }

		[JsonProperty("tdMode")]
		public string TdMode { get; set; }

		[JsonProperty("accFillSz")]
		public string AccFillSz { get; set; }

		[JsonProperty("fillPx")]
		public string FillPx { get; set; }

		[JsonProperty("tradeId")]
		public string TradeId { get; set; }

		[JsonProperty("fillSz")]
		public string FillSz { get; set; }

		[JsonProperty("fillTime")]
		public string FillTime { get; set; }

		/// <summary>
		/// State is stored as a plain string with no enum mapping in this class, so a value the
		/// reader does not expect is kept as-is rather than rejected at deserialization.
		/// </summary>
		[JsonProperty("state")]
		public string State { get; set; }

		[JsonProperty("avgPx")]
		public string AvgPx { get; set; }

		[JsonProperty("lever")]
		public string Lever { get; set; }

		[JsonProperty("tpTriggerPx")]
		public string TpTriggerPx { get; set; }

		[JsonProperty("tpOrdPx")]
		public string TpOrdPx { get; set; }

		[JsonProperty("slTriggerPx")]
		public string SlTriggerPx { get; set; }

		[JsonProperty("slOrdPx")]
		public string SlOrdPx { get; set; }

		[JsonProperty("feeCcy")]
		public string FeeCcy { get; set; }

		[JsonProperty("fee")]
		public string Fee { get; set; }

		[JsonProperty("rebateCcy")]
		public string RebateCcy { get; set; }

		[JsonProperty("rebate")]
		public string Rebate { get; set; }

		[JsonProperty("tgtCcy")]
		public string TgtCcy { get; set; }

		[JsonProperty("category")]
		public string Category { get; set; }

		/// <summary>
		/// UTime and the CTime value below are kept as text, with any time conversion left to the
		/// reader.
		/// </summary>
		[JsonProperty("uTime")]
		public string UTime { get; set; }

		[JsonProperty("cTime")]
		public string CTime { get; set; }
	}
}
