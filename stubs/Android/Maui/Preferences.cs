// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's app code calls; plain, nothing drawn, state kept in memory.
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
