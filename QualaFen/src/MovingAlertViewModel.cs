/*
 * Wraps a MovingAlert for display, exposing its trigger step and keeping a typed reference in step
 * when the model is replaced.
 */
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.Exchanges;

public sealed class MovingAlertViewModel : AlertViewModelBase
{
    MovingAlert alert;
    public MovingAlertViewModel(MovingAlert alert, Market market, ExchangeBase exchange) : base(alert, market, exchange)
    {
        this.alert = alert;
    }

    public decimal TriggerEvery
    {
        get
        {
            return alert.TriggerEvery;
        }
    }

    public override void UpdateModel(Alert alert)
    {
        // The cast yields null for any other alert type.
        this.alert = alert as MovingAlert;
        base.UpdateModel(alert);
    }
}
