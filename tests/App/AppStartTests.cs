/*
 * Tests the application start-up path in the shared test container: the requests
 * InitializeServices sends, the HTTP server's ping answer, the cache-saving job with a reload of
 * the saved cache, the data folders picked by command-line modes, and the single-instance guard.
 * Started runs InitializeServices lazily, once per test process, through the generic
 * RecordingBehavior pipeline step, and every test that needs a started app awaits that same task.
 * RecordingBehavior's static queue collects the request types as they are sent. Only requests from
 * the app's own assembly reach their handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using CommandLine;
using Ixvanix.App.Models;
using Ixvanix.App.Services;
using Ixvanix.Common;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.Misc;
using Ixvanix.Common.Models;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Models;
using MediatR;
using Microsoft.Extensions.Configuration;
using QualaFen.Tests.Common;
using Xunit;

namespace QualaFen.Tests.App
{
    /// <summary>
    /// The start as AppStartup runs it up to the window, in the test container (built as the program builds it).
    /// </summary>
    [Collection("StandInExchange")]
    public class AppStartTests
    {
        /// <summary>
        /// InitializeServices as the start-up dialog runs it; the app's own requests run (databases, HTTP server, cache),
        /// the other parts' are only recorded (their own tests run them).
        /// </summary>
        private static readonly Lazy<Task<List<Type>>> Started = new(async () =>
        {
            // The behavior is registered only in this child scope, so requests sent through other
            // scopes are neither recorded nor skipped; the scope is disposed when the lambda
            // returns.
            using var scope = TestContainer.Container.BeginLifetimeScope(b => b.RegisterGeneric(typeof(RecordingBehavior<,>)).As(typeof(IPipelineBehavior<,>)));
            await scope.Resolve<IModulesLifetimeService>().InitializeServices();
            // ToList copies the queue at this moment, so every test awaiting Started sees the same
            // list.
            return RecordingBehavior.Sent.ToList();
        });

        [Fact]
        public async Task InitializeServicesSendsTheStartupRequestsInOrder()
        {
            var sent = await Started.Value;
            // Only the first four requests must come in this exact order; the rest are checked as
            // a set below.
            Assert.Equal(new[] { "InitializeDatabaseRequest", "InitializeDebugSettingsRequest", "InitializeExchangeServiceRequest", "InitializeMarketsServiceRequest" },
                sent.Take(4).Select(t => t.Name));
            // Sorting both sides by FullName ignores order but still catches a missing, extra or
            // duplicated request.
            Assert.Equal(ContainerService.GetInitializationTypes().OrderBy(t => t.FullName), sent.OrderBy(t => t.FullName));
        }

        [Fact]
        public async Task HttpServerAnswersPing()
        {
            await Started.Value;
            // Under Mono the start-up handler that starts it (ImageCacheStartupHandler) cannot run: it also sets WPF's image cache.
            if (Global.EnsureHttpServerAlive == null) _ = ServerLifecycle.StartServer();
            var server = Global.WaitForServer();
            // WhenAny returns whichever task ends first, so the server must be up within 30 s for
            // Assert.Same to pass.
            Assert.Same(server, await Task.WhenAny(server, Task.Delay(30000)));
            using var client = new global::RalroRel.HttpClient(global::RalroRel.HttpServer.HttpServer.Url + "/app/ping", "GET");
            await client.GetResponseAsync(true);
            Assert.Equal("OK", client.ResponseText);
        }

        [Fact]
        public async Task CacheSavingJobAndFinalizeSaveTheCacheAndANewStartLoadsIt()
        {
            await Started.Value;
            var container = TestContainer.Container;
            var cache = container.Resolve<ICacheService>();
            var file = Path.Combine(container.Resolve<IAppInfoService>().DataDir, "cache.json");
            // A Market under a test key, so the saved JSON can be searched for it.
            cache.Set("AppTest_job", new Market("QFA", "QFB", "app-test"));
            var scheduler = container.Resolve<ISchedulerService>();
            // The shared scheduler may already be running from an earlier test, so it is started
            // only when it isn't.
            if (!container.Resolve<Quartz.IScheduler>().IsStarted) await scheduler.Start();
            AppLifecycle.OnInitialized(); // as the start-up dialog does: the cache-saving job every 180 s, the start-up job once
            // Polls at most 50 times 100 ms, about 5 s, until the registered cache-saving job
            // shows up.
            for (var i = 0; i < 50 && !(await scheduler.GetJobs()).Any(j => j.Id == "CacheSavingJob"); i++) await Task.Delay(100);
            Assert.Contains(await scheduler.GetJobs(), j => j.Id == "CacheSavingJob");
            // A second copy of the job with a 1 s interval makes a save happen within the test
            // instead of after 180 s.
            await scheduler.ScheduleJob(typeof(CacheSavingJob), new DefaultJobParameters { JobId = "AppTestCacheSaving", IntervalInSeconds = 1 });
            // Polls up to 100 times 100 ms, about 10 s, until the file holds the test key.
            for (var i = 0; i < 100 && !(File.Exists(file) && File.ReadAllText(file).Contains("AppTest_job")); i++) await Task.Delay(100);
            // The extra job is deleted before the assertion, so a failed check still leaves no
            // 1-second job running.
            await scheduler.DeleteJob("AppTestCacheSaving");
            Assert.Contains("AppTest_job", File.ReadAllText(file));

            // This key is set after the test job is gone and is expected in the file from the save
            // FinalizeServices makes.
            cache.Set("AppTest_final", new Market("QFC", "QFD", "app-test"));
            await container.Resolve<IModulesLifetimeService>().FinalizeServices();
            // A fresh cache outside the container, filled only by CacheLoader from the data
            // folder, stands for the cache of a new start.
            var next = new EasyCachingCacheService(container.Resolve<IConfiguration>());
            await new CacheLoader(next, container.Resolve<IAppInfoService>()).Load();
            // The loaded Market is a new object, so it is compared by Id.
            Assert.Equal(new Market("QFA", "QFB", "app-test").Id, next.Get<Market>("AppTest_job").Id);
            Assert.Equal("QFC", next.Get<Market>("AppTest_final").BaseSymbol);
        }

        [Fact]
        public void TestModeAndSimulateFirstLaunchPickTheirDataFolders()
        {
            _ = TestContainer.Container.Resolve<IAppInfoService>().DataDir; // fixed before the mode changes here
            try
            {
                // The cast to Parsed<object> throws if parsing failed, because a failed parse does
                // not return that type.
                AppStartup.ApplyMode((BrowseVerb)((Parsed<object>)new Parser().ParseArguments(new[] { "--test-mode" }, typeof(BrowseVerb))).Value);
                var cwd = Directory.GetCurrentDirectory();
                // Test mode expects TestData beside the folder two levels above the working
                // directory: for a working directory /w/a/b the expected folder is /w/TestData.
                Assert.Equal(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(cwd)), "TestData"), AppInfoService.Create().DataDir);

                AppStartup.ApplyMode((BrowseVerb)((Parsed<object>)new Parser().ParseArguments(new[] { "--simulate-first-launch" }, typeof(BrowseVerb))).Value);
                var simulated = AppInfoService.Create();
                Assert.StartsWith(Path.Combine(Path.GetTempPath(), "QualaFenData-"), simulated.DataDir);
                Assert.True(simulated.IsFirstLaunch);
                // Each Create in this mode makes a new temp folder, so two calls give different
                // paths.
                Assert.NotEqual(simulated.DataDir, AppInfoService.Create().DataDir);
            }
            finally
            {
                // Puts back the mode TestContainer applies, so later calls to
                // AppInfoService.Create keep using temp folders.
                AppStartup.ApplyMode(new BrowseVerb { SimulateFirstLaunch = true });
            }
        }

        [Fact]
        public async Task SecondInstanceWaitsForTheFirst()
        {
            // A new folder, so no other test holds it.
            var folder = TestContainer.TempDir();
            using var holding = new ManualResetEventSlim();
            using var quit = new ManualResetEventSlim();
            // The first instance runs on its own thread, which holds the folder until quit is set;
            // holding signals that it has the folder.
            var first = new Thread(() => { SingleInstanceGuard.WaitForInstance(folder, () => false); holding.Set(); quit.Wait(); });
            first.Start();
            // The second call starts only once the first holds the folder.
            holding.Wait();
            var second = Task.Run(() => SingleInstanceGuard.WaitForInstance(folder, () => false));
            await Task.Delay(1000);
            // After a second, the second call must still be blocked.
            Assert.False(second.IsCompleted);
            quit.Set(); // the first quits: its thread ends and gives the folder up
            first.Join();
            // Once the first thread has ended, the second call must return within 5 s.
            Assert.Same(second, await Task.WhenAny(second, Task.Delay(5000)));
            Assert.False(await second); // started, holding the folder
        }
    }

    public static class RecordingBehavior
    {
        /// <summary>
        /// Static, so every closed form of the generic behavior (one per request/response pair)
        /// fills this one queue.
        /// </summary>
        public static readonly ConcurrentQueue<Type> Sent = new();
    }

    /// <summary>
    /// Records the start-up requests sent; runs only the app's own.
    /// </summary>
    public class RecordingBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    {
        public Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
        {
            // Any request that isn't a start-up request passes through unrecorded.
            if (!(request is IInitializeServiceRequest)) return next();
            RecordingBehavior.Sent.Enqueue(typeof(TRequest));
            // Handlers in the app's own assembly run; for requests from other assemblies the
            // handler is never called and the caller gets default(TResponse).
            return typeof(TRequest).Assembly == typeof(AppStartup).Assembly ? next() : Task.FromResult(default(TResponse));
        }
    }
}
