/*
 * Parameterless MediatR query answered with a list of CoinInfo records.
 */
using MediatR;
using Ixvanix.Models.Models.AssetInfo;
using System.Collections.Generic;

namespace Ixvanix.Requests.Models.AssetsInfo;

public class GetAllAssetsBasicInfoQuery : IRequest<List<CoinInfo>>
{
}
