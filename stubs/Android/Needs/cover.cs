// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the folders beside this one)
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
