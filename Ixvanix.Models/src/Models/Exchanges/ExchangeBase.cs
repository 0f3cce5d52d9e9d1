/*
 * Common base for stored exchange accounts: title, id, date added, key-validity flag and IP-change
 * settings. Each subclass must decide whether trading is enabled.
 */
using System;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Models.Models.Exchanges
{
    [Serializable]
    public abstract class ExchangeBase
    {
        protected ExchangeBase()
        {

        }

        public string Title { get; set; }
        public string Id { get; set; }
        public DateTime DateAdded { get; set; }
        public bool IsInvalidKeys { get; set; }
        public bool NotifyOnIpAddressChange { get; set; }
        public string OriginalIpAddress { get; set; }

        /// <summary>
        /// Has no backing value here, so unless a subclass overrides it, it returns the enum's
        /// default value.
        /// </summary>
        public virtual TradingMode TradingMode { get; }
        public abstract bool IsTradingEnabled { get; }
    }
}
