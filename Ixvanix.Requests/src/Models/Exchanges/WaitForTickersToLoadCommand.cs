/*
 * MediatR command holding one settable exchange id; its Send task completes with no value.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Exchanges;

public class WaitForTickersToLoadCommand : IRequest
{
    public string ExchangeId { get; set; }

    public WaitForTickersToLoadCommand(string exchangeId)
    {
        ExchangeId = exchangeId;
    }
}
