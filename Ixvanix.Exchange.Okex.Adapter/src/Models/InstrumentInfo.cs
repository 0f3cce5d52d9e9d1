/*
 * Deserialization target for one instrument description. Newtonsoft.Json fills each property from
 * the JSON key named in its JsonProperty attribute. Every property is a string, including sizes,
 * limits and times, so numeric use requires parsing by the reader. A property whose key is absent
 * from a given record stays null.
 */
namespace Ixvanix.Exchange.Okex.Models
{
	using Newtonsoft.Json;

	internal class InstrumentInfo
    {
		public InstrumentInfo()
		{
		}

		[JsonProperty("instType")]
		public string InstType { get; set; }

		[JsonProperty("instId")]
		public string InstId { get; set; }

		[JsonProperty("instFamily")]
		public string InstFamily { get; set; }

		[JsonProperty("uly")]
		public string Uly { get; set; }

		[JsonProperty("category")]
		public string Category { get; set; }

		[JsonProperty("baseCcy")]
		public string BaseCcy { get; set; }

		[JsonProperty("quoteCcy")]
		public string QuoteCcy { get; set; }

		[JsonProperty("settleCcy")]
		public string SettleCcy { get; set; }

		[JsonProperty("ctVal")]
		public string CtVal { get; set; }

		[JsonProperty("ctMult")]
		public string CtMult { get; set; }

		[JsonProperty("ctValCcy")]
		public string CtValCcy { get; set; }

		[JsonProperty("optType")]
		public string OptType { get; set; }

		[JsonProperty("stk")]
		public string Stk { get; set; }

		/// <summary>
		/// ListTime and ExpTime are stored as raw strings with no conversion here.
		/// </summary>
		[JsonProperty("listTime")]
		public string ListTime { get; set; }

		[JsonProperty("expTime")]
		public string ExpTime { get; set; }

		[JsonProperty("lever")]
		public string Lever { get; set; }

		/// <summary>
		/// Parsing text such as "0.01" under a culture whose decimal separator is a comma gives a
		/// wrong value, so this string and the two size strings after it need an invariant culture
		/// when converted.
		/// </summary>
		[JsonProperty("tickSz")]
		public string TickSz { get; set; }

		[JsonProperty("lotSz")]
		public string LotSz { get; set; }

		[JsonProperty("minSz")]
		public string MinSz { get; set; }

		[JsonProperty("ctType")]
		public string CtType { get; set; }

		[JsonProperty("alias")]
		public string Alias { get; set; }

		[JsonProperty("state")]
		public string State { get; set; }

		[JsonProperty("maxLmtSz")]
		public string MaxLmtSz { get; set; }

		[JsonProperty("maxMktSz")]
		public string MaxMktSz { get; set; }

		[JsonProperty("maxTwapSz")]
		public string MaxTwapSz { get; set; }

		[JsonProperty("maxIcebergSz")]
		public string MaxIcebergSz { get; set; }

		[JsonProperty("maxTriggerSz")]
		public string MaxTriggerSz { get; set; }

		[JsonProperty("maxStopSz")]
		public string MaxStopSz { get; set; }
	}
}
