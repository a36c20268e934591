/*
 * Keeps a case-insensitive map from string keys to ConfigurationGroup entries that refuses to
 * store any of four reserved keys. Every insert path (the indexer setter and both Add overloads)
 * runs the same reserved-key check before writing to the inner dictionary. Reads, lookups,
 * removal, copying and enumeration pass straight through to that dictionary.
 */
namespace App.Claims;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal sealed class PageRegistry : IDictionary<string, ConfigurationGroup>
{
    /// <summary>
    /// Compared case-insensitively on each insert; the texts come from the string table and are
    /// never stored in groups.
    /// </summary>
    private readonly string[] reservedKeys = { StringTable3.Get(64186), StringTable3.Get(64132), StringTable3.Get(64149), StringTable3.Get(64126) };
    /// <summary>
    /// OrdinalIgnoreCase makes "Main" and "MAIN" one entry, matching the reserved-key comparison so
    /// both agree on what counts as the same key.
    /// </summary>
    private readonly IDictionary<string, ConfigurationGroup> groups = new Dictionary<string, ConfigurationGroup>(StringComparer.OrdinalIgnoreCase);

    public ConfigurationGroup this[string key]
    {
        get
        {
            // A missing key throws KeyNotFoundException here; TryGetValue is the non-throwing
            // lookup.
            return groups[key];
        }

        set
        {
            // Checked before assignment so a reserved key never reaches groups; a non-reserved
            // existing key is overwritten.
            if (reservedKeys.Any((item) => string.Equals(key, item, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ArgumentException(StringTable3.Get(63740) + key + StringTable3.Get(63552));
            }

            groups[key] = value;
        }
    }

    public ICollection<string> Keys => groups.Keys;

    public ICollection<ConfigurationGroup> Values => groups.Values;

    public int Count => groups.Count;

    public bool IsReadOnly => false;

    public void Add(string key, ConfigurationGroup value)
    {
        if (reservedKeys.Any((item) => string.Equals(key, item, StringComparison.OrdinalIgnoreCase)))
        {
            throw new ArgumentException(StringTable3.Get(63492) + key + StringTable3.Get(64410));
        }

        // Unlike the indexer, this throws on a key already present, including one differing only
        // in case.
        groups.Add(key, value);
    }

    public void Add(KeyValuePair<string, ConfigurationGroup> item)
    {
        // The pair overload needs its own check, since it would otherwise add a reserved key to
        // groups.
        if (reservedKeys.Any((reservedKey) => string.Equals(item.Key, reservedKey, StringComparison.OrdinalIgnoreCase)))
        {
            throw new ArgumentException(StringTable3.Get(64290) + item.Key + StringTable3.Get(64284));
        }

        groups.Add(item);
    }

    public void Clear()
    {
        groups.Clear();
    }

    public bool Contains(KeyValuePair<string, ConfigurationGroup> item)
    {
        return groups.Contains(item);
    }

    public bool ContainsKey(string key)
    {
        return groups.ContainsKey(key);
    }

    public void CopyTo(KeyValuePair<string, ConfigurationGroup>[] array, int arrayIndex)
    {
        groups.CopyTo(array, arrayIndex);
    }

    public IEnumerator<KeyValuePair<string, ConfigurationGroup>> GetEnumerator()
    {
        return groups.GetEnumerator();
    }

    public bool Remove(string key)
    {
        return groups.Remove(key);
    }

    public bool Remove(KeyValuePair<string, ConfigurationGroup> item)
    {
        return groups.Remove(item);
    }

    public bool TryGetValue(string key, out ConfigurationGroup value)
    {
        return groups.TryGetValue(key, out value);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return groups.GetEnumerator();
    }
}
