using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Autofac;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Services;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Models.Exchanges;
using Ixvanix.Requests.Models.Markets;
using Ixvanix.Requests.Notifications.Alerts;
using Ixvanix.Requests.Notifications.ChromeNotifications;
using Ixvanix.Requests.Notifications.Markets;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Exchanges.Extensions;
using Ixvanix.Services.Exchanges.Services;
using MediatR;
using Newtonsoft.Json;
using NotificationStandIns;
using QualaFen.Tests.Exchanges;
using QualaFen.Tests.Services;
using Xunit;

namespace QualaFen.Tests.Alerts
{
    /// <summary>
    /// Alerts (Ixvanix.Services.Markets) and their notifications (Ixvanix.Services.Notifications) in the tests' container, on a Huobi account whose tickers come from
    /// stand-in exchanges started with a chosen BTC/USDT price (its tickers job is stopped: each update is explicit).
    /// E-mail and Telegram go to stubs/NotificationStandIns, webhooks to a local listener, the local app is a script.
    /// </summary>
    [Collection("StandInExchange")]
    public class AlertsTests
    {
        /// <summary>
        /// Lazy, so the account is added only on the first await in the run and every test then
        /// gets the same exchange, market and starting price p0.
        /// </summary>
        private static readonly Lazy<Task<(ExchangeBase Exchange, Market Market, decimal Price)>> Huobi = new(AddHuobi);
        private readonly StandInExchange _ex;
        /// <summary>
        /// Blocks on .Result. Every use below comes after awaiting Huobi.Value, which itself awaits
        /// Built, so the task has already finished by then.
        /// </summary>
        private IContainer C => ExchangesMarketsServicesTests.Built.Value.Result;

        public AlertsTests(StandInExchange ex) => _ex = ex;

        private static async Task<(ExchangeBase, Market, decimal)> AddHuobi()
        {
            var c = await ExchangesMarketsServicesTests.Built.Value;
            // Picks the Huobi account by the full name of its type. Single throws if none or more
            // than one is registered.
            var account = c.ResolveKeyed<IEnumerable<ExchangeBase>>(RegistrationKey.Account).Single(a => a.GetType().FullName == "Ixvanix.Exchange.Huobi.Account");
            account.Title = "Alerts Huobi";
            var mediator = c.Resolve<IMediator>();
            string id = null;
            // The subscription is made before AddExchangeQuery runs, so the first tickers update
            // caused by adding the account is not missed. The filter reads id each time a
            // notification arrives.
            await Collect<TickersUpdated>(c, 1, t => t.ExchangeId == id, async () => id = await mediator.Send(new AddExchangeQuery(account)));
            // With the job cancelled, prices stay where the last TickAt left them.
            await c.Resolve<ISchedulerService>().CancelUpdateTickersJob(id);
            var market = (await mediator.Send(new GetMarketsQuery(id))).Single(m => m.BaseSymbol == "BTC" && m.QuoteSymbol == "USDT");
            var ticker = (await mediator.Send(new GetTickersQuery(id))).Single(t => t.MarketId == market.Id);
            // p0 is the BTC/USDT price from that first update, and the exchange is read back as
            // stored.
            return (await mediator.Send(new GetExchangeQuery(id)), market, ticker.Price.Value);
        }

        /// <summary>The notifications of type T matching, pushed while the action runs, once there are count of them (or after 20 s).</summary>
        private static async Task<List<T>> Collect<T>(IContainer c, int count, Func<T, bool> match, Func<Task> action)
        {
            // Handlers may run on another thread than the one reading the results, so got is only
            // touched under its lock.
            var got = new List<T>();
            var done = new TaskCompletionSource<bool>();
            var triggers = c.Resolve<ITriggerService>();
            // A fresh object as subscriber, so UnsubscribeFromAll in finally removes only this
            // call's handler.
            var subscriber = new object();
            await triggers.Subscribe<T>(subscriber, n => { lock (got) if (match(n)) { got.Add(n); if (got.Count >= count) done.TrySetResult(true); } });
            try
            {
                await action();
                // A timeout does not throw. Callers get whatever arrived within 20 s and check the
                // count themselves.
                await Task.WhenAny(done.Task, Task.Delay(20000));
                // Copied under the lock because a late handler may still be adding.
                lock (got) return got.ToList();
            }
            finally { triggers.UnsubscribeFromAll(subscriber); }
        }

        private static async Task Until(Func<bool> condition)
        {
            // Polls up to 200 times at 100 ms, about 20 s. The final Assert makes a timeout fail
            // instead of passing silently.
            for (var i = 0; i < 200 && !condition(); i++) await Task.Delay(100);
            Assert.True(condition());
        }

        /// <summary>Updates the account's tickers from a stand-in exchange whose BTC/USDT last price is this one.</summary>
        private async Task TickAt(decimal price)
        {
            var (exchange, _, _) = await Huobi.Value;
            var file = Path.GetTempFileName();
            var lines = File.ReadAllLines(_ex.DataFile);
            // Invariant culture keeps "." as the decimal mark, so 60123.5 never becomes "60123,5",
            // which would also break the comma-separated row.
            var p = price.ToString(CultureInfo.InvariantCulture);
            // Copies the data file and appends a BTCUSDT row. Its fourth field is the last BTCUSDT
            // row's fourth field plus 60 (for example 1000 becomes 1060), it has the price in all
            // four following fields, and 1 at the end.
            File.WriteAllLines(file, lines.Append($"BTCUSDT,BTC,USDT,{long.Parse(lines.Last(l => l.StartsWith("BTCUSDT,")).Split(',')[3]) + 60},{p},{p},{p},{p},1"));
            var dll = Path.Combine(StandInExchange.Root, "stubs/ExchangeStandIn/bin/Debug/net10.0/ExchangeStandIn.dll");
            using var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --data \"{file}\" --port 0") { RedirectStandardOutput = true, UseShellExecute = false });
            try
            {
                string line;
                // Skips output until the process prints the address it listens on.
                while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("listening on ")) { }
                // Takes the URL from "http" to the end of that line and appends /huobi. The update
                // just below runs while the variable points here.
                Environment.SetEnvironmentVariable("QUALAFEN_ENDPOINT_HUOBI", line.Substring(line.IndexOf("http")) + "/huobi");
                await C.Resolve<ITickerService>().UpdateTickers(exchange);
            }
            finally
            {
                Environment.SetEnvironmentVariable("QUALAFEN_ENDPOINT_HUOBI", _ex.Url + "/huobi");
                server.Kill();
                File.Delete(file);
            }
        }

        /// <summary>Creates the alert on BTC/USDT and returns it as stored.</summary>
        private async Task<Alert> Create(Alert alert)
        {
            var (exchange, market, _) = await Huobi.Value;
            var alerts = C.Resolve<IAlertRequestsService>();
            // Accepts any AlertCreated, so the id taken is that of the first creation seen while
            // alerts.Create runs. Reading the alert back returns the fields the service fills in,
            // such as ExchangeId, CurrentPrice and Status.
            var created = await Collect<AlertCreated>(C, 1, _ => true, () => alerts.Create(market.Id, exchange.Id, alert));
            return await alerts.Get(created.Single().AlertId);
        }

        [Fact]
        public async Task CrossingMovingAndIntervalAlertsAreReachedOnTickerUpdatesThenReactivatedRemovedAndCleared()
        {
            var (exchange, market, p0) = await Huobi.Value;
            var alerts = C.Resolve<IAlertRequestsService>();
            // Two upward crossings at p0+100 and p0+50 and a moving alert with steps of 100. The
            // interval alert has a 1 ms interval and was last triggered a day ago, so it is due on
            // every tick.
            var a1 = await Create(new CrossingAlert { TargetPrice = p0 + 100, AlertDirection = AlertDirection.Up });
            var a2 = await Create(new CrossingAlert { TargetPrice = p0 + 50, AlertDirection = AlertDirection.Up });
            var m = await Create(new MovingAlert { TriggerEvery = 100, AlertDirection = AlertDirection.Both });
            var t = await Create(new TimeIntervalAlert { Interval = TimeSpan.FromMilliseconds(1), LastTriggered = DateTime.UtcNow.AddDays(-1), Value = 1, Unit = "minute" });
            var ids = new[] { a1.Id, a2.Id, m.Id, t.Id };
            var listed = (await alerts.GetAll(market.Id)).Where(a => ids.Contains(a.Id)).ToList();
            Assert.Equal(4, listed.Count);
            Assert.All(listed, a => Assert.Equal((exchange.Id, p0, "BTC", "USDT", AlertStatus.Active), (a.ExchangeId, a.CurrentPrice.Value, a.BaseSymbol, a.QuoteSymbol, a.Status)));
            Assert.Equal(4, (await alerts.GetAll()).Count(a => ids.Contains(a.Id)));

            // Up 150: both crossings and the interval alert are reached; the moving alert takes its band.
            decimal p1 = p0 + 150, p2 = p1 + 250;
            // Three notifications are expected. The moving alert only sets its band on this tick.
            // With p0=60020, p1=60170 passes both targets, 60120 and 60070.
            var reached = await Collect<AlertPriceReached>(C, 3, n => ids.Contains(n.AlertId), () => TickAt(p1));
            Assert.Equal(new[] { (a1.Id, "price", (decimal?)(p0 + 100), "up"), (a2.Id, "price", p0 + 50, "up"), (t.Id, "time_interval", null, null) }.OrderBy(x => x.Item1),
                reached.Select(n => (n.AlertId, n.Trigger.AlertType, n.Trigger.TriggerPrice, n.Trigger.Direction)).OrderBy(x => x.Item1));
            Assert.All(reached, n => Assert.Equal((p1, "BTC/USDT"), (n.Trigger.CurrentPrice, n.Trigger.Symbol)));
            // Status and current price are saved after the notification is pushed, so they are
            // polled rather than read at once.
            await Until(() => alerts.Get(m.Id).Result.CurrentPrice == p1 && alerts.Get(a1.Id).Result.Status == AlertStatus.Triggered);
            Assert.NotNull((await alerts.Get(a1.Id)).TriggeredAt);
            // The band runs from p1 rounded down to a multiple of 100 to the next multiple: 60170
            // gives 60100 to 60200.
            Assert.Equal((p1 - p1 % 100, p1 - p1 % 100 + 100), (((MovingAlert)await alerts.Get(m.Id)).LowPrice, ((MovingAlert)await alerts.Get(m.Id)).HighPrice));

            // Up 250 more: the moving alert is reached at the last step crossed; the triggered crossings stay quiet.
            reached = await Collect<AlertPriceReached>(C, 2, n => ids.Contains(n.AlertId), () => TickAt(p2));
            // p2=60420 crosses 60200, 60300 and 60400. The notification names 60400, the last step
            // crossed. The interval alert fires again, and the two triggered crossings do not.
            Assert.Equal(new[] { (m.Id, "price_change_pct", (decimal?)(p2 - p2 % 100), "up"), (t.Id, "time_interval", null, null) }.OrderBy(x => x.Item1),
                reached.Select(n => (n.AlertId, n.Trigger.AlertType, n.Trigger.TriggerPrice, n.Trigger.Direction)).OrderBy(x => x.Item1));
            await Until(() => ((MovingAlert)alerts.Get(m.Id).Result).LastTriggerPrice == p2 - p2 % 100);

            await alerts.Reactivate(a1.Id);
            // Reactivation puts the alert back to Active and clears TriggeredAt.
            Assert.Equal((AlertStatus.Active, (DateTime?)null), ((await alerts.Get(a1.Id)).Status, (await alerts.Get(a1.Id)).TriggeredAt));
            await alerts.Remove(t.Id);
            Assert.Null(await alerts.Get(t.Id));
            await alerts.ClearTriggered();
            // ClearTriggered removes a2, which is still triggered. t is already gone and a1 was
            // reactivated, so only a1 and m are left.
            Assert.Equal(new[] { a1.Id, m.Id }.OrderBy(x => x), (await alerts.GetAll(market.Id)).Select(a => a.Id).Where(ids.Contains).OrderBy(x => x));
            // The remaining alerts are removed so they cannot fire during later tests' ticks.
            await alerts.Remove(a1.Id);
            await alerts.Remove(m.Id);
        }

        [Fact]
        public async Task AMovingAlertSaysWhichWayThePriceMoved()
        {
            var (_, _, p0) = await Huobi.Value;
            using var telegram = new TelegramStandIn();
            Environment.SetEnvironmentVariable("QUALAFEN_ENDPOINT_TELEGRAM", telegram.BaseUrl);
            // The settings object is changed in place, and the finally block turns Enabled off
            // again.
            var tg = C.Resolve<ISettingService>().GetSettings<SettingsTelegram>();
            (tg.ApiKey, tg.ChatId, tg.Enabled) = ("123:abc", "42", true);
            var m = await Create(new MovingAlert { TriggerEvery = 100, AlertDirection = AlertDirection.Both });
            try
            {
                // Sets the moving alert's band around p0+1 before the measured moves.
                await TickAt(p0 + 1);
                decimal up = p0 + 150, down = p0 - 150;
                await TickAt(up);
                await Until(() => telegram.Received.Count == 1);
                // With p0=60020, up=60170 and the message names 60100, the highest step passed
                // going up.
                Assert.StartsWith($"BTC crossed above {DecimalFormatter.Format(up - up % 100)} USDT.", telegram.Received[0].Text);
                await TickAt(down);
                await Until(() => telegram.Received.Count == 2);
                // down=59870 gives 59800+100=59900, the last step passed on the way down from the
                // 60100–60200 band.
                Assert.StartsWith($"BTC dropped below {DecimalFormatter.Format(down - down % 100 + 100)} USDT.", telegram.Received[1].Text);
            }
            finally
            {
                tg.Enabled = false;
                Environment.SetEnvironmentVariable("QUALAFEN_ENDPOINT_TELEGRAM", null);
                await C.Resolve<IAlertRequestsService>().Remove(m.Id);
                // Puts the price back to p0 so the next test starts from the starting price.
                await TickAt(p0);
            }
        }

        [Fact]
        public async Task AReachedAlertNotifiesEachEnabledChannelOnceAndTheTestSendsWork()
        {
            var (_, _, p0) = await Huobi.Value;
            var dir = QualaFen.Tests.Common.TestContainer.TempDir();
            var script = Path.Combine(dir, "app.sh");
            var argsFile = Path.Combine(dir, "args.txt");
            // The script writes each argument it gets on its own line into args.txt next to
            // itself. chmod makes it executable, so this test needs a Unix shell.
            File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            using var smtp = new SmtpStandIn();
            using var telegram = new TelegramStandIn();
            using var hooks = new WebhookListener();
            Environment.SetEnvironmentVariable("QUALAFEN_ENDPOINT_TELEGRAM", telegram.BaseUrl);

            var settings = C.Resolve<ISettingService>();
            var email = settings.GetSettings<SettingsEmail>();
            var tg = settings.GetSettings<SettingsTelegram>();
            var webhooks = settings.GetSettings<SettingsWebhooks>();
            var apps = settings.GetSettings<SettingsLocalApps>();
            (email.Provider, email.Host, email.Port, email.EnableSsl, email.SenderEmail) = (EmailProviderPresets.Custom, "127.0.0.1", smtp.Port, false, "alerts@qualafen.test");
            // Only the first recipient lists AlertPriceReached, and the test expects alert mail to
            // reach only that address.
            email.Recipients = new List<EmailRecipientEntry>
            {
                new() { Email = "me@qualafen.test", IsValid = true, AlertTriggers = new List<string> { "Notifications.AlertPriceReached" } },
                new() { Email = "other@qualafen.test", IsValid = true }
            };
            (tg.ApiKey, tg.ChatId) = ("123:abc", "42");
            // The third webhook is disabled, so exactly two calls are expected per alert.
            webhooks.Webhooks = new List<WebhookEntry>
            {
                new() { Url = hooks.Url + "get?x=1", Method = "GET" }, new() { Url = hooks.Url + "post", Method = "POST" },
                new() { Url = hooks.Url + "off", Method = "POST", Enabled = false }
            };
            apps.LocalApps = new List<LocalAppEntry> { new() { Path = script, AdditionalArguments = "--extra" } };
            // One switch for all four channels: the chained assignment gives each the same value.
            void Enable(bool on) => email.Enabled = tg.Enabled = webhooks.Enabled = apps.Enabled = on;
            var alerts = C.Resolve<IAlertRequestsService>();
            try
            {
                Enable(true);
                decimal p1 = p0 + 150;
                // The message goes into the GET webhook's query as it is, # included.
                var up = await Create(new CrossingAlert { TargetPrice = p0 + 100, AlertDirection = AlertDirection.Up, OptionalMessage = "Take profit #2" });
                await TickAt(p1);
                // Waits until every channel has delivered. The extra 500 ms gives any duplicate
                // time to arrive before the Single checks below.
                await Until(() => smtp.Received.Count == 1 && telegram.Received.Count == 1 && hooks.Calls.Count == 2 && File.Exists(argsFile) && File.ReadAllText(argsFile).Contains("--extra"));
                await Task.Delay(500);
                var sentence = $"BTC crossed above {DecimalFormatter.Format(p0 + 100)} USDT. Currently: {DecimalFormatter.Format(p1)} USDT";
                Assert.Equal(new[] { "me@qualafen.test" }, smtp.Received.Single().To);
                Assert.Contains(sentence, smtp.Received[0].Body);
                Assert.Contains("Take profit #2", smtp.Received[0].Body);
                // Telegram gets the sentence, a newline and the alert's own message.
                Assert.Equal(("123:abc", "42", sentence + "\nTake profit #2"), (telegram.Received.Single().Key, telegram.Received[0].ChatId, telegram.Received[0].Text));
                var get = hooks.Calls.Single(c => c.Method == "GET");
                var post = hooks.Calls.Single(c => c.Method == "POST");
                Assert.Equal("/hook/post", post.Path);
                var payload = JsonConvert.DeserializeObject<Dictionary<string, string>>(post.Body);
                Assert.Equal(("price", "BTC/USDT", p1.ToString(CultureInfo.InvariantCulture), (p0 + 100).ToString(CultureInfo.InvariantCulture), "up", "Take profit #2"),
                    (payload["type"], payload["symbol"], payload["price"], payload["triggerPrice"], payload["direction"], payload["message"]));
                // Splits each pair at its first '=' only, so a value that contains '=' stays
                // whole. It then unescapes the value.
                var query = get.Query.TrimStart('?').Split('&').Select(kv => kv.Split(new[] { '=' }, 2)).ToDictionary(kv => kv[0], kv => Uri.UnescapeDataString(kv[1]));
                Assert.Equal(("/hook/get", "1"), (get.Path, query["x"]));
                // The GET query carries the same fields as the POST JSON body, plus the x=1
                // already in the configured URL.
                Assert.Equal(payload.OrderBy(x => x.Key), query.Where(x => x.Key != "x").OrderBy(x => x.Key));
                var args = File.ReadAllLines(argsFile);
                // The fixed first argument comes before the alert fields, and the configured extra
                // argument comes last.
                Assert.Equal("--AlertTriggerInfo=AlertTriggerInfo", args[0]);
                Assert.Equal("--extra", args.Last());
                Assert.Subset(new HashSet<string>(args), new HashSet<string> { "--type=price", "--price=" + payload["price"], "--message=Take profit #2" });

                // Channels off: a reached alert sends nothing.
                Enable(false);
                File.Delete(argsFile);
                // The tick back to p0 falls below p1-100=p0+50, so this downward crossing is
                // reached while every channel is off.
                var down = await Create(new CrossingAlert { TargetPrice = p1 - 100, AlertDirection = AlertDirection.Down });
                Assert.Single(await Collect<AlertPriceReached>(C, 1, n => n.AlertId == down.Id, () => TickAt(p0)));
                await Task.Delay(1000);
                // The counts are still those from the first alert after a 1 s wait, and the script
                // did not run again.
                Assert.Equal((1, 1, 2, false), (smtp.Received.Count, telegram.Received.Count, hooks.Calls.Count, File.Exists(argsFile)));
                await alerts.Remove(up.Id);
                await alerts.Remove(down.Id);

                // The test sends (they go out whatever the channel switches say).
                var notify = C.Resolve<INotificationRequestService>();
                // Test sends use a fixed sample price of 60123. They go out with every channel
                // switch off.
                var sample = $"BTC-USDT alert triggered. Currently: {DecimalFormatter.Format(60123m)} USDT";
                // The test e-mail returns the address it was sent to.
                Assert.Equal("me@qualafen.test", await notify.SendTestEmailNotification());
                Assert.Contains(sample, smtp.Received.Last().Body);
                await notify.SendTestTelegramNotification();
                Assert.Equal(sample, telegram.Received.Last().Text.Trim());
                await notify.SendTestWebhookNotification();
                // Two more calls, one for each enabled webhook.
                await Until(() => hooks.Calls.Count == 4);
                await notify.SendTestLocalAppNotification();
                await Until(() => File.Exists(argsFile) && File.ReadAllText(argsFile).Contains("--extra"));
                Assert.Contains("--type=PriceReached", File.ReadAllLines(argsFile));
                var chrome = await Collect<ChromeNotificationAdded>(C, 1, _ => true, () => C.Resolve<IChromeNotificationRequestsService>().Add(ChromeNotificationType.Warning, "Title", "Body"));
                Assert.Equal((ChromeNotificationType.Warning, "Title", "Body"), (chrome.Single().Notification.Type, chrome[0].Notification.Title, chrome[0].Notification.Content));

                email.Recipients = new List<EmailRecipientEntry>();
                // With no recipients the test e-mail throws a plain Exception with this message.
                var error = await Assert.ThrowsAsync<Exception>(() => notify.SendTestEmailNotification());
                Assert.Equal("Unable to send test email - No recipient of that type configured", error.Message);
            }
            finally
            {
                // Switches every channel off even when an assertion failed, since the settings are
                // shared with other tests.
                Enable(false);
                Environment.SetEnvironmentVariable("QUALAFEN_ENDPOINT_TELEGRAM", null);
            }
        }

        /// <summary>Records each call made to http://127.0.0.1:PORT/hook/.</summary>
        private sealed class WebhookListener : IDisposable
        {
            private readonly HttpListener _listener = new();
            public readonly List<(string Method, string Path, string Query, string Body)> Calls = new();
            public string Url { get; }

            public WebhookListener()
            {
                // A loopback listener on port 0 finds a free port. It is stopped so HttpListener
                // can take the port under /hook/.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/hook/";
                probe.Stop();
                _listener.Prefixes.Add(Url);
                _listener.Start();
                Task.Run(async () =>
                {
                    while (true)
                    {
                        HttpListenerContext context;
                        // Dispose closes the listener, which makes the pending GetContextAsync
                        // throw, and that ends the loop.
                        try { context = await _listener.GetContextAsync(); } catch { return; }
                        // The whole body is read before the call is recorded.
                        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        // Calls are added under a lock on the list.
                        lock (Calls) Calls.Add((context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.Url.Query, body));
                        // Each call gets the default status and an empty body.
                        context.Response.Close();
                    }
                });
            }

            public void Dispose() => _listener.Close();
        }
    }
}
