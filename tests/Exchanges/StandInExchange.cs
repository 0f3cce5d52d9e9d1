using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Ixvanix.Common;
using Ixvanix.Common.Implementation;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Notifications.WebSocket;
using Xunit;

namespace QualaFen.Tests.Exchanges
{
    /// <summary>
    /// Shared by the exchange adapter tests: starts stubs/ExchangeStandIn (dotnet) on a free port with
    /// generated 1-minute candles, points each adapter at it (QUALAFEN_ENDPOINT_&lt;NAME&gt;[_WS]), and
    /// builds the one test container (TestContainer: ContainerService with the app's Modules/Exchanges folder).
    /// </summary>
    public sealed class StandInExchange : IDisposable
    {
        /// <summary>
        /// Four levels up from the test binaries' folder, the repository root under which both the
        /// stub project and the app build are found.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        private readonly Process _server;
        public string Url { get; }
        public string DataFile { get; } = Path.GetTempFileName();
        /// <summary>
        /// Rethrow turns a logged resolution failure into a thrown exception, so a test fails where
        /// the API can't be built.
        /// </summary>
        public ApiProvider Apis { get; } = new ApiProvider(new Rethrow());

        public StandInExchange()
        {
            var project = Path.Combine(Root, "stubs/ExchangeStandIn");
            var dll = Path.Combine(project, "bin/Debug/net10.0/ExchangeStandIn.dll");
            // The stub is built first so the dll path below exists; Run fails the fixture on a
            // non-zero exit code.
            Run("build \"" + project + "\" -nologo -v q");
            Run($"\"{dll}\" --generate \"{DataFile}\" --minutes 3000");
            // Port 0 lets the server pick a free port; its standard output is read to learn which
            // one.
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --data \"{DataFile}\" --port 0") { RedirectStandardOutput = true, UseShellExecute = false });
            string line;
            // Reads lines until the server reports where it is listening.
            while ((line = _server.StandardOutput.ReadLine()) != null && !line.Contains("listening on ")) { }
            // The URL is the rest of that line from the first "http".
            Url = line.Substring(line.IndexOf("http"));
            var ws = "ws" + Url.Substring(4);
            // Each entry gives a plug-in's name, its REST path and its websocket path; a null path
            // sets no variable.
            foreach (var (name, rest, socket) in new[]
            {
                ("POLONIEX", "/poloniex", "/poloniex/ws/public"), ("KRAKEN", "/kraken", "/kraken/ws"), ("KUCOIN", "/kucoin", null),
                ("BINANCE", "/binance/api/v3/", "/binance/ws/"), ("OKEX", "/okx", "/okx/ws/v5/public"), ("HUOBI", "/huobi", "/huobi/ws"),
                ("BYBIT", "/bybit/", "/bybit/v5/public/spot"), ("BYBITFUTURES", null, "/bybitfutures/v5/public/linear"),
                ("BINANCEFUTURES", "/binancefutures/fapi/v1/", "/binancefutures/ws/"),
            })
            {
                if (rest != null) Environment.SetEnvironmentVariable("QUALAFEN_ENDPOINT_" + name, Url + rest);
                if (socket != null) Environment.SetEnvironmentVariable("QUALAFEN_ENDPOINT_" + name + "_WS", ws + socket);
            }
            // The container is built only after every endpoint variable is set.
            _ = QualaFen.Tests.Common.TestContainer.Container;
        }

        private static void Run(string args)
        {
            using var p = Process.Start(new ProcessStartInfo("dotnet", args) { UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        /// <summary>
        /// The registered account (keyed RegistrationKey.Account) whose type has this full name, with an id.
        /// </summary>
        public ExchangeBase Account(string typeName)
        {
            // Every account is registered under RegistrationKey.Account; Single throws unless
            // exactly one has this type name.
            var account = ContainerService.GetContainer().ResolveKeyed<System.Collections.Generic.IEnumerable<ExchangeBase>>(RegistrationKey.Account)
                .Single(a => a.GetType().FullName == typeName);
            // The type name becomes the id, which NextCandleUpdate compares with each update's
            // ExchangeId.
            account.Id = typeName;
            return account;
        }

        /// <summary>
        /// The first candle update pushed for this account after the action runs.
        /// </summary>
        public async Task<CandlesWebsocketUpdate> NextCandleUpdate(ExchangeBase account, Func<Task> action)
        {
            var got = new TaskCompletionSource<CandlesWebsocketUpdate>();
            var triggers = ContainerService.GetContainer().Resolve<ITriggerService>();
            // Updates for other accounts are ignored; TrySetResult keeps only the first match.
            Action<CandlesWebsocketUpdate> handler = u => { if (u.ExchangeId == account.Id) got.TrySetResult(u); };
            await triggers.Subscribe(this, handler);
            try
            {
                await action();
                // The update must arrive within 15 s of the action finishing.
                Assert.Same(got.Task, await Task.WhenAny(got.Task, Task.Delay(15000)));
                return got.Task.Result;
            }
            finally { await triggers.Unsubscribe(this, handler); }
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, which is
            // ignored here.
            try { _server.Kill(); } catch (InvalidOperationException) { }
            File.Delete(DataFile);
        }
    }

    /// <summary>
    /// ApiProvider logs a failed resolution and returns null; in tests the logged exception is thrown instead.
    /// </summary>
    internal class Rethrow : Microsoft.Extensions.Logging.ILogger<ApiProvider>
    {
        public IDisposable BeginScope<TState>(TState state) => null;
        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel) => true;
        public void Log<TState>(Microsoft.Extensions.Logging.LogLevel level, Microsoft.Extensions.Logging.EventId id, TState state, Exception e, Func<TState, Exception, string> format)
        {
            // Only a logged exception is thrown; log calls without one do nothing.
            if (e != null) throw e;
        }
    }

    /// <summary>
    /// Each test class marked with this collection shares the one StandInExchange instance, and
    /// xUnit runs the tests of a collection one after another.
    /// </summary>
    [CollectionDefinition("StandInExchange")]
    public class StandInExchangeCollection : ICollectionFixture<StandInExchange> { }
}
