/*
 * Keeps a fixed catalog of chart layouts, each with an id from StringTable, a rows×columns area
 * and cells that tile that area. Find looks an id up in the catalog. Resolve returns the matching
 * entry or, failing that, builds a uniform grid. ChartLayoutChoice uses both methods to normalize
 * a user's pick and to render it. The catalog is built once, on first use of the class, and is
 * exposed read-only through All.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixvanix.Models.Models.Chart
{
    // Catalog of the display templates the user can pick. The cell counts are
    // (row, column, rowSpan, columnSpan).
    public static class ChartLayouts
    {
        /// <summary>
        /// Every entry's cells cover its area exactly once, with no overlap; keep this true when
        /// adding entries. For example, the 2×6 entry uses two 3-wide cells on row 0 and three
        /// 2-wide cells on row 1. Cells are not always listed in row-major order: some entries list
        /// the spanning cell first even when it sits on the last row. Entries such as the four-cell
        /// 2×2 have the same shape as a Grid result but carry an id.
        /// </summary>
        private static readonly System.Collections.Generic.IReadOnlyList<ChartLayout> _all = new[]
        {
            new ChartLayout(StringTable.Get(134804650), 1, 1,
                Cell(0, 0, 1, 1)),
            new ChartLayout(StringTable.Get(134804562), 1, 2,
                Cell(0, 0, 1, 1), Cell(0, 1, 1, 1)),
            new ChartLayout(StringTable.Get(134804575), 2, 1,
                Cell(0, 0, 1, 1), Cell(1, 0, 1, 1)),
            new ChartLayout(StringTable.Get(134804552), 3, 1,
                Cell(0, 0, 1, 1), Cell(1, 0, 1, 1),
                Cell(2, 0, 1, 1)),
            new ChartLayout(StringTable.Get(134804597), 1, 3,
                Cell(0, 0, 1, 1), Cell(0, 1, 1, 1),
                Cell(0, 2, 1, 1)),
            new ChartLayout(StringTable.Get(134804582), 2, 2,
                Cell(0, 0, 2, 1), Cell(0, 1, 1, 1),
                Cell(1, 1, 1, 1)),
            new ChartLayout(StringTable.Get(134804499), 2, 2,
                Cell(0, 0, 1, 2), Cell(1, 0, 1, 1),
                Cell(1, 1, 1, 1)),
            new ChartLayout(StringTable.Get(134804511), 2, 2,
                Cell(1, 0, 1, 2), Cell(0, 0, 1, 1),
                Cell(0, 1, 1, 1)),
            new ChartLayout(StringTable.Get(134804494), 2, 2,
                Cell(0, 1, 2, 1), Cell(0, 0, 1, 1),
                Cell(1, 0, 1, 1)),
            new ChartLayout(StringTable.Get(134804536), 2, 2,
                Cell(0, 0, 1, 1), Cell(0, 1, 1, 1),
                Cell(1, 0, 1, 1), Cell(1, 1, 1, 1)),
            new ChartLayout(StringTable.Get(134804517), 1, 4,
                Cell(0, 0, 1, 1), Cell(0, 1, 1, 1),
                Cell(0, 2, 1, 1), Cell(0, 3, 1, 1)),
            new ChartLayout(StringTable.Get(134805462), 4, 1,
                Cell(0, 0, 1, 1), Cell(1, 0, 1, 1),
                Cell(2, 0, 1, 1), Cell(3, 0, 1, 1)),
            new ChartLayout(StringTable.Get(134805443), 3, 2,
                Cell(0, 0, 3, 1), Cell(0, 1, 1, 1),
                Cell(1, 1, 1, 1), Cell(2, 1, 1, 1)),
            new ChartLayout(StringTable.Get(134805452), 2, 3,
                Cell(0, 0, 1, 3), Cell(1, 0, 1, 1),
                Cell(1, 1, 1, 1), Cell(1, 2, 1, 1)),
            new ChartLayout(StringTable.Get(134805496), 2, 3,
                Cell(1, 0, 1, 3), Cell(0, 0, 1, 1),
                Cell(0, 1, 1, 1), Cell(0, 2, 1, 1)),
            new ChartLayout(StringTable.Get(134805483), 2, 4,
                Cell(0, 0, 1, 4), Cell(1, 0, 1, 1),
                Cell(1, 1, 1, 1), Cell(1, 2, 1, 1),
                Cell(1, 3, 1, 1)),
            new ChartLayout(StringTable.Get(134805399), 4, 2,
                Cell(0, 0, 4, 1), Cell(0, 1, 1, 1),
                Cell(1, 1, 1, 1), Cell(2, 1, 1, 1),
                Cell(3, 1, 1, 1)),
            new ChartLayout(StringTable.Get(134805376), 2, 6,
                Cell(0, 0, 1, 3), Cell(0, 3, 1, 3),
                Cell(1, 0, 1, 2), Cell(1, 2, 1, 2),
                Cell(1, 4, 1, 2)),
            new ChartLayout(StringTable.Get(134805388), 2, 3,
                Cell(0, 0, 1, 1), Cell(0, 1, 1, 1),
                Cell(0, 2, 1, 1), Cell(1, 0, 1, 1),
                Cell(1, 1, 1, 1), Cell(1, 2, 1, 1)),
            new ChartLayout(StringTable.Get(134805433), 3, 2,
                Cell(0, 0, 1, 1), Cell(0, 1, 1, 1),
                Cell(1, 0, 1, 1), Cell(1, 1, 1, 1),
                Cell(2, 0, 1, 1), Cell(2, 1, 1, 1)),
            new ChartLayout(StringTable.Get(134805423), 3, 3,
                Cell(0, 0, 2, 2), Cell(0, 2, 1, 1),
                Cell(1, 2, 1, 1), Cell(2, 0, 1, 1),
                Cell(2, 1, 1, 1), Cell(2, 2, 1, 1)),
            new ChartLayout(StringTable.Get(134805339), 2, 4,
                Cell(0, 0, 2, 1), Cell(0, 1, 1, 1),
                Cell(0, 2, 1, 1), Cell(0, 3, 1, 1),
                Cell(1, 1, 1, 1), Cell(1, 2, 1, 1),
                Cell(1, 3, 1, 1)),
            new ChartLayout(StringTable.Get(134805316), 2, 4,
                Cell(0, 0, 1, 1), Cell(0, 1, 1, 1),
                Cell(0, 2, 1, 1), Cell(0, 3, 1, 1),
                Cell(1, 0, 1, 1), Cell(1, 1, 1, 1),
                Cell(1, 2, 1, 1), Cell(1, 3, 1, 1)),
            new ChartLayout(StringTable.Get(134805361), 4, 2,
                Cell(0, 0, 1, 1), Cell(0, 1, 1, 1),
                Cell(1, 0, 1, 1), Cell(1, 1, 1, 1),
                Cell(2, 0, 1, 1), Cell(2, 1, 1, 1),
                Cell(3, 0, 1, 1), Cell(3, 1, 1, 1)),
        };

        /// <summary>
        /// Exposed as IReadOnlyList, so callers get no Add or setter. Entries keep their
        /// declaration order, and Find returns the first entry whose id matches.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<ChartLayout> All => _all;

        // Resolves an id to its catalog entry, or null when the id is unknown
        // (callers then fall back to a grid shape).
        public static ChartLayout Find(string id) => id == null
            ? null
            : System.Linq.Enumerable.FirstOrDefault(All, layout => layout.Id == id);

        // Resolves a stored layout choice to the concrete template the engine
        // renders. A known id yields that shape's own template (the rows/columns
        // counts are not re-applied); a null or unrecognized id falls back to a
        // rows x columns grid.
        public static ChartLayout Resolve(string id, int rows, int columns)
        {
            // Find returns null both for a null id and for an id with no match, so both cases
            // reach the grid fallback.
            var layout = Find(id);
            if (layout == null)
            {
                // Counts below 1 are clamped so Grid always gets a positive area. For example,
                // Resolve(null, 0, 3) yields a 1×3 grid with cells (0,0), (0,1) and (0,2).
                layout = ChartLayout.Grid(
                    rows: rows < 1 ? 1 : rows,
                    columns: columns < 1 ? 1 : columns);
            }

            return layout;
        }

        /// <summary>
        /// Shorthand that keeps the catalog rows short; it passes all four values through
        /// unchanged.
        /// </summary>
        private static ChartLayoutCell Cell(int row, int column, int rowSpan, int columnSpan)
            => new ChartLayoutCell(row, column, rowSpan, columnSpan);
    }
}
