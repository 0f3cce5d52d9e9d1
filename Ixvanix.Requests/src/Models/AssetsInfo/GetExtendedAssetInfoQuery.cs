/*
 * MediatR query answered with an ExtendedAssetInfo; the symbol is set once through the constructor
 * and has no setter.
 */
using MediatR;
using Ixvanix.Models.Models.AssetInfo;

namespace Ixvanix.Requests.Models.AssetsInfo;

public class GetExtendedAssetInfoQuery : IRequest<ExtendedAssetInfo>
{
	public string Symbol { get; }

	public GetExtendedAssetInfoQuery(string symbol)
	{
		Symbol = symbol;
	}
}
