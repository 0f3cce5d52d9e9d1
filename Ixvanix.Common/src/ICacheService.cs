using System;
using System.Collections.Generic;

namespace Ixvanix.Common
{
    /// <summary>
    /// Manages all application caches.
    /// </summary>
    public interface ICacheService
    {
        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        T Get<T>(string key);

        /// <summary>
        /// Gets the or add.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="getFunc">The get func.</param>
        T GetOrAdd<T>(string key, Func<T> getFunc);

        /// <summary>
        /// Gets all with prefix.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        List<T> GetAllWithPrefix<T>(string prefix);

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        void Remove(string key);

        /// <summary>
        /// Removes the by prefix.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        void RemoveByPrefix(string prefix);

        /// <summary>
        /// Clears this instance.
        /// </summary>
        void Clear();

        /// <summary>
        /// Sets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="obj">The object.</param>
        void Set(string key, object obj);

        /// <summary>
        /// Existses the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        ///   <c>true</c> if the specified key exists; otherwise, <c>false</c>.
        /// </returns>
        bool Exists(string key);

        /// <summary>
        /// Existses the by prefix.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <returns>
        ///   <c>true</c> if the specified prefix exists; otherwise, <c>false</c>.
        /// </returns>
        bool ExistsByPrefix(string prefix);

        /// <summary>
        /// Gets the values by the prefixes.
        /// </summary>
        /// <param name="prefixes">The prefix.</param>
        List<KeyValuePair<string, object>> GetAllWithPrefixes(params string[] prefixes);

        /// <summary>
        /// Determines whether this instance is empty.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </returns>
        bool IsEmpty();
    }
}
