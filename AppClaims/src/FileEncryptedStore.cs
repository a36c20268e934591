/*
 * Keeps string-keyed preferences as one JSON object, AES-encrypted into a file named after the key
 * alias, and serves them through the Android shared-preferences interface. Reads go through Load,
 * which decrypts the file once and caches the dictionary. SetPrefs applies a batch of clears,
 * removals and edits to that dictionary, re-encrypts the whole file through Save, then tells
 * registered listeners which keys changed. One lock guards the cache, the key and the listener
 * list. The key comes from the key store at construction; SetKey or RekeyStorage can replace it,
 * and ClearStorage drops it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Javax.Crypto;
using Javax.Crypto.Spec;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App.Claims
{
    /// <summary>
    /// Shared preferences kept in one file under the app's files folder, encrypted with AES under the
    /// key that the given key store holds; without a key nothing is read or written.
    /// </summary>
    internal sealed class FileEncryptedStore : Java.Lang.Object, IKeyStoragePreferences
    {
        /// <summary>
        /// AES in CBC mode with PKCS5 padding; the file holds the 16-byte IV followed by the
        /// ciphertext, and both Load and Save depend on that layout.
        /// </summary>
        private const string Transformation = "AES/CBC/PKCS5Padding";
        /// <summary>
        /// Guards values, key and listeners; every member that touches them takes this lock.
        /// </summary>
        private readonly object sync = new object();
        private readonly Context context;
        private readonly IKeyStore keyStore;
        private readonly string filePath;
        private readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();
        /// <summary>
        /// Null means no key: Load yields an empty dictionary and SetPrefs refuses writes.
        /// </summary>
        private ISecretKey key;
        /// <summary>
        /// Decrypted contents cached after the first Load; null forces the next Load to read and
        /// decrypt the file again.
        /// </summary>
        private Dictionary<string, object> values;

        public FileEncryptedStore(Context context, IKeyStore keyStore, string keyAlias, string keyStoreProvider, bool requireBioAuth)
        {
            this.context = context;
            this.keyStore = keyStore;
            // For a key alias "claims" the file is FilesDir/claims.prefs, so each alias gets its
            // own file.
            this.filePath = Path.Combine(context.FilesDir.AbsolutePath, keyAlias + ".prefs");
            // A key is taken from the key store only if it already holds one; otherwise the store
            // starts without a key until SetKey or RekeyStorage supplies one.
            this.key = keyStore.HasKey(context) ? keyStore.LoadKey(context) : null;
        }

        public bool IsKeyAvailable => this.key != null;

        public KeyStorageKind KeyStorageType => this.keyStore.KeyStorageType;

        public IDictionary<string, object> All
        {
            get
            {
                lock (this.sync)
                {
                    // Hands out a copy, so callers cannot change the cached dictionary outside the
                    // lock.
                    return new Dictionary<string, object>(this.Load());
                }
            }
        }

        public void ClearStorage()
        {
            lock (this.sync)
            {
                // Leaves an empty cache, no file and no key; later writes return false until a key
                // is set again.
                this.values = new Dictionary<string, object>();
                File.Delete(this.filePath);
                this.keyStore.ClearKey(this.context);
                this.key = null;
            }
        }

        public void RekeyStorage(ISecretKey newKey)
        {
            lock (this.sync)
            {
                // Loads under the old key before the swap; reading after saving the new key would
                // decrypt the existing file with the wrong key.
                var current = this.Load();
                this.keyStore.SaveKey(this.context, newKey);
                // The key is read back from the key store so the key in use matches what the store
                // holds, and Save then rewrites the whole file under it.
                this.key = this.keyStore.LoadKey(this.context);
                this.Save(current);
            }
        }

        public void SetKey(ISecretKey newKey)
        {
            lock (this.sync)
            {
                this.key = newKey;
                // Drops the cache so the next read decrypts the file with the new key instead of
                // serving values read under the old one.
                this.values = null;
            }
        }

        public bool Contains(string key)
        {
            lock (this.sync)
            {
                return this.Load().ContainsKey(key);
            }
        }

        public ISharedPreferencesEditor Edit() => new PreferencesEditor(this);

        /// <summary>
        /// Json.NET returns whole numbers as long and decimals as double, so the Convert calls
        /// narrow them: a stored 5 comes back as long 5 and GetInt returns 5, while a value outside
        /// Int32 range throws OverflowException.
        /// </summary>
        public bool GetBoolean(string key, bool defValue) => this.Get(key, defValue, v => Convert.ToBoolean(v));

        public float GetFloat(string key, float defValue) => this.Get(key, defValue, v => Convert.ToSingle(v));

        public int GetInt(string key, int defValue) => this.Get(key, defValue, v => Convert.ToInt32(v));

        public long GetLong(string key, long defValue) => this.Get(key, defValue, v => Convert.ToInt64(v));

        public string GetString(string key, string defValue) => this.Get(key, defValue, v => v.ToString());

        /// <summary>
        /// After a read from the file a set arrives as a JArray; while a just-edited value is still
        /// cached it is the collection that was stored, so both forms are handled.
        /// </summary>
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues) =>
            this.Get(key, defValues, v => v is JArray array ? array.ToObject<List<string>>() : ((IEnumerable<string>)v).ToList());

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (this.sync)
            {
                this.listeners.Add(listener);
            }
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (this.sync)
            {
                this.listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Applies the clear first, then removals, then edits, so a key edited in the same batch
        /// survives a clear or removal: clear with edits {a} leaves only a. Keys dropped by the
        /// clear are not reported to listeners.
        /// </summary>
        public bool SetPrefs(bool commit, bool clear, List<string> removals, ValueStore edits)
        {
            List<ISharedPreferencesOnSharedPreferenceChangeListener> notify;
            var changed = new List<string>();
            lock (this.sync)
            {
                if (this.key == null)
                {
                    // With no key nothing is changed, nothing is written and no listener is told.
                    return false;
                }

                var current = this.Load();
                if (clear)
                {
                    current.Clear();
                }

                // Remove returns true only for a key that was present, so only keys that existed
                // are reported as removed.
                foreach (var removed in removals.Where(current.Remove))
                {
                    changed.Add(removed);
                }

                foreach (var edited in edits.Keys)
                {
                    current[edited] = edits.GetValue<object>(edited);
                    changed.Add(edited);
                }

                // The whole dictionary is re-encrypted and written, even when the batch changed
                // nothing.
                this.Save(current);
                // Listeners are copied inside the lock and called after it is released, so
                // listener code runs without holding the lock, and a listener that registers or
                // unregisters does not alter the list being walked.
                notify = this.listeners.ToList();
            }

            // Each listener hears a key once per entry in changed, so a key that is both removed
            // and edited is reported twice.
            foreach (var changedKey in changed)
            {
                notify.ForEach(listener => listener.OnSharedPreferenceChanged(this, changedKey));
            }

            return true;
        }

        private T Get<T>(string key, T defValue, Func<object, T> convert)
        {
            lock (this.sync)
            {
                // A missing key or a stored null gives the default value without calling convert.
                return this.Load().TryGetValue(key, out var value) && value != null ? convert(value) : defValue;
            }
        }

        private Dictionary<string, object> Load()
        {
            if (this.values != null)
            {
                return this.values;
            }

            // No key or no file yields an empty dictionary, which is cached too; SetKey clears
            // that cache again.
            if (this.key == null || !File.Exists(this.filePath))
            {
                return this.values = new Dictionary<string, object>();
            }

            var data = File.ReadAllBytes(this.filePath);
            var cipher = Cipher.GetInstance(Transformation);
            // The first 16 bytes are the IV that Save wrote ahead of the ciphertext.
            cipher.Init(Javax.Crypto.CipherMode.DecryptMode, this.key, new IvParameterSpec(data.Take(16).ToArray()));
            var json = System.Text.Encoding.UTF8.GetString(cipher.DoFinal(data.Skip(16).ToArray()));
            // JSON null decodes to null and is replaced by an empty dictionary.
            return this.values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json) ?? new Dictionary<string, object>();
        }

        private void Save(Dictionary<string, object> current)
        {
            // The cache is updated even without a key, so the values stay in memory but are not
            // written to disk.
            this.values = current;
            if (this.key == null)
            {
                return;
            }

            var cipher = Cipher.GetInstance(Transformation);
            // Encrypting without a supplied IV makes the cipher pick a random one; GetIV returns
            // it, and it is stored as the file's first 16 bytes.
            cipher.Init(Javax.Crypto.CipherMode.EncryptMode, this.key);
            var encrypted = cipher.DoFinal(System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(current)));
            // Creates the folder if it does not exist, then overwrites the file in a single write.
            Directory.CreateDirectory(Path.GetDirectoryName(this.filePath));
            File.WriteAllBytes(this.filePath, cipher.GetIV().Concat(encrypted).ToArray());
        }
    }
}
