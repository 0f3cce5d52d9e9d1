/*
 * Holds alert view models in an observable collection with a view over it. Its asynchronous
 * methods refresh, search by market id, clear, remove or reactivate items, and clear triggered
 * ones.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

internal interface IItemsPanel : IDisposable
{
    ObservableCollection<AlertViewModelBase> Items { get; }

    ICollectionView View { get; }

    Task RefreshAsync();
    Task SearchAsync(string marketId);
    Task ClearAsync();
    Task RemoveAsync(AlertViewModelBase item);
    Task ReactivateAsync(AlertViewModelBase item);
    Task ClearTriggeredAsync();
}
