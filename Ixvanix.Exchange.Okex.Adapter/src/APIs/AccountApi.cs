using Ixvanix.Common.SDK;
using Ixvanix.Models.Models.Exchanges;
using System.Threading.Tasks;

namespace Ixvanix.Exchange.Okex.APIs;

/// <summary>
/// Supplies the exchange's public listing details; Initialize does no setup.
/// </summary>
public class AccountApi : Api, IAccountApi
{
    //Constructor
    public AccountApi(ExchangeBase account) : base(account) { }

    //Interface Implementation
    public Task Initialize() => Task.CompletedTask;

    public Task<ExchangeInfo> GetPublicInfo() => Task.FromResult(new ExchangeInfo
    {
        Name = "OKX",
        SignupUrl = "https://www.okx.com/join",
        ApiManagementUrl = "https://www.okx.com/account/my-api",
        MarketUrlTemplate = "https://www.okx.com/trade-spot/{0!lower}-{1!lower}",
    });
}
