namespace App.Claims
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    /// <summary>
    /// Extension methods for <see cref="IDictionary{T1, T2}"/>.
    /// </summary>
    internal static partial class DictionaryExtensions
    {
        /// <summary>
        /// Update a dictionary member, or Add the same.
        /// </summary>
        /// <typeparam name="TKey">Dictionary key type.</typeparam>
        /// <typeparam name="TValue"> Dictionary value type.</typeparam>
        /// <param name="dictionary">Dictionary.</param>
        /// <param name="key">Dictionary Key.</param>
        /// <param name="value">Dictionary Value.</param>
        public static void AddOrUpdateItem<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // A concurrent dictionary uses its atomic AddOrUpdate; the check-then-set path below
            // is not atomic.
            if (dictionary is ConcurrentDictionary<TKey, TValue> dict)
            {
                // The update delegate ignores the existing value, so the last write wins.
                dict.AddOrUpdate(key, value, (k, v) => value);
                return;
            }

            // Existing keys are overwritten instead of passed to Add, which would throw on a
            // duplicate.
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
                return;
            }

            dictionary.Add(key, value);
        }

        /// <summary>
        /// Update a dictioanry members, or Add the same.
        /// </summary>
        /// <typeparam name="TKey">Dictionary key type.</typeparam>
        /// <typeparam name="TValue">Dictionary value type.</typeparam>
        /// <param name="dictionary">Dictionary.</param>
        /// <param name="otherDictionary">Input dictionary.</param>
        public static void CopyToConcurrent<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, Dictionary<TKey, TValue> otherDictionary)
        {
            // Entries from the source overwrite any matching keys in the target; keys only in the
            // target are kept.
            foreach (var other in otherDictionary)
            {
                AddOrUpdateItem(dictionary, other.Key, other.Value);
            }
        }
    }
}
