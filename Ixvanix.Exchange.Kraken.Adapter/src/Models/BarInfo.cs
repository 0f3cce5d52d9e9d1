/*
 * Builds one bar from a positional list. Index 0 is the time, indices 1 to 4 are open, high, low
 * and close parsed from strings, and index 6 is the volume; index 5 is never read.
 */
using System.Collections.Generic;

namespace Ixvanix.Exchange.Kraken.Models
{
    internal class BarInfo
    {
        public BarInfo(List<object> rawValues)
        {
            // An unboxing cast, so it throws InvalidCastException unless the element is a boxed
            // long.
            Time = (long)rawValues[0];
            Open = decimal.Parse(rawValues[1].ToString());
            High = decimal.Parse(rawValues[2].ToString());
            Low = decimal.Parse(rawValues[3].ToString());
            Close = decimal.Parse(rawValues[4].ToString());
            Volume = decimal.Parse(rawValues[6].ToString());
        }

        public long Time { get; set; }
        public decimal Open { get; set; }
        public decimal High { get; set; }
        public decimal Low { get; set; }
        public decimal Close { get; set; }
        public decimal Volume { get; set; }
    }
}
