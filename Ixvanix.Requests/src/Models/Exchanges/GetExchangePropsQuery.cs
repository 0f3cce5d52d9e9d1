/*
 * MediatR query answered with ExchangeProps; the exchange id is fixed by the constructor and has
 * no setter.
 */
using MediatR;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Requests.Models.Exchanges;

public class GetExchangePropsQuery : IRequest<ExchangeProps>
{
	public string ExchangeId { get; }

	public GetExchangePropsQuery(string exchangeId)
	{
		ExchangeId = exchangeId;
	}
}
