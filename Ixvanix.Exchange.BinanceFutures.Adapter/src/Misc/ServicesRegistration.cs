/*
 * Wires the futures adapter into an Autofac container: the account type is registered under the
 * account key, and each API implementation is named by the account's full type name, so a lookup
 * by that name yields these classes.
 */
using System.Net.Security;
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.BinanceFutures.APIs;
using Ixvanix.Exchange.BinanceFutures.Models;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Enums;
using Autofac;

namespace Ixvanix.Exchange.BinanceFutures.Misc;

public class ServicesRegistration:IServicesRegistration
{
    /// <summary>
    /// Evaluates to "Ixvanix.Exchange.BinanceFutures.Account", the name that every API registration
    /// below uses.
    /// </summary>
    private readonly string _typeName = typeof(Account).FullName;
    
    public ServicesRegistration()
    {
    }

    public void Register(ContainerBuilder builder)
    {
        builder.RegisterType<Account>()
            .Keyed<Ixvanix.Models.Models.Exchanges.ExchangeBase>(RegistrationKey.Account);

        builder.RegisterType<AccountApi>()
            .Named<IAccountApi>(_typeName);

        builder
            .RegisterType<ExchangeDataApi>()
            .Named<IExchangeDataApi>(_typeName);

        builder
            .RegisterType<Ixvanix.Exchange.BinanceFutures.APIs.MarketDataApi>()
            .Named<IMarketDataApi>(_typeName);
    }
}
