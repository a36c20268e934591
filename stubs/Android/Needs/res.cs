// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the folders beside this one)
// that the app's res code calls; plain, nothing drawn, state kept in memory.
namespace Android.Runtime
{
    public static partial class ResourceIdManager
    {
    }
}
