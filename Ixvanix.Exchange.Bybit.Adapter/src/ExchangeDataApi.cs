/*
 * Reads public market data from the exchange's REST API without request signing and maps it into
 * the application's shared models. GetMarkets fetches the instrument list for the configured
 * Category and turns each instrument into a Market with trading limits. GetAllTickers fetches
 * 24-hour tickers and keeps only those matching a market passed in by the caller. GetProps returns
 * fixed capability flags. The classes after the API class are the JSON shapes the responses are
 * parsed into, with numeric values kept as strings and converted when used.
 */
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Bybit.Helper;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using RalroRel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixvanix.Exchange.Bybit.APIs
{
	public class ExchangeDataApi : Api, IExchangeDataApi, IExchangeBaseApi
	{
		public ExchangeDataApi(ExchangeBase account) : base(account) {}

		#region Market Data
		public virtual async Task<List<Ixvanix.Models.Models.Market>> GetMarkets()
		{
			// The URL is Endpoint, then the instruments path, then Category appended directly, so
			// Category must supply any query text the path needs.
			var client = new HttpClient($"{Endpoint}{Enums.EndPoints.INSTRUMENTS.DisplayName()}{Category}", HttpMethods.GET);

			await SendUnsignedRequest(client);

			var markets = Utils.ParseJsonObject<GetMarketsResponseV5>(client.ResponseText);

			var ret = new List<Ixvanix.Models.Models.Market>();

			foreach (var market in markets.Result.List)
			{
				// Base and quote are upper-cased for the Market itself, while the Limits below
				// keep the exchange's own casing.
				var currentMarket = new Ixvanix.Models.Models.Market(market.BaseCoin.ToUpper(), market.QuoteCoin.ToUpper(), Account.Id);

				// PricePrecision comes from the tick size through GetPrecision; LotPrecision uses
				// BasePrecision and falls back to QtyStep only when BasePrecision is null, and a
				// missing filter passes null to GetPrecision.
				currentMarket.Limits = new MarketLimitsInfo
				{
					BaseSymbol = market.BaseCoin,
					QuoteSymbol = market.QuoteCoin,
					Symbol = $"{market.BaseCoin}{market.QuoteCoin}",
					MinLotSize = market.LotSizeFilter?.MinOrderQty?.ToNullable<decimal>(),
					MaxLotSize = market.LotSizeFilter?.MaxOrderQty?.ToNullable<decimal>(),
					MaxTradeSize = market.LotSizeFilter?.MaxOrderAmt?.ToNullable<decimal>(),
					MinTradeSize = market.LotSizeFilter?.MinOrderAmt?.ToNullable<decimal>(),
					PricePrecision = (market.PriceFilter?.TickSize?.ToNullable<decimal>()).GetPrecision(),
					LotPrecision = ((market.LotSizeFilter?.BasePrecision ?? market.LotSizeFilter?.QtyStep)?.ToNullable<decimal>()).GetPrecision()
				};

				ret.Add(currentMarket);
			}
			return ret;
		}

		public async Task<ExchangeProps> GetProps()
		{
			var ret = ExchangeProps.Create();
			// Each flag is constant and no request is made; the result is only wrapped in a
			// completed task.
			ret.Has24HrPriceChangeInfo = true;
			ret.SplitsBaseAndQuoteSymbol = false;
			ret.CancellingAllOrdersSupported = false;
			ret.MarketOrderSupport = MarketOrderSupportMode.Both;
			return await Task.FromResult(ret);
		}

		public virtual async Task<List<MarketTicker>> GetAllTickers(List<Ixvanix.Models.Models.Market> markets)
		{
			var client = new HttpClient($"{Endpoint}{Enums.EndPoints.TICKERS.DisplayName()}{Category}", HttpMethods.GET);

			await SendUnsignedRequest(client);

			var tickers = Utils.ParseJsonObject<GetTickersResponseV5>(client.ResponseText);

			var ret = new List<MarketTicker>();

			foreach (var ticker in tickers.Result.List)
			{
				// Each market's base and quote are concatenated to rebuild the ticker symbol, so
				// BTC with USDT matches "BTCUSDT"; the markets list is scanned once for each
				// ticker.
				var market = markets.FirstOrDefault(x => x.BaseSymbol + x.QuoteSymbol == ticker.Symbol);
				// Tickers with no matching market are dropped from the result.
				if(market is not null)
				{
					// Price24hPcnt is a fraction, so 0.0125 becomes a Change of 1.25, and a
					// missing value becomes 0. Volume is taken from the 24-hour turnover field.
					ret.Add(new MarketTicker
					{
						ExchangeId = Account.Id,
						Change = (ticker.Price24hPcnt?.ToNullable<decimal>()).GetValueOrDefault() * 100,
						Price = ticker.LastPrice?.ToNullable<decimal>(),
						Volume = ticker.Turnover24h?.ToNullable<decimal>(),
						Low = ticker.LowPrice24h?.ToNullable<decimal>(),
						High = ticker.HighPrice24h?.ToNullable<decimal>(),
						RawSymbol = ticker.Symbol.ToUpper(),
						BaseSymbol = market.BaseSymbol,
						QuoteSymbol = market.QuoteSymbol
					});
				}
			}

			return ret;
		}
		#endregion
	}

	public class GetKlinesResponseV5
	{
		public GetKlinesResultV5 Result { get; set; }
	}

	public class GetKlinesResultV5
	{
		public string Symbol { get; set; }
		public string Category { get; set; }
		/// <summary>
		/// Each inner list is one kline row whose values are kept as strings in positional order.
		/// </summary>
		public List<List<string>> List { get; set; }
	}

	public class GetMarketsResponseV5
	{
		public GetMarketsResultV5 Result { get; set; }
	}

	public class GetMarketsResultV5
	{
		public List<InstrumentInfoV5> List { get; set; }
		public string Category { get; set; }
	}

	public class GetTickersResponseV5
	{
		public GetTickersResultV5 Result { get; set; }
	}

	public class GetTickersResultV5
	{
		public List<TickerV5> List { get; set; }
		public string Category { get; set; }
	}

	public class InstrumentInfoV5
	{
		public string Symbol { get; set; }
		public string BaseCoin { get; set; }
		public string QuoteCoin { get; set; }
		public string Innovation { get; set; }
		public string Status { get; set; }
		public string MarginTrading { get; set; }
		public LotSizeFilterV5 LotSizeFilter { get; set; }
		public PriceFilterV5 PriceFilter { get; set; }
	}

	public class LotSizeFilterV5
	{
		/// <summary>
		/// All limits arrive as strings and are converted with ToNullable&lt;decimal&gt; in
		/// GetMarkets.
		/// </summary>
		public string BasePrecision { get; set; }
		public string QuotePrecision { get; set; }
		public string MinOrderQty { get; set; }
		public string MaxOrderQty { get; set; }
		public string MinOrderAmt { get; set; }
		public string MaxOrderAmt { get; set; }
		public string QtyStep { get; set; }
	}
}
