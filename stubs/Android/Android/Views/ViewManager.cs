// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's cover code calls; plain, nothing drawn, state kept in memory.
namespace Android.Views
{
    public partial interface IViewManager
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
    }

    public abstract partial class ViewGroup : IViewManager
    {
    }
}

// Stand-in for the Kotlin coroutines binding: the dispatcher the app hands to a storage class.
namespace Xamarin.KotlinX.Coroutines
{
    public partial class CoroutineDispatcher : Java.Lang.Object
    {
    }

    public static partial class Dispatchers
    {
        public static CoroutineDispatcher IO { get; } = new CoroutineDispatcher();
    }
}
