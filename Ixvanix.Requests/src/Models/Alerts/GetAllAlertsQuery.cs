/*
 * MediatR query carrying a MarketId, answered with a list of Alert objects.
 */
using MediatR;
using Ixvanix.Models.Models.Alerts;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.Alerts;

public class GetAllAlertsQuery : IRequest<List<Alert>>
{
	public string MarketId { get; set; }
}
