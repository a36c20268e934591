// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's res code calls; plain, nothing drawn, state kept in memory.
namespace Android.Runtime
{
    public static partial class ResourceIdManager
    {
    }
}
