/*
 * Tests coin info served by CoinGeckoStandIn from a temporary CSV, the cache resets of the data
 * clean-up service, and an issue report sent to SupportStandIn. The first and last tests point the
 * app at those servers through the QUALAFEN_ENDPOINT_COINGECKO and QUALAFEN_ENDPOINT_SUPPORT
 * environment variables. These are set for the whole process and not cleared afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using InfoStandIns;
using Ixvanix.Common;
using Ixvanix.Requests.Models.AssetsInfo;
using Ixvanix.Requests.Notifications.CoinInfo;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.AssetInfo.Handlers;
using MediatR;
using Microsoft.Extensions.Configuration;
using QualaFen.Tests.Common;
using Xunit;

namespace QualaFen.Tests.Misc
{
    /// <summary>
    /// Coin info (Ixvanix.Services.AssetInfo) from the CoinGecko stand-in, the data clean-up (Ixvanix.Misc) and the issue report (IssueReporter)
    /// reaching the support stand-in.
    /// </summary>
    public class CoinInfoAndReportsTests
    {
        [Fact]
        public async Task CoinInfoComesFromTheCoinDataStandIn()
        {
            var data = Path.GetTempFileName();
            // ETH's row has a total supply of 0 and an empty genesis date, and both come back as
            // null in the assertions below.
            File.WriteAllLines(data, new[]
            {
                "# id,symbol,name,slug,geckoId,addedUnixSec,priceUsd,totalSupply,circulatingSupply,genesisDate",
                "1,BTC,Bitcoin,bitcoin,bitcoin,1700000000,60000,21000000,19700000,2009-01-03",
                "1027,ETH,Ethereum,ethereum,ethereum,1700000100,3000,0,120000000,",
                "5426,SOL,Solana,solana,solana,1700000200,150,580000000,450000000,2020-03-16",
            });
            using var coins = new CoinGeckoStandIn(data);
            // The endpoint has to be set before the initialize request so the coin service calls
            // this server.
            Environment.SetEnvironmentVariable("QUALAFEN_ENDPOINT_COINGECKO", coins.BaseUrl);
            var container = TestContainer.Container;
            var announced = new ConcurrentQueue<string>();
            var subscriber = new object();
            // Subscribing before the first initialize collects every CoinInfoAdded that either
            // request raises.
            await container.Resolve<ITriggerService>().Subscribe<CoinInfoAdded>(subscriber, n => announced.Enqueue(n.Symbol));

            // The start-up request seeds the cache from the bundled list, then updates it from the provider.
            await container.Resolve<IMediator>().Send(new InitializeCoinInfoServiceRequest());
            var info = container.Resolve<ICoinInfoRequestsService>();
            Assert.Equal(new[] { "BTC", "ETH", "SOL" }, (await info.GetAllAssetsBasicInfo()).Select(c => c.Symbol).OrderBy(s => s));
            var eth = await info.GetBasicAssetInfo("ETH");
            Assert.Equal(("1027", "Ethereum", "ethereum", "ethereum"), (eth.Id, eth.Name, eth.Slug, eth.GeckoId));

            var btc = await info.GetExtendedAssetInfo("BTC");
            // Market cap is price times circulating supply, not total supply: 60000 × 19,700,000 =
            // 1,182,000,000,000.
            Assert.Equal(("BTC", 1, 60000d * 19700000, 21000000L, 19700000L, "2009-01-03"),
                (btc.Symbol, btc.Rank, btc.MarketCap, btc.TotalSupply, btc.CirculatingSupply, btc.GenesisDate));
            var ethInfo = await info.GetExtendedAssetInfo("ETH");
            Assert.Equal((2, (long?)null, (string)null), (ethInfo.Rank, ethInfo.TotalSupply, ethInfo.GenesisDate));
            // An unknown symbol gives null, not an exception.
            Assert.Null(await info.GetExtendedAssetInfo("XYZ"));
            Assert.Empty(await container.Resolve<IMediator>().Send(new GetAssetLinksQuery("SOL")));

            // An update asks only for the coins after the last list: nothing is announced twice.
            await container.Resolve<IMediator>().Send(new InitializeCoinInfoServiceRequest());
            // Waits up to 50 × 20 ms, about 1 s, for three announcements, then 100 ms more so a
            // repeated announcement would have time to arrive and break the next assertion.
            for (var i = 0; i < 50 && announced.Count < 3; i++) await Task.Delay(20);
            await Task.Delay(100);
            Assert.Equal(new[] { "BTC", "ETH", "SOL" }, announced.OrderBy(s => s));
            container.Resolve<ITriggerService>().UnsubscribeFromAll(subscriber);
        }

        [Fact]
        public async Task ResetCacheAndResetAllDataEmptyTheCache()
        {
            // A cache of its own, so the shared one of the other tests stays.
            ICacheService cache = new EasyCachingCacheService(new ConfigurationBuilder().Build());
            // The instance registered in the child scope overrides ICacheService for services
            // resolved from that scope, so the clean-up service works on this cache.
            using var scope = TestContainer.Container.BeginLifetimeScope(b => b.RegisterInstance(cache).As<ICacheService>());
            var cleanUp = scope.Resolve<IDataCleanUpRequestsService>();
            cache.Set("Market_x_1", 1);
            await cleanUp.ResetCache();
            Assert.True(cache.IsEmpty());
            cache.Set("Exchange_x", 2);
            // ResetSettings empties the cache as well, shown by a key set after the first reset.
            await cleanUp.ResetSettings();
            Assert.True(cache.IsEmpty());
        }

        [Fact]
        public async Task IssueReportWithTheNewestLogReachesTheSupportStandIn()
        {
            using var support = new SupportStandIn();
            Environment.SetEnvironmentVariable("QUALAFEN_ENDPOINT_SUPPORT", support.BaseUrl);
            var dir = TestContainer.TempDir();
            Directory.CreateDirectory(Path.Combine(dir, "Logs"));
            File.WriteAllText(Path.Combine(dir, "Logs", "log-20240101.txt"), "older");
            // Only the log whose name sorts later should be attached, so the report's log must be
            // exactly "newest line".
            File.WriteAllText(Path.Combine(dir, "Logs", "log-20240102.txt"), "newest line");
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["DataDir"] = dir }).Build();

            await new IssueReporter(config).SendReportAsync("The chart froze", true, "me@example.org");
            var report = Assert.Single(support.Received);
            // The report reaches the support server on /service/reportIssue with its text, the
            // contact address and the attached log.
            Assert.Equal(("/service/reportIssue", "The chart froze", "me@example.org", "newest line"), (report.Path, report.Text, report.Email, report.Log));
        }
    }
}
