// Stand-in for further members of the Android types (see the folders beside this one) that the app's claims code
// calls; plain, nothing drawn, state kept in memory.
using System;

namespace Android.Views
{
    public partial class ViewStub
    {
        public event EventHandler<InflateEventArgs> InflateEvent;

        public partial class InflateEventArgs : EventArgs
        {
            public InflateEventArgs(View inflated) { Inflated = inflated; }

            public View Inflated { get; }
        }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class FragmentActivity
    {
        public virtual void OnAttachFragment(Fragment fragment) { }
    }
}
