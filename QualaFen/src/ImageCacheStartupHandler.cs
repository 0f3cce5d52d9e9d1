/*
 * Handles the startup request in a fixed order. It launches the local HTTP server without awaiting
 * it and then waits for the cache loader. Next it points the image control at the configured temp
 * folder and seeds that folder from a bundled cache-images directory. A failure while seeding is
 * logged as a warning and does not fail the request.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ixvanix.App.Services;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Requests.Requests;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;

internal sealed class ImageCacheStartupHandler : BaseRequestHandler, IRequestHandler<InitializeDebugSettingsRequest>
{
    private readonly ICacheLoader cacheLoader;
    private readonly IConfiguration configuration;

    public ImageCacheStartupHandler(ICacheLoader loader,
        ISettingService settingService,
        IUpdateChecker updateChecker,
        IConfiguration config,
        IExchangeRequestsService exchangeRequestsService,
        ICoinInfoRequestsService coinInfoRequestsService,
        ISchedulerService schedulerService,
        ILogger<ImageCacheStartupHandler> logger) : base(logger)
    {
        configuration = config;
        cacheLoader = loader;
    }

    public async Task<Unit> Handle(InitializeDebugSettingsRequest request, CancellationToken cancellationToken)
    {
        #pragma warning disable 4014
        // Not awaited, so a failed start does not surface here. The token only stops the task if
        // it is cancelled before starting.
        Task.Run(ServerLifecycle.StartServer, cancellationToken);
        #pragma warning restore 4014

        await cacheLoader.Load();

        // Must be set before EnsureImageCache, which reads this folder back.
        EvtaRia.Controls.CachedImage.ImageCacheFolder = configuration["ImageTempDir"];
        EnsureImageCache();

        return await Task.FromResult(Unit.Value);
    }

    private void EnsureImageCache()
    {
        try
        {
            var cacheFolder = CachedImage.ImageCacheFolder;
            // The bundled cache-images folder is copied only when present and when the target is
            // missing or fails the HasAny check.
            if (!Directory.Exists("cache-images")) return;
            // A folder that already holds files is left untouched, so earlier cached images are
            // not overwritten.
            if (Directory.Exists(cacheFolder) && Directory.GetFiles(cacheFolder).HasAny()) return;
            Utils.Copy("cache-images", cacheFolder);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Ensure Image Cache");
        }
    }
}
