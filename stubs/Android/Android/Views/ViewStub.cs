// Stand-in for further members of the Android types (see the other files of stubs/Android) that the app's claims code
// calls; plain, nothing drawn, state kept in memory.
using System;

namespace Android.Views
{
    public partial class ViewStub
    {
        private View inflatedView;

        public event EventHandler<InflateEventArgs> InflateEvent;

        // Made visible (or invisible) the stub inflates its layout in its place once; later changes go to that view.
        public override ViewStates Visibility
        {
            get => inflatedView?.Visibility ?? base.Visibility;
            set
            {
                if (inflatedView != null)
                {
                    inflatedView.Visibility = value;
                    return;
                }

                base.Visibility = value;
                if (value != ViewStates.Gone && Parent is ViewGroup)
                {
                    inflatedView = Inflate();
                    InflateEvent?.Invoke(this, new InflateEventArgs(inflatedView));
                }
            }
        }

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
