// Stand-in for the Android side of Microsoft.Maui.Storage (SecureStorage, FileSystem, FileResult).
// SecureStorage keeps its values in a file in the device's data folder (Android.App.Application.DataDirectory,
// else .device/data); nothing is encrypted, there is no keystore here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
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

    public static class SecureStorage
    {
        public static ISecureStorage Default { get; } = new FileSecureStorage();

        private sealed class FileSecureStorage : ISecureStorage
        {
            private static string FilePath => Path.Combine(FileSystem.DataFolder, "secure_storage.json");

            public Task<string> GetAsync(string key)
            {
                lock (this)
                {
                    return Task.FromResult(this.Load().TryGetValue(key, out var value) ? value : null);
                }
            }

            public Task SetAsync(string key, string value)
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                lock (this)
                {
                    var values = this.Load();
                    values[key] = value;
                    this.Save(values);
                }

                return Task.CompletedTask;
            }

            public bool Remove(string key)
            {
                lock (this)
                {
                    var values = this.Load();
                    if (!values.Remove(key))
                    {
                        return false;
                    }

                    this.Save(values);
                    return true;
                }
            }

            public void RemoveAll()
            {
                lock (this)
                {
                    this.Save(new Dictionary<string, string>());
                }
            }

            private Dictionary<string, string> Load() =>
                File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string>();

            private void Save(Dictionary<string, string> values)
            {
                Directory.CreateDirectory(FileSystem.DataFolder);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }
    }

    /// <summary>
    /// Only CacheDirectory is offered, whereas MAUI's IFileSystem also has AppDataDirectory and
    /// OpenAppPackageFileAsync.
    /// </summary>
    public interface IFileSystem
    {
        string CacheDirectory { get; }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new DeviceFileSystem();

        internal static string DataFolder => Android.App.Application.DataDirectory ?? Path.Combine(".device", "data");

        private sealed class DeviceFileSystem : IFileSystem
        {
            /// <summary>
            /// This is a cache folder under the data folder, created on each read, whereas MAUI
            /// gives the app's Android cache directory.
            /// </summary>
            public string CacheDirectory => Directory.CreateDirectory(Path.Combine(DataFolder, "cache")).FullName;
        }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            this.FullPath = fullPath;
            this.FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }
    }
}
