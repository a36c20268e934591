// Stand-in for Android.OS.Bundle and IParcelable: a key/value map kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
    public partial interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    public sealed partial class Bundle
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }

        public bool IsEmpty => values.Count == 0;

        public int Size() => values.Count;

        public ICollection<string> KeySet() => values.Keys.ToList();

        public bool ContainsKey(string key) => key != null && values.ContainsKey(key);

        public void Remove(string key) => values.Remove(key);

        public void Clear() => values.Clear();

        public void PutAll(Bundle other) { foreach (var kv in other.values) values[kv.Key] = kv.Value; }

        /// <summary>
        /// Values put as float, array or list come back null here, since only Java objects and the
        /// five converted kinds are returned; Android's get returns any stored value.
        /// </summary>
        public Java.Lang.Object Get(string key) => values.TryGetValue(key, out var v) ? v as Java.Lang.Object ?? ToJava(v) : null;

        private static Java.Lang.Object ToJava(object v) => v switch
        {
            string s => s,
            int i => i,
            bool b => b,
            long l => l,
            double d => d,
            _ => null,
        };

        private T Read<T>(string key, T fallback) => key != null && values.TryGetValue(key, out var v) && v is T t ? t : fallback;

        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string defaultValue) => Read(key, defaultValue);
        public void PutInt(string key, int value) => values[key] = value;
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);
        public void PutLong(string key, long value) => values[key] = value;
        public long GetLong(string key) => Read(key, 0L);
        public long GetLong(string key, long defaultValue) => Read(key, defaultValue);
        public void PutBoolean(string key, bool value) => values[key] = value;
        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);
        public void PutDouble(string key, double value) => values[key] = value;
        public double GetDouble(string key) => Read(key, 0d);
        public double GetDouble(string key, double defaultValue) => Read(key, defaultValue);
        public void PutFloat(string key, float value) => values[key] = value;
        public float GetFloat(string key) => Read(key, 0f);
        public float GetFloat(string key, float defaultValue) => Read(key, defaultValue);
        public void PutBundle(string key, Bundle value) => values[key] = value;
        public Bundle GetBundle(string key) => Read<Bundle>(key, null);
        public void PutParcelable(string key, IParcelable value) => values[key] = value;
        public Java.Lang.Object GetParcelable(string key) => Read<object>(key, null) as Java.Lang.Object;
        public T GetParcelable<T>(string key) where T : class => Read<object>(key, null) as T;
        public void PutSerializable(string key, Java.Lang.Object value) => values[key] = value;
        public Java.Lang.Object GetSerializable(string key) => Read<object>(key, null) as Java.Lang.Object;
        public void PutStringArray(string key, string[] value) => values[key] = value;
        public string[] GetStringArray(string key) => Read<string[]>(key, null);
        public void PutStringArrayList(string key, IList<string> value) => values[key] = value;
        public IList<string> GetStringArrayList(string key) => Read<IList<string>>(key, null);
        public void PutIntArray(string key, int[] value) => values[key] = value;
        public int[] GetIntArray(string key) => Read<int[]>(key, null);
        public void PutCharSequence(string key, string value) => values[key] = value;
        public string GetCharSequence(string key) => Read<string>(key, null);
    }
}
