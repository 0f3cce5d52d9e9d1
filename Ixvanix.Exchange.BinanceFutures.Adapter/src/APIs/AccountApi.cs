/*
 * Points the shared account API at the futures REST and WebSocket hosts and reports fixed
 * descriptive metadata for this exchange; everything else is inherited unchanged from the base
 * account API, which receives the account in the constructor.
 */
using System;
using System.Threading.Tasks;
using Ixvanix.Exchange.Binance.APIs;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Exchange.BinanceFutures.APIs;

public class AccountApi : Binance.APIs.AccountApi
{
    public AccountApi(ExchangeBase account) : base(account)
    {
    }
    
    /// <summary>
    /// The environment variable is read on every access, so an override set at runtime applies on
    /// the next call; when it is unset the built-in host is used.
    /// </summary>
    protected override string Endpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BINANCEFUTURES") ?? "https://fapi.binance.com/fapi/v1/";
    protected override string SocketEndpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BINANCEFUTURES_WS") ?? "wss://fstream.binance.com/ws/";

    public override async Task<ExchangeInfo> GetPublicInfo()
    {
        // No request is made here: the info is built in memory, and only SignupUrl comes from the
        // base class's Account.
        return await Task.FromResult(new ExchangeInfo()
        {
            Name = "BinanceFutures",
            SignupUrl = Account.SignupUrl,
            HowToConnectTutorialUrl = "https://docs.ixvanix.co/sdk/working-with-exchanges/supported-exchanges#howtoconnect-binance",
            IpWhiteListingRequired = true,
            ApiManagementUrl = "https://www.binance.com/en/my/settings/api-management",
            MarketUrlTemplate = "https://www.binance.com/en/trade/{0}"
        });
    }
}
