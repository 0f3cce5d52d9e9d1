/*
 * Lays out TickerTile children as a treemap whose rectangles come from SegmentLayout.BuildLayout,
 * fed with each tile's measured text width and a per-tile factor. SetTiles replaces the children
 * and factors; ApplySamples pushes data rows into tiles and restarts a 1.1-second timer whose tick
 * force-clears highlights. ArrangeOverride recomputes bounds only when the layout is dirty or the
 * size changed, then snaps each rectangle to device pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
namespace QualaFen.Views {
    internal sealed class TreemapPanel : Panel {
        private readonly DispatcherTimer highlightTimer;

        private readonly List<TickerTile> tiles = new List<TickerTile>();

        private List<double> tileFactors = new List<double>();

        private int recalcCount;

        private int arrangeCount;

        private Size lastLayoutSize;

        /// <summary>
        /// One entry per tile by index; it may be shorter than tiles, and the extra tiles are then
        /// arranged with zero size.
        /// </summary>
        private Bounds3D[] tileBounds = new Bounds3D[0];

        /// <summary>
        /// Starts true so the first arrange pass computes bounds.
        /// </summary>
        private bool layoutDirty = true;

        private bool isHighlighted;

        private static readonly TimeSpan HighlightClearDelay = TimeSpan.FromMilliseconds(1100.0);

        public TreemapPanel()
        {
            // A resource reference follows later changes to BorderBrush; this background shows
            // through the one-pixel gaps ArrangeOverride leaves between tiles.
            this.SetResourceReference(Panel.BackgroundProperty, "BorderBrush");
            base.UseLayoutRounding = false;
            base.ClipToBounds = true;
            // Ticks on the panel's own dispatcher, so highlight clearing runs on the UI thread.
            this.highlightTimer = new DispatcherTimer(DispatcherPriority.Background, base.Dispatcher)
            {
                Interval = TreemapPanel.HighlightClearDelay
            };
            this.highlightTimer.Tick += this.OnHighlightTimerTick;
        }

        public int GetRecalcCount()
        {
            return this.recalcCount;
        }

        private void SetRecalcCount(int value)
        {
            this.recalcCount = value;
        }

        public int GetArrangeCount()
        {
            return this.arrangeCount;
        }

        private void SetArrangeCount(int value)
        {
            this.arrangeCount = value;
        }

        public IReadOnlyList<TickerTile> GetTiles()
        {
            return this.tiles;
        }

        public bool GetIsHighlighted()
        {
            return this.isHighlighted;
        }

        public void SetHighlighted(bool highlighted)
        {
            // Unchanged state returns early; otherwise only tiles currently reporting a highlight
            // are redrawn.
            if (this.isHighlighted == highlighted)
            {
                return;
            }
            this.isHighlighted = highlighted;
            foreach (TickerTile tile in this.tiles.Where(tile => tile.IsHighlighted()))
            {
                tile.InvalidateVisual();
            }
        }

        public void SetTiles(IList<TickerTile> newTiles, IList<double> factors)
        {
            // Children are rebuilt only when the sequence differs under default equality, but the
            // factors are copied and the layout invalidated either way.
            if (!this.tiles.SequenceEqual(newTiles))
            {
                base.Children.Clear();
                this.tiles.Clear();
                foreach (TickerTile tile in newTiles)
                {
                    this.tiles.Add(tile);
                    base.Children.Add(tile);
                }
            }
            this.tileFactors = factors.ToList<double>();
            this.InvalidateLayout();
        }

        public void InvalidateLayout()
        {
            this.layoutDirty = true;
            base.InvalidateMeasure();
        }

        public int ApplySamples(IEnumerable<ChartRow> samples)
        {
            DateTime utcNow = DateTime.UtcNow;
            int appliedCount = 0;
            bool layoutChanged = false;
            // Highlights are first cleared without force, leaving the decision to each tile based
            // on the current time.
            this.ClearHighlights(utcNow, false);
            foreach (ChartRow row in samples)
            {
                // Any false result from UpdateItems causes one layout invalidation after the loop;
                // every row is counted either way.
                if (!row.Tile.UpdateItems(row.Tokens, row.Direction, row.Price, utcNow))
                {
                    layoutChanged = true;
                }
                appliedCount++;
            }
            if (layoutChanged)
            {
                this.InvalidateLayout();
            }
            // Stopping before starting resets the interval, so the forced clear runs 1.1 s after
            // the latest batch.
            this.highlightTimer.Stop();
            this.highlightTimer.Start();
            return appliedCount;
        }

        private void ClearHighlights(DateTime now, bool force)
        {
            foreach (TickerTile tile in this.tiles)
            {
                tile.TryClearHighlight(now, force);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Infinite width or height falls back to 800 or 600, and the panel reports that whole
            // size as its desired size.
            Size size = new Size(double.IsInfinity(availableSize.Width) ? 800.0 : availableSize.Width, double.IsInfinity(availableSize.Height) ? 600.0 : availableSize.Height);
            foreach (UIElement child in base.InternalChildren)
            {
                child.Measure(size);
            }
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.SetArrangeCount(this.GetArrangeCount() + 1);
            // Bounds are reused unless the layout was invalidated or the arrange size differs from
            // the last computed one.
            if (this.layoutDirty || this.lastLayoutSize != finalSize)
            {
                this.RecalculateLayout(finalSize);
            }
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            double dpiScaleX = dpi.DpiScaleX;
            double dpiScaleY = dpi.DpiScaleY;
            for (int i = 0; i < this.tiles.Count; i++)
            {
                if (i >= this.tileBounds.Length)
                {
                    this.tiles[i].Arrange(new Rect(0.0, 0.0, 0.0, 0.0));
                }
                else
                {
                    Bounds3D bounds = this.tileBounds[i];
                    double left = Math.Round(bounds.Left * dpiScaleX);
                    double top = Math.Round(bounds.Top * dpiScaleY);
                    double right = Math.Round((bounds.Left + bounds.Width) * dpiScaleX);
                    double bottom = Math.Round((bounds.Top + bounds.Height) * dpiScaleY);
                    // Edges are rounded in device pixels and one pixel is taken off unless the
                    // edge reaches the panel's far side. E.g. at scale 1.25, Left 10.2 and Width
                    // 100.3 in a 400-wide panel give left 13, right 138 and width 124, arranged at
                    // x 10.4 with width 99.2.
                    double width = right - left - ((right < finalSize.Width * dpiScaleX - 0.5) ? 1 : 0);
                    double height = bottom - top - ((bottom < finalSize.Height * dpiScaleY - 0.5) ? 1 : 0);
                    this.tiles[i].Arrange(new Rect(left / dpiScaleX, top / dpiScaleY, Math.Max(0.0, width / dpiScaleX), Math.Max(0.0, height / dpiScaleY)));
                }
            }
            return finalSize;
        }

        private void RecalculateLayout(Size size)
        {
            this.layoutDirty = false;
            this.lastLayoutSize = size;
            this.SetRecalcCount(this.GetRecalcCount() + 1);
            List<double> widths = this.tiles.Select(tile => TextMeasurer.MeasureTokens(tile.GetItems())).ToList<double>();
            // The indexed Select overload passes each tile's position to GetTileFactor, pairing
            // tile i with factor i.
            List<double> factors = this.tiles.Select<TickerTile, double>(this.GetTileFactor).ToList<double>();
            this.tileBounds = SegmentLayout.BuildLayout(widths, factors, size.Width, size.Height);
            for (int i = 0; i < this.tiles.Count; i++)
            {
                // Only tiles that received bounds get a font size and vertical offset.
                if (i < this.tileBounds.Length)
                {
                    this.tiles[i].SetLayout(this.tileBounds[i].FontSize, this.tileBounds[i].VerticalOffset);
                }
            }
        }

        private void OnHighlightTimerTick(object sender, EventArgs e)
        {
            this.highlightTimer.Stop();
            this.ClearHighlights(DateTime.UtcNow, true);
        }

        private double GetTileFactor(TickerTile tile, int index)
        {
            // Missing factors default to 1.0; with five tiles and three factors, tiles 3 and 4 get
            // 1.0.
            if (index >= this.tileFactors.Count)
            {
                return 1.0;
            }
            return this.tileFactors[index];
        }
    }
}
