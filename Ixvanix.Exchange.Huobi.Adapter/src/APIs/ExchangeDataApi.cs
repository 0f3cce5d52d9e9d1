/*
 * Fetches exchange-wide reference data through unsigned public REST calls: the tradable symbols
 * with their precision and order-size limits, the latest ticker for every symbol, and a fixed set
 * of capability flags. Each request builds a client on the shared endpoint and sends it unsigned.
 * It then parses the client's response text into a response model and maps each entry into the
 * common market or ticker type, tagged with the account id.
 */
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Huobi.Models;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using RalroRel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Exchange.Huobi.APIs
{
    public class ExchangeDataApi : Api, IExchangeDataApi
    {
        public ExchangeDataApi(ExchangeBase account) : base(account)
        {
        }

        public async Task<List<Market>> GetMarkets()
        {
            var client = new HttpClient($"{Endpoint}/v1/common/symbols", method: "GET");
            await SendUnsignedRequest(client);

            var response = client.ResponseText.ParseJsonObject<SymbolsInfoResponse>();
            var markets = new List<Market>();

            foreach (var symbol in response.Data)
            {
                // Symbols that are not online, or whose API trading is marked disabled, are
                // skipped; any other ApiTrading value passes.
                if (symbol.State != "online" || symbol.ApiTrading == "disabled") continue;

                var market = new Market(symbol.BaseCurrency.ToUpper(), symbol.QuoteCurrency.ToUpper(), Account.Id);

                // The combined symbol is the upper-cased base followed by the quote with no
                // separator, e.g. base btc and quote usdt give BTCUSDT.
                var limitsInfo = new MarketLimitsInfo
                {
                    BaseSymbol = symbol.BaseCurrency.ToUpper(),
                    QuoteSymbol = symbol.QuoteCurrency.ToUpper(),
                    Symbol = symbol.BaseCurrency.ToUpper() + symbol.QuoteCurrency.ToUpper(),
                    PricePrecision = symbol.PricePrecision,
                    LotPrecision = symbol.AmountPrecision,
                    MinLotSize = symbol.MinOrderAmt,
                    MaxLotSize = symbol.MaxOrderAmt,
                    MinTradeSize = symbol.MinOrderValue
                };

                market.Limits = limitsInfo;
                markets.Add(market);
            }

            return markets;
        }

        public async Task<ExchangeProps> GetProps()
        {
            // These flags say open orders cannot be fetched for all markets in one call, symbols
            // are not split into base and quote, and no 24-hour change is provided.
            var props = ExchangeProps.Create();
            props.GettingAllOpenOrdersSupported = false;
            props.SplitsBaseAndQuoteSymbol = false;
            props.Has24HrPriceChangeInfo = false;
            props.MarketOrderSupport = MarketOrderSupportMode.Both;

            // No I/O happens here; Task.FromResult only satisfies the async signature.
            return await Task.FromResult(props);
        }

        public async Task<List<MarketTicker>> GetAllTickers(List<Market> markets)
        {
            var client = new HttpClient($"{Endpoint}/market/tickers", method: "GET");
            await SendUnsignedRequest(client);

            var response = client.ResponseText.ParseJsonObject<TickersResponse>();

            var list = new List<MarketTicker>();

            // The markets argument is never read: every ticker the exchange returns is listed,
            // with the close price as the current price and the raw symbol upper-cased.
            foreach (var ticker in response.Data)
            {
                list.Add(new MarketTicker
                {
                    ExchangeId = Account.Id,
                    Price = ticker.Close,
                    Volume = ticker.Vol,
                    Low = ticker.Low,
                    High = ticker.High,
                    RawSymbol = ticker.Symbol.ToUpper()
                });
            }

            return list;
        }
    }
}
