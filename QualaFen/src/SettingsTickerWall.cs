using System.Collections.Generic;
using Ixvanix.Models.Models;

namespace Ixvanix.Models.Settings
{
    /// <summary>
    /// Ticker wall settings: how many coins the wall shows (one of CoinCounts) and whether tiles are sized by volume.
    /// </summary>
    public class SettingsTickerWall : SettingsBase
    {
        public static readonly IReadOnlyList<int> CoinCounts = new[] { 25, 50, 100 };

        private int? _count;
        private bool? _sizeByVolume;

        public int Count
        {
            get => _count ?? (int)(_count = 50);
            set { _count = value; OnPropertyChanged(); }
        }

        public bool SizeByVolume
        {
            get => _sizeByVolume ?? (bool)(_sizeByVolume = true);
            set { _sizeByVolume = value; OnPropertyChanged(); }
        }
    }
}

/// <summary>What the ticker wall shows: loading, the live tiles, or a prompt to add an exchange.</summary>
public enum TickerWallState
{
    Loading,
    Live,
    NoExchange
}
