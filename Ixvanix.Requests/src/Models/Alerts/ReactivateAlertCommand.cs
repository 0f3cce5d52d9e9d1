/*
 * MediatR command naming one alert by id; its handler returns nothing.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Alerts;

public class ReactivateAlertCommand : IRequest
{
	public string AlertId { get; set; }

	public ReactivateAlertCommand(string alertId)
	{
		AlertId = alertId;
	}
}
