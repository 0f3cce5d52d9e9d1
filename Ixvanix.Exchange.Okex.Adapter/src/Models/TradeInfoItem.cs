/*
 * Deserialization target for one fill record: Newtonsoft.Json fills each string property from the
 * JSON key given in its JsonProperty attribute.
 */
namespace Ixvanix.Exchange.Okex.Models
{
	using Newtonsoft.Json;

	/// <summary>
	/// https://www.okex.com/docs/en/#spot_orderdetail
	/// </summary>
	internal class TradeInfoItem
	{
		public TradeInfoItem()
		{
		}

		[JsonProperty("side")]
		public string Side { get; set; }

		/// <summary>
		/// FillSz, FillPx and Fee are text; a fill of "2" at "3.5" gives 7 only after both strings
		/// are parsed to decimals.
		/// </summary>
		[JsonProperty("fillSz")]
		public string FillSz { get; set; }

		[JsonProperty("fillPx")]
		public string FillPx { get; set; }

		[JsonProperty("fee")]
		public string Fee { get; set; }

		[JsonProperty("ordId")]
		public string OrdId { get; set; }

		[JsonProperty("instType")]
		public string InstType { get; set; }

		[JsonProperty("instId")]
		public string InstId { get; set; }

		[JsonProperty("clOrdId")]
		public string ClOrdId { get; set; }

		[JsonProperty("posSide")]
		public string PosSide { get; set; }

		[JsonProperty("billId")]
		public string BillId { get; set; }

		[JsonProperty("tag")]
		public string Tag { get; set; }

		[JsonProperty("execType")]
		public string ExecType { get; set; }

		/// <summary>
		/// TradeId is a string, so identifiers are matched by exact text, not by numeric value.
		/// </summary>
		[JsonProperty("tradeId")]
		public string TradeId { get; set; }

		[JsonProperty("feeCcy")]
		public string FeeCcy { get; set; }

		/// <summary>
		/// Ts is kept as raw text.
		/// </summary>
		[JsonProperty("ts")]
		public string Ts { get; set; }
	}
}
