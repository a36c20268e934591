/*
 * Base fragment that stores a MessengerViewModelBase in a plain get/set property for subclasses.
 * Dispose only clears the reference before the base disposes; it does not dispose the view model
 * itself.
 */
using System;

namespace App.Claims
{
    public abstract class ViewModelHolderFragment : VisibilityAwareFragment
    {
        private MessengerViewModelBase boundViewModel;
        protected ViewModelHolderFragment(IntPtr javaReference,
                              global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
        protected ViewModelHolderFragment()
        {
        }
        public MessengerViewModelBase BoundViewModel
        {
            get => boundViewModel;
            set => boundViewModel = value;
        }
        protected override void Dispose(bool disposing)
        {
            BoundViewModel = null;
            base.Dispose(disposing);
        }
    }
}
