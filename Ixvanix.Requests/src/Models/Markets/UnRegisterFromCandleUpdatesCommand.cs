/*
 * MediatR command with no reply holding a market and resolution, both read-only, unlike the
 * register command's settable Resolution.
 */
using MediatR;
using Ixvanix.Models.Models;

namespace Ixvanix.Requests.Models.Markets;

public class UnRegisterFromCandleUpdatesCommand : IRequest
{
	public Market Market { get; }
	public string Resolution { get; }

	public UnRegisterFromCandleUpdatesCommand(Market market, string resolution)
	{
		Market = market;
		Resolution = resolution;
	}
}
