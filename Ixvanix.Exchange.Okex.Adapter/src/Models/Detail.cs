/*
 * Receives one per-currency balance record during JSON deserialization. Newtonsoft.Json binds each
 * JSON key named in a JsonProperty attribute to the matching property, and by default it ignores
 * keys that match no property. Every property is a string, so amounts arrive exactly as sent and
 * must be parsed by the caller before any arithmetic.
 */
namespace Ixvanix.Exchange.Okex.Models
{
    using Newtonsoft.Json;

	internal class Detail
    {
		/// <summary>
		/// The public parameterless constructor lets Newtonsoft.Json create the object first and
		/// then set each property it finds in the JSON.
		/// </summary>
		public Detail()
		{
		}

		[JsonProperty("availBal")]
		public string AvailBal { get; set; }

		[JsonProperty("availEq")]
		public string AvailEq { get; set; }

		[JsonProperty("cashBal")]
		public string CashBal { get; set; }

		[JsonProperty("ccy")]
		public string Ccy { get; set; }

		[JsonProperty("crossLiab")]
		public string CrossLiab { get; set; }

		[JsonProperty("disEq")]
		public string DisEq { get; set; }

		[JsonProperty("eq")]
		public string Eq { get; set; }

		[JsonProperty("eqUsd")]
		public string EqUsd { get; set; }

		[JsonProperty("frozenBal")]
		public string FrozenBal { get; set; }

		[JsonProperty("interest")]
		public string Interest { get; set; }

		[JsonProperty("isoEq")]
		public string IsoEq { get; set; }

		[JsonProperty("isoLiab")]
		public string IsoLiab { get; set; }

		[JsonProperty("liab")]
		public string Liab { get; set; }

		[JsonProperty("maxLoan")]
		public string MaxLoan { get; set; }

		[JsonProperty("mgnRatio")]
		public string MgnRatio { get; set; }

		[JsonProperty("notionalLever")]
		public string NotionalLever { get; set; }

		[JsonProperty("ordFrozen")]
		public string OrdFrozen { get; set; }

		[JsonProperty("twap")]
		public string Twap { get; set; }

		/// <summary>
		/// UTime is kept as raw text; turning it into a time value is left to whoever reads it.
		/// </summary>
		[JsonProperty("uTime")]
		public string UTime { get; set; }

		[JsonProperty("upl")]
		public string Upl { get; set; }

		[JsonProperty("uplLiab")]
		public string UplLiab { get; set; }
	}
}
