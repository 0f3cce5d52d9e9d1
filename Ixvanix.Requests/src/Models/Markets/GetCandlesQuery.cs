/*
 * MediatR query answered with a list of CandleInfo for one market between From and To at a
 * resolution string, all read-only after construction.
 */
using MediatR;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.Markets;

public class GetCandlesQuery : IRequest<List<CandleInfo>>
{
	public Market Market { get; }
	public long From { get; }
	public long To { get; }
	public string Resolution { get; }

	public GetCandlesQuery(Market market, long from, long to, string resolution)
	{
		Market = market;
		From = from;
		To = to;
		Resolution = resolution;
	}
}
