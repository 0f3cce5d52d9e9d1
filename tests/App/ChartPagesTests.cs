using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Ixvanix.App.ViewModels.ChartHandlers;
using Ixvanix.Requests.Requests;
using QualaFen.Tests.Common;
using QualaFen.Tests.Misc;
using QualaFen.Tests.Services;
using Xunit;

namespace QualaFen.Tests.App
{
    /// <summary>
    /// What of the main window and its tabs runs without WPF: the market catalog the tabs share (as the app registers
    /// it). The chart page handlers themselves hold the browser control (a WPF type) and can't be loaded under Mono.
    /// </summary>
    [Collection("StandInExchange")]
    public class ChartPagesTests
    {
        [Fact]
        public async Task MarketCatalogFindsAMarketWithItsExchangeAndTicker()
        {
            await ExchangesMarketsServicesTests.Built.Value;
            var poloniex = await ChartsTests.AddAndLoad("Ixvanix.Exchange.Poloniex.Account", "Catalog Poloniex");
            var btc = (await TestContainer.Container.Resolve<IMarketRequestsService>().GetMarkets(poloniex.Id)).Single(m => m.Symbol == "BTCUSDT");
            using var catalog = TestContainer.Container.Resolve<IMarketCatalog>();
            var market = await catalog.FindMarketAsync(poloniex.Id, btc.Id);
            Assert.Equal(("BTC/USDT", "Catalog Poloniex", btc.Id), (market.Name, market.ExchangeName, market.Id));
            Assert.True(market.Ticker.Price > 0);
        }
    }
}
