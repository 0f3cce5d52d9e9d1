/*
 * MediatR query answered with a list of AssetLink entries for one symbol, which is read-only once
 * the query is built.
 */
using MediatR;
using Ixvanix.Models.Models.AssetInfo;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.AssetsInfo;

public class GetAssetLinksQuery : IRequest<List<AssetLink>>
{
	public string Symbol { get; }

	public GetAssetLinksQuery(string symbol)
	{
		Symbol = symbol;
	}
}
