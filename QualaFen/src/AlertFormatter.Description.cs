using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models.Alerts;

internal static partial class AlertFormatter
{
    /// <summary>What an alert waits for, as the alerts page lists it.</summary>
    public static string GetDescription(Alert alert) => alert switch
    {
        CrossingAlert c => Loc.Get("Alerts.Description.Crossing", DecimalFormatter.Format(c.TargetPrice), c.QuoteSymbol),
        MovingAlert m => Loc.Get("Alerts.Description.Moving", DecimalFormatter.Format(m.TriggerEvery), m.QuoteSymbol),
        TimeIntervalAlert t => Loc.Get("Alerts.Description.Interval", t.Value, t.Unit),
        _ => alert?.GetType().Name
    };
}
