using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixvanix.Models.Models.Chart
{
    /// <summary>
    /// Opt-in serialization: only properties marked with JsonProperty are written, under snake_case
    /// keys.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ChartConfig
    {
        public ChartConfig()
        {
        }

        /// <summary>
        /// If present, it’s an information about symbols search availability. true means “can search symbols” 
        /// and false means “cannot search symbols”
        /// </summary>
        [JsonProperty("supports_search")]
        public bool SupportsSearch { get; set; }

        /// <summary>
        /// If present, it’s an information about groups request method. This method allows you to request 
        /// symbol info for a group of symbols at once. It’s an optional method that is actively used 
        /// in symbols search in existing implementations to decrease requests amount.
        /// </summary>
        [JsonProperty("supports_group_request")]
        public bool SupportsGroupRequest { get; set; }

        /// <summary>
        ///  If present, it’s an information about marks requests availability and behaviour. This is an 
        ///  optional method. However, historic and realtime marks requests are activelly used in existing 
        ///  implementations and it’s highly recommended to implement those methods.
        /// </summary>
        [JsonProperty("supports_marks")]
        public bool SupportsMarks { get; set; }

        /// <summary>
        /// Like the other flags, this is false unless the JSON sets it.
        /// </summary>
        [JsonProperty("supports_time")]
        public bool SupportsTime { get; set; }

        /// <summary>
        /// If present, it’s an information about timescale marks (vertical lines with events) availability. 
        /// If present and true, then Trading Platform asks the UDF server for data using getTimescaleMarks 
        /// method call. See /timescale_marks method below. This is an optional method. Therefore, you can omit 
        /// supports_marks and supports_timescale_marks properties for your server 
        /// if you do not want to provide any timescale or historical marks.
        /// If you provide this method please doublecheck that the time argument is being processed 
        /// correctly, as it is very likely to be a part of your potential error list.
        /// </summary>
        [JsonProperty("supports_timescale_marks")]
        public bool SupportsTimescaleMarks { get; set; }

        /// <summary>
        /// List of Exchange
        /// </summary>
        [JsonProperty("exchanges")]
        public List<Exchange> Exchanges { get; set; }

        /// <summary>
        /// List of SymbolsType
        /// </summary>
        [JsonProperty("symbols_types")]
        public List<SymbolsType> SymbolsTypes { get; set; }

        /// <summary>
        /// Supported intervals
        /// </summary>
        [JsonProperty("supported_resolutions")]
        public List<string> SupportedResolutions { get; set; }
    }
}
