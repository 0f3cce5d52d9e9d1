using Newtonsoft.Json;

namespace Ixvanix.Models.Models.Chart
{
    /// <summary>
    /// Opt-in serialization: only value, name and desc are written.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Exchange
    {
        public Exchange()
        {
        }

        /// <summary>
        /// Exchange name used in the filtering dropdown.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// Exchange name displayed in the dropdown.
        /// If the dropdown is not grouped then displayed name is "name [exchange-desc]".
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Exchange identifier used in filtering by symbol and (optional) in groupping symbols real exchange.
        /// </summary>
        [JsonProperty("desc")]
        public string Desc { get; set; }
    }
}
