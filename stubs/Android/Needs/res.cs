// Stand-in for Mono.Android's ResourceIdManager: the app's resource ids are constants here, nothing to update.
namespace Android.Runtime
{
    public static partial class ResourceIdManager
    {
    }
}
