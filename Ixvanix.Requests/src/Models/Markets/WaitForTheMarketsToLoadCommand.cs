/*
 * MediatR command with no reply carrying one settable exchange id.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Markets;

public class WaitForTheMarketsToLoadCommand : IRequest
{
	public string ExchangeId { get; set; }

	public WaitForTheMarketsToLoadCommand(string exchangeId)
	{
		ExchangeId = exchangeId;
	}
}
