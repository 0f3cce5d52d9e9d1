using Ixvanix.Common;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Okex.APIs;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models.Exchanges;
using Autofac;

// ReSharper disable MissingBlankLines
// ReSharper disable SuggestVarOrType_BuiltInTypes
// ReSharper disable JoinDeclarationAndInitializer
// ReSharper disable RedundantExplicitArrayCreation
// ReSharper disable InvertIf
// ReSharper disable SuggestVarOrType_Elsewhere
// ReSharper disable ConvertTypeCheckToNullCheck
// ReSharper disable ParameterHidesMember
// ReSharper disable EmptyConstructor
#pragma warning disable CS8618

namespace Ixvanix.Exchange.Okex.Misc;

/// <summary>
/// Account is keyed by RegistrationKey.Account, while each API is named by Account's full type
/// name, which lets the container resolve this exchange's services from its account type.
/// </summary>
public class ServicesRegistration : IServicesRegistration
{
    //Private
    private readonly string _keyedExchangeTypeName = typeof(Account).FullName!;
    
    
    //Constructor
    public ServicesRegistration() { }


    //Interface Implementation
    public void Register(ContainerBuilder builder)
    {
        // AccountApi, ExchangeDataApi and MarketDataApi cast the account to Account in the Api
        // constructor, so this registration and the named ones must use the same Account type.
        builder.RegisterType<Account>().Keyed<ExchangeBase>(RegistrationKey.Account);
        builder.RegisterType<AccountApi>().Named<IAccountApi>(_keyedExchangeTypeName);
        builder.RegisterType<ExchangeDataApi>().Named<IExchangeDataApi>(_keyedExchangeTypeName);
        builder.RegisterType<MarketDataApi>().Named<IMarketDataApi>(_keyedExchangeTypeName);
    }
}
