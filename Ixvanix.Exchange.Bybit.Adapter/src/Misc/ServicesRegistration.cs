using Autofac;
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Bybit.APIs;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Exchange.Bybit.Misc
{
    /// <summary>
    /// Registers the spot account and its APIs, named by the Account's full type name.
    /// </summary>
    public class ServicesRegistration : IServicesRegistration
    {
        readonly string key = typeof(Account).FullName;

        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<Account>().Keyed<ExchangeBase>(RegistrationKey.Account);
            builder.RegisterType<AccountApi>().Named<IAccountApi>(key);
            builder.RegisterType<ExchangeDataApi>().Named<IExchangeDataApi>(key);
            builder.RegisterType<MarketDataApi>().Named<IMarketDataApi>(key);
        }
    }
}
