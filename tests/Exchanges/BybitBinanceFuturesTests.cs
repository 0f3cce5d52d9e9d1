using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common.SDK;
using Xunit;

namespace QualaFen.Tests.Exchanges
{
    /// <summary>
    /// Bybit spot and the two futures plug-ins (each derived from a spot plug-in in another Modules folder) against
    /// the stand-in: the same checks as the spot adapters, and that the futures ones read the futures markets.
    /// </summary>
    [Collection("StandInExchange")]
    public class BybitBinanceFuturesTests
    {
        private readonly StandInExchange _ex;
        public BybitBinanceFuturesTests(StandInExchange ex) => _ex = ex;

        [Theory]
        [InlineData("Ixvanix.Exchange.Bybit.Account", "1")]
        public Task MarketsTickersCandlesAndLiveUpdate(string accountType, string nativeMinute) =>
            new BinanceOkexHuobiTests(_ex).MarketsTickersCandlesAndLiveUpdate(accountType, nativeMinute);

        [Theory]
        [InlineData("Ixvanix.Exchange.Bybit.Account", "Ixvanix.Exchange.BybitFutures.Account")]
        [InlineData("Ixvanix.Exchange.Binance.Account", "Ixvanix.Exchange.BinanceFutures.Account")]
        public async Task FuturesPlugInReadsTheFuturesMarkets(string spotType, string futuresType)
        {
            // As on the exchanges, spot pairs carry a minimum order value the plug-in reads, futures contracts don't.
            async Task<decimal?> MinTradeSize(string type) =>
                (await _ex.Apis.Get<IExchangeDataApi>(_ex.Account(type)).GetMarkets()).Single(m => m.Symbol == "BTCUSDT").Limits.MinTradeSize;
            Assert.NotNull(await MinTradeSize(spotType));
            Assert.Null(await MinTradeSize(futuresType));
        }
    }
}
