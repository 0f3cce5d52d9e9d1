/*
 * Handles a MediatR FinalizeRequest by awaiting the cache loader's Save and then returning Unit.
 */
using System.Threading.Tasks;

internal sealed class SaveCacheRequestHandler : Ixvanix.Common.BaseRequestHandler, MediatR.IRequestHandler<FinalizeRequest>
{
    private readonly Ixvanix.App.Services.ICacheLoader _cacheLoader;

    public SaveCacheRequestHandler(
      Ixvanix.App.Services.ICacheLoader cacheLoader,
      Microsoft.Extensions.Logging.ILogger<SaveCacheRequestHandler> logger)
        : base(logger)
    {
        _cacheLoader = cacheLoader;
    }

    public async System.Threading.Tasks.Task<MediatR.Unit> Handle(
      FinalizeRequest request,
      System.Threading.CancellationToken cancellationToken)
    {
        // The cancellation token is not passed on, so a save that has started runs to completion.
        await this._cacheLoader.Save();
        return MediatR.Unit.Value;
    }
}
