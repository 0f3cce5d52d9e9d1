/*
 * Fetches the exchange's symbol list and ticker snapshot with unsigned GET requests and turns them
 * into the platform's Market and MarketTicker models, each stamped with the account Id. GetMarkets
 * keeps only tradable markets and fills their size limits and precisions. GetAllTickers takes base
 * and quote from each dash-separated symbol. GetProps makes no request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common.Constants;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using RalroRel;

namespace Ixvanix.Exchange.KuCoin.APIs
{
    public class ExchangeDataApi : Api, IExchangeDataApi
    {
        public ExchangeDataApi(ExchangeBase account) : base(account) { }

        public async Task<List<Market>> GetMarkets()
        {
            var url = $"{Endpoint}/api/v2/symbols";
            var client = new HttpClient(url, Constant.HttpMethod.GET);

            await SendUnsignedRequest(client);

            // The JSON is read from client.ResponseText, which SendUnsignedRequest fills once it
            // completes.
            var result = Utils.ParseJsonObject<Models.SymbolsResponse>(client.ResponseText);
            var output = new List<Market>();

            foreach (var market in result.Data)
            {
                var exchangeMarket = new Market(market.BaseCurrency.ToUpper(), market.QuoteCurrency.ToUpper(), Account.Id);

                // Markets with EnableTrading false are left out of the result entirely, rather
                // than returned without limits.
                if (market.EnableTrading)
                {
                    // Symbol joins base and quote with no separator, so "btc" and "usdt" give
                    // "BTCUSDT". Both precisions are derived from the price and base increments.
                    exchangeMarket.Limits = new MarketLimitsInfo
                    {
                        BaseSymbol = market.BaseCurrency.ToUpper(),
                        QuoteSymbol = market.QuoteCurrency.ToUpper(),
                        Symbol = market.BaseCurrency.ToUpper() + market.QuoteCurrency.ToUpper(),
                        MaxLotSize = market.BaseMaxSize.ToNullable<decimal>(),
                        MinLotSize = market.BaseMinSize.ToNullable<decimal>(),
                        MaxTradeSize = market.QuoteMaxSize.ToNullable<decimal>(),
                        MinTradeSize = market.QuoteMinSize.ToNullable<decimal>(),
                        PricePrecision = Utils.GetPrecision(market.PriceIncrement.ToNullable<decimal>()),
                        LotPrecision = Utils.GetPrecision(market.BaseIncrement.ToNullable<decimal>())
                    };

                    output.Add(exchangeMarket);
                }
            }

            return output;
        }

        public async Task<ExchangeProps> GetProps()
        {
            // No request is made here; the value is only wrapped in a completed task.
            return await Task.FromResult(ExchangeProps.Create());
        }

        public async Task<List<MarketTicker>> GetAllTickers(List<Market> markets)
        {
            var url = $"{Endpoint}/api/v1/market/allTickers";
            var client = new HttpClient(url, Constant.HttpMethod.GET);

            await SendUnsignedRequest(client);

            var result = Utils.ParseJsonObject<Models.TickersResponse>(client.ResponseText);

            var output = new List<MarketTicker>();
            foreach (var ticker in result.Data.Tickers)
            {
                // Symbols are expected in BASE-QUOTE form, so "btc-usdt" splits into "BTC" and
                // "USDT".
                var split = ticker.Symbol.ToUpper().Split('-');

                // ChangeRate is scaled by 100, so 0.0125 becomes a Change of 1.25. Volume comes
                // from VolValue.
                output.Add(new MarketTicker
                {
                    ExchangeId = Account.Id,
                    Volume = Convert.ToDecimal(ticker.VolValue),
                    Change = Convert.ToDecimal(ticker.ChangeRate) * 100,
                    Price = Convert.ToDecimal(ticker.Last),
                    Low = Convert.ToDecimal(ticker.Low),
                    High = Convert.ToDecimal(ticker.High),
                    BaseSymbol = split[0].ToUpper(),
                    QuoteSymbol = split[1].ToUpper(),
                    RawSymbol = ticker.Symbol.ToUpper()
                });
            }

            return output;
        }
    }
}
