/*
 * Pulls exchange-wide data over unsigned REST GETs and maps it into the shared models. GetMarkets
 * turns raw market info into Market objects with trading limits, and skips markets that are not
 * yet visible or not in the "NORMAL" state. GetAllTickers turns 24-hour ticker rows into
 * MarketTicker objects. GetProps makes no request and returns fixed capability flags. Each request
 * method sends its request through the Api base class and parses client.ResponseText only after
 * the await finishes.
 */
using RalroRel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Poloniex.Models;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WebSocket;

namespace Ixvanix.Exchange.Poloniex.APIs
{
    public class ExchangeDataApi : Api, IExchangeDataApi
    {
        public ExchangeDataApi(ExchangeBase account) : base(account)
        {
        }

        public async Task<List<Market>> GetMarkets()
        {
            var client = new HttpClient($"{Endpoint}/markets", HttpVerbs.Get);

            // No signing is needed for public market data, so the request goes out without
            // credentials.
            await SendUnsignedRequest(client);

            var markets = new List<Market>();
            var allMarkets = Utils.ParseJsonArray<MarketInfo>(client.ResponseText);

            // VisibleStartTime is compared against this millisecond timestamp, so both sides must
            // use the same unit.
            var now = DateUtils.GetTimestampInMiliseconds();
            foreach (var market in allMarkets)
            {
                // A market whose visible start is now or later, or whose state is anything other
                // than "NORMAL", never reaches the result list.
                if (market.VisibleStartTime >= now || market.State != "NORMAL")
                    continue;

                // Currency names are upper-cased here and in the limits below, so Symbol,
                // BaseSymbol and QuoteSymbol agree in case.
                var marketObj = new Market(market.BaseCurrencyName.ToUpper(), market.QuoteCurrencyName.ToUpper(), Account.Id);
                var limits = new MarketLimitsInfo()
                {
                    Symbol = marketObj.Symbol,
                    BaseSymbol = market.BaseCurrencyName.ToUpper(),
                    QuoteSymbol = market.QuoteCurrencyName.ToUpper(),
                    LotPrecision = market.SymbolTradeLimit.QuantityScale,
                    PricePrecision = market.SymbolTradeLimit.PriceScale,
                    MinTradeSize = decimal.Parse(market.SymbolTradeLimit.MinAmount),
                    MinLotSize = decimal.Parse(market.SymbolTradeLimit.MinQuantity),
                };

                marketObj.Limits = limits;
                markets.Add(marketObj);
            }

            return markets;
        }

        public async Task<ExchangeProps> GetProps()
        {
            var props = ExchangeProps.Create();

            // These flags are constants, so every call returns the same capabilities.
            props.CancellingOrdersOnMarketSupported = false;
            props.CancellingAllOrdersSupported = false;
            props.SetPricePrecisionInfoMarketData = true;
            props.MarketOrderSupport = MarketOrderSupportMode.BaseAndQuote;

            // Task.FromResult wraps the ready value so the method fits the async interface.
            return await Task.FromResult(props);
        }

        public async Task<List<MarketTicker>> GetAllTickers(List<Market> markets)
        {
            var client = new HttpClient($"{Endpoint}/markets/ticker24h", HttpVerbs.Get);

            await SendUnsignedRequest(client);

            var tickers = new List<MarketTicker>();
            var allTickers = Utils.ParseJsonArray<TickerInfo>(client.ResponseText);

            foreach (var item in allTickers)
            {
                var tickerItem = new MarketTicker
                {
                    ExchangeId = Account.Id,
                    Change = Convert.ToDecimal(item.DailyChange) * 100,
                    Price = Convert.ToDecimal(item.Close),
                    Volume = item.Amount == "0" ? (decimal?)null : Convert.ToDecimal(item.Amount),
                    High = Convert.ToDecimal(item.High),
                    Low = Convert.ToDecimal(item.Low),
                    BaseSymbol = item.Symbol.Split('_')[0].ToUpper(),
                    QuoteSymbol = item.Symbol.Split('_')[1].ToUpper(),
                    RawSymbol = item.Symbol,
                };

                tickers.Add(tickerItem);
            }

            return tickers;
        }
    }
}
