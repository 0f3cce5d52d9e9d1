/*
 * MediatR command carrying one alert id; no result comes back to the sender.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Alerts;

public class RemoveAlertCommand : IRequest
{
	public string AlertId { get; set; }

	public RemoveAlertCommand(string alertId)
	{
		AlertId = alertId;
	}
}
