using System.Collections.Generic;
using System.Linq;

namespace Ixvanix.Common.Helpers
{
    public static class CollectionHelper
    {
        /// <summary>
        /// True when the collection is not null and holds at least one item.
        /// </summary>
        public static bool Check<T>(IEnumerable<T> items) => items != null && items.Any();
    }
}
