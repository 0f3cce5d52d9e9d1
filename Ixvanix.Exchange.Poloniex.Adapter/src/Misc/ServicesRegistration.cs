/*
 * Registers this adapter's Account and its three API implementations in the Autofac container. The
 * APIs are named by Account's full type name, so lookups with that name resolve this exchange's
 * implementations.
 */
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Poloniex.APIs;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models.Exchanges;
using Autofac;

namespace Ixvanix.Exchange.Poloniex.Misc
{
    public class ServicesRegistration : IServicesRegistration
    {
        private readonly string _mainServiceKey = typeof(Account).FullName;

        public void Register(ContainerBuilder builder)
        {
            // The account is keyed by RegistrationKey.Account under ExchangeBase, so it can be
            // resolved alongside other exchanges' accounts.
            builder.RegisterType<Account>().Keyed<ExchangeBase>(RegistrationKey.Account);

            builder.RegisterType<AccountApi>().Named<IAccountApi>(_mainServiceKey);
            builder.RegisterType<ExchangeDataApi>().Named<IExchangeDataApi>(_mainServiceKey);
            builder.RegisterType<MarketDataApi>().Named<IMarketDataApi>(_mainServiceKey);
        }
    }
}
