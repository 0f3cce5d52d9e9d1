/*
 * Wraps the storage service registered under the given key and caches each opened database by
 * path, so repeated GetDatabase calls for one path return the same instance. One lock guards both
 * the cache and the calls through to the inner service.
 */
using System.Collections.Generic;
using Ixvanix.Common.Storage;
using Autofac;

namespace Ixvanix.Common.Implementation;

public class CachedStorageService : IStorageService
{
    private readonly object _mutex = new();
    private readonly Dictionary<string, IDatabase> _loadedStorages;
    private readonly IStorageService _storageService;

    public CachedStorageService(ILifetimeScope scope, string storageKey)
    {
        _loadedStorages = new Dictionary<string, IDatabase>();

        // The inner service is resolved once, at construction.
        _storageService = scope.ResolveNamed<IStorageService>(storageKey);
    }

    public IDatabase GetDatabase(string path = "main")
    {
        lock (_mutex)
        {
            if (_loadedStorages.ContainsKey(path))
            {
                return _loadedStorages[path];
            }

            return _loadedStorages[path] = _storageService.GetDatabase(path);
        }
    }

    public void DropDatabase(string path = "main")
    {
        lock (_mutex)
        {
            if (_loadedStorages.ContainsKey(path))
            {
                // The cached instance is disposed and removed before the inner drop, so a later
                // GetDatabase opens a fresh one. The inner drop runs even when the path was never
                // cached.
                _loadedStorages[path].Dispose();
                _loadedStorages.Remove(path);
            }

            _storageService.DropDatabase(path);
        }
    }
}
