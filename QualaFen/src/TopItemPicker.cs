/*
 * Picks up to take symbols with positive volume, ranked by descending volume with ordinal key
 * order breaking ties. Favourites in the ranking claim slots first, the highest-ranked
 * non-favourites fill what remains, and the result is returned in overall rank order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class TopItemPicker
{
    public static List<string> SelectTopRanked(
        IReadOnlyDictionary<string, decimal> volumeBySymbol,
        ICollection<string> favourites,
        int take)
    {
        var sorted = volumeBySymbol
            .Where(kvp => kvp.Value > 0)
            .OrderByDescending(kvp => kvp.Value)
            .ThenBy(kvp => kvp.Key, StringComparer.Ordinal)
            .Select(kvp => kvp.Key)
            .ToList();

        // With no favourites this is simply the first take entries of the ranking.
        if (favourites == null || favourites.Count == 0)
        {
            return sorted.Take(take).ToList();
        }

        // Ranks are 1-based and drive the final ordering.
        var rankByKey = new Dictionary<string, int>(sorted.Count);
        for (int i = 0; i < sorted.Count; i++)
        {
            rankByKey[sorted[i]] = i + 1;
        }

        // Blank favourites are dropped, and favourites absent from the ranking are never selected.
        var favouriteSet = new HashSet<string>(favourites.Where(f => !string.IsNullOrWhiteSpace(f)));

        // Example: with ranking A, B, C, D, favourite D and take 2, D is chosen first, A fills the
        // last slot, and the result is A, D.
        var selected = sorted
            .Where(favouriteSet.Contains)
            .Take(take)
            .ToList();

        foreach (var key in sorted)
        {
            if (selected.Count >= take)
            {
                break;
            }

            if (favouriteSet.Contains(key))
            {
                continue;
            }

            selected.Add(key);
        }

        return selected
            .OrderBy(k => rankByKey.TryGetValue(k, out var rank) ? rank : int.MaxValue)
            .ToList();
    }
}
