using System.Collections.Generic;

namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// Provides helper methods for enumeration action processing.
    /// </summary>
    public static class EnumerationHelper
    {
        /// <summary>
        /// Creates the enumerator from the provided list of items.
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="items">The items.</param>
        /// <returns>Enumerated list.</returns>
        public static IEnumerable<T> CreateEnumerator<T>(params T[] items)
        {
            // The iterator is deferred, so passing an explicit null array only throws when
            // enumeration starts, not at the call.
            foreach (T item in items)
            {
                yield return item;
            }
        }
    }
}
