using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.App.Services;
using Ixvanix.Common;
using Ixvanix.Models.Models;
using Newtonsoft.Json;

/// <summary>
/// Keeps the in-memory cache across starts: Save writes its data entries (models of Ixvanix.Models and lists of
/// them; locks, counters and markers are left out) to cache.json in the data folder, Load puts them back.
/// </summary>
public sealed class CacheLoader : ICacheLoader
{
    private static readonly JsonSerializerSettings Json = new() { TypeNameHandling = TypeNameHandling.All };
    private static readonly object FileLock = new();
    private readonly ICacheService _cache;
    private readonly string _path;

    public CacheLoader(ICacheService cache, IAppInfoService appInfo)
    {
        _cache = cache;
        _path = Path.Combine(appInfo.DataDir, "cache.json");
    }

    public Task Save() => Task.Run(() =>
    {
        // The entries are taken under the lock, so of two saves at once the later one writes the later state.
        lock (FileLock)
        {
            var entries = _cache.GetAllWithPrefixes("").Where(e => IsData(e.Value.GetType())).ToDictionary(e => e.Key, e => e.Value);
            File.WriteAllText(_path + ".tmp", JsonConvert.SerializeObject(entries, Json));
            if (File.Exists(_path)) File.Delete(_path);
            File.Move(_path + ".tmp", _path);
        }
    });

    public Task Load() => Task.Run(() =>
    {
        string text;
        lock (FileLock)
        {
            if (!File.Exists(_path)) return;
            text = File.ReadAllText(_path);
        }
        foreach (var entry in JsonConvert.DeserializeObject<Dictionary<string, object>>(text, Json))
        {
            _cache.Set(entry.Key, entry.Value);
        }
    });

    private static bool IsData(Type type) => type.Assembly == typeof(Market).Assembly
        || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsData(type.GetGenericArguments()[0]);
}
