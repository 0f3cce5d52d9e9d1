/*
 * MediatR command with no reply; Market is fixed at construction while Resolution keeps a public
 * setter.
 */
using MediatR;
using Ixvanix.Models.Models;

namespace Ixvanix.Requests.Models.Markets;

public class RegisterForCandleUpdatesCommand : IRequest
{
	public Market Market { get; }
	public string Resolution { get; set; }

	public RegisterForCandleUpdatesCommand(Market market, string resolution)
	{
		Market = market;
		Resolution = resolution;
	}
}
