/*
 * Keeps a cache of coins for one provider and answers lookups from it. Update and
 * InitFromStaticFile fill the cache. Update uses the provider's live list, and InitFromStaticFile
 * uses a JSON resource embedded in the assembly. GetCoinInfo and GetAllInfos only read the cache.
 * GetExtendedInfo resolves a symbol to a cached coin. On a cache miss it fetches that coin's
 * extended details by id and stores them, and a semaphore lets at most one such fetch run at a
 * time.
 */
using Ixvanix.Common;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Services.AssetInfo.Models;
using Ixvanix.Services.AssetInfo.Services;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Models.Models;
using Ixvanix.Common.Helpers;
using Ixvanix.Services.AssetInfo.Extensions;

namespace Ixvanix.Services.AssetInfo.Services.Implementation
{
    public class CoinInfoService : ICoinInfoService
    {
        private readonly ICoinInfoProvider _coinInfoProvider;
        private readonly ICacheService _cacheService;
        private readonly ITriggerService _triggerService;
        private readonly ILogger<CoinInfoService> _logger;

        /// <summary>
        /// Only one holder is allowed at a time. Because the class is registered as a single
        /// instance, this limit applies to every caller of GetExtendedInfo.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public CoinInfoService(ICoinInfoProvider coinInfoProvider, ICacheService cacheService, ITriggerService triggerService, ILogger<CoinInfoService> logger)
        {
            _coinInfoProvider = coinInfoProvider;
            _cacheService = cacheService;
            _triggerService = triggerService;
            _logger = logger;
        }

        public async Task Update()
        {
            var list = await _coinInfoProvider.GetAllCoinsInfo();
            if (list != null)
            {
                foreach (var info in list)
                {
                    // Only symbols not yet cached for this provider are written and announced. A
                    // repeated Update overwrites no existing entry and raises no trigger for coins
                    // already present.
                    if (_cacheService.GetCoinInfo(info.Symbol, _coinInfoProvider.ProviderName) == null)
                    {
                        _cacheService.SetCoinInfo(info, _coinInfoProvider.ProviderName);
                        await _triggerService.RaiseCoinInfoAdded(info.Symbol);
                    }                    
                }
            }
        }

        public Task<CoinInfo> GetCoinInfo(string symbol)
        {
            // A null symbol returns null without touching the cache.
            if (symbol == null)
                return Task.FromResult<CoinInfo>(null);
            else
                return Task.FromResult(_cacheService.GetCoinInfo(symbol, _coinInfoProvider.ProviderName));
        }

        public Task<List<CoinInfo>> GetAllInfos()
        {
            // Unlike GetCoinInfo, this read passes no provider name.
            return Task.FromResult(_cacheService.GetAllInfo());
        }

        public async Task<ExtendedAssetInfo> GetExtendedInfo(string symbol)
        {
            var coinInfo = await GetCoinInfo(symbol);
            if (coinInfo == null)
                return null;

            var extendedInfo = _cacheService.GetAssetInfo(coinInfo.Symbol);
            if (extendedInfo != null)
                return extendedInfo;

            // The cache is read again after the semaphore is taken. A caller that waited may find
            // the entry already stored by the one before it, so the same coin is not requested
            // twice.
            await _semaphore.WaitAsync();
            try
            {
                extendedInfo = _cacheService.GetAssetInfo(coinInfo.Symbol);
                if (extendedInfo != null)
                    return extendedInfo;

                // The provider is queried by the coin's Id, not its symbol. The result is then
                // given the symbol the caller passed before it is cached.
                extendedInfo = await _coinInfoProvider.GetAssetInfo(coinInfo.Id);
                extendedInfo.Symbol = symbol;
                _cacheService.SetAssetInfo(extendedInfo);

                return extendedInfo;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public Task InitFromStaticFile()
        {
            try
            {
                // If an entry for symbol BTC already exists for this provider, the cache counts as
                // seeded and the file is not read.
                if (_cacheService.GetCoinInfo("BTC", _coinInfoProvider.ProviderName) != null)
                    return Task.CompletedTask;

                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Ixvanix.Services.AssetInfo.Files.CoinList.json");
                // A missing resource gives a null stream, and then nothing is loaded.
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        var json = reader.ReadToEnd();
                        var infoList = Utils.ParseJsonObject<GetCoinListResponse>(json);

                        foreach (var info in infoList.Items)
                            _cacheService.SetCoinInfo(info, _coinInfoProvider.ProviderName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or parsing is logged as a warning and swallowed. The
                // method still returns a completed task and runs with no await.
                _logger.LogWarning(ex, "InitFromStaticFile() exception");
            }

            return Task.CompletedTask;
        }
    }
}
