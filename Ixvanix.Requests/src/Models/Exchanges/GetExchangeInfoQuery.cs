/*
 * MediatR query answered with the ExchangeInfo for the settable ExchangeId.
 */
using MediatR;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Requests.Models.Exchanges;

public class GetExchangeInfoQuery : IRequest<ExchangeInfo>
{
	public string ExchangeId { get; set; }
}
