/*
 * MediatR query answered with a list of CandleInfo, asking by candle count rather than a From/To
 * range; market, count and resolution are read-only.
 */
using MediatR;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.Markets;

public class GetLastNCandlesQuery : IRequest<List<CandleInfo>>
{
	public Market Market { get; }
	public long Count { get; }
	public string Resolution { get; }

	public GetLastNCandlesQuery(Market market, long count, string resolution)
	{
		Market = market;
		Count = count;
		Resolution = resolution;
	}
}
