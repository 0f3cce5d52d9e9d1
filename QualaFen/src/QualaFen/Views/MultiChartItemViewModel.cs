/*
 * Wraps a MultiChartItem for display, exposing its Id and a label "BASE / QUOTE : interval" built
 * from the market symbols and the resolution formatted by ChartResolutionFormatter.
 */
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.AssetInfo;

namespace QualaFen.Views;

public sealed class MultiChartItemViewModel
{
    private readonly MultiChartItem _model;
    public CoinInfo CoinInfo { get; set; }

    public MultiChartItemViewModel(MultiChartItem model)
    {
        _model = model;
    }

    public string GetItemId() => _model.Id;

    public string MarketString => $"{_model.Market.BaseSymbol} / {_model.Market.QuoteSymbol} : {ChartResolutionFormatter.ToChartInterval(_model.Resolution)}";
}
