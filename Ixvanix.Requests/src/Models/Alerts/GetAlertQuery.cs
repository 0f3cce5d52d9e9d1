/*
 * MediatR query whose handler returns one Alert, looked up by AlertId.
 */
using MediatR;
using Ixvanix.Models.Models.Alerts;

namespace Ixvanix.Requests.Models.Alerts;

public class GetAlertQuery : IRequest<Alert>
{
	public string AlertId { get; set; }
}
