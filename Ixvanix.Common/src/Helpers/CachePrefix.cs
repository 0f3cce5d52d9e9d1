/*
 * Builds cache keys by formatting a CacheKey value together with its sub-keys joined by a
 * separator, using decoded format strings.
 */
using System;
using System.Linq;
using Ixvanix.Models.Enums;

namespace Ixvanix.Common.Helpers
{
    public static class CachePrefix
    {
        public static string GetKey(this CacheKey key, params object[] subKeys)
        {
            // A null sub-key is rejected here because ToString is called on each sub-key below.
            if (subKeys.Any(subKey => subKey == null))
            {
                throw new Exception(StringDecoder.GetString(-613376109));
            }

            string result = string.Format(
                StringDecoder.GetString(-613376065),
                key,
                string.Join(StringDecoder.GetString(-613376095), subKeys.Select(subKey => subKey.ToString())));

            // When CollectionHelper.Check accepts the sub-keys, underscores and spaces are trimmed
            // from both ends of the key.
            if (subKeys != null && CollectionHelper.Check<object>(subKeys))
            {
                result = result.Trim('_', ' ');
            }

            return result;
        }
    }
}
