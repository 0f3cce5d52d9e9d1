/*
 * Reads spot market metadata from the exchange's public REST endpoints and converts it into the
 * platform's models. GetMarkets and GetAllTickers each send one unsigned GET, parse the JSON into
 * a response type, and map every entry in Data to a Market or a MarketTicker tagged with the
 * owning account's Id. GetProps sends no request and only reports which order features the adapter
 * lacks.
 */
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Okex.Models;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using RalroRel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Exchange.Okex.APIs;

public class ExchangeDataApi : Api, IExchangeDataApi
{
    //Constructor
    public ExchangeDataApi(ExchangeBase account) : base(account) { }

    //Interface Implementation
    public async Task<List<Market>> GetMarkets()
    {
        // The instType=SPOT query limits the listing to spot instruments.
        var client = new HttpClient($"{Endpoint}/api/v5/public/instruments?instType=SPOT", "GET");
        await SendUnsignedRequest(client);

        var instruments = Utils.ParseJsonObject<GetInstrumentsResponse>(client.ResponseText);
        List<Market> markets = [];
        foreach (var instrument in instruments.Data)
        {
            var market = new Market(instrument.BaseCcy.ToUpper(), instrument.QuoteCcy.ToUpper(), Account.Id);
            {
                // Symbols are upper-cased, and Symbol joins base and quote with no separator, so
                // btc and usdt give BTCUSDT. The precisions come from the lot size and the tick
                // size.
                var limits = new MarketLimitsInfo
                {
                    BaseSymbol = instrument.BaseCcy.ToUpper(),
                    QuoteSymbol = instrument.QuoteCcy.ToUpper(),
                    Symbol = $"{instrument.BaseCcy.ToUpper()}{instrument.QuoteCcy.ToUpper()}",

                    MinLotSize = instrument.MinSz.ToNullable<decimal>(),
                    LotPrecision = Utils.GetPrecision(instrument.LotSz.ToNullable<decimal>()),
                    PricePrecision = Utils.GetPrecision(instrument.TickSz.ToNullable<decimal>())
                };
                market.Limits = limits;
            }
            markets.Add(market);
        }

        return markets;
    }

    public async Task<ExchangeProps> GetProps()
    {
        var props = ExchangeProps.Create();
        props.GettingAllOpenOrdersSupported = false;
        props.CancellingOrdersOnMarketSupported = false;
        props.CancellingAllOrdersSupported = false;
        props.Has24HrPriceChangeInfo = false;

        // The props are built synchronously, so the result is wrapped in a completed task.
        return await Task.FromResult(props);
    }

    public async Task<List<MarketTicker>> GetAllTickers(List<Market> markets)
    {
        var client = new HttpClient($"{Endpoint}/api/v5/market/tickers?instType=SPOT", "GET");
        await SendUnsignedRequest(client);

        var infos = Utils.ParseJsonObject<GetTickersResponse>(client.ResponseText);
        List<MarketTicker> tickers = [];
        foreach (var info in infos.Data)
        {
            // Instrument ids are split on the hyphen, so BTC-USDT gives base BTC and quote USDT,
            // while RawSymbol keeps the full hyphenated id.
            string[] splitted = info.InstId.ToUpper().Split('-');
            MarketTicker ticker = new()
            {
                ExchangeId = Account.Id,
                Price = Convert.ToDecimal(info.Last),
                Volume = Convert.ToDecimal(info.VolCcy24h),
                Low = Convert.ToDecimal(info.Low24h),
                High = Convert.ToDecimal(info.High24h),
                BaseSymbol = splitted[0].ToUpper(),
                QuoteSymbol = splitted[1].ToUpper(),
                RawSymbol = info.InstId.ToUpper()
            };
            tickers.Add(ticker);
        }

        return tickers;
    }
}
