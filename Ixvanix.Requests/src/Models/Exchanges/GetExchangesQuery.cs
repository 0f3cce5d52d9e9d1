/*
 * Parameterless MediatR query answered with a list of ExchangeBase objects.
 */
using MediatR;
using Ixvanix.Models.Models.Exchanges;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.Exchanges;

public class GetExchangesQuery : IRequest<List<ExchangeBase>>
{
}
