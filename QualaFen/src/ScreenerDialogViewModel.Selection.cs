using System.Linq;
using System.Threading.Tasks;
using Ixvanix.App.ViewModels.Exchanges;

/// <summary>
/// The screener's selection chain: exchange, then its quote symbols, then the presets for that quote; each level
/// keeps the last used value when the new lists still hold it.
/// </summary>
internal sealed partial class ScreenerDialogViewModel
{
    private async Task LoadInitialDataAsync()
    {
        Exchanges = (await ExchangeRequestsService.GetExchanges()).Select(e => new ExchangeViewModel(e)).ToList();
        SelectedExchangeId = Exchanges.FirstOrDefault(e => e.Id == Settings.LastUsedExchangeId)?.Id ?? Exchanges.FirstOrDefault()?.Id;
    }

    private async Task ReloadSelectionAsync()
    {
        if (SelectedExchangeId == null) return;
        var lastQuote = Settings.LastUsedQuoteSymbol;
        QuoteSymbols = BuildQuoteSymbols(await MarketRequestsService.GetMarkets(SelectedExchangeId));
        suppressSelectionReload = true;
        try
        {
            SelectedQuoteSymbol = QuoteSymbols.Contains(lastQuote) ? lastQuote : QuoteSymbols.FirstOrDefault();
            await LoadPresetsAsync();
        }
        finally
        {
            suppressSelectionReload = false;
        }
        // Markets load once the asset infos are there (OnLoaded starts the first load itself).
        if (AssetInfos != null) await RunMarketsInBackgroundAsync();
    }

    private async Task RefreshPresetSelectionAsync()
    {
        suppressSelectionReload = true;
        try
        {
            await LoadPresetsAsync();
        }
        finally
        {
            suppressSelectionReload = false;
        }
        if (AssetInfos != null) await RunMarketsInBackgroundAsync();
    }

    private async Task LoadPresetsAsync()
    {
        if (SelectedExchangeId == null) return;
        var last = SelectedPresetCode ?? Settings.LastUsedPreset;
        Presets = await ScreenerRequestService.GetPresets(SelectedExchangeId, SelectedQuoteSymbol);
        SelectedPresetCode = Presets.Any(p => p.Code == last) ? last : Presets.FirstOrDefault()?.Code;
        RaisePropertyChanged(nameof(Title));
    }
}
