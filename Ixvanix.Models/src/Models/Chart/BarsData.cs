using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixvanix.Models.Models.Chart
{
    /// <summary>
    /// Opt-in serialization: only members marked with JsonProperty are written, under the short
    /// keys "t", "s", "c", "o", "h", "l" and "v".
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class BarsData
    {
        public BarsData()
        {
            // A new instance already carries a default status from the string table.
            Status = StringTable.Get(134804669);
            // All six lists start empty. Each index across the lists describes one bar, so add to
            // all of them together to keep their lengths equal.
            Time = new List<long?>();
            Open = new List<decimal?>();
            High = new List<decimal?>();
            Low = new List<decimal?>();
            Close = new List<decimal?>();
            Volume = new List<decimal?>();
        }

        /// <summary>
        /// Timestamp UNIX timestamp (UTC) of the start of the bar. It must be set only if s equals “ok”, 
        /// otherwise it MUST not be set.
        /// </summary>
        [JsonProperty("t")]
        public List<long?> Time { get; set; }

        /// <summary>
        /// “ok” - request has been executed successfully or “no_data” there’s no data in the requested period 
        /// or “error” - there has been some kind of error However it’s preferable to throw an error rather 
        /// than to return s=“e” or some description.
        /// </summary>
        [JsonProperty("s")]
        public string Status { get; set; }

        /// <summary>
        /// Closing price (currency of the price symbol)
        /// </summary>
        [JsonProperty("c")]
        public List<decimal?> Close { get; set; }

        /// <summary>
        /// Opening price (currency of the price symbol)
        /// </summary>
        [JsonProperty("o")]
        public List<decimal?> Open { get; set; }

        /// <summary>
        /// Highest price (currency of the price symbol)
        /// </summary>
        [JsonProperty("h")]
        public List<decimal?> High { get; set; }

        /// <summary>
        /// Lowest price (currency of the price symbol)
        /// </summary>
        [JsonProperty("l")]
        public List<decimal?> Low { get; set; }

        /// <summary>
        /// Volume (in currency units)
        /// </summary>
        [JsonProperty("v")]
        public List<decimal?> Volume { get; set; }
    }

    [Serializable]
    public class CandleInfo
    {
        public CandleInfo()
        {
        }

        public long Time { get; set; }

        public decimal? Close { get; set; }

        public decimal? High { get; set; }

        public decimal? Low { get; set; }

        public decimal? Open { get; set; }

        public decimal? Volume { get; set; }

        public long NextTime { get; set; }

        /// <summary>
        /// Every member is a value type or a nullable value type, so the copy is fully independent
        /// of the source.
        /// </summary>
        public CandleInfo Copy()
        {
            return new CandleInfo
            {
                Time = Time,
                Close = Close,
                High = High,
                Low = Low,
                Open = Open,
                Volume = Volume,
                NextTime = NextTime
            };
        }
    }
}
