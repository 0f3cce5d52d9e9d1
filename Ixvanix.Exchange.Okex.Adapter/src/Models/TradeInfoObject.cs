/*
 * Binds typed values, unlike the string-only models: Id and OrderId as int, Time as long and three
 * flags as bool, while Price, Qty and Commission stay strings.
 */
namespace Ixvanix.Exchange.Okex.Models
{
	using Newtonsoft.Json;

	internal class TradeInfoObject
    {
		public TradeInfoObject()
        {
        }

		/// <summary>
		/// Newtonsoft.Json throws when an id in the JSON is larger than 2147483647, the int
		/// maximum.
		/// </summary>
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("orderId")]
		public int OrderId { get; set; }

		[JsonProperty("price")]
		public string Price { get; set; }

		[JsonProperty("qty")]
		public string Qty { get; set; }

		[JsonProperty("commission")]
		public string Commission { get; set; }

		[JsonProperty("commissionAsset")]
		public string CommissionAsset { get; set; }

		[JsonProperty("time")]
		public long Time { get; set; }

		[JsonProperty("isBuyer")]
		public bool IsBuyer { get; set; }

		[JsonProperty("isMaker")]
		public bool IsMaker { get; set; }

		[JsonProperty("isBestMatch")]
		public bool IsBestMatch { get; set; }
	}
}
