/*
 * MediatR command with no reply and no constructor: exchange, market, resolution and dialog id are
 * all set by initializer.
 */
using MediatR;

namespace Ixvanix.Requests.Models.WatchItems;

public class AddToQuickChartsCommand : IRequest
{
    public string ExchangeId { get; set; }
    public string MarketId { get; set; }
    public string Resolution { get; set; }
    public string DialogId { get; set; }
}
