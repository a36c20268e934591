namespace App.Claims
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    /// <summary>
    /// Extension methods for IDictionary.
    /// </summary>
    internal static partial class DictionaryExtensions
    {
        /// <summary>
        /// Add to or update dictionary.
        /// </summary>
        /// <typeparam name="K">Key parameter.</typeparam>
        /// <typeparam name="V">Value parameter.</typeparam>
        /// <param name="dictionary">
        /// The dictionary.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public static void AddOrUpdateValue<K, V>(this IDictionary<K, V> dictionary, K key, V value)
        {
            #pragma warning disable CA1510 // Use ArgumentNullException throw helper
            // A concurrent dictionary is updated in one atomic call; the replace lambda ignores
            // the old value and always stores the new one.
            if (dictionary is ConcurrentDictionary<K, V> safeDict)
            {
                safeDict.AddOrUpdate(key, value, (k, v) => value);
            }
            else
            {
                // For other dictionaries the check and the write are separate steps, so concurrent
                // callers could race between them.
                if (dictionary.ContainsKey(key))
                {
                    dictionary[key] = value;
                }
                else
                {
                    dictionary.Add(key, value);
                }
            }
            #pragma warning restore CA1510 // Use ArgumentNullException throw helper
        }

        /// <summary>
        /// Add or update all entries of a normal dictionary in a Concurrent Dictionary.
        /// </summary>
        /// <typeparam name="K">Key parameter.</typeparam>
        /// <typeparam name="V">Value parameter.</typeparam>
        /// <param name="concurrentDictionary">Concurrent Dictionary.</param>
        /// <param name="dictionary">Dictionary.</param>
        public static void AddOrUpdateAll<K, V>(this ConcurrentDictionary<K, V> concurrentDictionary, Dictionary<K, V> dictionary)
        {
            // Entries are copied one at a time, so readers of the concurrent dictionary may see a
            // partly copied set. A null source throws.
            foreach (KeyValuePair<K, V> keyValue in dictionary)
            {
                concurrentDictionary.AddOrUpdateValue(keyValue.Key, keyValue.Value);
            }
        }
    }
}
