/*
 * Converts one raw candlestick row of strings into typed fields, reading columns in the fixed
 * order time, open, high, low, close, volume, turnover.
 */
namespace Ixvanix.Exchange.Bybit.APIs
{
    using System;
    using System.Collections.Generic;

    public class BarInfoV5
    {
        /// <summary>
        /// The row needs at least seven entries, or indexing throws, and any non-numeric entry
        /// makes Convert throw.
        /// </summary>
        public BarInfoV5(List<string> rawBar)
        {
            // Integer division turns milliseconds into seconds, so 1700000000500 becomes
            // 1700000000 and the fraction is dropped.
            Time = Convert.ToInt64(rawBar[0]) / 1000;
            Open = Convert.ToDecimal(rawBar[1]);
            High = Convert.ToDecimal(rawBar[2]);
            Low = Convert.ToDecimal(rawBar[3]);
            Close = Convert.ToDecimal(rawBar[4]);
            Volume = Convert.ToDecimal(rawBar[5]);
            Turnover = Convert.ToDecimal(rawBar[6]);
        }
        /// <summary>
        /// Gets or sets the exchange time.
        /// </summary>
        /// <value>
        /// The exchange time.
        /// </value>
        public long Time { get; set; }
        public decimal Open { get; set; }
        public decimal High { get; set; }
        public decimal Low { get; set; }
        public decimal Close { get; set; }
        public decimal Volume { get; set; }
        public decimal Turnover { get; set; }
    }
}
