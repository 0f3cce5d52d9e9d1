/*
 * Copies the current localization's entries found under the "ChartPage." prefix into a new
 * dictionary, keeping their keys.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvanix.Common.Localization;

internal static class ChartLocalization
{
    public static Dictionary<string, string> GetChartLabels()
    {
        return Loc.Current
            .GetByPrefix("ChartPage.")
            .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
    }
}
