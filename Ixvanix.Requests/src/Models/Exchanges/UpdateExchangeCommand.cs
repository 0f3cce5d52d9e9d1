/*
 * MediatR command with no reply carrying a full ExchangeBase, fixed once the command is built.
 */
using MediatR;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Requests.Models.Exchanges;

public class UpdateExchangeCommand : IRequest
{
	public ExchangeBase Exchange { get; }

	public UpdateExchangeCommand(ExchangeBase exchange)
	{
		Exchange = exchange;
	}
}
