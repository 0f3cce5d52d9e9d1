/*
 * Carries no data; a MediatR request whose handler returns no value.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Alerts;

public class ClearTriggeredAlertsCommand : IRequest
{
}
