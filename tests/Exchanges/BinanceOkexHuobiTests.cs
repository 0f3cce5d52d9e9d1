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
    /// Binance, OKX and Huobi plug-ins against the stand-in: markets, tickers, 5-minute candles for a range,
    /// a live 1-minute candle, and an exchange-reported error.
    /// </summary>
    [Collection("StandInExchange")]
    public class BinanceOkexHuobiTests
    {
        private readonly StandInExchange _ex;
        public BinanceOkexHuobiTests(StandInExchange ex) => _ex = ex;

        [Theory]
        [InlineData("Ixvanix.Exchange.Binance.Account", "1m")]
        [InlineData("Ixvanix.Exchange.Okex.Account", "1m")]
        [InlineData("Ixvanix.Exchange.Huobi.Account", "1min")]
        public async Task MarketsTickersCandlesAndLiveUpdate(string accountType, string nativeMinute)
        {
            var account = _ex.Account(accountType);
            var data = _ex.Apis.Get<IExchangeDataApi>(account);
            var candles = _ex.Apis.Get<IMarketDataApi>(account);
            // Fields 3 to 7 of each BTCUSDT row hold time in seconds, then open, high, low and
            // close.
            var minutes = File.ReadLines(_ex.DataFile).Where(l => l.StartsWith("BTCUSDT,")).Select(l => l.Split(','))
                .Select(f => (T: long.Parse(f[3]), O: decimal.Parse(f[4]), H: decimal.Parse(f[5]), L: decimal.Parse(f[6]), C: decimal.Parse(f[7]))).ToArray();

            var markets = await data.GetMarkets();
            var btc = markets.Single(m => m.Symbol == "BTCUSDT");
            Assert.Equal(3, markets.Count);
            Assert.Equal(2, btc.Limits.PricePrecision);

            // Dashes are removed before comparing, so a raw symbol written BTC-USDT also matches.
            var ticker = (await data.GetAllTickers(markets)).Single(t => t.RawSymbol.Replace("-", "") == "BTCUSDT");
            Assert.Equal(minutes.Last().C, ticker.Price);

            // The range starts two hours before the last 5-minute boundary: if the last minute is
            // 180120, it ends at 180000, so from = 172800 and to = 176400.
            long from = minutes.Last().T / 300 * 300 - 7200, to = from + 3600;
            var bars = await candles.GetBars(btc, from, to, "5");
            // Both ends are included, so the range holds 3600 / 300 + 1 = 13 bars.
            Assert.Equal(Enumerable.Range(0, 13).Select(i => (long?)(from + i * 300)), bars.Time);
            for (var i = 0; i < 13; i++)
            {
                // Each bar must match the minutes in its 300-second window: first open, highest
                // high, lowest low, last close.
                var bar = minutes.Where(m => m.T >= from + i * 300 && m.T < from + i * 300 + 300).ToArray();
                Assert.Equal(new decimal?[] { bar.First().O, bar.Max(m => m.H), bar.Min(m => m.L), bar.Last().C },
                    new[] { bars.Open[i], bars.High[i], bars.Low[i], bars.Close[i] });
            }

            // The subscription runs inside NextCandleUpdate, after the handler is listening, so
            // the first update can't be missed.
            var update = await _ex.NextCandleUpdate(account, () => candles.SubscribeForBarsUpdate(btc, "1"));
            // The update's time is in milliseconds, and the resolution is given in the exchange's
            // own notation passed in as nativeMinute.
            Assert.Equal(("BTCUSDT", nativeMinute, minutes.Last().T * 1000, minutes.Last().C),
                (update.MarketSymbol, update.OriginalResolution, update.TimeStamp, update.Close));
        }

        [Theory]
        [InlineData("Ixvanix.Exchange.Okex.Account")]
        [InlineData("Ixvanix.Exchange.Huobi.Account")]
        public async Task ExchangeErrorInAnOkResponseThrows(string accountType)
        {
            var account = _ex.Account(accountType);
            var candles = _ex.Apis.Get<IMarketDataApi>(account);
            await Assert.ThrowsAsync<WebException>(() => candles.GetBars(new Market("NOPE", "USDT", account.Id), 1, 3600, "60"));
        }
    }
}
