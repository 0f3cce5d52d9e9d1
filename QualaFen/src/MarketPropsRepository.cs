/*
 * Keeps per-market view preferences (chart state, chart resolution and favorite flag) as
 * MarketProps records in the "main" database's MarketProps collection. Each method opens the
 * database and collection afresh, so the calls share no state beyond the injected storage service.
 * The setters look up the record by market id, create one keyed by that id when none exists,
 * change a single field and upsert it, so fields stored earlier survive. All work runs
 * synchronously, and the returned tasks are already complete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixvanix.App.Models;
using Ixvanix.Common;
using Ixvanix.Common.Storage;

internal sealed class MarketPropsRepository : IMarketProvider
{
    private readonly ICacheService _cacheService;
    private readonly IStorageService _storageService;

    public MarketPropsRepository(ICacheService cacheService, IStorageService storageService)
    {
        _cacheService = cacheService;
        _storageService = storageService;
    }

    /// <inheritdoc />
    public async Task<List<MarketProps>> GetMarketsAsync()
    {
        IDatabase database = _storageService.GetDatabase("main");

        IDatabaseCollection<MarketProps> col = database.GetCollection<MarketProps>();

        // FindAll runs to completion before the await, and Task.FromResult only wraps its result,
        // so the caller's thread does the reading.
        List<MarketProps> list = await Task.FromResult(col.FindAll());

        return list;
    }

    public Task<MarketProps> GetMarketAsync(string marketId)
    {
        IDatabase database = _storageService.GetDatabase("main");

        IDatabaseCollection<MarketProps> col = database.GetCollection<MarketProps>();

        // When no record has this id, FindById yields null here, the same absence the setters test
        // for, and it is passed on unchanged.
        MarketProps marketProps = col.FindById(marketId);

        return Task.FromResult(marketProps);
    }

    public async Task SetChartStateAsync(string marketId, string chartState)
    {
        IDatabase database = _storageService.GetDatabase("main");

        IDatabaseCollection<MarketProps> col = database.GetCollection<MarketProps>();

        MarketProps m = col.FindById(marketId);
        // Creating a record keyed by marketId lets the first setting for a market that has never
        // been stored persist, rather than being dropped.
        if (m == null)
        {
            m = new MarketProps();
            m.MarketId = marketId;
        }
        m.ChartState = chartState;
        // Upsert stores the record whether it was found or just created, so one call covers both
        // the insert and the update case.
        col.Upsert(m);

        await Task.CompletedTask;
    }

    public async Task SetChartResolutionAsync(string marketId, string chartResolution)
    {
        IDatabase database = _storageService.GetDatabase("main");

        IDatabaseCollection<MarketProps> col = database.GetCollection<MarketProps>();

        MarketProps m = col.FindById(marketId);
        if (m == null)
        {
            m = new MarketProps();
            m.MarketId = marketId;
        }
        m.ChartResolution = chartResolution;
        // Same find-or-create pattern as SetChartStateAsync; only ChartResolution changes.
        col.Upsert(m);

        await Task.CompletedTask;
    }

    public async Task SetFavoriteAsync(string marketId, bool isFavorite)
    {
        IDatabase database = _storageService.GetDatabase("main");

        IDatabaseCollection<MarketProps> col = database.GetCollection<MarketProps>();

        MarketProps m = col.FindById(marketId);
        if (m == null)
        {
            m = new MarketProps();
            m.MarketId = marketId;
        }
        // A newly created record gets only MarketId and IsFavorite here, and its chart fields keep
        // their defaults until their own setters run.
        m.IsFavorite = isFavorite;
        col.Upsert(m);

        await Task.CompletedTask;
    }
}
