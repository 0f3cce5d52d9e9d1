using Ixvanix.Common.SDK;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Requests.Requests;
using Mcp.Bridge;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// The tool handlers: each reads and writes through the request facades the rest of the app uses.
/// </summary>
internal static partial class McpTools
{
    public static JArray GetSchemas() => Catalogue();

    /// <summary>
    /// GetService returns null until the app has finished starting, so tool calls made that early
    /// fail with this message.
    /// </summary>
    static T Svc<T>() where T : class => GetService<T>() ?? throw new InvalidOperationException("QualaFen is still starting; try again in a moment.");

    // ================================================================== read tools

    static async Task<JObject> StatusAsync()
    {
        var exchanges = await Svc<IExchangeRequestsService>().GetExchanges();
        var workspaces = await Svc<IWorkspaceRequestService>().GetAll();
        var charts = 0;
        // Each workspace costs one call to count its charts.
        foreach (var workspace in workspaces) charts += (await Svc<IMultiChartsRequestsService>().Get(workspace.Id)).Count;
        var alerts = await Svc<IAlertRequestsService>().GetAll();
        return new JObject
        {
            ["ok"] = true,
            ["app"] = McpBridge.Host.ServerName,
            ["version"] = McpBridge.GetAppVersion(),
            ["exchanges"] = new JArray(exchanges.Select(e => (object)new JObject { ["id"] = e.Id, ["name"] = e.Title, ["exchange"] = e.GetName() }).ToArray()),
            ["workspaces"] = workspaces.Count,
            ["charts"] = charts,
            ["alerts"] = new JObject { ["active"] = alerts.Count(a => a.Status == AlertStatus.Active), ["triggered"] = alerts.Count(a => a.Status == AlertStatus.Triggered) },
            ["writeEnabled"] = McpBridge.WriteEnabled,
            ["automationEnabled"] = McpBridge.AutomationEnabled
        };
    }

    static async Task<JObject> ExchangesAsync(bool resolutions)
    {
        var list = new JArray();
        foreach (var exchange in await Svc<IExchangeRequestsService>().GetExchanges())
        {
            var json = new JObject { ["id"] = exchange.Id, ["name"] = exchange.Title, ["exchange"] = exchange.GetName() };
            if (resolutions)
                json["resolutions"] = new JArray((await Svc<IChartRequestsService>().GetResolutions(exchange.Id)).Select(r => r.Resolution).ToArray());
            list.Add(json);
        }
        return new JObject { ["ok"] = true, ["exchanges"] = list };
    }

    static async Task<JObject> TickersAsync(JToken args)
    {
        // sortBy is matched case-sensitively and untrimmed, so "Volume" is rejected as unknown.
        string exchangeId = McpEnvelope.Str(args, "exchangeId"), quote = McpEnvelope.Str(args, "quote"), sortBy = McpEnvelope.Str(args, "sortBy") ?? "volume";
        var lookup = await EnsureMarketsAsync(exchangeId);
        if (!lookup.IsOk())
            return lookup.Error;

        var tickerService = Svc<ITickerRequestService>();
        await WaitWithTimeoutAsync(tickerService.WaitForTheTickersToLoad(exchangeId), 15);
        IEnumerable<MarketTicker> list = await tickerService.GetAll(exchangeId) ?? new List<MarketTicker>();
        if (!string.IsNullOrWhiteSpace(quote))
            list = list.Where(t => SameSymbol(t.QuoteSymbol, quote));
        // A ticker whose Volume is null compares false here, so it is dropped whenever minVolume
        // is given.
        if (TryGetDecimal(args, "minVolume", out decimal minVolume))
            list = list.Where(t => t.Volume >= minVolume);

        var symbols = SplitList(McpEnvelope.Str(args, "symbols"));
        if (symbols.Length > 0)
        {
            // A symbols list skips the sort and the limit and returns every match, reported with
            // sortBy "symbols". The quote and minVolume filters above still apply.
            var picked = list.Where(t => symbols.Any(s => SameSymbol(s, t.Symbol) || SameSymbol(s, t.MarketId))).ToList();
            return TickersResult(exchangeId, "symbols", picked.Count, picked);
        }

        Func<IEnumerable<MarketTicker>, IEnumerable<MarketTicker>> sort;
        switch (sortBy)
        {
            // Tickers with no value sort last in all three orders: null volume counts as 0, and
            // null change counts as MinValue falling or MaxValue rising.
            case "volume": sort = l => l.OrderByDescending(t => t.Volume ?? 0m); break;
            case "change": sort = l => l.OrderByDescending(t => t.Change ?? decimal.MinValue); break;
            case "changeDown": sort = l => l.OrderBy(t => t.Change ?? decimal.MaxValue); break;
            case "range": sort = l => l.OrderByDescending(RangeFraction); break;
            case "symbol": sort = l => l.OrderBy(t => t.Symbol, StringComparer.OrdinalIgnoreCase); break;
            default: return Fail("INVALID_ARGUMENT", "Unknown sortBy '" + sortBy + "'. Use volume, change, changeDown, range or symbol.");
        }
        var ordered = sort(list).ToList();
        int limit = McpEnvelope.Int(args, "limit", 50);
        // The reported count is the total before the limit. The limit is 50 when zero or negative,
        // then clamped to 1..500. For example 900 gives 500 and -3 gives 50.
        return TickersResult(exchangeId, sortBy, ordered.Count, ordered.Take(LimitRange(limit <= 0 ? 50 : limit, 1, 500)).ToList());
    }

    static async Task<JObject> ScreenerAsync(string exchangeId, string preset, string quote)
    {
        var lookup = await EnsureMarketsAsync(exchangeId);
        if (!lookup.IsOk())
            return lookup.Error;
        if (string.IsNullOrWhiteSpace(preset))
            return Fail("INVALID_ARGUMENT", "preset is required; qualafen_presets lists the screener codes.");

        var markets = await Svc<IScreenerRequestService>().GetMarkets(exchangeId, quote, preset) ?? new List<Market>();
        var tickers = await Svc<ITickerRequestService>().GetAll(exchangeId) ?? new List<MarketTicker>();
        return new JObject
        {
            ["ok"] = true,
            ["exchangeId"] = exchangeId,
            ["preset"] = preset,
            ["returned"] = markets.Count,
            ["markets"] = new JArray(markets.Select(m => (object)(tickers.FirstOrDefault(t => t.MarketId == m.Id) is MarketTicker t
                ? TickerJson(t) : new JObject { ["marketId"] = m.Id, ["symbol"] = m.Symbol })).ToArray())
        };
    }

    static async Task<JObject> PresetsAsync(string exchangeId, string kind, string quote)
    {
        var lookup = await EnsureMarketsAsync(exchangeId);
        if (!lookup.IsOk())
            return lookup.Error;
        // kind is trimmed and lower-cased, and blank means both.
        kind = string.IsNullOrWhiteSpace(kind) ? "both" : kind.Trim().ToLowerInvariant();
        if (kind != "both" && kind != "charts" && kind != "screener")
            return Fail("INVALID_ARGUMENT", "kind must be 'charts', 'screener' or 'both'.");

        var result = new JObject { ["ok"] = true, ["exchangeId"] = exchangeId };
        if (kind != "screener")
            result["charts"] = new JArray((await Svc<IMultiChartsRequestsService>().GetChartPresets(exchangeId)).Select(p => (object)new JObject
                { ["code"] = p.Code, ["name"] = p.Name, ["description"] = p.Description }).ToArray());
        if (kind != "charts")
            result["screener"] = new JArray((await Svc<IScreenerRequestService>().GetPresets(exchangeId, string.IsNullOrWhiteSpace(quote) ? "USDT" : quote))
                .Select(p => (object)new JObject { ["code"] = p.Code, ["name"] = p.Name }).ToArray());
        return result;
    }

    static async Task<JObject> WorkspacesAsync(string workspaceId, bool charts)
    {
        var workspaces = await Svc<IWorkspaceRequestService>().GetAll();
        if (!string.IsNullOrWhiteSpace(workspaceId))
        {
            // Workspace ids match exactly, with case.
            workspaces = workspaces.Where(w => w.Id == workspaceId).ToList();
            if (workspaces.Count == 0)
                return Fail("NOT_FOUND", "No workspace with id '" + workspaceId + "'.");
        }

        var list = new JArray();
        foreach (var workspace in workspaces)
        {
            var json = new JObject { ["id"] = workspace.Id, ["name"] = workspace.Name, ["rows"] = workspace.Rows, ["columns"] = workspace.Columns, ["layout"] = workspace.Layout };
            if (charts)
                json["charts"] = new JArray((await Svc<IMultiChartsRequestsService>().Get(workspace.Id)).Select(c => (object)ChartJson(c)).ToArray());
            list.Add(json);
        }
        return new JObject { ["ok"] = true, ["workspaces"] = list };
    }

    // ================================================================== write tools

    static async Task<JObject> CreateWorkspaceAsync(string name, int rows, int columns, string layout)
    {
        if (string.IsNullOrWhiteSpace(name))
            return Fail("INVALID_ARGUMENT", "name is required.");
        // The layout is checked before the workspace is added, so an unknown layout leaves no
        // half-made workspace behind.
        if (!string.IsNullOrWhiteSpace(layout) && ChartLayouts.Find(layout) == null)
            return UnknownLayout(layout);

        string id = await Svc<IWorkspaceRequestService>().Add(name.Trim());
        // Zero rows or columns means not given. If any of the three is set, the reply is
        // SetLayoutAsync's, which also carries the shape.
        if (!string.IsNullOrWhiteSpace(layout) || rows > 0 || columns > 0)
            return await SetLayoutAsync(id, rows, columns, layout);
        return new JObject { ["ok"] = true, ["workspaceId"] = id, ["name"] = name.Trim() };
    }

    static async Task<JObject> SetLayoutAsync(string workspaceId, int rows, int columns, string layout)
    {
        var workspace = (await Svc<IWorkspaceRequestService>().GetAll()).FirstOrDefault(w => w.Id == workspaceId);
        if (workspace == null)
            return Fail("NOT_FOUND", "No workspace with id '" + workspaceId + "'.");

        // A named layout brings its own shape; otherwise a grid, with a side that was not given kept at 1.
        var shape = string.IsNullOrWhiteSpace(layout) ? ChartLayout.Grid(LimitRange(rows, 1, 6), LimitRange(columns, 1, 6)) : ChartLayouts.Find(layout);
        if (shape == null)
            return UnknownLayout(layout);

        await Svc<IWorkspaceRequestService>().UpdateLayout(workspace.Id, shape.Rows, shape.Columns, shape.Id);
        return new JObject
        {
            ["ok"] = true, ["workspaceId"] = workspace.Id, ["name"] = workspace.Name,
            ["rows"] = shape.Rows, ["columns"] = shape.Columns, ["layout"] = shape.Id, ["chartsPerScreen"] = shape.ChartCount
        };
    }

    static async Task<JObject> OpenChartsAsync(JToken args)
    {
        string exchangeId = McpEnvelope.Str(args, "exchangeId"), preset = McpEnvelope.Str(args, "preset"), resolution = McpEnvelope.Str(args, "resolution");
        var lookup = await EnsureMarketsAsync(exchangeId);
        if (!lookup.IsOk())
            return lookup.Error;

        var marketIds = SplitList(McpEnvelope.Str(args, "marketIds"));
        if (marketIds.Length == 0 && string.IsNullOrWhiteSpace(preset))
            return Fail("INVALID_ARGUMENT", "Give marketIds or a preset.");
        // Every market id is checked before any chart is opened; the preset code is not checked
        // here.
        var unknown = marketIds.Where(id => lookup.Markets.All(m => m.Id != id)).ToList();
        if (unknown.Count > 0)
            return Fail("INVALID_ARGUMENT", "Unknown market ids on this exchange: " + string.Join(", ", unknown) + ". Look them up with qualafen_markets.");
        var invalid = await CheckResolutionAsync(exchangeId, resolution);
        if (invalid != null)
            return invalid;

        string workspaceId = McpEnvelope.Str(args, "workspaceId");
        var workspaces = await Svc<IWorkspaceRequestService>().GetAll();
        // Without a workspaceId the first workspace is used.
        var workspace = string.IsNullOrWhiteSpace(workspaceId) ? workspaces.FirstOrDefault() : workspaces.FirstOrDefault(w => w.Id == workspaceId);
        if (workspace == null)
            return Fail("NOT_FOUND", string.IsNullOrWhiteSpace(workspaceId) ? "There is no workspace yet; create one with qualafen_create_workspace." : "No workspace with id '" + workspaceId + "'.");

        var charts = Svc<IMultiChartsRequestsService>();
        // The clear runs before the snapshot below, so cleared charts never count as opened. Only
        // ids that appear after the adds are reported.
        if (McpEnvelope.Bool(args, "clearFirst", false))
            await Svc<IWorkspaceRequestService>().RemoveAllCharts(workspace.Id);
        var before = new HashSet<string>((await charts.Get(workspace.Id)).Select(c => c.Id));
        // When both marketIds and a preset are given, the market ids win and the preset is
        // ignored.
        if (marketIds.Length > 0)
            foreach (var marketId in marketIds)
                await charts.Add(exchangeId, marketId, workspace.Id, resolution);
        else
            await charts.AddFromPreset(exchangeId, preset, workspace.Id, resolution);
        var opened = (await charts.Get(workspace.Id)).Where(c => !before.Contains(c.Id)).ToList();

        // Bringing the window forward runs on the dispatcher because it touches the UI.
        await McpBridge.RunOnDispatcher(() => { EvtaRia.Misc.GuiUtils.ShowApp(true); return Task.FromResult(true); });
        var result = new JObject
        {
            ["ok"] = true, ["workspaceId"] = workspace.Id, ["workspace"] = workspace.Name,
            ["opened"] = opened.Count, ["charts"] = new JArray(opened.Select(c => (object)ChartJson(c)).ToArray())
        };
        if (!string.IsNullOrWhiteSpace(resolution) && opened.Any(c => c.Resolution != resolution))
            result["note"] = "The preset '" + preset + "' sets its own resolutions and did not use '" + resolution + "': " + string.Join(", ", opened.Select(c => c.Resolution).Distinct()) + ".";
        return result;
    }

    static async Task<JObject> CloseChartsAsync(string chartIds, string workspaceId, bool confirm)
    {
        var ids = SplitList(chartIds);
        var workspaces = await Svc<IWorkspaceRequestService>().GetAll();
        var charts = Svc<IMultiChartsRequestsService>();
        if (ids.Length > 0)
        {
            var existing = new List<MultiChartItem>();
            // Ids are checked against the charts of every workspace, and all must exist before any
            // is removed. A single unknown id removes nothing.
            foreach (var workspace in workspaces) existing.AddRange(await charts.Get(workspace.Id));
            var unknown = ids.Where(id => existing.All(c => c.Id != id)).ToList();
            if (unknown.Count > 0)
                return Fail("NOT_FOUND", "No chart with id " + string.Join(", ", unknown) + ". qualafen_workspaces lists the chart ids.");
            // Duplicate ids are removed once and counted once.
            foreach (var id in ids.Distinct())
                await charts.Remove(id);
            return new JObject { ["ok"] = true, ["removed"] = ids.Distinct().Count() };
        }

        if (string.IsNullOrWhiteSpace(workspaceId))
            return Fail("INVALID_ARGUMENT", "Give chartIds, or a workspaceId to clear.");
        var target = workspaces.FirstOrDefault(w => w.Id == workspaceId);
        if (target == null)
            return Fail("NOT_FOUND", "No workspace with id '" + workspaceId + "'.");
        // A confirm is needed only to clear a whole workspace. Removing charts by id never asks
        // for one.
        if (!confirm)
            return Fail("INVALID_ARGUMENT", "Clearing the whole workspace '" + target.Name + "' needs confirm=true. Ask the user first.");
        // The count is read before the clear, since afterwards the workspace is empty.
        int count = (await charts.Get(target.Id)).Count;
        await Svc<IWorkspaceRequestService>().RemoveAllCharts(target.Id);
        return new JObject { ["ok"] = true, ["workspaceId"] = target.Id, ["removed"] = count };
    }

    static async Task<JObject> AlertsAsync(string marketId, string status)
    {
        var service = Svc<IAlertRequestsService>();
        IEnumerable<Alert> alerts = string.IsNullOrWhiteSpace(marketId) ? await service.GetAll() : await service.GetAll(marketId);
        if (!string.IsNullOrWhiteSpace(status))
        {
            // The parse ignores case, and any AlertStatus name or a numeric string parses, not
            // only the two named in the message.
            if (!Enum.TryParse(status.Trim(), true, out AlertStatus wanted))
                return Fail("INVALID_ARGUMENT", "status must be 'active' or 'triggered'.");
            alerts = alerts.Where(a => a.Status == wanted);
        }
        var list = alerts.ToList();
        return new JObject { ["ok"] = true, ["count"] = list.Count, ["alerts"] = new JArray(list.Select(a => (object)AlertToJson(a)).ToArray()) };
    }

    static async Task<JObject> CreateAlertAsync(JToken args)
    {
        string exchangeId = McpEnvelope.Str(args, "exchangeId"), marketId = McpEnvelope.Str(args, "marketId");
        var lookup = await EnsureMarketsAsync(exchangeId);
        if (!lookup.IsOk())
            return lookup.Error;
        if (lookup.Markets.All(m => m.Id != marketId))
            return Fail("NOT_FOUND", "No market '" + marketId + "' on this exchange. Look it up with qualafen_markets.");

        Alert alert;
        // type is trimmed and lower-cased, and a missing type falls to the default case.
        switch ((McpEnvelope.Str(args, "type") ?? string.Empty).Trim().ToLowerInvariant())
        {
            case "crossing":
                if (!TryGetDecimal(args, "targetPrice", out decimal target))
                    return Fail("INVALID_ARGUMENT", "A crossing alert needs targetPrice.");
                // As the dialog does: up when the target is above the current price.
                var price = (await Svc<ITickerRequestService>().GetAll(exchangeId))?.FirstOrDefault(t => t.MarketId == marketId)?.Price;
                alert = new CrossingAlert { TargetPrice = target, AlertDirection = target > price ? AlertDirection.Up : AlertDirection.Down };
                break;
            case "moving":
                // A zero or negative step is refused.
                if (!TryGetDecimal(args, "triggerEvery", out decimal every) || every <= 0m)
                    return Fail("INVALID_ARGUMENT", "A moving alert needs a positive triggerEvery.");
                alert = new MovingAlert { TriggerEvery = every, AlertDirection = ParseDirection(McpEnvelope.Str(args, "direction")) };
                break;
            case "interval":
                int value = McpEnvelope.Int(args, "value", 0);
                string unit = (McpEnvelope.Str(args, "unit") ?? string.Empty).Trim().ToLowerInvariant();
                // An unknown unit gives TimeSpan.Zero and is rejected with a non-positive value
                // below. For example 90 with "minute" is 1h30m.
                var interval = unit == "minute" ? TimeSpan.FromMinutes(value) : unit == "hour" ? TimeSpan.FromHours(value) : unit == "day" ? TimeSpan.FromDays(value) : TimeSpan.Zero;
                if (value <= 0 || interval == TimeSpan.Zero)
                    return Fail("INVALID_ARGUMENT", "An interval alert needs a positive value and a unit of 'minute', 'hour' or 'day'.");
                alert = new TimeIntervalAlert { Interval = interval, Value = value, Unit = unit, LastTriggered = DateTime.UtcNow };
                break;
            default:
                return Fail("INVALID_ARGUMENT", "type must be 'crossing', 'moving' or 'interval'.");
        }

        // The message is set after the type-specific build so that every alert type gets it; it
        // stays null when not given.
        alert.OptionalMessage = McpEnvelope.Str(args, "message");
        await Svc<IAlertRequestsService>().Create(marketId, exchangeId, alert);
        return new JObject { ["ok"] = true, ["alert"] = AlertToJson(alert) };
    }

    static async Task<JObject> RemoveAlertAsync(string alertId, bool clearTriggered)
    {
        var service = Svc<IAlertRequestsService>();
        if (clearTriggered)
        {
            // This is the triggered count as read just before the clear, not a figure returned by
            // ClearTriggered.
            int count = (await service.GetAll()).Count(a => a.Status == AlertStatus.Triggered);
            await service.ClearTriggered();
            return new JObject { ["ok"] = true, ["removed"] = count };
        }
        if (string.IsNullOrWhiteSpace(alertId))
            return Fail("INVALID_ARGUMENT", "Give alertId, or clearTriggered=true.");
        var alert = await service.Get(alertId);
        if (alert == null)
            return Fail("NOT_FOUND", "No alert with id '" + alertId + "'.");
        await service.Remove(alertId);
        return new JObject { ["ok"] = true, ["removed"] = 1, ["alert"] = AlertToJson(alert) };
    }

    static async Task<JObject> ReactivateAlertAsync(string alertId)
    {
        var service = Svc<IAlertRequestsService>();
        // A blank id is reported as NOT_FOUND, the same as an id that does not exist.
        if (string.IsNullOrWhiteSpace(alertId) || await service.Get(alertId) == null)
            return Fail("NOT_FOUND", "No alert with id '" + alertId + "'.");
        await service.Reactivate(alertId);
        // The alert is read again so the reply shows its state after reactivation.
        return new JObject { ["ok"] = true, ["alert"] = AlertToJson(await service.Get(alertId)) };
    }

    static async Task<JObject> WatchlistAsync()
    {
        var items = await Svc<IWatchListRequestsService>().GetAll(null);
        return new JObject { ["ok"] = true, ["count"] = items.Count, ["items"] = new JArray(items.Select(i => (object)new JObject
        {
            ["tickerId"] = i.TickerId, ["marketId"] = i.MarketId, ["exchangeId"] = i.ExchangeId, ["exchange"] = i.ExchangeName,
            ["symbol"] = (i.BaseSymbol ?? string.Empty) + (i.QuoteSymbol ?? string.Empty), ["resolution"] = i.Resolution, ["price"] = PriceToken(i.Price)
        }).ToArray()) };
    }

    static async Task<JObject> WatchlistAddAsync(string exchangeId, string marketIds, string resolution)
    {
        var lookup = await EnsureMarketsAsync(exchangeId);
        if (!lookup.IsOk())
            return lookup.Error;
        var ids = SplitList(marketIds);
        if (ids.Length == 0)
            return Fail("INVALID_ARGUMENT", "marketIds is required.");
        var unknown = ids.Where(id => lookup.Markets.All(m => m.Id != id)).ToList();
        if (unknown.Count > 0)
            return Fail("INVALID_ARGUMENT", "Unknown market ids on this exchange: " + string.Join(", ", unknown) + ".");
        // As the add-to-quick-charts dialog: the user's default chart interval unless one is given.
        if (string.IsNullOrWhiteSpace(resolution))
            resolution = Svc<Ixvanix.Common.ISettingService>().GetSettings<Ixvanix.Models.Settings.SettingsCharts>().DefaultChartInterval;
        // A default taken from the settings is checked against the exchange like a given one.
        var invalid = await CheckResolutionAsync(exchangeId, resolution);
        if (invalid != null)
            return invalid;

        var added = new JArray();
        var failed = new JArray();
        foreach (var id in ids.Distinct())
        {
            // The watch list refuses a market already there with the same resolution; the others still go in.
            try { await Svc<IWatchListRequestsService>().AddTicker(exchangeId, id, resolution, null); added.Add(id); }
            catch (Exception ex) { failed.Add(new JObject { ["marketId"] = id, ["message"] = ex.GetBaseException().Message }); }
        }
        // ok is false only when nothing was added and something failed. A partial add is ok=true
        // with the failures listed.
        return new JObject { ["ok"] = added.Count > 0 || failed.Count == 0, ["added"] = added, ["failed"] = failed };
    }

    static async Task<JObject> WatchlistRemoveAsync(string tickerIds)
    {
        var ids = SplitList(tickerIds);
        if (ids.Length == 0)
            return Fail("INVALID_ARGUMENT", "tickerIds is required.");
        var service = Svc<IWatchListRequestsService>();
        var items = await service.GetAll(null);
        // Every id must be on the watchlist before any is removed.
        var unknown = ids.Where(id => items.All(i => i.TickerId != id)).ToList();
        if (unknown.Count > 0)
            return Fail("NOT_FOUND", "Not on the watchlist: " + string.Join(", ", unknown) + ".");
        foreach (var id in ids.Distinct())
            await service.Remove(id);
        return new JObject { ["ok"] = true, ["removed"] = ids.Distinct().Count() };
    }

    // ================================================================== shared steps

    /// <summary>The exchange's markets, once they have loaded; or the failure to return.</summary>
    static async Task<MarketLookupResult> EnsureMarketsAsync(string exchangeId)
    {
        var result = new MarketLookupResult();
        if (string.IsNullOrWhiteSpace(exchangeId))
        {
            result.Error = Fail("INVALID_ARGUMENT", "exchangeId is required; qualafen_exchanges lists them.");
            return result;
        }
        // The exchange id is checked first, so an unknown id fails at once instead of waiting for
        // markets.
        if ((await Svc<IExchangeRequestsService>().GetExchanges()).All(e => e.Id != exchangeId))
        {
            result.Error = Fail("NOT_FOUND", "No exchange with id '" + exchangeId + "'; qualafen_exchanges lists them.");
            return result;
        }

        var markets = Svc<IMarketRequestsService>();
        // This wait is bounded at 30, in WaitWithTimeoutAsync's unit; the ticker wait above uses
        // 15.
        await WaitWithTimeoutAsync(markets.WaitForTheMarketsToLoad(exchangeId), 30);
        // A null market list becomes empty, so the callers' unknown-id checks report every id
        // rather than throwing.
        result.Markets = await markets.GetMarkets(exchangeId) ?? new List<Market>();
        return result;
    }

    /// <summary>Null when the resolution is absent or one the exchange supports.</summary>
    static async Task<JObject> CheckResolutionAsync(string exchangeId, string resolution)
    {
        if (string.IsNullOrWhiteSpace(resolution))
            return null;
        var supported = (await Svc<IChartRequestsService>().GetResolutions(exchangeId)).Select(r => r.Resolution).ToList();
        // The match is exact and case-sensitive, as List.Contains on strings is ordinal.
        return supported.Contains(resolution) ? null
            : Fail("INVALID_ARGUMENT", "The exchange does not support resolution '" + resolution + "'. Supported: " + string.Join(", ", supported) + ".");
    }

    static JObject TickerJson(MarketTicker t)
    {
        return new JObject
        {
            ["marketId"] = t.MarketId,
            ["symbol"] = t.Symbol,
            ["price"] = PriceToken(t.Price),
            ["changePercent"] = PriceToken(t.Change),
            ["volume"] = PriceToken(t.Volume),
            ["high"] = PriceToken(t.High),
            ["low"] = PriceToken(t.Low)
        };
    }

    /// <summary>
    /// A chart without a loaded Market gives a null symbol.
    /// </summary>
    static JObject ChartJson(MultiChartItem c) => new JObject
    {
        ["chartId"] = c.Id, ["marketId"] = c.MarketId, ["exchangeId"] = c.ExchangeId, ["symbol"] = c.Market?.Symbol, ["resolution"] = c.Resolution
    };
}
