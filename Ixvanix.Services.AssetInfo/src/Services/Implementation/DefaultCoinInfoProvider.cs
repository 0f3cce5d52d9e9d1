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
            // The value from GetDict is formatted into the coin list request, and a successful
            // response stores the returned timestamp back with SetDict.
            var apiUrl = CoinGeckoConstants.ApiUrl + string.Format(CoinGeckoConstants.GetCoinsUrl, _cacheService.GetDict());
            var ralroRel = new HttpClient(apiUrl, CoinGeckoConstants.MethodGet);
            await ralroRel.GetResponseAsync(true);

            var response = Utils.ParseJsonObject<GetCoinListResponse>(ralroRel.ResponseText);
            if (response.Items != null)
            {
                // The stored value is only advanced when the response carried items, so an empty
                // result repeats the same query next time.
                _cacheService.SetDict(response.Timestamp);
            }

            return response.Items;
        }

        public async Task<ExtendedAssetInfo> GetAssetInfo(string id)
        {
            var ralroRel = new HttpClient(CoinGeckoConstants.ApiUrl + CoinGeckoConstants.GetCoinUrl + id + CoinGeckoConstants.GetCoinUrl2, CoinGeckoConstants.MethodGet);
            await ralroRel.GetResponseAsync(true);

            // Parsed with the error-ignoring helper, so a bad response surfaces as missing fields
            // rather than a parse exception here.
            var coinGeckoInfo = Utils.ParseJsonObjectWithIgnoringError<CoinGeckoAssetInfo>(ralroRel.ResponseText);
            var nfoTask = new ExtendedAssetInfo();
            if (coinGeckoInfo.MarketData != null)
                nfoTask.TotalSupply = coinGeckoInfo.MarketData.TotalSupply;
            // A total supply of zero is stored as null, meaning unknown rather than none.
            if (nfoTask.TotalSupply == 0)
                nfoTask.TotalSupply = null;
            nfoTask.Rank = coinGeckoInfo.MarketCapRank;
            if (coinGeckoInfo.MarketData != null)
                nfoTask.CirculatingSupply = coinGeckoInfo.MarketData.CirculatingSupply;
            nfoTask.GenesisDate = coinGeckoInfo.GenesisDate;
            // Uses null-conditional access, so a missing market cap or USD value gives null.
            nfoTask.MarketCap = coinGeckoInfo.MarketData?.MarketCap?.Usd;
            nfoTask.Links = new List<AssetLink>();            

            return nfoTask;
        }
    }
}
