/*
 * Wraps an Alert together with its Market and an optional exchange so a view can bind to them,
 * exposing read-only values such as price, symbol pair, exchange name, direction and a formatted
 * description. UpdateModel swaps in a newer Alert and announces changes only to CurrentPrice and
 * IsTriggered.
 */
using Ixvanix.Common.SDK;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Models.Models.Exchanges;
using GalaSoft.MvvmLight;

public abstract class AlertViewModelBase : ViewModelBase
{
  private readonly Market _market;
  private readonly ExchangeBase? _exchange;
  private CoinInfo? _coinInfo;

  protected AlertViewModelBase(Alert model, Market market, ExchangeBase? exchange)
  {
    _exchange = exchange;
    Model = model;
    _market = market;
  }

  public decimal? CurrentPrice => Model.CurrentPrice;

  /// <summary>
  /// Built from the Market given at construction, not from the Alert, so it stays the same when
  /// UpdateModel replaces the model.
  /// </summary>
  public string? SymbolInfo => Market.BaseSymbol + "/" + Market.QuoteSymbol;

  public string? ExchangeName => _exchange?.GetName();

  public string? Direction => Model.AlertDirection?.ToString();

  public string Description => ToString();

  public Alert Model { get; private set; }

  public Market Market => _market;

  public CoinInfo? CoinInfo
  {
    get => _coinInfo;
    set => _coinInfo = value;
  }

  public bool IsTriggered => Model.Status is AlertStatus.Triggered;

  /// <summary>
  /// Subclasses can override this to announce further properties after the base has replaced Model.
  /// </summary>
  public virtual void UpdateModel(Alert newModel)
  {
    Model = newModel;
    RaisePropertyChanged(nameof(CurrentPrice));
    RaisePropertyChanged(nameof(IsTriggered));
  }

  public override string ToString() => AlertFormatter.GetDescription(Model);
}
