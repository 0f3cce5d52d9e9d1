/*
 * MediatR command with no reply carrying the read-only id of one exchange.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Exchanges;

public class RegisterForTickerStreamCommand : IRequest
{
	public string ExchangeId { get; }

	public RegisterForTickerStreamCommand(string exchangeId)
	{
		ExchangeId = exchangeId;
	}
}
