/*
 * Turns the exchange's public asset-pair and ticker responses into the shared Market and
 * MarketTicker models, and reports which trading features the adapter supports. GetMarkets stores
 * each market's RawSymbol as the upper-cased pair key from the response. GetAllTickers matches
 * ticker keys against that same RawSymbol, so it should be given markets built by GetMarkets. Both
 * requests go unsigned to the public endpoint inherited from Api.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Kraken.Models;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using RalroRel;
using Newtonsoft.Json.Linq;

namespace Ixvanix.Exchange.Kraken.APIs
{
    public class ExchangeDataApi : Api, IExchangeDataApi
    {
        public ExchangeDataApi(ExchangeBase account) : base(account)
        {
        }

        /// <summary>
        /// Each child of result is a property whose name is the pair key and whose value holds the
        /// pair details; every property that is not skipped yields one Market with its limits.
        /// </summary>
        public async Task<List<Market>> GetMarkets()
        {
            var client = new HttpClient(PublicEndpoint + "/AssetPairs", "GET");

            await SendUnsignedRequest(client);

            var data = JObject.Parse(client.ResponseText);
            var markets = new List<Market>();

            foreach (var property in data["result"].Children())
            {
                var pairJson = property.First;
                var info = Utils.ParseJsonObject<TradePairInfo>(pairJson.ToString());
                // Pairs whose alternate name ends in .d are dropped and never reach the result.
                if (info.Altname.EndsWith(".d"))
                {
                    continue;
                }

                // The websocket name must contain a slash, or pieces[1] throws; for example
                // XBT/USD gives base XBT and quote USD before symbol conversion.
                var pieces = info.Wsname.Split(new[] { '/' });
                var market = new Market(pieces[0].ToGeneralSymbol(), pieces[1].ToGeneralSymbol(), Account.Id)
                {
                    OriginalBaseSymbol = pieces[0],
                    OriginalQuoteSymbol = pieces[1],
                    RawSymbol = ((JProperty)property).Name.ToUpper()
                };
                var limitInfo = new MarketLimitsInfo
                {
                    BaseSymbol = market.BaseSymbol,
                    QuoteSymbol = market.QuoteSymbol,
                    Symbol = market.Symbol,
                    LotPrecision = info.LotDecimals,
                    MinLotSize = info.Ordermin.ToNullable<decimal>(),
                    PricePrecision = info.PairDecimals
                };
                market.Limits = limitInfo;

                markets.Add(market);
            }

            return markets;
        }

        /// <summary>
        /// Returns a fixed set of capability flags, with nothing awaited, so the task is already
        /// completed.
        /// </summary>
        public Task<ExchangeProps> GetProps()
        {
            var props = ExchangeProps.Create();
            props.InOrderAssetsAvailable = false;
            props.CancellingAllOrdersSupported = false;
            props.CancellingOrdersOnMarketSupported = false;
            props.Has24HrPriceChangeInfo = false;
            props.MarketOrderSupport = MarketOrderSupportMode.OrderPlaceOnly;
            props.GettingAllOpenOrdersSupported = false;

            return Task.FromResult(props);
        }

        public async Task<List<MarketTicker>> GetAllTickers(List<Market> markets)
        {
            var client = new HttpClient(PublicEndpoint + "/Ticker", "GET");

            await SendUnsignedRequest(client);

            var data = JObject.Parse(client.ResponseText);
            var tickers = new List<MarketTicker>();

            var jProps = data["result"].Children().OfType<JProperty>();

            foreach (var jProp in jProps)
            {
                var tickerObject = Utils.ParseJsonObject<TickerObject>(jProp.First.ToString());
                // Matching uses the upper-cased key, the same form GetMarkets stores; tickers with
                // no matching market are skipped, and SingleOrDefault throws if two markets share
                // the key.
                var market = markets.SingleOrDefault(m => m.RawSymbol == jProp.Name.ToUpper());

                if (market != null)
                {
                    var ticker = new MarketTicker
                    {
                        ExchangeId = Account.Id,
                        Price = Convert.ToDecimal(tickerObject.LastTrade[0]),
                        Volume = Convert.ToDecimal(tickerObject.Volume[1]) * Convert.ToDecimal(tickerObject.AveragePrice[1]),
                        Low = Convert.ToDecimal(tickerObject.Low[0]),
                        High = Convert.ToDecimal(tickerObject.High[0]),
                        BaseSymbol = market.BaseSymbol.ToUpper(),
                        QuoteSymbol = market.QuoteSymbol.ToUpper(),
                        RawSymbol = jProp.Name.ToUpper()
                    };

                    tickers.Add(ticker);
                }
            }

            return tickers;
        }
    }
}
