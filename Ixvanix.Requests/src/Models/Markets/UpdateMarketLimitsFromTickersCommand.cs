/*
 * MediatR command with no reply and no constructor; the exchange id and ticker list are set by
 * initializer.
 */
using MediatR;
using Ixvanix.Models.Models;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.Markets;

public class UpdateMarketLimitsFromTickersCommand : IRequest
{
    public string ExchangeId { get; set; }
    public List<MarketTicker> Tickers { get; set; }
}
