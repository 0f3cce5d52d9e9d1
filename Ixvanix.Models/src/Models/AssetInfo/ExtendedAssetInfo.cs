/*
 * Carries market figures for one asset: rank, market cap, supplies, genesis date and links. The
 * numbers are nullable, so a missing value stays distinct from zero.
 */
using System;
using System.Collections.Generic;

namespace Ixvanix.Models.Models.AssetInfo
{
    [Serializable]
    public class ExtendedAssetInfo
    {
        public ExtendedAssetInfo()
        {
        }
        public int? Rank { get; set; }
        public string Symbol { get; set; }
        public double? MarketCap;
        public long? TotalSupply { get; set; }
        public long? CirculatingSupply { get; set; }
        public string GenesisDate { get; set; }
        public List<AssetLink> Links { get; set; }
    }
}
