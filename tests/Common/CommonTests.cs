/*
 * Provides the one container shared by all tests, plus request, handler and job types declared
 * only for tests. It also tests the common services: start-up request ordering, the Quartz-backed
 * scheduler, the trigger service and pub/sub hub, settings in LiteDB storage, the SQLite storage
 * and the cache. TestContainer builds the container lazily on first use by applying the
 * simulate-first-launch mode and letting AppStartup initialize it from the app's build folder.
 * Scope adds loggers and this assembly's request handlers on top of it. The test types record what
 * reaches them in static concurrent queues, which the tests read after sending.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extras.Quartz;
using Ixvanix.Common;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Jobs;
using Ixvanix.Common.Misc;
using Ixvanix.Models.Attributes;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Markets;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Quartz;
using Xunit;

namespace QualaFen.Tests.Common
{
    /// <summary>The one container ContainerService builds for the test process (Initialize is meant to run once).</summary>
    public static class TestContainer
    {
        /// <summary>
        /// Lazy's default thread-safe mode runs the factory at most once, even when tests in
        /// parallel touch Container first.
        /// </summary>
        private static readonly Lazy<IContainer> Built = new(() =>
        {
            // The container as the program builds it (AppStartup): the Ixvanix assemblies beside the app, the app's own
            // registrations and handlers, and the exchange plug-ins of its Modules folder; the data go to a new temp
            // folder (--simulate-first-launch). Every test uses this one container.
            AppStartup.ApplyMode(new Ixvanix.App.Models.BrowseVerb { SimulateFirstLaunch = true });
            // The path is the app's Debug build output under the repository root, so the app's
            // Modules folder is found beside it.
            AppStartup.InitializeContainer(Path.Combine(QualaFen.Tests.Exchanges.StandInExchange.Root, "QualaFen/bin/Debug/net48"));
            return ContainerService.GetContainer();
        });

        public static IContainer Container => Built.Value;

        /// <summary>A scope adding what the app registers itself (loggers) and the test's own handlers.</summary>
        public static ILifetimeScope Scope() => Container.BeginLifetimeScope(b =>
        {
            // An open generic registration, so any ILogger<T> resolves to a logger that drops its
            // messages.
            b.RegisterGeneric(typeof(NullLogger<>)).As(typeof(ILogger<>));
            // Registers this assembly's handlers, so StartupRequestsHandler answers the test
            // requests sent through the scope.
            Ixvanix.Common.Helpers.ContainerExtensions.RegisterMediatorHandlers(b, typeof(TestContainer).Assembly);
        });

        public static string TempDir()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call makes a new, unique
            // folder; nothing here deletes it.
            var dir = Path.Combine(Path.GetTempPath(), "qf-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    /// <summary>
    /// The test below expects EarlyRequest (50) first, then LateRequest (200), then
    /// DefaultOrderRequest, which has no attribute.
    /// </summary>
    [OrderPriority(200)] public class LateRequest : IRequest { }
    [OrderPriority(50)] public class EarlyRequest : IRequest { }
    public class DefaultOrderRequest : IRequest { }

    public class StartupRequestsHandler : IRequestHandler<LateRequest>, IRequestHandler<EarlyRequest>, IRequestHandler<DefaultOrderRequest>
    {
        /// <summary>
        /// Static and never cleared, so the order test compares the whole queue and relies on no
        /// other test sending these requests.
        /// </summary>
        public static readonly ConcurrentQueue<Type> Sent = new();
        public Task<Unit> Handle(LateRequest r, CancellationToken ct) => Record(r);
        public Task<Unit> Handle(EarlyRequest r, CancellationToken ct) => Record(r);
        public Task<Unit> Handle(DefaultOrderRequest r, CancellationToken ct) => Record(r);
        /// <summary>
        /// The runtime type is recorded, so the queue shows which Handle overload ran, in arrival
        /// order.
        /// </summary>
        private static Task<Unit> Record(object r) { Sent.Enqueue(r.GetType()); return Unit.Task; }
    }

    /// <summary>
    /// Tag is carried to each run, so the test can tell its runs apart from any others.
    /// </summary>
    public class CountingJobParameters : BaseScheduledJobParameters { public string Tag { get; set; } }

    public class CountingJob(ILogger<CountingJob> logger) : BaseScheduledJob<CountingJobParameters>(logger)
    {
        public static readonly ConcurrentQueue<string> Runs = new();
        /// <summary>
        /// Each execution enqueues its tag; the job does nothing else.
        /// </summary>
        protected override Task Execute(CountingJobParameters data, IJobExecutionContext context) { Runs.Enqueue(data.Tag); return Task.CompletedTask; }
    }

    public class CommonTests
    {
        [Fact]
        public async Task StartupRequestsAreSentInOrderPriorityOrder()
        {
            using var scope = TestContainer.Scope();
            // The types are passed in neither priority nor declaration order, so a pass shows that
            // the order comes from OrderPriority.
            await scope.Resolve<IModulesLifetimeService>().InitializeServices(typeof(DefaultOrderRequest), typeof(LateRequest), typeof(EarlyRequest));
            Assert.Equal(new[] { typeof(EarlyRequest), typeof(LateRequest), typeof(DefaultOrderRequest) }, StartupRequestsHandler.Sent.ToArray());
        }

        [Fact]
        public async Task ScheduledJobRuns()
        {
            _ = TestContainer.Container; // SchedulerService.Start builds its listeners up from it
            var builder = new ContainerBuilder();
            // A unique instance name keeps this scheduler apart from the one in the shared
            // container.
            builder.RegisterModule(new QuartzAutofacFactoryModule { ConfigurationProvider = _ => new NameValueCollection { ["quartz.scheduler.instanceName"] = "test-" + Guid.NewGuid() } });
            // Lets Quartz build jobs from this test assembly, where CountingJob lives.
            builder.RegisterModule(new QuartzAutofacJobsModule(typeof(CountingJob).Assembly));
            builder.RegisterGeneric(typeof(NullLogger<>)).As(typeof(ILogger<>));
            builder.RegisterType<SchedulerService>().As<ISchedulerService>();
            using var container = builder.Build();
            var scheduler = container.Resolve<ISchedulerService>();
            await scheduler.Start();
            await scheduler.ScheduleJob(typeof(CountingJob), new CountingJobParameters { JobId = "count", IntervalInSeconds = 1, Tag = "t1" });
            // Polls up to 100 times 50 ms, about 5 s, for two runs of the 1-second job.
            for (var i = 0; i < 100 && CountingJob.Runs.Count < 2; i++) await Task.Delay(50);
            Assert.Equal(new[] { "t1", "t1" }, CountingJob.Runs.Take(2));
            // Exactly one job must be listed, under the JobId given above.
            Assert.Equal("count", (await scheduler.GetJobs()).Single().Id);
            Assert.True(await scheduler.DeleteJob("count"));
            // Stopped so the scheduler doesn't outlive the container disposed when the test
            // returns.
            await scheduler.Stop();
        }

        public class Ping : MediatR.INotification { } // pushed by this test only

        [Fact]
        public async Task PushedTriggerReachesSubscriberUntilItUnsubscribes()
        {
            var triggers = TestContainer.Container.Resolve<ITriggerService>();
            // The marker subscriber is a sync point: waiting for its count means the push has been
            // delivered before received is checked.
            object subscriber = new object(), marker = new object();
            int received = 0, markerReceived = 0;
            // Kept in a variable so the same delegate instance can be passed to Unsubscribe.
            Action<Ping> handler = _ => Interlocked.Increment(ref received);
            await triggers.Subscribe(subscriber, handler);
            await triggers.Subscribe<Ping>(marker, _ => Interlocked.Increment(ref markerReceived));

            await triggers.Push(new Ping());
            await WaitFor(() => markerReceived == 1);
            Assert.Equal(1, received);

            // After unsubscribing, only the marker must see the second push, so received has to
            // stay 1.
            await triggers.Unsubscribe(subscriber, handler);
            await triggers.Push(new Ping());
            await WaitFor(() => markerReceived == 2);
            Assert.Equal(1, received);
            // Removes the marker's subscriptions so later pushes of Ping reach no one.
            triggers.UnsubscribeFromAll(marker);
        }

        [Fact]
        public void HubCallsHandlersOnThePublishersThread()
        {
            object subscriber = new object();
            int handlerThread = -1;
            PubSub.Hub.Default.Subscribe<Ping>(subscriber, _ => handlerThread = Thread.CurrentThread.ManagedThreadId);
            // PublishAsync isn't awaited; the assertion below shows the handler ran on this thread
            // before the call returned.
            PubSub.Hub.Default.PublishAsync(new Ping());
            PubSub.Hub.Default.Unsubscribe(subscriber);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, handlerThread);
        }

        [Fact]
        public async Task PushedNavigateMessageReachesHubSubscriber()
        {
            // As the settings buttons send it (PushTypeAsync); the main window opens the settings tab on it.
            var triggers = TestContainer.Container.Resolve<ITriggerService>();
            object subscriber = new object();
            NavigateMessage received = null;
            await triggers.Subscribe<NavigateMessage>(subscriber, m => received = m);
            // The type to open is pushed, and subscribers receive it as a NavigateMessage.
            await triggers.PushTypeAsync(typeof(SettingsTelegram));
            triggers.UnsubscribeFromAll(subscriber);
            // With nothing received, received is null and the comparison fails.
            Assert.Equal(typeof(SettingsTelegram), received?.TargetType());
        }

        [Fact]
        public void SettingsAreReadBackFromANewStorage()
        {
            Global.SimulateFirstLaunch = true; // AppInfoService then keeps its data in a new temp folder
            var appInfo = AppInfoService.Create();
            var dataDir = appInfo.DataDir;
            // Reset at once because the flag is static; appInfo keeps the temp folder it already
            // chose.
            Global.SimulateFirstLaunch = false;
            try
            {
                var settings = new SettingsService(new LiteDbStorageService(appInfo), NullLogger<SettingsService>.Instance);
                // Nothing is saved explicitly, yet the second service below must read the value
                // back from the same storage folder.
                settings.GetSettings<SettingsTelegram>().ChatId = "chat-42";

                var reread = new SettingsService(new LiteDbStorageService(appInfo), NullLogger<SettingsService>.Instance);
                Assert.Equal("chat-42", reread.GetSettings<SettingsTelegram>().ChatId);
                // The same settings object is expected for the same type on repeated calls.
                Assert.Same(reread.GetSettings<SettingsTelegram>(), reread.GetSettings<SettingsTelegram>());
            }
            finally
            {
                // Removes the temp data folder even when an assertion fails.
                Directory.Delete(dataDir, true);
            }
        }

        [Fact]
        public void SqliteStoresRowsWithParametersAndReadsThemBack()
        {
            var dir = TestContainer.TempDir();
            // SqliteStorageService takes its folder from the DataDir configuration key, here the
            // new temp folder.
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["DataDir"] = dir }).Build();
            var sqlite = new SqliteStorageService(config, NullLogger<SqliteStorageService>.Instance);
            sqlite.Connect();
            sqlite.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS \"X_BTC_USDT_60\" (Time INTEGER PRIMARY KEY, Open REAL, High REAL, Low REAL, Close REAL, Volume REAL, NextTime INTEGER)");
            // As CandlesService writes: positional placeholders, one entry of the array per value.
            sqlite.ExecuteNonQueryWithParameters("INSERT OR REPLACE INTO \"X_BTC_USDT_60\" VALUES (?, ?, ?, ?, ?, ?, ?)",
                new[] { "long", "decimal", "decimal", "decimal", "decimal", "decimal", "long" },
                new List<object[]> { new object[] { 60L, 1.5m, 2m, 1m, 1.75m, 10m, 120L }, new object[] { 120L, 1.75m, 3m, 1.5m, 2.5m, 20m, 180L } });
            // A statement that fails in its transaction leaves none open, so the next one is stored for other connections too.
            Assert.ThrowsAny<Exception>(() => sqlite.ExecuteNonQuery("INSERT INTO \"X_BTC_USDT_60\" (Time) VALUES (60)", true));
            sqlite.ExecuteNonQuery("CREATE TABLE \"X_ETH_USDT_60\" (Time INTEGER PRIMARY KEY)", true);
            // A second connection to the same folder sees only what was committed.
            var other = new SqliteStorageService(config, NullLogger<SqliteStorageService>.Instance);
            other.Connect();
            using (var tables = other.ExecuteQuery("SELECT name FROM sqlite_master WHERE name = 'X_ETH_USDT_60'"))
                Assert.True(tables.ReadNext());

            using var reader = sqlite.ExecuteQuery("SELECT Time, Open, High, Low, Close, Volume, NextTime FROM \"X_BTC_USDT_60\" ORDER BY Time");
            var rows = new List<decimal[]>();
            // Volume is read as a double and cast; every other column is read as decimal or long.
            while (reader.ReadNext())
                rows.Add(new[] { reader.GetLong(0), reader.GetDecimal(1), reader.GetDecimal(2), reader.GetDecimal(3), reader.GetDecimal(4), (decimal)reader.GetDouble(5), reader.GetLong(6) });
            // Rows come back in Time order with the same values as inserted, the long times
            // widened to decimal.
            Assert.Equal(new[] { new[] { 60m, 1.5m, 2m, 1m, 1.75m, 10m, 120m }, new[] { 120m, 1.75m, 3m, 1.5m, 2.5m, 20m, 180m } }, rows);
        }

        [Fact]
        public void CacheReadsAndRemovesByPrefix()
        {
            // An empty configuration is enough for this in-memory cache.
            ICacheService cache = new EasyCachingCacheService(new ConfigurationBuilder().Build());
            cache.Set("Market_a_1", "m1");
            cache.Set("Market_a_2", "m2");
            cache.Set("Exchange_a", "e");
            Assert.Equal(new[] { "m1", "m2" }, cache.GetAllWithPrefix<string>("Market_a_").OrderBy(x => x));
            // Three entries: two with the Market_ prefix and one with Exchange_.
            Assert.Equal(3, cache.GetAllWithPrefixes("Market_", "Exchange_").Count);
            // The key exists, so GetOrAdd returns the stored "e" and the "other" factory result is
            // not used.
            Assert.Equal("e", cache.GetOrAdd("Exchange_a", () => "other"));

            // Removes both Market_a_ keys and leaves Exchange_a.
            cache.RemoveByPrefix("Market_");
            Assert.False(cache.ExistsByPrefix("Market_"));
            Assert.Null(cache.Get<string>("Market_a_1"));
            Assert.True(cache.Exists("Exchange_a"));
            cache.Remove("Exchange_a");
            // With Exchange_a removed as well, all three keys are gone.
            Assert.True(cache.IsEmpty());
        }

        private static async Task WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times 20 ms, about 2 s, then asserts once more so a timeout fails
            // the test.
            for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(20);
            Assert.True(condition());
        }
    }
}
