/*
 * MediatR query answered with the list of ChartResolution values for one exchange id, given
 * through the constructor but still settable afterwards.
 */
using MediatR;
using Ixvanix.Models.Models;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.Chart
{
	public class GetChartResolutionsQuery : IRequest<List<ChartResolution>>
	{
		public string ExchangeId { get; set; }

		public GetChartResolutionsQuery(string exchangeId)
			=> ExchangeId = exchangeId;
	}
}
