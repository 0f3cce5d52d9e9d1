/*
 * MediatR request carrying a read-only ExchangeBase and answered with a string result.
 */
using MediatR;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Requests.Models.Exchanges;

public class AddExchangeQuery : IRequest<string>
{
	public ExchangeBase Exchange { get; }

	public AddExchangeQuery(ExchangeBase exchange)
	{
		Exchange = exchange;
	}
}
