/*
 * Runs a dialog that adds one market's chart to a multi-chart workspace, which is either an
 * existing one or one created under a typed name. The constructors capture the market and
 * sometimes a resolution. OnBuiltUp then fetches the exchange, builds _marketVm and fills in a
 * default resolution, and completes _builtUp in its finally block. OnLoaded fills the workspace
 * list plus a "Create new" entry, waits on _builtUp, and then fetches coin info for the title
 * text. Create resolves or creates the workspace id, adds the chart with _resolution and closes
 * the dialog with true.
 */
using Ixvanix.App.ViewModels;
using Ixvanix.App.ViewModels.Exchanges;
using Ixvanix.App.ViewModels.Markets;
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Requests;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QualaFen.Views;

class AddToMultiChartViewModel : DialogViewModel<AddToMultiChartDialog>, IBuildUpInitialize
{
    #region Fields

    private MarketViewModel _marketVm;
    private CoinInfo _coinInfo;
    private Workspace _selectedWorkspace;
    private string _newWorkspaceName;
    private readonly Market _market;
    private string _resolution;
    /// <summary>
    /// Links OnBuiltUp to OnLoaded: OnLoaded awaits this task, and OnBuiltUp completes it whether
    /// or not the exchange fetch succeeded.
    /// </summary>
    private readonly TaskCompletionSource<bool> _builtUp = new TaskCompletionSource<bool>();

    #endregion Fields

    /// <summary>
    /// Takes the quick chart's resolution, so OnBuiltUp keeps it unless it is null or empty.
    /// </summary>
    public AddToMultiChartViewModel(QuickChartsViewModel vm)
    {
        _market = vm.Market;
        _resolution = vm.Resolution;
    }

    /// <summary>
    /// Leaves _resolution null, so OnBuiltUp replaces it with the default chart interval from the
    /// chart settings.
    /// </summary>
    public AddToMultiChartViewModel(MarketViewModel vm)
    {
        _market = vm.Model;
    }

    #region Properties

    public ILogger<AddToMultiChartViewModel> Logger { get; set; }

    /// <summary>
    /// Shows just the base currency until CoinInfo arrives, and is empty while _marketVm is still
    /// null. With Name "Bitcoin" and Symbol "BTC" it becomes "Bitcoin (BTC) : " followed by the
    /// formatter's text for _resolution.
    /// </summary>
    public string AssetName
    {
        get
        {
            if (CoinInfo == null)
                return _marketVm?.BaseCurrency;

            return $"{CoinInfo.Name} ({CoinInfo.Symbol}) : {ChartResolutionFormatter.ToChartInterval(_resolution)}";
        }
    }

    public string ExchangeName => _marketVm?.Exchange.Model.GetName();

    #region Workspaces

    public List<Workspace> Workspaces { get; set; }

    public string NewWorkspaceName
    {
        get => _newWorkspaceName;
        set
        {
            if (value == _newWorkspaceName) return;
            _newWorkspaceName = value;
            RaisePropertyChanged(nameof(NewWorkspaceName));
        }
    }

    /// <summary>
    /// Matches the placeholder entry that OnLoaded appends, which tells the view to show the
    /// new-name text box.
    /// </summary>
    public bool IsNewGroupTextVisible => SelectedWorkspace?.Name == "Create new";


    #endregion

    public IScreenerRequestService ScreenerRequestService { get; set; }
    public IMultiChartsRequestsService MultiChartsRequests { get; set; }
    public IMultiChartsRequestsService MultiChartsRequestsService { get; set; }
    public IExchangeRequestsService ExchangeRequestsService { get; set; }
    public IWorkspaceRequestService WorkspaceRequestService { get; set; }
    public ICoinInfoRequestsService CoinInfoRequestsService { get; set; }
    public ISettingService SettingsService { get; set; }


    private ICommand _createCommand;
    public ICommand CreateCommand => _createCommand ?? (_createCommand = new DelegateCommand(Create, CanCreate));

    /// <summary>
    /// False only when the placeholder is selected and the name is blank or whitespace. It is true
    /// when nothing is selected, because a null name does not equal "Create new".
    /// </summary>
    private bool CanCreate()
        => !(SelectedWorkspace?.Name == "Create new") || !string.IsNullOrWhiteSpace(NewWorkspaceName);

    public ICommand CancelCommand => new RelayCommand(DoCancel);

    protected override async Task OnLoaded()
    {
        try
        {
            Workspaces = new List<Workspace>();

            var workspaces = await WorkspaceRequestService.GetAll();
            Workspaces.AddRange(workspaces);
            // The placeholder has no Id, so GetWorkspaceId recognises it by name and never passes
            // it on as an id.
            Workspaces.Add(new Workspace { Name = "Create new" });
            RaisePropertyChanged(nameof(Workspaces));

            // This waits for OnBuiltUp, which sets _marketVm. If that call failed,
            // this throws, and the catch logs it.
            await _builtUp.Task;
            RaisePropertyChanged(nameof(ExchangeName));
            RaisePropertyChanged(nameof(AssetName));
            // _marketVm is still null if the exchange fetch in OnBuiltUp failed, and in that case
            // this dereference throws into the catch below.
            CoinInfo = await CoinInfoRequestsService.GetBasicAssetInfo(_marketVm.BaseCurrency);
            RaisePropertyChanged(nameof(AssetName));
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Add to multi charts dialog load");
        }
    }

    protected override ICommand EscCommand => CancelCommand;

    protected override bool IsFocused()
    {
        return Dialog.IsKeyboardFocusWithin;
    }

    private void DoCancel()
    {
        CloseDialog(false);
    }

    public CoinInfo CoinInfo
    {
        get => _coinInfo;
        set
        {
            _coinInfo = value;
            RaisePropertyChanged(nameof(CoinInfo));
        }
    }

    public Workspace SelectedWorkspace
    {
        get => _selectedWorkspace;
        set
        {
            _selectedWorkspace = value;
            RaisePropertyChanged(nameof(SelectedWorkspace));
            RaisePropertyChanged(nameof(IsNewGroupTextVisible));
        }
    }

    /// <summary>
    /// For the placeholder it creates the workspace on the server and returns the new id. Otherwise
    /// it returns the selected workspace's Id, which is null when nothing is selected.
    /// </summary>
    async Task<string> GetWorkspaceId()
    {
        if (SelectedWorkspace?.Name == "Create new")
        {
            return await WorkspaceRequestService.Add(NewWorkspaceName);
        }

        return SelectedWorkspace?.Id;

    }

    public IChartRequestsService ChartRequestsService { get; set; }
    public override string Title => Loc.Get("AddToMultiChart.Title");
    #endregion

    /// <summary>
    /// As an async void command, any failure is only logged, and the dialog stays open so the user
    /// can try again.
    /// </summary>
    private async void Create()
    {
        try
        {
            var svc = MultiChartsRequests;
            var exchange = _marketVm.ExchangeId;
            var baseAsset = _marketVm.Id;

            // The new workspace is created before the chart is added, so if svc.Add fails, that
            // workspace still exists.
            var workspaceId = await GetWorkspaceId();
            await svc.Add(exchange, baseAsset, workspaceId, _resolution);

            CloseDialog(true);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Add to multi charts dialog");
        }


    }

    public async void OnBuiltUp()
    {
        try
        {
            // Runs once dependencies are injected, and its result gives AssetName and ExchangeName
            // their data.
            var exchange = await ExchangeRequestsService.Get(_market.ExchangeId);

            _marketVm = new MarketViewModel(_market, new ExchangeViewModel(exchange));
            // Fills the resolution only when no caller supplied one, for example when the
            // MarketViewModel constructor was used.
            if (string.IsNullOrEmpty(_resolution))
            {
                _resolution = SettingsService.GetSettings<SettingsCharts>().DefaultChartInterval;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Add to multi charts dialog on built up");
        }
        finally
        {
            _builtUp.TrySetResult(true);
        }
    }
}
