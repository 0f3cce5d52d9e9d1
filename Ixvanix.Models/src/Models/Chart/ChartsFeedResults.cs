/*
 * Json.NET models for chart symbol data. SymbolInfo describes one tradable symbol for the chart
 * feed: its naming, session, price and volume scaling, and which bar resolutions it supports.
 * SymbolsType is a name/value pair. Each property maps to a fixed snake_case JSON key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvanix.Models.Models.Chart
{
    /// <summary>
    /// OptIn means Json.NET reads and writes only members marked with JsonProperty, so any property
    /// added without the attribute stays out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SymbolInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("session")]
        public string Session { get; set; }
        [JsonProperty("exchange")]
        public string Exchange { get; set; }
        [JsonProperty("listed_exchange")]
        public string ListedExchange { get; set; }
        [JsonProperty("timezone")]
        public string Timezone { get; set; }
        /// <summary>
        /// Numeric and bool fields are not nullable. A key missing from the JSON leaves them at 0
        /// or false rather than marking them unknown.
        /// </summary>
        [JsonProperty("minmov")]
        public int Minmov { get; set; }
        [JsonProperty("pricescale")]
        public long PriceScale { get; set; }
        [JsonProperty("has_intraday")]
        public bool HasIntraday { get; set; }
        /// <summary>
        /// If the key is absent, these lists stay null, not empty, so readers must check for null
        /// before enumerating.
        /// </summary>
        [JsonProperty("supported_resolutions")]
        public List<string> SupportedResolutions { get; set; }
        [JsonProperty("intraday_multipliers")]
        public List<string> IntradayMultipliers { get; set; }
        [JsonProperty("daily_multipliers")]
        public List<string> DailyMultipliers { get; set; }
        [JsonProperty("has_daily")]
        public bool HasDaily { get; set; }
        [JsonProperty("has_weekly_and_monthly")]
        public bool HasWeeklyAndMonthly { get; set; }
        [JsonProperty("has_empty_bars")]
        public bool HasEmptyBars { get; set; }
        [JsonProperty("force_session_rebuild")]
        public bool ForceSessionRebuild { get; set; }
        [JsonProperty("has_no_volume")]
        public bool HasNoVolume { get; set; }
        [JsonProperty("volume_precision")]
        public int VolumePrecision { get; set; }
        [JsonProperty("data_status")]
        public string DataStatus { get; set; }
        [JsonProperty("sector")]
        public string Sector { get; set; }
        [JsonProperty("industry")]
        public string Industry { get; set; }
        [JsonProperty("currency_code")]
        public string CurrencyCode { get; set; }
    }

    /// <summary>
    /// Uses the same opt-in rule as SymbolInfo, so only Name and Value are serialized.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SymbolsType
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
