using System;
using System.Collections.Generic;

namespace App.Claims
{
    /// <summary>
    /// Simple facade for a type-based <see cref="IDictionary{K,V}"/> instance.
    /// </summary>
    internal sealed class ValueStore
    {
        /// <summary>
        /// Both dictionaries always hold the same keys; SetValue and Remove update them together.
        /// </summary>
        private readonly IDictionary<string, Type> types = new Dictionary<string, Type>();
        private readonly IDictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Gets the keys present in the dictionary.
        /// </summary>
        public ICollection<string> Keys
        {
            get
            {
                return values.Keys;
            }
        }

        /// <summary>
        /// Retrieves the type recorded for the entry with the specified key.
        /// </summary>
        public Type Type(string key)
        {
            // An absent key throws KeyNotFoundException, as it does in GetValue.
            return types[key];
        }

        /// <summary>
        /// Retrieves a dictionary entry from the underlying <see cref="IDictionary{K,V}"/> based
        /// on a key assigned to an entry. The value is cast to the generic type parameter provided.
        /// </summary>
        public T GetValue<T>(string key)
        {
            // Unboxing needs the exact stored type, so a mismatched T throws InvalidCastException.
            return (T)values[key];
        }

        /// <summary>
        /// Puts an object against the specified key, into the underlying dictionary. The type
        /// information is extracted from the content.
        /// </summary>
        public void SetValue(string key, object value)
        {
            if (values.ContainsKey(key))
            {
                values[key] = value;
            }
            else
            {
                values.Add(key, value);
            }

            if (types.ContainsKey(key))
            {
                types[key] = value.GetType();
            }
            else
            {
                types.Add(key, value.GetType());
            }
        }

        /// <summary>
        /// Removes an object from the underlying dictionary. The dictionary entry
        /// is removed so that <c>ContainsKey</c> returns false.
        /// </summary>
        public void Remove(string key)
        {
            values.Remove(key);
            types.Remove(key);
        }
    }
}
