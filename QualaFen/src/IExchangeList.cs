using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Ixvanix.App.ViewModels.Exchanges;

/// <summary>
/// Selection is asynchronous; the overload with dataContext scopes the selection to a caller-given
/// context string.
/// </summary>
internal interface IExchangeList : IDisposable
{
    Task SetBusyAsync(bool isBusy);

    /// <summary>
    /// View over the exchange collection.
    /// </summary>
    ICollectionView View { get; }

    /// <summary>
    /// Exchange items collection.
    /// </summary>
    ObservableCollection<ExchangeViewModel> Items { get; }

    Task SelectExchangeAsync(ExchangeViewModel exchangeViewModel);

    Task SelectExchangeAsync(ExchangeViewModel exchangeViewModel, string dataContext);
}
