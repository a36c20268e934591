// Stand-in for further members of AndroidX types that the app's claim question screens call; plain, nothing drawn.
namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        /// <summary>Whether a layout pass (the binding of the holders) is running.</summary>
        public bool IsComputingLayout { get; internal set; }
    }
}
