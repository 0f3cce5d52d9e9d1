/*
 * Describes one coin by its ids, name, symbol and slug, and derives five web addresses by joining
 * StringTable fragments around Id, Slug or GeckoId.
 */
using System;
using Newtonsoft.Json;

namespace Ixvanix.Models.Models.AssetInfo
{
    [Serializable]
    public class CoinInfo
    {
        public CoinInfo()
        {
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public string Slug { get; set; }
        public string GeckoId { get; set; }

        /// <summary>
        /// The derived addresses are marked JsonIgnore, so they are rebuilt on every read instead
        /// of being serialized. A null Id joins as empty text, because C# string concatenation
        /// treats null as empty.
        /// </summary>
        [JsonIgnore]
        public string SmallImageUrl => StringTable.Get(134804868) + Id + StringTable.Get(134804803);
        [JsonIgnore]
        public string MediumImageUrl => StringTable.Get(134804814) + Id + StringTable.Get(134804803);
        [JsonIgnore]
        public string LargeImageUrl => StringTable.Get(134804741) + Id + StringTable.Get(134804803);
        [JsonIgnore]
        public string CoinMarketCapUrl => StringTable.Get(134804678) + Slug + StringTable.Get(134804626);
        [JsonIgnore]
        public string CoinGeckoUrl => StringTable.Get(134804634) + GeckoId;
    }
}
