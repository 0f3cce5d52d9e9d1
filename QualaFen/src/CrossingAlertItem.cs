/*
 * Alert view-model for crossing alerts that keeps its own typed reference to the alert so it can
 * expose the target price.
 */
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.Exchanges;

public sealed class CrossingAlertItem : AlertViewModelBase
{
    private CrossingAlert _crossingAlert;

    public CrossingAlertItem(CrossingAlert alert, Market market, ExchangeBase exchange) : base(alert, market, exchange)
    {
        _crossingAlert = alert;
    }

    public decimal TargetPrice => _crossingAlert.TargetPrice;

    public override void UpdateModel(Alert alert)
    {
        // The typed reference is refreshed before the base update, so TargetPrice follows the new
        // alert.
        _crossingAlert = alert as CrossingAlert;
        base.UpdateModel(alert);
    }
}
