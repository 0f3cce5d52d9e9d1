/*
 * Holds the data of one alert trigger and flattens it into a string-to-string dictionary.
 * ToPayload always writes type, symbol, baseSymbol, quoteSymbol, price and triggeredAt, and adds
 * triggerPrice, direction and message only when they have a value. Prices and the round-trip "O"
 * time are formatted with the invariant culture, so the text does not depend on the machine's
 * locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Ixvanix.Requests.Notifications.Alerts
{
    public class AlertTriggerInfo
    {
        public AlertTriggerInfo()
        {
        }

        public string AlertType { get; set; }
        public string BaseSymbol { get; set; }
        public string QuoteSymbol { get; set; }
        public string Symbol { get; set; }
        public decimal CurrentPrice { get; set; }
        public decimal? TriggerPrice { get; set; }
        public string Direction { get; set; }
        public string OptionalMessage { get; set; }
        public DateTime TriggeredAt { get; set; }

        /// <summary>
        /// Returns fixed example values with TriggeredAt read from the UTC clock at call time;
        /// OptionalMessage stays null, so its payload has no message key.
        /// </summary>
        public static AlertTriggerInfo Sample()
        {
            return new AlertTriggerInfo
            {
                AlertType = "PriceReached",
                BaseSymbol = "BTC",
                QuoteSymbol = "USDT",
                Symbol = "BTC-USDT",
                CurrentPrice = 60123m,
                TriggerPrice = 60000m,
                Direction = "up",
                TriggeredAt = DateTime.UtcNow
            };
        }
    }

    public static class AlertTriggerInfoExtensions
    {
        /// <summary>
        /// Null string properties become null dictionary values rather than missing keys; calling
        /// this on a null trigger throws NullReferenceException.
        /// </summary>
        public static Dictionary<string, string> ToPayload(this AlertTriggerInfo trigger)
        {
            var payload = new Dictionary<string, string>
            {
                ["type"] = trigger.AlertType,
                ["symbol"] = trigger.Symbol,
                ["baseSymbol"] = trigger.BaseSymbol,
                ["quoteSymbol"] = trigger.QuoteSymbol,
                ["price"] = FormatPrice(trigger.CurrentPrice),
                ["triggeredAt"] = trigger.TriggeredAt.ToString("O", CultureInfo.InvariantCulture)
            };

            if (trigger.TriggerPrice.HasValue)
            {
                payload["triggerPrice"] = FormatPrice(trigger.TriggerPrice.Value);
            }

            if (!string.IsNullOrEmpty(trigger.Direction))
            {
                payload["direction"] = trigger.Direction;
            }

            if (!string.IsNullOrEmpty(trigger.OptionalMessage))
            {
                payload["message"] = trigger.OptionalMessage;
            }

            return payload;
        }

        /// <summary>
        /// Decimal keeps its scale, so 60000m gives "60000" but 60000.50m gives "60000.50".
        /// </summary>
        private static string FormatPrice(decimal price)
        {
            return price.ToString(CultureInfo.InvariantCulture);
        }
    }
}
