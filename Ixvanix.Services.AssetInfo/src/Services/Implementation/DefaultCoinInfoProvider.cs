/*
 * Fetches coin data over HTTP from addresses built out of CoinGeckoConstants and maps the parsed
 * JSON into shared models. GetAllCoinsInfo puts a timestamp held by the cache service into the
 * list request. GetAssetInfo requests one coin's details and copies its supply, rank, genesis date
 * and USD market cap into an ExtendedAssetInfo.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Services.AssetInfo.Models;
using Ixvanix.Services.AssetInfo.Models.CoinGecko;
using Microsoft.Extensions.Logging;
using RalroRel;
using Ixvanix.Common.Helpers;

namespace Ixvanix.Services.AssetInfo.Services.Implementation
{
    public class DefaultCoinInfoProvider : ICoinInfoProvider
    {
        private readonly ILogger<DefaultCoinInfoProvider> _logger;
        private readonly ICacheService _cacheService;

        public DefaultCoinInfoProvider(ILogger<DefaultCoinInfoProvider> logger, ICacheService cacheService)
        {
            _logger = logger;
            _cacheService = cacheService;
        }

        public string ProviderName => CoinGeckoConstants.ProviderName;

        public async Task<List<CoinInfo>> GetAllCoinsInfo()
        {
            // The value from GetCoinListTimestamp is formatted into the coin list request, and a successful
            // response stores the returned timestamp back with SetCoinListTimestamp.
            var apiUrl = CoinGeckoConstants.ApiUrl + string.Format(CoinGeckoConstants.GetCoinsUrl, _cacheService.GetCoinListTimestamp());
            var httpClient = new HttpClient(apiUrl, CoinGeckoConstants.MethodGet);
            await httpClient.GetResponseAsync(true);

            var response = Utils.ParseJsonObject<GetCoinListResponse>(httpClient.ResponseText);
            // The timestamp is saved only when the list is non-null. Otherwise the next request
            // reuses the previous one.
            if (response.Items != null)
            {
                _cacheService.SetCoinListTimestamp(response.Timestamp);
            }

            return response.Items;
        }

        public async Task<ExtendedAssetInfo> GetAssetInfo(string id)
        {
            var httpClient = new HttpClient(CoinGeckoConstants.ApiUrl + CoinGeckoConstants.GetCoinUrl + id + CoinGeckoConstants.GetCoinQuery, CoinGeckoConstants.MethodGet);
            await httpClient.GetResponseAsync(true);

            var coinGeckoInfo = Utils.ParseJsonObjectWithIgnoringError<CoinGeckoAssetInfo>(httpClient.ResponseText);
            var assetInfo = new ExtendedAssetInfo();
            // When MarketData is absent, both supply values keep their defaults.
            if (coinGeckoInfo.MarketData != null)
                assetInfo.TotalSupply = coinGeckoInfo.MarketData.TotalSupply;
            // A total supply of zero is stored as null. For example, a reported 0 becomes null,
            // while 21000000 is kept.
            if (assetInfo.TotalSupply == 0)
                assetInfo.TotalSupply = null;
            assetInfo.Rank = coinGeckoInfo.MarketCapRank;
            if (coinGeckoInfo.MarketData != null)
                assetInfo.CirculatingSupply = coinGeckoInfo.MarketData.CirculatingSupply;
            assetInfo.GenesisDate = coinGeckoInfo.GenesisDate;
            // MarketCap stays null when either the market data or its USD figure is missing.
            assetInfo.MarketCap = coinGeckoInfo.MarketData?.MarketCap?.Usd;
            // Links is always set to an empty list, never left null.
            assetInfo.Links = new List<AssetLink>();            

            return assetInfo;
        }
    }
}
