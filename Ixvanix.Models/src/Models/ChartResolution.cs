using System;

namespace Ixvanix.Models.Models
{
    /// <summary>
    /// Contains original resolution, format like like 1m or like 30 or W and also a format that
    /// can be used by TradingView ChartApi (http://my.tradingview.com/charting-library-docs/v13/types#resolution)
    /// </summary>
    [Serializable]
    public class ChartResolution
    {
        /// <summary>
        /// Argument order is the converted chart value first and then the original exchange value;
        /// swapping them compiles but sends the wrong format to the chart.
        /// </summary>
        public ChartResolution(string resolution, string originalResolution)
        {
            Resolution = resolution;
            OriginalResolution = originalResolution;
        }

        public string Resolution { get; set; }
        public string OriginalResolution { get; set; }
    }
}
