/*
 * Bundles an alert with the exchange and market ids it belongs to, sent through MediatR without a
 * reply.
 */
using MediatR;
using Ixvanix.Models.Models.Alerts;

namespace Ixvanix.Requests.Models.Alerts;

public class CreateAlertCommand : IRequest
{
	public string ExchangeId { get; set; }
	public string MarketId { get; set; }
	public Alert Alert { get; set; }

	public CreateAlertCommand(string exchangeId, string marketId, Alert alert)
	{
		ExchangeId = exchangeId;
		MarketId = marketId;
		Alert = alert;
	}
}
