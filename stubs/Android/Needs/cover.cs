// Stands in for the Android SDK members the cover, card and payment screens call (helper "cover"), until merged.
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
