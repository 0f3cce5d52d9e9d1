/*
 * MediatR query answered with a list of MarketTicker entries for one exchange, whose id is
 * read-only once set.
 */
using MediatR;
using Ixvanix.Models.Models;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.Exchanges;

public class GetTickersQuery : IRequest<List<MarketTicker>>
{
	public string ExchangeId { get; }

	public GetTickersQuery(string exchangeId)
	{
		ExchangeId = exchangeId;
	}
}
