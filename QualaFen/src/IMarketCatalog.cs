/*
 * Exposes market view models, a view over them and the market type names. It asynchronously finds
 * a market by exchange id and market id, filters by a selected exchange with a caller-supplied
 * predicate, and toggles favorites.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Ixvanix.App.ViewModels.Exchanges;
using Ixvanix.App.ViewModels.Markets;

internal interface IMarketCatalog : IDisposable
{
    Task<MarketViewModel> FindMarketAsync(string exchangeId, string marketId);
    Task FilterExchangeAsync(ExchangeViewModel selectedExchange, Func<object, bool> filterPredicate);

    Task ToggleFavoriteAsync(MarketViewModel market);

    ObservableCollection<MarketViewModel> Items { get; }

    ICollectionView View { get; }

    ObservableCollection<string> MarketTypes { get; }
}
