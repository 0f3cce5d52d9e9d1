using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Xunit;

namespace QualaFen.Tests.Exchanges
{
    /// <summary>
    /// Poloniex, Kraken and KuCoin plug-ins against the stand-in: markets, tickers, hourly candles for a range,
    /// a live 1-minute candle, and an exchange-reported error.
    /// </summary>
    [Collection("StandInExchange")]
    public class PoloniexKrakenKuCoinTests
    {
        private readonly StandInExchange _ex;
        public PoloniexKrakenKuCoinTests(StandInExchange ex) => _ex = ex;

        // BTCUSDT minutes of the data file: time (s), open, high, low, close.
        private (long T, decimal O, decimal H, decimal L, decimal C)[] Minutes() => File.ReadLines(_ex.DataFile)
            .Where(l => l.StartsWith("BTCUSDT,")).Select(l => l.Split(','))
            .Select(f => (long.Parse(f[3]), decimal.Parse(f[4]), decimal.Parse(f[5]), decimal.Parse(f[6]), decimal.Parse(f[7]))).ToArray();

        [Theory]
        [InlineData("Ixvanix.Exchange.Poloniex.Account", "MINUTE_1")]
        [InlineData("Ixvanix.Exchange.Kraken.Account", "1")]
        [InlineData("Ixvanix.Exchange.KuCoin.Account", "1min")]
        public async Task MarketsTickersCandlesAndLiveUpdate(string accountType, string nativeMinute)
        {
            var account = _ex.Account(accountType);
            var data = _ex.Apis.Get<IExchangeDataApi>(account);
            var candles = _ex.Apis.Get<IMarketDataApi>(account);
            var minutes = Minutes();
            // The name checked is the third dot-separated part of the type name, the word between
            // Exchange and Account.
            var name = accountType.Split('.')[2];
            Assert.Equal(new[] { name, name }, new[] { account.GetName(), (await _ex.Apis.Get<IAccountApi>(account).GetPublicInfo()).Name });

            var markets = await data.GetMarkets();
            var btc = markets.Single(m => m.Symbol == "BTCUSDT");
            Assert.Equal(3, markets.Count);
            Assert.Equal(2, btc.Limits.PricePrecision);

            // Matched by base and quote symbol, so the ticker's symbol format does not matter.
            var ticker = (await data.GetAllTickers(markets)).Single(t => t.BaseSymbol == "BTC" && t.QuoteSymbol == "USDT");
            Assert.Equal(minutes.Last().C, ticker.Price);

            // The range starts ten hours before the last hour boundary: if the last minute is
            // 50000, it ends at 46800, so from = 10800 and to = 28800.
            long from = minutes.Last().T / 3600 * 3600 - 10 * 3600, to = from + 5 * 3600;
            var bars = await candles.GetBars(btc, from, to, "60");
            // Both ends are included, so five hours give six bars.
            Assert.Equal(Enumerable.Range(0, 6).Select(i => (long?)(from + i * 3600)), bars.Time);
            // Only the first hour is rebuilt from the minutes and compared.
            var hour = minutes.Where(m => m.T >= from && m.T < from + 3600).ToArray();
            Assert.Equal(new decimal?[] { hour.First().O, hour.Max(m => m.H), hour.Min(m => m.L), hour.Last().C },
                new[] { bars.Open[0], bars.High[0], bars.Low[0], bars.Close[0] });

            // The handler is subscribed before the action runs, so the first update after
            // subscribing is caught.
            var update = await _ex.NextCandleUpdate(account, () => candles.SubscribeForBarsUpdate(btc, "1"));
            Assert.Equal(("BTCUSDT", nativeMinute, minutes.Last().T * 1000, minutes.Last().C),
                (update.MarketSymbol, update.OriginalResolution, update.TimeStamp, update.Close));
        }

        [Theory]
        [InlineData("Ixvanix.Exchange.Kraken.Account")]
        [InlineData("Ixvanix.Exchange.KuCoin.Account")]
        public async Task ExchangeErrorInAnOkResponseThrows(string accountType)
        {
            var account = _ex.Account(accountType);
            var candles = _ex.Apis.Get<IMarketDataApi>(account);
            await Assert.ThrowsAsync<WebException>(() => candles.GetBars(new Market("NOPE", "USDT", account.Id), 0, 3600, "60"));
        }
    }
}
