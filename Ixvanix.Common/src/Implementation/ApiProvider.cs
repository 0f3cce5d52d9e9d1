/*
 * Resolves an exchange API client for an account from the global container. The name is the
 * account's runtime type full name, and the account is passed as the "account" constructor
 * parameter. The resolved service goes through BuildUp before it is returned. A null account gives
 * null. If the container is not built or nothing is registered under that name, the failure is
 * logged and null is returned.
 */
using System;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models.Exchanges;
using Autofac;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Common.Implementation;

public class ApiProvider : IApiProvider
{
    private readonly ILogger<ApiProvider> _logger;

    public ApiProvider(ILogger<ApiProvider> logger)
    {
        _logger = logger;
    }

    public T Get<T>(ExchangeBase account) where T : class, IExchangeBaseApi
    {
        if (account == null)
            return null;

        try
        {
            var container = ContainerService.GetContainer();
            var serviceName = account.GetType().FullName;
            var serviceType = typeof(T);
            var parameter = new NamedParameter("account", account);

            var service = (T)container.ResolveNamed(serviceName, serviceType, parameter);

            return service.BuildUp();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Td Api Provider not Initialized {0}", typeof(T).FullName);
            return null;
        }
    }
}
