/*
 * Wipes the application's stored data and its cache.
 */
using Ixvanix.Common;
using Ixvanix.Common.Storage;
using System.Threading.Tasks;

namespace Ixvanix.Misc.Services.Implementation
{
    public class DataCleanUpService : IDataCleanUpService
    {
        private readonly IStorageService storageService;
        private readonly ICacheService cacheService;

        public DataCleanUpService(
            ICacheService cacheService,
            IStorageService storageService
        )
        {
            this.storageService = storageService;
            this.cacheService = cacheService;
        }

        public async Task ResetAllData()
        {
            // Drops one database whose name comes from a lookup string, then clears the cache; the
            // drop call is not awaited.
            storageService.DropDatabase(StringLookup.bb(1484296628));

            await ResetCache();
        }

        public async Task ResetCache()
        {
            // Clear runs synchronously, and awaiting the completed task only keeps the async
            // signature, so the cache is empty before the method returns.
            cacheService.Clear();

            await Task.CompletedTask;
        }
    }
}
