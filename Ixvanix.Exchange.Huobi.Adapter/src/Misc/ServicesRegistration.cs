/*
 * Registers the account type with Autofac under the account key, and each API class under the
 * account type's full name, so this exchange's APIs are resolved by that name.
 */
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Huobi.APIs;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models.Exchanges;
using Autofac;
using static Ixvanix.Models.Constants.Constants.Endpoints;

namespace Ixvanix.Exchange.Huobi.Misc
{
    public class ServicesRegistration : IServicesRegistration
    {
        readonly string _typeName = typeof(Account).FullName;

        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<Account>()
                .Keyed<ExchangeBase>(RegistrationKey.Account);

            builder.RegisterType<AccountApi>()
                .Named<IAccountApi>(_typeName);

            builder.RegisterType<ExchangeDataApi>()
                .Named<IExchangeDataApi>(_typeName);

            builder.RegisterType<MarketDataApi>()
                .Named<IMarketDataApi>(_typeName);
        }
    }
}
