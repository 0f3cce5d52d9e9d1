/*
 * A named block of content serialized under lowercase JSON keys. ToString shows the name, or an
 * empty string when Name is null.
 */
using System;
using Newtonsoft.Json;

namespace Ixvanix.Models.Models.Chart
{
    public class StudiesTemplate
    {
        public StudiesTemplate()
        {

        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        public override string ToString()
        {
            return Name ?? String.Empty;
        }
    }
}
