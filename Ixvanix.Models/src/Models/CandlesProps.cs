/*
 * Holds the list of chart resolutions, which the constructor creates empty so that it starts
 * non-null.
 */
using System.Collections.Generic;

namespace Ixvanix.Models.Models
{
    public class CandlesProps
    {
        public CandlesProps()
        {
            Resolutions = new List<ChartResolution>();
        }

        public List<ChartResolution> Resolutions { get; set; }
    }
}
