/*
 * MediatR query answered with one ExchangeBase, whose id is given once at construction.
 */
using MediatR;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Requests.Models.Exchanges;

public class GetExchangeQuery : IRequest<ExchangeBase>
{
	public string ExchangeId { get; }

	public GetExchangeQuery(string exchangeId)
	{
		ExchangeId = exchangeId;
	}
}
