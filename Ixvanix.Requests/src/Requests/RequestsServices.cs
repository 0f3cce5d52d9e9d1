/*
 * Declares the request-service contracts for alerts, coin info, chart resolutions, browser
 * notifications, data clean-up, error reports, exchanges, market limits, markets, multi-charts,
 * test notifications, tickers, watch lists, the screener and workspaces. Every member returns a
 * Task. Four of them, the ticker, watch-list, screener and workspace services, are implemented in
 * this document by classes that forward each call to MediatR as one query or command.
 */
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixvanix.Requests.Requests;

public interface IAlertRequestsService
{
    /// <summary>
    /// The market and exchange ids are passed alongside the alert itself.
    /// </summary>
    Task Create(string marketId, string exchangeId, Alert alert);
    Task<List<Alert>> GetAll();
    /// <summary>
    /// An overload of GetAll that takes a market id.
    /// </summary>
    Task<List<Alert>> GetAll(string marketId);
    Task<Alert> Get(string alertId);
    Task Remove(string alertId);
    Task Reactivate(string alertId);
    Task ClearTriggered();
}

public interface ICoinInfoRequestsService
{
    Task<List<CoinInfo>> GetAllAssetsBasicInfo();
    Task<CoinInfo> GetBasicAssetInfo(string symbol);
    Task<ExtendedAssetInfo> GetExtendedAssetInfo(string symbol);
}

public interface IChartRequestsService
{
    Task<List<ChartResolution>> GetResolutions(string exchangeId);
}

public interface IChromeNotificationRequestsService
{
    Task Add(ChromeNotificationType type, string title, string content);
}

public interface IDataCleanUpRequestsService
{
    Task ResetCache();
    Task ResetSettings();
}

public interface IErrorReportingRequestsService
{
    Task ReportError(string description, MemoryStream logStream);
}

public interface IExchangeRequestsService
{
    Task<string> Add(ExchangeBase account);
    Task<ExchangeBase> Get(string exchangeId);
    Task<ExchangeProps> GetProps(string exchangeId);
    Task<List<ExchangeBase>> GetExchanges();
    Task<List<ExchangePluginInfo>> GetSupportedExchanges();
    Task<ExchangeInfo> GetInfo(string exchangeId);
    /// <summary>
    /// Takes the whole ExchangeBase, while Get, GetProps, GetInfo and Rename take only its id.
    /// </summary>
    Task Remove(ExchangeBase exchange);
    Task Rename(string exchangeId, string newName);
    Task UpdateExchange(ExchangeBase account);
}

public interface IMarketLimitsRequestsService
{
    /// <summary>
    /// Takes a ticker list supplied by the caller, not an exchange lookup.
    /// </summary>
    Task UpdateFromTickers(string exchangeId, List<MarketTicker> tickers);
}

public interface IMarketRequestsService
{
    Task<List<Market>> GetMarkets(string exchangeId);
    Task<Market> GetMarket(string marketId, string exchangeId);
    Task WaitForTheMarketsToLoad(string exchangeId);
    Task UnRegisterFromCandleUpdates(Market market, string resolution);
    Task RegisterForCandleUpdates(Market market, string resolution);
    /// <summary>
    /// GetBars takes a from and to range, while GetLastNBars takes a count. Both return CandleInfo
    /// lists for one market and resolution.
    /// </summary>
    Task<List<CandleInfo>> GetBars(Market market, long from, long to, string resolution);
    Task<List<CandleInfo>> GetLastNBars(Market market, long count, string resolution);
}

public interface IMultiChartsRequestsService
{
    /// <summary>
    /// workspaceId is optional and defaults to null.
    /// </summary>
    Task<List<MultiChartItem>> Get(string workspaceId = null);
    Task<List<ChartsPreset>> GetChartPresets(string exchangeId);
    /// <summary>
    /// resolution is optional and defaults to null, as it is in AddFromPreset.
    /// </summary>
    Task Add(string exchangeId, string marketId, string workspaceId, string resolution = null);
    Task<int> AddFromPreset(string exchangeId, string presetCode, string workspaceId, string resolution = null);
    Task UpdateInterval(string chartId, string interval);
    /// <summary>
    /// Content and state updates carry a senderId, unlike interval and order updates.
    /// </summary>
    Task UpdateContent(string chartId, string content, string senderId);
    Task UpdateChartState(string chartId, string state, string senderId);
    Task UpdateOrder(string chartId, int order);
    Task Remove(string chartId);
}

public interface INotificationRequestService
{
    Task SendTestTelegramNotification();
    /// <summary>
    /// The only test notification that returns a value, a string.
    /// </summary>
    Task<string> SendTestEmailNotification();
    Task SendTestWebhookNotification();
    Task SendTestLocalAppNotification();
}

public interface ITickerRequestService
{
    Task<List<MarketTicker>> GetAll(string exchangeId);
    /// <summary>
    /// Takes quote before base; TickerRequestService passes them on in the query's base-then-quote
    /// order.
    /// </summary>
    Task<MarketTicker> Get(string exchangeId, string quoteSymbol, string baseSymbol);
    Task RegisterForTickerStream(string exchangeId);
    Task UnregisterFromTickerStream(string exchangeId);
    /// <summary>
    /// TickerRequestService sends this as its own command, and the task completes when the handler
    /// does.
    /// </summary>
    Task WaitForTheTickersToLoad(string exchangeId);
}

public interface IWatchListRequestsService
{
    Task AddTicker(string exchangeId, string marketId, string resolution, string dialogId);
    Task<QuickChartItem> Get(string marketId, string tickerId);
    Task<List<QuickChartItem>> GetAll(string dialogId);
    /// <summary>
    /// Takes only the ticker id, as WatchListRequestsService sends nothing more.
    /// </summary>
    Task Remove(string tickerId);
}

public interface IScreenerRequestService
{
    Task<List<Market>> GetMarkets(string exchangeId, string quoteSymbol, string presetCode);
    Task<List<ScreenerPreset>> GetPresets(string exchangeId, string quoteSymbol);
    /// <summary>
    /// TickerRequestService is not involved here: ScreenerRequestService answers this with a
    /// tickers query of its own.
    /// </summary>
    Task<bool> HasItems(string exchangeId);
}

public interface IWorkspaceRequestService
{
    Task<List<Workspace>> GetAll();
    Task<string> Add(string name);
    Task Rename(string workspaceId, string name);
    Task Remove(string workspaceId);
    /// <summary>
    /// Kept apart from Remove, so a workspace can be emptied of charts without being deleted.
    /// </summary>
    Task RemoveAllCharts(string workspaceId);
    Task UpdateLayout(string workspaceId, int rows, int columns, string layout);
}
