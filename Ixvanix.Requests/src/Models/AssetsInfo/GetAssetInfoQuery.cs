/*
 * MediatR query answered with one CoinInfo; the symbol is fixed at construction, having no setter.
 */
using MediatR;
using Ixvanix.Models.Models.AssetInfo;

namespace Ixvanix.Requests.Models.AssetsInfo;

public class GetAssetInfoQuery : IRequest<CoinInfo>
{
	public string Symbol { get; }

	public GetAssetInfoQuery(string symbol)
	{
		Symbol = symbol;
	}
}
