/*
 * Scales a set of weighted items, breaks them into rows and fits the rows into a box. Each row's
 * items are then widened to fill the row, and their text baselines are aligned.
 */
using System;
using System.Collections.Generic;

public static class SegmentLayout
{
    /// <summary>
    /// Returns a scale factor of at most 1 for a width relative to a reference width.
    /// </summary>
    public static double ScaleFactor(double width, double referenceWidth)
    {
        // A non-positive width on either side means no scaling. A width of 500 against 1000 gives
        // 0.5^0.28, about 0.82.
        if (referenceWidth <= 0 || width <= 0) return 1;
        return Math.Min(1, Math.Pow(width / referenceWidth, 0.28));
    }

    /// <summary>
    /// Splits the items into rows with the least squared slack and uses the largest
    /// scale whose rows fit into the available height.
    /// </summary>
    /// <param name="widths">Natural content widths per item</param>
    /// <param name="weights">Weights per item</param>
    /// <param name="availableWidth">Width of a row</param>
    /// <param name="availableHeight">Total height available for all rows</param>
    public static Bounds3D[] BuildLayout(
        IReadOnlyList<double> widths,
        IReadOnlyList<double> weights,
        double availableWidth,
        double availableHeight)
    {
        int i, j;
        double scale;
        var count = widths.Count;
        var result = new Bounds3D[count];
        if (count == 0 || availableWidth <= 0 || availableHeight <= 0) return result;
        var itemWidths = new double[count];
        var itemHeights = new double[count];
        for (i = 0; i < count; i++)
        {
            // The base size grows with the weight. Width 10 with weight 2 gives (10 + 1.28) × 2 =
            // 22.56, and the height is 4.052.
            itemWidths[i] = (widths[i] + 0.6 + 0.68) * weights[i];
            itemHeights[i] = 2.0260000000000002 * weights[i];
        }

        scale = 0;
        int start, k;
        // The search starts from the largest scale at which the first item's height fits and every
        // item fits alone in a row.
        double upper = availableHeight / itemHeights[0];
        for (int m = 0; m < count; m++) upper = Math.Min(upper, availableWidth / itemWidths[m]);

        // A bisection over 36 halvings between 0 and that bound keeps the largest scale whose rows
        // fit the height.
        for (int step = 0; step < 36; step++)
        {
            var middle = (scale + upper) / 2;
            List<(int Start, int End)> trialRows;
            var trialHeight = BreakRows(itemWidths, itemHeights, availableWidth, middle, out trialRows);
            if (trialHeight <= availableHeight) scale = middle;
            else upper = middle;
        }

        var totalHeight = BreakRows(itemWidths, itemHeights, availableWidth, scale, out var rows);
        // Since the chosen scale fits, this ratio is normally at least 1 and stretches rows to
        // fill the height. Font sizes use it only when it is below 1.
        var heightRatio = totalHeight > 0 ? availableHeight / totalHeight : 1;
        var sizeRatio = Math.Min(1, heightRatio);
        double top = 0;
        foreach (var row in rows)
        {
            start = row.Start;
            var end = row.End;
            double rowWidth = 0;
            for (k = start; k < end; k++) rowWidth += itemWidths[k] * scale;
            var stretch = availableWidth / rowWidth;
            var rowHeight = itemHeights[start] * scale * heightRatio;
            double left = 0;
            for (i = start; i < end; i++)
            {
                var width = itemWidths[i] * scale * stretch;
                result[i] = new Bounds3D
                {
                    Left = left,
                    Top = top,
                    Width = width,
                    Height = rowHeight,
                    FontSize = Math.Max(6, Math.Floor(weights[i] * scale * sizeRatio)),
                };
                left += width;
            }

            var rowLabel = LabelSizes(result[start].FontSize);
            // Centres the first item's label in the row. Each item is then shifted down so its
            // baseline meets that one, and an item whose baseline lies lower is not moved up.
            var baseline = (rowHeight - rowLabel.Item1) / 2 + rowLabel.Item2;
            for (j = start; j < end; j++)
                result[j].VerticalOffset = Math.Max(0, baseline - LabelSizes(result[j].FontSize).Item2);
            top += rowHeight;
        }
        return result;
    }

    public static (double, double, double) LabelSizes(double size)
    {
        var minimum = Math.Max(12, 0.28 * size);
        var lineHeight = minimum * 1.2;
        var extra = 0.07 * size;
        // Returns (label height, baseline, minimum). Size 20 gives minimum 12, line height 14.4
        // and extra 1.4, so the result is (37.8, 34.8, 12).
        return (lineHeight + extra + 1.1 * size, lineHeight + extra + 0.95 * size, minimum);
    }

    private static double BreakRows(
        double[] widths, double[] heights, double maxWidth, double scale,
        out List<(int Start, int End)> rows)
    {
        int end, start;
        var count = widths.Length;
        int position;
        var cost = new double[count + 1];
        double lineWidth;
        var previous = new int[count + 1];
        // cost[k] is the cheapest break of the first k items. A row's cost is its squared
        // fractional slack plus a 0.015 charge, which favours fewer rows.
        for (var k = 1; k <= count; k++) cost[k] = double.PositiveInfinity;
        for (end = 1; end <= count; end++)
        {
            lineWidth = 0;
            for (start = end - 1; start >= 0; start--)
            {
                lineWidth += widths[start] * scale;
                // A single item is always accepted as a row, even if it is wider than the row.
                if (lineWidth > maxWidth && start < end - 1) break;
                var slack = Math.Max(0, maxWidth - lineWidth) / maxWidth;
                // Scaled widths 60, 50, 40 with a row width of 100 give the rows [60] and [50,
                // 40], at cost 0.175 + 0.01 + 0.015 = 0.2.
                var candidate = cost[start] + slack * slack + 0.015;
                if (candidate < cost[end])
                {
                    cost[end] = candidate;
                    previous[end] = start;
                }
            }
        }

        rows = new List<(int Start, int End)>();
        position = count;
        while (position > 0)
        {
            rows.Insert(0, (previous[position], position));
            position = previous[position];
        }

        double total = 0;
        foreach (var row in rows)
        {
            var first = row.Start;
            // A row's height is taken from its first item only.
            total += heights[first] * scale;
        }

        return total;
    }
}
