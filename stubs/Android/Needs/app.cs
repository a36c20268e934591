// Needs of the app's start path (helper app), to be merged by the lead with the owners' stand-ins:
// Maui's Android Preferences. Values stay in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Maui.Storage
{

    public interface IPreferences
    {
        T Get<T>(string key, T defaultValue);

        void Set<T>(string key, T value);

        void Remove(string key);

        void Clear();
    }

    public static partial class Preferences
    {
        public static IPreferences Default { get; } = new MemoryPreferences();

        private sealed class MemoryPreferences : IPreferences
        {
            private readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

            public T Get<T>(string key, T defaultValue) => values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;

            public void Set<T>(string key, T value)
            {
                if (value == null)
                {
                    values.TryRemove(key, out _);
                }
                else
                {
                    values[key] = value;
                }
            }

            public void Remove(string key) => values.TryRemove(key, out _);

            public void Clear() => values.Clear();
        }
    }
}
