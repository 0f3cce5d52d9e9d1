/*
 * MediatR command with no reply carrying the whole ExchangeBase object, not just its id.
 */
using MediatR;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Requests.Models.Exchanges;

public class RemoveExchangeCommand : IRequest
{
	public ExchangeBase Exchange { get; }

	public RemoveExchangeCommand(ExchangeBase exchange)
	{
		Exchange = exchange;
	}
}
