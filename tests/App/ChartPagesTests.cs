using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Ixvanix.App.ViewModels.ChartHandlers;
using Ixvanix.Common.Localization;
using Ixvanix.Requests.Requests;
using QualaFen.Tests.Common;
using QualaFen.Tests.Misc;
using Xunit;

namespace QualaFen.Tests.App
{
    /// <summary>
    /// What of the main window and its tabs runs without WPF: the English texts, the market catalog the tabs share
    /// (as the app registers it), and the chart pages the handlers serve. The chart page handlers themselves hold the
    /// browser control (a WPF type) and can't be loaded under Mono.
    /// </summary>
    [Collection("StandInExchange")]
    public class ChartPagesTests
    {
        [Fact]
        public void EnglishTextsLoadFromTheShippedFile()
        {
            var texts = new LocalizationService();
            Assert.Equal("Charts", texts["Main.Charts"]);
            Assert.Equal("Try FTPie", texts.Get("Chrome.Promo.Try", "FTPie"));
            Assert.Equal(new[] { "en" }, texts.AvailableLanguages.Select(l => l.Code));
        }

        [Fact]
        public async Task MarketCatalogFindsAMarketWithItsExchangeAndTicker()
        {
            var kucoin = await ChartsTests.KuCoin.Value;
            var btc = (await TestContainer.Container.Resolve<IMarketRequestsService>().GetMarkets(kucoin.Id)).Single(m => m.Symbol == "BTCUSDT");
            using var catalog = TestContainer.Container.Resolve<IMarketCatalog>();
            var market = await catalog.FindMarketAsync(kucoin.Id, btc.Id);
            Assert.Equal(("BTC/USDT", "Charts KuCoin", btc.Id), (market.Name, market.ExchangeName, market.Id));
            Assert.True(market.Ticker.Price > 0);
        }

        [Fact]
        public void ChartPagesShipWithTheApp()
        {
            foreach (var page in new[] { "multichart", "chart", "quickcharts" })
                Assert.Contains("{service_url}", ContentHelper.GetManifestResourceContent("Ixvanix.App.Resources.Pages." + page + ".html", null));
            Assert.Contains("api/", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "kline", "workspace.html")));
            Assert.NotNull(typeof(ContentHelper).Assembly.GetManifestResourceStream("Ixvanix.App.Resources.Images.Other.circle-embedded.png"));
        }
    }
}
