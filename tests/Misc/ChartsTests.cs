/*
 * Tests multi-chart items, chart presets, workspaces, quick charts and screener presets through
 * the request services of the shared test container. Market data come from a KuCoin account and
 * one Kraken account served by StandInExchange. KuCoin is added once, lazily, and shared by every
 * test here. AddAndLoad adds an account and waits for its first TickersUpdated. Next subscribes to
 * a notification, runs an action, and returns the first matching notification within 30 s. Tests
 * work in workspaces they create, or filter by exchange, so items made by other tests do not
 * disturb their counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Ixvanix.Common;
using Ixvanix.Misc.Models;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Notifications.MultiCharts;
using Ixvanix.Requests.Notifications.Workspaces;
using Ixvanix.Requests.Requests;
using QualaFen.Tests.Common;
using QualaFen.Tests.Services;
using Xunit;

namespace QualaFen.Tests.Misc
{
    /// <summary>
    /// Multi-chart items, presets, resolutions, workspaces, quick charts and the screener (Ixvanix.Services.Markets, Ixvanix.Misc) through the request
    /// facades of the test container, on a KuCoin exchange served by the stand-in exchange.
    /// </summary>
    [Collection("StandInExchange")]
    public class ChartsTests
    {
        /// <summary>
        /// The database and watch-list services are initialized before the account is added,
        /// because the quick-chart tests rely on the watch-list service.
        /// </summary>
        internal static readonly Lazy<Task<ExchangeBase>> KuCoin = new(async () =>
        {
            var container = await ExchangesMarketsServicesTests.Built.Value;
            await container.Resolve<IModulesLifetimeService>().InitializeServices(typeof(InitializeDatabaseRequest), typeof(InitializeWatchListService));
            return await AddAndLoad("Ixvanix.Exchange.KuCoin.Account", "Charts KuCoin");
        });

        private static T Get<T>() => TestContainer.Container.Resolve<T>();

        internal static async Task<ExchangeBase> AddAndLoad(string typeName, string title)
        {
            var account = TestContainer.Container.ResolveKeyed<IEnumerable<ExchangeBase>>(RegistrationKey.Account).Single(a => a.GetType().FullName == typeName);
            account.Title = title;
            string id = null;
            // id is set inside the action once Add returns. The match compares against it, so a
            // TickersUpdated for another exchange cannot satisfy the wait.
            await Next<TickersUpdated>(t => t.ExchangeId == id, async () => id = await Get<IExchangeRequestsService>().Add(account));
            return await Get<IExchangeRequestsService>().Get(id);
        }

        /// <summary>
        /// Subscribing before the action runs catches a notification raised while it is still
        /// running. TrySetResult keeps only the first match. The finally block unsubscribes even
        /// when the assertion fails.
        /// </summary>
        private static async Task<T> Next<T>(Func<T, bool> match, Func<Task> action)
        {
            var got = new TaskCompletionSource<T>();
            var subscriber = new object();
            await Get<ITriggerService>().Subscribe<T>(subscriber, n => { if (match(n)) got.TrySetResult(n); });
            try
            {
                await action();
                Assert.Same(got.Task, await Task.WhenAny(got.Task, Task.Delay(30000)));
                // The task is already complete at this point, so Result returns at once.
                return got.Task.Result;
            }
            finally { Get<ITriggerService>().UnsubscribeFromAll(subscriber); }
        }

        private static async Task<List<Market>> Markets(ExchangeBase exchange) => await Get<IMarketRequestsService>().GetMarkets(exchange.Id);

        [Fact]
        public async Task MultiChartItemsAreAddedChangedReorderedAndRemoved()
        {
            var kucoin = await KuCoin.Value;
            var charts = Get<IMultiChartsRequestsService>();
            var markets = await Markets(kucoin);
            var btc = markets.Single(m => m.Symbol == "BTCUSDT");
            var ws = await Get<IWorkspaceRequestService>().Add("Multi");

            var added = await Next<MultiChartItemAdded>(n => n.Item.WorkspaceId == ws, () => charts.Add(kucoin.Id, btc.Id, ws, "60"));
            // The preset adds two items here, and the following assertions show they are exactly
            // the ETH-based markets, at resolution "15".
            Assert.Equal(2, await charts.AddFromPreset(kucoin.Id, "ten_most_traded_coins", ws, "15"));
            var items = await charts.Get(ws);
            // The item added directly comes first, and the preset's items follow it.
            Assert.Equal((added.Item.Id, btc.Id, "60", "BTCUSDT"), (items[0].Id, items[0].MarketId, items[0].Resolution, items[0].Market.Symbol));
            Assert.Equal(markets.Where(m => m.BaseSymbol == "ETH").Select(m => m.Id).OrderBy(x => x), items.Skip(1).Select(x => x.MarketId).OrderBy(x => x));
            Assert.All(items.Skip(1), x => Assert.Equal(("15", kucoin.Id), (x.Resolution, x.ExchangeId)));
            // A null workspace id lists nothing, not every item.
            Assert.Empty(await charts.Get(null));

            var chart = items[0].Id;
            await charts.UpdateInterval(chart, "240");
            var updated = await Next<MultiChartItemUpdated>(n => n.Item?.Id == chart, () => charts.UpdateContent(chart, "{\"drawings\":1}", "page-1"));
            Assert.Equal("page-1", updated.SenderId);
            // The match waits for the notification that carries the new chart state, not just any
            // update of this item.
            await Next<MultiChartItemUpdated>(n => n.Item?.ChartState == "state-1", () => charts.UpdateChartState(chart, "state-1", null));
            // Orders set: chart 5, items[2] 1, items[1] 2. Read back in ascending order this gives
            // items[2], items[1], chart.
            await charts.UpdateOrder(chart, 5);
            await charts.UpdateOrder(items[2].Id, 1);
            await charts.UpdateOrder(items[1].Id, 2);
            var reordered = await charts.Get(ws);
            Assert.Equal(new[] { items[2].Id, items[1].Id, chart }, reordered.Select(x => x.Id));
            // The interval, content and chart state set earlier are still on the moved item.
            Assert.Equal(("240", "{\"drawings\":1}", "state-1"), (reordered[2].Resolution, reordered[2].Content, reordered[2].ChartState));

            await Next<MultiChartItemRemoved>(n => n.Id == chart, () => charts.Remove(chart));
            Assert.DoesNotContain(chart, (await charts.Get(ws)).Select(x => x.Id));
        }

        [Fact]
        public async Task ChartsOpenedFromAPresetTakeAResolutionTheExchangeServes()
        {
            var kucoin = await KuCoin.Value;
            var charts = Get<IMultiChartsRequestsService>();
            var ws = await Get<IWorkspaceRequestService>().Add("Presets");
            // No resolution is passed here, so each item has to receive one that the exchange
            // serves, which the lines below check.
            Assert.Equal(3, await charts.AddFromPreset(kucoin.Id, "biggest_movers", ws));
            var items = await charts.Get(ws);
            // Stand-in data: BTC/USDT has the widest 24 h range, then ETH/USDT, then ETH/BTC.
            Assert.Equal(new[] { "BTCUSDT", "ETHUSDT", "ETHBTC" }, items.Select(x => x.Market.Symbol));
            var served = (await Get<IChartRequestsService>().GetResolutions(kucoin.Id)).Select(r => r.Resolution).ToList();
            Assert.All(items, x => Assert.Contains(x.Resolution, served));
        }

        [Fact]
        public async Task WorkspacesAreAddedRenamedLaidOutClearedAndRemoved()
        {
            var kucoin = await KuCoin.Value;
            var workspaces = Get<IWorkspaceRequestService>();
            var charts = Get<IMultiChartsRequestsService>();
            string ws = null;
            // ws is assigned inside the action, so the notification is matched by name rather than
            // by id.
            var added = await Next<WorkspaceAdded>(n => n.Workspace.Name == "Main", async () => ws = await workspaces.Add("Main"));
            Assert.Equal(ws, added.Workspace.Id);

            await workspaces.Rename(ws, "Renamed");
            // Matching on the layout as well skips any WorkspaceUpdated for this workspace that
            // does not come from the layout change.
            var laidOut = await Next<WorkspaceUpdated>(n => n.Id == ws && n.Workspace.Layout == "2x3", () => workspaces.UpdateLayout(ws, 2, 3, "2x3"));
            Assert.Equal(("Renamed", 2, 3), (laidOut.Workspace.Name, laidOut.Workspace.Rows, laidOut.Workspace.Columns));
            var stored = (await workspaces.GetAll()).Single(x => x.Id == ws);
            Assert.Equal(("Renamed", 2, 3, "2x3"), (stored.Name, stored.Rows, stored.Columns, stored.Layout));

            // A second workspace with its own chart shows that clearing ws leaves other
            // workspaces' charts alone.
            var other = await workspaces.Add("Other");
            var btc = (await Markets(kucoin)).Single(m => m.Symbol == "BTCUSDT");
            await charts.Add(kucoin.Id, btc.Id, ws, "60");
            await charts.Add(kucoin.Id, btc.Id, ws, "15");
            await charts.Add(kucoin.Id, btc.Id, other, "60");
            await Next<AllChartsRemoved>(n => n.WorkspaceId == ws, () => workspaces.RemoveAllCharts(ws));
            Assert.Empty(await charts.Get(ws));
            Assert.Single(await charts.Get(other));

            await Next<WorkspaceRemoved>(n => n.Id == ws, () => workspaces.Remove(ws));
            Assert.DoesNotContain(ws, (await workspaces.GetAll()).Select(x => x.Id));
            Assert.Contains(other, (await workspaces.GetAll()).Select(x => x.Id));
        }

        [Fact]
        public async Task QuickChartsAreAddedListedByDialogAndRemoved()
        {
            var kucoin = await KuCoin.Value;
            var quick = Get<IWatchListRequestsService>();
            var markets = await Markets(kucoin);
            var btc = markets.Single(m => m.Symbol == "BTCUSDT");
            var eth = markets.Single(m => m.Symbol == "ETHUSDT");

            await quick.AddTicker(kucoin.Id, btc.Id, "60", null);
            await quick.AddTicker(kucoin.Id, eth.Id, "15", "dialog-1");
            // Adding the same market and resolution again throws, even from another dialog.
            await Assert.ThrowsAnyAsync<Exception>(() => quick.AddTicker(kucoin.Id, btc.Id, "60", "dialog-2"));
            // A null dialog id applies no dialog filter, so both tickers are listed. Ordering by
            // resolution string puts "15" before "60".
            var mine = (await quick.GetAll(null)).Where(x => x.ExchangeId == kucoin.Id).OrderBy(x => x.Resolution).ToList();
            Assert.Equal(new[] { ("15", eth.Id, "ETH", "USDT"), ("60", btc.Id, "BTC", "USDT") }, mine.Select(x => (x.Resolution, x.MarketId, x.BaseSymbol, x.QuoteSymbol)));
            var inDialog = Assert.Single(await quick.GetAll("dialog-1"));
            Assert.Equal(eth.Id, inDialog.MarketId);
            Assert.Equal("dialog-1", (await quick.Get(eth.Id, inDialog.TickerId)).OwnerDialogId);

            await quick.Remove(inDialog.TickerId);
            Assert.Empty(await quick.GetAll("dialog-1"));
            // Remove deletes the item from the application database too, not only from what the
            // service lists.
            Assert.Null(await quick.Get(eth.Id, inDialog.TickerId));
            Assert.Null(Get<Ixvanix.Common.Storage.IStorageService>().GetDatabase(Ixvanix.Common.Constants.ApplicationDatabase)
                .GetCollection<Ixvanix.Models.Models.Misc.QuickChartItem>().FindById(inDialog.TickerId));
        }

        [Fact]
        public async Task AnExchangeWithout24hChangeGetsFewerPresetsAndTakesItsQuickChartsAlong()
        {
            // Awaiting KuCoin makes sure the database and watch-list services are initialized
            // before Kraken is added.
            await KuCoin.Value;
            var kraken = await AddAndLoad("Ixvanix.Exchange.Kraken.Account", "Quick Kraken");
            // For this Kraken account the presets that need a 24 h change must not be offered,
            // neither among the chart presets nor in the screener.
            Assert.DoesNotContain("biggest_movers", (await Get<IMultiChartsRequestsService>().GetChartPresets(kraken.Id)).Select(p => p.Code));
            Assert.DoesNotContain(await Get<IScreenerRequestService>().GetPresets(kraken.Id, "USDT"), p => p.Requires24HrChange);
            var quick = Get<IWatchListRequestsService>();
            var btc = (await Markets(kraken)).First();
            await quick.AddTicker(kraken.Id, btc.Id, "60", null);
            Assert.Single((await quick.GetAll(null)).Where(x => x.ExchangeId == kraken.Id));

            await Get<IExchangeRequestsService>().Remove(kraken);
            // The quick charts are removed after the exchange removal returns, so this polls up to
            // 100 times at 100 ms, about 10 s.
            for (var i = 0; i < 100 && (await quick.GetAll(null)).Any(x => x.ExchangeId == kraken.Id); i++) await Task.Delay(100);
            Assert.DoesNotContain(kraken.Id, (await quick.GetAll(null)).Select(x => x.ExchangeId));
        }

        [Fact]
        public async Task ScreenerPresetsRankTheMarketsAsTheirNamesSay()
        {
            var kucoin = await KuCoin.Value;
            var screener = Get<IScreenerRequestService>();
            async Task<string[]> Run(string quote, string code) => (await screener.GetMarkets(kucoin.Id, quote, code)).Select(m => m.Symbol).ToArray();
            // The presets leave out markets of the home currency (USD unless set): ETH/BTC stays, the USDT ones go.
            Assert.Equal(new[] { "ETHBTC" }, await Run("BTC", "WIDEST_RANGES_TARGET_BELOW"));
            Assert.Empty(await Run("USDT", "WIDEST_RANGES_TARGET_BELOW"));

            var settings = Get<ISettingService>().GetSettings<SettingsScreener>();
            // With EUR as the home currency no market is left out, so all three are ranked;
            // finally restores USD for the other tests.
            settings.BaseCurrency = "EUR";
            try
            {
                // Stand-in data over 24 h: ETH/BTC -6 %, ETH/USDT +3.5 % (range 9.9 % of its low, last at 90 % of it),
                // BTC/USDT +1.9 % (range 3.4 % of its low, last at 77 % of it; the widest range in price).
                Assert.Equal(new[] { "ETHUSDT", "BTCUSDT" }, await Run(null, "BIGGEST_GAINERS"));
                Assert.Equal(new[] { "ETHBTC" }, await Run(null, "BIGGEST_LOSERS"));
                // Movers sort by size of change whatever its sign: 6 % before 3.5 % before 1.9 %.
                Assert.Equal(new[] { "ETHBTC", "ETHUSDT", "BTCUSDT" }, await Run(null, "BIGGEST_MOVERS"));
                // BTC/USDT leads despite its smaller percentage range, so this order follows the
                // range in price.
                Assert.Equal(new[] { "BTCUSDT", "ETHUSDT" }, await Run(null, "MOST_VOLATILE_ASSETS"));
                // The last price sits at 77 % of the range for BTC/USDT and at 90 % for ETH/USDT,
                // so BTC/USDT is nearer zero and comes second in the next preset.
                Assert.Equal(new[] { "BTCUSDT", "ETHUSDT" }, await Run(null, "CLOSEST_TO_ZERO"));
                Assert.Equal(new[] { "ETHUSDT", "BTCUSDT" }, await Run(null, "CLOSEST_TO_ONE_HUNDRED"));
                Assert.Equal(new[] { "ETHBTC", "ETHUSDT", "BTCUSDT" }, await Run(null, "NARROWEST_RANGES_TARGET_BELOW"));
                Assert.Equal(new[] { "BTCUSDT", "ETHUSDT", "ETHBTC" }, await Run(null, "WIDEST_RANGES_TARGET_BELOW"));
            }
            finally { settings.BaseCurrency = "USD"; }
        }
    }
}
