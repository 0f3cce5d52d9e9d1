/*
 * Models a chart layout as an id, a rows×columns area and the cells placed in that area, each with
 * a zero-based position and spans. ChartLayout.Grid builds uniform layouts with a null id.
 * ChartLayoutChoice stores a user's pick and turns it into a ChartLayout through
 * ChartLayouts.Resolve. All three types are immutable after construction, and the two layout types
 * serialize only their JsonProperty members.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Ixvanix.Models.Models.Chart
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ChartLayout
    {
        private readonly string _id;
        private readonly int _rows;
        private readonly int _columns;
        private readonly System.Collections.Generic.IReadOnlyList<ChartLayoutCell> _cells;

        public ChartLayout(
            string id,
            int rows,
            int columns,
            params ChartLayoutCell[] cells)
        {
            _id = id;
            _rows = rows;
            _columns = columns;
            _cells = cells;
        }

        [JsonProperty("id")]
        public string Id => _id;

        [JsonProperty("rows")]
        public int Rows => _rows;

        [JsonProperty("columns")]
        public int Columns => _columns;

        [JsonProperty("cells")]
        public System.Collections.Generic.IReadOnlyList<ChartLayoutCell> Cells => _cells;

        /// <summary>
        /// Counts cells, not rows×columns, so spanning shapes report fewer charts than their area;
        /// for example, a 3×3 shape with six cells gives 6.
        /// </summary>
        public int ChartCount => Cells.Count;

        /// <summary>
        /// True only for a null Id, so a catalog entry whose cells happen to form a plain grid
        /// still reports false.
        /// </summary>
        public bool IsGrid => Id == null;

        public static ChartLayout Grid(int rows, int columns)
        {
            // Numbers cells in row-major order. With 2 rows and 3 columns, index 4 gives row 4/3 =
            // 1 and column 4%3 = 1. A zero product makes the range empty, so the division never
            // runs. A negative product makes Enumerable.Range throw.
            var cells = Enumerable.Range(0, rows * columns)
                .Select(index => new ChartLayoutCell(
                    row: index / columns,
                    column: index % columns))
                .ToArray();

            return new ChartLayout(
                id: null,
                rows: rows,
                columns: columns,
                cells: cells);
        }
    }

    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ChartLayoutCell
    {
        private readonly int _row;
        private readonly int _column;
        private readonly int _rowSpan;
        private readonly int _columnSpan;

        public ChartLayoutCell(
            int row,
            int column,
            int rowSpan = 1,
            int columnSpan = 1)
        {
            _row = row;
            _column = column;
            _rowSpan = rowSpan;
            _columnSpan = columnSpan;
        }

        [JsonProperty("row")]
        public int Row => _row;

        [JsonProperty("column")]
        public int Column => _column;

        [JsonProperty("rowSpan")]
        public int RowSpan => _rowSpan;

        [JsonProperty("columnSpan")]
        public int ColumnSpan => _columnSpan;
    }

    // Immutable value describing the user's layout preference. Composed of a
    // catalog shape (an entry from ChartLayouts.All, identified by Id), a Rows
    // count and a Columns count. The engine resolves LayoutId + Rows + Columns
    // into the display template at render time. Grid choices carry a null Id.
    public sealed class ChartLayoutChoice : IEquatable<ChartLayoutChoice>
    {
        private readonly string _layoutId;
        private readonly int _rows;
        private readonly int _columns;

        public ChartLayoutChoice(string layoutId, int rows, int columns)
        {
            // Keeps the id only if the catalog knows it, so an unknown id becomes null and ("x",
            // 2, 2) equals a 2×2 grid choice. Counts below 1 are raised to 1.
            _layoutId = ChartLayouts.Find(layoutId)?.Id;
            _rows = rows < 1 ? 1 : rows;
            _columns = columns < 1 ? 1 : columns;
        }

        public string LayoutId => _layoutId;

        public int Rows => _rows;

        public int Columns => _columns;

        /// <summary>
        /// Resolved on every read, so a grid choice yields a new ChartLayout instance each time.
        /// </summary>
        public ChartLayout Layout => ChartLayouts.Resolve(LayoutId, Rows, Columns);

        public bool Equals(ChartLayoutChoice other)
        {
            // Rows and Columns are compared even for catalog ids, whose Layout ignores them. Two
            // choices can therefore be unequal here yet resolve to the same layout.
            return other != null
                && LayoutId == other.LayoutId
                && Rows == other.Rows
                && Columns == other.Columns;
        }

        public override bool Equals(object obj) => Equals(obj as ChartLayoutChoice);

        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing. It mixes
            // exactly the fields Equals compares, so equal choices always hash equally.
            unchecked
            {
                int hash = LayoutId?.GetHashCode() ?? 0;
                hash = (hash * 397) ^ Rows;
                hash = (hash * 397) ^ Columns;

                return hash;
            }
        }
    }
}
