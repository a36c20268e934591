// Stand-in for further members of Android's Views types that the app's floating bubble view calls;
// plain, nothing drawn, state kept in memory.
namespace Android.Views
{
    public partial class View
    {
        public int AccessibilityTraversalAfter { get; set; }

        public void InvalidateOutline() { }
    }
}
