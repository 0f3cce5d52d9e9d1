/*
 * Answers five MediatR requests about assets by passing each one to ICoinInfoService, and adds no
 * logic beyond awaiting the results. The start-up request runs the two coin-loading steps one
 * after the other. The links query takes the links out of the extended info.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Requests.Models;
using Ixvanix.Requests.Models.AssetsInfo;
using Ixvanix.Services.AssetInfo.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Services.AssetInfo.Handlers
{
    /// <summary>
    /// Start-up request: seeds the coin cache from the bundled list, then updates it from the provider.
    /// </summary>
    public class InitializeCoinInfoServiceRequest : IInitializeServiceRequest
    {
    }

    /// <summary>
    /// MediatR handler for the asset queries; the work is done by ICoinInfoService.
    /// </summary>
    public class AssetInfoRequestHandlers : BaseRequestHandler,
        IRequestHandler<InitializeCoinInfoServiceRequest>,
        IRequestHandler<GetAllAssetsBasicInfoQuery, List<CoinInfo>>,
        IRequestHandler<GetAssetInfoQuery, CoinInfo>,
        IRequestHandler<GetExtendedAssetInfoQuery, ExtendedAssetInfo>,
        IRequestHandler<GetAssetLinksQuery, List<AssetLink>>
    {
        private readonly ICoinInfoService coinInfoService;

        public AssetInfoRequestHandlers(ICoinInfoService coinInfoService, ILogger<AssetInfoRequestHandlers> logger) : base(logger)
        {
            this.coinInfoService = coinInfoService;
        }

        public async Task<Unit> Handle(InitializeCoinInfoServiceRequest request, CancellationToken cancellationToken)
        {
            // Awaited before Update starts, so seeding from the bundled list and the provider
            // update never run at the same time.
            await coinInfoService.InitFromStaticFile();
            await coinInfoService.Update();
            // MediatR's empty result for a request that returns nothing.
            return Unit.Value;
        }

        public Task<List<CoinInfo>> Handle(GetAllAssetsBasicInfoQuery request, CancellationToken cancellationToken) => coinInfoService.GetAllInfos();

        /// <summary>
        /// Looked up by symbol alone, because the request carries no provider.
        /// </summary>
        public Task<CoinInfo> Handle(GetAssetInfoQuery request, CancellationToken cancellationToken) => coinInfoService.GetCoinInfo(request.Symbol);

        public Task<ExtendedAssetInfo> Handle(GetExtendedAssetInfoQuery request, CancellationToken cancellationToken) => coinInfoService.GetExtendedInfo(request.Symbol);

        /// <summary>
        /// When the symbol has no extended info, the null-conditional returns null instead of
        /// throwing.
        /// </summary>
        public async Task<List<AssetLink>> Handle(GetAssetLinksQuery request, CancellationToken cancellationToken) =>
            (await coinInfoService.GetExtendedInfo(request.Symbol))?.Links;
    }
}
