/*
 * Tests the exchange, ticker, market and candle services against a shared Autofac container whose
 * setup runs once, memoized by Built. Build connects the relational store, starts the scheduler
 * when needed and initializes the exchange and market services. Accounts are added through the
 * mediator, and tests wait either for a published notification with Next or for a condition with
 * Eventually. Expected prices and candles come from the exchange fixture's CSV data file through
 * Minutes. The container and one added account are static lazies, so every test in the class
 * shares them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Ixvanix.Common;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Storage;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Models.Exchanges;
using Ixvanix.Requests.Models.Markets;
using Ixvanix.Requests.Notifications.Candles;
using Ixvanix.Requests.Notifications.Exchanges;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Exchanges.Models;
using Ixvanix.Services.Markets.Models;
using MediatR;
using QualaFen.Tests.Exchanges;
using Xunit;

namespace QualaFen.Tests.Services
{
    /// <summary>
    /// The exchanges, tickers, markets and candles services (Ixvanix.Services.Exchanges, Ixvanix.Services.Markets) in the container ContainerService builds with
    /// the exchange plug-ins, against the stand-in exchange; data in a temp folder (TestContainer).
    /// </summary>
    [Collection("StandInExchange")]
    public class ExchangesMarketsServicesTests
    {
        /// <summary>
        /// Wrapping a Task in Lazy makes Build run at most once per test run, and every test awaits
        /// that same container.
        /// </summary>
        internal static readonly Lazy<Task<IContainer>> Built = new(Build);
        /// <summary>
        /// Whichever test first reads Value adds the account, and the rest reuse it; tests that
        /// delete an account add their own instead.
        /// </summary>
        private static readonly Lazy<Task<ExchangeBase>> Binance = new(() => AddAndLoad("Ixvanix.Exchange.Binance.Account", "My Binance"));
        private readonly StandInExchange _ex;

        public ExchangesMarketsServicesTests(StandInExchange ex) => _ex = ex;

        private static async Task<IContainer> Build()
        {
            var container = QualaFen.Tests.Common.TestContainer.Container;
            container.Resolve<IRelationalDbStorageService>().Connect();
            // The scheduler is started only when it is not running yet, since
            // TestContainer.Container is a shared instance.
            if (!container.Resolve<Quartz.IScheduler>().IsStarted)
                await container.Resolve<ISchedulerService>().Start();
            await container.Resolve<IModulesLifetimeService>().InitializeServices(typeof(InitializeExchangeServiceRequest), typeof(InitializeMarketsServiceRequest));
            return container;
        }

        private static async Task<T> Get<T>() => (await Built.Value).Resolve<T>();

        private static async Task<ExchangeBase> NewAccount(string typeName, string title)
        {
            // All account types are registered under RegistrationKey.Account, and Single picks the
            // one with this full type name, throwing if none or several match.
            var account = (await Built.Value).ResolveKeyed<IEnumerable<ExchangeBase>>(RegistrationKey.Account).Single(a => a.GetType().FullName == typeName);
            account.Title = title;
            return account;
        }

        /// <summary>
        /// Adds the exchange and waits for the first run of its tickers job, which follows its markets.
        /// </summary>
        private static async Task<ExchangeBase> AddAndLoad(string typeName, string title)
        {
            var account = await NewAccount(typeName, title);
            var mediator = await Get<IMediator>();
            string id = null;
            // The match lambda reads id when each notification arrives, so only TickersUpdated
            // notifications published after AddExchangeQuery has returned the id can match.
            await Next<TickersUpdated>(t => t.ExchangeId == id, async () => id = await mediator.Send(new AddExchangeQuery(account)));
            // The exchange is read back through GetExchangeQuery rather than returning the
            // resolved account object.
            return await mediator.Send(new GetExchangeQuery(id));
        }

        /// <summary>
        /// The first matching notification pushed after the action starts.
        /// </summary>
        private static async Task<T> Next<T>(Func<T, bool> match, Func<Task> action)
        {
            // TrySetResult keeps the first match and ignores any later ones.
            var got = new TaskCompletionSource<T>();
            var triggers = await Get<ITriggerService>();
            // A fresh object serves as the subscriber key, so UnsubscribeFromAll removes only this
            // call's subscription.
            var subscriber = new object();
            // Subscribing before the action runs means notifications raised during the action are
            // seen.
            await triggers.Subscribe<T>(subscriber, n => { if (match(n)) got.TrySetResult(n); });
            try
            {
                await action();
                // If the 30-second delay finishes first, Assert.Same fails the test.
                Assert.Same(got.Task, await Task.WhenAny(got.Task, Task.Delay(30000)));
                return got.Task.Result;
            }
            finally { triggers.UnsubscribeFromAll(subscriber); }
        }

        private static async Task Eventually(Func<Task<bool>> condition)
        {
            // Polls up to 100 times, 100 ms apart (about 10 seconds), then asserts the condition
            // once more.
            for (var i = 0; i < 100 && !await condition(); i++) await Task.Delay(100);
            Assert.True(await condition());
        }

        /// <summary>
        /// Keeps the CSV rows whose first field is the symbol, reading field 3 as the time and
        /// fields 4 to 7 as open, high, low and close, parsed with the invariant culture.
        /// </summary>
        private (long T, decimal O, decimal H, decimal L, decimal C)[] Minutes(string symbol) =>
            File.ReadLines(_ex.DataFile).Where(l => l.StartsWith(symbol + ",")).Select(l => l.Split(','))
                .Select(f => (long.Parse(f[3]), decimal.Parse(f[4], CultureInfo.InvariantCulture), decimal.Parse(f[5], CultureInfo.InvariantCulture),
                    decimal.Parse(f[6], CultureInfo.InvariantCulture), decimal.Parse(f[7], CultureInfo.InvariantCulture))).ToArray();

        [Fact]
        public async Task SupportedExchangesAreListed()
        {
            var supported = await (await Get<IMediator>()).Send(new GetSupportedExchangesQuery());
            var names = supported.Select(x => x.Type.Assembly.GetName().Name).ToList();
            Assert.Contains("Ixvanix.Exchange.Binance.Adapter", names);
            Assert.Contains("Ixvanix.Exchange.Okex.Adapter", names);
            var binance = supported.First(x => x.Type.FullName == "Ixvanix.Exchange.Binance.Account");
            Assert.EndsWith("Ixvanix.Exchange.Binance.Adapter.png", binance.Image);
            Assert.False(binance.IsDisabled);
        }

        [Fact]
        public async Task AddedExchangeGetsItsMarketsTickersAndMarketLimits()
        {
            var binance = await Binance.Value;
            var mediator = await Get<IMediator>();
            var markets = await mediator.Send(new GetMarketsQuery(binance.Id));
            // Exactly these three symbols are expected, compared in sorted order.
            Assert.Equal(new[] { "BTCUSDT", "ETHBTC", "ETHUSDT" }, markets.Select(m => m.Symbol).OrderBy(s => s));
            Assert.Contains(binance, await mediator.Send(new GetExchangesQuery()));

            // Updated again, the same markets stay.
            await Next<MarketsUpdated>(n => n.ExchangeId == binance.Id, async () => await Ixvanix.Services.Markets.Extensions.SchedulerExtensions.CreateUpdateMarketsJob(await Get<ISchedulerService>(), binance.Id));
            // After a second markets job run the market ids are unchanged, so the update keeps the
            // existing records.
            var again = await mediator.Send(new GetMarketsQuery(binance.Id));
            Assert.Equal(markets.Select(m => m.Id).OrderBy(x => x), again.Select(m => m.Id).OrderBy(x => x));

            // The tickers the job cached, each joined to its market.
            var tickers = await mediator.Send(new GetTickersQuery(binance.Id));
            var btc = again.Single(m => m.Symbol == "BTCUSDT");
            var btcTicker = tickers.Single(t => t.MarketId == btc.Id);
            // A ticker's price is the close of the symbol's newest minute in the data file.
            Assert.Equal((Minutes("BTCUSDT").Last().C, "BTC", "USDT"), (btcTicker.Price, btcTicker.BaseSymbol, btcTicker.QuoteSymbol));
            // Assert.Same requires GetTickerQuery to return the very instance the tickers query
            // returned.
            Assert.Same(btcTicker, await mediator.Send(new GetTickerQuery(binance.Id, "BTC", "USDT")));

            // A market without a price precision gets the most decimals of its quote's ticker prices.
            btc.Limits.PricePrecision = null;
            var updated = await Next<MarketInfoUpdated>(n => n.Market.Id == btc.Id, () => (Get<IMarketLimitsRequestsService>().Result).UpdateFromTickers(binance.Id, tickers));
            // Counts the digits after the point with trailing zeros trimmed and takes the largest
            // over USDT tickers; for example 123.4500 gives 2 and 123 gives 0.
            var expected = tickers.Where(t => t.QuoteSymbol == "USDT").Max(t => t.Price.Value.ToString(CultureInfo.InvariantCulture).Split('.').ElementAtOrDefault(1)?.TrimEnd('0').Length ?? 0);
            Assert.Equal(expected, updated.Market.Limits.PricePrecision);
            // The computed precision is also visible through GetMarketQuery, not only in the
            // notification.
            Assert.Equal(expected, (await mediator.Send(new GetMarketQuery(btc.Id, binance.Id))).Limits.PricePrecision);

            // One that has a price precision but no lot precision keeps the price precision it has.
            (btc.Limits.PricePrecision, btc.Limits.LotPrecision) = (expected + 1, null);
            // Here the lot precision is missing but the price precision is set, and the update
            // leaves the set value alone.
            await (await Get<IMarketLimitsRequestsService>()).UpdateFromTickers(binance.Id, tickers);
            Assert.Equal(expected + 1, (await mediator.Send(new GetMarketQuery(btc.Id, binance.Id))).Limits.PricePrecision);
        }

        [Fact]
        public async Task CandlesForARangeAndLastNAreStoredAndServedFromSqlite()
        {
            var binance = await Binance.Value;
            var markets = await Get<IMarketRequestsService>();
            var btc = (await markets.GetMarkets(binance.Id)).Single(m => m.Symbol == "BTCUSDT");
            var minutes = Minutes("BTCUSDT");
            // from is the newest minute floored to a 300-second bucket minus two hours. For a
            // newest T of 1000170, that is 999900 - 7200 = 992700, and to = 996360.
            long from = minutes.Last().T / 300 * 300 - 7200, to = from + 3660;

            var candles = await markets.GetBars(btc, from, to, "5");
            // The span of 3660 seconds covers 13 five-minute starts, at offsets 0 through 3600.
            Assert.Equal(Enumerable.Range(0, 13).Select(i => from + i * 300), candles.Select(c => c.Time));
            // A five-minute bar takes the first open, highest high, lowest low and last close of
            // the minutes in [from, from + 300).
            var bar = minutes.Where(m => m.T >= from && m.T < from + 300).ToArray();
            Assert.Equal(new decimal?[] { bar.First().O, bar.Max(m => m.H), bar.Min(m => m.L), bar.Last().C },
                new[] { candles[0].Open, candles[0].High, candles[0].Low, candles[0].Close });

            // Stored, all but the newest; changed in the store, the stored candle is what comes back.
            var sqlite = await Get<IRelationalDbStorageService>();
            // The table name follows the exchange, base, quote and resolution of the request, and
            // the time parameter is typed Int64.
            sqlite.ExecuteNonQueryWithParameters("UPDATE \"Binance_BTC_USDT_5\" SET Close = 12345 WHERE Time = ?", new[] { "Int64" }, new List<object[]> { new object[] { from } });
            var again = await markets.GetBars(btc, from, to, "5");
            Assert.Equal(candles.Select(c => c.Time), again.Select(c => c.Time));
            Assert.Equal(12345m, again[0].Close);
            // Only the edited first bar differs; every other close matches the first fetch.
            Assert.Equal(candles.Skip(1).Select(c => c.Close), again.Skip(1).Select(c => c.Close));

            var last = await markets.GetLastNBars(btc, 10, "5");
            // The newest bar starts at the bucket holding the newest minute.
            Assert.Equal(minutes.Last().T / 300 * 300, last.Last().Time);
            // Consecutive bars are exactly 300 seconds apart, so the last N come back without
            // gaps.
            Assert.All(last.Zip(last.Skip(1), (a, b) => b.Time - a.Time), d => Assert.Equal(300, d));
        }

        [Fact]
        public async Task RegisteredCandleUpdatesArriveAsCandleUpdated()
        {
            var binance = await Binance.Value;
            var markets = await Get<IMarketRequestsService>();
            var btc = (await markets.GetMarkets(binance.Id)).Single(m => m.Symbol == "BTCUSDT");
            var last = Minutes("BTCUSDT").Last();

            // Market?.Id skips updates with no market. The first update carries the newest minute,
            // with NextTime one 60-second step later.
            var update = await Next<CandleUpdated>(u => u.Market?.Id == btc.Id, () => markets.RegisterForCandleUpdates(btc, "1"));
            Assert.Equal(("1", last.T, last.C, last.T + 60), (update.Resolution, update.Candle.Time, update.Candle.Close, update.Candle.NextTime));
            // Unregistering stops updates for this market after the test.
            await markets.UnRegisterFromCandleUpdates(btc, "1");
        }

        [Fact]
        public async Task RenamedAndRemovedExchangeTakesItsMarketsAndTickers()
        {
            // A separate account is added so that removing it leaves the shared account alone.
            var okx = await AddAndLoad("Ixvanix.Exchange.Okex.Account", "OKX one");
            var exchanges = await Get<IExchangeRequestsService>();
            var mediator = await Get<IMediator>();
            Assert.NotEmpty(await mediator.Send(new GetMarketsQuery(okx.Id)));

            await exchanges.Rename(okx.Id, "OKX two");
            Assert.Equal("OKX two", (await exchanges.Get(okx.Id)).Title);
            // The new title is also persisted in the application database's ExchangeBase
            // collection.
            Assert.Equal("OKX two", (await Get<IStorageService>()).GetDatabase(Ixvanix.Common.Constants.ApplicationDatabase).GetCollection<ExchangeBase>().FindById(okx.Id).Title);

            await Next<MarketsRemoved>(n => n.ExchangeId == okx.Id, () => exchanges.Remove(okx));
            Assert.Null(await exchanges.Get(okx.Id));
            Assert.Empty(await mediator.Send(new GetMarketsQuery(okx.Id)));
            // Ticker removal is polled with Eventually rather than checked once right after
            // Remove.
            await Eventually(async () => !await mediator.Send(new HasTickersQuery(okx.Id)));
            Assert.Null((await Get<IStorageService>()).GetDatabase(Ixvanix.Common.Constants.ApplicationDatabase).GetCollection<ExchangeBase>().FindById(okx.Id));
        }

        [Fact]
        public async Task AnEmptyExchangeNameIsRefused()
        {
            var exchanges = await Get<IExchangeRequestsService>();
            // Assert.ThrowsAsync<Exception> needs that exact type, and a whitespace-only title
            // counts as empty.
            var error = await Assert.ThrowsAsync<Exception>(async () => await exchanges.Add(await NewAccount("Ixvanix.Exchange.Huobi.Account", " ")));
            Assert.Equal("The exchange name can't be empty.", error.Message);
            var binance = await Binance.Value;
            // Rename applies the same rule to an empty string, so the shared account keeps its
            // title.
            error = await Assert.ThrowsAsync<Exception>(() => exchanges.Rename(binance.Id, ""));
            Assert.Equal("The exchange name can't be empty.", error.Message);
        }
    }
}
