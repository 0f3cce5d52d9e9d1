/*
 * Keeps a TimeIntervalAlert-typed reference alongside the base view model; UpdateModel recasts it,
 * leaving null for other alert types. AppNotification is an empty MediatR notification.
 */
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.Exchanges;
using MediatR;

public sealed class TimeIntervalAlertViewModel : AlertViewModelBase
{
    private TimeIntervalAlert _alert;

    public TimeIntervalAlertViewModel(TimeIntervalAlert alert, Market market, ExchangeBase exchange) : base(
        alert, market, exchange)
    {
        _alert = alert;
    }

    public override void UpdateModel(Alert alert)
    {
        _alert = alert as TimeIntervalAlert;
        base.UpdateModel(alert);
    }
}

public sealed class AppNotification : INotification
{
}
