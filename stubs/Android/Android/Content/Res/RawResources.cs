// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's provider code calls; plain, nothing drawn, state kept in memory.
namespace Android.Content
{
    public partial class Intent
    {
        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm) => pm?.ResolveActivity(this, 0) == null ? null : Component ?? new ComponentName(Package, Action);
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        public global::System.IO.Stream OpenRawResource(int id)
        {
            var name = ResourceTable.NameOf(id);
            var folder = global::System.IO.Path.Combine(ResourceTable.ResourceFolder ?? string.Empty, "raw");
            var files = name == null || !global::System.IO.Directory.Exists(folder) ? global::System.Array.Empty<string>() : global::System.IO.Directory.GetFiles(folder, name + ".*");
            return files.Length > 0 ? global::System.IO.File.OpenRead(files[0]) : throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }
    }
}

namespace Android.Widget
{
    public abstract partial class BaseAdapter<T>
    {
        protected BaseAdapter() { }

        protected BaseAdapter(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
