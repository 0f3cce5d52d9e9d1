/*
 * Parameterless MediatR query answered with a list of ExchangePluginInfo entries.
 */
using MediatR;
using Ixvanix.Models.Models;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.Exchanges;

public class GetSupportedExchangesQuery : IRequest<List<ExchangePluginInfo>>
{
}
