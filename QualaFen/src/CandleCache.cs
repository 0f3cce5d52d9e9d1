using Ixvanix.Models.Models.Chart;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ixvanix.Common.SDK;

/// <summary>
/// Time-keyed candle store shared across threads; reads take a read lock and changes a write lock.
/// </summary>
internal sealed class CandleCache
{
    private readonly SortedDictionary<long, CandleInfo> _candles = new SortedDictionary<long, CandleInfo>();
    private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
    private DateTime _lastUpdateTime = DateTime.MinValue;

    /// <summary>
    /// Tries to get candles from cache for the specified time range.
    /// Returns true only if all requested candles are available and cache is still valid.
    /// </summary>
    public bool TryGetCached(long fromUtc, long toUtc, string resolution, out List<CandleInfo> candles)
    {
        _lock.EnterReadLock();
        try
        {
            candles = new List<CandleInfo>();
            
            // Check if cache is still fresh
            var timeSinceUpdate = DateTime.UtcNow - _lastUpdateTime;
            // Any write within the last 15 seconds keeps the whole cache fresh.
            if (timeSinceUpdate.TotalSeconds > 15)
            {
                return false;
            }

            foreach (var item in _candles)
            {
                if (item.Key >= fromUtc && item.Key <= toUtc)
                {
                    candles.Add(item.Value);
                }
            }

            if (candles.Count == 0)
            {
                return false;
            }

            long singleBarSeconds = resolution.GetSingleBarSeconds();
            
            // Check if cached range covers the requested range (with tolerance)
            // We consider it a hit if the cache boundaries are close enough to requested boundaries
            if (candles.First().Time > fromUtc && (candles.First().Time - fromUtc) >= singleBarSeconds)
            {
                return false;
            }

            // Misses when the last bar ends at or before toUtc, so data must reach past the
            // requested end.
            if (candles.Last().Time + singleBarSeconds <= toUtc)
            {
                return false;
            }

            // Check for continuity in the returned data
            if (!candles.IsCandlesContinuous(resolution))
            {
                return false;
            }

            return true;
        }
        finally
        {
            _lock.ExitReadLock();
        }
    }

    public void AddRange(List<CandleInfo> candles)
    {
        // Null or empty input leaves the cache and its freshness time unchanged.
        if (candles == null || candles.Count == 0)
        {
            return;
        }

        _lock.EnterWriteLock();
        try
        {
            foreach (var candle in candles)
            {
                // An existing bar with the same time is replaced, not merged.
                _candles[candle.Time] = candle;
            }
            _lastUpdateTime = DateTime.UtcNow;
        }
        finally
        {
            _lock.ExitWriteLock();
        }
    }
    
    public void Upsert(CandleInfo candle)
    {
        _lock.EnterWriteLock();
        try
        {
            if (_candles.TryGetValue(candle.Time, out var existing))
            {
                // A missing High counts as zero, so a bar whose highs are both missing ends up
                // with High 0.
                existing.High = Math.Max(existing.High ?? 0, candle.High ?? 0);
                // Low keeps whichever side has a value, or the smaller when both do.
                existing.Low = (!existing.Low.HasValue) ? candle.Low :
                               (!candle.Low.HasValue) ? existing.Low :
                               Math.Min(existing.Low.Value, candle.Low.Value);
                // Open is kept from the first bar; close, volume and next time come from the
                // newest update.
                existing.Close = candle.Close;
                existing.Volume = candle.Volume;
                existing.NextTime = candle.NextTime;
            }
            else
            {
                _candles[candle.Time] = candle;
            }
            _lastUpdateTime = DateTime.UtcNow;
        }
        finally
        {
            _lock.ExitWriteLock();
        }
    }
}
