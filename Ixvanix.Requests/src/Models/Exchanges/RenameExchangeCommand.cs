/*
 * MediatR command with no reply pairing an exchange id with a name string, both settable.
 */
using MediatR;

namespace Ixvanix.Requests.Models.Exchanges;

public class RenameExchangeCommand : IRequest
{
	public string ExchangeId { get; set; }
	public string Name { get; set; }

	public RenameExchangeCommand(string exchangeId, string name)
	{
		ExchangeId = exchangeId;
		Name = name;
	}
}
