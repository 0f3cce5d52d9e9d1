using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Ixvanix.App.ViewModels;

/// <summary>
/// Handlers are registered and removed asynchronously; the host is disposable, so callers release
/// it once done.
/// </summary>
internal interface IQuickChartsHost : IDisposable
{
    /// <summary>
    /// Item collection.
    /// </summary>
    ObservableCollection<QuickChartsViewModel> Items { get; }

    /// <summary>
    /// Gets or sets the dialog identifier.
    /// </summary>
    /// <value>
    /// The dialog identifier.
    /// </value>
    string DialogId { get; set; }

    Task AddHandlerAsync(QuickChartsHandler chartsViewModel);
    Task RemoveHandlerAsync(QuickChartsHandler chartsViewModel);
    Task RemoveChartAsync(QuickChartsViewModel chartViewModel);
}
