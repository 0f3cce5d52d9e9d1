using Ixvanix.Common.Helpers;
using Ixvanix.Common.Localization;
using Ixvanix.Requests.Notifications.Alerts;

/// <summary>Texts of a reached alert as the in-app pop-up shows them.</summary>
internal static partial class AlertFormatter
{
    public static string GetDefaultTitle(AlertTriggerInfo trigger) => Loc.Get("Alerts.Notification.Title", trigger.Symbol);

    /// <summary>The current price against the target, then the user's own message when there is one.</summary>
    public static string GetDefaultMessage(AlertTriggerInfo trigger)
    {
        var text = Loc.Get("Alerts.Notification.Message", DecimalFormatter.Format(trigger.CurrentPrice), DecimalFormatter.Format(trigger.TriggerPrice), trigger.QuoteSymbol);
        return string.IsNullOrEmpty(trigger.OptionalMessage) ? text : text + "\n" + trigger.OptionalMessage;
    }

    /// <summary>The pop-up texts of a reached alert (AlertPriceReachedHandler).</summary>
    public static string GetTitle(this AlertTriggerInfo trigger) => GetDefaultTitle(trigger);

    public static string GetDescription(this AlertTriggerInfo trigger) => GetDefaultMessage(trigger);
}
