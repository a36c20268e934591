// Needs of the app's views and bases (helper ui), to be merged by the lead with the owners' stand-ins.
namespace Android.Views
{
    public partial class View
    {
        public virtual int Baseline => -1;
    }
}
