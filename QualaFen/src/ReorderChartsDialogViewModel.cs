/*
 * Lets the user put the multi-chart items into a new order and stores that order. On load, each
 * item of the passed collection is wrapped in a view model with its asset info and added to the
 * dialog's list box. From then on the list box, not the collection, holds the order. Save walks
 * the list box from top to bottom, sends each item's id with its position, and then closes with
 * true. Cancel closes with false and sends nothing. Both request services must be set before load
 * and save.
 */
using System;
using System.Collections.ObjectModel;
using System.Security.Authentication;
using System.Threading.Tasks;
using System.Windows.Input;
using Ixvanix.Common;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models;
using Ixvanix.Requests.Requests;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

public sealed class ReorderChartsDialogViewModel : DialogViewModel<ReorderChartsDialog>
{
    private readonly ObservableCollection<MultiChartItem> _list;
    private ICoinInfoRequestsService _coinInfoRequestsService;
    private IMultiChartsRequestsService _multiChartsRequestsService;
    private ISettingService _settingsService;

    public ReorderChartsDialogViewModel(ObservableCollection<MultiChartItem> list)
    {
        _list = list;
    }

    /// <inheritdoc />
    public override string Title => Loc.Get("MultiCharts.ReorderTitle");

    /// <inheritdoc />
    public override object Icon => FlatIcon.Get("ReorderIcon");

    public ICoinInfoRequestsService CoinInfoRequestsService
    {
        get => _coinInfoRequestsService;
        set => _coinInfoRequestsService = value;
    }

    public IMultiChartsRequestsService MultiChartsRequestsService
    {
        get => _multiChartsRequestsService;
        set => _multiChartsRequestsService = value;
    }

    /// <inheritdoc />
    protected override async Task OnLoaded()
    {
        foreach (MultiChartItem item in _list)
        {
            // Asset info is awaited one item at a time, so items reach the list box in the
            // collection's order.
            var element = new MultiChartItemViewModel(item)
            {
                CoinInfo = await CoinInfoRequestsService.GetBasicAssetInfo(item.Market.BaseSymbol)
            };

            Dialog.ItemsListBox.Items.Add(element);
        }
    }

    public ICommand CancelCommand => new DelegateCommand(Cancel);

    protected override ICommand EscCommand => CancelCommand;

    /// <inheritdoc />
    protected override bool IsFocused()
    {
        return Dialog.IsKeyboardFocusWithin;
    }

    public ICommand SaveCommand => new DelegateCommand(Save);

    public ISettingService SettingsService
    {
        get => _settingsService;
        set => _settingsService = value;
    }

    private void Cancel()
    {
        CloseDialog(false);
    }

    private async Task SaveTask()
    {
        // The loop index is the new position: the first row is sent as 0 and the third as 2.
        for (var i = 0; i < Dialog.ItemsListBox.Items.Count; i++)
        {
            MultiChartItemViewModel item = (MultiChartItemViewModel) Dialog.ItemsListBox.Items[i];

            // Each update is awaited before the next, so the dialog closes only after every
            // position has been sent.
            await MultiChartsRequestsService.UpdateOrder(item.GetItemId(), i);
        }

        await CloseDialog(true);
    }

    private void Save()
    {
        SaveTask();
    }
}
