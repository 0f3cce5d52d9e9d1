/*
 * Registers the exchange with Autofac. Account is keyed as an ExchangeBase account, and the three
 * API implementations are named by Account's full type name, so the APIs for an account can be
 * resolved from its type name.
 */
using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.KuCoin.APIs;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models.Exchanges;
using Autofac;
using System;

namespace Ixvanix.Exchange.KuCoin.Misc
{
    public class ServicesRegistration : IServicesRegistration
    {
        private readonly String _typeName = typeof(Account).FullName;

        public void Register(ContainerBuilder builder)
        {
            builder.RegisterType<Account>().Keyed<ExchangeBase>(RegistrationKey.Account);

            builder.RegisterType<AccountApi>().Named<IAccountApi>(_typeName);
            builder.RegisterType<ExchangeDataApi>().Named<IExchangeDataApi>(_typeName);
            builder.RegisterType<MarketDataApi>().Named<IMarketDataApi>(_typeName);
        }
    }
}
