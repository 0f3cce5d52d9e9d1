/*
 * Same shape as RegisterForTickerStreamCommand: one read-only exchange id and no reply.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Exchanges;

public class UnregisterFromTickerStreamCommand : IRequest
{
	public string ExchangeId { get; }

	public UnregisterFromTickerStreamCommand(string exchangeId)
	{
		ExchangeId = exchangeId;
	}
}
