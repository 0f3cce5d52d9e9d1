/*
 * MediatR query answered with one Market; the constructor takes the market id first and the
 * exchange id second, so swapping arguments goes unnoticed.
 */
using MediatR;
using Ixvanix.Models.Models;

namespace Ixvanix.Requests.Models.Markets;

public class GetMarketQuery : IRequest<Market>
{
    public string MarketId { get; set; }
    public string ExchangeId { get; set; }

    public GetMarketQuery(string marketId, string exchangeId)
    {
        MarketId = marketId;
        ExchangeId = exchangeId;
    }
}
