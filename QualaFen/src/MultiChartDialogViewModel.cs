/*
 * Shows the charts of one workspace in a grid and keeps that grid in step with service
 * notifications. On load it picks a workspace (the preselected id, else the last opened, else the
 * first), fills Items from the multi-chart service, builds a browser-hosted chart handler, then
 * subscribes to add, remove, update, clear-all and workspace-change notifications. Most user
 * commands call request services and let the resulting notifications change Items and the handler,
 * rather than editing Items directly. The row, column and layout id fields are set only through
 * ApplyLayout, which raises change events for every layout property. Closing unsubscribes, then
 * disposes the handler and the chart browser.
 */
using Ixvanix.App.ViewModels.ChartHandlers;
using Ixvanix.App.ViewModels.Workspaces;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Chart;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.MultiCharts;
using Ixvanix.Requests.Notifications.Workspaces;
using Ixvanix.Requests.Requests;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using NuGet;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QualaFen.Views;

internal sealed partial class MultiChartDialogViewModel : DialogViewModel<MultiChartsDialog>, IReopenableTab
{
    #region Private  

    private static readonly SemaphoreSlim MultiChartLock = new SemaphoreSlim(1, 1);

    private KLineWorkspaceHandler _chartHandler;
    private SettingsCharts _settings;
    private WorkspaceViewModel _workspaceViewModel;
    private int _rowsCount;
    private int _columnsCount;
    private string _layoutId;
    private readonly string _preselectedWorkspaceId;
    private bool _isFocusMode;

    #endregion

    /// <summary>
    /// A given workspace id overrides the last-opened one in OnLoaded. DialogId is a fresh GUID per
    /// instance, and OnChartUpdated compares it with a notification's sender id to decide whether
    /// to reload a chart.
    /// </summary>
    public MultiChartDialogViewModel(string preselectedWorkspaceId = null)
    {
        Items = new ObservableCollection<MultiChartItem>();
        _preselectedWorkspaceId = preselectedWorkspaceId;
        DialogId = Guid.NewGuid().ToString();
    }

    /// <summary>For the main window's OpenTab (Activator.CreateInstance): the last opened workspace.</summary>
    public MultiChartDialogViewModel() : this(null)
    {
    }

    /// <summary>
    /// The workspace id is captured now, so the reopen action opens the same workspace after this
    /// view model is gone. With no selected workspace the id is null and the key is just
    /// "workspace:".
    /// </summary>
    public ClosedTab DescribeForReopen()
    {
        var workspaceId = SelectedWorkspace?.Id;
        return new ClosedTab(Title, () => Loc.Get("Dialog.MultiChartsIcon"), () => TabOpener.OpenWorkspace(workspaceId), $"workspace:{workspaceId}");
    }

    public string DialogId { get; }

    public string ChartServiceUrl => _chartHandler?.ServiceUrl;

    #region Overriding 

    /// <summary>
    /// The title switches from the generic text to one carrying the workspace name once a workspace
    /// is set, which is why the SelectedWorkspace setter and OnLoaded raise Title changes.
    /// </summary>
    public override string Title => SelectedWorkspace == null
        ? Loc.Get("MultiCharts.Title")
        : Loc.Get("MultiCharts.TitleWithWorkspace", SelectedWorkspace.Name);

    public override object Icon => EvtaRia.Controls.FlatIcon.Get("MultiChartsIcon");

    public IMultiChartsRequestsService MultiChartsRequestsService { get; set; }

    public IWorkspaceRequestService WorkspaceRequestService { get; set; }

    public IMarketRequestsService MarketRequestsService { get; set; }

    public ICommand OpenSettings => new DelegateCommand(OpenSettingsDialog);

    public ICommand RemoveAllChartsCommand => new DelegateCommand(RemoveAllCharts);

    public ICommand RemoveAllDrawingsCommand => new DelegateCommand(() => _chartHandler?.RemoveAllDrawings());

    public ICommand ReloadPageCommand => new DelegateCommand(() => _chartHandler.Reload());

    public ICommand ToggleFocusModeCommand => new DelegateCommand(() => IsFocusMode = !IsFocusMode);

    public ICommand GoToScreenerCommand => new DelegateCommand(() => TriggerService.Push(new TypeSelectedNotification { EventType = typeof(ScreenerDialogViewModel) }));

    public ICommand GoToAlertsCommand => new DelegateCommand(() => TriggerService.Push(new TypeSelectedNotification { EventType = typeof(AlertsViewModel) }));

    public ICommand GoToTickerWallCommand => new DelegateCommand(() => TriggerService.Push(new TypeSelectedNotification { EventType = typeof(TickerWallViewModel) }));

    private void OpenSettingsDialog()
    {
        TriggerService.PushTypeAsync(typeof(ChartSettingsViewModel));
    }


    public IExchangeRequestsService ExchangeRequestsService { get; set; }

    public ISettingService SettingService { get; set; }

    public ITriggerService TriggerService { get; set; }

    public IMultiChartsRequestsService MultiChartsRequests { get; set; }

    public ILogger<MultiChartDialogViewModel> Logger { get; set; }

    #endregion

    /// <summary>
    /// Loads the chart settings on first use and caches them, so later reads and writes such as
    /// LastOpenedWorkspaceId go to the same object.
    /// </summary>
    public SettingsCharts Settings => _settings ?? (_settings = SettingService.GetSettings<SettingsCharts>());

    public WorkspaceViewModel SelectedWorkspace
    {
        get => _workspaceViewModel;
        set
        {
            if (_workspaceViewModel == value)
                return;

            // This is false when the new value is null or has the same Id as the old one.
            // Replacing the view model with a fresh copy of the same workspace, as
            // OnWorkspaceUpdated does, therefore does not reload items; only a switch to a
            // different workspace does.
            var workspaceChanged = _workspaceViewModel?.Id != value?.Id && value != null;
            _workspaceViewModel = value;
            RaisePropertyChanged(nameof(SelectedWorkspace));
            RaisePropertyChanged(nameof(Title));

            if (workspaceChanged)
                LoadItems();

            // This is written even when the value is null, so clearing the selection also clears
            // the remembered workspace.
            Settings.LastOpenedWorkspaceId = value?.Id;
        }
    }

    public bool IsFocusMode
    {
        get => _isFocusMode;
        set
        {
            if (value == _isFocusMode)
                return;
            _isFocusMode = value;
            // The mode is saved in the chart settings, which OnLoaded reads back into
            // _isFocusMode. The handler is told only if it has already been built.
            SettingService.GetSettings<SettingsCharts>().FocusModeEnabled = value;
            _chartHandler?.FocusModeChanged(value);
            RaisePropertyChanged(nameof(IsFocusMode));
        }
    }

    public int RowsCount => _rowsCount;

    public int ColumnsCount => _columnsCount;

    public string LayoutId => _layoutId;

    public ChartLayoutChoice LayoutChoice
    {
        get
        {
            // Each read builds a new choice from the three layout fields, so the setter compares
            // with Equals rather than by reference.
            return new ChartLayoutChoice(_layoutId, _rowsCount, _columnsCount);
        }
        set
        {
            // A null or equal choice is ignored, so no layout update request is sent. Otherwise
            // the layout is applied locally first and then saved for the selected workspace.
            if (value == null || value.Equals(LayoutChoice))
                return;
            ApplyLayout(value.Rows, value.Columns, value.LayoutId);
            WorkspaceRequestService.UpdateLayout(SelectedWorkspace.Id, value.Rows, value.Columns, value.LayoutId);
        }
    }

    public ObservableCollection<MultiChartItem> Items { get; private set; }

    public ICommand AddChartCommand => new DelegateCommand(AddCharts);

    private ICommand _reorderChartsCommand;
    /// <summary>
    /// The command is cached so its can-execute check (more than one item) stays on one command
    /// instance.
    /// </summary>
    public ICommand ReorderChartsCommand => _reorderChartsCommand ?? (_reorderChartsCommand = new DelegateCommand(ReorderCharts, () => Items?.Count > 1));

    private async void ReorderCharts()
    {
        // The reorder dialog gets the current Items. After it reports success, the list is fetched
        // again rather than reordered in place, so the order comes from the service.
        var reorderDialog = ContainerExtensions.BuildUp(new ReorderChartsDialogViewModel(Items), false);

        await Dialog.SubDialog.ShowDialog(DialogsUtil.AsTitleDialog(reorderDialog, false));

        if (reorderDialog.DialogResult)
            LoadItems();
    }

    protected override async Task OnLoaded()
    {
        try
        {
            // The field is set directly, not through the property, so loading the saved value does
            // not write it back to settings or call the chart handler, which is not built yet.
            _isFocusMode = Settings.FocusModeEnabled;
            RaisePropertyChanged(() => IsFocusMode);

            var result = await WorkspaceRequestService.GetAll();
            // Order of preference: the preselected id if found, else the last opened id, else the
            // first workspace. An empty result throws on result[0]; the catch below logs it and
            // the load ends.
            var selectedWorkspace = result.FirstOrDefault(e => e.Id == Settings.LastOpenedWorkspaceId) ?? result[0];
            if (!string.IsNullOrEmpty(_preselectedWorkspaceId))
                selectedWorkspace = result.FirstOrDefault(e => e.Id == _preselectedWorkspaceId) ?? selectedWorkspace;
            // Assigning the field bypasses the setter, so LoadItems runs once, explicitly below,
            // and the last-opened id in settings is not rewritten here.
            _workspaceViewModel = new WorkspaceViewModel(selectedWorkspace);
            RaisePropertyChanged(() => SelectedWorkspace);
            RaisePropertyChanged(() => Title);
            LoadItems();

            // If the chart list's initialisation task reports false, the load stops with items
            // loaded but no handler and no notification subscriptions.
            if (!await Dialog.chartsList.GetInitializationTask())
                return;

            var browser = Dialog.chartsList.GetBrowser();
            browser.MenuHandler = new SuppressContextMenuHandler();
            // LoadItems may already have run before this point with no handler; it copes through
            // its null-conditional Reload.
            _chartHandler = ContainerExtensions.BuildUp(new KLineWorkspaceHandler(browser, this), false);

            _chartHandler.Init();

            // Subscriptions come after the handler exists, because the remove, add and update
            // handlers call it without a null check.
            await TriggerService.Subscribe<MultiChartItemAdded>(this, OnMultiChartAdded);
            await TriggerService.Subscribe<MultiChartItemRemoved>(this, OnMultiChartRemoved);
            await TriggerService.Subscribe<WorkspaceUpdated>(this, OnWorkspaceUpdated);
            await TriggerService.Subscribe<AllChartsRemoved>(this, OnAllChartsRemoved);
            await TriggerService.Subscribe<MultiChartItemUpdated>(this, OnChartUpdated);
            await InitializeCharts();
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Multi Chart Dialog Load");
        }
    }

    private void OnAllChartsRemoved(AllChartsRemoved e)
    {
        // Notifications for other workspaces are ignored. For this workspace the whole list is
        // reloaded on the UI thread.
        if (e.WorkspaceId != SelectedWorkspace.Id)
            return;

        GuiUtils.Invoke(() => LoadItems(), true);
    }

    private void OnWorkspaceUpdated(WorkspaceUpdated e)
    {
        if (SelectedWorkspace.Id != e.Id)
            return;

        // Going through the setter raises selection and title changes, but items do not reload,
        // because the check above guarantees the Id is unchanged.
        SelectedWorkspace = new WorkspaceViewModel(e.Workspace);

        var layout = ChartLayouts.Resolve(e.Workspace.Layout, e.Workspace.Rows, e.Workspace.Columns);
        ApplyLayout(e.Workspace.Rows, e.Workspace.Columns, e.Workspace.Layout);

        // The handler rebuilds its grid only when the resolved layout differs from the one it
        // currently has.
        if (!_chartHandler.HasLayout(layout))
            _chartHandler.RefreshLayout(layout);

        RaisePropertyChanged(nameof(Title));
    }

    private async void LoadItems()
    {
        // Items are fetched for the workspace selected at call time. Items is then replaced as a
        // whole, and the layout is taken from the selected workspace.
        var items = await MultiChartsRequestsService.Get(_workspaceViewModel.Id);

        Items.Clear();
        Items.AddRange(items);

        ApplyLayout(SelectedWorkspace.Rows, SelectedWorkspace.Columns, SelectedWorkspace.Layout);
        _chartHandler?.Reload();
    }

    public ChartLayout Layout => ChartLayouts.Resolve(_layoutId, _rowsCount, _columnsCount);

    private void ApplyLayout(int rows, int columns, string layoutId)
    {
        _rowsCount = rows;
        _columnsCount = columns;
        // A layout id that ChartLayouts.Find does not recognise is stored as null.
        _layoutId = ChartLayouts.Find(layoutId)?.Id;
        RaisePropertyChanged(nameof(RowsCount));
        RaisePropertyChanged(nameof(ColumnsCount));
        RaisePropertyChanged(nameof(LayoutId));
        RaisePropertyChanged(nameof(LayoutChoice));
    }

    protected override Task OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        // Unsubscribing first stops notifications from reaching the handler that is disposed on
        // the next line.
        TriggerService.UnsubscribeFromAll(this);
        _chartHandler?.Dispose();
        Dialog?.chartsList?.Dispose();
        base.OnClosing(e);
        return Task.CompletedTask;
    }

    private void OnMultiChartRemoved(MultiChartItemRemoved e)
    {
        // Runs on the UI thread through GuiUtils.Invoke. An id not in Items is ignored, and the
        // handler is not called for it.
        GuiUtils.Invoke(() =>
        {
            var remove = Items.FirstOrDefault(el => e.Id == el.Id);
            if (remove != null)
            {
                Items.Remove(remove);
                _chartHandler.RemoveChart(e.Id);
            }
        }, true);
    }

    private void OnMultiChartAdded(MultiChartItemAdded e)
    {
        GuiUtils.Invoke(() =>
        {
            // Skips an item already in the list, so the notification for a chart this dialog
            // added, or one that a reload brought in, does not show it twice; a chart added to
            // another workspace is not this page's.
            if (e.Item.WorkspaceId != SelectedWorkspace?.Id || Items.FirstOrDefault(el => e.Item.Id == el.Id) != null)
                return;

            Items.Add(e.Item);
            _chartHandler.AddChart(e.Item.Id);
        }, true);
    }

    private async void RemoveAllCharts()
    {
        // Only a Yes answer sends the request. Items is not cleared here; it is reloaded when this
        // workspace's AllChartsRemoved notification arrives.
        var messageDialog = ContainerExtensions.BuildUp(new TextMessageDialogViewModel(Loc.Get("MultiCharts.RemoveAllConfirm"), MessageBoxButton.YesNo, MessageBoxImage.Warning), false);

        await Dialog.SubDialog.ShowDialog(messageDialog);

        if (messageDialog.Result == MessageBoxResult.Yes)
        {
            await WorkspaceRequestService.RemoveAllCharts(SelectedWorkspace.Id);
        }
    }

    private async void AddCharts()
    {
        try
        {
            var exchanges = await ExchangeRequestsService.GetExchanges();
            if (!exchanges.Any())
            {
                // They have no exchanges configured
                await Dialog.SubDialog.ShowDialog(MessageDialogFactory.Error(Loc.Get("MultiCharts.NoExchangeError")));
                return;
            }

            var selectionDialog = ContainerExtensions.BuildUp(new ExchangeSelectionViewModel(), false);
            selectionDialog.MarketSelection = RequirementLevel.Required;
            await Dialog.SubDialog.ShowDialog(selectionDialog);

            var marketSelectionVm = selectionDialog.MarketSelectionVm;

            // A preset adds charts through one call that returns a count, and a count of zero or
            // less shows an error. A single market goes through Add instead. In both cases new
            // charts reach Items through MultiChartItemAdded.
            if (selectionDialog.DialogResult && marketSelectionVm.IsPresetSelected)
            {
                var addChartResult = await MultiChartsRequests.AddFromPreset(marketSelectionVm.Exchange.Id,
                    marketSelectionVm.SelectedPreset.Code, SelectedWorkspace.Id, Settings.DefaultChartInterval);
                if (addChartResult <= 0)
                    await Dialog.SubDialog.ShowDialog(MessageDialogFactory.Error(Loc.Get("MultiCharts.NoChartsAdded")));
            }
            else if (selectionDialog.DialogResult && marketSelectionVm.SelectedMarket != null)
            {
                await MultiChartsRequests.Add(marketSelectionVm.SelectedMarket.ExchangeId,
                    marketSelectionVm.SelectedMarket.Id, SelectedWorkspace.Id, Settings.DefaultChartInterval);
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Adding charts in multichart");
            await Dialog.SubDialog.ShowDialog(MessageDialogFactory.Error());
        }
    }

    private void OnChartUpdated(MultiChartItemUpdated e)
    {
        // Content and state are copied onto the existing item. The chart is reloaded only when the
        // update carries another dialog's DialogId, so this dialog's own updates do not reload its
        // chart.
        var updatedItem = Items.FirstOrDefault(el => el.Id == e.Item.Id);
        if (updatedItem == null)
            return;

        updatedItem.Content = e.Item.Content;
        updatedItem.ChartState = e.Item.ChartState;

        if (e.SenderId != DialogId)
            _chartHandler.ReloadChart(updatedItem.Id);
    }
}
