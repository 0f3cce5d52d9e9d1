/*
 * MediatR query answered with a list of ChartsPreset for one exchange, the id fixed at
 * construction.
 */
using MediatR;
using Ixvanix.Models.Models;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.MultiCharts;

public class GetChartPresetsQuery : IRequest<List<ChartsPreset>>
{
	public string ExchangeId { get; }

	public GetChartPresetsQuery(string exchangeId)
	{
		ExchangeId = exchangeId;
	}
}
