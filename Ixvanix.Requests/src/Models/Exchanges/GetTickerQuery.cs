/*
 * MediatR query answered with one MarketTicker; a pair is named by its base and quote symbols on a
 * given exchange, all still settable after construction.
 */
using MediatR;
using Ixvanix.Models.Models;

namespace Ixvanix.Requests.Models.Exchanges;

public class GetTickerQuery : IRequest<MarketTicker>
{
    public string ExchangeId { get; set; }
    public string BaseSymbol { get; set; }
    public string QuoteSymbol { get; set; }

    public GetTickerQuery(string exchangeId, string baseSymbol, string quoteSymbol)
    {
        ExchangeId = exchangeId;
        BaseSymbol = baseSymbol;
        QuoteSymbol = quoteSymbol;
    }
}
