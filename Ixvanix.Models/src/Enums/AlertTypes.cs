namespace Ixvanix.Models.Enums
{
    /// <summary>
    /// The alert type names carried by AlertTriggerInfo.AlertType; the notification texts switch
    /// on these values.
    /// </summary>
    public static class AlertTypes
    {
        public const string CrossingAlert = "price";
        public const string MovingAlert = "price_change_pct";
        public const string TimeIntervalAlert = "time_interval";
    }
}
