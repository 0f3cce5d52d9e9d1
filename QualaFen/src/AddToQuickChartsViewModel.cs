/*
 * Drives a dialog that adds the market held by a MarketViewModel to a watch list at a chosen chart
 * resolution. On load it fetches the exchange's resolutions and preselects the one that equals the
 * charts setting's default interval. It then fetches basic asset info so AssetName can show the
 * asset's name and symbol. The create command sends the exchange id, market id, resolution and
 * optional source to the watch-list service and closes the dialog with true. On failure it shows
 * an error in the dialog's overlay, logs it and puts focus back on the dialog. The services are
 * set through properties, so they must be assigned before load or create runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Ixvanix.App.ViewModels.Markets;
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
using Ixvanix.Common;
using QualaFen.Views;

internal sealed class AddToQuickChartsViewModel : DialogViewModel<AddToChartsDialogView>
{
    public ILogger<AddToQuickChartsViewModel> Logger { get; set; }

    readonly MarketViewModel ViewModel;
    readonly string _source;
    CoinInfo _coinInfo;
    double? _currentPrice;
    string _selectedResolution;

    public AddToQuickChartsViewModel
    (
        MarketViewModel viewModel,
        string source = null
    )
    {
        ViewModel = viewModel;
        _source = source;
    }

    /// <summary>
    /// Falls back to the base currency until asset info arrives; a name "Bitcoin" with symbol "BTC"
    /// gives "Bitcoin (BTC)".
    /// </summary>
    public string AssetName => CoinInfo == null ? ViewModel.BaseCurrency : CoinInfo.Name + " (" + CoinInfo.Symbol + ")";
    public string ExchangeName => ViewModel.Exchange.Model.GetName();

    public List<string> Resolutions { get; set; }
    public IWatchListRequestsService QuickChartsRequestsService { get; set; }
    public IScreenerRequestService ScreenerRequestService { get; set; }
    public ISettingService SettingService { get; set; }
    public ICoinInfoRequestsService CoinInfoRequestsService { get; set; }

    /// <summary>
    /// A new RelayCommand is built on every read of this property.
    /// </summary>
    public ICommand CreateCommand => new RelayCommand(OnCreate);
    public ICommand CancelCommand => new RelayCommand(Cancel);

    protected override ICommand EscCommand => CancelCommand;

    /// <summary>
    /// The dialog claims keys only while its error overlay hides its background border and keyboard
    /// focus is inside the dialog.
    /// </summary>
    protected override bool IsFocused() => !Dialog.AddToChartsOverlay.IsBackgroundBorderVisible && Dialog.IsKeyboardFocusWithin;

    protected override async Task OnLoaded()
    {
        try
        {
            var resolutions = await ChartRequestsService.GetResolutions(ViewModel.ExchangeId);
            Resolutions = resolutions.Select
            (
                resolution => resolution.Resolution
            ).ToList();
            // Resolutions has a plain setter that raises nothing, so the change is announced by
            // hand.
            RaisePropertyChanged("Resolutions");

            // If no resolution equals the default interval, SelectedResolution keeps its earlier
            // value, null on first load.
            var defaultResolution = resolutions.FirstOrDefault(DefaultChartInterval);
            if (defaultResolution != null)
            {
                SelectedResolution = defaultResolution.Resolution;
            }

            // Asset info is requested only after resolutions; an exception in either step skips
            // the rest and is only logged.
            CoinInfo = await CoinInfoRequestsService.GetBasicAssetInfo(ViewModel.BaseCurrency);
            RaisePropertyChanged("AssetName");
        }
        catch (System.Exception ex)
        {
            Logger.LogError(ex, "User ticker dialog view model load");
        }
    }

    public CoinInfo CoinInfo
    {
        get { return (_coinInfo); }
        set
        {
            _coinInfo = value;
            RaisePropertyChanged("CoinInfo");
        }
    }

    public double? CurrentPrice
    {
        get { return (_currentPrice); }
        set
        {
            _currentPrice = value;
            RaisePropertyChanged("CurrentPrice");
        }
    }

    public string SelectedResolution
    {
        get { return (_selectedResolution); }
        set
        {
            _selectedResolution = value;
            RaisePropertyChanged("SelectedResolution");
        }
    }

    void Cancel()
    {
        CloseDialog(false);
    }

    public IChartRequestsService ChartRequestsService { get; set; }

    /// <summary>
    /// Being async void, it catches everything; the inner try also swallows errors from the
    /// overlay, the logger or refocusing.
    /// </summary>
    async void OnCreate()
    {
        try
        {
            await QuickChartsRequestsService.AddTicker(ViewModel.ExchangeId, ViewModel.Model.Id, SelectedResolution, _source);
            CloseDialog(true);
        }
        catch (System.Exception ex)
        {
            try
            {
                await Dialog.AddToChartsOverlay.ShowDialog(DialogsUtil.ErrorV2(ex, source: "OnCreate"));
                Logger.LogError(ex, "Create user ticker dialog view model");
                GuiUtils.Invoke(() =>
                {
                    // Focus only takes effect on a focusable element, so Focusable is set first.
                    Dialog.Focusable = true;
                    Dialog.Focus();
                });
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// The setting is read on every call and compared with exact string equality.
    /// </summary>
    bool DefaultChartInterval(ChartResolution resolution) => resolution.Resolution == SettingService.GetSettings<SettingsCharts>().DefaultChartInterval;

    public override string Title => Loc.Get("AddToQuickCharts.Title");
}
