using System.Collections.Generic;
using QualaFen.Views;

/// <summary>One price update for a ticker wall tile (TreemapPanel.ApplySamples): its new tokens, direction and change.</summary>
internal sealed class ChartRow
{
    public ChartRow(TickerTile tile, List<TextToken> tokens, int direction, decimal? price)
    {
        Tile = tile;
        Tokens = tokens;
        Direction = direction;
        Price = price;
    }

    public TickerTile Tile { get; }
    public List<TextToken> Tokens { get; }
    public int Direction { get; }
    public decimal? Price { get; }
}
