/*
 * Backs a dialog that shows quick charts inside an embedded Cef browser. On load it waits for Cef
 * and the browser to initialize, builds a QuickChartsHandler around the browser, registers it with
 * the IQuickChartsHost, then subscribes to settings and item changes; each settings change is
 * routed to the matching handler call. On closing it removes every chart and the handler,
 * unsubscribes from settings, and disposes the handler and the browser view. Tickers exposes the
 * host's own collection rather than a copy.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.App.Misc;
using Ixvanix.App.ViewModels;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Misc;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

/// <summary>
/// Displays the user's quick charts and allows them to be configured.
/// </summary>
internal sealed class QuickChartsDialogViewModel : DialogViewModel<ScreenerChartsView>
{
    /// <summary>
    /// Its DialogId is handed to the host during load.
    /// </summary>
    private readonly ScreenerDialogViewModel _screenerDialog;
    /// <summary>
    /// Overlay in which the add-to-multi-chart sub-dialog is shown.
    /// </summary>
    private readonly SubDialogOverlay _subDialogOverlayView;
    /// <summary>
    /// Null until load gets past browser initialization; OnClosing checks it before teardown.
    /// </summary>
    private QuickChartsHandler? _quickChartsHandler;

    public QuickChartsDialogViewModel(ScreenerDialogViewModel screenerDialog, SubDialogOverlay subDialogOverlayView)
    {
        _screenerDialog = screenerDialog;
        _subDialogOverlayView = subDialogOverlayView;
    }

    public ILogger<QuickChartsDialogViewModel> Logger { get; set; } = null!;
    public IQuickChartsHost ViewModelService { get; set; } = null!;
    public IExchangeRequestsService ExchangeRequestsService { get; set; } = null!;
    public ITriggerService TriggerService { get; set; } = null!;
    public ISettingService SettingsService { get; set; } = null!;
    public SettingsQuickCharts Settings { get; set; } = null!;
    /// <summary>
    /// False when Tickers is null, since Any() == false holds only for an existing empty
    /// collection.
    /// </summary>
    public bool HasNoItems => Tickers?.Any() == false;

    public ObservableCollection<QuickChartsViewModel>? Tickers => ViewModelService.Items;

    protected override async Task OnLoaded()
    {
        try
        {
            // The global Cef initialization has to finish before the browser view is touched.
            await Global.CefInitialization;

            // If browser initialization reports false, load stops without creating a handler or
            // subscribing to any events.
            if (!await Dialog!.BrowserView.GetInitializationTask())
                return;

            //Clear the context menu handler as we don't need it.
            Dialog.BrowserView.GetBrowser().MenuHandler = new SuppressContextMenuHandler();

            // Set before the handler is created and registered, so the host already has the dialog
            // id when the handler arrives.
            ViewModelService.DialogId = _screenerDialog.DialogId;

            //Create the quick charts handler.
            _quickChartsHandler = new QuickChartsHandler(this, ViewModelService, Dialog.BrowserView.GetBrowser()).BuildUp();

            //Initialize the Cef browser and events.
            _quickChartsHandler.Init();

            //Register the handler with the host.
            await ViewModelService.AddHandlerAsync(_quickChartsHandler);

            // Raised after registration so bindings re-read the host's collection.
            RaisePropertyChanged(() => Tickers);
            RaisePropertyChanged(() => HasNoItems);
            // Settings are loaded last; if an earlier step throws, the error is logged and no
            // events are subscribed.
            Settings = SettingsService.GetSettings<SettingsQuickCharts>();
            Settings.PropertyChanged += SettingsOnPropertyChanged;
            ViewModelService.Items.CollectionChanged += ItemsOnCollectionChanged;
        }
        catch (Exception ex)
        {
            // Load failures are only logged; the dialog stays open without charts.
            Logger.LogError(ex, "Multi charts load");
        }
    }

    /// <summary>
    /// Opens a dialog to add the chart to a multi chart.
    /// </summary>
    public async Task ShowChartDialog(QuickChartsViewModel chart)
    {
        // BuildUp returns the prepared view model, which is wrapped as a titled dialog and shown
        // in the overlay.
        var vm = new AddToMultiChartViewModel(chart).BuildUp();
        await _subDialogOverlayView.ShowDialog(vm.AsTitleDialog());
    }

    private void SettingsOnPropertyChanged(object? sender, PropertyChangedEventArgs eventArgs)
    {
        // Width and height changes both resize with the current pair of values; property names not
        // listed here are ignored.
        if (eventArgs.PropertyName == nameof(SettingsQuickCharts.Height) ||
            eventArgs.PropertyName == nameof(SettingsQuickCharts.Width))
        {
            _quickChartsHandler!.ResizeCharts(Settings.Width, Settings.Height);
        }
        else if (eventArgs.PropertyName == nameof(SettingsQuickCharts.ShowSma) ||
                 eventArgs.PropertyName == nameof(SettingsQuickCharts.SmaLength))
        {
            // Either SMA setting sends both current values together.
            _quickChartsHandler!.UpdateSma(Settings.ShowSma, Settings.SmaLength);
        }
        else if (eventArgs.PropertyName == nameof(SettingsQuickCharts.ShowVolume))
        {
            _quickChartsHandler!.UpdateVolume(Settings.ShowVolume);
        }
        else if (eventArgs.PropertyName == nameof(SettingsQuickCharts.FillAreaBelowCandles))
        {
            _quickChartsHandler!.EnableAreaSeries(Settings.FillAreaBelowCandles);
        }
        else if(eventArgs.PropertyName == nameof(SettingsQuickCharts.LightThemeStyles) ||
                eventArgs.PropertyName == nameof(SettingsQuickCharts.DarkThemeStyles))
        {
            // Either theme's styles trigger a full restyle with no arguments.
            _quickChartsHandler!.UpdateStyling();
        }
    }

    private void ItemsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Keeps the empty-state flag in step with the host's items.
        RaisePropertyChanged(() => HasNoItems);
    }

    protected override Task OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        // If no dialog was ever attached, there is nothing to tear down.
        if (Dialog == null)
            return Task.CompletedTask;

        if (ViewModelService.Items != null)
        {
            // A copy is iterated because removing charts may change the live collection.
            foreach (var qv in ViewModelService.Items.ToList() )
            {
                // Removal tasks are not awaited, so closing continues without waiting for them.
                ViewModelService.RemoveChartAsync(qv);
            }
        }

        if (_quickChartsHandler != null)
        {
            //Remove the quick charts handler.
            ViewModelService.RemoveHandlerAsync(_quickChartsHandler);

            // Unsubscribed only inside this check, matching load, where the subscription comes
            // after the handler is created.
            Settings.PropertyChanged -= SettingsOnPropertyChanged;
            _quickChartsHandler.Dispose();
        }
        // The browser view is disposed even when load stopped before a handler existed.
        Dialog.BrowserView?.Dispose();
        return Task.CompletedTask;
    }
}
