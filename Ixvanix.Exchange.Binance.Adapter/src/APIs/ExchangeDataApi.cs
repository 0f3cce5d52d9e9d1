/*
 * Fetches Binance exchange metadata and tickers over unsigned GET requests and maps them into the
 * platform's Market, MarketLimitsInfo, ExchangeProps and MarketTicker models. GetMarkets pulls the
 * exchange info, builds limits for every symbol through CreateLimits, then filters the symbols and
 * attaches the matching limits to each market it keeps. GetAllTickers parses a JSON array of
 * ticker objects into MarketTicker records. GetProps returns fixed capability flags, one of which
 * depends on the account's trading mode. Each request method reads the HttpClient's response text
 * only after SendUnsignedRequest has been awaited.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Binance.Models;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using RalroRel;

namespace Ixvanix.Exchange.Binance.APIs
{
    public class ExchangeDataApi : Api,IExchangeDataApi
    {
        public ExchangeDataApi(ExchangeBase account) : base(account) { }

        public async Task<List<Market>> GetMarkets()
        {
            var exchangeInfoUrl = $"{Endpoint}{BinanceConstants.EXCHANGE_INFO_URL}";
            var http = new HttpClient(exchangeInfoUrl, HttpMethod.GET);

            await this.SendUnsignedRequest(http);

            var response = http.ResponseText;

            Models.ExchangeInfo exchangeObject = Utils.ParseJsonObject<Models.ExchangeInfo>(response);

            var markets = new List<Market>();

            // Limits are built for every symbol, including ones the loop below skips, and are
            // matched back by the raw symbol string rather than by the upper-cased assets.
            var limits = CreateLimits(exchangeObject);

            foreach (SymbolInfo pair in exchangeObject.Symbols)
            {
                // In demo mode, symbols whose spot-trading flag is false are dropped. In every
                // mode, a symbol whose status differs from the trading constant is dropped.
                if (Account.TradingMode == TradingMode.Demo && pair.IsSpotTradingAllowed is false) continue;
                if (pair.Status != BinanceConstants.TRADING) continue;
                
                var market = new Market(pair.BaseAsset.ToUpper(),pair.QuoteAsset.ToUpper(), this.Account.Id);
                // FirstOrDefault leaves Limits null when no entry matches, and if a symbol appears
                // twice, the first entry wins.
                market.Limits = limits.FirstOrDefault(l => l.Symbol == pair.Symbol);
                
                markets.Add(market);
            }
            
            return markets;
        }

        public async Task<ExchangeProps> GetProps()
        {
            var props = ExchangeProps.Create();
            props.SplitsBaseAndQuoteSymbol = false;
            props.CancellingAllOrdersSupported = false;
            props.MarketOrderSupport = MarketOrderSupportMode.Both;
            // Only demo accounts report an all-market ticker stream.
            props.HasAllMarketTickerStream = Account.TradingMode == TradingMode.Demo;
            // Task.FromResult wraps the synchronously built value so the method keeps its async
            // signature.
            return await Task.FromResult(props);
        }

        public async Task<List<MarketTicker>> GetAllTickers(List<Market> markets)
        {
            var allTickersUrl = $"{Endpoint}{BinanceConstants.TICKER_URL}";
            var http = new HttpClient(allTickersUrl, HttpMethod.GET);
            
            await this.SendUnsignedRequest(http);

            var response = http.ResponseText;

            var tickersData = Utils.ParseJsonArray<TickerObject>(response);

            var tickers = new List<MarketTicker>();

            foreach (var tick in tickersData)
            {
                // A ticker is skipped only when both FirstId and LastId are -1, so a ticker with
                // just one of them at -1 is still kept.
                if (tick.FirstId == -1 && tick.LastId == -1) continue;
                
                tickers.Add(new MarketTicker
                {
                    ExchangeId = Account.Id,
                    Price =  tick.LastPrice.ToNullable<decimal>(),
                    Volume =  tick.QuoteVolume.ToNullable<decimal>(),
                    Change =  tick.PriceChangePercent.ToNullable<decimal>(),
                    Low =  tick.LowPrice.ToNullable<decimal>(),
                    High =  tick.HighPrice.ToNullable<decimal>(),
                    RawSymbol = tick.Symbol.ToUpper()
                });
            }

            return tickers;
        }

        private List<MarketLimitsInfo> CreateLimits(Models.ExchangeInfo res)
        {
            var limits = new List<MarketLimitsInfo>();
            foreach (var pair in res.Symbols)
            {
                // Filters are found by their type string. A missing filter yields null, and the
                // null-conditional chains below then turn every field derived from it into null
                // instead of throwing.
                var priceFilter = pair.Filters.FirstOrDefault(filter => filter.FilterType == "PRICE_FILTER");
                var lotSizeFilter = pair.Filters.FirstOrDefault(filter => filter.FilterType == "LOT_SIZE");
                var minNotionalFilter = pair.Filters.FirstOrDefault(filter => filter.FilterType == "MIN_NOTIONAL");
                var marketLotSizeFilter = pair.Filters.FirstOrDefault(filter => filter.FilterType == "MARKET_LOT_SIZE");
                
                // PricePrecision prefers the tick size and falls back to MinPrice when the tick
                // size is absent or does not convert. LotPrecision comes from MinQty. MinTradeSize
                // is taken from the minimum notional value, not from a quantity.
                var limit = new MarketLimitsInfo
                {
                    Symbol = pair.Symbol,
                    BaseSymbol = pair.BaseAsset,
                    QuoteSymbol = pair.QuoteAsset,
                    PricePrecision = (priceFilter?.TickSize?.ToNullable<decimal>() ?? priceFilter?.MinPrice?.ToNullable<decimal>()).GetPrecision(),
                    LotPrecision = (lotSizeFilter?.MinQty?.ToNullable<decimal>()).GetPrecision(),

                    MinLotSize = lotSizeFilter?.MinQty?.ToNullable<decimal>(),
                    MaxLotSize = lotSizeFilter?.MaxQty?.ToNullable<decimal>(),

                    MinPrice = priceFilter?.MinPrice?.ToNullable<decimal>(),
                    MaxPrice = priceFilter?.MaxPrice?.ToNullable<decimal>(),
                    
                    MaxMarketLotSize = marketLotSizeFilter?.MaxQty?.ToNullable<decimal>(),
                    MinMarketLotSize = marketLotSizeFilter?.MinQty?.ToNullable<decimal>(),
                    
                    MinTradeSize = minNotionalFilter?.MinNotional?.ToNullable<decimal>()
                };

                limits.Add(limit);
            }
            // The list holds one entry per symbol in the response, in response order, whatever its
            // status.
            return limits;
        }
    }
}
