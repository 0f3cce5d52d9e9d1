/*
 * MediatR query answered with a list of MultiChartItem for one workspace, whose id is read-only
 * after construction.
 */
using MediatR;
using Ixvanix.Models.Models;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.MultiCharts;

public class GetAllMultiChartItemsQuery : IRequest<List<MultiChartItem>>
{
	public string WorkspaceId { get; }

	public GetAllMultiChartItemsQuery(string workspaceId)
	{
		WorkspaceId = workspaceId;
	}
}
