/*
 * Gives per-key asynchronous locking over a shared dictionary of semaphores, each created on first
 * use of its key and never removed.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvanix.Common.Extensions
{
    public static class MiscExtensions
    {
        /// <summary>
        /// Access to the dictionary is synchronized while the semaphore for a key is looked up
        /// or created.
        /// </summary>
        public static Task Lock(this Dictionary<string, SemaphoreSlim> collection, string key)
        {
            return GetSemaphore(collection, key).WaitAsync();
        }

        /// <summary>
        /// Must follow a completed Lock on the same key: SemaphoreSlim(1) sets no maximum count, so
        /// an unmatched Release lets two callers hold the key.
        /// </summary>
        public static void Unlock(this Dictionary<string, SemaphoreSlim> collection, string key)
        {
            GetSemaphore(collection, key).Release();
        }

        private static SemaphoreSlim GetSemaphore(this IDictionary<string, SemaphoreSlim> collection, string key)
        {
            lock (collection)
            {
                // Holding the dictionary lock across the check and the insert stops two first
                // callers from each creating a semaphore for one key.
                if (!collection.ContainsKey(key))
                {
                    collection[key] = new SemaphoreSlim(1);
                }

                return collection[key];
            }
        }
    }
}
