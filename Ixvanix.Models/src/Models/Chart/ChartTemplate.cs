/*
 * A saved chart template: an id, a timestamp, a name and serialized content tied to a symbol and a
 * resolution, with a JSON name set on each property.
 */
using System;
using Newtonsoft.Json;

namespace Ixvanix.Models.Models.Chart
{
    public class ChartTemplate
    {
        public ChartTemplate()
        {

        }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("timestamp")]
        public long TimeStamp { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        [JsonProperty("resolution")]
        public string Resolution { get; set; }

        /// <summary>
        /// Returns an empty string for a null Name, so display code never receives null.
        /// </summary>
        public override string ToString()
        {
            return Name ?? String.Empty;
        }
    }
}
