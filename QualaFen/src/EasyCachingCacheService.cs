/*
 * Implements ICacheService over an EasyCaching in-memory provider that the constructor builds in
 * its own private service container. GetOrAdd and Set store entries with a 30-day expiration.
 * Reads unwrap EasyCaching's CacheValue wrappers into plain values and return default when a key
 * is missing. The prefix methods let callers group keys by a shared leading string and read, count
 * or remove them together.
 */
using EasyCaching.Core;
using EasyCaching.Core.Configurations;
using EasyCaching.InMemory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvanix.Common;

public sealed class EasyCachingCacheService : ICacheService
{
    private readonly DefaultInMemoryCachingProvider _instance;
    private readonly IConfiguration _config;

    public EasyCachingCacheService(IConfiguration config)
    {
        _config = config;
        // A separate ServiceCollection is built here only to resolve the provider. The name "m1"
        // registered on the next statement must match the name requested below.
        var services = new ServiceCollection();

        services
            .AddEasyCaching(options => options.UseInMemory("m1"));

        var serviceProvider = services.BuildServiceProvider();

        var provider = serviceProvider.GetService<IEasyCachingProviderFactory>().GetCachingProvider("m1");

        _instance = provider as DefaultInMemoryCachingProvider;
    }

    public T GetOrAdd<T>(string key, Func<T> initObject)
    {
        // On a miss EasyCaching calls initObject, stores its result for 30 days and returns it. On
        // a hit the stored value is returned without calling the factory.
        return _instance.Get(key, () => initObject(), TimeSpan.FromDays(30)).Value;
    }

    public void Set(string key, object value)
    {
        _instance.Set(key, value, TimeSpan.FromDays(30));
    }
    public void Remove(string key)
    {
        _instance.Remove(key);
    }
    public bool Exists(string key)
    {
        return _instance.Exists(key);
    }
    public void Clear()
    {
        _instance.Flush();
    }

    public List<T> GetAllWithPrefix<T>(string prefix)
    {
        return _instance.GetByPrefix<T>(prefix).Select(x => x.Value.Value).ToList();
    }

    public T Get<T>(string key)
    {
        var cached = _instance.Get<T>(key);

        if (cached.HasValue)
        {
            return cached.Value;
        }
        else
        {
            // A missing or expired key yields default(T), so for value types a stored zero and a
            // missing key look the same.
            return default(T);
        }
    }

    public List<KeyValuePair<string, object>> GetAllWithPrefixes(params string[] prefix)
    {
        var result = new List<KeyValuePair<string, object>>();
        
        foreach (var item in prefix)
        {
            // Entries whose value is null are dropped. When prefixes overlap, such as "a" and
            // "ab", a key matching both appears twice in the result.
            var items = _instance.GetByPrefix<object>(item).Select(x => new KeyValuePair<string, object>(x.Key, x.Value.Value)).Where(x => x.Value != null).ToList();
            
            result.AddRange(items);
        }
        
        return result;
    }

    public void RemoveByPrefix(string prefix)
    {
        _instance.RemoveByPrefix(prefix);
    }
    public bool ExistsByPrefix(string prefix)
    {
        // True when at least one cached key starts with prefix.
        return _instance.GetCount(prefix) > 0;
    }

    public bool IsEmpty()
    {
        return _instance.GetCount("") == 0;
    }
}
