using Ixvanix.Models.Enums;
using System;

namespace Ixvanix.Models.Models.Alerts
{
    /// <summary>
    /// The base alert type for crossing & moving alerts
    /// </summary>
    public abstract class Alert
    {
        /// <summary>
        /// Every member here is a plain settable property. Nothing checks that Id, ExchangeId,
        /// MarketId or the symbols are present, so consumers must handle nulls.
        /// </summary>
        public string Id { get; set; }
        public string ExchangeId { get; set; }
        public string MarketId { get; set; }
        public decimal? CurrentPrice { get; set; }
        public string BaseSymbol { get; set; }
        public string QuoteSymbol { get; set; }
        /// <summary>
        /// Nullable, so an alert can exist with no direction set.
        /// </summary>
        public AlertDirection? AlertDirection { get; set; }
        public string OptionalMessage { get; set; }
        /// <summary>
        /// Not nullable, so a new alert starts at the first value of AlertStatus.
        /// </summary>
        public AlertStatus Status { get; set; }
        public DateTime? TriggeredAt { get; set; }
    }

    /// <summary>
    /// The alert type for alerts that notify on crossing a price
    /// </summary>
    /// <seealso cref="Alert" />
    public class CrossingAlert : Alert
    {
        public CrossingAlert()
        {
        }

        public decimal TargetPrice { get; set; }

        /// <summary>
        /// Sets only TargetPrice. Ids, symbols and Status keep their defaults, and the caller must
        /// fill them in.
        /// </summary>
        public static CrossingAlert Create(decimal targetPrice)
        {
            return new CrossingAlert
            {
                TargetPrice = targetPrice
            };
        }
    }

    /// <summary>
    /// The alert type for alerts that notify on price moves
    /// </summary>
    /// <seealso cref="Alert" />
    public class MovingAlert : Alert
    {
        public MovingAlert()
        {
        }

        /// <summary>
        /// Gets or sets the percent trigger. (every % move from the last posted price)
        /// </summary>
        /// <value>
        /// The percent trigger.
        /// </value>
        public decimal TriggerEvery { get; set; }

        /// <summary>
        /// Both bounds are nullable and start as null until something assigns them.
        /// </summary>
        public decimal? HighPrice { get; set; }
        public decimal? LowPrice { get; set; }

        /// <summary>
        /// Gets or sets the last trigger price. (Used as reference when checking targets.)
        /// </summary>
        /// <value>
        /// The last trigger price.
        /// </value>
        public decimal? LastTriggerPrice { get; set; }
    }

    /// <summary>
    /// Interval, Value and Unit are stored separately. This class does not keep them in step, so
    /// changing Value or Unit leaves Interval as it was.
    /// </summary>
    public class TimeIntervalAlert : Alert
    {
        public TimeIntervalAlert()
        {
        }

        /// <summary>
        /// Gets or sets the time interval that this alert triggers on.
        /// </summary>
        /// <value>
        /// The time interval.
        /// </value>
        public TimeSpan Interval { get; set; }

        /// <summary>
        /// User Configured value for the interval.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// User Configured Unit for the interval.
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Gets or sets the last time this alert triggered.
        /// </summary>
        /// <value>
        /// The last triggered.
        /// </value>
        public DateTime? LastTriggered { get; set; }
    }
}
