/*
 * Holds one ticker snapshot deserialized by Newtonsoft.Json; each property maps to the JSON key in
 * its JsonProperty attribute, and all values, prices, sizes and the timestamp included, stay
 * strings.
 */
namespace Ixvanix.Exchange.Okex.Models
{
    using Newtonsoft.Json;

	internal class TickerInfo
	{
		public TickerInfo()
		{
		}

		[JsonProperty("instType")]
		public string InstType { get; set; }

		[JsonProperty("instId")]
		public string InstId { get; set; }

		[JsonProperty("last")]
		public string Last { get; set; }

		[JsonProperty("lastSz")]
		public string LastSz { get; set; }

		[JsonProperty("askPx")]
		public string AskPx { get; set; }

		[JsonProperty("askSz")]
		public string AskSz { get; set; }

		[JsonProperty("bidPx")]
		public string BidPx { get; set; }

		[JsonProperty("bidSz")]
		public string BidSz { get; set; }

		[JsonProperty("open24h")]
		public string Open24h { get; set; }

		[JsonProperty("high24h")]
		public string High24h { get; set; }

		[JsonProperty("low24h")]
		public string Low24h { get; set; }

		[JsonProperty("volCcy24h")]
		public string VolCcy24h { get; set; }

		[JsonProperty("vol24h")]
		public string Vol24h { get; set; }

		/// <summary>
		/// Ts is stored as text, so ordering snapshots by time requires parsing it first; string
		/// order differs from numeric order when lengths differ, e.g. "9" sorts after "10".
		/// </summary>
		[JsonProperty("ts")]
		public string Ts { get; set; }

		[JsonProperty("sodUtc0")]
		public string SodUtc0 { get; set; }

		[JsonProperty("sodUtc8")]
		public string SodUtc8 { get; set; }
	}
}
