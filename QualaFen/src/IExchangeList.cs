using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Ixvanix.App.ViewModels.Exchanges;

/// <summary>
/// Loading, removing and renaming are asynchronous; RenameExchangeAsync takes the new name as its
/// second argument.
/// </summary>
internal interface IExchangeList : IDisposable
{
    Task LoadAsync(bool addAllExchangesEntry);

    /// <summary>
    /// View over the exchange collection.
    /// </summary>
    ICollectionView View { get; }

    /// <summary>
    /// Exchange items collection.
    /// </summary>
    ObservableCollection<ExchangeViewModel> Items { get; }

    Task RemoveExchangeAsync(ExchangeViewModel exchangeViewModel);

    Task RenameExchangeAsync(ExchangeViewModel exchangeViewModel, string name);
}
