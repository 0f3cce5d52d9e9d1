/*
 * Builds the screener list from the exchange's markets, narrowed to one quote symbol. Each market
 * gets its ticker by market id, and the list goes with the user's screener settings to
 * QuickChartPresets for the preset's ordering. Presets are offered per exchange and filtered by
 * its properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Models.Models;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Markets.Misc;
using Ixvanix.Services.Markets.Services;

namespace Ixvanix.Misc.Services
{
    /// <summary>
    /// Screener: the markets of one quote symbol on an exchange, with their tickers, ranked by a
    /// QuickChartPresets code; presets needing 24 h change data only where the exchange gives it.
    /// </summary>
    public class ScreenerService : IScreenerService
    {
        private readonly IMarketService _marketService;
        private readonly ITickerRequestService _tickerRequests;
        private readonly IExchangeRequestsService _exchangeRequests;
        private readonly ISettingService _settingService;

        public ScreenerService(IMarketService marketService, ITickerRequestService tickerRequests,
            IExchangeRequestsService exchangeRequests, ISettingService settingService)
        {
            _marketService = marketService;
            _tickerRequests = tickerRequests;
            _exchangeRequests = exchangeRequests;
            _settingService = settingService;
        }

        public async Task<List<Market>> Get(string exchangeId, string quoteSymbol, string presetCode)
        {
            // A null quoteSymbol keeps every market of the exchange.
            var markets = (await _marketService.GetMarkets(exchangeId)).Where(x => quoteSymbol == null || x.QuoteSymbol == quoteSymbol).ToList();
            var tickers = await _tickerRequests.GetAll(exchangeId);
            foreach (var market in markets)
                market.Ticker = tickers?.FirstOrDefault(x => x.MarketId == market.Id);

            return QuickChartPresets.GetResults(presetCode, markets, _settingService.GetSettings<SettingsScreener>());
        }

        public async Task<List<ScreenerPreset>> GetPresets(string exchangeId, string quoteSymbol)
        {
            var props = await _exchangeRequests.GetProps(exchangeId);
            // A preset that needs 24 h change data is kept only when the exchange reports that
            // data; quoteSymbol plays no part in this.
            return QuickChartPresets.GetPresets().Where(x => !x.Requires24HrChange || props.Has24HrPriceChangeInfo).ToList();
        }
    }
}
