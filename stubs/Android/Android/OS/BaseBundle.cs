// Stand-in for further members of the Android types (see the other files of stubs/Android) that the app's other-version
// screens call; plain, state kept in memory.
namespace Android.OS
{
    /// <summary>
    /// The base of <see cref="Bundle"/>: a screen reads and writes a bundle's values through this type; they
    /// are the bundle's own.
    /// </summary>
    public abstract class BaseBundle : Java.Lang.Object
    {
        private Bundle Self => (Bundle)this;

        public void PutString(string key, string value) => this.Self.PutString(key, value);

        public string GetString(string key) => this.Self.GetString(key);

        public string GetString(string key, string defaultValue) => this.Self.GetString(key, defaultValue);

        public void PutBoolean(string key, bool value) => this.Self.PutBoolean(key, value);

        public bool GetBoolean(string key) => this.Self.GetBoolean(key);

        public bool GetBoolean(string key, bool defaultValue) => this.Self.GetBoolean(key, defaultValue);

        public void PutInt(string key, int value) => this.Self.PutInt(key, value);

        public int GetInt(string key) => this.Self.GetInt(key);

        public int GetInt(string key, int defaultValue) => this.Self.GetInt(key, defaultValue);
    }
}
