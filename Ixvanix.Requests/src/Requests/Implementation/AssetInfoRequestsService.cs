/*
 * Answers asset-information lookups by sending queries through the mediator inherited from
 * RequestServiceBase. Unlike the sibling services, each method here awaits Mediator.Send and
 * returns the unwrapped result instead of passing the task on.
 */
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Requests.Models.AssetsInfo;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests.Implementation
{
    public class AssetInfoRequestsService : RequestServiceBase, ICoinInfoRequestsService
    {
        public AssetInfoRequestsService(IMediator mediator) : base(mediator)
        {
        }

        public async Task<List<CoinInfo>> GetAllAssetsBasicInfo()
        {
            return await Mediator.Send(new GetAllAssetsBasicInfoQuery());
        }

        public async Task<CoinInfo> GetBasicAssetInfo(string symbol)
        {
            // The symbol is given to the query constructor unchanged.
            return await Mediator.Send(new GetAssetInfoQuery(symbol));
        }

        public async Task<ExtendedAssetInfo> GetExtendedAssetInfo(string symbol)
        {
            return await Mediator.Send(new GetExtendedAssetInfoQuery(symbol));
        }
    }
}
