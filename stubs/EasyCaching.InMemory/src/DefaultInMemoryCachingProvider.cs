// Stand-in for the EasyCaching.InMemory package (not served by the registry): a working in-memory provider
// over the served EasyCaching.Core abstractions, plus the UseInMemory option extension, written from the
// callers in QualaFen (EasyCachingCacheService).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using EasyCaching.Core;
using EasyCaching.Core.Configurations;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace EasyCaching.InMemory
{
    public static class InMemoryOptionsExtensions
    {
        /// <summary>Registers an in-memory provider under the given name.</summary>
        public static EasyCachingOptions UseInMemory(this EasyCachingOptions options, string name)
        {
            options.RegisterExtension(new InMemoryOptionsExtension(name));
            return options;
        }

        private sealed class InMemoryOptionsExtension(string name) : IEasyCachingOptionsExtension
        {
            public void AddServices(IServiceCollection services)
            {
                services.TryAddSingleton<IEasyCachingProviderFactory, DefaultEasyCachingProviderFactory>();
                services.AddSingleton<IEasyCachingProvider>(_ => new DefaultInMemoryCachingProvider(name));
            }
        }
    }

    /// <summary>Entries live in a dictionary with an absolute expiry; expired entries count as missing.</summary>
    public class DefaultInMemoryCachingProvider : EasyCachingAbstractProvider
    {
        private readonly ConcurrentDictionary<string, (object Value, DateTime Expires)> _items = new();

        public DefaultInMemoryCachingProvider(string name)
        {
            ProviderName = name;
            ProviderType = CachingProviderType.InMemory;
            ProviderStats = new CacheStats();
        }

        private bool TryLive(string key, out object value)
        {
            value = null;
            if (!_items.TryGetValue(key, out var e)) return false;
            if (e.Expires <= DateTime.UtcNow) { _items.TryRemove(key, out _); return false; }
            value = e.Value;
            return true;
        }

        private IEnumerable<string> LiveKeys(Func<string, bool> match) =>
            _items.Keys.Where(match).Where(k => TryLive(k, out _)).ToList();

        private static Func<string, bool> HasPrefix(string prefix) => k => k.StartsWith(prefix ?? "", StringComparison.Ordinal);

        public override object BaseGetDatabase() => _items;
        public override bool BaseExists(string cacheKey) => TryLive(cacheKey, out _);
        public override void BaseFlush() => _items.Clear();

        public override CacheValue<T> BaseGet<T>(string cacheKey)
        {
            if (!TryLive(cacheKey, out var v)) { ProviderStats.OnMiss(); return CacheValue<T>.NoValue; }
            ProviderStats.OnHit();
            return v is T t ? new CacheValue<T>(t, true) : v == null ? new CacheValue<T>(default, true) : CacheValue<T>.NoValue;
        }

        /// <summary>
        /// Callers that miss at the same time each run dataRetriever, since no lock is taken here.
        /// EasyCaching's own in-memory provider first adds a short-lived lock entry for the key and
        /// makes other callers wait and retry.
        /// </summary>
        public override CacheValue<T> BaseGet<T>(string cacheKey, Func<T> dataRetriever, TimeSpan expiration)
        {
            var cached = BaseGet<T>(cacheKey);
            if (cached.HasValue) return cached;
            var value = dataRetriever();
            if (value == null) return CacheValue<T>.NoValue;
            BaseSet(cacheKey, value, expiration);
            return new CacheValue<T>(value, true);
        }

        public override IDictionary<string, CacheValue<T>> BaseGetAll<T>(IEnumerable<string> cacheKeys) =>
            cacheKeys.Distinct().ToDictionary(k => k, BaseGet<T>);
        public override IEnumerable<string> BaseGetAllKeysByPrefix(string prefix) => LiveKeys(HasPrefix(prefix));
        public override IDictionary<string, CacheValue<T>> BaseGetByPrefix<T>(string prefix) => BaseGetAll<T>(BaseGetAllKeysByPrefix(prefix));
        public override int BaseGetCount(string prefix = "") => BaseGetAllKeysByPrefix(prefix).Count();

        public override TimeSpan BaseGetExpiration(string cacheKey) =>
            _items.TryGetValue(cacheKey, out var e) && e.Expires > DateTime.UtcNow ? e.Expires - DateTime.UtcNow : TimeSpan.Zero;

        public override ProviderInfo BaseGetProviderInfo() => new ProviderInfo
        {
            ProviderName = ProviderName, ProviderType = ProviderType, CacheStats = ProviderStats,
            MaxRdSecond = ProviderMaxRdSecond, IsDistributedProvider = false
        };

        public override void BaseRemove(string cacheKey) => _items.TryRemove(cacheKey, out _);
        public override void BaseRemoveAll(IEnumerable<string> cacheKeys) { foreach (var k in cacheKeys) BaseRemove(k); }
        public override void BaseRemoveByPrefix(string prefix) => BaseRemoveAll(_items.Keys.Where(HasPrefix(prefix)).ToList());

        public override void BaseRemoveByPattern(string pattern)
        {
            // '*' matches any run of characters; everything else is literal.
            var regex = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$");
            BaseRemoveAll(_items.Keys.Where(k => regex.IsMatch(k)).ToList());
        }

        /// <summary>
        /// Neither the key nor the expiration is checked here, so a zero or negative expiration
        /// stores an entry that already counts as missing. EasyCaching's own provider rejects a
        /// non-positive expiration through its argument checks.
        /// </summary>
        public override void BaseSet<T>(string cacheKey, T cacheValue, TimeSpan expiration) =>
            _items[cacheKey] = (cacheValue, DateTime.UtcNow + expiration);
        public override void BaseSetAll<T>(IDictionary<string, T> values, TimeSpan expiration) { foreach (var kv in values) BaseSet(kv.Key, kv.Value, expiration); }

        public override bool BaseTrySet<T>(string cacheKey, T cacheValue, TimeSpan expiration)
        {
            if (TryLive(cacheKey, out _)) return false;
            return _items.TryAdd(cacheKey, (cacheValue, DateTime.UtcNow + expiration));
        }

        public override Task<bool> BaseExistsAsync(string cacheKey, CancellationToken cancellationToken = default) => Task.FromResult(BaseExists(cacheKey));
        public override Task BaseFlushAsync(CancellationToken cancellationToken = default) { BaseFlush(); return Task.CompletedTask; }
        public override Task<CacheValue<T>> BaseGetAsync<T>(string cacheKey, CancellationToken cancellationToken = default) => Task.FromResult(BaseGet<T>(cacheKey));

        public override async Task<CacheValue<T>> BaseGetAsync<T>(string cacheKey, Func<Task<T>> dataRetriever, TimeSpan expiration, CancellationToken cancellationToken = default)
        {
            var cached = BaseGet<T>(cacheKey);
            if (cached.HasValue) return cached;
            var value = await dataRetriever();
            if (value == null) return CacheValue<T>.NoValue;
            BaseSet(cacheKey, value, expiration);
            return new CacheValue<T>(value, true);
        }

        public override Task<object> BaseGetAsync(string cacheKey, Type type, CancellationToken cancellationToken = default) =>
            Task.FromResult(TryLive(cacheKey, out var v) && type.IsInstanceOfType(v) ? v : null);
        public override Task<IDictionary<string, CacheValue<T>>> BaseGetAllAsync<T>(IEnumerable<string> cacheKeys, CancellationToken cancellationToken = default) => Task.FromResult(BaseGetAll<T>(cacheKeys));
        public override Task<IEnumerable<string>> BaseGetAllKeysByPrefixAsync(string prefix, CancellationToken cancellationToken = default) => Task.FromResult(BaseGetAllKeysByPrefix(prefix));
        public override Task<IDictionary<string, CacheValue<T>>> BaseGetByPrefixAsync<T>(string prefix, CancellationToken cancellationToken = default) => Task.FromResult(BaseGetByPrefix<T>(prefix));
        public override Task<int> BaseGetCountAsync(string prefix = "", CancellationToken cancellationToken = default) => Task.FromResult(BaseGetCount(prefix));
        public override Task<TimeSpan> BaseGetExpirationAsync(string cacheKey, CancellationToken cancellationToken = default) => Task.FromResult(BaseGetExpiration(cacheKey));
        public override Task BaseRemoveAsync(string cacheKey, CancellationToken cancellationToken = default) { BaseRemove(cacheKey); return Task.CompletedTask; }
        public override Task BaseRemoveAllAsync(IEnumerable<string> cacheKeys, CancellationToken cancellationToken = default) { BaseRemoveAll(cacheKeys); return Task.CompletedTask; }
        public override Task BaseRemoveByPrefixAsync(string prefix, CancellationToken cancellationToken = default) { BaseRemoveByPrefix(prefix); return Task.CompletedTask; }
        public override Task BaseRemoveByPatternAsync(string pattern, CancellationToken cancellationToken = default) { BaseRemoveByPattern(pattern); return Task.CompletedTask; }
        public override Task BaseSetAsync<T>(string cacheKey, T cacheValue, TimeSpan expiration, CancellationToken cancellationToken = default) { BaseSet(cacheKey, cacheValue, expiration); return Task.CompletedTask; }
        public override Task BaseSetAllAsync<T>(IDictionary<string, T> value, TimeSpan expiration, CancellationToken cancellationToken = default) { BaseSetAll(value, expiration); return Task.CompletedTask; }
        public override Task<bool> BaseTrySetAsync<T>(string cacheKey, T cacheValue, TimeSpan expiration, CancellationToken cancellationToken = default) => Task.FromResult(BaseTrySet(cacheKey, cacheValue, expiration));
    }
}
