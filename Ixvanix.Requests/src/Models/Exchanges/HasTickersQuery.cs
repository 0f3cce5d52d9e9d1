/*
 * MediatR query answered with a bool, carrying only the exchange id to check.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Exchanges;

public class HasTickersQuery : IRequest<bool>
{
    public string ExchangeId { get; set; }

    public HasTickersQuery(string exchangeId)
    {
        ExchangeId = exchangeId;
    }
}
