// Needs of the app's start path (helper app), to be merged by the lead with the owners' stand-ins:
// Maui's Android storage (SecureStorage, Preferences) and AppCenter crash reporting. Values stay in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Maui.Storage
{
    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);

        Task SetAsync(string key, string value);

        bool Remove(string key);

        void RemoveAll();
    }

    public static partial class SecureStorage
    {
        public static ISecureStorage Default { get; } = new MemorySecureStorage();

        private sealed class MemorySecureStorage : ISecureStorage
        {
            private readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();

            public Task<string> GetAsync(string key) => Task.FromResult(values.TryGetValue(key, out var value) ? value : null);

            public Task SetAsync(string key, string value)
            {
                values[key] = value;
                return Task.CompletedTask;
            }

            public bool Remove(string key) => values.TryRemove(key, out _);

            public void RemoveAll() => values.Clear();
        }
    }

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

namespace Microsoft.AppCenter
{
    public static partial class AppCenter
    {
        public static bool Configured { get; private set; }

        public static void Start(params Type[] services)
        {
            Configured = true;
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
    }

    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }

        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new ErrorAttachmentLog { Text = text, FileName = fileName };
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public partial class Crashes
    {
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
        }
    }
}
