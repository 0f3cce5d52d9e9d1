/*
 * MediatR query answered with a list of Market objects for one read-only exchange id.
 */
using MediatR;
using Ixvanix.Models.Models;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.Markets;

public class GetMarketsQuery : IRequest<List<Market>>
{
	public string ExchangeId { get; }

	public GetMarketsQuery(string exchangeId)
	{
		ExchangeId = exchangeId;
	}
}
